using UnityEngine;

public class StranglerProtection : MonoBehaviour {
	
	public GameObject prefabProtection;
	public bool enableProtection = true;
	
	private float currentPV;
	private GameObject fist;
	private Life lifeScript;
	
	
	public bool				isProtecting = false;
	
	// Needed for animation 
	private vp_FPController m_scriptController = null; 
	private vp_FPCamera		m_scriptCamera = null;
	private StrangulationStrangler	m_strangulationScript = null;
	private Life			m_lifeScript = null;
	
	// Use this for initialization
	void Awake () {
		
		if(!networkView.isMine) {
			enableProtection = false;
		}
		
		if(prefabProtection){
			// The shield sits one unit forward and one unit up from the player and follows it as a
			// child.
			fist = (GameObject)Instantiate(prefabProtection, transform.position + transform.forward + transform.up, transform.rotation);
			fist.collider.enabled = false;
			fist.transform.parent = transform;
			lifeScript = GetComponent<Life>();
			m_scriptController = GetComponent<vp_FPController>();
			m_strangulationScript = GetComponent<StrangulationStrangler>();
			m_scriptCamera = transform.FindChild("FPCamera").GetComponent<vp_FPCamera>();
		}
	}
	
	void Start() {
		m_lifeScript = gameObject.GetComponent<Life>();
	}
	// Update is called once per frame
	void Update () {
		
		
		// Raising the shield is refused while strangling; lowering it is always accepted.
		if(enableProtection && Input.GetButtonDown("Defense") && !m_strangulationScript.IsStrangling()){
			networkView.RPC("setProtection", RPCMode.All, true);
			isProtecting = true;
			
			m_scriptController.SetState("Protection", true, true, false);
			m_scriptCamera.SetState("Protection", true, true, false);
			
		}
		else if(enableProtection && Input.GetButtonUp("Defense")){
			networkView.RPC("setProtection", RPCMode.All, false);
			isProtecting = false;
			
			m_scriptController.SetState("Protection", false, true, false);
			m_scriptCamera.SetState("Protection", false, true, false);
			// Runs only on the owner after the RPC has re-enabled regeneration: his Life turns it
			// back on with a fresh timer, so healing waits secondsBeforeHealing after lowering.
			m_lifeScript.enableRegeneration(false);
		}
			
	}
	
	
	[RPC]
	public void setProtection(bool state){
		lifeScript.enableRegeneration(!state);
		fist.collider.enabled = state;
	}
}
