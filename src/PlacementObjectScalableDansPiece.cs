using UnityEngine;

/// <summary>
/// Same random placement as PlacementObjetDansPiece, plus a random size per spawned prop, which is
/// then parented to its anchor.
/// </summary>
public class PlacementObjectScalableDansPiece : MonoBehaviour 
{
    // Le point d'accroche de la salle qui contient ce script.
    private Transform PointAccroche;

    // force l'apparition d'un objet sur chaque point d'accroche.
    public bool m_bForceSpawn;

    // les differents objets qu'on peut rencontrer dans une salle.
    public Data[] MuralMould;
    public Data[] groundMould;
    public Data[] CeilingMould;

    // Les flags pour le point d'accroche 
    private string Mural = "Wall";
    private string Sol = "Floor";
    private string Plafond = "Roof";


    void Start()
    {
        Initialize();
    }

    /// <summary>
    ///  Placement Random d'objet dans la salle.
    /// </summary>
    private void Initialize()
    {
        // Only the host decides what spawns; Network.Instantiate then creates the props on every
        // client, so clients must not run this.
        if (Network.isServer)
        {
            Vector3 localScale;

            // Verification de ce qu'il y a dans la salle.
            for (int i = 0; i < transform.childCount; i++)
            {
                // le point d'accroche.
                PointAccroche = transform.GetChild(i);

                // on verifie ce qu'il y a dans le point d'accroche, pour savoir ou on doit faire spawn un objet de la meme categorie.
                if (PointAccroche.CompareTag(Mural) && MuralMould.Length > 0)
                {
                    // on tire au sort l'objet qu'on veut faire spawn.
                    int index = Random.Range(0, MuralMould.Length + (m_bForceSpawn ? 0 : 1));
                    // Without forced spawn the range has one extra slot meaning "leave empty":
                    // with 3 prefabs each anchor stays empty one time in four.
                    if (index < MuralMould.Length)
                    {
                        // Empty array entries or entries without a prefab simply skip this anchor.
                        if (MuralMould[index] != null && MuralMould[index].m_transform) { 
                            // on instancie le gameObject, en prenant comme reference le point d'accroche.
                            Transform transformTmp = Network.Instantiate(MuralMould[index].m_transform, PointAccroche.position, PointAccroche.rotation * MuralMould[index].m_transform.rotation, 0) as Transform;

                            // on parent l'objet avec le point d'accroche.
                            transformTmp.parent = PointAccroche;

                            // on applique le scale sur l'objet.
                            localScale.x = MuralMould[index].ApplyOnX ? Random.Range(MuralMould[index].Scale_Min * 100, MuralMould[index].Scale_Max * 100) / 100 : 1;
                            localScale.y = MuralMould[index].ApplyOnY ? Random.Range(MuralMould[index].Scale_Min * 100, MuralMould[index].Scale_Max * 100) / 100 : 1;
                            localScale.z = MuralMould[index].ApplyOnZ ? Random.Range(MuralMould[index].Scale_Min * 100, MuralMould[index].Scale_Max * 100) / 100 : 1;
                            // The drawn size is assigned; a disabled axis keeps size 1.
                            transformTmp.localScale = localScale;
                        }
                    }

                }
                else if (PointAccroche.CompareTag(Sol) && groundMould.Length > 0)
                {
                    int index = Random.Range(0, groundMould.Length + (m_bForceSpawn ? 0 : 1));
                    if (index < groundMould.Length)
                    {
                        if (groundMould[index] != null && groundMould[index].m_transform) { 
                        Transform transformTmp = Network.Instantiate(groundMould[index].m_transform, PointAccroche.position, PointAccroche.rotation * groundMould[index].m_transform.rotation, 0) as Transform;

                        transformTmp.parent = PointAccroche;
                        
                        // on applique le scale sur l'objet.
                        localScale.x = groundMould[index].ApplyOnX ? Random.Range(groundMould[index].Scale_Min * 100, groundMould[index].Scale_Max * 100) / 100 : 1;
                        localScale.y = groundMould[index].ApplyOnY ? Random.Range(groundMould[index].Scale_Min * 100, groundMould[index].Scale_Max * 100) / 100 : 1;
                        localScale.z = groundMould[index].ApplyOnZ ? Random.Range(groundMould[index].Scale_Min * 100, groundMould[index].Scale_Max * 100) / 100 : 1;
                        transformTmp.localScale = localScale;
                        }
                    }
                }
                else if (PointAccroche.CompareTag(Plafond) && CeilingMould.Length > 0)
                {
                    int index = Random.Range(0, CeilingMould.Length + (m_bForceSpawn ? 0 : 1));
                    if (index < CeilingMould.Length)
                    {
                        if (CeilingMould[index] != null && CeilingMould[index].m_transform) { 
                        Transform transformTmp = Network.Instantiate(CeilingMould[index].m_transform, PointAccroche.position, PointAccroche.rotation * CeilingMould[index].m_transform.rotation, 0) as Transform;

                        transformTmp.parent = PointAccroche;
                        

                        localScale.x = CeilingMould[index].ApplyOnX ? Random.Range(CeilingMould[index].Scale_Min * 100, CeilingMould[index].Scale_Max * 100) / 100 : 1;
                        localScale.y = CeilingMould[index].ApplyOnY ? Random.Range(CeilingMould[index].Scale_Min * 100, CeilingMould[index].Scale_Max * 100) / 100 : 1;
                        localScale.z = CeilingMould[index].ApplyOnZ ? Random.Range(CeilingMould[index].Scale_Min * 100, CeilingMould[index].Scale_Max * 100) / 100 : 1;
                        transformTmp.localScale = localScale;
                        }
                    }
                }
            }
        }
    }

}
