// Level 0, the main menu, built from the game's scripts with blank placeholder art.
using UnityEngine;

/// <summary>
/// Blank placeholder assets, each named after its role.
/// </summary>
public static class Art
{
	public static Texture2D Texture(string name, int width = 64, int height = 64) { return new Texture2D(width, height) { name = name }; }
	/// <summary>
	/// A silent mono clip at 44100 Hz, for example 0.3 s gives 13230 samples.
	/// </summary>
	public static AudioClip Clip(string name, float seconds = 1f) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }
	public static MovieTexture Movie(string name, float seconds) { return new MovieTexture(name, seconds); }

	/// <summary>
	/// Sets the built-in styles' font sizes and adds named custom styles.
	/// </summary>
	public static GUISkin Skin(string name)
	{
		var skin = new GUISkin { name = name };
		skin.button.fontSize = 40; skin.label.fontSize = 36; skin.textField.fontSize = 30; skin.box.fontSize = 30;
		string[] styles = { "title", "serverInfos", "smallTitle", "bigText", "chatMsg", "chatJoin", "chatLeave", "chatInput", "alertBox", "subtitle", "rightArrowSlection", "leftArrowSlection" };
		// Paired by index with styles, so both arrays must keep the same length and order.
		int[] sizes = { 48, 24, 30, 60, 20, 20, 20, 20, 24, 32, 0, 0 };
		skin.customStyles = new GUIStyle[styles.Length];
		for (int i = 0; i < styles.Length; i++) skin.customStyles[i] = new GUIStyle(styles[i], sizes[i]);
		return skin;
	}

	/// <summary>
	/// Adds a new AudioSource to go on every call; a null clip leaves it for one-shot use.
	/// </summary>
	public static AudioSource Source(GameObject go, AudioClip clip = null, bool loop = false)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		return source;
	}
}

public static class MainMenu
{
	/// <summary>
	/// Cached so that every rebuild of the menu shares one skin.
	/// </summary>
	static GUISkin s_skin;

	public static void Build()
	{
		if (s_skin == null) s_skin = Art.Skin("MenuSkin");
		// The voice clips are shared between the menu and the intro movie, and the button clips
		// between the menu and the games room.
		AudioClip english = Art.Clip("VoiceEnglish", 14f), french = Art.Clip("VoiceFrench", 14f);
		AudioClip ok = Art.Clip("ButtonOK", 0.3f), back = Art.Clip("ButtonReturn", 0.3f), music = Art.Clip("MusicMenu", 120f);

		// The menu, games room, server, broadcast, client, subtitles and language manager all live
		// on this one object and share its two audio sources.
		var menuObject = new GameObject("ObjectMainMenu");
		AudioSource sound = Art.Source(menuObject);
		// The first source has no clip and carries button sounds; the second loops the menu music.
		AudioSource musicSource = Art.Source(menuObject, music, true);
		menuObject.AddComponent<NetworkView>();
		menu_script menu = menuObject.AddComponent<menu_script>();
		menu.GUISkin_Button = s_skin;
		menu.isMainMenu = true;
		menu.m_texMenuBackground = Art.Texture("MenuBackground", 1920, 1080);
		menu.m_texInGameMenuBackground = Art.Texture("InGameMenuBackground", 1268, 1080);
		menu.m_textureContinue = Art.Texture("QuitBox", 508, 272);
		menu.m_textureTuto_EN = Art.Texture("TutorialEN", 1920, 1080);
		menu.m_textureTuto_FR = Art.Texture("TutorialFR", 1920, 1080);
		menu.m_textureStranglerControl_EN = Art.Texture("StranglerControlsEN", 1920, 1080);
		menu.m_textureStranglerControl_FR = Art.Texture("StranglerControlsFR", 1920, 1080);
		menu.m_textureYoungControl_EN = Art.Texture("YoungControlsEN", 1920, 1080);
		menu.m_textureYoungControl_FR = Art.Texture("YoungControlsFR", 1920, 1080);
		menu.movie_cinematic = Art.Movie("Cinematic", 15f);
		menu.movie_credit = Art.Movie("Credits", 10f);
		menu.movie_picture = Art.Movie("CreditsPictures", 5f);
		menu.EnglishVoice = english;
		menu.FrenchVoice = french;
		menu.musicMenu = music;
		menu.musicCredits = Art.Clip("MusicCredits", 60f);
		menu.soundSource = sound;
		menu.musicSource = musicSource;
		menu.okSound = ok;
		menu.returnSound = back;

		games_room room = menuObject.AddComponent<games_room>();
		room.m_strMasterServerIP = Program.MasterHost;
		room.m_iMasterServerPort = Program.MasterPort;
		// The slot count comes from the component's own array, and each slot gets its own 134×134
		// texture.
		for (int i = 0; i < room.m_AvatarPlayer.Length; i++) room.m_AvatarPlayer[i] = Art.Texture("Avatar" + i, 134, 134);
		room.m_texBackground = Art.Texture("GamesBackground", 1920, 1080);
		room.m_texStrangler = Art.Texture("StranglerAvatar", 188, 188);
		room.m_texButtonSelect = Art.Texture("ButtonSelect", 730, 40);
		room.m_texBlood1 = Art.Texture("Blood1", 129, 143);
		room.m_texBlood2 = Art.Texture("Blood2", 118, 134);
		room.m_texReady = Art.Texture("Ready", 60, 60);
		room.m_gamesSkin = s_skin;
		room.m_soundSource = sound;
		room.m_musicSource = musicSource;
		room.m_okSound = ok;
		room.m_returnSound = back;

		menuObject.AddComponent<server>();
		menuObject.AddComponent<udp_broadcast>().strBroadcastAddress = Program.BroadcastAddress;
		client menuClient = menuObject.AddComponent<client>();
		// Builds the player prefabs on the first call, then hands them to the client.
		Players.Assign(menuClient);
		menuObject.AddComponent<subtitle_script>();
		menuObject.AddComponent<LanguageManager>();

		var intro = new GameObject("Intro");
		movie_script movie = intro.AddComponent<movie_script>();
		movie.m_LogoMovie = Art.Movie("Logo", 4f);
		// This is the same movie object as the menu's cinematic, not a copy.
		movie.m_CinematiqueMovie = menu.movie_cinematic;
		movie.EnglishVoice = english;
		movie.FrenchVoice = french;

		var singleton = new GameObject("SoundSingleton");
		// The singleton's AudioSource is added before its component.
		Art.Source(singleton);
		SoundSingleton sounds = singleton.AddComponent<SoundSingleton>();
		sounds.stranglerFeedback = Art.Clip("StranglerFeedback", 2f);
		sounds.startGameSound = Art.Clip("StartGame", 3f);
	}
}
