/*
 * Finds the scene object named lights at start and polls the SwitchLightsState button each frame.
 */
using UnityEngine;

public class SwitchSceneLightsState : MonoBehaviour {

	GameObject Lights;
	bool IsLightOn = true;

	void Start () 
	{
		Lights = GameObject.Find("lights");
	}
	
	void Update () 
	{
		if(Input.GetButtonDown("SwitchLightsState"))
		{
		}
	}
}
