// Stand-ins for the standard assets (MouseLook, CameraMotionBlur) and the shatter kit's Edge and
// UvMapper that the scripts name.
using UnityEngine;

public class MouseLook : MonoBehaviour
{
	public float sensitivityX = 15f, sensitivityY = 15f;

	void Update()
	{
		transform.localRotation = transform.localRotation * Quaternion.Euler(-Input.GetAxis("Mouse Y") * sensitivityY, Input.GetAxis("Mouse X") * sensitivityX, 0f);
	}
}

public class CameraMotionBlur : MonoBehaviour { }

public struct Edge
{
	public int index0, index1;
}

public class UvMapper
{
	public virtual Vector2 Map(Vector3 position, Vector3 normal) { return new Vector2(position.x, position.z); }
}
