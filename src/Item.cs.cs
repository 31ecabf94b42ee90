/*
 * A carryable and throwable object whose weight sets its rigidbody mass and counts toward
 * inventory capacity, and whose damage is dealt to players it hits. PickUp and Throw are RPCs run
 * on every peer to hide it and launch it again. While it is tagged "Shoot" and past a 0.1 s grace,
 * a collision deals damage, but only on the owner of its network view, and plays its sound.
 * OnBreaking arms a timeout in Update that destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Item : MonoBehaviour
{

  public int weight = 1;
  public int damage = 20;
  public GUITexture modelTexture;
  public AudioClip m_sound;
  private AudioSource m_audioSource;
  List<LayerMask> m_CCLayers = new List<LayerMask>();
  LayerMask m_layersPlayer = 0;
  public float timeout = 5.0F;
  private bool willTimeout;
  private float time;
  private float flyTime;
  private NetworkViewID m_playerID;
  private Vector2 m_tailleTexture;
  void Start()
  {

    m_layersPlayer = LayerMask.NameToLayer( "PlayerCollider" );

    m_tailleTexture.x = modelTexture.texture.width;
    m_tailleTexture.y = modelTexture.texture.height;
    // A heavier item gets more mass; weight 15 gives 1.5.
    this.gameObject.rigidbody.mass = 1 + weight / 30.0f;
    this.audio.clip = m_sound;
    m_audioSource = this.gameObject.GetComponent<AudioSource>();
    // The source stays disabled until a hit or a break plays the sound, and Update disables it
    // again when playback ends.
    m_audioSource.enabled = false;
  }

  [RPC]
  public void PickUp()
  {
    Rigidbody rigidbodyChecker = this.gameObject.GetComponent<Rigidbody>();
    rigidbodyChecker.useGravity = false;
    this.gameObject.collider.enabled = false;
    transform.position = new Vector3( -1000, -1000, -1000 );
  }

  [RPC]
  public void Throw( Vector3 shootPos, Vector3 shootDir, float shootSpeed, NetworkViewID throwerID )
  {
    Rigidbody rigidbodyChecker = this.gameObject.GetComponent("Rigidbody") as Rigidbody;
    rigidbodyChecker.useGravity = true;
    this.gameObject.collider.enabled = true;

    m_playerID = throwerID;
    gameObject.tag = "Shoot";
    gameObject.transform.position = shootPos;

    this.gameObject.transform.rotation = Quaternion.Euler( 0.0f, 1.0f, 0.0f );

    this.gameObject.rigidbody.AddForce( shootDir * shootSpeed );
    this.gameObject.rigidbody.AddTorque( Vector3.right * 50 );
    flyTime = 0.0f;
  }

  public void OnCollisionEnter( Collision collisionInfo )
  {

    // The 0.1 s grace ignores contacts made right at launch.
    if( tag == "Shoot" && flyTime > 0.1f )
    {

      bool collidedLayerIsPlayer = false;
      bool isMine = false; 

      if( collisionInfo.gameObject.layer == ( int )m_layersPlayer )
      {
        collidedLayerIsPlayer = true;
      }
      if( this.networkView.isMine )
      {
        isMine = true;
      }

      // True when the hit object's view ID is the thrower's.
      bool isMe = ( collisionInfo.gameObject.networkView && ( collisionInfo.gameObject.networkView.viewID == this.playerID ) );
      
      if( !isMe && collidedLayerIsPlayer && isMine )
      {

        // A target owned elsewhere gets the damage RPC sent only to its owner; a locally owned
        // target is damaged directly.
        if( collisionInfo.gameObject.transform.parent.gameObject.networkView.owner != Network.player )
        {
          collisionInfo.gameObject.transform.parent.gameObject.networkView.RPC( "GetOnlineDamage"
                                                        , collisionInfo.gameObject.transform.parent.gameObject.networkView.owner
                                                        , new object[] { damage
                                                                       , ( int ) Life.damageSource.OBJECT } );

          Vector3 vectorDistanceImpact = ( collisionInfo.gameObject.transform.position - collisionInfo.contacts[0].point );
          // Horizontal dot product of (target position minus contact point) with the target's
          // forward. With forward (0,0,1), a target at z 0 and contact at z -0.5, the result is
          // 0.5, so the contact lies behind the target and false is sent.
          if( ( vectorDistanceImpact.x * collisionInfo.gameObject.transform.forward.x ) + ( vectorDistanceImpact.z * collisionInfo.gameObject.transform.forward.z ) >= 0 )
          {
            collisionInfo.gameObject.transform.parent.gameObject.networkView.RPC( "SetHitType"
                                                          , collisionInfo.gameObject.transform.parent.gameObject.networkView.owner
                                                          , false );
          }
          else
          {
            collisionInfo.gameObject.transform.parent.gameObject.networkView.RPC( "SetHitType"
                                                          , collisionInfo.gameObject.transform.parent.gameObject.networkView.owner
                                                          , true );
          }
        }
        else
        {
          collisionInfo.gameObject.transform.parent.gameObject.GetComponent<Life>().changePVby( -damage, Life.damageSource.OBJECT);
          collisionInfo.gameObject.transform.parent.gameObject.GetComponent<StrangulationStrangler>().Hit();
        }
        
      }

      // The tag is cleared afterwards, so only the first qualifying collision deals damage and
      // plays the sound.
      if( gameObject.tag != "Untagged" )
      {
        m_audioSource.enabled = true;
        if( !m_audioSource.isPlaying )
        {
          audio.Play();
        }
      }

      gameObject.tag = "Untagged";
    }

  }


  public NetworkViewID playerID
  {
    get { return m_playerID; }
    set { m_playerID = value; }
  }

  /// <summary>
  /// Leaves the Shoot state, plays the sound, and starts the timeout counted in Update.
  /// </summary>
  public void OnBreaking()
  {
    gameObject.layer = LayerMask.NameToLayer( "Default" );
    gameObject.tag = "Untagged";
    willTimeout = true;
    if( !m_audioSource.enabled )
    {
      m_audioSource.enabled = true;
    }

    if( !m_audioSource.isPlaying )
    {
      audio.Play();
    }
  }

  public void Update()
  {

    if( tag == "Shoot" )
    {
       flyTime += Time.deltaTime;
    }

    if( m_audioSource && m_audioSource.enabled )
    {
      if( !m_audioSource.isPlaying )
      {
        m_audioSource.enabled = false;
      }
    }

    if( willTimeout )
    {
      time += Time.deltaTime;
      if( time >= timeout )
      {

        // Networked copies go through Network.Destroy; plain ones use a local Destroy.
        if( GetComponent<NetworkView>() != null )
        {
          Network.Destroy( gameObject );
        }
        else
        {
          Destroy( gameObject );
        }

      }
    }
  }

}
