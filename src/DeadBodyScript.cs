using UnityEngine;

public class DeadBodyScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		// Pressure falls by 0.1 per second until it reaches 0.1.
		if (GetComponent<InteractiveCloth>().pressure > 0.1f)
			GetComponent<InteractiveCloth>().pressure -= Time.deltaTime * 0.1f;
	}
}
