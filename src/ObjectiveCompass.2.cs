/*
 * Draws an on-screen compass for the locally owned player that points toward the current objective
 * on the horizontal plane. On the owning instance, Start scales the radii and texture sizes to the
 * screen and finds the exit and the key by tag; SetKey and SetDoor can replace those targets
 * later. Update picks the target: the key while it is unclaimed, then the exit if this player
 * holds the key, otherwise whichever player holds it. It turns that bearing into a clockwise angle
 * and caches pivots and rects, which OnGUI reads to draw a rotated indicator and an upright
 * pictogram.
 */
using UnityEngine;

public class ObjectiveCompass : MonoBehaviour {

	public Texture2D indicatorDoor;
	public Texture2D pictogrammeDoor;
	public Texture2D indicatorKey;
	public Texture2D pictogrammeKey;

	private Vector2 playerForward;
	private Vector2 objectiveDirection;
	
	/// <summary>
	/// Set to true the first frame the key is seen unclaimed. Until then, a picked-up key leaves
	/// every cached compass value unchanged.
	/// </summary>
	private bool IsStranglerDead = false;

	
	private PlayersList m_playersList;
	private PlayerScript m_playerScript;

	private KeyScript m_KeyScript;
	private GameObject m_endDoor;
	private GameObject m_Key;

	/// <summary>
	/// Clockwise bearing of the target from the player's facing, from 0 to 360 degrees. OnGUI
	/// reuses it as the indicator's rotation.
	/// </summary>
	private float m_angleDegre;
	private float m_angleRad;

	private Vector2 m_textureDoorSize;
	private Vector2 m_textureDoorPictogrammeSize;

	private Vector2 m_textureKeySize;
	private Vector2 m_textureKeyPictogrammeSize;

	private Vector2 m_imageDoorPivot;
	private Rect m_imageDoorRect;
	private Vector2 m_imageDoorPictogrammePivot;
	private Rect m_imageDoorPictogrammeRect;

	private Vector2 m_imageKeyPivot;
	private Rect m_imageKeyRect;
	private Vector2 m_imageKeyPictogrammePivot;
	private Rect m_imageKeyPictogrammeRect;

	public float  compassRadius = 150;
	public float compassPictoRadius  = 100;
	/// <summary>
	/// The reference resolution is 1920x1080. At 1280x720 both ratios are 2/3, so a compassRadius
	/// of 150 becomes 100 pixels. These ratios are read once, when the component is constructed.
	/// </summary>
	float m_RatioX = Screen.width / 1920f;
	float m_RatioY = Screen.height / 1080f;
	/// <summary>
	/// Only the owning instance sets up. The four textures must be assigned, because their width
	/// and height are read here.
	/// </summary>
	void Start () {
		if (networkView && networkView.isMine) {
			m_playerScript = GetComponent<PlayerScript>();

			if (networkView && networkView.isMine)
			{
				GameObject list = GameObject.FindWithTag("PlayersList");
				if (list)
				{
					m_playersList = list.GetComponent<PlayersList>();
				}
			}


			compassRadius *= m_RatioY;
			compassPictoRadius *= m_RatioY;

			m_textureDoorSize = new Vector2(indicatorDoor.width * m_RatioX, indicatorDoor.height * m_RatioY);
			m_textureKeySize = new Vector2(indicatorKey.width * m_RatioX, indicatorKey.height * m_RatioY);
			m_textureDoorPictogrammeSize = new Vector2(pictogrammeDoor.width * m_RatioX, pictogrammeDoor.height * m_RatioY);
			m_textureKeyPictogrammeSize = new Vector2(pictogrammeKey.width * m_RatioX, pictogrammeKey.height * m_RatioY);

			m_endDoor = GameObject.FindGameObjectWithTag("Exit");
			m_Key = GameObject.FindGameObjectWithTag("Key");
			if (m_Key) {
				m_KeyScript = m_Key.GetComponent<KeyScript>();
			}
		}
	}
	void Update(){
		// If the key's script or the players list is missing, nothing is recomputed and OnGUI
		// keeps drawing the last cached values.
		if (networkView && networkView.isMine && m_KeyScript && m_playersList) {
			// Facing is flattened onto the XZ plane, so height differences do not affect the
			// bearing.
			playerForward = new Vector2 (transform.forward.x, transform.forward.z);
			
			if(IsStranglerDead && m_KeyScript.GetPickedUp()) {
				if (m_playerScript.GotKey() && m_endDoor) {
					objectiveDirection = new Vector2 (m_endDoor.transform.position.x - transform.position.x, m_endDoor.transform.position.z - transform.position.z);
					m_angleDegre = Vector2.Angle(playerForward, objectiveDirection);
					// The Vector2 arguments convert to Vector3 with z set to 0, so cross.z equals
					// fx*oy - fy*ox and tells which side the target is on. For example, with
					// forward (0,1) and the door at (-1,0), cross.z is 1, so 90 becomes 270 and
					// the marker goes left of centre. With the door at (1,0), cross.z is -1, so
					// the angle stays 90 and the marker goes right.
					Vector3 cross = Vector3.Cross(playerForward, objectiveDirection); 
					if (cross.z > 0){
						m_angleDegre = 360f - m_angleDegre;
					}
					
					m_angleRad = m_angleDegre * Mathf.Deg2Rad;

					// GUI y grows downward, so subtracting r*cos places 0 degrees straight above
					// the screen centre. Screen.width/2 uses integer division.
					m_imageDoorPivot = new Vector2 (Screen.width/2 + compassRadius * Mathf.Sin (m_angleRad), Screen.height/2 - compassRadius *  Mathf.Cos (m_angleRad));
					m_imageDoorRect = new Rect(m_imageDoorPivot.x - m_textureDoorSize.x / 2, m_imageDoorPivot.y - m_textureDoorSize.y / 2, m_textureDoorSize.x, m_textureDoorSize.y);
					
					// The pictogram uses the same bearing on the smaller inner radius, so it sits
					// between the centre and the indicator.
					m_imageDoorPictogrammePivot = new Vector2(Screen.width/2 + compassPictoRadius * Mathf.Sin (m_angleRad), Screen.height/2 - compassPictoRadius *  Mathf.Cos (m_angleRad));
					m_imageDoorPictogrammeRect = new Rect(m_imageDoorPictogrammePivot.x - m_textureDoorPictogrammeSize.x / 2, m_imageDoorPictogrammePivot.y - m_textureDoorPictogrammeSize.y / 2, m_textureDoorPictogrammeSize.x, m_textureDoorPictogrammeSize.y);
				}
				else if (!m_playerScript.GotKey()) {
					// Every entry that reports holding the key overwrites the cached values, so
					// the last such entry in the list wins.
					foreach(PlayersList.PlayerEntry entry in m_playersList.playersList) {
						PlayerScript player = entry.player.GetComponent<PlayerScript>();
						if (player.GotKey()) {
							objectiveDirection = new Vector2 (entry.player.transform.position.x - transform.position.x, entry.player.transform.position.z - transform.position.z);
							m_angleDegre = Vector2.Angle(playerForward, objectiveDirection);
							Vector3 cross = Vector3.Cross(playerForward, objectiveDirection); 
							if (cross.z > 0){
								m_angleDegre = 360f - m_angleDegre;
							}
							
							m_angleRad = m_angleDegre * Mathf.Deg2Rad;
							
							// The key and door pivots both get the carrier's position, so either
							// OnGUI branch draws toward the carrier. The rect is sized with the
							// door indicator texture.
							m_imageKeyPivot = m_imageDoorPivot = new Vector2 (Screen.width/2 + compassRadius * Mathf.Sin (m_angleRad), Screen.height/2 - compassRadius *  Mathf.Cos (m_angleRad));
							m_imageKeyRect = m_imageDoorRect = new Rect (m_imageDoorPivot.x - m_textureDoorSize.x / 2, m_imageDoorPivot.y - m_textureDoorSize.y / 2, m_textureDoorSize.x, m_textureDoorSize.y);
						}
					}
				}
			}
			else if (!m_KeyScript.GetPickedUp()) {
				
				IsStranglerDead = true;

				objectiveDirection = new Vector2 (m_Key.transform.position.x - transform.position.x, m_Key.transform.position.z - transform.position.z);
				m_angleDegre = Vector2.Angle(playerForward, objectiveDirection);
				
				Vector3 cross = Vector3.Cross(playerForward, objectiveDirection); 
				if (cross.z > 0){
					m_angleDegre = 360f - m_angleDegre;
				}
				
				m_angleRad = m_angleDegre * Mathf.Deg2Rad;
				
				m_imageKeyPivot = new Vector2 (Screen.width/2 + compassRadius * Mathf.Sin (m_angleRad), Screen.height/2 - compassRadius *  Mathf.Cos (m_angleRad));
				m_imageKeyRect = new Rect(m_imageKeyPivot.x - m_textureKeySize.x / 2, m_imageKeyPivot.y - m_textureKeySize.y / 2, m_textureKeySize.x, m_textureKeySize.y);
				
				m_imageKeyPictogrammePivot = new Vector2(Screen.width/2 + compassPictoRadius * Mathf.Sin (m_angleRad), Screen.height/2 - compassPictoRadius *  Mathf.Cos (m_angleRad));
				m_imageKeyPictogrammeRect = new Rect(m_imageKeyPictogrammePivot.x - m_textureKeyPictogrammeSize.x / 2, m_imageKeyPictogrammePivot.y - m_textureKeyPictogrammeSize.y / 2, m_textureKeyPictogrammeSize.x, m_textureKeyPictogrammeSize.y);
			}
		}
	}

	void OnGUI(){
		if (networkView && networkView.isMine) {
			Color prevColor = GUI.color;

			if (m_playerScript.GotKey()) {
				Matrix4x4 prevMatrix = GUI.matrix;
				
				// Rotates the GUI matrix around the indicator's centre. The matrix is restored
				// before the pictogram is drawn, so the pictogram stays upright.
				GUIUtility.RotateAroundPivot (m_angleDegre, m_imageDoorPivot);
				GUI.color = prevColor;
				GUI.DrawTexture(m_imageDoorRect, indicatorDoor);
				
				// Forces full opacity for the pictogram, whatever alpha the incoming GUI colour
				// had.
				prevColor.a = 1;
				GUI.color = prevColor;
				GUI.matrix = prevMatrix;
				GUI.DrawTexture(m_imageDoorPictogrammeRect, pictogrammeDoor);
			}
			else if (!m_playerScript.GotKey()) {
				Matrix4x4 prevMatrix = GUI.matrix;
				
				GUIUtility.RotateAroundPivot (m_angleDegre, m_imageKeyPivot);
				GUI.color = prevColor;
				
				GUI.DrawTexture(m_imageKeyRect, indicatorKey);
				
				prevColor.a = 1;
				GUI.color = prevColor;
				GUI.matrix = prevMatrix;
				GUI.DrawTexture(m_imageKeyPictogrammeRect, pictogrammeKey);
			}
		}
	}
	/// <summary>
	/// Replaces the tracked key and refreshes its script, and calls PickKey on keyHolder when one
	/// is given. A null key leaves m_KeyScript unchanged.
	/// </summary>
	public void SetKey(GameObject leKey, PlayerScript keyHolder = null) {
		m_Key = leKey;
		if (m_Key) {
			m_KeyScript = m_Key.GetComponent<KeyScript>();
		}
		if (keyHolder) {
			keyHolder.PickKey ();
		}
	}

	/// <summary>
	/// If leDoor is null, Update skips the door branch for a player who holds the key.
	/// </summary>
	public void SetDoor(GameObject leDoor) {
		m_endDoor = leDoor;
	}
}
