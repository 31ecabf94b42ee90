using UnityEngine;

/// <summary>
/// Moves this object onto the PlayerCollider layer at start so layer-based collision and raycast
/// rules apply to it.
/// </summary>
public class PlayerColliderScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// NameToLayer returns -1 if the layer is not defined in the project settings.
		gameObject.layer = LayerMask.NameToLayer("PlayerCollider");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
