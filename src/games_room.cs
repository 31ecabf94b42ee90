/*
 * Runs the multiplayer menus: a server browser that lists LAN and master-server games and can
 * create one, and a lobby with a player grid, seed editing, ready flags, chat and a countdown that
 * loads the game scene. InitGameInterface seeds the map and starts the LAN search. After that,
 * UpdateGameInterface advances timers each frame and GameInterfaceGUI draws from OnGUI, both
 * switching on the same menu_script.GAMES state. Each on-screen element is a two-entry array
 * indexed by menu_script.Language, and its rectangles are rescaled in place from a 1920x1080
 * layout. Players, seed and readiness live in static fields that RPC handlers update on every
 * peer, and the host decides when the game starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class games_room : MonoBehaviour
{
	/// <summary>
	/// StartGame casts these members to int and compares them with Application.loadedLevel, so each
	/// member's position must equal the scene's build index.
	/// </summary>
	public enum Scene
	{
		MainMenu,
		SceneProcedurale,
		Level2
	}
	
	/// <summary>
	/// Scene that StartGame loads, unless it is already the loaded level.
	/// </summary>
	public Scene SceneToLoad = Scene.SceneProcedurale;
	/// <summary>
	/// When true, InitGameInterface uses the fixed seed 123456, and the host's Start button shows
	/// even before m_bCanStartGame is set.
	/// </summary>
	public bool m_bDebugMode = true;
	/// <summary>
	/// Length cap that checkString applies to the game name and nickname fields; a 25-character
	/// entry is cut to its first 20 characters.
	/// </summary>
	public int m_iMaxCharString = 20;
	/// <summary>
	/// Copied into MasterServer.port in Start, together with the IP field below.
	/// </summary>
	public int m_iMasterServerPort = 10002;
	/// <summary>
	/// Countdown length in seconds; GUILobby shows the remaining whole seconds and UpdateLobby
	/// stops advancing m_fTimerStart once it reaches this value.
	/// </summary>
	public int m_iSecondsBeforeStarting = 5;
	/// <summary>
	/// Shared period for two timers: master host-list requests in the browser and the delay before
	/// re-registering after a nickname edit on an internet game.
	/// </summary>
	public float m_fRefreshDelay = 2.5f;
	/// <summary>
	/// Start uses this only when the static m_strGameName is still empty, so a name typed earlier
	/// survives a new instance.
	/// </summary>
	public string m_strDefGameName = "Panic Manor Game";
    public string m_strMasterServerIP = "203.0.113.10";
	/// <summary>
	/// Indexed by playerInfos.avatar, which the lobby arrows keep between 0 and 4, so at least five
	/// textures must be assigned.
	/// </summary>
	public Texture[] m_AvatarPlayer = new Texture[5];

	/// <summary>
	/// Index 0 of each pair holds the French text and index 1 the English text; both rectangles are
	/// in 1920x1080 coordinates until ResizeGameInterface scales them in place.
	/// </summary>
	public BUTTON[] m_btnBack = { new BUTTON("Retour", new Rect(170, 915, 120, 50)), new BUTTON("Back", new Rect(180, 915, 100, 50)) };
	public BUTTON[] m_btnQuit = { new BUTTON("Quitter", new Rect(250, 375, 160, 50)), new BUTTON("Quit", new Rect(250, 375, 160, 50)) };
	public BUTTON[] m_btnJoin = { new BUTTON("Rejoindre", new Rect(685, 650, 200, 50)), new BUTTON("Join", new Rect(725, 650, 200, 50)) };
	public BUTTON[] m_btnCreate = { new BUTTON("Créer", new Rect(1360, 650, 200, 50)), new BUTTON("Create", new Rect(1357, 650, 200, 50)) };
	public BUTTON[] m_btnStart = { new BUTTON("Démarrer", new Rect(530, 915, 165, 50)), new BUTTON("Start", new Rect(530, 915, 160, 50)) };
	public BUTTON[] m_btnReady = { new BUTTON("Prêt(e)", new Rect(480, 915, 160, 50)), new BUTTON("Ready", new Rect(480, 915, 160, 50)) };
	public BUTTON[] m_btnGameType = { new BUTTON(string.Empty, new Rect(1450, 513, 300, 50)), new BUTTON(string.Empty, new Rect(1450, 513, 300, 50)) };
	public BUTTON[] m_btnServer = { new BUTTON(string.Empty, new Rect(0, 0, 730, 40)), new BUTTON(string.Empty, new Rect(0, 0, 730, 40)) };
	public BUTTON[] m_btnSend = { new BUTTON("Envoyer", new Rect(1695, 620, 135, 50)), new BUTTON("Send", new Rect(1670, 620, 200, 50)) };
	public BUTTON[] m_btnAlertOK = { new BUTTON("OK", new Rect(1060, 600, 100, 50)), new BUTTON("OK", new Rect(1060, 600, 100, 50)) };

	public BUTTON[] m_lblNickname = { new BUTTON("Pseudonyme :", new Rect(830, 915, 200, 50)), new BUTTON("Nickname :", new Rect(850, 915, 200, 50)) };
	public BUTTON[] m_lblGameName = { new BUTTON("Nom de la partie", new Rect(1183, 285, 250, 50)), new BUTTON("Game name", new Rect(1230, 285, 200, 50)) };
	public BUTTON[] m_lblMaxPlayers = { new BUTTON("Joueurs maximum", new Rect(1470, 285, 270, 50)), new BUTTON("Max players", new Rect(1510, 285, 200, 50)) };
	public BUTTON[] m_lblMapSeed = { new BUTTON("Seed", new Rect(1270, 450, 250, 50)), new BUTTON("Seed", new Rect(1270, 450, 250, 50)) };
	public BUTTON[] m_lblStranglerName = { new BUTTON(string.Empty, new Rect(1040, 340, 268, 50)), new BUTTON(string.Empty, new Rect(1040, 340, 268, 50)) };
	public BUTTON[] m_lblJoinTitle = { new BUTTON("Rejoindre une partie", new Rect(290, 114, 400, 60)), new BUTTON("Join game", new Rect(270, 114, 400, 60)) };
	public BUTTON[] m_lblCreateTitle = { new BUTTON("Créer une partie", new Rect(1250, 114, 400, 50)), new BUTTON("Create game", new Rect(1230, 114, 400, 50)) };
	public BUTTON[] m_lblGameTitle = { new BUTTON(string.Empty, new Rect(145, 165, 900, 70)), new BUTTON(string.Empty, new Rect(145, 165, 900, 70)) };
	public BUTTON[] m_lblInfoNotReady = { new BUTTON("Vous pourrez démarrer la partie quand le nombre minimum de joueurs sera atteint et qu'ils seront tous prêts.", new Rect(100, 1020, 1880, 50)),
	new BUTTON("You will be able to start the game when there will be enough players, and they are all ready.", new Rect(100, 1020, 1880, 50)) };
	public BUTTON[] m_lblLobbySeed = { new BUTTON("Seed : ", new Rect(140, 265, 250, 50)), new BUTTON("Seed : ", new Rect(140, 265, 250, 50)) };
	public BUTTON[] m_lblLobbyGameType = { new BUTTON("Source : ", new Rect(140, 320, 250, 50)), new BUTTON("Source : ", new Rect(140, 320, 250, 50)) };
	public BUTTON[] m_lblLobbyPlayerCount = { new BUTTON(string.Empty, new Rect(1200, 450, 100, 50)), new BUTTON(string.Empty, new Rect(1200, 450, 100, 50)) };
	public BUTTON[] m_lblVictimName = { new BUTTON(string.Empty, new Rect(125, 620, 180, 50)), new BUTTON(string.Empty, new Rect(125, 620, 180, 50)) };
	public BUTTON[] m_lblAlertTitle = { new BUTTON("Une erreur est survenue", new Rect(706, 464, 508, 50)), new BUTTON("An error occured", new Rect(706, 464, 508, 50)) };
	public BUTTON[] m_lblAlertMessage = { new BUTTON(string.Empty, new Rect(706, 434, 508, 242)), new BUTTON(string.Empty, new Rect(706, 434, 508, 242)) };

	public BUTTON[] m_togReady = { new BUTTON(string.Empty, new Rect(640, 900, 60, 60)), new BUTTON(string.Empty, new Rect(640, 900, 60, 60)) };

	public BUTTON[] m_txtfNickname = { new BUTTON(string.Empty, new Rect(1030, 918, 220, 50)), new BUTTON(string.Empty, new Rect(1030, 918, 220, 50)) };
	public BUTTON[] m_txtfGameName = { new BUTTON(string.Empty, new Rect(1180, 350, 250, 50)), new BUTTON(string.Empty, new Rect(1180, 350, 250, 50)) };
	public BUTTON[] m_txtfMaxPlayers = { new BUTTON(string.Empty, new Rect(1475, 350, 250, 50)), new BUTTON(string.Empty, new Rect(1475, 350, 250, 50)) };
	public BUTTON[] m_txtfMapSeed = { new BUTTON(string.Empty, new Rect(1180, 515, 250, 50)), new BUTTON(string.Empty, new Rect(1180, 515, 250, 50)) };
	public BUTTON[] m_txtfLobbySeed = { new BUTTON(string.Empty, new Rect(230, 265, 250, 50)), new BUTTON(string.Empty, new Rect(230, 265, 250, 50)) };
	public BUTTON[] m_txtChatSend = { new BUTTON(string.Empty, new Rect(1365, 628, 330, 40)), new BUTTON(string.Empty, new Rect(1365, 628, 350, 40)) };

	public BUTTON[] m_boxGameServers = { new BUTTON(string.Empty, new Rect(100, 220, 770, 500)), new BUTTON(string.Empty, new Rect(100, 220, 770, 500)) };
	public BUTTON[] m_boxGameCreate = { new BUTTON(string.Empty, new Rect(1050, 220, 770, 500)), new BUTTON(string.Empty, new Rect(1050, 220, 770, 500)) };
	public BUTTON[] m_boxLobbyStrangler = { new BUTTON(string.Empty, new Rect(100, 120, 1200, 300)), new BUTTON(string.Empty, new Rect(100, 120, 1200, 300)) };
	public BUTTON[] m_boxLobbyVictims = { new BUTTON(string.Empty, new Rect(100, 450, 1200, 420)), new BUTTON(string.Empty, new Rect(100, 450, 1200, 420)) };
	public BUTTON[] m_boxLobbyChat = { new BUTTON(string.Empty, new Rect(1350, 120, 485, 570)), new BUTTON(string.Empty, new Rect(1350, 120, 485, 570)) };
	public BUTTON[] m_boxAlert = { new BUTTON(string.Empty, new Rect(706, 404, 508, 272)), new BUTTON(string.Empty, new Rect(706, 404, 508, 272)) };

	public BUTTON[] m_scrollBoxGameServers = { new BUTTON(string.Empty, new Rect(100, 220, 770, 420)), new BUTTON(string.Empty, new Rect(100, 220, 770, 420)) };
	/// <summary>
	/// The height of this view is recomputed every frame in GUIServerBrowser from the number of
	/// listed games, so the 0 here is only a starting value.
	/// </summary>
	public BUTTON[] m_scrollViewGameServers = { new BUTTON(string.Empty, new Rect(-20, -20, 742, 0)), new BUTTON(string.Empty, new Rect(-20, -20, 742, 0)) };
	public BUTTON[] m_scrollBoxLobbyChat = { new BUTTON(string.Empty, new Rect(1350, 120, 485, 500)), new BUTTON(string.Empty, new Rect(1350, 120, 485, 500)) };
	/// <summary>
	/// GUILobby replaces this rectangle's height with the measured height of all chat lines, so the
	/// scroll view can scroll the whole log.
	/// </summary>
	public BUTTON[] m_scrollViewLobbyChat = { new BUTTON(string.Empty, new Rect(-20, -20, 457, 20)), new BUTTON(string.Empty, new Rect(-20, -20, 457, 20)) };

	public BUTTON[] m_texGameBloodServers = { new BUTTON(string.Empty, new Rect(323, 55, 129, 143)), new BUTTON(string.Empty, new Rect(323, 55, 129, 143)) };
	public BUTTON[] m_texGameBloodCreate = { new BUTTON(string.Empty, new Rect(1250, 70, 118, 134)), new BUTTON(string.Empty, new Rect(1250, 70, 118, 134)) };
	public BUTTON[] m_texLobbyStrangler = { new BUTTON(string.Empty, new Rect(1076, 157, 188, 188)), new BUTTON(string.Empty, new Rect(1076, 157, 188, 188)) };
	public BUTTON[] m_texLobbyVictim = { new BUTTON(string.Empty, new Rect(145, 495, 134, 134)), new BUTTON(string.Empty, new Rect(145, 495, 134, 134)) };
	public BUTTON[] m_texLobbyBlood = { new BUTTON(string.Empty, new Rect(228, 130, -118, 134)), new BUTTON(string.Empty, new Rect(228, 130, -118, 134)) };
	public BUTTON[] m_texLobbyReadyTag = { new BUTTON(string.Empty, new Rect(240, 570, 60, 60)), new BUTTON(string.Empty, new Rect(240, 570, 60, 60)) };

	/// <summary>
	/// Static and set on every peer by ReadyToStart; once set, the lobby hides Back, joiners are
	/// marked ready, and the countdown runs.
	/// </summary>
	public static bool m_bReadyToStart;
	/// <summary>
	/// Static so the loaded game scene can read the seed that was chosen in the lobby; setSeed and
	/// EditSeed keep it in step with m_strTempMapSeed.
	/// </summary>
	public static int m_iMapSeed;

	public Texture m_texBackground;
	public Texture m_texStrangler;
	public Texture m_texButtonSelect;
	public Texture m_texBlood1;
	public Texture m_texBlood2;
	public Texture m_texReady;

	public GUISkin m_gamesSkin;

	/// <summary>
	/// LAN games, which the browser draws before the internet ones; a selection index below its
	/// Count points here and higher indices point into m_tHosts.
	/// </summary>
	public static List<HostData> m_lstGames;
	/// <summary>
	/// Player data keyed by network player ID; key 0 supplies the name shown in the strangler box
	/// and is skipped by the victim grid and readiness checks.
	/// </summary>
	public static Dictionary<int, games_room.playerInfos> m_dicPlayers;
	/// <summary>
	/// IDs in arrival order; GUILobby walks this list instead of the dictionary so grid slots stay
	/// stable, and SetPlayerInfo adds an ID only once.
	/// </summary>
	public static List<int> m_lstPlayersBuffer;

	/* Variables */
	private int m_iSelectedGame = -1;

	/// <summary>
	/// Set after a nickname edit on an internet game; UpdateLobby then waits m_fRefreshDelay and
	/// re-registers with the master server once.
	/// </summary>
	private bool m_bUpdateNickname;
	/// <summary>
	/// Host-only result of the last readiness recount: enough players and every non-zero player
	/// ready.
	/// </summary>
	private bool m_bCanStartGame;
	private bool m_bRegainFocus;
	private bool m_bUnselectText;
	/// <summary>
	/// The first flag forces every chat line to be measured again after a resize; the second
	/// measures only lines added since, those still at height -1.
	/// </summary>
	private bool m_bMustResizeChatLog;
	private bool m_bMustCheckChatHeight;
	private bool m_bDisplayAlert;

	/// <summary>
	/// Caret and selection ends that checkTextFieldFocus saves when focus comes back and restores
	/// on the next repaint.
	/// </summary>
	private int m_iEndSelecPos;
	private int m_iStartSelecPos;

	/// <summary>
	/// Starts at m_fRefreshDelay in Start, so the first browser update requests the host list at
	/// once.
	/// </summary>
	private float m_fTimerMaster;
	private float m_fTimerUpdateNickname;
	/// <summary>
	/// Scale currently baked into every rectangle, relative to 1920x1080; ResizeGameInterface
	/// compares against it to get the incremental factor.
	/// </summary>
	private float m_fRatioWidth = 1.0f;
	private float m_fRatioHeight = 1.0f;
	/// <summary>
	/// Seconds since the countdown began; -1 marks that the game start has already been triggered,
	/// which stops both the countdown and a second StartGame.
	/// </summary>
	private float m_fTimerStart;
	/// <summary>
	/// Time of the last click on any server row; two clicks less than 0.5 s apart count as a
	/// double-click.
	/// </summary>
	private float m_fLastClick;

	/// <summary>
	/// Static with -1 meaning unset, so Start takes the server's minimum only the first time and
	/// keeps the last choice afterwards.
	/// </summary>
	private static int m_iTempMaxPlayer = -1;
	private static string m_strGameName = string.Empty;
	/// <summary>
	/// Text form of m_iMapSeed shown in the seed fields; it changes only when setSeed accepts
	/// input, so rejected typing disappears on the next frame.
	/// </summary>
	private static string m_strTempMapSeed;
	private string m_strMaxPlayers;
	private string m_strTempPlayerName;
	private string m_strAlertTitle;
	private string m_strAlertMessage;
	private string m_strTempChatMsg;
	/// <summary>
	/// Name of the control that last had keyboard focus; empty means no text field has been focused
	/// yet, which triggers select-all.
	/// </summary>
	private string m_strTempFocusedName = string.Empty;

	/// <summary>
	/// The avatar arrows are not part of the language arrays, so ResizeGameInterface scales these
	/// two rectangles separately.
	/// </summary>
	private Rect m_RecRightArrow = new Rect(285, 537, 18, 48);
	private Rect m_RecLeftArrow = new Rect(124, 537, 18, 48);

	/// <summary>
	/// Messages in display order with cached heights; GUILobby stacks them by those heights.
	/// </summary>
	private List<ChatMsg> m_lstChatLog;

	private udp_broadcast m_LANComponent;
	private server m_serverComponent;
	private menu_script m_menuComponent;

	private Vector2 m_v2ScrollPosition;

	private GUISkin m_usedSkin;

	/// <summary>
	/// Last result of MasterServer.PollHostList; JoinServer indexes into it, and the browser uses
	/// its length to size the scroll view.
	/// </summary>
	private HostData[] m_tHosts;
	
	public AudioSource m_soundSource;
    public AudioSource m_musicSource;
	public AudioClip m_okSound;
	public AudioClip m_returnSound;

	/* Struct */
	public struct ChatMsg
	{
		/// <summary>
		/// -1 means not yet measured; GUILobby replaces it with the laid-out height of the message.
		/// </summary>
		public float fHeight;
		public string strMessage;
		public string strStyle;

		public ChatMsg(string _strMessage, string _strStyle, float _fHeight = -1.0f)
		{
			strMessage = _strMessage;
			strStyle = _strStyle;
			fHeight = _fHeight;
		}
	}

	/// <summary>
	/// Stored by value in m_dicPlayers, so every setter copies the entry, changes one field and
	/// writes it back.
	/// </summary>
	public struct playerInfos
	{
		public bool isReady;
		public int avatar;
		public string name;
	}

	/* Methods */
    void Start()
    {
        // Configuration
        Network.sendRate = 128.0f;
        // The master server address must be set before any host list request or registration.
        MasterServer.ipAddress = m_strMasterServerIP;
        MasterServer.port = m_iMasterServerPort;

        // Priming the timer with the full delay makes UpdateServerBrowser request the host list on
        // its first frame.
        m_fTimerMaster = m_fRefreshDelay;

        // Variables initialization
        m_LANComponent = GetComponent<udp_broadcast>();
        // The nickname field edits this copy; client.m_strPlayerName receives it only when
        // creating, joining, or editing in the lobby.
        m_strTempPlayerName = client.m_strPlayerName;

        // Components
        m_serverComponent = GetComponent<server>();
        m_menuComponent = GetComponent<menu_script>();

        // List initializaion
        m_lstGames = new List<HostData>();
        m_lstChatLog = new List<ChatMsg>();

        // String initialization
        if (m_iTempMaxPlayer == -1)
        {
            // First instance only: m_iTempMaxPlayer is static, so later instances keep the last
            // clamped value.
            m_iTempMaxPlayer = m_serverComponent.m_iPlayerMin;
        }

        // The text field needs a string copy; GUIServerBrowser parses it back every frame.
        m_strMaxPlayers = string.Empty + m_iTempMaxPlayer;

        if (m_strGameName == string.Empty)
        {
            m_strGameName = m_strDefGameName;
        }

        m_strTempChatMsg = string.Empty;
    }

	public void InitGameInterface()
	{
		// Start seeding our map
		m_iMapSeed = m_bDebugMode ? 123456 : UnityEngine.Random.Range(1000000, 10000000);
		// Random.Range's int upper bound is exclusive, so a random seed runs from 1000000 to
		// 9999999, always inside setSeed's accepted range.
		m_strTempMapSeed = m_iMapSeed.ToString();

        // Initialize server browser
        m_LANComponent.StartSearchBroadCasting();

		// The browser and the lobby chat share this scroll position, so every change of screen
		// resets it.
		m_v2ScrollPosition = new Vector2(0.0f, 0.0f);
	}

	public void UpdateGameInterface(menu_script.GAMES _eCurrentState)
	{
		// Any other state does nothing here, so the timers pause outside these two screens.
		switch (_eCurrentState)
		{
			case menu_script.GAMES.OnServerRoom: UpdateServerBrowser(); break;
			case menu_script.GAMES.OnLobby: UpdateLobby(); break;
		}
	}

	/// <summary>
	/// Rescales fonts and every element rectangle when the screen size changes. The factors are
	/// relative to the scale already applied, so repeated calls do not compound: at 1280x720 the
	/// ratio is 0.667 and a rect at x=170 moves to 113.3; going back to 1920x1080 gives a factor
	/// 1/0.667=1.5, and 113.3 returns to 170.
	/// </summary>
	public void ResizeGameInterface()
	{
        // Configuration
		float fNewWidth = (float)Screen.width / 1920.0f;
		float fNewHeight = (float)Screen.height / 1080.0f;
		// The factors are computed before the stored ratios are overwritten below, since each one
		// divides the new ratio by the old.
		float fResizeWidth = fNewWidth / m_fRatioWidth;
		float fResizeHeight = fNewHeight / m_fRatioHeight;

		// Exact float comparison; an unchanged screen makes the call return without work, which
		// matters because GameInterfaceGUI calls it on every GUI event.
		if (fNewWidth != m_fRatioWidth || fNewHeight != m_fRatioHeight)
		{
			m_fRatioWidth = fNewWidth;
			m_fRatioHeight = fNewHeight;

			// Font sizes are taken from the untouched m_gamesSkin asset times the absolute ratio,
			// so they do not drift across resizes, unlike the rectangles, which are multiplied in
			// place.
			GUI.skin.button.fontSize = (int)((float)m_gamesSkin.button.fontSize * m_fRatioWidth);
			GUI.skin.label.fontSize = (int)((float)m_gamesSkin.label.fontSize * m_fRatioWidth);
			GUI.skin.textField.fontSize = (int)((float)m_gamesSkin.textField.fontSize * m_fRatioWidth);
			GUI.skin.box.fontSize = (int)((float)m_gamesSkin.box.fontSize * m_fRatioWidth);

			for (int i = 0; i < GUI.skin.customStyles.Length; ++i)
			{
				// Custom styles scale by the height ratio while the four built-in styles above
				// scale by the width ratio; both index the same position in the skin copy and in
				// the asset.
				GUI.skin.customStyles[i].fontSize = (int)((float)m_gamesSkin.customStyles[i].fontSize * fNewHeight);
			}

			// Chat must be resized
			m_bMustResizeChatLog = true;

			// Resize static rect
			m_RecRightArrow.xMin *= fResizeWidth;
			m_RecRightArrow.yMin *= fResizeHeight;
			m_RecRightArrow.xMax *= fResizeWidth;
			m_RecRightArrow.yMax *= fResizeHeight;
			m_RecLeftArrow.xMin *= fResizeWidth;
			m_RecLeftArrow.yMin *= fResizeHeight;
			m_RecLeftArrow.xMax *= fResizeWidth;
			m_RecLeftArrow.yMax *= fResizeHeight;

			// Resize rect
			for (int i = 0; i < 2; ++i)
			{
				// BUTTON
				m_btnBack[i].m_Rect.xMin *= fResizeWidth;
				// Both language entries are scaled, so switching language later finds rectangles
				// that already fit the current screen.
				m_btnBack[i].m_Rect.yMin *= fResizeHeight;
				m_btnBack[i].m_Rect.xMax *= fResizeWidth;
				m_btnBack[i].m_Rect.yMax *= fResizeHeight;

				m_btnQuit[i].m_Rect.xMin *= fResizeWidth;
				m_btnQuit[i].m_Rect.yMin *= fResizeHeight;
				m_btnQuit[i].m_Rect.xMax *= fResizeWidth;
				m_btnQuit[i].m_Rect.yMax *= fResizeHeight;

				m_btnJoin[i].m_Rect.xMin *= fResizeWidth;
				m_btnJoin[i].m_Rect.yMin *= fResizeHeight;
				m_btnJoin[i].m_Rect.xMax *= fResizeWidth;
				m_btnJoin[i].m_Rect.yMax *= fResizeHeight;

				m_btnCreate[i].m_Rect.xMin *= fResizeWidth;
				m_btnCreate[i].m_Rect.yMin *= fResizeHeight;
				m_btnCreate[i].m_Rect.xMax *= fResizeWidth;
				m_btnCreate[i].m_Rect.yMax *= fResizeHeight;

				m_btnStart[i].m_Rect.xMin *= fResizeWidth;
				m_btnStart[i].m_Rect.yMin *= fResizeHeight;
				m_btnStart[i].m_Rect.xMax *= fResizeWidth;
				m_btnStart[i].m_Rect.yMax *= fResizeHeight;

				m_btnGameType[i].m_Rect.xMin *= fResizeWidth;
				m_btnGameType[i].m_Rect.yMin *= fResizeHeight;
				m_btnGameType[i].m_Rect.xMax *= fResizeWidth;
				m_btnGameType[i].m_Rect.yMax *= fResizeHeight;

				m_btnServer[i].m_Rect.xMin *= fResizeWidth;
				m_btnServer[i].m_Rect.yMin *= fResizeHeight;
				m_btnServer[i].m_Rect.xMax *= fResizeWidth;
				m_btnServer[i].m_Rect.yMax *= fResizeHeight;

				m_btnReady[i].m_Rect.xMin *= fResizeWidth;
				m_btnReady[i].m_Rect.yMin *= fResizeHeight;
				m_btnReady[i].m_Rect.xMax *= fResizeWidth;
				m_btnReady[i].m_Rect.yMax *= fResizeHeight;

				m_btnSend[i].m_Rect.xMin *= fResizeWidth;
				m_btnSend[i].m_Rect.yMin *= fResizeHeight;
				m_btnSend[i].m_Rect.xMax *= fResizeWidth;
				m_btnSend[i].m_Rect.yMax *= fResizeHeight;

				m_btnAlertOK[i].m_Rect.xMin *= fResizeWidth;
				m_btnAlertOK[i].m_Rect.yMin *= fResizeHeight;
				m_btnAlertOK[i].m_Rect.xMax *= fResizeWidth;
				m_btnAlertOK[i].m_Rect.yMax *= fResizeHeight;

				// LABEL
				m_lblNickname[i].m_Rect.xMin *= fResizeWidth;
				m_lblNickname[i].m_Rect.yMin *= fResizeHeight;
				m_lblNickname[i].m_Rect.xMax *= fResizeWidth;
				m_lblNickname[i].m_Rect.yMax *= fResizeHeight;

				m_lblGameName[i].m_Rect.xMin *= fResizeWidth;
				m_lblGameName[i].m_Rect.yMin *= fResizeHeight;
				m_lblGameName[i].m_Rect.xMax *= fResizeWidth;
				m_lblGameName[i].m_Rect.yMax *= fResizeHeight;

				m_lblMaxPlayers[i].m_Rect.xMin *= fResizeWidth;
				m_lblMaxPlayers[i].m_Rect.yMin *= fResizeHeight;
				m_lblMaxPlayers[i].m_Rect.xMax *= fResizeWidth;
				m_lblMaxPlayers[i].m_Rect.yMax *= fResizeHeight;

				m_lblMapSeed[i].m_Rect.xMin *= fResizeWidth;
				m_lblMapSeed[i].m_Rect.yMin *= fResizeHeight;
				m_lblMapSeed[i].m_Rect.xMax *= fResizeWidth;
				m_lblMapSeed[i].m_Rect.yMax *= fResizeHeight;

				m_lblStranglerName[i].m_Rect.xMin *= fResizeWidth;
				m_lblStranglerName[i].m_Rect.yMin *= fResizeHeight;
				m_lblStranglerName[i].m_Rect.xMax *= fResizeWidth;
				m_lblStranglerName[i].m_Rect.yMax *= fResizeHeight;

				m_lblGameTitle[i].m_Rect.xMin *= fResizeWidth;
				m_lblGameTitle[i].m_Rect.yMin *= fResizeHeight;
				m_lblGameTitle[i].m_Rect.xMax *= fResizeWidth;
				m_lblGameTitle[i].m_Rect.yMax *= fResizeHeight;

				m_lblInfoNotReady[i].m_Rect.xMin *= fResizeWidth;
				m_lblInfoNotReady[i].m_Rect.yMin *= fResizeHeight;
				m_lblInfoNotReady[i].m_Rect.xMax *= fResizeWidth;
				m_lblInfoNotReady[i].m_Rect.yMax *= fResizeHeight;

				m_lblCreateTitle[i].m_Rect.xMin *= fResizeWidth;
				m_lblCreateTitle[i].m_Rect.yMin *= fResizeHeight;
				m_lblCreateTitle[i].m_Rect.xMax *= fResizeWidth;
				m_lblCreateTitle[i].m_Rect.yMax *= fResizeHeight;

				m_lblJoinTitle[i].m_Rect.xMin *= fResizeWidth;
				m_lblJoinTitle[i].m_Rect.yMin *= fResizeHeight;
				m_lblJoinTitle[i].m_Rect.xMax *= fResizeWidth;
				m_lblJoinTitle[i].m_Rect.yMax *= fResizeHeight;

				m_lblLobbySeed[i].m_Rect.xMin *= fResizeWidth;
				m_lblLobbySeed[i].m_Rect.yMin *= fResizeHeight;
				m_lblLobbySeed[i].m_Rect.xMax *= fResizeWidth;
				m_lblLobbySeed[i].m_Rect.yMax *= fResizeHeight;

				m_lblLobbyGameType[i].m_Rect.xMin *= fResizeWidth;
				m_lblLobbyGameType[i].m_Rect.yMin *= fResizeHeight;
				m_lblLobbyGameType[i].m_Rect.xMax *= fResizeWidth;
				m_lblLobbyGameType[i].m_Rect.yMax *= fResizeHeight;

				m_lblLobbyPlayerCount[i].m_Rect.xMin *= fResizeWidth;
				m_lblLobbyPlayerCount[i].m_Rect.yMin *= fResizeHeight;
				m_lblLobbyPlayerCount[i].m_Rect.xMax *= fResizeWidth;
				m_lblLobbyPlayerCount[i].m_Rect.yMax *= fResizeHeight;

				m_lblVictimName[i].m_Rect.xMin *= fResizeWidth;
				m_lblVictimName[i].m_Rect.yMin *= fResizeHeight;
				m_lblVictimName[i].m_Rect.xMax *= fResizeWidth;
				m_lblVictimName[i].m_Rect.yMax *= fResizeHeight;

				m_lblAlertTitle[i].m_Rect.xMin *= fResizeWidth;
				m_lblAlertTitle[i].m_Rect.yMin *= fResizeHeight;
				m_lblAlertTitle[i].m_Rect.xMax *= fResizeWidth;
				m_lblAlertTitle[i].m_Rect.yMax *= fResizeHeight;

				m_lblAlertMessage[i].m_Rect.xMin *= fResizeWidth;
				m_lblAlertMessage[i].m_Rect.yMin *= fResizeHeight;
				m_lblAlertMessage[i].m_Rect.xMax *= fResizeWidth;
				m_lblAlertMessage[i].m_Rect.yMax *= fResizeHeight;

				// TOGGLE
				m_togReady[i].m_Rect.xMin *= fResizeWidth;
				m_togReady[i].m_Rect.yMin *= fResizeHeight;
				m_togReady[i].m_Rect.xMax *= fResizeWidth;
				m_togReady[i].m_Rect.yMax *= fResizeHeight;

				// TEXTFIELD
				m_txtfNickname[i].m_Rect.xMin *= fResizeWidth;
				m_txtfNickname[i].m_Rect.yMin *= fResizeHeight;
				m_txtfNickname[i].m_Rect.xMax *= fResizeWidth;
				m_txtfNickname[i].m_Rect.yMax *= fResizeHeight;

				m_txtfGameName[i].m_Rect.xMin *= fResizeWidth;
				m_txtfGameName[i].m_Rect.yMin *= fResizeHeight;
				m_txtfGameName[i].m_Rect.xMax *= fResizeWidth;
				m_txtfGameName[i].m_Rect.yMax *= fResizeHeight;

				m_txtfMaxPlayers[i].m_Rect.xMin *= fResizeWidth;
				m_txtfMaxPlayers[i].m_Rect.yMin *= fResizeHeight;
				m_txtfMaxPlayers[i].m_Rect.xMax *= fResizeWidth;
				m_txtfMaxPlayers[i].m_Rect.yMax *= fResizeHeight;

				m_txtfMapSeed[i].m_Rect.xMin *= fResizeWidth;
				m_txtfMapSeed[i].m_Rect.yMin *= fResizeHeight;
				m_txtfMapSeed[i].m_Rect.xMax *= fResizeWidth;
				m_txtfMapSeed[i].m_Rect.yMax *= fResizeHeight;

				m_txtChatSend[i].m_Rect.xMin *= fResizeWidth;
				m_txtChatSend[i].m_Rect.yMin *= fResizeHeight;
				m_txtChatSend[i].m_Rect.xMax *= fResizeWidth;
				m_txtChatSend[i].m_Rect.yMax *= fResizeHeight;

                m_txtfLobbySeed[i].m_Rect.xMin *= fResizeWidth;
                m_txtfLobbySeed[i].m_Rect.yMin *= fResizeHeight;
                m_txtfLobbySeed[i].m_Rect.xMax *= fResizeWidth;
                m_txtfLobbySeed[i].m_Rect.yMax *= fResizeHeight;

				// BOX
				m_boxGameServers[i].m_Rect.xMin *= fResizeWidth;
				m_boxGameServers[i].m_Rect.yMin *= fResizeHeight;
				m_boxGameServers[i].m_Rect.xMax *= fResizeWidth;
				m_boxGameServers[i].m_Rect.yMax *= fResizeHeight;

				m_boxGameCreate[i].m_Rect.xMin *= fResizeWidth;
				m_boxGameCreate[i].m_Rect.yMin *= fResizeHeight;
				m_boxGameCreate[i].m_Rect.xMax *= fResizeWidth;
				m_boxGameCreate[i].m_Rect.yMax *= fResizeHeight;

				m_boxLobbyStrangler[i].m_Rect.xMin *= fResizeWidth;
				m_boxLobbyStrangler[i].m_Rect.yMin *= fResizeHeight;
				m_boxLobbyStrangler[i].m_Rect.xMax *= fResizeWidth;
				m_boxLobbyStrangler[i].m_Rect.yMax *= fResizeHeight;

				m_boxLobbyVictims[i].m_Rect.xMin *= fResizeWidth;
				m_boxLobbyVictims[i].m_Rect.yMin *= fResizeHeight;
				m_boxLobbyVictims[i].m_Rect.xMax *= fResizeWidth;
				m_boxLobbyVictims[i].m_Rect.yMax *= fResizeHeight;

				m_boxLobbyChat[i].m_Rect.xMin *= fResizeWidth;
				m_boxLobbyChat[i].m_Rect.yMin *= fResizeHeight;
				m_boxLobbyChat[i].m_Rect.xMax *= fResizeWidth;
				m_boxLobbyChat[i].m_Rect.yMax *= fResizeHeight;

				m_boxAlert[i].m_Rect.xMin *= fResizeWidth;
				m_boxAlert[i].m_Rect.yMin *= fResizeHeight;
				m_boxAlert[i].m_Rect.xMax *= fResizeWidth;
				m_boxAlert[i].m_Rect.yMax *= fResizeHeight;

				// SCROLL
				m_scrollBoxGameServers[i].m_Rect.xMin *= fResizeWidth;
				m_scrollBoxGameServers[i].m_Rect.yMin *= fResizeHeight;
				m_scrollBoxGameServers[i].m_Rect.xMax *= fResizeWidth;
				m_scrollBoxGameServers[i].m_Rect.yMax *= fResizeHeight;

				m_scrollViewGameServers[i].m_Rect.xMin *= fResizeWidth;
				m_scrollViewGameServers[i].m_Rect.yMin *= fResizeHeight;
				m_scrollViewGameServers[i].m_Rect.xMax *= fResizeWidth;
				m_scrollViewGameServers[i].m_Rect.yMax *= fResizeHeight;

				m_scrollBoxLobbyChat[i].m_Rect.xMin *= fResizeWidth;
				m_scrollBoxLobbyChat[i].m_Rect.yMin *= fResizeHeight;
				m_scrollBoxLobbyChat[i].m_Rect.xMax *= fResizeWidth;
				m_scrollBoxLobbyChat[i].m_Rect.yMax *= fResizeHeight;

				m_scrollViewLobbyChat[i].m_Rect.xMin *= fResizeWidth;
				m_scrollViewLobbyChat[i].m_Rect.yMin *= fResizeHeight;
				m_scrollViewLobbyChat[i].m_Rect.xMax *= fResizeWidth;
				m_scrollViewLobbyChat[i].m_Rect.yMax *= fResizeHeight;

				// TEXTURE
				m_texGameBloodCreate[i].m_Rect.xMin *= fResizeWidth;
				m_texGameBloodCreate[i].m_Rect.yMin *= fResizeHeight;
				m_texGameBloodCreate[i].m_Rect.xMax *= fResizeWidth;
				m_texGameBloodCreate[i].m_Rect.yMax *= fResizeHeight;

				m_texGameBloodServers[i].m_Rect.xMin *= fResizeWidth;
				m_texGameBloodServers[i].m_Rect.yMin *= fResizeHeight;
				m_texGameBloodServers[i].m_Rect.xMax *= fResizeWidth;
				m_texGameBloodServers[i].m_Rect.yMax *= fResizeHeight;

				m_texLobbyStrangler[i].m_Rect.xMin *= fResizeWidth;
				m_texLobbyStrangler[i].m_Rect.yMin *= fResizeHeight;
				m_texLobbyStrangler[i].m_Rect.xMax *= fResizeWidth;
				m_texLobbyStrangler[i].m_Rect.yMax *= fResizeHeight;

				m_texLobbyVictim[i].m_Rect.xMin *= fResizeWidth;
				m_texLobbyVictim[i].m_Rect.yMin *= fResizeHeight;
				m_texLobbyVictim[i].m_Rect.xMax *= fResizeWidth;
				m_texLobbyVictim[i].m_Rect.yMax *= fResizeHeight;

				m_texLobbyBlood[i].m_Rect.xMin *= fResizeWidth;
				m_texLobbyBlood[i].m_Rect.yMin *= fResizeHeight;
				m_texLobbyBlood[i].m_Rect.xMax *= fResizeWidth;
				m_texLobbyBlood[i].m_Rect.yMax *= fResizeHeight;

				m_texLobbyReadyTag[i].m_Rect.xMin *= fResizeWidth;
				m_texLobbyReadyTag[i].m_Rect.yMin *= fResizeHeight;
				m_texLobbyReadyTag[i].m_Rect.xMax *= fResizeWidth;
				m_texLobbyReadyTag[i].m_Rect.yMax *= fResizeHeight;
			}
		}
	}

	public void GameInterfaceGUI(menu_script.GAMES _eCurrentState)
	{
        // Init
		if (m_usedSkin == null)
		{
			// A copy of the skin is made once so the font-size changes in ResizeGameInterface edit
			// the copy rather than the m_gamesSkin asset they read from.
			m_usedSkin = Instantiate(m_gamesSkin) as GUISkin;
		}

        // Configuration
		GUI.skin = m_usedSkin;

		// Resize our components if needed
		ResizeGameInterface();

		// Background
		GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), m_texBackground);

		// The screen is chosen by the state passed in; the alert box below draws after it so it
		// sits on top of either screen.
		switch (_eCurrentState)
		{
			case menu_script.GAMES.OnServerRoom: GUIServerBrowser(); break;
			case menu_script.GAMES.OnLobby: GUILobby(); break;
		}

		// Alert box
		GUIAlertBox();
	}

	void OnApplicationQuit()
	{
		// The LAN search is stopped on exit as well as on Back and at game start.
		m_LANComponent.StopBroadCasting();
	}

	/* SERVER BROWSER METHODS */
	private void UpdateServerBrowser()
	{
        // Refresh
		m_fTimerMaster += Time.deltaTime;

		if (m_fTimerMaster >= m_fRefreshDelay)
		{
			// Subtracting rather than zeroing keeps the period steady; a 2.6 s gap with a 2.5 s
			// delay leaves 0.1 s toward the next request.
			m_fTimerMaster -= m_fRefreshDelay;

            // Check for Internet games
            MasterServer.RequestHostList("Panic Manor");
		}
	}

	private void GUIServerBrowser()
	{
        // Init
		int iCompteur = 0;
		// A local copy of the row rectangle is moved down row by row; the stored rectangle stays
		// at the top.
		Rect recButton = m_btnServer[menu_script.Language].m_Rect;
		// Each row takes the button height plus a 5-pixel gap; 2 LAN games and 1 internet game
		// with 40-pixel rows give a 135-pixel view. The gap here is not scaled, unlike the step
		// used to place the rows below.
		m_scrollViewGameServers[menu_script.Language].m_Rect.yMax = (m_lstGames.Count + (m_tHosts != null ? m_tHosts.Length : 0)) * (recButton.height + 5);

		GUI.DrawTexture(m_texGameBloodServers[menu_script.Language].m_Rect, m_texBlood1);
		GUI.Label(m_lblJoinTitle[menu_script.Language].m_Rect, m_lblJoinTitle[menu_script.Language].m_Name, "title");
        GUI.Box(m_boxGameServers[menu_script.Language].m_Rect, m_boxGameServers[menu_script.Language].m_Name);
		m_v2ScrollPosition = GUI.BeginScrollView(m_scrollBoxGameServers[menu_script.Language].m_Rect, m_v2ScrollPosition, m_scrollViewGameServers[menu_script.Language].m_Rect);
        
        // Local games, under the lock that the LAN search's socket thread takes to edit them
		lock (m_lstGames)
		foreach (HostData infos in m_lstGames)
		{
			// Clicking the highlighted row again within 0.5 s joins, while a slower second click
			// clears the selection.
			if (m_iSelectedGame == iCompteur)
			{
				if (GUI.Button(recButton, new GUIContent("[ LOCAL ] " + infos.gameName + " (" + infos.comment + ")" + "\t\t" + infos.connectedPlayers + " / " + infos.playerLimit, m_texButtonSelect), "serverInfos"))
				{
					if (Time.time - m_fLastClick < 0.5)
					{
						m_iSelectedGame = iCompteur;
						JoinServer();
					}
					else
					{
						m_iSelectedGame = -1;
					}

					m_fLastClick = Time.time;
				}
			}
			else
			{
				// Clicking another row selects it, and it also joins if the previous click on any
				// row came less than 0.5 s earlier.
				if (GUI.Button(recButton, "[ LOCAL ] " + infos.gameName + " (" + infos.comment + ")" + "\t\t" + infos.connectedPlayers + " / " + infos.playerLimit, "serverInfos"))
				{
					m_iSelectedGame = iCompteur;

					if (Time.time - m_fLastClick < 0.5)
					{
						JoinServer();
					}

					m_fLastClick = Time.time;
				}
			}

			++iCompteur;
			// Rows keep counting across both lists, so an internet row's index equals the number
			// of LAN games plus its position in m_tHosts.
			recButton.y += recButton.height + 5 * m_fRatioHeight;
		}
		
        // Internet games
		m_tHosts = MasterServer.PollHostList();

        foreach (var infos in m_tHosts)
		{
			// Both counts of each polled entry are lowered by one before they are shown and before
			// JoinServer copies the entry into server.m_sttInfos.
			--infos.connectedPlayers;
			--infos.playerLimit;

			if (m_iSelectedGame == iCompteur)
			{
				if (GUI.Button(recButton, new GUIContent("[INTERNET] " + infos.gameName + " (" + infos.comment + ")" + "\t\t" + infos.connectedPlayers + " / " + infos.playerLimit, m_texButtonSelect), "serverInfos"))
				{
					if (Time.time - m_fLastClick < 0.5)
					{
						m_iSelectedGame = iCompteur;
						JoinServer();
					}
					else
					{
						m_iSelectedGame = -1;
					}

					m_fLastClick = Time.time;
				}
			}
			else
			{
				if (GUI.Button(recButton, "[INTERNET] " + infos.gameName + " (" + infos.comment + ")" + "\t\t" + infos.connectedPlayers + " / " + infos.playerLimit, "serverInfos"))
				{
					m_iSelectedGame = iCompteur;

					if (Time.time - m_fLastClick < 0.5)
					{
						JoinServer();
					}

					m_fLastClick = Time.time;
				}
			}

			++iCompteur;
			recButton.y += recButton.height + 5 * m_fRatioHeight;
		}

		GUI.EndScrollView();

		// Buttons
		if (GUI.Button(m_btnJoin[menu_script.Language].m_Rect, m_btnJoin[menu_script.Language].m_Name))
		{
			// Join works on the current selection, then clears it.
			if (m_iSelectedGame != -1)
			{
				JoinServer();
				m_iSelectedGame = -1;
			}
		}


		GUI.DrawTexture(m_texGameBloodCreate[menu_script.Language].m_Rect, m_texBlood2);
		GUI.Label(m_lblCreateTitle[menu_script.Language].m_Rect, m_lblCreateTitle[menu_script.Language].m_Name, "title");
        GUI.Box(m_boxGameCreate[menu_script.Language].m_Rect, m_boxGameCreate[menu_script.Language].m_Name);

		GUI.Label(m_lblGameName[menu_script.Language].m_Rect, m_lblGameName[menu_script.Language].m_Name);
		GUI.SetNextControlName("txtfGameName");
		m_strGameName = GUI.TextField(m_txtfGameName[menu_script.Language].m_Rect, m_strGameName);
		// The game name is cut to m_iMaxCharString on the same frame it is typed.
		m_strGameName = checkString(m_strGameName);

		GUI.Label(m_lblMaxPlayers[menu_script.Language].m_Rect, m_lblMaxPlayers[menu_script.Language].m_Name);
		GUI.SetNextControlName("txtfMaxPlayers");
		m_strMaxPlayers = GUI.TextField(m_txtfMaxPlayers[menu_script.Language].m_Rect, m_strMaxPlayers);

		// An empty field means the server minimum. A non-number makes TryParse write 0, which the
		// clamp below raises to the minimum.
		if (m_strMaxPlayers == string.Empty)
		{
			m_iTempMaxPlayer = m_serverComponent.m_iPlayerMin;
		}

		else
		{
			int.TryParse(m_strMaxPlayers, out m_iTempMaxPlayer);
		}

		// Out-of-range values are clamped, and the text is rewritten so the field shows the
		// clamped number; with a maximum of 5, typing 9 shows 5.
		if (m_iTempMaxPlayer > m_serverComponent.m_iPlayerMax)
		{
			m_iTempMaxPlayer = m_serverComponent.m_iPlayerMax;
			m_strMaxPlayers = string.Empty + m_serverComponent.m_iPlayerMax;
		}

		else if (m_iTempMaxPlayer < m_serverComponent.m_iPlayerMin)
		{
			m_iTempMaxPlayer = m_serverComponent.m_iPlayerMin;
			m_strMaxPlayers = string.Empty + m_serverComponent.m_iPlayerMin;
		}

		GUI.Label(m_lblMapSeed[menu_script.Language].m_Rect, m_lblMapSeed[menu_script.Language].m_Name);
		GUI.SetNextControlName("txtfMapSeed");
		string strResult = GUI.TextField(m_txtfMapSeed[menu_script.Language].m_Rect, m_strTempMapSeed);

		// Only a changed field goes through setSeed; rejected text is dropped because
		// m_strTempMapSeed keeps its old value.
		if (!m_strTempMapSeed.Equals(strResult))
		{
			setSeed(strResult);
		}

		// This toggle decides whether the created game is advertised over LAN or through the
		// master server, and it also sets the label shown in the lobby.
		if (GUI.Button(m_btnGameType[menu_script.Language].m_Rect, "Source : " + (server.m_bLANGame ? "LAN" : "INTERNET")))
		{
			server.m_bLANGame = !server.m_bLANGame;
		}

		if (GUI.Button(m_btnCreate[menu_script.Language].m_Rect, m_btnCreate[menu_script.Language].m_Name))
		{
            // Configure
			client.m_strPlayerName = m_strTempPlayerName;
			// The accepted nickname is published before Create, which receives the name and
			// clamped player limit from the fields above.
			m_serverComponent.Create(m_strGameName, m_iTempMaxPlayer);

			// Change room
			m_menuComponent.setGameState(menu_script.GAMES.OnLobby);

            // Initialize list
            m_dicPlayers = new Dictionary<int, playerInfos>();
            // New, empty player collections for the lobby; RPC handlers fill them as players
            // announce themselves.
            m_lstPlayersBuffer = new List<int>();

			m_v2ScrollPosition = new Vector2(0.0f, 0.0f);
			playOKSound();
		}

		if (GUI.Button(m_btnBack[menu_script.Language].m_Rect, m_btnBack[menu_script.Language].m_Name))
		{
            // Configure
            m_LANComponent.StopBroadCasting();

            // Initialize list
            if (m_dicPlayers != null)
            {
                // The two collections are created together, so checking one covers both.
                m_dicPlayers.Clear();
                m_lstPlayersBuffer.Clear();
            }

            m_iSelectedGame = -1;

            // Change menu
			m_menuComponent.setMenuState(menu_script.STATE_MENU.OnMenu);
			playReturnSound();
		}

		GUI.Label(m_lblNickname[menu_script.Language].m_Rect, m_lblNickname[menu_script.Language].m_Name);
		GUI.SetNextControlName("txtfNickname");
		m_strTempPlayerName = GUI.TextField(m_txtfNickname[menu_script.Language].m_Rect, m_strTempPlayerName);
		// The nickname is truncated like the game name, but it is published only on Create or
		// Join.
		m_strTempPlayerName = checkString(m_strTempPlayerName);
	}

    /* LOBBY METHODS */
	private void UpdateLobby()
	{
        // Check if applicable for updating our player name (internet)
		if (m_bUpdateNickname)
		{
			// The timer restarts at each edit only while no re-registration is pending, so a run
			// of edits triggers a single registration.
			m_fTimerUpdateNickname += Time.deltaTime;

			if (m_fTimerUpdateNickname >= m_fRefreshDelay)
			{
				m_bUpdateNickname = false;
				server.registerToMasterServer();
			}
		}

        // Cooldown before starting the game
		if (m_bReadyToStart && m_fTimerStart != -1.0f && m_fTimerStart < m_iSecondsBeforeStarting)
		{
			// The timer stops at the countdown length. GUILobby reads it to show the seconds left
			// and to fire the start once it reaches that length.
			m_fTimerStart += Time.deltaTime;
		}
    }

	private void GUILobby()
	{
        // Redimensioning our chat because of our scrollview
		if (m_bMustResizeChatLog)
		{
			// After a resize, every message is laid out again inside the chat view area. The total
			// height starts from one chat font size, which serves as padding at the bottom.
			Rect recTemp;
			GUILayout.BeginArea(m_scrollViewLobbyChat[menu_script.Language].m_Rect);
			Rect recView = m_scrollViewLobbyChat[menu_script.Language].m_Rect;
			recView.height = (float)m_usedSkin.FindStyle("chatMsg").fontSize;
			{
                for (int i = 0; i < m_lstChatLog.Count; i++)
				{
					ChatMsg chatCache = m_lstChatLog[i];

					// GetRect returns the height the message needs in its style for the current
					// view width, so wrapped lines get taller entries.
					recTemp = GUILayoutUtility.GetRect(new GUIContent(m_lstChatLog[i].strMessage), m_lstChatLog[i].strStyle);
					chatCache.fHeight = recTemp.height;
					recView.height += recTemp.height;
					m_lstChatLog[i] = chatCache;
				}
			}
			GUILayout.EndArea();
			m_scrollViewLobbyChat[menu_script.Language].m_Rect = recView;
			// A y offset past the end is clamped by the scroll view, which shows the newest
			// message at the bottom.
			m_v2ScrollPosition.y = recView.height;

			// The flag is cleared only on a Repaint pass, so the measurement runs through the
			// Layout pass as well and is kept from the pass that returns real sizes.
			if (Event.current.type == EventType.Repaint)
			{
				m_bMustResizeChatLog = false;
			}
		}

		if (m_bMustCheckChatHeight)
		{
			Rect recTemp;
			Rect recView = m_scrollViewLobbyChat[menu_script.Language].m_Rect;
			GUILayout.BeginArea(recView);
			{
                for (int i = 0; i < m_lstChatLog.Count; ++i)
				{
					// Only messages still at -1 are measured, and their heights are added to the
					// existing view height.
					if (m_lstChatLog[i].fHeight == -1.0f)
					{
						ChatMsg chatCache = m_lstChatLog[i];

						recTemp = GUILayoutUtility.GetRect(new GUIContent(m_lstChatLog[i].strMessage), m_lstChatLog[i].strStyle);

						// A height of exactly 1 is the placeholder GetRect returns during the
						// Layout pass; such a message stays at -1 and is measured on a later pass.
						if (recTemp.height != 1.0f)
						{
							chatCache.fHeight = recTemp.height;
							recView.height += recTemp.height;
							m_lstChatLog[i] = chatCache;
						}
					}
				}
			}
			GUILayout.EndArea();

			m_scrollViewLobbyChat[menu_script.Language].m_Rect = recView;
			m_v2ScrollPosition.y = recView.height;

			if (Event.current.type == EventType.Repaint)
			{
				m_bMustCheckChatHeight = false;
			}
		}

        // UI Layout : message, strangler model, game name, seed (if server) and game type
		GUI.Box(m_boxLobbyStrangler[menu_script.Language].m_Rect, m_boxLobbyStrangler[menu_script.Language].m_Name);
		GUI.DrawTexture(m_texLobbyBlood[menu_script.Language].m_Rect, m_texBlood2);
		GUI.Label(m_lblGameTitle[menu_script.Language].m_Rect, server.m_sttInfos.gameName, "bigText");

		// The strangler box shows the name of player 0, or nothing until that player has announced
		// itself.
		string strStranglerName = m_dicPlayers.ContainsKey(0) ? m_dicPlayers[0].name : string.Empty;

		// Clients see the seed appended to the label, while the host gets an editable field next
		// to the bare label instead.
		GUI.Label(m_lblLobbySeed[menu_script.Language].m_Rect, m_lblLobbySeed[menu_script.Language].m_Name + (Network.isServer ? string.Empty : m_strTempMapSeed));

		// Editing our seed if we are the host
		if (Network.isServer)
		{
			GUI.SetNextControlName("txtfMapSeed");
			string strResult = GUI.TextField(m_txtfLobbySeed[menu_script.Language].m_Rect, m_strTempMapSeed);

			if (!m_strTempMapSeed.Equals(strResult))
			{
				setSeed(strResult);
                // Only accepted seeds are sent, and the RPC is buffered so players who join later
                // also receive the latest seed.
                networkView.RPC("EditSeed", RPCMode.OthersBuffered, m_iMapSeed);
			}
		}

		GUI.Label(m_lblLobbyGameType[menu_script.Language].m_Rect, m_lblLobbyGameType[menu_script.Language].m_Name + (server.m_bLANGame ? "LOCAL" : "INTERNET"));

        // Strangler Item (avatar + name)
        GUI.DrawTexture(m_texLobbyStrangler[menu_script.Language].m_Rect, m_texStrangler);
		GUI.Label(m_lblStranglerName[menu_script.Language].m_Rect, strStranglerName, "smallTitle");

        // Victims Layout : list of victims, my avatar (left/right), ready tags
        GUI.Box(m_boxLobbyVictims[menu_script.Language].m_Rect, m_boxLobbyVictims[menu_script.Language].m_Name);
		GUI.Label(m_lblLobbyPlayerCount[menu_script.Language].m_Rect, server.m_sttInfos.connectedPlayers + " / " + server.m_sttInfos.playerLimit, "smallTitle");

		// The host's own entry is key 0 and is skipped, so host grid slots start at 0. Clients
		// start at 1 because their own entry is forced into slot 0 below.
		int iCompteur = Network.isServer ? 0 : 1;
		int iSave = -1;

		// Items
		Rect recVictimName = m_lblVictimName[menu_script.Language].m_Rect;
		Rect recVictimAvatar = m_texLobbyVictim[menu_script.Language].m_Rect;
		Rect recReadyTag = m_texLobbyReadyTag[menu_script.Language].m_Rect;

		foreach (int iList in m_lstPlayersBuffer)
		{
			if (iList != 0)
			{
                // Avatar change (left and right)
				if (Network.isClient && iList == client.m_iPlayerID)
				{
					// The local client's entry is drawn in slot 0 and the running counter is saved
					// so the others keep their order; with buffer [0,3,5] and local ID 5, ID 3
					// takes slot 1, ID 5 takes slot 0, and counting resumes at 2.
					iSave = iCompteur;
					iCompteur = 0;

					if (GUI.Button(m_RecRightArrow, string.Empty, "rightArrowSlection"))
					{
						// The avatar steps up and wraps from 4 back to 0, keeping it a valid index
						// into m_AvatarPlayer. The change is applied locally, then sent to the
						// other peers.
						if (client.m_iPlayerAvatar < 5)
						{
							++client.m_iPlayerAvatar;

							if (client.m_iPlayerAvatar > 4)
							{
								client.m_iPlayerAvatar = 0;
							}

							SetPlayerInfoAvatar(client.m_iPlayerID, client.m_iPlayerAvatar);
                            networkView.RPC("EditPlayerAvatar", RPCMode.Others, client.m_iPlayerID, client.m_iPlayerAvatar);
						}
					}

					if (GUI.Button(m_RecLeftArrow, string.Empty, "leftArrowSlection"))
					{
						// The avatar steps down and wraps from 0 to 4. This RPC, like the
						// right-arrow one, is not buffered.
						if (client.m_iPlayerAvatar > -1)	
						{
							--client.m_iPlayerAvatar;

							if (client.m_iPlayerAvatar < 0)
							{
								client.m_iPlayerAvatar = 4;
							}

							SetPlayerInfoAvatar(client.m_iPlayerID, client.m_iPlayerAvatar);
                            networkView.RPC("EditPlayerAvatar", RPCMode.Others, client.m_iPlayerID, client.m_iPlayerAvatar);
						}
					}
				}

                // Coords
				recVictimName.x	= m_lblVictimName[menu_script.Language].m_Rect.x + (recVictimName.width   + 60.0f * m_fRatioWidth) * (iCompteur % 5);
				// Five players per row: slot modulo 5 gives the column and slot divided by 5 gives
				// the row, so slot 7 is column 2, row 1. The base position comes from the stored
				// rectangle, and the gaps scale with the screen ratios.
				recVictimName.y	= m_lblVictimName[menu_script.Language].m_Rect.y + (recVictimName.height + 135.0f * m_fRatioHeight) * (iCompteur / 5);
				recVictimAvatar.x = m_texLobbyVictim[menu_script.Language].m_Rect.x + (recVictimAvatar.width  + 106.0f * m_fRatioWidth) * (iCompteur % 5);
				recVictimAvatar.y = m_texLobbyVictim[menu_script.Language].m_Rect.y + (recVictimAvatar.height + 50.0f * m_fRatioHeight) * (iCompteur / 5);
				recReadyTag.x = m_texLobbyReadyTag[menu_script.Language].m_Rect.x + (recReadyTag.width + 180.0f * m_fRatioWidth) * (iCompteur % 5);
				recReadyTag.y = m_texLobbyReadyTag[menu_script.Language].m_Rect.y + (recReadyTag.height + 125.0f * m_fRatioHeight) * (iCompteur / 5);
                
                // Avatar and names
				GUI.DrawTexture(recVictimAvatar, m_AvatarPlayer[m_dicPlayers[iList].avatar]);
				GUI.Label(recVictimName, m_dicPlayers[iList].name, "smallTitle");

				if (m_dicPlayers[iList].isReady)
				{
					GUI.DrawTexture(recReadyTag, m_texReady);
				}
                
                // Reset counter if needed
				if (iSave != -1)
				{
					// After the local client's entry, the saved counter comes back unchanged,
					// because slot 0 does not advance it.
					iCompteur = iSave;
					iSave = -1;
				}
				else
				{
					++iCompteur;
				}
			}
		}

        // Chat Layout
		GUI.Box(m_boxLobbyChat[menu_script.Language].m_Rect, m_boxLobbyChat[menu_script.Language].m_Name);

		// Lines are stacked from the top of the view using their cached heights; an unmeasured
		// line still has -1 as its height.
		Rect recStyle = m_scrollViewLobbyChat[menu_script.Language].m_Rect;
		m_v2ScrollPosition = GUI.BeginScrollView(m_scrollBoxLobbyChat[menu_script.Language].m_Rect, m_v2ScrollPosition, m_scrollViewLobbyChat[menu_script.Language].m_Rect);
        foreach (ChatMsg msg in m_lstChatLog)
		{
			recStyle.height = msg.fHeight;
			GUI.Label(recStyle, msg.strMessage, msg.strStyle);
			recStyle.y += recStyle.height;
		}
		GUI.EndScrollView();

        // Send a message on our lobby
		if ((Event.current.type == EventType.keyDown && Event.current.keyCode == KeyCode.Return && GUI.GetNameOfFocusedControl() == "txtfChatSend") || GUI.Button(m_btnSend[menu_script.Language].m_Rect, m_btnSend[menu_script.Language].m_Name))
		{
			// Return in the chat field or the Send button sends the message; empty input is
			// ignored. Other peers receive it by RPC and the sender adds its own copy locally.
			if (m_strTempChatMsg != string.Empty)
			{
                // The RPC is not buffered, so players who join later do not see earlier chat.
                networkView.RPC("SendChatMessage", RPCMode.Others, client.m_strPlayerName, m_strTempChatMsg, "chatMsg", -1.0f);
                AddChatMessage(client.m_strPlayerName, m_strTempChatMsg, "chatMsg");

				m_strTempChatMsg = string.Empty;
			}
		}

        // Chat input (reset focus necessary)
		GUI.SetNextControlName("txtfChatSend");
		// This control name is the one the Return check above compares against.
		m_strTempChatMsg = GUI.TextField(m_txtChatSend[menu_script.Language].m_Rect, m_strTempChatMsg, "chatInput");

        // Ready to start ?
        // > Game is starting
		if (m_bReadyToStart)
		{
			// The remaining seconds are shown as a whole number; with a length of 5 and a timer of
			// 2.3, the label shows 3.
			if (m_fTimerStart != -1.0f && m_fTimerStart < m_iSecondsBeforeStarting)
			{
                // The countdown is drawn where the Start or Ready button would be.
                GUI.Label(Network.isServer ? m_btnStart[menu_script.Language].m_Rect : m_btnReady[menu_script.Language].m_Rect, string.Empty + (m_iSecondsBeforeStarting - (int)m_fTimerStart), "title");
			}
			else
			{
                GUI.Label(Network.isServer ? m_btnStart[menu_script.Language].m_Rect : m_btnReady[menu_script.Language].m_Rect, LanguageManager.GetLocalizedWord("grLblStarting"), "title");

				// Only the host triggers the start, and -1 makes it happen once. Clients load
				// through the buffered AnnounceGameStart RPC.
				if (Network.isServer && m_fTimerStart != -1.0f)
				{
                    m_fTimerStart = -1.0f;
                    networkView.RPC("AnnounceGameStart", RPCMode.OthersBuffered);
                    StartGame();
				}
			}
		}
        // > Waiting player to ready (server) or getting ready to start the game.
		else
		{
            // Player waiting and getting ready
			if (Network.isClient)
			{
				// -1 means this client has no player ID yet, so there is no entry to read or
				// toggle.
				if (client.m_iPlayerID != -1)
				{
					bool bSwitch = GUI.Toggle(m_togReady[menu_script.Language].m_Rect, m_dicPlayers[client.m_iPlayerID].isReady, m_togReady[menu_script.Language].m_Name);

					if (GUI.Button(m_btnReady[menu_script.Language].m_Rect, m_btnReady[menu_script.Language].m_Name))
					{
						bSwitch = !bSwitch;
					}

					// The toggle and the button both flip the same value. A change is applied
					// locally, then sent buffered so later joiners see the current readiness.
					if (bSwitch != m_dicPlayers[client.m_iPlayerID].isReady)
					{
						SwitchReadyness(client.m_iPlayerID, bSwitch);
						networkView.RPC("SwitchReadyness", RPCMode.OthersBuffered, client.m_iPlayerID, bSwitch);
					}
				}
			}
            // Server can start the game
            else if (m_bCanStartGame || m_bDebugMode)
			{
				// Pressing Start moves every peer into the countdown, then does the same locally.
				if (GUI.Button(m_btnStart[menu_script.Language].m_Rect, m_btnStart[menu_script.Language].m_Name))
				{
                    networkView.RPC("GetReadyToStart", RPCMode.OthersBuffered);
                    ReadyToStart();
				}
			}
            // Server waits for all players to be ready
			else
			{
				// With no Start button, the host sees the localized explanation of why the game
				// cannot start yet.
				GUI.Label(m_lblInfoNotReady[menu_script.Language].m_Rect, m_lblInfoNotReady[menu_script.Language].m_Name);
			}
		}
        
        // Nickname editing
		GUI.Label(m_lblNickname[menu_script.Language].m_Rect, m_lblNickname[menu_script.Language].m_Name);
		GUI.SetNextControlName("txtfNickname");
		m_strTempPlayerName = GUI.TextField(m_txtfNickname[menu_script.Language].m_Rect, m_strTempPlayerName);
		m_strTempPlayerName = checkString(m_strTempPlayerName);

		// Each change of the nickname is applied to the local entry and sent buffered to the
		// others.
		if (!m_strTempPlayerName.Equals(client.m_strPlayerName))
		{
			client.m_strPlayerName = m_strTempPlayerName;
			SetPlayerInfoName(client.m_iPlayerID, m_strTempPlayerName);
            networkView.RPC("EditPlayerName", RPCMode.OthersBuffered, client.m_iPlayerID, m_strTempPlayerName);
			// Internet games also re-register with the master server after m_fRefreshDelay.
			if (!server.m_bLANGame && !m_bUpdateNickname)
			{
				m_bUpdateNickname = true;
				m_fTimerUpdateNickname = 0.0f;
			}
		}

        // Quit current server or game
		if (!m_bReadyToStart)
		{
			// Back is hidden once the countdown starts. Clients pass true to LeaveServer, the host
			// false.
			if (GUI.Button(m_btnBack[menu_script.Language].m_Rect, m_btnBack[menu_script.Language].m_Name))
			{
				LeaveServer(Network.isClient);
			}
		}
	}

    /* SERVER METHODS */
	private void JoinServer()
	{
		// The confirmation sound plays even when no game is selected and nothing happens.
		playOKSound();

        // You need to select a game
		if (m_iSelectedGame != -1)
		{
			// Indices below the LAN count pick a LAN game; the rest are offset into the internet
			// list, so with 2 LAN games index 3 picks m_tHosts[1].
			if (m_iSelectedGame < m_lstGames.Count)
			{
				server.m_sttInfos = m_lstGames[m_iSelectedGame];
				server.m_bLANGame = true;
			}
			else
			{
				server.m_sttInfos = m_tHosts[m_iSelectedGame - m_lstGames.Count];
				server.m_bLANGame = false;
			}

			// Only the first reported address is used, and a port of 0 falls back to the server
			// component's default port.
			NetworkConnectionError result = Network.Connect(server.m_sttInfos.ip[0], server.m_sttInfos.port != 0 ? server.m_sttInfos.port : m_serverComponent.m_iDefaultPort);

			if (result == NetworkConnectionError.NoError)
			{
                client.m_strPlayerName = m_strTempPlayerName;
			}
            else
            {
                client.ThrowError(result);
            }

            // The player collections are recreated whether or not the connection call succeeded.
            m_dicPlayers = new Dictionary<int, playerInfos>();
            m_lstPlayersBuffer = new List<int>();

            m_v2ScrollPosition = new Vector2(0.0f, 0.0f);
		}
	}

    /// <summary>
    /// Fully resets the lobby: player and chat collections are emptied, LAN search restarts and the
    /// browser comes back with no selection. The flag is passed on to client.QuitGame.
    /// </summary>
    public void LeaveServer(bool _bDiscrete = false)
	{
		playReturnSound();
        client.QuitGame(_bDiscrete);
        m_dicPlayers.Clear();
        m_lstPlayersBuffer.Clear();
        m_lstChatLog.Clear();

        // The browser screen needs the LAN search running again, since it was stopped before the
        // lobby or at game start.
        m_LANComponent.StartSearchBroadCasting();
        m_menuComponent.setGameState(menu_script.GAMES.OnServerRoom);
        m_iSelectedGame = -1;
        m_v2ScrollPosition = new Vector2(0.0f, 0.0f);
	}

    /// <summary>
    /// Drawn last in GameInterfaceGUI so it appears over both screens; OK hides it.
    /// </summary>
    public void GUIAlertBox()
	{
		if (m_bDisplayAlert == true)
		{
			GUI.Box(m_boxAlert[menu_script.Language].m_Rect, string.Empty, "alertBox");
			// An empty title falls back to the alert box's own name.
			GUI.Label(m_lblAlertTitle[menu_script.Language].m_Rect, m_strAlertTitle == string.Empty ? m_boxAlert[menu_script.Language].m_Name : m_strAlertTitle, "smallTitle");
			GUI.Label(m_lblAlertMessage[menu_script.Language].m_Rect, m_strAlertMessage, "smallTitle");

			if (GUI.Button(m_btnAlertOK[menu_script.Language].m_Rect, m_btnAlertOK[menu_script.Language].m_Name))
			{
				m_bDisplayAlert = false;
			}
		}
	}

	/// <summary>
	/// Only sets state; the box appears on the next GUI pass and stays until OK is clicked.
	/// </summary>
	public void DisplayAlertBox(string _strTitle, string _strMessage)
	{
		m_bDisplayAlert = true;
		m_strAlertTitle = _strTitle;
		m_strAlertMessage = _strMessage;
	}

	// Make an image with color specified
	public Texture2D MakeTex(int width, int height, Color col)
	{
		// One colour entry per pixel, filled row by row, so the array length is width times
		// height.
		Color[] pix = new Color[width * height];

		for (int i = 0; i < pix.Length; ++i)
		{
			pix[i] = col;
		}

		Texture2D result = new Texture2D(width, height);
		result.SetPixels(pix);
		// Apply uploads the pixels to the GPU; without it the texture would not show the colour.
		result.Apply();

		return result;
	}

    /// <summary>
    /// Returns the string cut to m_iMaxCharString characters, or unchanged when it is shorter.
    /// </summary>
    public string checkString(string _strToCheck)
    {
        if (_strToCheck.Length > m_iMaxCharString)
        {
            _strToCheck = _strToCheck.Remove(m_iMaxCharString);
        }

        return _strToCheck;
    }

    /// <summary>
    /// Focus bookkeeping runs only on Repaint so GUI state is changed once per frame.
    /// </summary>
    public void checkTextFieldFocus()
    {
        if (Event.current.type == EventType.Repaint)
        {
            // On remet en bg après avoir perdu le focus
            if (m_bUnselectText)
            {
                // Restores the caret and selection saved when focus was regained, on the frame
                // after, once the field has focus again.
                TextEditor te = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
                te.SelectNone();
                te.pos = m_iStartSelecPos;
                te.selectPos = m_iEndSelecPos;
                m_bUnselectText = false;
            }

            // On a repris le focus, on peut remettre le texte
            if (m_bRegainFocus)
            {
                // Saves the caret and selection, then gives focus back to the last named control;
                // the saved positions are applied on the next repaint.
                TextEditor te = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
                m_iStartSelecPos = te.pos;
                m_iEndSelecPos = te.selectPos;
                m_bUnselectText = true;
                GUI.FocusControl(m_strTempFocusedName);
                m_bRegainFocus = false;
            }

            if (m_strTempFocusedName != GUI.GetNameOfFocusedControl())
            {
                // On a changé de focus, on check si on passe pour la première fois dans un textfield et on sélectionne tout
                bool bFirstTime = m_strTempFocusedName == string.Empty;
                // Select-all applies only on the very first focus change, when the stored name was
                // still empty.
                m_strTempFocusedName = GUI.GetNameOfFocusedControl();

                if (bFirstTime)
                {
                    TextEditor te = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
                    te.SelectAll();
                }
            }
        }
    }

    /* RPC */

    [RPC]
    public void HelloPeople(string _strPlayerName, int _iPlayerID, int _iAvatar)
    {
        // The displayed player count goes up only for an ID not seen before, so a repeated
        // greeting updates data without counting twice.
        if (!m_dicPlayers.ContainsKey(_iPlayerID))
        {
            server.m_sttInfos.connectedPlayers++;
        }

        // The entry is rewritten with the given name and avatar, and the ID is added to the draw
        // order if it is new.
        SetPlayerInfo(_iPlayerID, _strPlayerName, _iAvatar, false);

        // If we're adding a player and game starts
        if (m_bReadyToStart)
        {
            // Someone arriving after the countdown began is marked ready; otherwise they start not
            // ready, which also clears the host's m_bCanStartGame.
            SetPlayerInfoReady(_iPlayerID, true);
        }
        // Otherwise the newcomer is not ready yet, so the game can't start
        else
        {
            SetPlayerInfoReady(_iPlayerID, false);
        }
    }

    /// <summary>
    /// Handles a player leaving. A non-zero ID is removed and readiness is recounted; ID 0 means
    /// player 0 left, so this peer leaves and shows a connection error.
    /// </summary>
    [RPC]
    public void ByePeople(int _iPlayerID)
    {
        // IF WE ARE THE SERVER
        if (_iPlayerID != 0)
        {
            // Erase dictionary values
            if (m_dicPlayers.Remove(_iPlayerID))
            {
                // The count and draw order change only when the ID was actually present, so
                // repeated notices have no effect.
                server.m_sttInfos.connectedPlayers--;
                m_lstPlayersBuffer.Remove(_iPlayerID);

                // The game can start again only with enough players left, all of them ready
                m_bCanStartGame = m_dicPlayers.Count >= m_serverComponent.m_iPlayerMin;
                // The recount matches SetPlayerInfoReady: with a minimum of 2 and three entries,
                // all non-zero ones ready, the game can start.
                foreach (KeyValuePair<int, playerInfos> temp in m_dicPlayers)
                {
                    if (temp.Key != 0 && !temp.Value.isReady)
                    {
                        m_bCanStartGame = false;
                    }
                }
            }
        }

        // IF WE ARE THE CLIENT
        else
        {
            // Leaves quietly, then shows the localized connection error.
            LeaveServer(true);
            DisplayAlertBox(LanguageManager.GetLocalizedWord("msgErrorConnectTitle"), LanguageManager.GetLocalizedWord("msgErrorConnectContent"));
        }
    }

    /// <summary>
    /// Replaces the displayed player count with the value sent by the caller.
    /// </summary>
    [RPC]
    public void SetPlayerNumber(int _iNumber)
    {
        server.m_sttInfos.connectedPlayers = _iNumber;
    }

    // SET PLAYERS READY
    public void SetPlayerInfo(int _iID, string _strName, int _iAvatar, bool _bIsReady)
    {
        // A new entry is built from scratch, so any earlier name, avatar or readiness for this ID
        // is overwritten.
        playerInfos infos = new playerInfos();
        infos.name = _strName;
        infos.isReady = _bIsReady;
        infos.avatar = _iAvatar;
        m_dicPlayers[_iID] = infos;

        // The ID is appended only once, so its grid slot stays put when the entry is rewritten.
        if (!m_lstPlayersBuffer.Contains(_iID))
        {
            m_lstPlayersBuffer.Add(_iID);
        }
    }

    public void SetPlayerInfoReady(int _iID, bool _bNewState)
    {
        // The indexer throws for an ID with no entry, so the player must have been added first;
        // the same holds for the name and avatar setters.
        playerInfos infos = m_dicPlayers[_iID];
        infos.isReady = _bNewState;
        m_dicPlayers[_iID] = infos;

        // Check si play peut Start
        if (Network.isServer)
        {
            // Only the host keeps m_bCanStartGame up to date. A player going unready clears it at
            // once, while becoming ready triggers a full recount.
            if (!_bNewState)
            {
                m_bCanStartGame = false;
            }

            else
            {
                // Init du checking gamestart
                m_bCanStartGame = m_dicPlayers.Count >= m_serverComponent.m_iPlayerMin;

                // Check all player readiness
                foreach (KeyValuePair<int, playerInfos> temp in m_dicPlayers)
                {
                    // Key 0 is not checked for readiness, and neither is anyone else once a
                    // not-ready player is found.
                    if (temp.Key != 0)
                    {
                        if (!temp.Value.isReady)
                        {
                            m_bCanStartGame = false;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Remote side of the ready toggle, called with the same ID and state the sender applied
    /// locally.
    /// </summary>
    [RPC]
    public void SwitchReadyness(int _iID, bool _bNewState)
    {
        SetPlayerInfoReady(_iID, _bNewState);
    }

    // EDIT PSEUDOS
    public void SetPlayerInfoName(int _iID, string _strNewName)
    {
        // The entry is copied, changed and written back, since playerInfos is a struct.
        playerInfos infos = m_dicPlayers[_iID];
        infos.name = _strNewName;
        m_dicPlayers[_iID] = infos;
    }

    /// <summary>
    /// Remote side of a nickname change sent by the lobby.
    /// </summary>
    [RPC]
    public void EditPlayerName(int _iID, string _strNewName)
    {
        SetPlayerInfoName(_iID, _strNewName);
    }

    // EDIT AVATARS
    public void SetPlayerInfoAvatar(int _iID, int _iAvatar)
    {
        // The avatar is stored as given; the lobby arrows keep it between 0 and 4 before sending.
        playerInfos infos = m_dicPlayers[_iID];
        infos.avatar = _iAvatar;
        m_dicPlayers[_iID] = infos;
    }

    /// <summary>
    /// Remote side of an avatar change.
    /// </summary>
    [RPC]
    public void EditPlayerAvatar(int _iID, int _iAvatar)
    {
        SetPlayerInfoAvatar(_iID, _iAvatar);
    }

    // SERVER/PLAYERS GAME START

    // Server side - game start
    public void StartGame()
    {
        // This player's buffered RPCs are removed, then sending on group 0 and message handling
        // are paused while the level is loaded and resumed afterwards.
        Network.RemoveRPCs(Network.player);
		Network.SetSendingEnabled(0, false);
		Network.isMessageQueueRunning = false;
		
		// The load is skipped when the target scene is already the loaded level.
		if (Application.loadedLevel != (int)SceneToLoad)
		{
			Application.LoadLevel((int)SceneToLoad);
		}

		Network.SetSendingEnabled(0, true);
		Network.isMessageQueueRunning = true;

		// Every GameObject found, active ones only, gets OnNetworkLoadedLevel; objects without
		// that method are skipped because no receiver is required.
		GameObject[] goObjArray = (GameObject[])FindObjectsOfType(typeof(GameObject));

		foreach (GameObject go in goObjArray)
		{
			go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
		}

        // -1 marks the start as done, so the lobby does not call StartGame again.
        m_fTimerStart = -1.0f;
    }

    // Client side - game start
    [RPC]
    public void AnnounceGameStart()
    {
        // Clients receive this buffered from the host, after the host's countdown ends.
        StartGame();
    }

    // Client side - get ready
    public void ReadyToStart()
    {
        // The countdown starts on this peer; UpdateLobby advances it and GUILobby shows it.
        m_bReadyToStart = true;
        m_fTimerStart = 0.0f;
        playStartSound();
        // An empty nickname is replaced with "Player" followed by the ID, so player 3 becomes
        // Player3.
        if (client.m_strPlayerName == string.Empty)
        {
			client.m_strPlayerName = "Player" + client.m_iPlayerID;
        }
        // The local player is marked ready if not already; the setter's recount applies only on
        // the host.
        if (!m_dicPlayers[client.m_iPlayerID].isReady)
        {
            SetPlayerInfoReady(client.m_iPlayerID, true);
        }

        // Clients and LAN hosts stop the LAN broadcast, while an internet host removes its master
        // server listing so the game no longer shows in browsers.
        if (Network.isClient || server.m_bLANGame)
        {
			m_LANComponent.StopBroadCasting();
        }

        else
        {
            MasterServer.UnregisterHost();
        }

		// Called on every peer, host or client, once the countdown begins.
		m_serverComponent.DestroyAllPlayer();
    }

    [RPC]
    public void GetReadyToStart()
    {
        // Clients receive this buffered when the host presses Start.
        ReadyToStart();
    }

    // CLIENT/SERVER CHAT
    public void AddChatMessage(string _strPlayerName, string _strMessage, string _strType, float _fTextHeight = -1.0f)
    {
        // Chat messages read "[time] name : message"; join and leave types show only the time and
        // the name, which already carries the localized suffix. The height starts unmeasured.
        m_lstChatLog.Add(new ChatMsg("[" + System.DateTime.Now.ToShortTimeString() + "] " + _strPlayerName + (_strType == "chatMsg" ? " : " + _strMessage : string.Empty), _strType));
		m_bMustCheckChatHeight = true;
    }

	/// <summary>
	/// Remote side of chat; join and leave notices get their localized suffix added to the name
	/// before the line is stored.
	/// </summary>
	[RPC]
    public void SendChatMessage(string _strPlayerName, string _strMessage, string _strType, float _fTextHeight)
	{
        // Specify some particular messages
		switch (_strType)
		{
			case "chatJoin": _strPlayerName += LanguageManager.GetLocalizedWord("msgJoin"); break;
			case "chatLeave": _strPlayerName += LanguageManager.GetLocalizedWord("msgLeave"); break;
		}

		AddChatMessage(_strPlayerName, _strMessage, _strType, _fTextHeight);
	}

    // EDIT SEED
	private void setSeed(string _strSeed)
	{
		int iResult;

		// Text that is not a number is ignored, and so is a number outside 0 to 10000000
		// inclusive; "abc" or "-5" leaves both seed fields unchanged.
		if (int.TryParse(_strSeed, out iResult))
		{
			// The accepted text is stored as typed, so "007" stays "007" in the field while the
			// seed becomes 7.
			if (iResult >= 0 && iResult <= 10000000)
			{
				m_iMapSeed = iResult;
				m_strTempMapSeed = _strSeed;
			}
		}
	}

	[RPC]
    public void EditSeed(int _iSeed)
	{
		// The incoming seed is applied without the range check, and the text is rebuilt from the
		// number.
		m_iMapSeed = _iSeed;
		m_strTempMapSeed = m_iMapSeed.ToString();
	}
	
    // EDIT NUMBER OF PLAYERS
	[RPC]
	public void EditNumPlayers(int _iNumPlayers)
	{
		// Sets the displayed player count directly, like SetPlayerNumber.
		server.m_sttInfos.connectedPlayers = _iNumPlayers;
	}

    // SOUNDS
	private void playOKSound()
    {
        // Both menu sounds share one source, so a new sound cuts off the previous one.
        m_soundSource.clip = m_okSound;
        m_soundSource.Play();
    }   

    private void playReturnSound()
    {
        m_soundSource.clip = m_returnSound;
        m_soundSource.Play();
    }   

    private void playStartSound()
    {
        // Menu music stops before SoundSingleton plays the start sound.
        m_musicSource.Stop();
        SoundSingleton.setStartGameSound();
        SoundSingleton.playSound();
    }   
}
