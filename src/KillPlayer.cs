using UnityEngine;

public class KillPlayer : MonoBehaviour 
{
    private Life scripLife; 

    // Use this for initialization
    void Start()
    {
        scripLife = GetComponent<Life>();
    }

    // Update is called once per frame
    void Update()
    {
        if (networkView.isMine)
        {
            // Holding k deals 1000 damage every frame it is down, enough to empty any health bar
            // here.
            if (Input.GetKey("k"))
            {
                scripLife.changePVby(-1000, Life.damageSource.OBJECT);
            }
        }
    }
}
