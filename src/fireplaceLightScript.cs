/*
 * Animates a light: a slow phase sets range to 2 plus twice its sine and intensity to 1 plus its
 * sine, while a one-second phase sways its local position along x and z.
 */
using UnityEngine;

public class fireplaceLightScript : MonoBehaviour
{
    private float		mySinLight;
    private float		mySinPos;
    private Light		myLight;

    // Use this for initialization
    void Start()
    {
        myLight = GetComponent<Light>();
        mySinLight = Mathf.PI / 4;
        mySinPos = 0;
    }

    // Update is called once per frame
    void Update()
    {
        mySinLight += Mathf.PI / 4 * Time.deltaTime / 5;
        mySinPos += 2 * Mathf.PI * Time.deltaTime / 1;
        // The phase advances by π/20 per second and wraps from 7π/8 back to π/8, taking 15 seconds
        // per cycle, with the sine always above about 0.38.
        if (mySinLight > Mathf.PI - Mathf.PI / 8)
            mySinLight = Mathf.PI / 8;
        if (mySinPos >= 2 * Mathf.PI)
            mySinPos = 0;

        float f = Mathf.Sin(mySinPos);

        myLight.range = 2 + 2 * Mathf.Sin(mySinLight);
        myLight.intensity = 1 + Mathf.Sin(mySinLight);
        myLight.transform.localPosition = new Vector3(0.03f * f, myLight.transform.localPosition.y, -0.03f * f);
    }
}
