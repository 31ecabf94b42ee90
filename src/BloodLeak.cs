/*
 * While health is below a percentage of maximum, spawns a random blood stain prefab at the
 * object's position each time the timer reaches timeBetween seconds.
 */
using UnityEngine;

public class BloodLeak : MonoBehaviour {
    public  float       timeBetween             = 10.0f;
    public  float       thresholdPercentage     = 50.0f;
    public  Transform[] bloodStains;

    private Life        m_scriptLife;
    private float       m_timer             = 0.0f;
    private float       threshold;

	// Use this for initialization
	void Start () {
        m_scriptLife = GetComponent<Life>();
        // With maxPV 200 and the default 50 percent, the threshold is 100.
        threshold = (m_scriptLife.maxPV * thresholdPercentage) / 100.0f;
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Recomputes if maxPV was still zero at Start.
        if (threshold == 0.0f)
        {
            threshold = (m_scriptLife.maxPV * thresholdPercentage) / 100.0f;
        }

        if (m_scriptLife.currentPV < threshold)
        {
            //If sufficient time has elapsed
            m_timer += Time.deltaTime;
            if (m_timer >= timeBetween)
            {
                m_timer = 0.0f;
                //Randomly select stain
                int numberStain = Random.Range(0, bloodStains.Length);
                Instantiate(bloodStains[numberStain], transform.position, Quaternion.identity);
            }
        }
        else
        {
            // Healing above the threshold restarts the countdown.
            m_timer = 0.0f;
        }
	}
}
