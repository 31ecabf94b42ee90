/*
 * Lets the owning player shout. A Cry call plays the shout on every peer, and each other player's
 * object is sent a Hear call carrying the shouter's position, addressed to that object's owner. A
 * new shout is held back while the sound is still playing, or until more than timeBetweenTwoShouts
 * seconds have passed since the last one.
 */
using UnityEngine;

public class CryOut : MonoBehaviour {

    public AudioSource audioSource;
    private PlayersList m_playersList;
    private AnimationYoung animYoung;

    public float timeBetweenTwoShouts;
    private float cryTimer;

	// Use this for initialization
	void Start () {
		if (networkView && networkView.isMine) {
			GameObject playerlist = GameObject.FindWithTag ("PlayersList");
			if (playerlist) {
				m_playersList = playerlist.GetComponent<PlayersList> (); 
			}
			animYoung = GetComponent<AnimationYoung> ();
		}
	}
	
	// Update is called once per frame
	void Update () {
        cryTimer += Time.deltaTime;
		if (Input.GetButtonDown("Cry") && networkView && networkView.isMine && !audioSource.isPlaying && cryTimer > timeBetweenTwoShouts) {
            networkView.RPC("Cry", RPCMode.All, new object[] { });
            cryTimer = 0;

            if (m_playersList) {
                foreach (PlayersList.PlayerEntry entry in m_playersList.playersList) {
                    // Skips entries owned by this peer, so the shouter is not told of its own
                    // shout.
                    if (entry.player.networkView.owner != Network.player) {
                        entry.player.networkView.RPC("Hear", entry.player.networkView.owner, new object[] { transform.position });
                    }
                }
            }
        }
    }

	[RPC]
	public void Cry() {
		if(audioSource && !audioSource.isPlaying)
        	audioSource.Play ();
    }
}
