/*
 * On the server, spawns a random row of networked book prefabs stepping along negative x from this
 * object's position.
 */
using UnityEngine;

public class AccordionBook : MonoBehaviour {

	public Transform[] Book;
	public int BookNumber;

	// Use this for initialization
	void Start () {
		if (Network.isServer) {
			// Upper bound excluded: BookNumber 5 gives one to four books.
			int number = Random.Range (1, BookNumber);
			Vector3 position = transform.position;

			for (int i = 0; i<number; i++) {
				int rand = Random.Range (0, Book.Length);
				Network.Instantiate (Book[rand], position, Book[rand].rotation, 0);
				position.x -= Book [rand].GetComponent<BoxCollider> ().size.y;
			}
			transform.rotation *= transform.rotation;
		}
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
