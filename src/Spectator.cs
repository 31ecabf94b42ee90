using UnityEngine;

/// <summary>
/// Lets the owning client cycle through every camera tagged SpectatorCam with the left mouse
/// button.
/// </summary>
public class Spectator : MonoBehaviour {

	public bool m_bEnabled = false;
	private int m_NbSpecCam = 0;
	private int m_currentCam = 0;

	private GameObject[] m_SpectatorCameras;
	private GameObject m_PlayersList;



	// Use this for initialization so we can get all caneras
	void GetCameras()
	{
		// Index 0 is enabled with no null check, so this throws when no SpectatorCam exists.
		m_SpectatorCameras = GameObject.FindGameObjectsWithTag("SpectatorCam");
		m_NbSpecCam = m_SpectatorCameras.Length;
		m_SpectatorCameras[0].GetComponent<Camera>().enabled = true;
	}
	
	// Use this for initialization
	void Start () {
		if(networkView.isMine)
		{
			m_SpectatorCameras = GameObject.FindGameObjectsWithTag("SpectatorCam");
			m_NbSpecCam = m_SpectatorCameras.Length;
			if(m_NbSpecCam > 0)
			{
				bool procced = false;
				int temp = 0;
				
				
				// Finds the first tagged object that carries a Camera and starts there; if none
				// carries one, there is nothing to watch.
				while(!procced)
				{
					Camera specCam = m_SpectatorCameras[temp].GetComponent<Camera>();
					if(specCam != null)
					{
						specCam.enabled = true;
						m_bEnabled = true;
						m_currentCam = temp;
						procced = true;
					}
					else
					{
						++temp;
						if(temp >= m_SpectatorCameras.Length)
						{
							procced = true;
						}
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {

		if(m_bEnabled && (Input.GetMouseButtonDown(0)))
		{
			if(m_SpectatorCameras[m_currentCam] != null)
				m_SpectatorCameras[m_currentCam].GetComponent<Camera>().enabled = false;
			m_currentCam++;
			m_currentCam = m_currentCam % m_NbSpecCam;
			// A destroyed camera compares equal to null, so the list is fetched again and cycling
			// restarts at the first camera.
			if(m_SpectatorCameras[m_currentCam] == null)
			{
				GetCameras();
				m_currentCam = 0;
			}
			m_SpectatorCameras[m_currentCam].GetComponent<Camera>().enabled = true;
		}
	}

	public GameObject getCurrentCamera() {
		return m_SpectatorCameras[m_currentCam];
	}
}
