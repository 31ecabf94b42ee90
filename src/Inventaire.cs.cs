/*
 * Keeps the local player's carried objects as a stack and draws it as a HUD of circles, a weight
 * counter and a pulsing halo. Start builds the HUD elements from the model textures using a
 * 1920x1080 layout scaled by the screen ratios, and it caches the walk and sprint states of the
 * vp_FPController. AddItem pushes a picked-up object and its icon after an RPC hides the object on
 * every peer. Update pops the newest object on Fire1 and throws it through an RPC. Both paths
 * update the carried weight, the counter text and the movement slow. AddItem also starts the
 * counter growth that updatePoliceFeedback animates each frame, while ResizeGUI repeats every half
 * second and lays the HUD out again when the resolution changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Inventaire : MonoBehaviour
{
  /// <summary>
  /// Its position and forward direction are sent as the launch point and direction in the Throw
  /// RPC.
  /// </summary>
  public Transform shootPoint;
  public OtherCircle secondCircle;
  public KeyCircle keyCircle;
  public GUITexture modelTextureBackground;
  public GUITexture modelTextureHalo;
  public GUIText modelCountText;
  public GUITexture modelTextFrame;
  public GUITexture modelFrameHalo;
  public Color ColorHalo;
  public List<GameObject> gameObjectsList = new List<GameObject>();
  public float shootSpeed = 1500.0f;
  public float shootingRate = 0.5f;
  /// <summary>
  /// Capacity in summed item weight; the inventory counts as full once the current weight reaches
  /// it, and it is shown to the right of the slash.
  /// </summary>
  public int weightTotal = 15;
  /// <summary>
  /// Percent of slow per carried item, not per unit of weight; for example, 3 items at 1.0 give 3 *
  /// 1.0 * 0.01 = 0.03 passed to PercentageSlow.
  /// </summary>
  public float SlowPercentagePerItem = 1.0f;
  /// <summary>
  /// Matched by name against the controller's states in Start; a name that matches nothing leaves
  /// the cached state null.
  /// </summary>
  public string WalkState = "Default";
  public string SprintState = "Run";
  /// <summary>
  /// Bottom-left corner of the big circle in 1920x1080 reference pixels; every placement multiplies
  /// it by m_RatioX and m_RatioY.
  /// </summary>
  public Vector2 position = new Vector2(1500/*px*/, 100/*px*/);
  public Vector2 positionHalo = new Vector2(0, 0);
  private Vector2 secondPosition;
  private Vector2 keyPosition;
  private float m_shootingTimer;
  private GUITexture m_textureBackground;
  private GUITexture m_textureSecondBackground;
  private GUITexture m_textureKeyBackground;
  private GUITexture m_textureHalo;
  private GUITexture m_textureHalo2;
  private GUITexture m_textFrame;
  private GUITexture m_haloTextFrame;
  private GUIText m_textCount;
  private GUIText m_textSlash;
  private GUIText m_textNumberOfObjects;
  public float fAlphaMax = 0.3f, fAlphaIncrement = 0.005f;
  private bool IsAlphaRising;
  int m_weightCurrent;
  vp_FPController m_characterController;
  /// <summary>
  /// Ratio of the current screen to the 1920x1080 reference, for example 0.667 on both axes at
  /// 1280x720; ResizeGUI refreshes both when the resolution changes.
  /// </summary>
  private float m_RatioX = Screen.width / 1920f, m_RatioY = Screen.height / 1080f;
  private Vector2 m_inventoryCenter;
  private vp_State m_walkState;
  private vp_State m_runState;
  private GUITexture m_keyTexture;
  public int fontSize = 35;
  public int feedbackFontSize = 85;
  /// <summary>
  /// Parallel to gameObjectsList: entry i is the icon of object i, and the last entry is the newest
  /// object, the one thrown next.
  /// </summary>
  private List<GUITexture> m_texturesList = new List<GUITexture>();
  /// <summary>
  /// Starts at the reference size, so the first ResizeGUI pass lays the HUD out again only if the
  /// screen differs from 1920x1080.
  /// </summary>
  private Vector2 screenResolution = new Vector2(1920, 1080);
  AnimationYoung m_scriptAnimYoung;
  public AudioSource ObjetAjouteSource;
  /// <summary>
  /// isPoliceChanging is true while the counter animation runs; isPoliceSmall selects its growing
  /// phase, and false selects the shrinking phase.
  /// </summary>
  private bool isPoliceChanging = false, isPoliceSmall = true;
  private float policeTimer;
  public float policeFeedbackTime = 0.15f;
  private float bigCircleScale = 1.0f;
  /// <summary>
  /// Set by AddItem when the weight reaches weightTotal; it blocks further pickups and drives the
  /// halo pulse, and any throw clears it.
  /// </summary>
  public bool IsInventoryFull = false;

  /// <summary>
  /// Only the owner of the network view keeps this component; disabling it here also keeps Start
  /// and Update from running on remote copies.
  /// </summary>
  private void Awake()
  {
    if( !networkView.isMine )
    {
      enabled = false;
    }
  }

  void Start()
  {
    m_scriptAnimYoung = GetComponent<AnimationYoung>();
    if( modelTextureBackground )
    {
      //instatiation des texture
      m_textureBackground = (GUITexture)Instantiate( modelTextureBackground );
      // The smaller ratio scales sizes uniformly, so textures keep their aspect ratio; at
      // 2560x1080 the ratios are 1.333 and 1, giving 1.
      float largeurRatio = m_RatioX < m_RatioY ? m_RatioX : m_RatioY;
      // Position is scaled per axis and size uniformly, so on wide screens the circle moves with
      // the layout but does not stretch.
      Rect textureContainer = new Rect( position.x * m_RatioX, position.y * m_RatioY, m_textureBackground.texture.width * largeurRatio, m_textureBackground.texture.height * largeurRatio );
      m_textureBackground.pixelInset = textureContainer;
      m_textureBackground.transform.position = new Vector3( 0, 0, 0 );

      // Centre of the big circle in screen pixels; the text frame and all three texts are placed
      // from it.
      m_inventoryCenter = new Vector2( m_textureBackground.pixelInset.x + m_textureBackground.pixelInset.width / 2, m_textureBackground.pixelInset.y + m_textureBackground.pixelInset.height / 2 );

      // Unit direction of the configured angle in degrees; an angle of 90 gives (0, 1), which puts
      // the second circle distance pixels above the big circle's centre.
      float radianAngle = Mathf.Cos( secondCircle.angle * Mathf.Deg2Rad );
      float radianAngle2 = Mathf.Sin( secondCircle.angle * Mathf.Deg2Rad );
      m_textureSecondBackground = (GUITexture)Instantiate( modelTextureBackground );
      Vector2 textureSize = new Vector2( m_textureSecondBackground.texture.width * secondCircle.scale, m_textureSecondBackground.texture.height * secondCircle.scale );
      Vector2 circlePosition = new Vector2( secondCircle.distance * radianAngle, secondCircle.distance * radianAngle2 );
      // Computed in reference pixels: the big circle's centre plus the offset, minus half the
      // second circle's size, so the offset runs centre to centre; it is kept unscaled so
      // ResizeGUI can rescale it.
      secondPosition = new Vector2( position.x + m_textureBackground.texture.width / 2 + circlePosition.x - textureSize.x / 2, position.y + m_textureBackground.texture.height / 2 + circlePosition.y - textureSize.y / 2 );
      // The transform z value sets draw order among these GUI elements: backgrounds use 1,
      // pushed-back icons and frame halos use 1.5, the frame uses 2 and texts use 3.
      m_textureSecondBackground.transform.position = new Vector3( 0, 0, 1 );
      m_textureSecondBackground.pixelInset = new Rect( secondPosition.x * m_RatioX, secondPosition.y * m_RatioY, m_textureBackground.texture.width * secondCircle.scale * largeurRatio, m_textureBackground.texture.height * secondCircle.scale * largeurRatio );

      m_textFrame = (GUITexture)Instantiate( modelTextFrame );
      m_textFrame.transform.position = new Vector3( 0, 0, 2 );
      textureSize = new Vector2( m_textFrame.texture.width * largeurRatio, m_textFrame.texture.height * largeurRatio );
      // Centred horizontally on the circle, with its vertical centre on the big circle's top edge.
      m_textFrame.pixelInset = new Rect( m_inventoryCenter.x - textureSize.x / 2, m_inventoryCenter.y + m_textureBackground.pixelInset.height / 2 - textureSize.y / 2, textureSize.x, textureSize.y );

      //KEY
      m_textureKeyBackground = (GUITexture)Instantiate( modelTextureBackground );
      textureSize = new Vector2( m_textureKeyBackground.texture.width * keyCircle.scale, m_textureKeyBackground.texture.height * keyCircle.scale );
      // The key circle's coordinates are its centre in reference pixels; half its scaled size is
      // subtracted to get the corner.
      keyPosition = new Vector2( keyCircle.coordinates.x - textureSize.x / 2 , keyCircle.coordinates.y - textureSize.y / 2 );
      m_textureKeyBackground.transform.position = new Vector3( 0, 0, 1 );
      m_textureKeyBackground.pixelInset = new Rect( keyPosition.x * m_RatioX, keyPosition.y * m_RatioY, textureSize.x * largeurRatio, textureSize.y * largeurRatio );

      if( modelTextureHalo && modelFrameHalo )
      {
        m_textureHalo = (GUITexture)Instantiate( modelTextureHalo );
        m_textureHalo.transform.position = new Vector3( 0, 0, 1 );
        m_textureHalo.pixelInset = textureContainer;
        m_textureHalo2 = (GUITexture)Instantiate( modelTextureHalo );
        m_textureHalo2.transform.position = new Vector3( 0, 0, 1 );
        m_textureHalo2.pixelInset = m_textureSecondBackground.pixelInset;
        m_haloTextFrame = (GUITexture)Instantiate( modelFrameHalo );
        m_haloTextFrame.transform.position = new Vector3( 0, 0, 1.5f );
        m_haloTextFrame.pixelInset = m_textFrame.pixelInset;
        // Alpha starts at zero here; from then on Update sets the halo colours every frame.
        ColorHalo.a = 0f;
      }
      //slash text
      m_textSlash = (GUIText)Instantiate( modelCountText );
      m_textSlash.anchor = TextAnchor.MiddleCenter;
      m_textSlash.font = modelCountText.font;
      m_textSlash.fontSize = (int)( fontSize * largeurRatio );
      m_textSlash.text = ("/");
      // The slash's measured width is used to place the two numbers on either side of it.
      Rect slashRect = m_textSlash.GetScreenRect();
      m_textSlash.transform.position = new Vector3( 0, 0, 3 );
      m_textSlash.pixelOffset = new Vector2( m_inventoryCenter.x, m_inventoryCenter.y + m_textureBackground.pixelInset.height / 2 );

      //count text
      m_textCount = (GUIText)Instantiate( modelCountText );
      m_textCount.anchor = TextAnchor.MiddleLeft;
      m_textCount.font = modelCountText.font;
      m_textCount.fontSize = (int)( fontSize * largeurRatio );
      // The right-hand number shows the capacity, and m_textNumberOfObjects on the left shows the
      // current weight.
      m_textCount.text = ( weightTotal.ToString() );
      Rect countRect = m_textCount.GetScreenRect();
      m_textCount.transform.position = new Vector3( 0, 0, 3 );
      m_textCount.pixelOffset = new Vector2( m_inventoryCenter.x + slashRect.width / 2, m_inventoryCenter.y + m_textureBackground.pixelInset.height / 2 );

      //inventory item count
      m_textNumberOfObjects = (GUIText)Instantiate( modelCountText );
      m_textNumberOfObjects.anchor = TextAnchor.MiddleRight;
      m_textNumberOfObjects.font = modelCountText.font;
      m_textNumberOfObjects.fontSize = (int)( fontSize * largeurRatio );
      m_textNumberOfObjects.text = ( "0" );
      countRect = m_textNumberOfObjects.GetScreenRect();
      m_textNumberOfObjects.transform.position = new Vector3( 0, 0, 3 );
      m_textNumberOfObjects.pixelOffset = new Vector2( m_inventoryCenter.x - slashRect.width / 2, m_inventoryCenter.y + m_textureBackground.pixelInset.height / 2 );

    }

    m_characterController = GetComponent<vp_FPController>();
    if( m_characterController )
    {
      // Picks the walk and sprint states by name; the slow code later checks both for null.
      foreach( vp_State state in m_characterController.States )
      {
        if( state.Name == WalkState )
        {
          m_walkState = state;
        }
        else if( state.Name == SprintState )
        {
          m_runState = state;
        }
      }
    }

    // Starts the self-repeating resolution check.
    StartCoroutine( ResizeGUI( 0.5f ) );

  }

  /// <summary>
  /// Requires an Item component on newItem and the HUD built in Start. The full check happens
  /// before the weight is added, so the item that crosses capacity is still taken: with a capacity
  /// of 15 and 14 carried, a weight-3 item is accepted, giving 17 and full.
  /// </summary>
  public void AddItem( GameObject newItem )
  {
    Item itemChecker = newItem.GetComponent<Item>();
    if( !IsInventoryFull && itemChecker.modelTexture )
    {
      //NETWORK STUFF
      newItem.networkView.RPC( "PickUp", RPCMode.All );

      //LOCAL STUFF
      gameObjectsList.Add( newItem );
      m_weightCurrent += itemChecker.weight;

      ObjetAjouteSource.Play();

      if( m_weightCurrent < weightTotal ) IsInventoryFull = false;
      else IsInventoryFull = true;

      //instatiation des texture
      GUITexture m_textureInstatiate = (GUITexture)Instantiate( itemChecker.modelTexture );
      m_textureInstatiate.transform.position = new Vector3( 0, 0, 1 );
      // The new icon takes the big circle's rectangle.
      m_textureInstatiate.pixelInset = m_textureBackground.pixelInset;

      // The previous newest icon moves to the second circle, behind the front at z 1.5.
      if( m_texturesList.Count > 0 )
      {
        GUITexture tempTexture = m_texturesList[ m_texturesList.Count -1];
        tempTexture.pixelInset = m_textureSecondBackground.pixelInset;
        tempTexture.transform.position = new Vector3( 0, 0, 1.5f );
      }

      // The icon two back is hidden with a zero-width rectangle, so at most two icons show.
      if( m_texturesList.Count > 1 )
      {
        GUITexture tempTexture = m_texturesList[ m_texturesList.Count -2];
        tempTexture.pixelInset = new Rect( 0, 0, 0, 1 );
      }
      m_texturesList.Add( m_textureInstatiate );

      //count text
      m_textNumberOfObjects.text = ( m_weightCurrent.ToString() );

      // Starts or restarts the counter's grow phase from the current timer value.
      isPoliceChanging = true;
      isPoliceSmall = true;

      //POUR NE PAS ROULER TROP VITE
      if( m_characterController )
      {
        // The slow applies only while the walk or sprint state is enabled, and it scales with the
        // item count; 4 items at 1.0 give 0.04.
        if( ( m_runState != null && m_runState.Enabled ) || ( m_walkState != null && m_walkState.Enabled ) )
        {
          m_characterController.PercentageSlow( m_texturesList.Count * SlowPercentagePerItem * 0.01f );
        }
      }
    }
  }

  /// <summary>
  /// Only one key icon is held at a time; another key is ignored until RemoveKey has destroyed the
  /// current icon, after which Unity's null comparison reports it as null.
  /// </summary>
  public void AddKey( GameObject key )
  {
    KeyScript keyChecker = key.GetComponent<KeyScript>();
    if( keyChecker.inventoryTexture && m_keyTexture == null )
    {
      m_keyTexture = (GUITexture)Instantiate( keyChecker.inventoryTexture );
      m_keyTexture.transform.position = new Vector3( 0, 0, 2 );
      m_keyTexture.pixelInset = m_textureKeyBackground.pixelInset;
    }
  }

  public void RemoveKey()
  {
    if( m_keyTexture )
    {
      Destroy( m_keyTexture.gameObject );
    }
  }

  void Update()
  {
    // Counts up without limit and is only compared with shootingRate before being reset by a
    // throw.
    m_shootingTimer += Time.deltaTime;
    // Alpha bounces between 0 and fAlphaMax by fAlphaIncrement per frame, so the pulse speed
    // depends on the frame rate. Without halo models there is no halo to pulse.
    if( IsInventoryFull == true && m_textureHalo )
    {
        if( this.ColorHalo.a >= fAlphaMax )
        {
            IsAlphaRising = false;
        }
        else if( this.ColorHalo.a <= 0 )
        {
            IsAlphaRising = true;
        }

        if( IsAlphaRising == true )
        {
            // Reads the alpha back from the texture, so the ramp continues from what is displayed;
            // at 0.3 max and 0.005 per frame each direction takes 60 frames.
            this.ColorHalo = m_textureHalo.color;
            this.ColorHalo.a += this.fAlphaIncrement;
        }
        else
        {
            this.ColorHalo = this.m_textureHalo.color;
            this.ColorHalo.a -= this.fAlphaIncrement;
        }
        m_textureHalo.color = ColorHalo;
        m_textureHalo2.color = ColorHalo;
        m_haloTextFrame.color = ColorHalo;
    }
    else if( IsInventoryFull == false && m_textureHalo )
    {
        // While the inventory is not full, the halos are forced transparent every frame.
        this.ColorHalo = m_textureHalo.color;
        this.ColorHalo.a = 0f;
        m_textureHalo.color = ColorHalo;
        m_textureHalo2.color = ColorHalo;
        m_haloTextFrame.color = ColorHalo;
    }


    // Throws only with at least one item and at least shootingRate seconds since the last throw.
    if( Input.GetButtonDown( "Fire1" ) && m_texturesList.Count > 0 && m_shootingTimer >= shootingRate )
    {
      m_shootingTimer = 0.0f;
      // The same index addresses the object and its icon because the two lists are kept parallel.
      int textureIndex = m_texturesList.Count - 1;

      Item itemChecker = gameObjectsList[textureIndex].GetComponent<Item>();
      IsInventoryFull = false;
      float speedIncrement = 0;
      if( m_characterController )
      {
        // The controller's forward speed times 10 is added to the launch force; a z velocity of -4
        // adds 40, giving 1540 with the default.
        speedIncrement = Mathf.Abs( m_characterController.Velocity.z * 10f );
      }
      // The thrower's view ID travels with the throw so the item can skip hits on the player who
      // threw it.
      gameObjectsList[textureIndex].networkView.RPC( "Throw", RPCMode.All, new object[] { shootPoint.position, shootPoint.forward, speedIncrement + shootSpeed, this.gameObject.networkView.viewID } );
      m_scriptAnimYoung.Throw = true;
      m_texturesList[textureIndex].pixelInset = new Rect( 0, 0, 0, 0 );
      // The promotions below index from the old count, so they must run before the entries are
      // removed: the next icon moves to the big circle and the one before it to the second circle.
      if( m_texturesList.Count > 1 )
      {
        GUITexture tempTexture = m_texturesList[textureIndex - 1];
        tempTexture.pixelInset = m_textureBackground.pixelInset;
        tempTexture.transform.position = new Vector3( 0, 0, 1f );
      }

      if( m_texturesList.Count > 2 )
      {
        GUITexture tempTexture = m_texturesList[textureIndex - 2];
        tempTexture.pixelInset = m_textureSecondBackground.pixelInset;
        tempTexture.transform.position = new Vector3( 0, 0, 1.5f );
      }
      // Removing both entries at the same index keeps the two lists parallel.
      Destroy( m_texturesList[textureIndex].gameObject );
      gameObjectsList.RemoveAt( textureIndex );
      m_texturesList.RemoveAt( textureIndex );
      m_weightCurrent -= itemChecker.weight;

      //count text
      m_textNumberOfObjects.text = ( m_weightCurrent.ToString() );

      if( m_characterController )
      {
        if( ( m_runState != null && m_runState.Enabled ) || ( m_walkState != null && m_walkState.Enabled ) )
        {
          // Recomputed with the reduced count, so an empty inventory passes 0.
          m_characterController.PercentageSlow( m_texturesList.Count * SlowPercentagePerItem * 0.01f );
        }
      }
    }

    updatePoliceFeedback();
  }

  /// <summary>
  /// policeTimer climbs to policeFeedbackTime and then falls back to 0, and timer /
  /// policeFeedbackTime drives both lerps. With the defaults the font goes from 35 to 85 and the
  /// circle scale from 1 to 0.68 * 85 / 35 ≈ 1.65, over about 0.3 s in total.
  /// </summary>
  private void updatePoliceFeedback()
  {
    if( isPoliceChanging )
    {
      float largestRatio = m_RatioX < m_RatioY ? m_RatioX : m_RatioY;

      if( isPoliceSmall )
      {
        policeTimer += Time.deltaTime;
      }
      else
      {
        policeTimer -= Time.deltaTime;
      }

      m_textNumberOfObjects.fontSize = (int)Mathf.Lerp( (int)( fontSize * largestRatio ), (int)( feedbackFontSize * largestRatio ), policeTimer / policeFeedbackTime );
      bigCircleScale = Mathf.Lerp( 1, 0.68f * feedbackFontSize / fontSize , policeTimer / policeFeedbackTime );

      float bigTextureWidth = m_textureBackground.texture.width * bigCircleScale * largestRatio;
      float bigTextureHeight = m_textureBackground.texture.height * bigCircleScale * largestRatio;

      // Shifted by half the extra width so the circle grows around its original centre; a 100 px
      // texture at ratio 1 and scale 1.65 is 165 wide and moves 32.5 px.
      m_textureBackground.pixelInset = new Rect( ( position.x ) * m_RatioX - ( bigTextureWidth - m_textureBackground.texture.width * largestRatio ) / 2, ( position.y ) * m_RatioY - ( bigTextureWidth - m_textureBackground.texture.width * largestRatio ) / 2,
                                                 bigTextureWidth,
                                                 bigTextureHeight );

      //CHANGE SIZE FOR LAST ITEM OF INVENTORY BACKGROUND
      bigCircleScale = bigCircleScale * 5;
      // The newest icon follows the big circle's animated rectangle.
      if( m_texturesList.Count > 0 )
      {
        m_texturesList[m_texturesList.Count - 1].pixelInset = new Rect( ( position.x ) * m_RatioX - ( bigTextureWidth - m_textureBackground.texture.width * largestRatio ) / 2, ( position.y ) * m_RatioY - ( bigTextureWidth - m_textureBackground.texture.width * largestRatio ) / 2,
                                                                        bigTextureWidth,
                                                                        bigTextureHeight );
      }

      // At the top the timer is clamped and the phase switches to shrinking; at the bottom it is
      // clamped and the animation stops, ready for the next pickup.
      if( policeTimer > policeFeedbackTime )
      {
        policeTimer = policeFeedbackTime;
        isPoliceSmall = false;
      }
      else if( policeTimer < 0 )
      {
        policeTimer = 0;
        isPoliceChanging = false;
        isPoliceSmall = true;
      }
    }
  }


  /// <summary>
  /// Does nothing until the resolution changes. Each run ends by starting a fresh coroutine after
  /// pauseTime, which gives a check every pauseTime seconds.
  /// </summary>
  IEnumerator ResizeGUI( float pauseTime )
  {
    if( screenResolution.x != Screen.width || screenResolution.y != Screen.height )
    {
      m_RatioX = Screen.width / 1920f;
      m_RatioY = Screen.height / 1080f;

      screenResolution.x = Screen.width;
      screenResolution.y = Screen.height;

      float largestRatio = m_RatioX < m_RatioY ? m_RatioX : m_RatioY;
      // While the counter animation runs, it owns the big circle's rectangle, so it is not reset
      // here.
      if( !isPoliceChanging )
      {
        m_textureBackground.pixelInset = new Rect( ( position.x ) * m_RatioX, ( position.y ) * m_RatioY,
        m_textureBackground.texture.width * largestRatio,
        m_textureBackground.texture.height * largestRatio );
      }

      if( m_textureSecondBackground )
      {
        m_textureSecondBackground.pixelInset = new Rect( secondPosition.x * m_RatioX, secondPosition.y * m_RatioY,
        m_textureBackground.texture.width * secondCircle.scale * largestRatio,
        m_textureBackground.texture.height * secondCircle.scale * largestRatio );

        // The centre is taken from the current rectangle, which may still be enlarged if the
        // animation is running.
        m_inventoryCenter = new Vector2( m_textureBackground.pixelInset.x + m_textureBackground.pixelInset.width / 2, m_textureBackground.pixelInset.y + m_textureBackground.pixelInset.height / 2 );
        if( m_textFrame )
        {
          Vector2 textureSize = new Vector2( m_textFrame.texture.width * largestRatio, m_textFrame.texture.height * largestRatio );

          m_textFrame.pixelInset = new Rect( m_inventoryCenter.x - textureSize.x / 2, m_inventoryCenter.y + m_textureBackground.pixelInset.height / 2 - textureSize.y / 2, textureSize.x, textureSize.y );
        }

        if( m_textCount && m_textNumberOfObjects )
        {
          m_textSlash.fontSize = (int)( fontSize * largestRatio );
          m_textSlash.pixelOffset = new Vector2( m_inventoryCenter.x, m_inventoryCenter.y + m_textureBackground.pixelInset.height / 2 );
          // Measured after the font size changes, so the numbers sit against the resized slash.
          Rect slashRect = m_textSlash.GetScreenRect();

          m_textCount.fontSize = (int)( fontSize * largestRatio );
          m_textCount.pixelOffset = new Vector2( m_inventoryCenter.x + slashRect.width / 2, m_inventoryCenter.y + m_textureBackground.pixelInset.height / 2 );

          m_textNumberOfObjects.fontSize = (int)( fontSize * largestRatio );
          m_textNumberOfObjects.pixelOffset = new Vector2( m_inventoryCenter.x - slashRect.width / 2, m_inventoryCenter.y + m_textureBackground.pixelInset.height / 2 );
        }
        if( modelTextureHalo && modelFrameHalo )
        {
          m_textureHalo.pixelInset = m_textureBackground.pixelInset;
          m_textureHalo2.pixelInset = m_textureSecondBackground.pixelInset;
          m_haloTextFrame.pixelInset = m_textFrame.pixelInset;
        }
      }

      if( m_textureKeyBackground )
      {
        m_textureKeyBackground.pixelInset = new Rect( keyPosition.x * m_RatioX, keyPosition.y * m_RatioY,
          m_textureBackground.texture.width * keyCircle.scale * largestRatio,
          m_textureBackground.texture.height * keyCircle.scale * largestRatio );
      }

      if( !isPoliceChanging )
      {
        foreach( GUITexture unitTexture in m_texturesList )
        {
          // As in AddItem: the newest on the big circle, the one before on the second, the others hidden.
          int fromNewest = m_texturesList.Count - 1 - m_texturesList.IndexOf( unitTexture );
          unitTexture.pixelInset = fromNewest == 0 ? new Rect( m_textureBackground.pixelInset.x, m_textureBackground.pixelInset.y, unitTexture.texture.width * m_RatioX, unitTexture.texture.height * m_RatioY )
            : fromNewest == 1 ? m_textureSecondBackground.pixelInset : new Rect( 0, 0, 0, 1 );
          // With zero x and y scale, the pixelInset alone sets each icon's on-screen size.
          unitTexture.transform.localScale = new Vector3( 0, 0, 1 );
        }
      }
    }

    yield return new WaitForSeconds( pauseTime );
    StartCoroutine( ResizeGUI( pauseTime ) );
  }

}
