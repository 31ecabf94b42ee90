using UnityEngine;

public class PVTextUpdate : MonoBehaviour
{
    private Life lifeScript;
    private TextMesh theText;
	// Use this for initialization
	void Start ()
    {
        // Expects a Life component on the direct parent; without a parent or Life the label update
        // fails.
        lifeScript = transform.parent.gameObject.GetComponent<Life> ();
        theText = gameObject.GetComponent<TextMesh> ();
	}
	
	// Update is called once per frame
	void Update ()
    {
        // The cast truncates toward zero, so 12.9 shows as 12.
        int TmpVie = ( int )lifeScript.currentPV;
        theText.text = TmpVie.ToString( );
	}
}
