/*
 * Runs a two-language immediate-mode menu that serves either as the main menu or as the in-game
 * pause menu, chosen by isMainMenu. Update opens and closes the pause menu on the Pause button and
 * freezes the player's components while it is open. OnGUI first rescales every layout rect from a
 * 1920x1080 reference, then draws the screen named by m_CurrentStateMenu, with the options screens
 * chosen by m_CurrentStateOption. Settings live in public fields, and the iCopy* fields hold the
 * applied values: CopyData takes a snapshot when the menu opens, Apply buttons write PlayerPrefs
 * and update the snapshot, and SaveData puts the snapshot back into the live fields. Every
 * localized text and rect is an array indexed by the static Language, where 0 is French and 1 is
 * English.
 */
using UnityEngine;

/// <summary>
/// The attribute ensures an AudioSource exists, because Extra plays the intro voice and menu music
/// through this object's own audio component.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class menu_script : MonoBehaviour {
	public 	GUISkin	GUISkin_Button;
	public	GUISkin	m_usedSkin;
	
	/// <summary>
	/// Being static, the flag is shared by every instance. While it is false, OnGUI still applies
	/// the skin and rescales but draws nothing, and Update only advances m_timerVideo.
	/// </summary>
	public static bool m_bIsActivated = true; // Permet d'activer / désactiver le script (principalement pour gameover)

	//Background pour le menu --> durant la scene en jeu
	public Texture m_texMenuBackground;
	public Texture m_texInGameMenuBackground;
	public Texture m_textureContinue;
	
	//Image pour le tutoriel
	public Texture m_textureStranglerControl_EN;
	public Texture m_textureStranglerControl_FR;
	public Texture m_textureYoungControl_EN;
	public Texture m_textureYoungControl_FR;
	public Texture m_textureTuto_FR;
	public Texture m_textureTuto_EN;
	
	//enum state menu ( start menu, options, crédit...)
	public enum STATE_MENU {OnMenu, OnPlay, OnOptions, OnCredit, OnBackMenu, OnQuit, OnDisconnect, OnTutorial, OnGameOver};
	/// <summary>
	/// Starts at OnMenu, the enum's first value. It is drawn only while isDisplayingButton is true,
	/// and OnDisconnect and OnGameOver are one-shot states that switch to OnPlay on the frame they
	/// run.
	/// </summary>
	private STATE_MENU m_CurrentStateMenu;
	
	//enum state option (gameplay, video, audio)
	private enum STATE_OPTIONS {OnOptions, OnGameplay, OnVideo, OnAudio, OnLanguage};
	/// <summary>
	/// Reset to the options list both when Options is chosen and when a sub-screen's Return is
	/// pressed.
	/// </summary>
	private STATE_OPTIONS m_CurrentStateOption;
	
	//enum state de l'interface de jeu ( salle des serveurs, lobby)
	public enum GAMES {OnServerRoom, OnLobby};
	/// <summary>
	/// Passed to games_room every frame in OnPlay on the main menu, and set by setGameState or
	/// forced to OnLobby by the game-over state.
	/// </summary>
	private GAMES m_StateOnGames;

	//button attributes
	public BUTTON[] ButtonPlay = new BUTTON[2] {new BUTTON("Jouer", new Rect(250, 250, 130, 75)), new BUTTON("Play", new Rect(250, 250, 125, 75))};
	public BUTTON[] ButtonTutorial = new BUTTON[2] { new BUTTON("Didacticiel", new Rect(250, 375, 250, 75)), new BUTTON("Tutorial", new Rect(250, 375, 200, 75)) };
	public BUTTON[] ButtonOptions = new BUTTON[2] {new BUTTON("Options", new Rect(250, 500, 160, 75)), new BUTTON("Options", new Rect(250, 500, 160, 75))};
	public BUTTON[] ButtonExtra = new BUTTON[2] {new BUTTON("Extras", new Rect(250, 625, 160, 75)), new BUTTON("Extras", new Rect(250, 625, 160, 75))};
	public BUTTON[] ButtonQuit = new BUTTON[2] {new BUTTON("Quitter", new Rect(250, 750, 160, 75)), new BUTTON("Quit", new Rect(250, 750, 115, 75))};
	
	//gameplay
	public BUTTON[] ButtonControl = new BUTTON[2] {new BUTTON("Jouabilité", new Rect(250, 250, 225, 75)), new BUTTON("Gameplay", new Rect(250, 250, 210, 75))};
	/// <summary>
	/// Label prefixes indexed by Language; the current numeric value is appended when drawn.
	/// </summary>
	private string[] szSensitivity = new string[] {"Sensibilité : ", "Sensitivity : "};
	private string[] szContinue = new string[] {"Voulez-vous quitter le jeu ?", "Do you want to quit the application ?"};
	private string[] szResolution = new string[] {"Résolution : ", "Resolution : "};
	
	/// <summary>
	/// Stored Sensitivity always includes this offset, while the slider works on Sensitivity minus
	/// the offset. With the defaults, a first run stores 5 + 1 = 6 and the slider shows 5.
	/// </summary>
	public float m_fSensitivityOffset = 1.0f;
	public float Sensitivity = 5.0f;
	
	/// <summary>
	/// Per-language rect of the quit question, positioned differently because the two sentences
	/// differ in length.
	/// </summary>
	private Rect[] RectContinue = new Rect[2] {new Rect(675, 475, 700, 75), new Rect(600, 475, 700, 75)};
	private Rect RectSliderSensitivity = new Rect(550, 405, 300, 25);
	private Rect RectSliderResolution = new Rect(725, 405, 300, 25);
	private Rect RectSliderGraphics = new Rect(725, 280, 300, 25);
	private Rect RectSensitivity = new Rect(250, 375, 300, 75);
	private Rect RectResolution = new Rect(250, 375, 500, 75);
	
	//Video
	public BUTTON[] ButtonVideo = new BUTTON[2] {new BUTTON("Vidéo", new Rect(250, 375, 130, 75)), new BUTTON("Video", new Rect(250, 375, 130, 75))};
	public BUTTON[] ButtonAudio = new BUTTON[2] {new BUTTON("Audio", new Rect(250, 500, 130, 75)), new BUTTON("Audio", new Rect(250, 500, 130, 75))};
	public BUTTON[] ButtonDefLanguage = new BUTTON[2] {new BUTTON("Langues", new Rect(250, 625, 180, 75)), new BUTTON("Languages", new Rect(250, 625, 240, 75))};
	public BUTTON[] ButtonReturn = new BUTTON[2] {new BUTTON("Retour", new Rect(250, 750, 150, 75)), new BUTTON("Back", new Rect(250, 750, 115, 75))};
	public BUTTON[] ButtonResume = new BUTTON[2] {new BUTTON("Continuer", new Rect(250, 250, 210, 75)), new BUTTON("Resume", new Rect(250, 250, 155, 75))};
	public BUTTON[] ButtonBackToMenu = new BUTTON[2] {new BUTTON("Retour au menu", new Rect(250, 375, 315, 75)), new BUTTON("Back to menu", new Rect(250, 375, 260, 75))};
	public BUTTON[] ButtonApply = new BUTTON[2] {new BUTTON("Appliquer", new Rect(825, 750, 400, 75)), new BUTTON("Apply", new Rect(900, 750, 140, 75))};
	public BUTTON[] ButtonNo = new BUTTON[2] {new BUTTON("Non", new Rect(1000, 625, 100, 75)), new BUTTON("No", new Rect(1025, 625, 100, 75))};
	public BUTTON[] ButtonYes = new BUTTON[2] {new BUTTON("Oui", new Rect(775, 625, 100, 75)), new BUTTON("Yes", new Rect(775, 625, 100, 75))};
	public BUTTON[] ButtonReturnTuto = new BUTTON[2] { new BUTTON("Retour", new Rect(890, 950, 140, 75)), new BUTTON("Back", new Rect(910, 950, 110, 75)) };
	public BUTTON[] ButtonCredit = new BUTTON[2] {new BUTTON("Crédits", new Rect(250, 375, 160, 75)), new BUTTON("Credits", new Rect(250, 375, 160, 75))};
	public BUTTON[] ButtonCinematique = new BUTTON[2] { new BUTTON("Cinématique", new Rect(250, 250, 250, 75)), new BUTTON("Cinematic", new Rect(250, 250, 250, 75)) };
	public BUTTON[] ButtonRightArrow = new BUTTON[2] { new BUTTON(string.Empty, new Rect(1047, 968, 33, 46)), new BUTTON(string.Empty, new Rect(1025, 968, 33, 46)) };
	public BUTTON[] ButtonLeftArrow = new BUTTON[2] { new BUTTON(string.Empty, new Rect(835, 968, 33, 46)), new BUTTON(string.Empty, new Rect(855, 968, 33, 46)) };
	public BUTTON[] LabelStranglerDead = new BUTTON[2] { new BUTTON("Le strangler est mort", new Rect(90, 100, 600, 70)), new BUTTON("Strangler is dead", new Rect(90, 100, 600, 70)) };
	
	/// <summary>
	/// Two-level arrays are indexed [Language][setting value], so the 0/1 toggle value directly
	/// picks the label to show, for example ButtonCamera[1][1] reads "Reverse Camera : Yes".
	/// </summary>
	public BUTTON[][] ButtonLanguage = new BUTTON[2][]{ new BUTTON[2] { new BUTTON("Langue : Français", new Rect(250, 250, 375, 75)), new BUTTON("Langue : Anglais", new Rect(250, 250, 375, 75)) },
														 new BUTTON[2] { new BUTTON("Language : French", new Rect(250, 250, 375, 75)), new BUTTON("Language : English", new Rect(250, 250, 375, 75)) } };

	public BUTTON[][] ButtonCamera = new BUTTON[2][]{ new BUTTON[2] {new BUTTON("Caméra Inversée : Non", new Rect(250, 250, 425, 75)), new BUTTON("Caméra Inversée : Oui", new Rect(250, 250, 425, 75))},
														 new BUTTON[2] {new BUTTON("Reverse Camera : No", new Rect(250, 250, 425, 75)), new BUTTON("Reverse Camera : Yes", new Rect(250, 250, 425, 75))} };
	
	public BUTTON[][] ButtonMotionBlur = new BUTTON[2][]{ new BUTTON[2] {new BUTTON("Flou de mouvement : Non", new Rect(250, 625, 460, 75)), new BUTTON("Flou de mouvement : Oui", new Rect(250, 625, 450, 75))},
														 new BUTTON[2] {new BUTTON("Motion Blur : No", new Rect(250, 625, 325, 75)), new BUTTON("Motion Blur : Yes", new Rect(250, 625, 325, 75))} };
	
	public BUTTON[][] ButtonFullScreen = new BUTTON[2][]{ new BUTTON[2] {new BUTTON("Plein Ecran : Non", new Rect(250, 500, 340, 75)), new BUTTON("Plein Ecran : Oui", new Rect(250, 500, 325, 75))},
														 new BUTTON[2] {new BUTTON("Fullscreen : No", new Rect(250, 500, 325, 75)), new BUTTON("Fullscreen : Yes", new Rect(250, 500, 325, 75))} };
	
	public BUTTON[][] ButtonSubtitle = new BUTTON[2][]{ new BUTTON[3] {new BUTTON("Sous-titres : Anglais", new Rect(250, 375, 400, 75)), new BUTTON("Sous-titres : Français", new Rect(250, 375, 410, 75)), new BUTTON("Sous-titres : Aucun", new Rect(250, 375, 400, 75))},
														 new BUTTON[3] {new BUTTON("Subtitles : English", new Rect(250, 375, 350, 75)), new BUTTON("Subtitles : French", new Rect(250, 375, 340, 75)), new BUTTON("Subtitles : Off", new Rect(250, 375, 325, 75))} };
	
	public BUTTON[][] ButtonHeadBobbing = new BUTTON[2][]{ new BUTTON[2] {new BUTTON("Mouvement de tête : Non", new Rect(250, 500, 450, 75)), new BUTTON("Mouvement de tête : Oui", new Rect(250, 500, 450, 75))},
														 new BUTTON[2] {new BUTTON("Headbobbing : No", new Rect(250, 500, 325, 75)), new BUTTON("Headbobbing : Yes", new Rect(250, 500, 340, 75))} };
	
	public BUTTON[][] ButtonOcculusRift = new BUTTON[2][]{ new BUTTON[2] {new BUTTON("Réalité Virtuelle : Non", new Rect(250, 625, 425, 75)), new BUTTON("Réalité Virtuelle : Oui", new Rect(250, 625, 425, 75))},
														 new BUTTON[2] {new BUTTON("Virtual Reality : No", new Rect(250, 625, 375, 75)), new BUTTON("Virtual Reality : Yes", new Rect(250, 625, 385, 75))} };
	
	public BUTTON[][] ButtonReplayVideo = new BUTTON[2][]{ new BUTTON[2] {new BUTTON("Cinématique d'intro : Désactiver", new Rect(250, 625, 600, 75)), new BUTTON("Cinématique d'intro : Activer", new Rect(250, 625, 600, 75))},
														 new BUTTON[2] {new BUTTON("Cinematic Intro : Deactivate", new Rect(250, 625, 530, 75)), new BUTTON("Cinematic Intro : Activate", new Rect(250, 625, 500, 75))} };
	
	/// <summary>
	/// Six labels per language, indexed by the Graphics quality level 0 to 5.
	/// </summary>
	public BUTTON[][] ButtonGraphics = new BUTTON[2][]{ new BUTTON[6] { new BUTTON("Graphisme : Très Bas", new Rect(250, 250, 500, 75)), new BUTTON("Graphisme : Bas", new Rect(250, 250, 500, 75)), new BUTTON("Graphisme : Moyen", new Rect(250, 250, 500, 75)), new BUTTON("Graphisme : Haut", new Rect(250, 250, 500, 75)), new BUTTON("Graphisme : Très Haut", new Rect(250, 250, 500, 75)), new BUTTON("Graphisme : Ultra", new Rect(250, 250, 500, 75)) },
														  new BUTTON[6] {new BUTTON("Graphics : Fastest", new Rect(250, 250, 500, 75)), new BUTTON("Graphics : Fast", new Rect(250, 250, 500, 75)), new BUTTON("Graphics : Simple", new Rect(250, 250, 500, 75)), new BUTTON("Graphics : Good", new Rect(250, 250, 500, 75)), new BUTTON("Graphics : Beautiful", new Rect(250, 250, 500, 75)), new BUTTON("Graphics : Fantastic", new Rect(250, 250, 500, 75))} };

	private Rect RectSliderVolumeMusic = new Rect(650, 405, 300, 25);
	private Rect RectSliderVolumeSound= new Rect(650, 530, 300, 25);
	private Rect RectVolumeMusic = new Rect(250, 375, 385, 75);
	private Rect RectVolumeSound = new Rect(250, 500, 375, 75);
	/// <summary>
	/// Background of the in-game menu, covering the full reference height but only 1268 of the 1920
	/// reference pixels in width.
	/// </summary>
	private Rect RectIGMenuLayer = new Rect(0, 0, 1268, 1080);
	private Rect RectAlertBG = new Rect(706, 404, 508, 272);
	private string[] szVolumeMusic = new string[] {"Volume Musique :  ", "Music Volume :  "};
	private string[] szVolumeSound = new string[] {"Volume Son :  ", "Sound Volume :  "};
	public	bool			isMainMenu = true;

	//Message d'alerte du menu
	private float m_fRatioWidth = 1.0f;
	private float m_fRatioHeight = 1.0f;
	private string[] szTitleWarning = new string[] {	"Attention !", "Warning !"};
	private string[] szMessageWarning = new string[] {	"Vous devez redémarrer le jeu pour prendre en compte l'option de flou de mouvement", "You need to restart the game to take into account the option of motion blur"};
	/// <summary>
	/// Alert box pieces in reference coordinates, drawn only by GUIAlertBoxMenu.
	/// </summary>
	private BUTTON[] m_boxAlertMenu = new BUTTON[2] {new BUTTON(string.Empty, new Rect(706, 404, 508, 272)), new BUTTON(string.Empty, new Rect(706, 404, 508, 272))};
	private BUTTON[] m_lblAlertTitleMenu = new BUTTON[2] {new BUTTON("Une erreur est survenue", new Rect(706, 464, 508, 50)), new BUTTON("An error occured", new Rect(706, 464, 508, 50))};
	private BUTTON[] m_lblAlertMessageMenu = new BUTTON[2] {new BUTTON(string.Empty, new Rect(706, 434, 508, 242)), new BUTTON(string.Empty, new Rect(706, 434, 508, 242))};
	private BUTTON[] m_btnAlertOKMenu = new BUTTON[2] {new BUTTON("OK", new Rect(1060, 600, 100, 50)), new BUTTON("OK", new Rect(1060, 600, 100, 50))};

    // user settings
    public int ReverseCamera = 0;
    public int MotionBlur = 0;
    public int isFullscreen = 0;
	public int Graphics = 5;
	public int Subtitle = 0;
	public int Headbobbing = 1;
	public int ReplayVideo = 0;
	/// <summary>
	/// Static, so every instance reads the same language index when picking texts, rects and
	/// textures.
	/// </summary>
	public static int Language = 0;
	public float VolumeMusic = 50.0f;
	public float VolumeSound = 50.0f;

	/// <summary>
	/// Index into Screen.resolutions chosen on the resolution slider. Start sets it to the entry
	/// matching the current screen size, and it stays 0 if none matches.
	/// </summary>
	private int iCountResolution = 0;
	/// <summary>
	/// Static values shared by all instances. OnGUI counts the timer up and clears the flag once it
	/// reaches 3 seconds.
	/// </summary>
	public static bool m_bDisplayStranglerDeath;
	public static float m_fTimerDisplayStranglerDeath;
	/// <summary>
	/// When true, the in-game menu shows the Yes/No quit confirmation instead of its buttons and
	/// hides the background layer.
	/// </summary>
	bool isQuit = false;
	/// <summary>
	/// Whether the menu is drawn at all. Start makes it true only on the main menu, and in game the
	/// Pause button toggles it.
	/// </summary>
	bool isDisplayingButton;
	/// <summary>
	/// Set by the first FreezeCamera call, so player components are looked up only once.
	/// </summary>
	bool isLoaded = false;
	/// <summary>
	/// Current tutorial page, from 0 to 2.
	/// </summary>
	int iCountTuto = 0;

	//GameRoom script
	private games_room m_gameInterfaceComponent;
	
	// Copy data for apply properties
	private int iCopyFullscreen = 0;
	/// <summary>
	/// Applied values. An Apply button copies the live field here, and SaveData copies these back
	/// over the live fields, so an edit left unapplied is undone.
	/// </summary>
	private int iCopyResolution = 0;
	private int iCopyMotionBlur = 0;
	private int iCopyGraphics = 0;
	private int iCopyLanguage = 0;
	private int iCopyReverseCamera = 0;
	private float iCopySensitivity = 0.0f;
	private float iCopyVolumeMusic = 0.0f;
	private float iCopyVolumeSound = 0.0f;
	private int iCopySubtitle = 0;
	private int iCopyHeadbobbing = 0;
	private int iCopyReplayVideo = 0;

	//Access player input script
	private vp_FPInput m_input;
	/// <summary>
	/// Player components found by tag. Any of them may be null, and FreezeCamera checks each one
	/// before use.
	/// </summary>
	private vp_FPCamera m_mainCamera;
	private vp_FPCamera m_light;
	private Inventaire m_inventaire;
	private vp_FPController m_controller;
	private StranglerProtection m_strangulation;

	//Videos
	public MovieTexture movie_cinematic; // Vidéo d'intro
	public MovieTexture movie_credit; // Vidéo des crédits
	public MovieTexture movie_picture; // Images défilantes durant les crédits
	public AudioClip EnglishVoice;
	public AudioClip FrenchVoice;
	/// <summary>
	/// True while a credits or intro video is playing. It hides the Extra and Return buttons and
	/// makes Update advance m_timerVideo.
	/// </summary>
	private bool m_bPlayVideo = false;
	/// <summary>
	/// Seconds since the current video started, compared with the movie duration to end or switch
	/// it.
	/// </summary>
	public static float m_timerVideo = 0;

	public AudioClip musicMenu;
	public AudioClip musicCredits;
	/// <summary>
	/// Chooses which video Extra draws: 0 for the credits, 1 for the intro cinematic.
	/// </summary>
	private int iVideo = 0;
	public AudioSource soundSource;
	public AudioSource musicSource;
	public AudioClip returnSound;
	public AudioClip okSound;

	private subtitle_script script_Subtitle;
	/// <summary>
	/// When true, the next drawn frame of the OnMenu screen takes a fresh snapshot through
	/// CopyData. Start and the options-list Return set it.
	/// </summary>
	private bool bisCopyData = false;
	
	/// <summary>
	/// Alert state filled by DisplayAlertBoxMenu and shown by GUIAlertBoxMenu.
	/// </summary>
	private bool m_bDisplayAlert = false;
	private string m_strAlertTitle;
	private string m_strAlertMessage;
	#region InitFunction
	/// <summary>
	/// Loads saved settings, prepares a private skin, finds the current resolution index, and sets
	/// the starting volume and display state for the main or in-game menu.
	/// </summary>
	void Start ()
	{
		LoadPlayerPrefs();
		
		// Working on an instantiated copy lets ResizeButton overwrite font sizes in m_usedSkin
		// while GUISkin_Button keeps the base sizes that each rescale starts from.
		if (null == m_usedSkin)
			m_usedSkin = Instantiate(GUISkin_Button);
			
		// Scans every supported resolution. If the current size appears more than once, the last
		// matching index is kept.
		int itr = 0;
		Resolution[] aResolution = Screen.resolutions;
		foreach (Resolution resolution in aResolution)
		{
			if (Screen.width == resolution.width && Screen.height == resolution.height)
			iCountResolution = itr;
			itr++;
		}

		isDisplayingButton = isMainMenu; //Display true if main menu
		m_gameInterfaceComponent = GetComponent<games_room>();

		// On the main menu the listener volume follows the music setting and subtitles stay off
		// until the intro cinematic runs. For example, VolumeMusic 50 gives AudioListener.volume
		// 0.5.
		if (isMainMenu)
		{
			script_Subtitle = GetComponent<subtitle_script>();
			script_Subtitle.enabled = false;

			AudioListener.volume = VolumeMusic / 100.0f;
			networkView.group = 1;
		}
		else
			AudioListener.volume = VolumeSound / 100.0f;

		// Makes the first OnMenu frame snapshot the settings just loaded, so the Apply buttons
		// start hidden.
		bisCopyData = true;
	}

	/// <summary>
	/// Graphics and fullscreen come from the engine's current state rather than prefs. Every other
	/// key is read if present; if missing, the field's default is written, so a first run stores
	/// the defaults.
	/// </summary>
	private void LoadPlayerPrefs()
	{
		Graphics = QualitySettings.GetQualityLevel();
		isFullscreen = (Screen.fullScreen == true) ? 1 : 0;
		// Read without a HasKey check, so a missing key gives GetInt's default of 0.
		ReplayVideo = PlayerPrefs.GetInt("playVideo");

		if (PlayerPrefs.HasKey("VolumeMusic"))
			VolumeMusic = PlayerPrefs.GetFloat("VolumeMusic");
		else
			PlayerPrefs.SetFloat("VolumeMusic", VolumeMusic);
		
		if (PlayerPrefs.HasKey("VolumeSound"))
			VolumeSound = PlayerPrefs.GetFloat("VolumeSound");
		else
			PlayerPrefs.SetFloat("VolumeSound", VolumeSound);
		
		if (PlayerPrefs.HasKey("Language"))
			Language = PlayerPrefs.GetInt("Language");
		else
			PlayerPrefs.SetInt("Language", Language);
		
		if (PlayerPrefs.HasKey("MotionBlur"))
			MotionBlur = PlayerPrefs.GetInt("MotionBlur");
		else
			PlayerPrefs.SetInt("MotionBlur", MotionBlur);
		
		if (PlayerPrefs.HasKey("Sensitivity"))
			Sensitivity = PlayerPrefs.GetFloat("Sensitivity");
		else
		{
			// The offset is added only when the key is created, because a stored value already
			// includes it.
			Sensitivity += m_fSensitivityOffset;
			PlayerPrefs.SetFloat("Sensitivity", Sensitivity);
		}
		
		if (PlayerPrefs.HasKey("ReverseCamera"))
			ReverseCamera = PlayerPrefs.GetInt("ReverseCamera");
		else
			PlayerPrefs.SetInt("ReverseCamera", ReverseCamera);

		if (PlayerPrefs.HasKey("Headbobbing"))
			Headbobbing = PlayerPrefs.GetInt("Headbobbing");
		else
			PlayerPrefs.SetInt("Headbobbing", Headbobbing);

		if (PlayerPrefs.HasKey("Subtitles"))
			Subtitle = PlayerPrefs.GetInt("Subtitles");
		else
			PlayerPrefs.SetInt("Subtitles", Subtitle);
	}
	
	/// <summary>
	/// Rescales all layout rects and font sizes when the screen size changes. The new ratio is
	/// screen size over 1920x1080, and each rect is multiplied by new ratio over previous ratio, so
	/// repeated calls stay in step. OnGUI calls it every frame, but no work is done unless a ratio
	/// changed.
	/// </summary>
	private void ResizeButton()
	{
		float fRatioWidth = Screen.width / 1920.0f;
		float fRatioHeight = Screen.height / 1080.0f;
		
		if (fRatioWidth != m_fRatioWidth || fRatioHeight != m_fRatioHeight)
		{
			// Despite its name, fOldWidth holds the change factor. Going from 1920x1080 to
			// 1280x720 gives 0.6667 / 1 = 0.6667, turning ButtonPlay's French rect
			// (250,250,130,75) into about (166.7,166.7,86.7,50). Returning to 1920 gives 1 /
			// 0.6667 = 1.5, restoring it.
			float fOldWidth = fRatioWidth / m_fRatioWidth;
			float fOldHeight = fRatioHeight / m_fRatioHeight;
			m_fRatioWidth = fRatioWidth;
			m_fRatioHeight = fRatioHeight;
			
			// Font sizes are recomputed from the base skin times the absolute ratio rather than
			// scaled step by step, so truncating to int never builds up drift. Custom styles use
			// the height ratio, the other styles the width ratio.
			GUI.skin.button.fontSize = (int)(GUISkin_Button.button.fontSize * m_fRatioWidth);
			GUI.skin.label.fontSize = (int)(GUISkin_Button.label.fontSize * m_fRatioWidth);
			GUI.skin.textField.fontSize = (int)(GUISkin_Button.textField.fontSize * m_fRatioWidth);
			GUI.skin.box.fontSize = (int)(GUISkin_Button.box.fontSize * m_fRatioWidth);
			for (int j = 0; j < GUI.skin.customStyles.Length; ++j)
				GUI.skin.customStyles[j].fontSize = (int)(GUISkin_Button.customStyles[j].fontSize * fRatioHeight);

			// Scaling both xMin and xMax moves the rect and scales its width together; the same
			// holds for yMin and yMax.
			RectSliderSensitivity.xMin *= fOldWidth;
			RectSliderSensitivity.yMin *= fOldHeight;
			RectSliderSensitivity.xMax *= fOldWidth;
			RectSliderSensitivity.yMax *= fOldHeight;
			RectSliderVolumeMusic.xMin *= fOldWidth;
			RectSliderVolumeMusic.yMin *= fOldHeight;
			RectSliderVolumeMusic.xMax *= fOldWidth;
			RectSliderVolumeMusic.yMax *= fOldHeight;
			RectSliderVolumeSound.xMin *= fOldWidth;
			RectSliderVolumeSound.yMin *= fOldHeight;
			RectSliderVolumeSound.xMax *= fOldWidth;
			RectSliderVolumeSound.yMax *= fOldHeight;
			RectSliderResolution.xMin *= fOldWidth;
			RectSliderResolution.yMin *= fOldHeight;
			RectSliderResolution.xMax *= fOldWidth;
			RectSliderResolution.yMax *= fOldHeight;
			RectSliderGraphics.xMin *= fOldWidth;
			RectSliderGraphics.yMin *= fOldHeight;
			RectSliderGraphics.xMax *= fOldWidth;
			RectSliderGraphics.yMax *= fOldHeight;
			RectSensitivity.xMin *= fOldWidth;
			RectSensitivity.yMin *= fOldHeight;
			RectSensitivity.xMax *= fOldWidth;
			RectSensitivity.yMax *= fOldHeight;
			RectContinue[Language].xMin *= fOldWidth;
			RectContinue[Language].yMin *= fOldHeight;
			RectContinue[Language].xMax *= fOldWidth;
			RectContinue[Language].yMax *= fOldHeight;
			RectVolumeMusic.xMin *= fOldWidth;
			RectVolumeMusic.yMin *= fOldHeight;
			RectVolumeMusic.xMax *= fOldWidth;
			RectVolumeMusic.yMax *= fOldHeight;
			RectVolumeSound.xMin *= fOldWidth;
			RectVolumeSound.yMin *= fOldHeight;
			RectVolumeSound.xMax *= fOldWidth;
			RectVolumeSound.yMax *= fOldHeight;
			RectResolution.xMin *= fOldWidth;
			RectResolution.yMin *= fOldHeight;
			RectResolution.xMax *= fOldWidth;
			RectResolution.yMax *= fOldHeight;
			RectIGMenuLayer.xMin *= fOldWidth;
			RectIGMenuLayer.yMin *= fOldHeight;
			RectIGMenuLayer.xMax *= fOldWidth;
			RectIGMenuLayer.yMax *= fOldHeight;
			RectAlertBG.xMin *= fOldWidth;
			RectAlertBG.yMin *= fOldHeight;
			RectAlertBG.xMax *= fOldWidth;
			RectAlertBG.yMax *= fOldHeight;
			if (isMainMenu)
			{
				// The subtitle rect is static in subtitle_script and is scaled only by the
				// main-menu instance.
				subtitle_script.m_RectSubtitle.xMin *= fOldWidth;
				subtitle_script.m_RectSubtitle.yMin *= fOldHeight;
				subtitle_script.m_RectSubtitle.xMax *= fOldWidth;
				subtitle_script.m_RectSubtitle.yMax *= fOldHeight;
			}

			//resize all buttons
			for (int i = 0; i < 2; ++i)
			{
				// Arrow for tutorial
				ButtonRightArrow[i].m_Rect.xMin *= fOldWidth;
				ButtonRightArrow[i].m_Rect.yMin *= fOldHeight;
				ButtonRightArrow[i].m_Rect.xMax *= fOldWidth;
				ButtonRightArrow[i].m_Rect.yMax *= fOldHeight;
				ButtonLeftArrow[i].m_Rect.xMin *= fOldWidth;
				ButtonLeftArrow[i].m_Rect.yMin *= fOldHeight;
				ButtonLeftArrow[i].m_Rect.xMax *= fOldWidth;
				ButtonLeftArrow[i].m_Rect.yMax *= fOldHeight;

				//Alert box
				m_btnAlertOKMenu[i].m_Rect.xMin *= fOldWidth;
				m_btnAlertOKMenu[i].m_Rect.yMin *= fOldHeight;
				m_btnAlertOKMenu[i].m_Rect.xMax *= fOldWidth;
				m_btnAlertOKMenu[i].m_Rect.yMax *= fOldHeight;
				m_boxAlertMenu[i].m_Rect.xMin *= fOldWidth;
				m_boxAlertMenu[i].m_Rect.yMin *= fOldHeight;
				m_boxAlertMenu[i].m_Rect.xMax *= fOldWidth;
				m_boxAlertMenu[i].m_Rect.yMax *= fOldHeight;
				m_lblAlertTitleMenu[i].m_Rect.xMin *= fOldWidth;
				m_lblAlertTitleMenu[i].m_Rect.yMin *= fOldHeight;
				m_lblAlertTitleMenu[i].m_Rect.xMax *= fOldWidth;
				m_lblAlertTitleMenu[i].m_Rect.yMax *= fOldHeight;
				m_lblAlertMessageMenu[i].m_Rect.xMin *= fOldWidth;
				m_lblAlertMessageMenu[i].m_Rect.yMin *= fOldHeight;
				m_lblAlertMessageMenu[i].m_Rect.xMax *= fOldWidth;
				m_lblAlertMessageMenu[i].m_Rect.yMax *= fOldHeight;
				ButtonPlay[i].m_Rect.xMin *= fOldWidth;
				ButtonPlay[i].m_Rect.yMin *= fOldHeight;
				ButtonPlay[i].m_Rect.xMax *= fOldWidth;
				ButtonPlay[i].m_Rect.yMax *= fOldHeight;
				ButtonOptions[i].m_Rect.xMin *= fOldWidth;
				ButtonOptions[i].m_Rect.yMin *= fOldHeight;
				ButtonOptions[i].m_Rect.xMax *= fOldWidth;
				ButtonOptions[i].m_Rect.yMax *= fOldHeight;
				ButtonExtra[i].m_Rect.xMin *= fOldWidth;
				ButtonExtra[i].m_Rect.yMin *= fOldHeight;
				ButtonExtra[i].m_Rect.xMax *= fOldWidth;
				ButtonExtra[i].m_Rect.yMax *= fOldHeight;
				ButtonQuit[i].m_Rect.xMin *= fOldWidth;
				ButtonQuit[i].m_Rect.yMin *= fOldHeight;
				ButtonQuit[i].m_Rect.xMax *= fOldWidth;
				ButtonQuit[i].m_Rect.yMax *= fOldHeight;
				ButtonTutorial[i].m_Rect.xMin *= fOldWidth;
				ButtonTutorial[i].m_Rect.yMin *= fOldHeight;
				ButtonTutorial[i].m_Rect.xMax *= fOldWidth;
				ButtonTutorial[i].m_Rect.yMax *= fOldHeight;
				ButtonControl[i].m_Rect.xMin *= fOldWidth;
				ButtonControl[i].m_Rect.yMin *= fOldHeight;
				ButtonControl[i].m_Rect.xMax *= fOldWidth;
				ButtonControl[i].m_Rect.yMax *= fOldHeight;
				ButtonVideo[i].m_Rect.xMin *= fOldWidth;
				ButtonVideo[i].m_Rect.yMin *= fOldHeight;
				ButtonVideo[i].m_Rect.xMax *= fOldWidth;
				ButtonVideo[i].m_Rect.yMax *= fOldHeight;
				ButtonAudio[i].m_Rect.xMin *= fOldWidth;
				ButtonAudio[i].m_Rect.yMin *= fOldHeight;
				ButtonAudio[i].m_Rect.xMax *= fOldWidth;
				ButtonAudio[i].m_Rect.yMax *= fOldHeight;
				ButtonDefLanguage[i].m_Rect.xMin *= fOldWidth;
				ButtonDefLanguage[i].m_Rect.yMin *= fOldHeight;
				ButtonDefLanguage[i].m_Rect.xMax *= fOldWidth;
				ButtonDefLanguage[i].m_Rect.yMax *= fOldHeight;
				ButtonReturn[i].m_Rect.xMin *= fOldWidth;
				ButtonReturn[i].m_Rect.yMin *= fOldHeight;
				ButtonReturn[i].m_Rect.xMax *= fOldWidth;
				ButtonReturn[i].m_Rect.yMax *= fOldHeight;
				ButtonBackToMenu[i].m_Rect.xMin *= fOldWidth;
				ButtonBackToMenu[i].m_Rect.yMin *= fOldHeight;
				ButtonBackToMenu[i].m_Rect.xMax *= fOldWidth;
				ButtonBackToMenu[i].m_Rect.yMax *= fOldHeight;
				ButtonResume[i].m_Rect.xMin *= fOldWidth;
				ButtonResume[i].m_Rect.yMin *= fOldHeight;
				ButtonResume[i].m_Rect.xMax *= fOldWidth;
				ButtonResume[i].m_Rect.yMax *= fOldHeight;
				ButtonApply[i].m_Rect.xMin *= fOldWidth;
				ButtonApply[i].m_Rect.yMin *= fOldHeight;
				ButtonApply[i].m_Rect.xMax *= fOldWidth;
				ButtonApply[i].m_Rect.yMax *= fOldHeight;
				ButtonNo[i].m_Rect.xMin *= fOldWidth;
				ButtonNo[i].m_Rect.yMin *= fOldHeight;
				ButtonNo[i].m_Rect.xMax *= fOldWidth;
				ButtonNo[i].m_Rect.yMax *= fOldHeight;
				ButtonYes[i].m_Rect.xMin *= fOldWidth;
				ButtonYes[i].m_Rect.yMin *= fOldHeight;
				ButtonYes[i].m_Rect.xMax *= fOldWidth;
				ButtonYes[i].m_Rect.yMax *= fOldHeight;
				ButtonReturnTuto[i].m_Rect.xMin *= fOldWidth;
				ButtonReturnTuto[i].m_Rect.yMin *= fOldHeight;
				ButtonReturnTuto[i].m_Rect.xMax *= fOldWidth;
				ButtonReturnTuto[i].m_Rect.yMax *= fOldHeight;
				ButtonCinematique[i].m_Rect.xMin *= fOldWidth;
				ButtonCinematique[i].m_Rect.yMin *= fOldHeight;
				ButtonCinematique[i].m_Rect.xMax *= fOldWidth;
				ButtonCinematique[i].m_Rect.yMax *= fOldHeight;
				ButtonCredit[i].m_Rect.xMin *= fOldWidth;
				ButtonCredit[i].m_Rect.yMin *= fOldHeight;
				ButtonCredit[i].m_Rect.xMax *= fOldWidth;
				ButtonCredit[i].m_Rect.yMax *= fOldHeight;
				LabelStranglerDead[i].m_Rect.xMin *= fOldWidth;
				LabelStranglerDead[i].m_Rect.yMin *= fOldHeight;
				LabelStranglerDead[i].m_Rect.xMax *= fOldWidth;
				LabelStranglerDead[i].m_Rect.yMax *= fOldHeight;

				// The inner loop bounds match the inner array lengths: 2 for toggles, 6 for
				// graphics levels and 3 for subtitle choices.
				for (int j = 0; j < 2; ++j)
				{
					ButtonCamera[i][j].m_Rect.xMin *= fOldWidth;
					ButtonCamera[i][j].m_Rect.yMin *= fOldHeight;
					ButtonCamera[i][j].m_Rect.xMax *= fOldWidth;
					ButtonCamera[i][j].m_Rect.yMax *= fOldHeight;
					ButtonMotionBlur[i][j].m_Rect.xMin *= fOldWidth;
					ButtonMotionBlur[i][j].m_Rect.yMin *= fOldHeight;
					ButtonMotionBlur[i][j].m_Rect.xMax *= fOldWidth;
					ButtonMotionBlur[i][j].m_Rect.yMax *= fOldHeight;
					ButtonReplayVideo[i][j].m_Rect.xMin *= fOldWidth;
					ButtonReplayVideo[i][j].m_Rect.yMin *= fOldHeight;
					ButtonReplayVideo[i][j].m_Rect.xMax *= fOldWidth;
					ButtonReplayVideo[i][j].m_Rect.yMax *= fOldHeight;
					ButtonFullScreen[i][j].m_Rect.xMin *= fOldWidth;
					ButtonFullScreen[i][j].m_Rect.yMin *= fOldHeight;
					ButtonFullScreen[i][j].m_Rect.xMax *= fOldWidth;
					ButtonFullScreen[i][j].m_Rect.yMax *= fOldHeight;
					ButtonLanguage[i][j].m_Rect.xMin *= fOldWidth;
					ButtonLanguage[i][j].m_Rect.yMin *= fOldHeight;
					ButtonLanguage[i][j].m_Rect.xMax *= fOldWidth;
					ButtonLanguage[i][j].m_Rect.yMax *= fOldHeight;
					ButtonHeadBobbing[i][j].m_Rect.xMin *= fOldWidth;
					ButtonHeadBobbing[i][j].m_Rect.yMin *= fOldHeight;
					ButtonHeadBobbing[i][j].m_Rect.xMax *= fOldWidth;
					ButtonHeadBobbing[i][j].m_Rect.yMax *= fOldHeight;
					ButtonOcculusRift[i][j].m_Rect.xMin *= fOldWidth;
					ButtonOcculusRift[i][j].m_Rect.yMin *= fOldHeight;
					ButtonOcculusRift[i][j].m_Rect.xMax *= fOldWidth;
					ButtonOcculusRift[i][j].m_Rect.yMax *= fOldHeight;
				}
				for (int j = 0; j < 6; ++j)
				{
					ButtonGraphics[i][j].m_Rect.xMin *= fOldWidth;
					ButtonGraphics[i][j].m_Rect.yMin *= fOldHeight;
					ButtonGraphics[i][j].m_Rect.xMax *= fOldWidth;
					ButtonGraphics[i][j].m_Rect.yMax *= fOldHeight;
				}
				for (int j = 0; j < 3; ++j)
				{
					ButtonSubtitle[i][j].m_Rect.xMin *= fOldWidth;
					ButtonSubtitle[i][j].m_Rect.yMin *= fOldHeight;
					ButtonSubtitle[i][j].m_Rect.xMax *= fOldWidth;
					ButtonSubtitle[i][j].m_Rect.yMax *= fOldHeight;
				}
			}
		}
	}
	
	/// <summary>
	/// Finds the player and main camera by tag and caches their components, including the camera
	/// component on the player's child named "Frontale". Nothing is cached if a tag is not found.
	/// </summary>
	private void LoadCharacterInfo()
	{		
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");

		if (null != mainCamera)
			m_mainCamera = mainCamera.GetComponent<vp_FPCamera>();
		
		if (null != player){
			m_input = player.GetComponent<vp_FPInput>();
			m_inventaire = player.GetComponent<Inventaire>();
			m_controller = player.GetComponent<vp_FPController>();
			m_strangulation = player.GetComponent<StranglerProtection>();
			Transform frontale = player.transform.Find("Frontale");

			if (null != frontale)
				m_light = frontale.GetComponent<vp_FPCamera>();
		}
	}
	
	/// <summary>
	/// Passing true disables camera look, inventory, the Frontale camera, movement and the
	/// strangulation component, and forces the cursor; passing false re-enables them. Because
	/// isLoaded is set even when nothing is found, a player that appears after the first call is
	/// not picked up.
	/// </summary>
	private void FreezeCamera(bool _display)
	{
		if(isLoaded == false)
		{
			LoadCharacterInfo();
			isLoaded = true;
		}

		if (null != m_mainCamera)
			m_mainCamera.enabled = !_display;
		if (null != m_input)
			m_input.ForceCursor = _display;
		if (null != m_inventaire)
			m_inventaire.enabled = !_display;
		if (null != m_light)
			m_light.enabled = !_display;
		if (null != m_controller)
			m_controller.enabled = !_display;
		if (null != m_strangulation)
			m_strangulation.enabled = !_display;
	}
	#endregion
	
	#region MainFunction
	/// <summary>
	/// The Pause button toggles the in-game menu. Closing it calls SaveData, which undoes unapplied
	/// option edits and clears the quit prompt. Update also drives games_room during play on the
	/// main menu and advances the video timer.
	/// </summary>
	void Update ()
	{
		if (m_bIsActivated == true)
		{
			if (isMainMenu == false && Input.GetButtonDown("Pause"))
	        {
				Screen.lockCursor = false;
				Screen.showCursor = true;
	            isDisplayingButton = !isDisplayingButton;
				FreezeCamera(isDisplayingButton);

				if (isDisplayingButton == true)
					m_CurrentStateMenu = STATE_MENU.OnMenu;
				else
				{
					SaveData(); //pour le son dans l'autre scene
					isQuit = false;
					Screen.showCursor = false;
				}


	        }
			// games_room handles its own per-frame logic only while the main menu is on the play
			// screen.
			if (m_CurrentStateMenu == STATE_MENU.OnPlay && isMainMenu)
				m_gameInterfaceComponent.UpdateGameInterface(m_StateOnGames);

			if (m_bPlayVideo == true)
				m_timerVideo += Time.deltaTime;
		}
		else
		{
			// While the script is deactivated, the video timer advances on every frame whether or
			// not a video is playing.
			m_timerVideo += Time.deltaTime;
		}
	}
	#endregion
	#region GUIFunction
	/// <summary>
	/// Applies the skin and scale, draws the background, runs the current menu state, and overlays
	/// the strangler death label.
	/// </summary>
	void OnGUI()
	{
		// The skin is set on every call because GUI.skin applies only to the current OnGUI pass.
		GUI.skin = m_usedSkin;
		GUI.depth = 1;
		// Resizing runs before anything is drawn so that every rect used this frame matches the
		// current screen size.
		ResizeButton();
		
		if (m_bIsActivated == true)
		{
			if (isMainMenu == true)
			{
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_texMenuBackground);
			}
			else if (isDisplayingButton == true && isQuit == false)
				GUI.DrawTexture(RectIGMenuLayer, m_texInGameMenuBackground);
			
			if (isDisplayingButton == true)
			{
				switch(m_CurrentStateMenu)
				{
					// One-shot state: it disconnects, resets the ready flag, reinitializes the
					// games room and switches to OnPlay, so it runs on a single frame.
					case STATE_MENU.OnDisconnect:
					{
						games_room.m_bReadyToStart = false;
						client.disconnectClient();
						m_CurrentStateMenu = STATE_MENU.OnPlay;
						m_gameInterfaceComponent.InitGameInterface();

						Screen.lockCursor = false;
						Screen.showCursor = true;
						break;
					}
					// One-shot return to the lobby. It removes this player's buffered RPCs in
					// group 0, then either the server re-announces and posts its own chat line, or
					// a client sends a join chat line to the others, posts its own, and asks the
					// server to say hello.
					case STATE_MENU.OnGameOver:
						{
							games_room.m_bReadyToStart = false;
							m_CurrentStateMenu = STATE_MENU.OnPlay;
							m_StateOnGames = GAMES.OnLobby;
							Network.RemoveRPCs(Network.player, 0);
						
							if (Network.isServer)
							{
								server.restartAnnouncing();
								m_gameInterfaceComponent.AddChatMessage(LanguageManager.GetLocalizedWord("msgCreate"), string.Empty, "chatJoin", -1f);
							}
							else
							{
								networkView.RPC("SendChatMessage", RPCMode.Others, client.m_strPlayerName, string.Empty, "chatJoin", -1f);
								m_gameInterfaceComponent.AddChatMessage(LanguageManager.GetLocalizedWord("msgYouJoin"), string.Empty, "chatJoin", -1f);
								networkView.RPC("readyToHello", RPCMode.Server);
							}
						
							Screen.lockCursor = false;
							Screen.showCursor = true;
							break;
						}
					case STATE_MENU.OnMenu:
					{
						// Snapshots the settings on the first OnMenu frame after a request, so
						// Apply buttons compare against what was current when the menu opened.
						if (bisCopyData == true)
						{
							CopyData();
						}
						if (isQuit == false)
						{
							// The main-menu and in-game menus share the same slots; each if /
							// else-if pair picks the button by isMainMenu, so Play and Resume
							// occupy the same rect.
							if (isMainMenu == true && GUI.Button(ButtonPlay[Language].m_Rect, ButtonPlay[Language].m_Name))
							{
								m_CurrentStateMenu = STATE_MENU.OnPlay;
								m_gameInterfaceComponent.InitGameInterface();
								playOKSound();
							}
							// Bouton continue du menu in game
							else if (isMainMenu == false && GUI.Button(ButtonResume[Language].m_Rect, ButtonResume[Language].m_Name))
							{
								m_CurrentStateMenu = STATE_MENU.OnPlay;
								isQuit = false;
								Screen.showCursor = false;
								playOKSound();
							}
							if (GUI.Button(ButtonOptions[Language].m_Rect, ButtonOptions[Language].m_Name))
							{
								isQuit = false;
								m_CurrentStateMenu = STATE_MENU.OnOptions;
								m_CurrentStateOption = STATE_OPTIONS.OnOptions;
								playOKSound();
							}
							//Button Tutorial
							if (isMainMenu == true && GUI.Button(ButtonTutorial[Language].m_Rect, ButtonTutorial[Language].m_Name))
							{
								isQuit = false;
								m_CurrentStateMenu = STATE_MENU.OnTutorial;
								playOKSound();
							}
							//Bouton Extra du Main Menu
							if (isMainMenu == true && GUI.Button(ButtonExtra[Language].m_Rect, ButtonExtra[Language].m_Name))
							{
								m_CurrentStateMenu = STATE_MENU.OnCredit;
								playOKSound();
							}
							//Bouton Back to Menu du in game Menu
							else if (isMainMenu == false && GUI.Button(ButtonBackToMenu[Language].m_Rect, ButtonBackToMenu[Language].m_Name))
							{
								isQuit = false;
								m_CurrentStateMenu = STATE_MENU.OnBackMenu;
							}
							// On the main menu Quit exits at once through OnQuit. In game it only
							// sets isQuit, which brings up the Yes/No confirmation.
							if (isMainMenu == true && GUI.Button(ButtonQuit[Language].m_Rect, ButtonQuit[Language].m_Name))
							{
								m_CurrentStateMenu = STATE_MENU.OnQuit;
							}
							else if (isMainMenu == false && GUI.Button(ButtonQuit[Language].m_Rect, ButtonQuit[Language].m_Name))
								isQuit = true;

						}
						else
						{
							// Confirmation view: No returns to the buttons and Yes quits the
							// application.
							GUI.DrawTexture(RectAlertBG, m_textureContinue);
							GUI.Label(RectContinue[Language], szContinue[Language]);
							if (GUI.Button(ButtonNo[Language].m_Rect, ButtonNo[Language].m_Name))
								isQuit = false;

							if (GUI.Button(ButtonYes[Language].m_Rect, ButtonYes[Language].m_Name))
								Application.Quit();
						}

							break;
					}
					// In game, reaching OnPlay closes the menu and gives control back to the
					// player.
					case STATE_MENU.OnPlay:
					{
						if (isMainMenu == true)
							m_gameInterfaceComponent.GameInterfaceGUI(m_StateOnGames);
						else
						{
							isDisplayingButton = false;
							FreezeCamera(isDisplayingButton);
						}
						break;
					}
					case STATE_MENU.OnOptions:
					{
						switch(m_CurrentStateOption)
						{
							case STATE_OPTIONS.OnOptions:
							{
								if (GUI.Button(ButtonControl[Language].m_Rect, ButtonControl[Language].m_Name))
								{
									m_CurrentStateOption = STATE_OPTIONS.OnGameplay;
									playOKSound();
								}
								if (GUI.Button(ButtonVideo[Language].m_Rect, ButtonVideo[Language].m_Name))
								{
									m_CurrentStateOption = STATE_OPTIONS.OnVideo;
									playOKSound();
								}
								if (GUI.Button(ButtonAudio[Language].m_Rect, ButtonAudio[Language].m_Name))
								{
									m_CurrentStateOption = STATE_OPTIONS.OnAudio;
									playOKSound();
								}
								if (isMainMenu == true && GUI.Button(ButtonDefLanguage[Language].m_Rect, ButtonDefLanguage[Language].m_Name))
								{
									m_CurrentStateOption = STATE_OPTIONS.OnLanguage;
									playOKSound();
								}
								// Leaving the options list asks for a new snapshot on the next
								// OnMenu frame.
								if (GUI.Button(ButtonReturn[Language].m_Rect, ButtonReturn[Language].m_Name))
								{
									m_CurrentStateMenu = STATE_MENU.OnMenu;
									bisCopyData = true;
									playReturnSound();
								}

								break;
							}
							case STATE_OPTIONS.OnGameplay:
							{
								// Each toggle flips 0 and 1, and that value indexes its own label,
								// so the button text shows the pending value at once.
								if (GUI.Button(ButtonCamera[Language][ReverseCamera].m_Rect, ButtonCamera[Language][ReverseCamera].m_Name))
								{
									playOKSound();
									ReverseCamera = (ReverseCamera == 0) ? 1 : 0;
								}
								
								if (isMainMenu == true && GUI.Button(ButtonReplayVideo[Language][ReplayVideo].m_Rect, ButtonReplayVideo[Language][ReplayVideo].m_Name))
								{
									playOKSound();
									ReplayVideo = (ReplayVideo == 0) ? 1 : 0;
								}

								if (GUI.Button(ButtonHeadBobbing[Language][Headbobbing].m_Rect, ButtonHeadBobbing[Language][Headbobbing].m_Name))
								{
									playOKSound();
									Headbobbing = (Headbobbing == 0) ? 1 : 0;
								}

								ChangeSensitivity();

								// Apply appears only while a gameplay value differs from its
								// snapshot, and pressing it copies the values and writes them to
								// prefs.
								if (iCopyReverseCamera != ReverseCamera || iCopySensitivity != Sensitivity || iCopyHeadbobbing != Headbobbing || iCopyReplayVideo != ReplayVideo)
								{
									if (GUI.Button(ButtonApply[Language].m_Rect, ButtonApply[Language].m_Name))
									{
										iCopyReverseCamera = ReverseCamera;
										iCopySensitivity = Sensitivity;
										iCopyHeadbobbing = Headbobbing;
										iCopyReplayVideo = ReplayVideo;
										
										PlayerPrefs.SetInt("ReverseCamera", ReverseCamera);
										PlayerPrefs.SetInt("Headbobbing", Headbobbing);
										PlayerPrefs.SetFloat("Sensitivity", Sensitivity);
										// ReplayVideo is stored under the "playVideo" key, the
										// same key LoadPlayerPrefs reads.
										PlayerPrefs.SetInt("playVideo", ReplayVideo);
										// The copies were just updated, so SaveData leaves these
										// gameplay values as they are.
										SaveData();
										playOKSound();
									}
								}
								break;
							}
							case STATE_OPTIONS.OnVideo:
							{
								// Draws the motion-blur restart warning when one is pending.
								GUIAlertBoxMenu(); //gui Alert box

								if (GUI.Button(ButtonMotionBlur[Language][MotionBlur].m_Rect, ButtonMotionBlur[Language][MotionBlur].m_Name))
								{
									playOKSound();
									MotionBlur = (MotionBlur == 0) ? 1 : 0;
								}
								
								if (GUI.Button(ButtonFullScreen[Language][isFullscreen].m_Rect, ButtonFullScreen[Language][isFullscreen].m_Name))
								{
									playOKSound();
									isFullscreen = (isFullscreen == 0) ? 1 : 0;
								}

								ChangeQuality();
								ChangeResolution();
							
								if (iCopyFullscreen != isFullscreen || iCopyMotionBlur != MotionBlur || iCopyResolution != iCountResolution ||iCopyGraphics != Graphics)
								{
									if (GUI.Button(ButtonApply[Language].m_Rect, ButtonApply[Language].m_Name))
									{
										// Motion blur is only saved to prefs, so the warning tells
										// the player that a restart is needed for it to take
										// effect.
										if (iCopyMotionBlur != MotionBlur)
											DisplayAlertBoxMenu(szTitleWarning[Language], szMessageWarning[Language]);

										Screen.fullScreen = (isFullscreen == 0) ? false : true;
										iCopyFullscreen = isFullscreen;
										
										iCopyMotionBlur = MotionBlur;
										PlayerPrefs.SetInt("MotionBlur", MotionBlur);

										if (iCopyResolution != iCountResolution)
										{
											iCopyResolution = iCountResolution;
											// Applies the chosen resolution index with the pending
											// fullscreen flag, only when the index changed.
											Screen.SetResolution(Screen.resolutions[iCountResolution].width, Screen.resolutions[iCountResolution].height, (isFullscreen == 0) ? false : true);
										}
										
										if (iCopyGraphics != Graphics)
										{
											iCopyGraphics = Graphics;
											QualitySettings.SetQualityLevel(Graphics);
										}
										SaveData();
										playOKSound();
									}
								}
								break;
							}
							// Volumes from the sliders take effect only on Apply. The main menu
							// sets its music and sound sources separately, while in game only the
							// listener volume follows the sound setting.
							case STATE_OPTIONS.OnAudio:
							{
								ChangeVolumeMusic();
								ChangeVolumeSound();
								
								if (iCopyVolumeMusic != VolumeMusic || iCopyVolumeSound != VolumeSound)
								{
									if (GUI.Button(ButtonApply[Language].m_Rect, ButtonApply[Language].m_Name))
									{
										iCopyVolumeMusic = VolumeMusic;
										iCopyVolumeSound = VolumeSound;
										
										PlayerPrefs.SetFloat("VolumeMusic", VolumeMusic);
										PlayerPrefs.SetFloat ("VolumeSound" , VolumeSound);
										if (isMainMenu)
										{
											musicSource.volume = VolumeMusic / 100.0f;
											soundSource.volume = VolumeSound / 100.0f;
										}
										else
											AudioListener.volume = VolumeSound / 100.0f;
										SaveData();
										playOKSound();
									}
								}
								break;
							}
							// Reachable only from the main menu, where Start fetches
							// script_Subtitle. Unlike the other screens, these buttons edit the
							// copies, so Language, and with it every label, changes only when
							// Apply is pressed.
							case STATE_OPTIONS.OnLanguage:
							{
								if(isMainMenu == true && GUI.Button(ButtonLanguage[Language][iCopyLanguage].m_Rect, ButtonLanguage[Language][iCopyLanguage].m_Name))
								{
									playOKSound();
									iCopyLanguage = (iCopyLanguage == 0) ? 1 : 0;
								}
								if(isMainMenu == true && GUI.Button(ButtonSubtitle[Language][iCopySubtitle].m_Rect, ButtonSubtitle[Language][iCopySubtitle].m_Name))
								{
									playOKSound();
									// Cycles through the three choices: 0, 1, 2, then back to 0.
									iCopySubtitle ++;
									if(iCopySubtitle > 2)
										iCopySubtitle = 0;
								}
								if (iCopyLanguage != Language || iCopySubtitle != Subtitle)
								{
									if (GUI.Button(ButtonApply[Language].m_Rect, ButtonApply[Language].m_Name))
									{
										Language = iCopyLanguage;
										Subtitle = iCopySubtitle;
										PlayerPrefs.SetInt("Language", Language);
										PlayerPrefs.SetInt("Subtitles", Subtitle);
										// Subtitle 2 is the "Off" entry, so the subtitle file is
										// parsed only when a language is selected.
										if (Subtitle != 2)
										{
											script_Subtitle.ParseFile();
										}
										SaveData();
										playOKSound();
									}
								}

								break;
							}
						}
						// Return on any options screen goes back to the options list, and SaveData
						// undoes unapplied edits. For example, music dragged from 50 to 80 without
						// Apply goes back to 50.
						if (GUI.Button(ButtonReturn[Language].m_Rect, ButtonReturn[Language].m_Name))
						{
							m_CurrentStateOption = STATE_OPTIONS.OnOptions;
							SaveData();
							playReturnSound();
						}
						break;
					}
					case STATE_MENU.OnCredit:
					{
						Extra();
						// Return is hidden while a video plays; any non-mouse key ends the video
						// instead.
						if (m_bPlayVideo == false && GUI.Button(ButtonReturn[Language].m_Rect, ButtonReturn[Language].m_Name))
						{
							playReturnSound();
							m_CurrentStateMenu = STATE_MENU.OnMenu;
						}
						break;
					}
					// Calls Quit on the player's PlayerScript and frees the cursor. The state is
					// left at OnBackMenu, so this repeats every frame while the player object
					// exists.
					case STATE_MENU.OnBackMenu:
					{
						GameObject player = GameObject.FindGameObjectWithTag("Player");
					
						if (null != player)
						{
							PlayerScript playerScript = player.GetComponent<PlayerScript>();
					
							if (null != playerScript)
							{
								playerScript.Quit();
								games_room.m_bReadyToStart = false;
							
								Screen.lockCursor = false;
								Screen.showCursor = true;
							}
						}
						break;
					}
					case STATE_MENU.OnTutorial:
					{
						Tutorial();
						break;
					}
					case STATE_MENU.OnQuit:
					{
						Application.Quit();
						break;
					}
					default:
						break;
				}
			}
			// The strangler death message shows for three seconds, only on clients, and is drawn
			// on top of whatever menu is open; the time counts once a frame, at its repaint.
			if (m_bDisplayStranglerDeath == true && Network.isClient == true)
			{
				if (Event.current.type == EventType.Repaint)
					m_fTimerDisplayStranglerDeath += Time.deltaTime;
				if (m_fTimerDisplayStranglerDeath >= 3.0f)
					m_bDisplayStranglerDeath = false;
				GUI.Label(LabelStranglerDead[Language].m_Rect, LabelStranglerDead[Language].m_Name);
			}
		}
	}

	/// <summary>
	/// Snapshots every live setting into its copy and clears the snapshot request.
	/// </summary>
	private void CopyData()
	{
		iCopyFullscreen = isFullscreen;
		iCopyResolution = iCountResolution;
		iCopyMotionBlur = MotionBlur;
		iCopyGraphics = Graphics;
		iCopyLanguage = Language;
		iCopyReverseCamera = ReverseCamera;
		iCopySensitivity = Sensitivity;
		iCopyVolumeMusic = VolumeMusic;
		iCopyVolumeSound = VolumeSound;
		iCopySubtitle = Subtitle;
		iCopyHeadbobbing = Headbobbing;
		iCopyReplayVideo = ReplayVideo;
		bisCopyData = false;
	}

	/// <summary>
	/// Restores the live settings from the snapshot, which undoes unapplied edits. Language and
	/// Subtitle go the other way because their screen edits the copies, so a pending language
	/// choice is dropped instead.
	/// </summary>
	private void SaveData()
	{
		isFullscreen = iCopyFullscreen;
		iCountResolution = iCopyResolution;
		MotionBlur = iCopyMotionBlur;
		Graphics = iCopyGraphics;
		iCopyLanguage = Language;
		ReverseCamera = iCopyReverseCamera;
		Sensitivity = iCopySensitivity;
		VolumeMusic = iCopyVolumeMusic;
		iCopySubtitle = Subtitle;
		Headbobbing = iCopyHeadbobbing;
		VolumeSound = iCopyVolumeSound;
		ReplayVideo = iCopyReplayVideo;
	}
	
	/// <summary>
	/// The label shows the raw slider value for this frame, for example "63.7", and the stored
	/// value is then floored to 63.
	/// </summary>
	private void ChangeVolumeMusic()
	{
		VolumeMusic = GUI.HorizontalSlider(RectSliderVolumeMusic, VolumeMusic, 0.0f, 100.0f);
		GUI.Label(RectVolumeMusic, szVolumeMusic[Language] + VolumeMusic.ToString());
		VolumeMusic = Mathf.Floor(VolumeMusic);
	}
	
	private void ChangeVolumeSound()
	{
		VolumeSound = GUI.HorizontalSlider(RectSliderVolumeSound, VolumeSound, 0.0f, 100.0f);
		GUI.Label(RectVolumeSound, szVolumeSound[Language] + VolumeSound.ToString());
		VolumeSound = Mathf.Floor(VolumeSound);
	}
	
	/// <summary>
	/// The slider runs from 0 to the last index and is truncated to int, and the label shows the
	/// width and height at that index.
	/// </summary>
	private void ChangeResolution()
	{
		int iMaxResolution = Screen.resolutions.Length;
		
		iCountResolution = (int)GUI.HorizontalSlider(RectSliderResolution, (float)iCountResolution, 0, iMaxResolution - 1);
		GUI.Label(RectResolution, szResolution[Language] + Screen.resolutions[iCountResolution].width + "  x  " + Screen.resolutions[iCountResolution].height);
	}
	/// <summary>
	/// Truncating the 0 to 5 slider means level 5 is reached only at the far right; 3.9 becomes 3,
	/// "Good". The label is drawn from Graphics before it is updated, so it shows the new level one
	/// frame later.
	/// </summary>
	private void ChangeQuality()
	{
		int GraphicsTemp = (int)GUI.HorizontalSlider(RectSliderGraphics, Graphics, 0.0f, 5.0f);
		GUI.Label(ButtonGraphics[Language][Graphics].m_Rect, ButtonGraphics[Language][Graphics].m_Name);
		if (Graphics != GraphicsTemp)
			Graphics = GraphicsTemp;
	}
	
	/// <summary>
	/// The slider shows Sensitivity minus the offset in the range 1 to 10, then the offset is added
	/// back and the result floored. Stored 6 shows 5; dragging to 7.4 labels "7.4" and stores
	/// floor(8.4) = 8.
	/// </summary>
	private void ChangeSensitivity()
	{
		Sensitivity = GUI.HorizontalSlider(RectSliderSensitivity, Sensitivity - m_fSensitivityOffset, 1.0f, 10.0f);
		GUI.Label(RectSensitivity, szSensitivity[Language] + Sensitivity.ToString());
		Sensitivity += m_fSensitivityOffset;
		Sensitivity = Mathf.Floor(Sensitivity);
	}
	#endregion
	#region GameFunctions
	/// <summary>
	/// Public setter for the games room sub-state that is passed to games_room.
	/// </summary>
	public void setGameState(GAMES _eState)
	{
		m_StateOnGames = _eState;
	}
	
	/// <summary>
	/// Public setter that switches the menu screen, for example to the one-shot OnDisconnect or
	/// OnGameOver states.
	/// </summary>
	public void setMenuState(STATE_MENU _eState)
	{
		m_CurrentStateMenu = _eState;
	}
	#endregion
	#region ExtraFunctions
	/// <summary>
	/// Shows the Credits and Cinematic buttons while no video plays, then draws the running video
	/// full screen until it ends or a key is pressed.
	/// </summary>
	private void Extra()
	{
		if(m_bPlayVideo == false)
		{
			// Credits swap the music to the credits clip without looping, start the credits movie
			// and restart the timer.
			if(GUI.Button(ButtonCredit[Language].m_Rect, ButtonCredit[Language].m_Name))
			{
				musicSource.Stop();
				musicSource.clip = musicCredits;
				musicSource.loop = false;
				musicSource.Play();
				playOKSound();
				iVideo = 0; //Credits
				m_bPlayVideo = true;
				movie_credit.Play();
				Screen.showCursor = false;
				m_timerVideo = 0;
			}
			
			// The intro plays its voice clip on this object's AudioSource by language (0 gives
			// French) and turns subtitles on for the length of the movie.
			if(GUI.Button(ButtonCinematique[Language].m_Rect, ButtonCinematique[Language].m_Name))
			{
				playOKSound();
				iVideo = 1; //Intro
				m_bPlayVideo = true;
				audio.Stop();
				audio.PlayOneShot(((Language == 0) ? FrenchVoice : EnglishVoice));
				movie_cinematic.Play ();
				script_Subtitle.enabled = true;
				Screen.showCursor = false;
				m_timerVideo = 0;
			}
		}
		if(m_bPlayVideo == true)
		{
			if(iVideo == 0) //Credits
			{
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), movie_credit);
				// Once the credits movie's duration has passed, the looping picture movie is drawn
				// over it until the player leaves.
				if(movie_credit.duration < m_timerVideo)
				{
					movie_credit.Stop();
					movie_picture.loop = true;
					GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), movie_picture);
					movie_picture.Play();
				}

				// Any key ends the credits, but mouse buttons are excluded so a click does not
				// skip them. Menu music is restored with looping.
				if ((Input.anyKeyDown && !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1) && !Input.GetMouseButtonDown(2)))
				{
					if (movie_credit.isPlaying)
						movie_credit.Stop();
					if (movie_picture.isPlaying)
						movie_picture.Stop();
					
					musicSource.Stop();
					musicSource.clip = musicMenu;
					musicSource.loop = true;
					musicSource.Play();
					Screen.showCursor = true;
					m_bPlayVideo = false;
				}
			}
			else //Intro
			{
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), movie_cinematic);
				// The intro ends on a non-mouse key or when its duration has passed, then resets
				// and disables subtitles and restarts the menu music.
				if ((Input.anyKeyDown && !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1) && !Input.GetMouseButtonDown(2)) || movie_cinematic.duration < m_timerVideo)
				{
					movie_cinematic.Stop();
					audio.Stop();
					audio.clip = musicMenu;
					audio.Play();
					m_bPlayVideo = false;
					script_Subtitle.Init();
					script_Subtitle.enabled = false;
					Screen.showCursor = true;
				}
			}
		}
	}

	/// <summary>
	/// Draws one of three full-screen pages in the current language. The arrows wrap, so right on
	/// page 2 goes to 0 and left on page 0 goes to 2, and Return resets to page 0.
	/// </summary>
	private void Tutorial()
	{
		switch (iCountTuto)
		{
			case 0:
				{
					if (Language == 0)
						GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_textureTuto_FR);
					else
						GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_textureTuto_EN);
					break;
				}
			case 1:
				{
					if (Language == 0)
						GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_textureStranglerControl_FR);
					else
						GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_textureStranglerControl_EN);
					break;
				}
			case 2:
				{
					if (Language == 0)
						GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_textureYoungControl_FR);
					else
						GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_textureYoungControl_EN);
					break;
				}
			
		}
		// The arrows use custom skin styles by name, and ResizeButton scales their font sizes with
		// the other custom styles.
		if(GUI.Button(ButtonRightArrow[Language].m_Rect, string.Empty, "rightArrowSlection") && iCountTuto < 3)
		{
			++iCountTuto;
			if (iCountTuto > 2)
				iCountTuto = 0;
			playOKSound();
		}

		if(GUI.Button(ButtonLeftArrow[Language].m_Rect, string.Empty, "leftArrowSlection") && iCountTuto > -1)
		{
			--iCountTuto;
			if (iCountTuto < 0)
				iCountTuto = 2;
			playOKSound();
		}
	
		if(GUI.Button(ButtonReturnTuto[Language].m_Rect, ButtonReturnTuto[Language].m_Name))
		{
			m_CurrentStateMenu = STATE_MENU.OnMenu;
			iCountTuto = 0;
			playReturnSound();
		}
	}
	#endregion
	#region AlertBoxFunction
	/// <summary>
	/// While an alert is pending it draws the box, title, message and OK button. It is dismissed by
	/// OK or by any key or mouse button held, since Input.anyKey is checked.
	/// </summary>
	private void GUIAlertBoxMenu()
	{
		if (m_bDisplayAlert == true)
		{
			GUI.Box(m_boxAlertMenu[Language].m_Rect, string.Empty, "alertBox");
			GUI.Label(m_lblAlertTitleMenu[Language].m_Rect, (m_strAlertTitle == string.Empty) ? m_boxAlertMenu[Language].m_Name : m_strAlertTitle, "smallTitle");
			GUI.Label(m_lblAlertMessageMenu[Language].m_Rect, m_strAlertMessage, "smallTitle");
			
			if (GUI.Button(m_btnAlertOKMenu[Language].m_Rect, m_btnAlertOKMenu[Language].m_Name) || Input.anyKey)
			{
				m_bDisplayAlert = false;
			}
		}
	}
	
	/// <summary>
	/// Stores the alert text; it shows only where GUIAlertBoxMenu is called, which is the video
	/// options screen.
	/// </summary>
	private void DisplayAlertBoxMenu(string _strTitle, string _strMessage)
	{
		m_bDisplayAlert = true;
		m_strAlertTitle = _strTitle;
		m_strAlertMessage = _strMessage;
	}
#endregion
	/// <summary>
	/// Replacing the clip on the shared sound source cuts off any click sound still playing.
	/// </summary>
	private void playOKSound()
	{
		soundSource.clip = okSound;
		soundSource.Play();
	}
	
	private void playReturnSound()
	{
		soundSource.clip = returnSound;
		soundSource.Play();
	}
}
