/*
 * Inspector settings for a key circle (coordinates, scale) and another circle (distance, angle,
 * scale).
 */
using UnityEngine;

[System.Serializable]
public class KeyCircle
{
	public Vector2 coordinates;
	public float scale = 0.5f;
}

[System.Serializable]
public class OtherCircle
{
	public float distance = 120.0f;
	public float angle = -45.0f;
	public float scale = 0.5f;
}
