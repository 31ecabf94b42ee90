/*
 * While the LookBehind button is held on the owning player, shows the rear camera instead of the
 * front one. It also sets the LookBehind camera state, flips vertical mouse input and moves the
 * shoot point behind the player, turned 180 degrees. Releasing the button reverses each step.
 */
using UnityEngine;

public class LookBehind : MonoBehaviour {
	
	Camera forwardCam, behindCam;
	vp_FPCamera camScript;
	
	Transform shootPoint;
	
	Vector3 relativeShootPosition;
	
	// Use this for initialization
	void Start () {
	
		// Non-owners disable this component, so remote players never switch cameras.
		enabled = networkView.isMine;
		
		forwardCam = transform.Find("FPCamera").GetComponent<Camera>();
		behindCam = forwardCam.transform.Find("BehindCam").GetComponent<Camera>();
		
		camScript = GetComponentInChildren<vp_FPCamera>();
		
		shootPoint = transform.FindChild("FPCamera").FindChild("ShootPoint");
		
		relativeShootPosition = shootPoint.localPosition;
		// Zeroing y keeps the shoot point's shift horizontal.
		relativeShootPosition.y = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetButtonDown("LookBehind"))
		{
			forwardCam.enabled = false;
			behindCam.enabled = true;
			
			camScript.SetState("LookBehind");
			camScript.MouseSensitivity.y *= -1;
			
			// drop object relative to player
			shootPoint.Translate(-2.5f * relativeShootPosition, shootPoint.parent);
			shootPoint.Rotate(new Vector3(0, 1, 0), 180);
		}
		
		if (Input.GetButtonUp("LookBehind"))
		{
			forwardCam.enabled = true;
			behindCam.enabled = false;
			
			camScript.SetState("LookBehind", false);
			// Flips the pitch back on release, matching the inverted mouse input.
			camScript.Pitch = -camScript.Pitch;
			
			shootPoint.Translate(2.5f*relativeShootPosition, shootPoint.parent);
			shootPoint.Rotate(new Vector3(0, 1, 0), 180);
		}
	}
}
