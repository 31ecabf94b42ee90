/*
 * Turns the child camera on only while the main camera is near this renderer and its bounds are in
 * that camera's view.
 */
using UnityEngine;

public class Mirror : MonoBehaviour {

	Camera cam;
	
	void Start () {

		cam = GetComponentInChildren<Camera>();
	}

	bool IsVisibleFrom(Renderer _renderer, Camera _camera) 
	{
		if (_camera != null)
		{
			// A squared distance of 150 is about 12.2 units; farther renderers skip the frustum
			// test.
			if ((_renderer.transform.position - _camera.transform.position).sqrMagnitude <= 150) 
			{
		    	Plane[] planes = GeometryUtility.CalculateFrustumPlanes(_camera);
		    	return GeometryUtility.TestPlanesAABB(planes, _renderer.bounds);	
			}
		}
		
		return false;
	}
	
	void Update () {
	
		if (IsVisibleFrom(renderer, Camera.main))
		{
			cam.enabled = true;
		}
		else
		{
			cam.enabled = false;
		}
	}
}
