/*
 * Lets this character grab a living target in front of it, pull and lift it over time, drain its
 * life and tint it toward purple, then let go when the target dies or this character is hit. Start
 * caches the controls and starts a coroutine that refreshes the candidate list. Update is a small
 * state machine over relachement (release cooldown), inAction (holding), isShot and m_bIsStunned.
 * Embrace fills the target fields that Update and Loosen use, so Loosen must only run after an
 * Embrace.
 */
using UnityEngine;
using System.Collections;

public class Strangulation : MonoBehaviour {

	public float strangleRange = 2f;
	public float strangleAngle = 60f;
	public float elevation = 0.15f;
	public float movementSpeed = 1f;
	public float timeToDie = 5f;

	public float m_fDelayStunned = 4f;
	
	private GameObject[] youngPeople = new GameObject[0];
	private GameObject target;
	private Vector3 originalTargetPos;
	private Vector3 frontPos;
	private Vector3 slerpPos;
	private Vector3 elevatedTargetPos;
	
	private Quaternion originalTargetDir;
	private Quaternion elevatedTargetDir;
	
	private Life targetLife;
	private Life stranglerLife;
	
	private float LerpValue;
	private float SlerpAtEmbrace;
	public bool inAction;
	
	private vp_FPInput _motor;
	private vp_FPController _controller;
	private vp_FPCamera _cameraControl;
	
	private vp_FPInput _targetMotor;
	private vp_FPController _targetController;
	private vp_FPCamera _targetCamera;
	private Inventaire _targetInventory;
	
	private bool relachement;
	private float timerRelachement = 4f;
	
	private float m_fTimerStunned = 0f;
	private bool isInAnimation;
	public bool isShot;
	public bool m_bIsStunned = false;

	private Color targetColor;
	private Color purpleColor;
	private Color tempColor;
	
	// Use this for initialization

	void Awake ()
	{
	}
	void Start () {
	
		target = null;
		LerpValue = 0;
		SlerpAtEmbrace = 0;
		inAction = false;
		isShot = false;
		_motor = gameObject.GetComponent<vp_FPInput>();
		_controller = gameObject.GetComponent<vp_FPController>();
		_cameraControl = transform.FindChild("FPCamera").gameObject.GetComponent<vp_FPCamera>();
		relachement =  false;
	
		stranglerLife = gameObject.GetComponent<Life>();
		purpleColor = new Color(0.50781250f,0.22265625f,0.50781250f);
		
		StartCoroutine(SearchForPlayers());
	}
	
	// Update is called once per frame
	void Update () {
	

		// Pressing B stuns from a point one unit behind, which always passes the behind test in
		// checkStranglerStun.
		if(Input.GetKeyDown(KeyCode.B))
		{
			checkStranglerStun(transform.position - transform.forward);
		}
		
		// While stunned, no new grab starts and a held target is not moved; after m_fDelayStunned
		// seconds the Stunned state is removed.
		if(m_bIsStunned)
		{
			m_fTimerStunned += Time.deltaTime;
			if(m_fTimerStunned >= m_fDelayStunned) 
			{
				_controller.SetState("Stunned", false, true, false);
				_cameraControl.SetState("Stunned", false, true, false);
				m_bIsStunned = false;
			}
		}

		// Branch order matters: the release cooldown blocks everything, then an idle character
		// searches, then a pending shot releases the hold, and otherwise the held target is moved.
		if(relachement){

			timerRelachement-= Time.deltaTime; 
			
			if(timerRelachement<0){
				timerRelachement = 4f;
				relachement = false;
			}
			
		}else if(!inAction && !m_bIsStunned){
			target = PossibleStrangulation();
			if(target!= null){
				Embrace();	
			}
		}else if(isShot)
		{
			Loosen();
			relachement = true;
			isShot = false;
		}
		else if(!m_bIsStunned){
			// LerpValue rises by movementSpeed per second while SlerpAtEmbrace adds twice
			// LerpValue each frame, so the slide to frontPos ends well before the lift. With speed
			// 1 and 0.02 s frames it is 0.04, 0.12, 0.24 after three frames; Lerp and Slerp clamp
			// both at 1.
			LerpValue += movementSpeed*Time.deltaTime;
			SlerpAtEmbrace += LerpValue*2;
			slerpPos = Vector3.Lerp(originalTargetPos,frontPos,SlerpAtEmbrace);
			target.transform.position = Vector3.Lerp(slerpPos, elevatedTargetPos, LerpValue);
			target.transform.rotation = Quaternion.Slerp(originalTargetDir, elevatedTargetDir, SlerpAtEmbrace);
			
			// Once the lift is done the target is pinned and drained every frame, and the
			// strangler's own controls come back once, on the owner only.
			if(LerpValue > 1){
				
				if(isInAnimation) 
				{
					isInAnimation = false;
					if(gameObject.networkView.isMine) {
						_motor.enabled = true;
						_controller.enabled = true;
						_cameraControl.enabled = true;
					}
				}
				
				target.transform.position = transform.position + transform.forward*strangleRange/2 + transform.up*elevation;
				target.transform.LookAt(transform.position + new Vector3 (0,elevation,0), new Vector3(0,1,0));
				// Drains basePV over timeToDie seconds: basePV 100 with timeToDie 5 loses 20 per
				// second.
				targetLife.changePVby(-Time.deltaTime*targetLife.basePV/timeToDie, Life.damageSource.STRANGLER);

				// The tint goes from targetColor at full health to purple at none, with Color.Lerp
				// clamping the factor; the buffered RPC also reaches clients that join later.
				tempColor = Color.Lerp(purpleColor, targetColor, targetLife.healthPercent);
				target.transform.FindChild("Graphics").renderer.material.color = tempColor;
				target.networkView.RPC("SetColor",RPCMode.AllBuffered, tempColor.r, tempColor.g, tempColor.b);
			}
			if(targetLife.currentPV <= 0){
				Loosen();
			}

		}
	}
	
	/// <summary>
	/// Returns the first candidate that is alive, within strangleRange (compared squared) and
	/// within half of strangleAngle of the facing on the ground plane; returns null if none.
	/// </summary>
	GameObject PossibleStrangulation(){

		if(youngPeople.Length != 0)
		{
			foreach(GameObject obj in youngPeople)
			{
				// obj is a GameObject and this is a component, so this test never matches and the
				// strangler is still in the candidate list; a player gone since the search is skipped.
				if(obj != null && obj != this)
				{
					Vector3 diff = obj.transform.position - transform.position;
					float sqrLen = diff.sqrMagnitude;
					if(sqrLen < (strangleRange*strangleRange) && obj.GetComponent<Life>().currentPV > 0){
						float angle = getYAngleBetween(transform.forward, diff);
						float halfAngle = strangleAngle/2;
						if(angle > -halfAngle && angle < halfAngle){
							return obj;
						}
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Angle in degrees between the XZ projections, 0 to 180 from Acos, or 361 when either vector
	/// has no horizontal part, so any cone test fails. Forward (0,0,1) and (1,0,1) give 45, outside
	/// the 30-degree half of 60.
	/// </summary>
	float getYAngleBetween(Vector3 v1, Vector3 v2){
     float denom = (v1.x*v1.x+v1.z*v1.z)*(v2.x*v2.x+v2.z*v2.z);
     if (denom != 0F) {
         float num = v1.x*v2.x + v1.z*v2.z;
         float f = num / Mathf.Sqrt(denom);
         return Mathf.Acos(f)*180/3.14159f;
     }
     return 361;
	}
	
	/// <summary>
	/// Records the start pose, puts the front point half the range ahead, and freezes both sides,
	/// caching the target components that Loosen turns back on.
	/// </summary>
	void Embrace(){
		
		inAction = true;
		originalTargetPos = target.transform.position;
		frontPos = transform.position + strangleRange/2 *transform.forward.normalized;
		slerpPos = originalTargetPos;
		elevatedTargetPos = frontPos + new Vector3(0,elevation,0);
		originalTargetDir = target.transform.rotation;
		
		// A throwaway object turns this rotation 180 degrees about Y so the target ends up facing
		// this character.
		GameObject tempHolder = new GameObject();
		tempHolder.transform.rotation = transform.rotation;
		tempHolder.transform.Rotate(0,180,0);
		elevatedTargetDir = tempHolder.transform.rotation;
		Destroy(tempHolder);
		
		targetLife = target.gameObject.GetComponent<Life>();
		_motor.enabled = false;
		_controller.enabled = false;
		_cameraControl.enabled = false;
		
		stranglerLife.enableRegeneration(false);
		isInAnimation = true;
		
		_targetMotor = target.gameObject.GetComponent<vp_FPInput>();
		_targetController = target.gameObject.GetComponent<vp_FPController>();
		_targetCamera = target.transform.FindChild("FPCamera").gameObject.GetComponent<vp_FPCamera>();
		_targetInventory = target.gameObject.GetComponent<Inventaire>();
		
		_targetMotor.enabled = false;
		_targetController.SetState("Default", true, true, false);
		_targetController.enabled = false;
		_targetCamera.SetState("Default", true, true, false);

		_targetInventory.enabled = false;
		targetColor = target.transform.FindChild("Graphics").renderer.material.color;
		// A black starting colour is replaced by grey so the fade toward purple stays visible.
		if(targetColor == new Color(0f,0f,0f))
			targetColor = new Color(0.48828125f, 0.48828125f,0.48828125f);
	}
	
	void Loosen(){
		
		LerpValue = 0;
		SlerpAtEmbrace = 0;
		targetLife = null;
		
		_targetMotor.enabled = true;
		_targetController.enabled = true;
		_targetCamera.enabled = true;
		_targetInventory.enabled = true;
		
		_targetMotor = null;
		_targetController = null;
		_targetCamera = null;
		_targetInventory = null;
		target = null;
		inAction = false;

		// A hold that ends before the lift is done gives the strangler's controls back here.
		if(isInAnimation && gameObject.networkView.isMine) {
			_motor.enabled = true;
			_controller.enabled = true;
			_cameraControl.enabled = true;
		}
		isInAnimation = false;

		stranglerLife.enableRegeneration(true);
	}
	

	
	/// <summary>
	/// Waits one second before each search; an object not tagged Player adds Player-tagged objects
	/// after the Young ones.
	/// </summary>
	IEnumerator SearchForPlayers() {
		yield return new WaitForSeconds(1.0f);
		
		youngPeople = GameObject.FindGameObjectsWithTag("Young");
		
		if(gameObject.tag != "Player")
		{
			if(youngPeople.Length > 0)
			{
				GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
				GameObject[] allPeople = new GameObject[youngPeople.Length + players.Length];
				youngPeople.CopyTo(allPeople, 0);
				players.CopyTo(allPeople, youngPeople.Length);
				youngPeople = allPeople;
			}
			else
				youngPeople = GameObject.FindGameObjectsWithTag("Player");
		}

		// Searched again every second, so players who join later become targets.
		StartCoroutine(SearchForPlayers());
	}

	[RPC]
	public void checkStranglerStun(Vector3 _v3fObjectPos)
	{

		// Being hit while holding sets isShot, so the next Update releases the target and starts
		// the cooldown.
		if(inAction)
		{
			isShot = true;
		}
		
		Vector3 difference = transform.position - _v3fObjectPos;

		// Horizontal dot of (this position minus the point) with the facing: zero or more means
		// the point is level with or behind the front, and only then does a stun start and its
		// timer restart.
		float result = (difference.x * transform.forward.x + difference.z * transform.forward.z);
		if(result >= 0)
		{
			m_bIsStunned = true;
			_controller.SetState("Stunned", true, true, false);
			_cameraControl.SetState("Stunned", true, true, false);

			m_fTimerStunned = 0f;
		}
	}

}
