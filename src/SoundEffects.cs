using UnityEngine;


[System.Serializable]
public class SoundEffect
{
    // gestion des sons pour chaque action.
    public string soundName;
    public AudioClip[] sounds; // liste des sons (pour la random)
}

public class SoundEffects : MonoBehaviour {
		
	public SoundEffect[] Sounds;

    public float FootStepRaycastLength = 200.0f;

    // on auait pu utiliser une liste/map mais je pense que
    // l'on perd en lisibilite
    static readonly int WALK_CARPET = 0;
    static readonly int RUN_CARPET = 1;
    static readonly int WALK_WOOD = 2;
    static readonly int RUN_WOOD = 3;
    static readonly int HIT = 4;
    static readonly int WALK_MARBLE = 5;
    static readonly int RUN_MARBLE = 6;


    /// <summary>
    /// Casts straight down. A miss or an untagged floor falls back to wood.
    /// </summary>
    private int getFloorType(bool _bRunning)
    {
        RaycastHit hit;
        // uniquement des sons de sol
        if (Physics.Raycast(transform.position, -transform.up, out hit, FootStepRaycastLength))
        {
            if (hit.transform.tag == "Carpet")
            {
                if(_bRunning)
                    return RUN_CARPET;
                return WALK_CARPET;
            }
            else if (hit.transform.tag == "Marble")
            {
                if (_bRunning)
                    return RUN_MARBLE;
                return WALK_MARBLE;
            }
        }

        // dans le doute
        if (_bRunning)
            return RUN_WOOD;
        return WALK_WOOD;

    }


    // effets de la marche.
    private void walk()
    {
        int type = getFloorType(false);

        // Picks a random clip for the floor type. Empty slots are skipped, so those steps play no
        // sound.
        int random = Random.Range(0, Sounds[type].sounds.Length);
        if (Sounds[type].sounds[random])
        {
            audio.volume = 0.5f;
            audio.clip = Sounds[type].sounds[random];
            audio.Play();
        }
    }

    // effet de la course.
    private void run()
    {
        int type = getFloorType(true);

        int random = Random.Range(0, Sounds[type].sounds.Length);
        if (Sounds[type].sounds[random])
        {
            audio.volume = 1;
            audio.clip = Sounds[type].sounds[random];
            audio.Play();
        }
    }

    /// <summary>
    /// Returns 0 or 1, since the upper bound is exclusive. The HIT entry therefore needs at least
    /// two clips.
    /// </summary>
    private int getDamage()
    {
        return Random.Range(0,2);
    }

    
    // effets du coup.
	void hit () {
        int damage = getDamage();

		if (Sounds[HIT].sounds[damage])
		{
			audio.clip = Sounds[HIT].sounds[damage];
		}
		// Plays even when the chosen slot is empty; the previous clip is then replayed.
		audio.Play();
	}


}
