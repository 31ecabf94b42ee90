/*
 * Toggles a door between open and closed, picking a random clip from the sound group for the new
 * state; the closing sound starts 0.8 seconds late. Use toggles this copy and sends NetworkUse to
 * the other peers, which repeat the toggle on their copies; UseLocal toggles only this copy. Each
 * path flips m_isOpen, so the copies stay in step only while every use reaches all of them.
 */
using UnityEngine;

[System.Serializable]
public class doorSound
{
	public string soundName;
	public AudioClip[] sound;
}
public class Door : MonoBehaviour {
    private bool m_isOpen = false;
	public doorSound[] doorSounds;
	private Animator anim;
    /// <summary>
    /// Indices into doorSounds: entry 0 holds the opening clips and entry 1 the closing ones.
    /// </summary>
    static readonly int OPEN = 0; 
	private static readonly int CLOSE = 1;

	void Awake() {
		gameObject.layer = LayerMask.NameToLayer("Door");
		anim = GetComponent<Animator>();
	}


	public void Use() {
		networkView.RPC("NetworkUse", RPCMode.Others, new object[] { });

		if(m_isOpen) {	
			if(doorSounds.Length > CLOSE && doorSounds[CLOSE].sound.Length > 0) {
				// The integer Random.Range excludes its upper bound, so with three clips the index
				// is 0, 1 or 2; a null clip leaves the previous clip in place.
				int soundIndex = Random.Range(0, doorSounds[CLOSE].sound.Length);
				if(doorSounds[CLOSE].sound[soundIndex]) audio.clip = doorSounds[CLOSE].sound[soundIndex];
			}

			anim.SetTrigger("Close");
			audio.PlayDelayed(0.8F);
		}
		else {
			if(doorSounds.Length > 0 && doorSounds[OPEN].sound.Length > 0) {
				int soundIndex = Random.Range(0, doorSounds[OPEN].sound.Length);
				if(doorSounds[OPEN].sound[soundIndex]) audio.clip = doorSounds[OPEN].sound[soundIndex];
			}

			anim.SetTrigger("Open");
			audio.Play();
		}

		m_isOpen = !m_isOpen;
    }

	public void UseLocal() {
		if(m_isOpen) {

			int soundIndex = Random.Range(0, doorSounds[CLOSE].sound.Length);
			if(doorSounds[CLOSE].sound.Length > 0 && doorSounds[CLOSE].sound[soundIndex]) audio.clip = doorSounds[CLOSE].sound[soundIndex];

			anim.SetTrigger("Close");
			audio.PlayDelayed(0.8F);
		}
		else {

			int soundIndex = Random.Range(0, doorSounds[OPEN].sound.Length);
			if(doorSounds[OPEN].sound.Length > 0 && doorSounds[OPEN].sound[soundIndex]) audio.clip = doorSounds[OPEN].sound[soundIndex];

			anim.SetTrigger("Open");
			audio.Play();
		}
		m_isOpen = !m_isOpen;
	}
	[RPC]
	public void NetworkUse() {
		if(m_isOpen) {	
			if(doorSounds.Length > CLOSE && doorSounds[CLOSE].sound.Length > 0) {
				int soundIndex = Random.Range(0, doorSounds[CLOSE].sound.Length);
				if(doorSounds[CLOSE].sound[soundIndex]) audio.clip = doorSounds[CLOSE].sound[soundIndex];
			}

			anim.SetTrigger("Close");
			audio.PlayDelayed(0.8F);
		}
		else {
			if(doorSounds.Length > 0 && doorSounds[OPEN].sound.Length > 0) {
				int soundIndex = Random.Range(0, doorSounds[OPEN].sound.Length);
				if(doorSounds[OPEN].sound[soundIndex]) audio.clip = doorSounds[OPEN].sound[soundIndex];
			}

			anim.SetTrigger("Open");
			audio.Play();
		}
		
		m_isOpen = !m_isOpen;
	}
}
