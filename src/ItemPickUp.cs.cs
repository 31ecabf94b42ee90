/*
 * When the owning player presses "Action", casts a ray from the camera and uses a door it hits
 * within actionDistance. m_enableRayCast allows one cast per press until the button is released.
 */
using UnityEngine;

public class ItemPickUp : MonoBehaviour
{
  public Transform cameraRayCastSource;
  public LayerMask layerItem;
  public LayerMask layerDoor;
  public LayerMask layerHide;
  private int m_rayCastLayers;
  Inventaire m_inventory;
  public float actionDistance = 2.5f;
  public bool enableItemsLoot = true;
  public bool enableDoorsOpening = true;
  private bool m_enableRayCast = true;
  private void Awake()
  {
    if( !networkView.isMine )
    {
      enabled = false;
    }
  }

  void Update()
  {
    
    if( m_enableRayCast && Input.GetButtonDown( "Action" ) == true )
    {
      RayCastPickUp();
    }
    else if( !m_enableRayCast && Input.GetButton( "Action" ) == false )
    {
      m_enableRayCast = true;
    }

  }

  void RayCastPickUp()
  {
    // The mask excludes the player's own layer; layer 8 gives every bit except bit 8.
    m_rayCastLayers = 1 << this.gameObject.layer;
    m_rayCastLayers = ~m_rayCastLayers;

    RaycastHit hit;
    if( Physics.Raycast( cameraRayCastSource.position, cameraRayCastSource.forward, out hit, actionDistance, m_rayCastLayers ) )
    {
      int gameObjectHitMask = 1 << hit.transform.gameObject.layer;

     
      // Equality matches only if layerDoor holds exactly this one layer.
      if( enableDoorsOpening && gameObjectHitMask == layerDoor.value )
      {
        Door doorChecker = hit.transform.gameObject.GetComponent<Door>();
        doorChecker.Use();
      }

    }
    m_enableRayCast = false;
  }
    
}
