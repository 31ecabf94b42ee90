using UnityEngine;

public class FadeInOutCS : MonoBehaviour
{
	// ========================================
	// ATTRIBUTES
	// ========================================
		public static bool m_bIsFading;
		/// <summary>
		/// At 0.3 per second a full fade takes about 3.3 seconds.
		/// </summary>
		public static float m_fFadeSpeed = 0.3F;
		public Texture m_texDefaultFadeOutTexture;
		/// <summary>
		/// Static state: one fade is shared by every instance and by the static FadeIn and FadeOut
		/// calls.
		/// </summary>
		public static Texture m_texFade;

		private static bool m_bAutomaticallyStop;
		private static bool m_bResetTexture;
		private static float m_fAlpha;
		private static int m_iFadeDir = -1;

	// ========================================
	// FADING FUNCTIONS
	// ========================================
		// Use this for initialization
		void Start ()
		{
			m_bIsFading = false;
			m_texFade = m_texDefaultFadeOutTexture;
		}

		void OnGUI()
		{
			if (m_bIsFading)
			{
				// Depth 0 draws the fade in front of GUI with a higher depth.
				GUI.depth = 0;

				// m_fFadeSpeed is how fast the level will be faded; it steps once a frame, at its
				// repaint.
				if (Event.current.type == EventType.Repaint)
					m_fAlpha += m_iFadeDir * m_fFadeSpeed * Time.deltaTime;

				// Force (clamp) the number between 0 and 1.
				m_fAlpha = Mathf.Clamp01(m_fAlpha);

				// Set color ofGUI
				Color _color = GUI.color;
				_color.a = m_fAlpha;
				GUI.color = _color;

				//Draw Fade Texture
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_texFade);

				// Fade complete ?
				if ((m_iFadeDir == -1 && m_fAlpha <= 0) ||
					(m_iFadeDir == 1 && m_fAlpha >= 1))
				{
					// Without automatic stop the final alpha keeps being drawn every frame.
					if (m_bAutomaticallyStop)
						m_bIsFading = false;
					if (m_bResetTexture)
						m_texFade = m_texDefaultFadeOutTexture;
				}
			}
		}

	// ========================================
	// FUNCTIONS
	// ========================================
		/// <summary>
		/// This method fade the screen (no matter the type of texture it was).
		/// </summary>
		/// <param name="_bAutomaticallyStop">Automatically stop the fade.</param>
		/// <param name="_bResetTexture">Refit the default texture after fading.</param>
		public static void FadeIn(bool _bAutomaticallyStop = true, bool _bResetTexture = true)
		{
			// Fade in starts opaque and goes toward transparent; fade out does the reverse.
			m_fAlpha = 1;
			m_iFadeDir = -1;
			m_bIsFading = true;
			m_bAutomaticallyStop = _bAutomaticallyStop;
			m_bResetTexture = _bResetTexture;
		}

		/// <summary>
		/// This method fade the screen (no matter the type of texture it was).
		/// </summary>
		/// <param name="_bAutomaticallyStop">Automatically stop the fade.</param>
		/// <param name="_bResetTexture">Refit the default texture after fading.</param>
		public static void FadeOut(bool _bAutomaticallyStop = false, bool _bResetTexture = true)
		{
			m_fAlpha = 0;
			m_iFadeDir = 1;
			m_bIsFading = true;
			m_bAutomaticallyStop = _bAutomaticallyStop;
			m_bResetTexture = _bResetTexture;
		}

		/// <summary>
		/// Every level load clears the fade and restores the default texture.
		/// </summary>
		void OnLevelWasLoaded(int level)
		{
			m_bIsFading = false;
			m_texFade = m_texDefaultFadeOutTexture;
		}
}
