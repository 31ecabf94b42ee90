using UnityEngine;

public class WallLamp_Script : MonoBehaviour {

	public Transform lampshade;			// Le container de lampe
	public Shader shaderOn;				// Le shader de lampe allumée
	public Shader shaderOff;			// Le shader de lampe éteinte

	private comportement m_comportement;	// comportement de la lampe
	private AudioSource m_audio;			// son émis par la lampe
	private float m_timer;					// timer local
	private float m_timeout;				// seuil de déclenchement du timer local
	private Animator m_anim;				// animator de la lampe
	private bool m_state; 					// état de la lampe

///////
// Initialisation des valeurs au Start
///////
	void Start () {
		// Random.Range with int arguments excludes the upper bound, so this picks On, Off or
		// Random, but the assignment below always overrides it.
		m_comportement = (comportement)Random.Range(0, 3);
		m_anim = GetComponent<Animator>();
		m_audio = GetComponent<AudioSource>();
		m_comportement = comportement.Random;
		switch (m_comportement) {
			case comportement.On :
				m_state = true;
				if (lampshade != null && shaderOn != null) {
					lampshade.renderer.material.shader = shaderOn;
				}
				break;
			case comportement.Off :
				if (lampshade != null && shaderOff != null) {
					lampshade.renderer.material.shader = shaderOff;
				}
				m_state = false;
				break;
			case comportement.Random :
				m_state = false;
				m_timer = 0.0f;
				// Integer overload: the first toggle comes after a whole number of seconds from 3
				// to 9; later gaps use 6 to 14.
				m_timeout = Random.Range(3, 10);
				break;
		}
	}

///////
// Update
///////
	void Update () {
		switch (m_comportement) {
			case comportement.On :
				break;
			case comportement.Off :
				break;
			case comportement.Random :
				m_timer += Time.deltaTime;
				if (m_timer >= m_timeout) {
					// Each timeout flips the lamp once, swaps the shader to match and plays the
					// sound, so shader, animator and sound stay in step.
					m_state = !m_state;
					if (m_state) {
						if (lampshade != null && shaderOn != null) {
							lampshade.renderer.material.shader = shaderOn;
						}
					}
					else if (lampshade != null && shaderOff != null) {
						lampshade.renderer.material.shader = shaderOff;
					}
					m_timer = 0.0f;
					m_timeout = Random.Range(6, 15);
					if (m_audio != null) {
						m_audio.Play();
					}
				}
				break;
		}
	}

///////
// Update du physic
///////
	void FixedUpdate () {
		// The animator reads the state set in Update; a missing Animator throws here every physics
		// step.
		m_anim.SetBool("On", m_state);
	}

///////////////
//	ENUMS	///
///////////////
	private enum comportement {
		On = 0,
		Off,
		Random
	};
}
