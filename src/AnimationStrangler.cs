/*
 * Feeds the strangler's body animator from movement, strangling, death, defence and hit state. The
 * owning instance reads these from sibling components each physics step. OnSerializeNetworkView
 * carries them to other peers, which only apply the received values, so the field order in both
 * branches must match.
 */
using UnityEngine;

public class AnimationStrangler : MonoBehaviour {
    
    private vp_FPController controller;
    private StrangulationStrangler strangStrangler;
	private Animator            anim;
    private PlayerScript        scriptLife;
    private StranglerProtection m_protectscript;
    private FistScript          m_fistScript;
    
    /// <summary>
    /// Squared speed, so a velocity of 2 units per second gives 4.
    /// </summary>
    private float speed;
    public  bool isStrangling;
    private bool isDead;
    private bool defending;
    public  bool defenceHit;
	public  bool BackHit;
    
	void Start()
    {
		//Get the Animator on the child
		anim					= transform.FindChild ("Graphics").GetComponent<Animator>();
        //Get the controller from the active player
        controller				= GetComponent<vp_FPController>();
        strangStrangler     	= GetComponent<StrangulationStrangler>();
        scriptLife              = GetComponent<PlayerScript>();
        m_protectscript        = GetComponent<StranglerProtection>();
        // The fist is looked up by its instantiated clone name, so it must exist as a child when
        // Start runs.
        m_fistScript            = transform.FindChild("Fist(Clone)").GetComponent<FistScript>();
    }
	
	void FixedUpdate()
    {
        //If it's me : Get my informations
		if (networkView.isMine){
			speed				= controller.Velocity.sqrMagnitude;
			isStrangling		= strangStrangler.IsStrangling();
            isDead              = scriptLife.isDead();
            defending           = m_protectscript.isProtecting;
            defenceHit          = m_fistScript.hit;
			
			// Clearing the fist flag makes each hit register in defenceHit for one physics step.
			m_fistScript.hit	= false;
		}
        //Sets the animator informations from the input
		anim.SetFloat ("Speed" , speed);
	   	anim.SetBool ("IsStrangling" , isStrangling);
        anim.SetBool ("DeathBoolean" , isDead);
        anim.SetBool ("Defending", defending);
        anim.SetBool ("DefHit", defenceHit);
		anim.SetBool ("BackHit", BackHit);
	}
    
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info){
        if (stream.isWriting){
            stream.Serialize(ref isStrangling);
            stream.Serialize(ref isDead);
            stream.Serialize(ref speed);
            stream.Serialize(ref defending);
            stream.Serialize(ref defenceHit);
			// Sends BackHit as set since the last send, then clears the field so the next update
			// resets the animator.
			bool b = BackHit;
			stream.Serialize(ref b);
			BackHit = false;
        }
        else{
            // Reads must follow the write order exactly, since the stream has no field names.
            stream.Serialize(ref isStrangling);
            stream.Serialize(ref isDead);
            stream.Serialize(ref speed);
            stream.Serialize(ref defending);
            stream.Serialize(ref defenceHit);
			stream.Serialize(ref BackHit);
        }
    }
}
