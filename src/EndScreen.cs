/*
 * Decides how a round ends and shows the matching end picture and sound. The server ends the round
 * when a young player carrying the key enters this trigger, or, from Update, when the dead count
 * reaches a threshold; it then sends SetType to chosen peers and GameOver to all. SetType keeps
 * only the first type a peer receives. GameOver fades to that type's picture, and Update then
 * returns the local player to the lobby.
 */
using UnityEngine;

public class EndScreen : MonoBehaviour 
{
	// ========================================
	// DEFINES & STRUCTS
	// ========================================
		public enum EndScreenType
		{
			Strangled = 0,
			KilledByPeers = 1,
			Suicide = 2,
			Escaped = 3,
			LeftBehind = 4,

			AllStrangled = 5,
			KilledByVictims = 6,
			KilledByWhatever = 7,

			None = 8,
		}

	// ========================================
	// ATTRIBUTES
	// ========================================
		public AudioClip	m_StranglerVictorySound;
		public AudioClip 	m_StranglerDefeatSound;
		public AudioClip	m_YoungVictorySound;
		public AudioClip	m_YoungDefeatSound;
		public AudioSource	m_soundSource;

		public float m_fTimerBeforeGoingBackToMenu = 5;

		public Texture[] m_texScreenStrangled = new Texture[2];
		public Texture[] m_texScreenKilledByPeers = new Texture[2];
		public Texture[] m_texScreenSuicide = new Texture[2];
		public Texture[] m_texScreenEscape = new Texture[2];
		public Texture[] m_texScreenLeftBehind = new Texture[2];
		public Texture[] m_texScreenAllStrangled = new Texture[2];
		public Texture[] m_texScreenKilledByVictims = new Texture[2];
		public Texture[] m_texScreenKilledByWhatever = new Texture[2];

		private bool m_bEndGame;
		private int m_iPlayersAlive;
		private float m_fTimer;
		private float m_fTimerDelay;
		/// <summary>
		/// Update does nothing else until more than this many seconds have built up in
		/// m_fTimerDelay.
		/// </summary>
		private float m_fDelayBeforeUpdate = 5;
		private EndScreenType m_eCurrentType = EndScreenType.None;

		private PlayersList m_scriptPlayersList;

		private GameObject m_goPlayer;
		private GameObject m_goPlayersList;

		private Texture m_texToDisplay;

	// ========================================
	// UNITY FUNCTIONS
	// ========================================
		void Start()
		{
			m_fTimer = 0;
			m_goPlayer = GameObject.FindGameObjectWithTag("Player");
			if (m_goPlayer)
			{
				ObjectiveCompass script = m_goPlayer.GetComponent<ObjectiveCompass>();
				if (script)
				{
					script.SetDoor(this.gameObject);
				}
			}
		}

		void OnTriggerEnter(Collider collision)
		{
			// Only the server judges an escape, only once, and only for a young player carrying
			// the key.
			if (!m_bEndGame && Network.isServer && collision.transform.tag == "Young" && collision.transform.GetComponent<PlayerScript>().GotKey())
			{
				GameObject[] goYoungs = GameObject.FindGameObjectsWithTag("Young");

				// Each SetType goes to a single owner: the escapee gets Escaped and each living
				// other young player gets LeftBehind; peers sent neither fall back to a default in
				// GameOver.
				networkView.RPC("SetType", collision.transform.gameObject.networkView.owner, (int)EndScreenType.Escaped);
				foreach (GameObject goYoung in goYoungs)
				{
					if (goYoung != collision.transform.gameObject && goYoung.GetComponent<Life>().currentPV > 0)
					{
						networkView.RPC("SetType", goYoung.networkView.owner, (int)EndScreenType.LeftBehind);
					}
				}
				networkView.RPC("GameOver", RPCMode.Others, (int)EndScreenType.Escaped);
				GameOver((int)EndScreenType.Escaped);
			}
		}

	// ========================================
	// NETWORK FUNCTIONS
	// ========================================
		[RPC]
		public void GameOver(int _iType)
		{
			m_bEndGame = true;
			// The type argument only feeds this log; the screen shown comes from SetType,
			// defaulting to KilledByWhatever.
			if (m_eCurrentType == EndScreenType.None)
			{
				Debug.LogError("EndScreen.cs (GameOver) : No end type attached (" + _iType + ")");
				SetType(EndScreenType.KilledByWhatever);
			}
			FadeInOutCS.m_texFade = m_texToDisplay;
			// With false arguments, the fade keeps running and keeps this texture once it
			// completes.
			FadeInOutCS.FadeOut(false, false);
			
			if (m_soundSource && m_soundSource.clip)
				m_soundSource.Play();
		}

		[RPC]
		public void SetType(int _iType)
		{
			SetType((EndScreenType)_iType);
		}

		public void SetType(EndScreenType _eType)
		{
			// The first non-None type wins, and any later SetType call is ignored.
			if (m_eCurrentType == EndScreenType.None && _eType != EndScreenType.None)
			{
				m_eCurrentType = _eType;
				// Clients that end other than by escaping or being left behind report their death
				// to the server's players list.
				if (Network.isClient && m_eCurrentType != EndScreenType.Escaped && m_eCurrentType != EndScreenType.LeftBehind)
				{
					if (m_goPlayersList == null)
						m_goPlayersList = GameObject.FindGameObjectWithTag("PlayersList");
					m_goPlayersList.networkView.RPC("AddDead", RPCMode.Server);
				}
				switch (m_eCurrentType)
				{
					case EndScreenType.Escaped:
						// Language indexes the per-language texture arrays, which have two entries
						// each by default.
						m_texToDisplay = m_texScreenEscape[menu_script.Language];
						m_soundSource.clip = m_YoungVictorySound;
						break;
					case EndScreenType.LeftBehind:
						m_texToDisplay = m_texScreenLeftBehind[menu_script.Language];
						m_soundSource.clip = m_YoungDefeatSound;
						break;
					case EndScreenType.KilledByPeers:
						m_texToDisplay = m_texScreenKilledByPeers[menu_script.Language];
						m_soundSource.clip = m_YoungDefeatSound;
						break;
					case EndScreenType.Strangled:
						m_texToDisplay = m_texScreenStrangled[menu_script.Language];
						m_soundSource.clip = m_YoungDefeatSound;
						break;
					case EndScreenType.Suicide:
						m_texToDisplay = m_texScreenSuicide[menu_script.Language];
						m_soundSource.clip = m_YoungDefeatSound;
						break;
					case EndScreenType.AllStrangled:
						m_texToDisplay = m_texScreenAllStrangled[menu_script.Language];
						m_soundSource.clip = m_StranglerVictorySound;
						break;
					case EndScreenType.KilledByVictims:
						m_texToDisplay = m_texScreenKilledByVictims[menu_script.Language];
						m_soundSource.clip = m_StranglerDefeatSound;
						break;
					case EndScreenType.KilledByWhatever:
						m_texToDisplay = m_texScreenKilledByWhatever[menu_script.Language];
						// No clip is set for this type, and GameOver plays only when a clip
						// exists.
						break;
					default:
						Debug.LogError("Invalid end state in EndScreen (OnGUI).");
						break;
				}
			}
		}

		void Update()
		{
			if (m_fTimerDelay > m_fDelayBeforeUpdate)
			{
				if (!m_bEndGame)
				{
					if (Network.isServer)
					{
						if (m_scriptPlayersList != null)
						{
							// All players dead, e.g. 4 of 4, ends the round as KilledByPeers; a
							// zero count never matches, so an empty list cannot end the game.
							if (m_scriptPlayersList.m_iNumPlayers != 0 && m_scriptPlayersList.m_iNumPlayers == m_scriptPlayersList.m_iDeadPlayers)
							{
								networkView.RPC("GameOver", RPCMode.Others, (int)EndScreenType.KilledByPeers);
								GameOver((int)EndScreenType.KilledByPeers);

							}
							else if (m_scriptPlayersList.m_iNumPlayers - m_scriptPlayersList.m_iDeadPlayers == 1 && m_goPlayer.GetComponent<Life>().currentPV > 0)
							{
								// There is one survivor, e.g. 3 of 4 dead, and it is the server's
								// own player; setting AllStrangled before GameOver makes that the
								// server's screen.
								SetType(EndScreenType.AllStrangled);

								networkView.RPC("GameOver", RPCMode.Others, (int)EndScreenType.Suicide);
								GameOver((int)EndScreenType.Suicide);
							}
						}
						else
						{
							// Until the players list is found, no end check runs.
							m_goPlayersList = GameObject.FindGameObjectWithTag("PlayersList");
							if (m_goPlayersList)
							{
								m_scriptPlayersList = m_goPlayersList.GetComponent<PlayersList>();
							}
						}
					}
				}
				else
				{
					// With the default 5, the lobby return comes after five seconds, or on any key
					// from one second on; disabling the component afterwards stops repeat calls.
					if (m_fTimer >= m_fTimerBeforeGoingBackToMenu || (m_fTimer >= 1 && Input.anyKeyDown))
					{
						m_goPlayer.GetComponent<PlayerScript>().ReturnLobby();
						enabled = false;
					}

					m_fTimer += Time.deltaTime;
				}
			}
			else
				m_fTimerDelay += Time.deltaTime;
		}
}
