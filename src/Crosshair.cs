/*
 * Draws the crosshair texture centred on screen on every GUI pass; for a 1920-wide screen and a
 * 32-pixel texture, the left edge is 944.
 */
using UnityEngine;

public class Crosshair : MonoBehaviour {

	public Texture2D crosshairImage;
	private float xMin;
	private float yMin;
	// Use this for initialization
	void Start () {
	
	}

	void OnGUI() {
		xMin = Screen.width / 2 - crosshairImage.width / 2;
		yMin = Screen.height / 2 - crosshairImage.height / 2;
		GUI.DrawTexture (new Rect (xMin, yMin, crosshairImage.width, crosshairImage.height), crosshairImage);
	}
}
