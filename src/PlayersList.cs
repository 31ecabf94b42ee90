using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One per level: every player object of the level on this peer, and the deaths counted by the
/// server.
/// </summary>
public class PlayersList : MonoBehaviour
{
	public class PlayerEntry
	{
		public GameObject player;
	}

	public List<PlayerEntry> playersList = new List<PlayerEntry>();
	public int m_iNumPlayers = 0;
	public int m_iDeadPlayers = 0;

	void Update()
	{
		playersList.RemoveAll(entry => entry.player == null);

		foreach (PlayerScript script in FindObjectsOfType(typeof(PlayerScript)))
		{
			if (!playersList.Exists(entry => entry.player == script.gameObject))
			{
				PlayerEntry entry = new PlayerEntry();
				entry.player = script.gameObject;
				playersList.Add(entry);
			}
		}

		m_iNumPlayers = playersList.Count;
	}

	[RPC]
	public void AddDead()
	{
		m_iDeadPlayers++;
	}
}
