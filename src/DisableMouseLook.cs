using UnityEngine;

public class DisableMouseLook : MonoBehaviour 
{

	private MouseLook mouseLook1;
	private MouseLook mouseLook2;
	
	public string gameobjectname2 = "FPCamera";

	// Use this for initialization
	void Start () 
	{
		mouseLook1 = GetComponent<MouseLook> ();
		// Finds the camera object by name each start; it must exist in the scene.
		mouseLook2 = GameObject.Find (gameobjectname2).GetComponent<MouseLook> ();
	}

	/// <summary>
	/// Switches both mouse look components together.
	/// </summary>
	public void enable(bool state) 
	{
		mouseLook1.enabled = state;
		mouseLook2.enabled = state;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
