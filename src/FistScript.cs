using UnityEngine;

public class FistScript : MonoBehaviour 
{
	// Attributes
	public bool hit = false;

	// Use this for initialization
	void Start () 
	{
		gameObject.layer = LayerMask.NameToLayer("Default");
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	// Code to execute when the object collide with anything.
	void OnCollisionEnter(Collision collision) 
	{
		// Stays true once anything has been touched; this script never resets it.
		hit = true;
	}
}
