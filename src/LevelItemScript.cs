using UnityEngine;

public class LevelItemScript : MonoBehaviour
{
	public Transform objectPrefab;
	
	void Awake()
	{
		// Only the server spawns, so each item exists once across host and clients.
		if (Network.isServer)
		{
			// create networked instance of clip on host and clients
			Network.Instantiate(objectPrefab.transform, transform.position, transform.rotation, 0);
		}
	}
}
