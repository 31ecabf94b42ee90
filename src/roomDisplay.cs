/*
 * Switches every MeshRenderer under this object, inactive children included, on or off together
 * and records the last state set.
 */
using UnityEngine;

public class roomDisplay : MonoBehaviour
{

	MeshRenderer[] elements;
	public bool rendered = true;
	// Use this for initialization
	void Start ()
	{
		elements = (MeshRenderer[])transform.gameObject.GetComponentsInChildren<MeshRenderer>(true);
		foreach(MeshRenderer mesh in elements)
		{
			mesh.enabled = true;
		}
	}
	
	public void DisplayRoom(bool display)
	{
		// Calls made before Start has run do nothing, leaving rendered unchanged.
		if(elements != null)
		{
			foreach(MeshRenderer mesh in elements)
			{
				if(mesh != null)
					mesh.enabled = display;
			
			}
			rendered = display;
		}
	}
}
