/*
 * Plays a logo movie and then a voiced cinematic as full-screen GUI textures before the main menu,
 * but only once per run of the program and only while the stored playVideo preference is not 0.
 * Start decides whether to skip, Update moves from logo to cinematic once the logo's duration has
 * elapsed, and OnGUI draws the active movie and ends the cinematic, handing control and music back
 * to the menu.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class movie_script : MonoBehaviour 
{
	public MovieTexture m_CinematiqueMovie;
	public MovieTexture m_LogoMovie;
	public AudioClip EnglishVoice;
	public AudioClip FrenchVoice;
	private int m_bPlayLogo;
	private bool m_bPlayCinematique;
    /// <summary>
    /// Static, so it outlives the destroyed object: once the cinematic has ended, later loads of
    /// this scene skip the intro.
    /// </summary>
    private static bool m_bIsFirstPlaying = true;
    private float m_timerMovieScript;
	
	private menu_script _menu;

	void Start () 
	{
		GameObject filePointer = GameObject.Find("ObjectMainMenu");
        _menu = filePointer.GetComponent<menu_script>();

        if( PlayerPrefs.HasKey("playVideo"))
        {
            m_bPlayLogo = PlayerPrefs.GetInt("playVideo");
        }
        else
        {
            // With no stored preference the intro plays, and 1 is saved so the key exists next
            // time.
            m_bPlayLogo = 1;
            PlayerPrefs.SetInt("playVideo", m_bPlayLogo);
        }

        if (m_bPlayLogo == 0 || !m_bIsFirstPlaying)
        {
			Destroy(gameObject);
			_menu.musicSource.Play();
    	}
    	else
    	{
			Screen.showCursor = false;
			menu_script.m_bIsActivated = false;
			m_LogoMovie.Play();
    	}
    }

	void Update () 
	{
		m_timerMovieScript += Time.deltaTime;
        
		if(m_bPlayLogo == 1 && m_LogoMovie.duration < m_timerMovieScript)
		{
			m_LogoMovie.Stop();
			
			m_bPlayLogo = 0;
			m_bPlayCinematique = true;
			m_CinematiqueMovie.Play();
			// Language 0 selects the French clip; any other value selects English.
			audio.PlayOneShot(menu_script.Language == 0 ? FrenchVoice : EnglishVoice);
			_menu.GetComponent<subtitle_script>().enabled = true;
			
			menu_script.m_timerVideo = 0.0f;
			// Both timers restart here, so the cinematic's duration check and the subtitle timing
			// count from the cinematic's start rather than the logo's.
			m_timerMovieScript = 0.0f;
		}
	}
	
	void OnGUI()
	{
		if(m_bPlayLogo == 1)
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_LogoMovie);
		}
		if(m_bPlayCinematique)
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_CinematiqueMovie);
			// Any key press other than the three mouse buttons skips; clicks alone never end the
			// cinematic.
			if((Input.anyKeyDown && !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1) && !Input.GetMouseButtonDown(2)) ||
				m_CinematiqueMovie.duration < m_timerMovieScript)
			{
				m_CinematiqueMovie.Stop();
				audio.Stop();
				menu_script.m_bIsActivated = true;
				Screen.showCursor = true;
				m_bIsFirstPlaying = false;
				_menu.GetComponent<subtitle_script>().Init();
				_menu.GetComponent<subtitle_script>().enabled = false;
				Destroy(gameObject);
                _menu.musicSource.Play();
    		}
		}
	}
}
