/*
 * Victim side of a strangle, run only on the owning instance. The Strangled RPC freezes this
 * player and turns off its collisions; FixedUpdate then keeps it in front of the strangler, drains
 * its life and moves its camera to the dummy viewpoint. Loosen restores what Strangled turned off,
 * putting back the controller radius saved in Start.
 */
using UnityEngine;

public class StrangulationYoung : MonoBehaviour {
	
	public float timeToDie = 5f;
	private bool strangled;
	private GameObject strangler;
	private Life lifeScript;
	public Color DeadColor;
	
	private vp_FPController m_controller;
	private vp_FPCamera m_cameraControl;
	
	private float	m_controllerRadius;

	private GameObject	m_DummyCamera;
	void Awake() {
		enabled = networkView.isMine;
		lifeScript = gameObject.GetComponent<Life>();
	}
	
	// Use this for initialization
	void Start () 
	{
		m_controller = gameObject.GetComponent<vp_FPController>();
		m_cameraControl = transform.FindChild("FPCamera").gameObject.GetComponent<vp_FPCamera>();

		m_controllerRadius = GetComponent<CharacterController>().radius;
	}
	

	/// <summary>
	/// Depth-first search for a descendant by name: once a match is held the recursion stops, but a
	/// later direct child with that name replaces it; returns null if none matches.
	/// </summary>
	public static Transform GetFirstChildByNameRecursive(Transform _transform, string childName) {
		Transform firstChild = null;
		foreach (Transform childTransform in _transform) {
			if (childTransform.name == childName) {
				firstChild = childTransform;
			}
			if (firstChild == null) {
				firstChild = GetFirstChildByNameRecursive(childTransform, childName);
			}
		}
		return firstChild;
	}
	
	void FixedUpdate () {
		// The strangler and the dummy camera are looked up again on every step until a strangler
		// is found.
		if(strangler == null) {
			strangler = GameObject.FindGameObjectWithTag("Strangler");
			
			m_DummyCamera = GameObject.FindGameObjectWithTag("DummyCamStrang");
		}
	
		if(strangled) {
			// Loses basePV over timeToDie seconds and sits 0.73 units ahead of the strangler on
			// the ground plane, facing it.
			lifeScript.changePVby(-Time.deltaTime*lifeScript.basePV/timeToDie, Life.damageSource.STRANGLER);
			transform.position = strangler.transform.position + new Vector3(strangler.transform.forward.x*0.73f, 0, strangler.transform.forward.z*0.73f);
			transform.forward = -strangler.transform.forward;
			
			transform.FindChild("FPCamera").LookAt(strangler.transform.position + new Vector3(0, 1.8f, 0));
			transform.FindChild("FPCamera").position = m_DummyCamera.transform.position;

			
			if(lifeScript.currentPV <= 0){
				Loosen();
				// At zero life the hold is undone here and the strangler's owner is asked to
				// release; the Loosen it sends back then does nothing.
				strangler.networkView.RPC("Loose", strangler.networkView.owner);
			}
			
		}
	}
	
	[RPC]
	void Strangled(){
		strangled = true;
		
		
		m_controller.SetState("Freeze", true, true, false);
		m_cameraControl.SetState("Freeze", true, true, false);
		m_cameraControl.enabled = false;
		GetComponent<Inventaire>().enabled = false;
		
		GetComponent<CharacterController>().enabled = false;
		GetComponent<vp_FPController>().enabled = false;
		// The radius is shrunk while held; Loosen restores the value saved in Start.
		GetComponent<CharacterController>().radius = 0.01f;

		transform.Find("Collider").gameObject.collider.enabled = false;
	}

	[RPC]
	void Loosen(){
		if(strangled) {
			m_controller.SetState("Freeze", false, true, false);
			
			m_cameraControl.SetState("Freeze", false, true, false);
			m_cameraControl.enabled = true;
			GetComponent<Inventaire>().enabled = true;
			
			GetComponent<vp_FPController>().enabled = true;
			GetComponent<CharacterController>().enabled = true;
			GetComponent<CharacterController>().radius = m_controllerRadius;
			
			transform.Find("Collider").gameObject.collider.enabled = true;
		}
		
		strangled = false;
	}
	
	public bool isStrangled() {
		return strangled;
	}
}
