/*
 * Owner-side logic of the player who strangles. Each frame it counts down the dizzy cooldown and
 * the stun, and when both are over, nothing is held and StranglerProtection is not guarding, it
 * looks for a reachable Young target. A grab sends Strangled to the target's owner, freezes this
 * player and pins its position; Loose, called by RPC or by Hit, unfreezes it, starts the dizzy
 * cooldown and sends Loosen back.
 */
using UnityEngine;

public class StrangulationStrangler : MonoBehaviour {

	public float	dizzyTimeout = 5f;
	public float	StunTimeout = 2f;
	public float	strangleRange = 2f;
	public float	strangleAngle = 60f;

	private float		dizzy;
	private float		stun;

	private PlayersList	m_playersList;
	private GameObject	target;

	private vp_FPController	m_controller;
	private vp_FPCamera		m_cameraControl;

	private StranglerProtection m_protectscript;

	private Life		m_Life;

	private Vector3		m_oldPos;
	private int			m_exclusionLayer;

	// Use this for initialization
	void Awake () {
		// Only the owning instance runs Update.
		enabled = networkView.isMine;
	}
	void Start () {
		GameObject t_gPlayersList = GameObject.FindGameObjectWithTag("PlayersList");
		if(t_gPlayersList)
			m_playersList = t_gPlayersList.GetComponent<PlayersList>();

		m_controller = gameObject.GetComponent<vp_FPController>();
		m_cameraControl = transform.FindChild("FPCamera").gameObject.GetComponent<vp_FPCamera>();

		m_protectscript = GetComponent<StranglerProtection>();

		m_Life = GetComponent<Life>();

		// Mask of every layer except these three, so the sight raycast passes through them.
		m_exclusionLayer = ~((1<<LayerMask.NameToLayer("UFPS"))|
							(1<<LayerMask.NameToLayer("ItemPickupAOE"))|(1<<LayerMask.NameToLayer("PlayerCollider")));

	}
	
	// Update is called once per frame
	void Update () {
		if(dizzy > 0) {
			dizzy -= Time.deltaTime;
		}
		

		
		if(stun > 0) {
			stun -= Time.deltaTime;
			
			if(stun <= 0) {
				m_controller.SetState("Stunned", false, true, false);
				m_cameraControl.SetState("Stunned", false, true, false);
			}
		}
		
		
		
		if(dizzy <= 0 && stun <= 0 && target == null && !m_protectscript.isProtecting) {
			target = PossibleStrangulation();
			if(target != null) {
				target.networkView.RPC("Strangled", target.networkView.owner);
			
				m_controller.SetState("CustomFreeze", true, true, false);
				m_cameraControl.SetState("Strangling", true, true, false);
				m_Life.enableRegeneration(false);
				
				m_controller.Velocity.Set(0, 0, 0);
				m_oldPos = transform.position;
			}
		}

		// Restores the recorded position every frame while holding, so nothing moves the
		// strangler.
		if(target != null) {
			transform.position = m_oldPos;
		}
	}



	[RPC]
	public void Loose() {
		dizzy = dizzyTimeout;
	
		m_controller.SetState("CustomFreeze", false, true, false);
		m_cameraControl.SetState("Strangling", false, true, false);
		m_Life.enableRegeneration(true);

		if(target != null) {
			target.networkView.RPC("Loosen", target.networkView.owner);
		}
		target = null;
	}
	
	public bool IsStrangling() {
		return target != null;
	}

	/// <summary>
	/// Being hit releases the target, stuns for StunTimeout seconds and stops this script when life
	/// is gone.
	/// </summary>
	public void Hit() {
		Loose();
		stun = StunTimeout;
		
		m_controller.SetState("Stunned", true, true, false);
		m_cameraControl.SetState("Stunned", true, true, false);
		if(GetComponent<Life>().currentPV <= 0)
			enabled = false;
	}

	/// <summary>
	/// Candidates come from PlayersList, excluding this object. Beyond the range, life and angle
	/// checks, a ray from one unit above this position along diff must first hit something tagged
	/// Young, so an obstacle in between prevents the grab.
	/// </summary>
	GameObject PossibleStrangulation(){
		
		if(m_playersList && m_playersList.playersList.Count != 0)
		{
			foreach(PlayersList.PlayerEntry o in m_playersList.playersList)
			{
				if(o.player != null && o.player != gameObject)
				{
					GameObject obj = o.player;
					
					Vector3 diff = obj.transform.position - transform.position;
					float sqrLen = diff.sqrMagnitude;
					
					Life objLife = obj.GetComponent<Life>();
					if(objLife != null && sqrLen < (strangleRange*strangleRange) && objLife.currentPV > 0){
						float angle = getYAngleBetween(transform.forward, diff);
						float halfAngle = strangleAngle/2;
						if(angle > -halfAngle && angle < halfAngle){
							
							RaycastHit hitInfo;
							if(Physics.Raycast(new Vector3(transform.position.x, transform.position.y+1, transform.position.z), diff, out hitInfo,
								Mathf.Infinity, m_exclusionLayer))
							{
								if(hitInfo.transform.tag == "Young")
									return o.player;
							}
						}
					}
				}
			}
		}
		return null;
	}


	float getYAngleBetween(Vector3 v1, Vector3 v2){
		float denom = (v1.x*v1.x+v1.z*v1.z)*(v2.x*v2.x+v2.z*v2.z);

		if (denom != 0F) {
			float num = v1.x*v2.x + v1.z*v2.z;
			float f = num / Mathf.Sqrt(denom);
			return Mathf.Acos(f)*180/3.14159f;
		}
		return 361;
	}
}
