/*
 * Hosts a game with Unity's legacy Network API: Create starts the server and announces it either
 * by LAN broadcast through udp_broadcast or through the master server. On the server only, Update
 * resends player info once after restartAnnouncing and periodically drops buffered players whose
 * connection is gone. State lives in static fields shared with games_room and client, chiefly
 * games_room.m_dicPlayers keyed by player id, where id 0 is the host itself. Connection callbacks
 * and the readyToHello RPC push the seed, avatars and player counts to clients.
 */
using System;
using System.Collections.Generic;
using System.Net;

using UnityEngine;

public class server : MonoBehaviour
{
    public int m_iPlayerMin = 4;
    public int m_iPlayerMax = 10;
    public int m_iDefaultPort = 25001;

    /// <summary>
    /// Incremented once per readyToHello RPC received.
    /// </summary>
    public static int m_iPlayersReadyToHello = 0;
    public static bool m_bLANGame = true;
    public static HostData m_sttInfos;
    public static List<playerInfos> m_lstGames;
    public struct playerInfos
    {
        int id;
        string name;
    }

    // Timer permettant de periodiquement envoyer les infos des joueurs
    // Utile lorsqu'un joueurs se reconnecte (volontairement ou non)
    private static bool m_bMustSendHello = false;
    /// <summary>
    /// The resend happens once per restartAnnouncing: the flag arms it and this timer counts up to
    /// m_fTimeBeforeForceHello seconds before sending.
    /// </summary>
    private static float m_fTimerSendHello = 0;
    private static float m_fTimeBeforeForceHello = 3;

    /// <summary>
    /// Interval timer for the disconnected-player scan, which runs about once per
    /// m_fTimeBeforeCheckAlive seconds.
    /// </summary>
    private static float m_fTimerCheckAlive = 0;
    private static float m_fTimeBeforeCheckAlive = 1;

    private static udp_broadcast m_LANComponent;
    private static games_room m_interfaceComponent;
    private static GameObject m_goMainMenu;

    private void Start()
    {
        m_goMainMenu = GameObject.Find("ObjectMainMenu");
        m_LANComponent = GetComponent<udp_broadcast>();
        m_interfaceComponent = GetComponent<games_room>();
        if (m_sttInfos == null)
            m_sttInfos = new HostData();
    }
	
    private void Update()
    {
        if (Network.isServer)
        {
        	// Envoi des hello
            if (m_bMustSendHello)
            {
                m_fTimerSendHello += Time.deltaTime;
                // Fires once, 3 seconds after restartAnnouncing; clearing the flag stops it until
                // the next restart.
                if (m_fTimerSendHello >= m_fTimeBeforeForceHello)
                {
                    m_bMustSendHello = false;
                    foreach (KeyValuePair<int, games_room.playerInfos> entry in games_room.m_dicPlayers)
                    {
                        m_goMainMenu.networkView.RPC("HelloPeople", RPCMode.OthersBuffered, entry.Value.name, entry.Key, entry.Value.avatar);
                        if(entry.Key != 0) // On ne s'envoie pas à soi-même
                        	networkView.RPC("EditPlayerAvatar", RPCMode.OthersBuffered, entry.Key, entry.Value.avatar);
                    }
                    networkView.RPC("EditSeed", RPCMode.Others, games_room.m_iMapSeed);
                    // Count minus one leaves out the host's own entry, so four entries report 3
                    // players.
                    networkView.RPC("EditNumPlayers", RPCMode.Others, games_room.m_dicPlayers.Count - 1);
                }
            }
            
            // Recherche des joueurs dont la connexion a été rompue
            m_fTimerCheckAlive += Time.deltaTime;
            if(m_fTimerCheckAlive >= m_fTimeBeforeCheckAlive)
            {
            	bool trouve = false;
            	int id = -1;
            	
            	m_fTimerCheckAlive = 0;
            	
            	// For each buffered id other than 0, looks for a live connection whose
            	// NetworkPlayer string parses to that id; an id with no match is announced as gone
            	// to the other clients and removed locally. trouve is reset after every id so one
            	// match does not carry over to the next.
            	foreach(int player in games_room.m_lstPlayersBuffer)
            	{
            		if(player != 0)
            		{
            			foreach(NetworkPlayer npPlayer in Network.connections)
            			{
            				id = Convert.ToInt32(npPlayer.ToString());
            				if(id != 0 && player == id)
            				{
            					trouve = true;
            				}
            			}
            			if(!trouve)
            			{
			                m_goMainMenu.networkView.RPC("ByePeople", RPCMode.OthersBuffered, player);
			                m_interfaceComponent.ByePeople(player);
            			}
            		}
            		trouve = false;
            	}
            }
        }
    }
    // Envoi les infos relative aux avatars des joueurs connectés au nouveau venu
    void OnPlayerConnected(NetworkPlayer _newPlayer)
    {
        networkView.RPC("EditSeed", _newPlayer, games_room.m_iMapSeed);
        foreach (KeyValuePair<int, games_room.playerInfos> entry in games_room.m_dicPlayers)
        {
        	if(entry.Key != 0) // On ne s'envoie pas à soi-même
            	networkView.RPC("EditPlayerAvatar", _newPlayer, entry.Key, entry.Value.avatar);
        }
    }

    public void Create(string _strGameName, int _iMaxPlayer)
    {
        m_sttInfos.gameName = _strGameName;
        // Example: _iMaxPlayer 10 gives playerLimit 9, the number of client connections
        // InitializeServer accepts.
        m_sttInfos.playerLimit = _iMaxPlayer - 1; // 1 serveur + joueurs étoiles
        m_sttInfos.connectedPlayers = 0;
        m_sttInfos.port = m_iDefaultPort;
        client.m_bIsDisconnecting = false;

        // Initialize server
        Network.InitializeServer(m_sttInfos.playerLimit, m_sttInfos.port > 0 ? m_sttInfos.port : m_iDefaultPort, !Network.HavePublicAddress());

        m_sttInfos.ip = new string[1];
        m_sttInfos.ip[0] = GetIP();

        // Annonce du serveur en LAN ou internet
        if (m_bLANGame)
            m_LANComponent.StartAnnounceBroadCasting();
        else
        {
            m_LANComponent.StopBroadCasting();
            registerToMasterServer();
        }

        m_interfaceComponent.AddChatMessage(LanguageManager.GetLocalizedWord("msgCreate"), string.Empty, "chatJoin", -1);
    }

	void OnPlayerDisconnected(NetworkPlayer _player)
    {
        int id = Convert.ToInt32(_player.ToString());
        // Reports the departure by name locally and to the other clients, then sends ByePeople
        // buffered to everyone, this server included.
        m_interfaceComponent.SendChatMessage(games_room.m_dicPlayers[id].name, string.Empty, "chatLeave", -1);
        networkView.RPC("SendChatMessage",RPCMode.Others, games_room.m_dicPlayers[id].name, string.Empty, "chatLeave", -1f);
        networkView.RPC("ByePeople", RPCMode.AllBuffered, id);
    }

    /// <summary>
    /// Re-announces the server, arms the delayed hello resend in Update, clears the ready flag of
    /// each buffered player and recomputes the connected count without the host.
    /// </summary>
    public static void restartAnnouncing()
    {
        if (m_bLANGame)
            m_LANComponent.StartAnnounceBroadCasting();
        else
            registerToMasterServer();

        m_bMustSendHello = true;
        m_fTimerSendHello = 0;

        foreach (int entry in games_room.m_lstPlayersBuffer)
        {
            games_room.playerInfos newValue = games_room.m_dicPlayers[entry];
            newValue.isReady = false;
            games_room.m_dicPlayers[entry] = newValue;
        }

        m_sttInfos.connectedPlayers = games_room.m_dicPlayers.Count - 1;
    }

    [RPC]
    void readyToHello(NetworkMessageInfo info)
    {
        // Answers the sender only: it receives a HelloPeople for every player, the host included,
        // then the player count without the host.
        m_iPlayersReadyToHello++;

        foreach (KeyValuePair<int, games_room.playerInfos> entry in games_room.m_dicPlayers)
            m_goMainMenu.networkView.RPC("HelloPeople", info.sender, entry.Value.name, entry.Key, entry.Value.avatar);

        m_goMainMenu.networkView.RPC("SetPlayerNumber", info.sender, (games_room.m_dicPlayers.Count - 1));
    }
    
    public static void registerToMasterServer()
    {
        // Register the server with the master
        MasterServer.UnregisterHost();
        MasterServer.RegisterHost("Panic Manor", m_sttInfos.gameName, client.m_strPlayerName);
    }

    public void DestroyAllPlayer()
    {
        // Destroys every object tagged Player and then every one tagged Projectile, reusing the
        // same array for both passes.
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        for (int i = 0; i < players.Length; i++)
        {
            Destroy(players[i].gameObject);
        }
        players = GameObject.FindGameObjectsWithTag("Projectile");
        for (int i = 0; i < players.Length; i++)
        {
            Destroy(players[i].gameObject);
        }
    }

    public string GetIP()
    {
        string strHostName = string.Empty;
        strHostName = Dns.GetHostName();
        IPHostEntry ipEntry = Dns.GetHostEntry(strHostName);
        IPAddress[] addr = ipEntry.AddressList;
        // Returns the last address listed in this host's DNS entry, which may be IPv4 or IPv6; an
        // empty list throws here.
        return addr[addr.Length - 1].ToString();
    }
}
