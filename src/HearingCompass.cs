/*
 * Shows heard sounds as indicators around the screen centre, each pointing toward where the sound
 * was made and fading out over indicatorDuration seconds. A Hear call queues a sound in a list
 * shared by every instance. Update on the owned instance turns each sound's ground-plane
 * direction, relative to the player's facing, into a clockwise angle and screen positions on two
 * circles, and drops expired sounds. OnGUI then draws each indicator rotated by that angle, with
 * its pictogram upright.
 */
using UnityEngine;
using System.Collections.Generic;

internal class GraphicalSound {
	public Vector3 soundPosition;
	public Rect imageRect;
	public Vector2 imagePivot;
	public Texture2D image;
	public Rect imagePictoRect;
	public Vector2 imagePictoPivot;
	public Texture2D imagePicto;
	public float angleDeg;
	public float anglePictoDeg;
	public float timer;
	
	public GraphicalSound(Vector3 SoundPosition, Texture2D Image, Texture2D ImagePicto, float Timer) {
		soundPosition = SoundPosition;
		image = Image;
		imagePicto = ImagePicto;
		timer = Timer;
	}
}
public class HearingCompass : MonoBehaviour
{
	private static List<GraphicalSound> heardSounds = new List<GraphicalSound>();
	/// <summary>
	/// These scale factors compare the screen to a 1920×1080 layout; Start multiplies the radii and
	/// texture sizes by them, so on a 1280×720 screen the 400-pixel radius becomes about 267.
	/// </summary>
	private float m_RatioX = Screen.width / 1920.0f;
	private float m_RatioY = Screen.height / 1080.0f;

	public Texture2D indicator;
	public Texture2D pictogramme;
	public float indicatorDuration = 5.0f;
	public float compassRadius = 400.0f;
	public float compassPictoRadius = 350.0f;
	public float fDistanceEntenteSon = 40.0f;
	private Vector2 playerForward;
	private Vector2 soundDirection;
	private Vector2 m_textureSize;
	private Vector2 m_texturePictoSize;

	void Start ()
	{
		compassRadius *= m_RatioY;
		compassPictoRadius *= m_RatioY;
		m_textureSize = new Vector2 (indicator.width * m_RatioX, indicator.height * m_RatioY);
		m_texturePictoSize = new Vector2 (pictogramme.width * m_RatioX, pictogramme.height * m_RatioY);
	}

	[RPC]
	public void Hear (Vector3 soundPosition)
	{
		// A Hear call that arrives at another peer is only forwarded to the owner, which alone
		// shows it. Textures are copied per sound and destroyed on expiry.
		if (networkView.owner != Network.player)
			networkView.RPC ("Hear", networkView.owner, soundPosition);
		else
			heardSounds.Add (new GraphicalSound (soundPosition, 
			                                     (Texture2D)Object.Instantiate (indicator),
			                                     (Texture2D)Object.Instantiate (pictogramme),
			                                     indicatorDuration));
	}

	void Update ()
	{
		if (networkView && networkView.isMine) {
			for (int i = 0; i < heardSounds.Count; ++i) {
				GraphicalSound s = heardSounds [i];
				// Positions use only x and z, so height differences between the player and the
				// sound are ignored.
				playerForward = new Vector2 (transform.forward.x, transform.forward.z);
				soundDirection = new Vector2 (s.soundPosition.x - transform.position.x, s.soundPosition.z - transform.position.z);

				// Calcul signed angle
				s.angleDeg = Vector2.Angle (playerForward, soundDirection);
				Vector3 cross = Vector3.Cross (playerForward, soundDirection);
				// Vector2.Angle gives an unsigned 0 to 180 degrees; a positive cross z means the
				// sound lies counterclockwise, to the left, so the angle is made clockwise. Facing
				// (0,1) with a sound at (-1,0) gives cross z of 1 and an angle of 360-90=270.
				if (cross.z > 0)
					s.angleDeg = 360 - s.angleDeg;
				// Sine gives the horizontal offset and negative cosine the vertical one, because
				// screen y grows downward: 0 degrees places the indicator above centre, and 90
				// degrees places it radius pixels to the right.
				float angleRad = s.angleDeg * Mathf.Deg2Rad;

				// Calcul ceartesian coordinate
				s.imagePivot = new Vector2 (Screen.width / 2 + compassRadius * Mathf.Sin (angleRad),
				                          Screen.height / 2 - compassRadius * Mathf.Cos (angleRad));
				s.imageRect = new Rect (s.imagePivot.x - m_textureSize.x / 2, s.imagePivot.y - m_textureSize.y / 2, 
				                      m_textureSize.x, m_textureSize.y);

				s.imagePictoPivot = new Vector2 (Screen.width / 2 + compassPictoRadius * Mathf.Sin (angleRad),
				                               Screen.height / 2 - compassPictoRadius * Mathf.Cos (angleRad));
				s.imagePictoRect = new Rect (s.imagePictoPivot.x - m_texturePictoSize.x / 2, s.imagePictoPivot.y - m_texturePictoSize.y / 2,
				                           m_texturePictoSize.x, m_texturePictoSize.y);
				
				s.timer -= Time.deltaTime;
				if (s.timer <= 0) {
					Destroy (s.image);
					Destroy (s.imagePicto);
					// Stepping back after the removal keeps the following entry in this frame.
					heardSounds.RemoveAt (i--);
				}
			}
		}
	}

	void OnGUI ()
	{
		Color temp = GUI.color;
		for (int i = 0; i < heardSounds.Count; ++i) {
			GraphicalSound s = heardSounds [i];
			var oldMatrix = GUI.matrix;
			GUIUtility.RotateAroundPivot (s.angleDeg, s.imagePivot);
			// Indicator opacity is remaining time over duration, so 2.5 of 5 seconds gives 0.5;
			// the pictogram is drawn fully opaque.
			temp.a = s.timer / indicatorDuration;
			GUI.color = temp;
			GUI.DrawTexture (s.imageRect, s.image);
			temp.a = 1;
			GUI.color = temp;
			GUI.matrix = oldMatrix;
			// Print after reseting matrix to stop rotating it
			GUI.DrawTexture (s.imagePictoRect, s.imagePicto);
		}
	}

	void OnDisable ()
	{
		// Both copies of each sound are destroyed here.
		for (int i = 0; i < heardSounds.Count; ++i) {
			Destroy (heardSounds [i].image);
			Destroy (heardSounds [i].imagePicto);
		}
		heardSounds.Clear ();
	}
}
