/*
 * Holds lean angle and speed settings; the class has no behaviour.
 */
using UnityEngine;

public class Lean : MonoBehaviour {

	public float leanAngle = 35;
	public float leanSpeed = 5;
	public float leanBackSpeed = 6;
}
