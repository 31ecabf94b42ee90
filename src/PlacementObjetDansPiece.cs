using UnityEngine;

/// <summary>
/// Host-side random prop placement: each child of this room is an anchor whose tag chooses the prop
/// list.
/// </summary>
public class PlacementObjetDansPiece : MonoBehaviour 
{
    // Le point d'accroche de la salle qui contient ce script.
    private Transform PointAccroche;

    // force l'apparition d'un objet sur chaque point d'accroche.
    public bool m_bForceSpawn;

    // les differents objets qu'on peut rencontrer dans une salle.
    public Transform[]  MuralObject;
    public Transform[]  groundObject;
    public Transform[]  CeilingObject;
    public Transform[]  throwableObject;

    // Les flags pour le point d'accroche 
    private string Mural = "Wall";
    private string Sol = "Floor";
    private string Plafond = "Roof";
    private string Objet_Dynamique = "Dynamic_Object" ;

	void Start()
    {
        Initialize();
	}

	void Update ()
    {
		
	}

    /// <summary>
    ///  Placement Random d'objet dans la salle.
    /// </summary>
    private void Initialize()
    {
        if (Network.isServer)
        {
            // Verification de ce qu'il y a dans la salle.
            for (int i = 0; i < transform.childCount; i++)
            {
                // le point d'accroche.
                PointAccroche = transform.GetChild(i);

                // on verifie ce qu'il y a dans le point d'accroche, pour savoir ou on doit faire spawn un objet de la meme categorie.
                if (PointAccroche.CompareTag(Mural) && MuralObject.Length > 0)
                {
                    // With m_bForceSpawn every anchor gets a prop; otherwise one extra index past
                    // the end leaves it empty.
                    int index = Random.Range(0, MuralObject.Length + (m_bForceSpawn ? 0 : 1));
                    if (index < MuralObject.Length)
                    {
                        // The second check uses Unity's overloaded bool, which also rejects
                        // destroyed objects.
                        if (MuralObject[index] != null && MuralObject[index])
                            Network.Instantiate(MuralObject[index], PointAccroche.position, PointAccroche.rotation * MuralObject[index].rotation, 0);
                    }

                } 
                else if (PointAccroche.CompareTag(Sol) && groundObject.Length > 0)
                {
                    int index = Random.Range(0, groundObject.Length + (m_bForceSpawn ? 0 : 1));
                    if (index < groundObject.Length)
                    {
                        if (groundObject[index] != null && groundObject[index])
                            Network.Instantiate(groundObject[index], PointAccroche.position, PointAccroche.rotation * groundObject[index].rotation, 0);
                    }
                }
				else if (PointAccroche.CompareTag(Plafond) && CeilingObject.Length > 0)
                {
                    int index = Random.Range(0, CeilingObject.Length + (m_bForceSpawn ? 0 : 1));
                    if (index < CeilingObject.Length)
                    {
                        if (CeilingObject[index] != null && CeilingObject[index])
                            Network.Instantiate(CeilingObject[index], PointAccroche.position, PointAccroche.rotation * CeilingObject[index].rotation, 0);
                    }
                }
                else if (PointAccroche.CompareTag(Objet_Dynamique) && throwableObject.Length > 0)
                {
                    int index = Random.Range(0, throwableObject.Length + (m_bForceSpawn ? 0 : 1));
                    if (index < throwableObject.Length)
                    {
                        if (throwableObject[index] != null && throwableObject[index])
                            Network.Instantiate(throwableObject[index], PointAccroche.position, PointAccroche.rotation * throwableObject[index].rotation, 0);
                    }
                }
            }
        }
    }

}
