/*
 * Every 0.05 seconds of frame time, the renderer's main texture moves to the next entry of
 * screens, wrapping back to the first.
 */
using UnityEngine;

public class ScreenNoiseScript : MonoBehaviour {
    public Texture[] screens;

    private float m_timer = 0;
    private int m_index = 0;

	void Start () {	
	}	
	
	void Update () {
        m_timer += Time.deltaTime;
        if (m_timer > 0.05)
        {
            m_timer = 0;            
            ++m_index;
            if (m_index >= screens.Length)
                m_index = 0;
            renderer.material.SetTexture("_MainTex", screens[m_index]);
        }
	}
}
