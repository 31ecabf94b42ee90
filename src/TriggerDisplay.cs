/*
 * Shows or hides rooms tagged Occlusion and items tagged ItemDisplay by their distance from this
 * object, working only on the owned network player or on an enabled camera.
 */
using UnityEngine;

public class TriggerDisplay : MonoBehaviour 
{
	
	public			float Distance = 1500;
	GameObject[]	roomsTab;
	GameObject[]	dynamicObjTab;
	
	float			timer = 0;
	
	// Use this for initialization
	void Start () {
		roomsTab = GameObject.FindGameObjectsWithTag("Occlusion");
		dynamicObjTab = GameObject.FindGameObjectsWithTag("ItemDisplay");
	}
	
	// Update is called once per frame
	void Update () 
	{
		if((networkView && networkView.isMine) || (GetComponent<Camera>() && GetComponent<Camera>().enabled))
		{
			foreach(GameObject room in roomsTab)
			{
				roomDisplay shadRoom = room.GetComponent<roomDisplay>();
			
				Vector3 displacement = room.transform.position - gameObject.transform.position;
				
				// Distance is compared with the squared length, so 1500 means about 38.7 units.
				// Rooms switch only when their rendered flag differs, while items are set every
				// frame and destroyed ones are skipped.
				if(displacement.sqrMagnitude < Distance && shadRoom.rendered == false)
				{
					shadRoom.DisplayRoom(true);
				}
				else if(displacement.sqrMagnitude >= Distance && shadRoom.rendered == true)
				{
					shadRoom.DisplayRoom(false);
				}
			}
			
			foreach(GameObject obj in dynamicObjTab)
			{
				if(obj != null)
				{	
					Vector3 displacement = obj.transform.position - gameObject.transform.position;
				
					if(displacement.sqrMagnitude < Distance)
					{
						obj.renderer.enabled = true;
					}
					else if(displacement.sqrMagnitude >= Distance)
					{
						obj.renderer.enabled = false;
					}
				}
			}
		}
	}
}
