/*
 * Picks up items whose trigger enters this pick-up area, but only on the peer that owns the parent
 * object. Unless auto-loot is on, the trigger collider is live only while Action is held, so
 * pick-ups happen on demand. Keys take their own path: they go to the inventory's key slot, are
 * announced to every peer through a PickUp call, and mark the player as holding a key.
 */
using UnityEngine;

public class CollisionPickUp : MonoBehaviour {

	public Inventaire m_inventory;
	public bool m_autoLoot;
	public LayerMask layerItem;
	private BoxCollider m_collider;
	// Use this for initialization
	void Start () {
		layerItem = LayerMask.NameToLayer ("Item");
		m_collider = gameObject.GetComponent<BoxCollider> ();
		gameObject.layer = LayerMask.NameToLayer ("ItemPickupAOE");
	}
	
	// Update is called once per frame
	void Update () {
		if (!m_autoLoot) {
			if(m_collider.enabled && !Input.GetButton("Action")) {
				m_collider.enabled = false;
			}
			else if(!m_collider.enabled && Input.GetAxis("Action") > 0.0F) {
				m_collider.enabled = true;
			}
		}
	}

	void OnTriggerEnter(Collider collisionInfo) {
		if(collisionInfo.gameObject.layer == layerItem && collisionInfo.gameObject.tag != "Shoot"){
			if(collisionInfo.gameObject.tag == "Key" && transform.parent.gameObject.networkView.isMine) {
				PlayerScript script = transform.parent.gameObject.GetComponent<PlayerScript>();

				if(script && !script.isKeyStunned()) {
					m_inventory.AddKey(collisionInfo.gameObject);
					collisionInfo.gameObject.networkView.RPC("PickUp", RPCMode.All, new object[]{});
					script.PickKey();
				}
			}
			else if(transform.parent.gameObject.networkView.isMine) {
				m_inventory.AddItem (collisionInfo.gameObject);
			}
		}
	}

}
