/*
 * Holding Fire2 turns off the parent's DisableMouseLook and faces the target; releasing it faces
 * targetFront and turns mouse look back on. Awake needs a parent that carries that component.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Look At CS")]

public class SmoothLookAt : MonoBehaviour {
		
    public Transform target;
    public Transform targetFront;

    private Transform _myTransform;
    private DisableMouseLook scriptDisableMouseLook;

	void Awake (){
        _myTransform = transform;
        scriptDisableMouseLook = transform.parent.gameObject.GetComponent<DisableMouseLook>();
	}
	
	void Start () {
	}

	void Update() 	{
		if (Input.GetButtonDown("Fire2")){
            scriptDisableMouseLook.enable(false);
            _myTransform.LookAt(target);
        }

        if (Input.GetButtonUp("Fire2"))
        {
            // because we don't want to be deactivated on open door
            _myTransform.LookAt(targetFront);
            scriptDisableMouseLook.enable(true);
        }
    }
}
