/*
 * Keeps a head-mounted light aligned with the owner's view and switches it on or off on every
 * peer. Each frame, the owner moves it to the camera's rotation and to the controller's smoothed
 * position at camera height. Only a FrontaleStrangler light responds to the toggle button, and a
 * FrontaleYoung light starts off. The switched state also travels through network serialization;
 * owners light at intensity while other peers use intensityOthers.
 */
using UnityEngine;

public class FlashLight : MonoBehaviour {
	public AudioClip switchOnSound;
	public AudioClip switchOffSound;

	private Transform mainCamera;
	private Vector3 frontaleTransform;

	public float intensity = 2.0f;
	public float intensityOthers = 5.0f;
	private bool switched = true;

	private vp_FPController m_controller;

	// Use this for initialization
	void Start () {
		// Prefers a CameraLeft child of the first-person camera when one exists.
		mainCamera = transform.root.FindChild("FPCamera");
		Transform cameraLeft = mainCamera.FindChild ("CameraLeft");
		if (cameraLeft != null)
			mainCamera = cameraLeft;

		m_controller = mainCamera.parent.GetComponent<vp_FPController>();

		// frontale young :
		if (gameObject.tag == "FrontaleYoung") {
			switched = false;
			light.intensity = 0.0f;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		// local
		if (networkView.isMine) {
			if (Input.GetButtonDown ("ToggleFlashlight") && gameObject.tag == "FrontaleStrangler") {
				networkView.RPC("Toggle", RPCMode.All, new object[] { } );
			}
			transform.rotation = mainCamera.rotation;
			if (m_controller) {
				Vector3 pos = mainCamera.parent.GetComponent<vp_FPController> ().SmoothPosition;
				pos.y = mainCamera.position.y;
				transform.position = pos;
			}
		}
	}

	[RPC]
	void Toggle() {
		switched = !switched;
		if (switched) {
			audio.clip = switchOnSound;
			audio.Play();
			if (networkView.isMine)
				light.intensity = intensity;
			else
				light.intensity = intensityOthers;
		}
		else {
			audio.clip = switchOffSound;
			audio.Play();
			light.intensity = 0;
		}
	}

	void OnSerializeNetworkView (BitStream stream, NetworkMessageInfo info)
	{
		if (stream.isWriting) {
			// BitStream.Serialize with ref writes the value when sending and overwrites it when
			// receiving, so each branch does the matching half.
			stream.Serialize (ref switched);
		} else {
			stream.Serialize (ref switched);
		}
		if (switched) {
			if (networkView.isMine)
				light.intensity = intensity;
			else
				light.intensity = intensityOthers;
		}
		else {
			light.intensity = 0;
		}
	}

	public bool isSwitched() {
		return switched;
	}
}
