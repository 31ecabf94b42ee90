/*
 * The data classes pair an animation name with its frame count and footfall frames, or wrap a
 * single clip; FootStep caches a child Animator and reads its base-layer state each frame.
 */
using UnityEngine;

[System.Serializable]
public class AnimationData {
	public string animationName;
	public int totalFrame;
	public int[] footFrame;
}

[System.Serializable]
public class Sounds {
	public AudioClip sound;
}

public class FootStep : MonoBehaviour {
	
	private Animator m_animation;
	public AudioClip[] sound;
	
	
	// Use this for initialization
	void Start () {
		m_animation = gameObject.GetComponentInChildren<Animator> ();
	}
	
	// Update is called once per frame
	void Update () {
		AnimatorStateInfo animatorStateInfo = m_animation.GetCurrentAnimatorStateInfo (0);	
	}
}
