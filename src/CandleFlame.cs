/*
 * Flickers a child Lightsource light: its range follows a slow sine and its position wobbles on a
 * one-second sine cycle.
 */
using UnityEngine;

public class CandleFlame : MonoBehaviour 
{
	private float	mySinLight;
	private	float	mySinPos;
	private	Light	myLight;
	// Use this for initialization
	void Start () 
	{
		myLight	=	gameObject.transform.Find("Lightsource").gameObject.GetComponent<Light>();
		mySinLight = (float)Mathf.PI/4;
		mySinPos =	0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		mySinLight	+= (float)Mathf.PI/4 * Time.deltaTime/5;
		mySinPos	+= (float)Mathf.PI*2 * Time.deltaTime/1;
		
		// Wraps from 7π/8 back to π/8, keeping the range between about 2.3 and 6 units.
		if (mySinLight > Mathf.PI-Mathf.PI/8)
			mySinLight = (float)Mathf.PI/8;
		if (mySinPos >= Mathf.PI*2)
			mySinPos = 0;
		
		float sinTmp = Mathf.Sin(mySinPos);

		myLight.range = 6*Mathf.Sin (mySinLight);
		myLight.transform.localPosition = new Vector3 (0.0005f*sinTmp, myLight.transform.localPosition.y, -0.001f*sinTmp);
	}
}
