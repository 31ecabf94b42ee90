/*
 * Orbits this transform around the target in LateUpdate. Mouse movement turns it, with yaw speed
 * scaled by distance and pitch clamped to the set limits. The scroll wheel zooms between
 * distanceMin and distanceMax. Start takes the starting angles from the current rotation.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")] 
public class MouseOrbitImproved : MonoBehaviour
{
	public Transform target;

	private float x = 0.0f;
	private float y = 0.0f;

	public float distance = 5.0f;

	public float xSpeed = 120.0f;
	public float ySpeed = 120.0f;

	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;

	public float distanceMin = .5f;
	public float distanceMax = 15f;

	/// <summary>
	/// A mask of every layer except Corridor and Room.
	/// </summary>
	private int m_exclusionLayer = ~((1 << LayerMask.NameToLayer("Corridor")) | (1 << LayerMask.NameToLayer("Room")));
	
	void Start ()
	{
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
	
		// Make the rigid body not change rotation
	   	if (rigidbody)
		rigidbody.freezeRotation = true;

	}

	void LateUpdate ()
	{
		if (target)
		{
			// Yaw speed grows with distance, so the orbit keeps a similar speed along its path.
			x += Input.GetAxis("Mouse X") * xSpeed * distance * Time.deltaTime;
			y -= Input.GetAxis("Mouse Y") * ySpeed * Time.deltaTime;

			y = ClampAngle(y, yMinLimit, yMaxLimit);

			Quaternion rotation = Quaternion.Euler(y, x, 0);

			//zoom out of distance with scroll wheel
			distance = Mathf.Clamp(distance - (Input.GetAxis("Mouse ScrollWheel") * 5), distanceMin, distanceMax);
		
			Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
			
			// Example: yaw 0, pitch 0 and distance 5 place the camera at target + (0, 0, -5),
			// facing the target.
			Vector3 position = rotation * negDistance + target.position;
			
			transform.rotation = rotation;
			transform.position = position;
		}
	}

	/// <summary>
	/// Wraps the angle once by 360, then clamps it, e.g. 370 becomes 10 before clamping.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}
}
