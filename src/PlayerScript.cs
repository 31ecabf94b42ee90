using UnityEngine;

/// <summary>
/// On every player: whether this player holds the key (sent from its owner to every peer), its
/// voice, and the ways back to the menus after or during a round.
/// </summary>
public class PlayerScript : MonoBehaviour
{
	// The key object of the level, set by KeyScript.
	public static GameObject key;

	public AudioSource m_asVoice;
	public AudioClip[] m_hitSounds;
	public float m_fKeyStunTime = 1.0f;

	private bool m_bGotKey = false;
	private float m_fKeyStunTimer = 0.0f;
	private Life m_life;

	void Awake()
	{
		m_life = GetComponent<Life>();

		// The copies of the other peers' players are moved by the network, not by this peer's input.
		if (!networkView.isMine)
		{
			GetComponent<vp_FPInput>().enabled = false;
			GetComponent<vp_FPController>().enabled = false;
			foreach (vp_FPCamera fpCamera in GetComponentsInChildren<vp_FPCamera>())
				fpCamera.enabled = false;
			foreach (Camera cam in GetComponentsInChildren<Camera>())
				cam.enabled = false;
			transform.FindChild("FPCamera").tag = "Untagged";
		}
	}

	void Update()
	{
		if (m_fKeyStunTimer > 0.0f)
			m_fKeyStunTimer -= Time.deltaTime;

		if (networkView.isMine && isDead())
		{
			// A player that dies holding the key leaves it where he fell.
			DropKey();
			GetComponent<Spectator>().enabled = true;
		}
	}

	public bool isDead()
	{
		return m_life.currentPV <= 0;
	}

	public bool GotKey()
	{
		return m_bGotKey;
	}

	public void PickKey()
	{
		m_bGotKey = true;
	}

	public void DropKey()
	{
		if (m_bGotKey)
		{
			m_bGotKey = false;
			key.networkView.RPC("Drop", RPCMode.All, transform.position);

			Inventaire inventory = GetComponent<Inventaire>();
			if (inventory)
				inventory.RemoveKey();

			// The dropper cannot take the key back at once.
			m_fKeyStunTimer = m_fKeyStunTime;
		}
	}

	public bool isKeyStunned()
	{
		return m_fKeyStunTimer > 0.0f;
	}

	/// <summary>
	/// -1 picks one of the hit clips at random.
	/// </summary>
	public void PlayHitSound(int _iSound)
	{
		if (_iSound == -1)
			_iSound = Random.Range(0, m_hitSounds.Length);

		m_asVoice.clip = m_hitSounds[_iSound];
		m_asVoice.Play();
	}

	/// <summary>
	/// After the end screen: back to the main menu level, which reopens the lobby.
	/// </summary>
	public void ReturnLobby()
	{
		Application.LoadLevel((int)games_room.Scene.MainMenu);
		GameObject.Find("ObjectMainMenu").GetComponent<menu_script>().setMenuState(menu_script.STATE_MENU.OnGameOver);
	}

	/// <summary>
	/// The in-game "back to menu": leaves the game and goes back to the main menu.
	/// </summary>
	public void Quit()
	{
		Application.LoadLevel((int)games_room.Scene.MainMenu);
		client.QuitGame();
	}

	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		stream.Serialize(ref m_bGotKey);
	}
}
