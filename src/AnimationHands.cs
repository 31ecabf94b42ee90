/*
 * Drives the first-person hand animators from the protection and strangling state of sibling
 * components. Awake finds both hand rigs, puts their whole hierarchies on the Hands layer and
 * caches their animators. FixedUpdate then copies the flags across every physics step.
 */
using UnityEngine;

public class AnimationHands : MonoBehaviour {
	private Animator anim;
	private Animator animStrangulation;
	private StranglerProtection stranglerProtection;
	private AnimationStrangler m_animStrangler;
	private bool m_isProtecting;
	private Transform Hands;
	private Transform HandsStrangulation;
	
	// Fonction de récursivité pour avoir la bonne config de calque
	private void MoveToLayer(Transform root, int layer) {
		// Sets the layer on root first, then depth-first on every descendant.
		root.gameObject.layer = layer;
		foreach(Transform child in root) {
			MoveToLayer(child, layer);
		}
	}
	
	void Awake()
	{
		Hands = transform.FindChild("FPCamera").FindChild ("Hands");
		MoveToLayer (Hands, LayerMask.NameToLayer ("Hands"));
		
		anim = Hands.GetComponent<Animator>();
		
		stranglerProtection = GetComponent<StranglerProtection>();
		
		m_animStrangler = GetComponent<AnimationStrangler>();

		HandsStrangulation = transform.FindChild ("Collider").FindChild ("HandsStrangulation");

		MoveToLayer (HandsStrangulation, LayerMask.NameToLayer ("Hands"));

		animStrangulation = HandsStrangulation.GetComponent<Animator>();
	}

	// Use this for initialization
	public void Start () {
		
	}
	
	void FixedUpdate()
	{
		m_isProtecting = stranglerProtection.isProtecting;
		
		//Envoi des paramètre à l'animateur
		anim.SetBool ("Protecting", m_isProtecting);
		// Read from AnimationStrangler, which refreshes it each physics step on the owning
		// instance.
		anim.SetBool ("Hit", m_animStrangler.defenceHit);
		animStrangulation.SetBool ("IsStrangling", m_animStrangler.isStrangling);
		
	}
	
}
