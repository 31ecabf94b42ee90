/*
 * Keeps one instance alive across scene loads and copies its AudioSource and clips into static
 * fields, so the static methods work without a reference to it. The setters choose the clip and
 * playSound plays it; all of them need Awake to have run first.
 */
using UnityEngine;

public class SoundSingleton : MonoBehaviour {

	public static AudioSource soundSource;
	public AudioClip stranglerFeedback;
	public AudioClip startGameSound;

	public static  AudioClip staticStranglerFeedback;
	public static  AudioClip staticStartGameSound;
    
    // Singleton instance.
	private static SoundSingleton instance=null;
    
    // Singleton accessor.
	public static SoundSingleton Instance {
		get {
		return instance;
		}
	}

	void Awake(){
		// if the singleton hasn't be initialized yet
				if (instance != null && instance != this) {
						Destroy (this.gameObject);
						return;
				}
		
				instance = this;
				soundSource = GetComponent< AudioSource > ();
				staticStranglerFeedback = stranglerFeedback;
				staticStartGameSound = startGameSound;
				//Sets this to not be destroyed when reloading scene
				DontDestroyOnLoad (this.gameObject);
	}

	public static void playSound(){
		soundSource.Play ();
	}

	public static void setStranglerFeedbackSound () {
		soundSource.clip = staticStranglerFeedback;
	} 

	public  static void setStartGameSound () {
		soundSource.clip = staticStartGameSound;
	}
}
