using UnityEngine;

/// <summary>
/// Fades the stain linearly and destroys it once time passes timeout.
/// </summary>
public class bloodstainScript : MonoBehaviour
{
    private float		time;
    public float		timeout = 10.0F;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        // Alpha falls from 1 to 0; with timeout 10, after 2.5 s it is 0.75. A zero timeout divides
        // by zero.
        renderer.material.color = new Color(1.0F, 1.0F, 1.0F, 1.0F - time / timeout);
        if (time > timeout)
            Destroy(gameObject);
    }
}
