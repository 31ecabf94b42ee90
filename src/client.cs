/*
 * Holds shared client-side networking state and handlers in static fields, so the static methods
 * work once Awake has stored the prefabs and the main menu components. Update retries reading the
 * player id until it is not -1, then announces the player through a buffered RPC and registers it
 * in the room view. After that, it checks about once per second whether the connection was lost.
 * The connection callbacks switch to the lobby or show a localized error. SpawnPlayer places a
 * young prefab for clients or the strangler for the server, and QuitGame sends leave messages
 * before disconnecting.
 */
using UnityEngine;

public class client : MonoBehaviour {
    public Transform m_strangler;
    public Transform[]	m_youngs;

	static public bool			m_bIsDisconnecting		= false;
	static public Transform[]	m_playerPrefabs;
    static public Transform		m_stranglerPrefab;
	static public int			m_iPlayerID				= -1;
	static public int			m_iPlayerAvatar			= -1;
	static public string		m_strDefPlayerName		= "Player";
	static public string		m_strPlayerName			= string.Empty;
	
	static private float			m_fTimerCheckDisconnected	= 0;
	static private udp_broadcast	m_LANComponent				= null;
	static private games_room 		m_interfaceComponent		= null;
	static private menu_script		m_menuComponent				= null;
	static private Transform		m_myGameObject				= null;
	static private GameObject		m_goMainMenu				= null;

	/* AWAKE */
	public void Awake() {
		// Copied into statics so the static SpawnPlayer can reach the prefabs set in the
		// inspector; a later Awake on another instance overwrites them.
		m_playerPrefabs			= m_youngs;
        m_stranglerPrefab		= m_strangler;
		// Keeps a name already stored in the static field and only falls back to the default when
		// it is empty.
		if (m_strPlayerName == string.Empty) {
			m_strPlayerName		= m_strDefPlayerName;
		}
		// If no object has this name, the GetComponent calls below throw.
		m_goMainMenu 			= GameObject.Find("ObjectMainMenu");
		m_LANComponent			= (udp_broadcast)m_goMainMenu.GetComponent<udp_broadcast>();
		m_interfaceComponent	= (games_room)m_goMainMenu.GetComponent<games_room>();
		m_menuComponent			= (menu_script)m_goMainMenu.GetComponent<menu_script>();
	}

	/* UPDATE */
	public void Update() {
		if (m_iPlayerID == -1) {
			// While the parsed value stays -1, this branch runs again on every frame.
			m_iPlayerID	= System.Convert.ToInt32(Network.player.ToString());
			if (m_iPlayerID != -1) {
				// An unset avatar becomes 0, which SpawnPlayer treats as a random pick, because
				// only values from 1 to Length select a prefab directly.
				if (m_iPlayerAvatar == -1)
					m_iPlayerAvatar = 0;
				// Buffered, so players who join later also receive the greeting.
				m_goMainMenu.networkView.RPC ("HelloPeople", RPCMode.OthersBuffered, m_strPlayerName, m_iPlayerID, m_iPlayerAvatar);
				m_interfaceComponent.SetPlayerInfo(m_iPlayerID, m_strPlayerName, m_iPlayerAvatar, false);
			}
		}
		else {
			m_fTimerCheckDisconnected += Time.deltaTime;
			// The timer resets at one second, so at 60 fps the check runs about every 60 frames.
			if (m_fTimerCheckDisconnected >= 1.0f) {
				m_fTimerCheckDisconnected = 0.0f;
				// Neither client nor server means the link is gone, so the room view is left
				// without a message.
				if (!Network.isClient && !Network.isServer) {
					m_interfaceComponent.LeaveServer(false);
				}
			}
		}
	}
	/* ON CONNECTED TO SERVER */
	public void OnConnectedToServer() {
		m_LANComponent.StopBroadCasting();
		m_menuComponent.setGameState (menu_script.GAMES.OnLobby);
		server.m_sttInfos.connectedPlayers = 0;
		m_goMainMenu.networkView.RPC ("SendChatMessage", RPCMode.Others, m_strPlayerName, string.Empty, "chatJoin", -1.0f);
		m_interfaceComponent.AddChatMessage(LanguageManager.GetLocalizedWord("msgYouJoin"), string.Empty, "chatJoin", -1.0f);
		// Clears the flag set by QuitGame so that a later unexpected disconnect shows the alert
		// again.
		m_bIsDisconnecting = false;
	}
	/* ON FAILED TO CONNECT */
	public void OnFailedToConnect(NetworkConnectionError _eError) {
		ThrowError(_eError);
	}
	/* ON DISCONNECTED FROM SERVER */
	public void OnDisconnectedFromServer(NetworkDisconnection info) {
		disconnectClient();
	}
	/* DISCONNECT CLIENT */
	static public void disconnectClient() {
		if (Network.isClient || !Network.isServer) {
			// A disconnect started by QuitGame skips the alert; exceptions from the interface
			// calls are swallowed.
			if (!m_bIsDisconnecting) {
			try {
				m_interfaceComponent.LeaveServer(false);
				m_interfaceComponent.DisplayAlertBox (LanguageManager.GetLocalizedWord("msgErrorConnectTitle"), LanguageManager.GetLocalizedWord("msgErrorConnectContent"));
			}
			catch {}
			}
		}
	}
	
	// RPMS
	[RPC]
	static public void OnMapGenFinish() {
		SpawnPlayer();
	}
	
	/* SPAWN PLAYER */
	static public void SpawnPlayer() {
		GameObject[]	spawnPlayersPlaces 		= GameObject.FindGameObjectsWithTag("Spawner");

		// With 4 spawners, player 5 uses index 1; if no object is tagged Spawner, the modulo by
		// zero throws.
		int		iSpawnPos		= m_iPlayerID % spawnPlayersPlaces.Length;
		Transform	spawnPosition	= spawnPlayersPlaces[iSpawnPos].transform;
		
		// Clients get a young prefab, while the server's own player is always the strangler.
		if (Network.isClient) {
			// Avatar n selects prefab n-1.
			if (m_iPlayerAvatar > 0 && m_iPlayerAvatar <= m_playerPrefabs.Length)
            	m_myGameObject = (Transform)Network.Instantiate(m_playerPrefabs[m_iPlayerAvatar - 1], spawnPosition.position, spawnPosition.rotation, 0);
			else {
				// Seeds from the elapsed time and then restores the previous seed, so other users
				// of Random keep their sequence.
				int	iTmpSeed = Random.seed;
				Random.seed = (int)Time.time;
            	m_myGameObject = (Transform)Network.Instantiate(m_playerPrefabs[Random.Range(0, m_playerPrefabs.Length)], spawnPosition.position, spawnPosition.rotation, 0);
				Random.seed = iTmpSeed;
			}
		}
		else
			m_myGameObject = (Transform)Network.Instantiate(m_stranglerPrefab, spawnPosition.position, spawnPosition.rotation, 0);
		m_myGameObject.tag = "Player";
		
		// GetInt returns 0 for a missing key, so blur is off until the preference is set to
		// another value.
		if (PlayerPrefs.GetInt("MotionBlur") == 0) {
			((CameraMotionBlur)m_myGameObject.FindChild("FPCamera").GetComponent<CameraMotionBlur>()).enabled = false;
		}
		
		Screen.lockCursor = true;
		Screen.showCursor = false;
	}

	/* QUIT */
	static public void QuitGame(bool _bDiscrete = false) {
		if (!m_bIsDisconnecting) {
			if (!_bDiscrete) {
				m_goMainMenu.networkView.RPC ("SendChatMessage", RPCMode.Others, m_strPlayerName, string.Empty, "chatLeave", -1.0f);
				m_goMainMenu.networkView.RPC ("ByePeople", RPCMode.OthersBuffered, m_iPlayerID);
			}
			// With the id back at -1, Update repeats the lookup and the greeting on the next
			// connection.
			m_iPlayerID	= -1;
			m_bIsDisconnecting = true;
			Network.Disconnect();
		}
	}

	/* THHOW ERROR */
	static public void ThrowError(NetworkConnectionError _eError) {
		string	strErrorMessage	= string.Empty;
		switch (_eError) {
			case NetworkConnectionError.TooManyConnectedPlayers :
				strErrorMessage = LanguageManager.GetLocalizedWord("msgErrorNoSlot");
				break;
			case NetworkConnectionError.ConnectionBanned :
				strErrorMessage = LanguageManager.GetLocalizedWord("msgErrorBanned");
				break;
			case NetworkConnectionError.ConnectionFailed :
				strErrorMessage = LanguageManager.GetLocalizedWord("msgErrorNoConnection");
				break;
			default :
				strErrorMessage	= LanguageManager.GetLocalizedWord("msgErrorUnknown") + " (Code :." + _eError + ").";
				break;
		}
		m_interfaceComponent.DisplayAlertBox (LanguageManager.GetLocalizedWord("msgErrorConnectTitle"), strErrorMessage);
	}
}
