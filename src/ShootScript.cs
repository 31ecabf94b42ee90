using UnityEngine;

public class ShootScript : MonoBehaviour {
	
    /// <summary>
    /// Only assigned; nothing in this class reads it.
    /// </summary>
    public GameObject shootObject;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
