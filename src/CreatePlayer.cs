using UnityEngine;

public class CreatePlayer : MonoBehaviour {

    public GameObject prefab;

	// Use this for initialization
	void Start () {
        // Starts a server for up to 10 connections on port 54123, then spawns this peer's player
        // through the network.
        Network.InitializeServer(10, 54123, false);
        Network.Instantiate(prefab, transform.position, transform.rotation, 0);
	}

	// Update is called once per frame
	void Update () {
	
	}

}
