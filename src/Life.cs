/*
 * Keeps one player's health, draws it as a life bar scaled to the screen, syncs it over the
 * network view and handles death. The owner sets max health in Awake. changePVby is the one path
 * for both damage and healing: it clamps health to the range 0 to maxPV. When health reaches zero
 * it stops movement, sets the Dead states, picks the end-screen type from the damage source, and
 * announces a strangler's death by RPC. Update heals a player with healing on who stands still
 * long enough, and any damage restarts that wait. OnSerializeNetworkView sends current and max
 * health from the writing side, and ResizeGUI rechecks the resolution every second.
 */
using UnityEngine;
using System.Collections;

public class Life : MonoBehaviour
{
	/// <summary>
	/// A ratio from 0 to 1 that sets both the drawn width and the texture crop in OnGUI.
	/// </summary>
	public float healthPercent;
	
	public float currentPV;
	/// <summary>
	/// Healing rate per second; Update applies it scaled by Time.deltaTime.
	/// </summary>
	public float pvPerSecond = 5;
	
	private Vector3 stranglerVelocity;
	
    public float basePV = 100;
    /// <summary>
    /// Example: basePV 100 with 4 entries in games_room.m_dicPlayers gives 100 + 3 * 30 = 190 on
    /// the server.
    /// </summary>
    public int extraLifePerPlayer = 30;
    public float secondsBeforeHealing = 5;
	
	public Rect propertiesLifeBar = new Rect(106.0f, 0, 0, 0);
	public Rect propertiesBackGround = new Rect(106.0f, 0, 0, 0);
	
	/// <summary>
	/// Healing runs only while this is true; death sets it back to false.
	/// </summary>
	public bool enableHealing = false;
	
	private vp_FPController stranglerController;
	
	public float maxPV
	{
	    get;
	    set;
	}

	/// <summary>
	/// Seconds the player has stood still since the last reset; healing starts once it passes
	/// secondsBeforeHealing.
	/// </summary>
	float timer = 0;
	
    /// <summary>
    /// Scale from a 1920x1080 reference, e.g. a 1280-pixel-wide screen gives 0.667.
    /// </summary>
    private float m_RatioX = 	Screen.width / 1920.0f;
	private float m_RatioY = 	Screen.height / 1080.0f;

	/// <summary>
	/// The resolution the rects currently match; ResizeGUI compares against it.
	/// </summary>
	private Vector2 screenResolution = new Vector2(Screen.width, Screen.height);
	
	private GUITexture m_backgroundLifeBar;
	
	public float fAlpha = 0.0f;
	
	public Texture modelTextureLifeBar;		// image associated to GUITexture component
	public GUITexture modelGUITextureBackgroundLifeBar;	//GUITexture component only
	
	public AudioSource deathSource;
	public AudioClip deathSound;
	
	public float CoeffFeedbackWhenLooseLife = 0.01f;
	
	public enum damageSource
	{
		UNKNOWN = 0,
		OBJECT = 1,
		STRANGLER = 2,
		ENVIRONMENT = 3
	};
	
    private EndScreen m_endScreenScript;

    private vp_FPPlayerEventHandler m_EventHandler;

    private AnimationStrangler m_scriptAnimStrangler;

    private StranglerProtection m_stranglerProtection;
    private StrangulationStrangler m_stranglerStrangulation;

    private PlayersList m_playerList;

    /// <summary>
    /// False while the player moves; Update sets it true again only when the player is still and
    /// not strangling.
    /// </summary>
    private bool     possibleRegeneration = true;
	
	void Awake()
	{
		// only update life for this player
		if (networkView.isMine)
		{
			// get base life
			if (Network.isServer)
			{
				// Count - 1 makes the extra life grow with every player other than one.
				maxPV = basePV + (games_room.m_dicPlayers.Count - 1) * extraLifePerPlayer;
				currentPV = maxPV;
			}
			else
			{
				maxPV = basePV;
				currentPV = maxPV;
			}
		}
		
		healthPercent = currentPV / maxPV;
        
		// create background life bar
        m_backgroundLifeBar = (GUITexture) Instantiate(modelGUITextureBackgroundLifeBar);
		
		// The positions are reference coordinates scaled to the screen, and the sizes come from
		// the texture, e.g. a 200-pixel texture at ratio 0.667 becomes 133.3.
		propertiesLifeBar.x *= m_RatioX;
		propertiesLifeBar.y *= m_RatioY;
		propertiesLifeBar.width = modelTextureLifeBar.width * m_RatioX;
		propertiesLifeBar.height = modelTextureLifeBar.height * m_RatioY;
		
		propertiesBackGround.x *= m_RatioX;
		propertiesBackGround.y *= m_RatioY;
		propertiesBackGround.width = m_backgroundLifeBar.texture.width * m_RatioX;
		propertiesBackGround.height = m_backgroundLifeBar.texture.height * m_RatioY;
		
		m_backgroundLifeBar.pixelInset = propertiesBackGround;
		
		// move it back the backGround
		m_backgroundLifeBar.transform.position = new Vector3(0.0f, 0.0f, -1.0f);
		
		if (!networkView.isMine)
		{
			// A disabled component gets no Update or OnGUI, so only the local player draws the bar
			// and heals.
			enabled = false;
		}
		else
		{
			// Only the owner starts the repeating resolution check.
			StartCoroutine(ResizeGUI(1.0f));
		}
		
		// server only
		if (Network.isServer == true)
		{
		    // Update reads this whenever enableHealing is true, so healing relies on it being
		    // fetched here.
		    stranglerController = GetComponent<vp_FPController>();
		}

	    m_EventHandler = GetComponent<vp_FPPlayerEventHandler>();
	}

	void Start()
	{
		m_scriptAnimStrangler = GetComponent<AnimationStrangler>();

        m_stranglerProtection = GetComponent<StranglerProtection>();

        // Le scénar sera synchro par les RPC des stranglers.
	    if (Network.isServer == true)
	    {
	        m_stranglerStrangulation = GetComponent<StrangulationStrangler>();
	    }
	}
	
	void Update()
	{
		if (enableHealing)
		{
            stranglerVelocity = stranglerController.Velocity;

            // Blocked and now still and not strangling unblocks healing; allowed but moving blocks
            // it; allowed and still counts time, then heals. Example: with pvPerSecond 5 and
            // secondsBeforeHealing 5, a still player regains 5 PV per second after 5 seconds.
            if (possibleRegeneration == false)
            {
                if (stranglerVelocity == Vector3.zero && !m_stranglerStrangulation.IsStrangling())
                {
                    enableRegeneration(true);
                }
            }
            else if (stranglerVelocity != Vector3.zero)
			{
				enableRegeneration(false);
			}
			else
			{
				if (currentPV < maxPV)
				{
                    timer += Time.deltaTime;
					// With no StranglerProtection component, or while it protects, no healing
					// occurs.
					if ((timer > secondsBeforeHealing) && (m_stranglerProtection) && (!m_stranglerProtection.isProtecting))
					{
                        changePVby(pvPerSecond * Time.deltaTime, damageSource.UNKNOWN);
					}
				}
			}
		}
	}

    [RPC]
    public void GetOnlineDamage(int _damage, int _source)
    {
        // The int source must match the damageSource values 0 to 3.
        changePVby(-_damage, (damageSource)_source);
    }

	
	// Update the player's life with value
	public void changePVby(float value , damageSource _eSource = damageSource.UNKNOWN)
	{
		// A dead player's life changes no more, so his death is handled once.
		if (currentPV <= 0)
			return;

		// The head kick grows with the amount and has a random sign, e.g. value -20 with
		// coefficient 0.01 sends ±0.2; healing sends one too.
		m_EventHandler.HeadImpact.Send(value * CoeffFeedbackWhenLooseLife * (Random.Range(-1.0f, 1.0f) > 0.0f ? -1 : 1));
		
		currentPV += value;
		
		// Clamps healing at maxPV and damage at 0, so a dead player shows exactly 0.
		if (currentPV > maxPV)
		{
			currentPV = maxPV;
		}
		else if (currentPV <= 0)
		{
            currentPV = 0.0f;
			
			// Divactivate physics on character
			CharacterController charController = GetComponent<CharacterController>();
			charController.enabled = false;
			
			vp_FPController fpController = GetComponent<vp_FPController>();
			if (fpController)
			{
				fpController.SetState("Dead");
			}
			
			vp_FPCamera fpCamera = GetComponent<vp_FPCamera>();
			if (fpCamera)
			{
				fpCamera.SetState("Dead");
			}
			
			enableHealing = false;
			
			// Manage endscreen
			if (m_endScreenScript == null)
			{
				// Found once, then cached for later deaths.
				m_endScreenScript = GameObject.FindGameObjectWithTag("Exit").GetComponent<EndScreen>();
			}
			
			// manage source of damage
			switch (_eSource)
			{
				// OBJECT damage reads as killed by the victims on the server, any other kill on
				// clients.
				case (damageSource.OBJECT):     m_endScreenScript.SetType (Network.isServer ? EndScreen.EndScreenType.KilledByVictims : EndScreen.EndScreenType.KilledByWhatever); break;
                case (damageSource.STRANGLER):  m_endScreenScript.SetType (EndScreen.EndScreenType.Strangled); break;
				case (damageSource.ENVIRONMENT):  m_endScreenScript.SetType (EndScreen.EndScreenType.Suicide); break;
				
				default:
					Debug.LogWarning("Life.cs (changePVby) : Unknown source of damage.");
					m_endScreenScript.SetType(EndScreen.EndScreenType.KilledByWhatever);
				break;
			}
			
			// play death sound
			if (networkView.isMine)
			{
				deathSource.clip = deathSound;
				deathSource.Play();
				
				PlayerScript player = GetComponent<PlayerScript>();
				if (player)
				{
					player.m_asVoice.Stop ();
				}
			}
			
			// switch off strangler light
			if (m_stranglerProtection)
			{
				switchOffStranglerLight ();
				// RPCMode.All includes this peer, so the light switch-off also runs here a second
				// time through announceStranglerDeath.
				networkView.RPC ("announceStranglerDeath", RPCMode.All);
			}
		}
		
		// This runs on the killing blow too, after the death handling above.
		if (value < 0)
		{
			// Any damage restarts the healing wait.
			reinitialiseTimer();
			
			if (Network.isClient && networkView.isMine)
			{
                PlayerScript player = GetComponent<PlayerScript>();
                if (player)
                {
                    player.DropKey ();
                }
			}
			else if (m_scriptAnimStrangler)
			{
				m_scriptAnimStrangler.BackHit = true;
			}
			
			// play hit sound
			GetComponent<PlayerScript>().PlayHitSound(-1);
		}
		
		// update gui
		healthPercent = currentPV / maxPV;
	}
	
	public void enableRegeneration (bool enable)
	{
        // The timer resets only on the change from blocked to allowed, so the wait restarts after
        // the player stops moving.
        if (possibleRegeneration == false && enable == true)
        {
            reinitialiseTimer();
        }

		possibleRegeneration = enable;
	}

	public void reinitialiseTimer ()
	{
		timer = 0;
	}
		
	/// <summary>
	/// The ratios are taken against the previous resolution, so each change scales the
	/// already-scaled rects, e.g. 1920 to 1280 multiplies them by 0.667.
	/// </summary>
	IEnumerator ResizeGUI(float pauseTime)
	{
		// we've changed resolution since Awake
		if (screenResolution.x != Screen.width ||  screenResolution.y != Screen.height)
		{
			m_RatioX = 	Screen.width / screenResolution.x;
		    m_RatioY = 	Screen.height / screenResolution.y;
			
			// update life bar size
			propertiesLifeBar.x *= m_RatioX;
			propertiesLifeBar.y *= m_RatioY;
			
			propertiesLifeBar.width *= m_RatioX;
			propertiesLifeBar.height *= m_RatioY;
					
			// background life bar size
			propertiesBackGround.x *= m_RatioX;
			propertiesBackGround.y *= m_RatioY;
			
			propertiesBackGround.width *= m_RatioX;
			propertiesBackGround.height *= m_RatioY;
			
			m_backgroundLifeBar.pixelInset = propertiesBackGround;
			
			screenResolution.x = Screen.width;
		    screenResolution.y = Screen.height;
		}
		
		yield return new WaitForSeconds(pauseTime);
		// Starts itself again after each wait, so the check repeats every pauseTime seconds.
		StartCoroutine(ResizeGUI(pauseTime));
	}
	
	void OnGUI()
	{
		GUI.depth = 10;
		
		// display life
		Rect positionLifeBar = new Rect(propertiesLifeBar.x, propertiesLifeBar.y, propertiesLifeBar.width * healthPercent, propertiesLifeBar.height);	//set position for life bar
		// Texture coordinates as wide as healthPercent crop the image instead of squeezing it; at
		// 0.5 the left half shows at half width.
		GUI.DrawTextureWithTexCoords(positionLifeBar, modelTextureLifeBar, new Rect(0.0f, 0.0f, healthPercent, 1.0f)); // display life bar depends on heath percent
	}
	
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		// Both sides read and write current first, then max; the order must match.
		if (stream.isWriting)
		{
			float current = currentPV;
			float max = maxPV;
			
			stream.Serialize(ref current);
			stream.Serialize(ref max);
		}
		else
		{
			float current = 0;
			float max = 0;
			
			stream.Serialize(ref current);
			stream.Serialize(ref max);
			
			currentPV = current;
			maxPV = max;
		}
	}
	
	[RPC]
	public void announceStranglerDeath ()
	{
		switchOffStranglerLight ();
		
		SoundSingleton.setStranglerFeedbackSound ();
		SoundSingleton.playSound ();
		
		// Shows the strangler-death message through menu_script's static fields, with its timer
		// restarted.
		menu_script.m_bDisplayStranglerDeath = true;
		menu_script.m_fTimerDisplayStranglerDeath = 0.0f;
	}
	
	public void switchOffStranglerLight ()
	{
		// Only the first object with this tag is turned off.
		GameObject lightObject = GameObject.FindGameObjectWithTag("FrontaleStrangler");
    	if (lightObject)
    	{
			lightObject.SetActive(false);
    	}
	}
}
