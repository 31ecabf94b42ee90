/*
 * Tracks whether a networked key is held, and switches its physics between held (no gravity,
 * collider off) and dropped (gravity and collider on, moved to a given position, drop sound
 * played). Start stores this object in the static PlayerScript.key of the object tagged Player. If
 * that player has an ObjectiveCompass, the key goes to the compass together with the Strangler's
 * PlayerScript; otherwise the player picks it up at once. PickUp and Drop are RPCs, and only the
 * owning peer's Update returns a fallen key to ground level.
 */
using UnityEngine;

public class KeyScript : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Starts as held, and PickUp only changes physics while this is false, so a PickUp before any
	/// Drop changes nothing.
	/// </summary>
	private bool pickedUp = true;
	
	public AudioClip pickUpSound;
	public AudioClip dropSound;
	
	public GUITexture inventoryTexture;
	
	public bool GetPickedUp()
	{
		return pickedUp;
	}
	
	public void SetPickedUp(bool _pickedUp)
	{
		pickedUp = _pickedUp;
	}
	
	// Use this for initialization
	void Start ()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		
		if (player)
		{
			PlayerScript scriptPlayer = player.GetComponent<PlayerScript>();
			
			// detect player
			if (scriptPlayer)
			{
	        	// A static field, so every PlayerScript shares this one key reference.
	        	PlayerScript.key = gameObject;
			}
			
			ObjectiveCompass objective = player.GetComponent<ObjectiveCompass>();
	
			// detect player UI		
			
			if (objective)
			{
				GameObject stranglerInstance = GameObject.FindGameObjectWithTag("Strangler");
				
				if (stranglerInstance)
				{
				    // The compass is given the Strangler's PlayerScript, not the local player's.
				    scriptPlayer = stranglerInstance.GetComponent<PlayerScript> ();
					objective.SetKey(gameObject, scriptPlayer);
					pickedUp = true;

					Rigidbody rigidBody = gameObject.GetComponent<Rigidbody> ();
					rigidBody.useGravity = false;
					gameObject.collider.enabled = false;
				}
			}
			else
			{
				// start the level, pick up the key
			    scriptPlayer.PickKey ();
				pickedUp = true;
				
				Rigidbody rigidBody = gameObject.GetComponent<Rigidbody> ();
				rigidBody.useGravity = false;
				gameObject.collider.enabled = false;
			}
		}
	}

	
	// Update is called once per frame
	void Update ()
	{
	    // Only the network owner corrects the position, so the correction runs on one peer.
	    if (networkView.isMine == true)
	    {
	        // if key is oob, bring it back to ground level.
	        if (transform.position.y < -10.0f)
	        {
	            // Example: a key at (3, -12, 5) moves to (3, 1, 5).
	            transform.position = new Vector3(transform.position.x, 1.0f, transform.position.z);
	        }
	    }
	}

	[RPC]
	public void PickUp (NetworkMessageInfo info)
	{
		if (pickedUp == false)
		{
			pickedUp = true;
			
			Rigidbody rigidBody = gameObject.GetComponent<Rigidbody> ();
			rigidBody.useGravity = false;
			gameObject.collider.enabled = false;
		}
	}

	[RPC]
	public void Drop (Vector3 dropPos ,NetworkMessageInfo info)
	{	
		// Physics is turned back on before the move, so the key falls from dropPos.
		Rigidbody rigidBody = (Rigidbody) gameObject.GetComponent("Rigidbody");
		rigidBody.useGravity = true;
		gameObject.collider.enabled = true;
		
		pickedUp = false;
		
		gameObject.transform.position = dropPos;
		audio.PlayOneShot(dropSound);
	}
	
	[RPC]
	public void ReplaceKeyAtPickedPos()
	{
		// On the owning peer, Update then sees y below -10 and lifts the key to (-1000, 1, -1000).
		transform.position = new Vector3(-1000, -1000, -1000);
	}
}
