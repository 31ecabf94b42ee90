using UnityEngine;

public class ClockScript : MonoBehaviour {

	public AudioSource QuarterSound;
	private float		time;
	public float		delay		= 300.0f;

	// Use this for initialization
	void Start () {
		time = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		time += Time.deltaTime;
		// Chimes every five minutes with the default delay; resetting to zero drops the overshoot.
		if (time >= delay)
		{
			time = 0.0f;
			QuarterSound.Play ();
		}
	}
}
