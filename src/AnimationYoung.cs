/*
 * Drives the young character's animator from speed, strangled and death state, plus one-shot hit
 * and throw flags. The owner samples its state each physics step. Hit flags are set through the
 * SetHitType RPC, sent once in OnSerializeNetworkView and cleared after writing.
 */
using UnityEngine;

public class AnimationYoung : MonoBehaviour {
    
    private vp_FPController controller;
	private Animator anim;
    private StrangulationYoung scriptStranYoung;
    private PlayerScript playerScript;
    
    private float speed;
    public bool isStrangled;
    private bool isDead;

	public bool FowardHit;
	public bool BackHit;
	public bool Throw;
    
	void Start () {
		//Get the controller from the active player
		    controller = GetComponent<vp_FPController>();
		//Get the Animator on the child
		anim = transform.FindChild("Graphics").GetComponent<Animator>();
        scriptStranYoung =  GetComponent<StrangulationYoung>();
        playerScript            = GetComponent<PlayerScript>();
	}
	
	void FixedUpdate ()
    {
        if (networkView.isMine){
            speed           = controller.Velocity.sqrMagnitude;
            isStrangled     = scriptStranYoung.isStrangled();
            isDead          = playerScript.isDead ();
        }
		// Remote peers skip the block above and animate from the last serialized values.
		anim.SetFloat ("Speed" , speed);
	    anim.SetBool ("Strangled" , isStrangled);
        anim.SetBool ("DeathBoolean" , isDead);

		anim.SetBool ("FowardHit" , FowardHit);
		anim.SetBool ("BackHit" , BackHit);
		anim.SetBool ("Throw" , Throw);
	}
    
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info){
        if (stream.isWriting){
            stream.Serialize(ref speed);
            stream.Serialize(ref isStrangled);
            stream.Serialize(ref isDead);
			stream.Serialize(ref FowardHit);
			stream.Serialize(ref BackHit);
			stream.Serialize(ref Throw);
			// Cleared after writing so each hit or throw is sent in one update only; receivers
			// hold it until the next update overwrites it.
			FowardHit = false;
			BackHit = false;
			Throw = false;
        }
        else{
            stream.Serialize(ref speed);
            stream.Serialize(ref isStrangled);
            stream.Serialize(ref isDead);
			stream.Serialize(ref FowardHit);
			stream.Serialize(ref BackHit);
			stream.Serialize(ref Throw);
        }
    }

	[RPC]
	private void SetHitType(bool _foward)
	{
		// True marks a hit from the front, false one from the back.
		if (_foward)
						FowardHit = true;
				else
						BackHit = true;
	}

}
