using UnityEngine;

public class TVCookieScript : MonoBehaviour {
	public Texture[] cookies;
	private Light m_light = null;
	private float m_timer = 0.0f;
	private int m_index = 0;
	// Use this for initialization
	void Start () {
		m_light = GetComponent<Light>();
	}
	
	// Update is called once per frame
	void Update () {
		m_timer += Time.deltaTime; 
		// Moves to the next cookie every 0.05 seconds, about 20 per second, no matter the frame
		// rate; an empty cookie array throws.
		if(m_timer > 0.05)
		{
			m_timer = 0.0f; 
			m_index++; 
			if(m_index >= cookies.Length)
			{
				m_index = 0; 
			}
			m_light.cookie = cookies[m_index];
		}
	}
}
