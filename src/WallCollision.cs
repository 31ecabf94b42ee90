/*
 * Turns wall hits and hard landings into environment damage for this controller. Update caches the
 * speed and vertical velocity and advances the crash timer, which CheckWallCollisions and
 * CheckJumpReception read when they are called.
 */
using UnityEngine;

public class WallCollision : MonoBehaviour {

	public float	minimumCrashVelocity = 5f;
	public float	maximumCrashVelocity = 10f;
	public float	minimumPercentageOfInclinationWithWallToCrash = 80f;
	public float	maxDamageWhenHittingWalls = 20f;
	public float	mininumSecondsBetweenTwoCrashes = 5f;
	public float	yVelocityToCrashDown = 6f;
	public float	minimumDamageWhenCrashDown = 8f;

	private Life				lifeScript;
	private vp_FPController		controllerScript;
	private float				bounceValueToCrash;
	private float				velocitySquaredValue;

	private float				yVel = 0;
	private float				timer;
    public AudioSource			m_audioSource;
    public AudioClip			m_WallSound;

	// Use this for initialization
	void Start () {
		lifeScript = gameObject.GetComponent<Life>();
		controllerScript = gameObject.GetComponent<vp_FPController>();

		// With PhysicsWallBounce 0 and 80 percent this is 0.2: a force multiplier at or below it
		// counts as a crash.
		bounceValueToCrash = 1 - minimumPercentageOfInclinationWithWallToCrash*(1-controllerScript.PhysicsWallBounce)/100;

		// Starts full so the first crash is not held back.
		timer = mininumSecondsBetweenTwoCrashes;
	}
	
	// Update is called once per frame
	void Update () {
		velocitySquaredValue = controllerScript.Velocity.sqrMagnitude;
		yVel = controllerScript.Velocity.y;

		timer += Time.deltaTime;
	}
	
	public void CheckWallCollisions(float _forceMultiplier){


		if(_forceMultiplier <= bounceValueToCrash && timer > mininumSecondsBetweenTwoCrashes){
			float velocityValue = Mathf.Sqrt(velocitySquaredValue);

			if(velocityValue >= minimumCrashVelocity){
				
				// Works out to (speed - min)/(max - min), clamped to 0..1: a speed of 7.5 gives
				// 0.5 and 10 damage, and anything from 10 up gives 20.
				float percentageValue = (Mathf.Lerp(minimumCrashVelocity, maximumCrashVelocity, (velocityValue-minimumCrashVelocity)/(maximumCrashVelocity-minimumCrashVelocity))-minimumCrashVelocity)/(maximumCrashVelocity-minimumCrashVelocity);		

				float damageValue = Mathf.Lerp(0f, maxDamageWhenHittingWalls, percentageValue);

				lifeScript.changePVby(-damageValue, Life.damageSource.ENVIRONMENT);
				timer = 0f;
				m_audioSource.PlayOneShot(m_WallSound);
			}
		}

	}

	public void CheckJumpReception(){

		if(yVel < -yVelocityToCrashDown){
			// yVel is negative here, so the change is a loss that grows with fall speed: -9 gives
			// 8*-9/6 = -12.
			lifeScript.changePVby(minimumDamageWhenCrashDown*yVel/(yVelocityToCrashDown), Life.damageSource.ENVIRONMENT);
		}
	}


	float getYAngleBetween(Vector3 v1, Vector3 v2){
		float denom = (v1.x*v1.x+v1.z*v1.z)*(v2.x*v2.x+v2.z*v2.z);
		if (denom != 0F) {
			float num = v1.x*v2.x + v1.z*v2.z;
			float f = num / Mathf.Sqrt(denom);
			return Mathf.Acos(f)*180/3.14159f;
		}
		return 361;
	}
}
