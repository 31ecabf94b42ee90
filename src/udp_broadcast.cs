using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class udp_broadcast : MonoBehaviour
{
    private enuState currentState;
    enum enuState
    {
        NotActive,
        Searching,
        Announcing
    }

    public int iDefBroadcastPort = 25002;
    public string strBroadcastAddress = "255.255.255.255";
    /// <summary>
    /// Fields are joined with this token, so a game or player name containing it breaks parsing on
    /// receivers.
    /// </summary>
    private string[] tDelimiter = { "--kulustkil-" };
    private float fIntervalMessageSending = 1;
    private float fTimeMessagesLive = 5.0f;

    private UdpClient objUDPClient;
    private List<int> lstOldMessages;
    private float fTimeLastMessageSent;
    private float fCurTime;

		    // Use this for initialization
    void Start()
    {
        lstOldMessages = new List<int>();
        fTimeLastMessageSent = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        fCurTime = Time.time;

        if (currentState == enuState.Announcing && fCurTime > fTimeLastMessageSent + fIntervalMessageSending)
        {
            // Message layout: name, connected players, limit, port, player name, sent at most once
            // per second.
            Byte[] sendBytes = System.Text.Encoding.ASCII.GetBytes(server.m_sttInfos.gameName + tDelimiter[0] + server.m_sttInfos.connectedPlayers + tDelimiter[0] + server.m_sttInfos.playerLimit + tDelimiter[0] + server.m_sttInfos.port + tDelimiter[0] + client.m_strPlayerName);
            
            objUDPClient.Send(sendBytes, sendBytes.Length, new IPEndPoint(IPAddress.Parse(strBroadcastAddress), iDefBroadcastPort));
            fTimeLastMessageSent = fCurTime;
        }
        else if (currentState == enuState.Searching)
        {
            int iCurIndex = 0;
            lstOldMessages.Clear();

            // The socket thread edits the same list, so both take its lock.
            lock (games_room.m_lstGames)
            {
                foreach (HostData entry in games_room.m_lstGames)
                {
                    // Si le message recu il y a a plus de fTimeMessagesLive, on le supprime
                    if (fCurTime > ((float)Convert.ToDecimal(entry.gameType) + fTimeMessagesLive))
                        lstOldMessages.Add(iCurIndex);

                    iCurIndex++;
                }

                // Suppression, on met pas le fTimeMessagesLive ici pour que ce soit instantané
                for (int i = lstOldMessages.Count - 1; i >= 0; i--)
                    games_room.m_lstGames.RemoveAt(lstOldMessages[i]);
            }
        }
    }

    private void BeginAsyncReceive()
    {
        objUDPClient.BeginReceive(new AsyncCallback(EndAsyncReceive), objUDPClient);
    }
    /// <summary>
    /// Runs on a socket thread, not Unity's main thread, yet reads fCurTime and edits the shared
    /// games list, under its lock.
    /// </summary>
    private void EndAsyncReceive(IAsyncResult objResult)
    {
        // The receive ends on the client that began it; one closed by a stop or a restart ends here.
        UdpClient objClient = (UdpClient)objResult.AsyncState;
        IPEndPoint senderEndpoint = new IPEndPoint(IPAddress.Any, 0);
        Byte[] tmpData;
        try { tmpData = objClient.EndReceive(objResult, ref senderEndpoint); }
        catch (ObjectDisposedException) { return; }
        catch (SocketException) { return; }

        if (tmpData.Length > 0)
        {
            string strData = System.Text.Encoding.ASCII.GetString(tmpData);
            HostData sttTmp = new HostData();

            sttTmp.ip = new string[1];
            sttTmp.ip[0] = senderEndpoint.Address.ToString();
            string[] strSplittedInfos = strData.Split(tDelimiter, System.StringSplitOptions.None);

            int iConnectedPlayers;
            int iPlayerLimit;
            int iPort;
            // Packets with fewer than five fields or non-numeric counts are ignored, but receiving
            // still continues.
            if (strSplittedInfos.Length >= 5
                && int.TryParse(strSplittedInfos[1], out iConnectedPlayers)
                && int.TryParse(strSplittedInfos[2], out iPlayerLimit)
                && int.TryParse(strSplittedInfos[3], out iPort))
            {
                sttTmp.gameName = strSplittedInfos[0];
                sttTmp.connectedPlayers = iConnectedPlayers;
                sttTmp.playerLimit = iPlayerLimit;
                sttTmp.port = iPort;
                sttTmp.comment = strSplittedInfos[4];

                int iIndex = 0;
                bool bIsAlreadyIn = false;
            
                lock (games_room.m_lstGames)
                {
                    // On met à jour les infos de la partie, si elle est dans la liste
                    foreach (HostData entry in games_room.m_lstGames)
                    {
                        // Hosts are identified by sender IP, so two games from one machine overwrite
                        // each other.
                        if (entry.ip[0].Equals(sttTmp.ip[0]))
                        {
                            bIsAlreadyIn = true;
                            break;
                        }

                        iIndex++;
                    }

                    if (bIsAlreadyIn)
                    {
                    	sttTmp.gameType = "" + fCurTime; // stocker le temps dans gameType
                        games_room.m_lstGames[iIndex] = sttTmp;
                    }
                    else
                    {
                    	sttTmp.gameType = "" + fCurTime; // stocker le temps dans gameType
                        games_room.m_lstGames.Add(sttTmp);
                    }
                }
            }
        }

        // Re-arms the receive while this client is still the current one; each callback starts
        // exactly one more.
        if (objClient == objUDPClient)
            BeginAsyncReceive();
    }

    private void StartAnnouncing()
    {
        currentState = enuState.Announcing;
    }
    private void StopAnnouncing()
    {
        currentState = enuState.NotActive;
    }

    private void StartSearching()
    {
        // The list is emptied so stale entries from an earlier search never show.
        lock (games_room.m_lstGames)
            games_room.m_lstGames.Clear();
        BeginAsyncReceive();
        currentState = enuState.Searching;
    }
    private void StopSearching()
    {
        currentState = enuState.NotActive;
    }

    public void StartSearchBroadCasting()
    {
        StartBroadcastingSession();
        StartSearching();
    }
    public void StartAnnounceBroadCasting()
    {
        StartBroadcastingSession();
        StartAnnouncing();
    }

    private void StartBroadcastingSession()
    {
        // Si l'état précédent etait different de NotActive, on stop le broadcast
        if (currentState != enuState.NotActive)
            StopBroadCasting();

        // Both announcing and searching bind the broadcast port, so the old client is closed first
        // to free it.
        objUDPClient = new UdpClient(iDefBroadcastPort);
        objUDPClient.EnableBroadcast = true;
        fTimeLastMessageSent = fCurTime;
    }
    public void StopBroadCasting()
    {
        if (currentState == enuState.Searching)
            StopSearching();
        else if (currentState == enuState.Announcing)
            StopAnnouncing();

        if (objUDPClient != null)
        {
            objUDPClient.Close();
            objUDPClient = null;
        }
    }
}
