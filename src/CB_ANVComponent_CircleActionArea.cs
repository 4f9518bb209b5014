/*
 * Shows a circular area marker: a circle mesh sized by SetSize, a ring of line markers spinning
 * around it, and a part that turns with the camera's heading. SetTeam swaps the renderer material
 * and toggles the friendly and enemy objects. Until SetSize runs, the spin uses the default _size
 * of 0.1.
 */
using UnityEngine;

public class CB_ANVComponent_CircleActionArea : MonoBehaviour
{

    public MeshRenderer meshRend;

    public CGeo2D_Cricle m_circleMesh;

    public Transform m_faceCamera;
    public Transform m_lineParents;
    public Transform[] m_lines;

    /// <summary>
    /// Both the spin speed in Update and the marker layout depend on this.
    /// </summary>
    private float _size = 0.1f;

    public Material materialsFriendly;
    public Material materialsEnemy;

    public GameObject[] FriendlyGO;
    public GameObject[] EnemyGO;

    void Start()
    {
        // Copies the main camera's rotation, then zeroes the local X angle so the part follows the
        // camera's heading without tilting.
        if (m_faceCamera != null)
        {
            m_faceCamera.rotation = CSingleton<CB_Camera>.Instance.mainCamera.transform.rotation;

            var away = m_faceCamera.localEulerAngles;
            away.x = 0;
            m_faceCamera.localEulerAngles = away;
        }
    }

    void Update()
    {
        if (m_faceCamera != null)
        {
            m_faceCamera.rotation = CSingleton<CB_Camera>.Instance.mainCamera.transform.rotation;

            var away = m_faceCamera.localEulerAngles;
            away.x = 0;
            m_faceCamera.localEulerAngles = away;
        }
        if (m_lineParents != null)
        {
            // Spin speed is inversely proportional to size: -3/_size degrees per second, for
            // example -1.5 per second at size 2.
            m_lineParents.Rotate(0, (-3 / _size) * Time.deltaTime, 0);
        }
    }

    public void SetSize(float size)
    {
        _size = size;

        // The circle is drawn 10% larger than the given size.
        m_circleMesh.Init(size * 1.1f, size * 1.1f, 1, Color.white);

        for (int i = 0; i < m_lines.Length; i++)
        {
            // Markers sit at 30° steps (12 per turn) on a radius of 1.05 × size. Each is turned to
            // its own angle and scaled to half the size, with zero Y scale.
            var degree = i * 360f / 12f;
            var radius = (degree / 180f) * 3.1415927f;

            m_lines[i].localEulerAngles = new Vector3(0, degree, 0);
            m_lines[i].localPosition = new Vector3(size * Mathf.Sin(radius) * 1.05f, 0, size * Mathf.Cos(radius) * 1.05f);
            m_lines[i].localScale = new Vector3(size / 2, 0, size / 2);
        }
    }

    /// <summary>
    /// Player1 gets the friendly material and objects; every other team gets the enemy set.
    /// </summary>
    public void SetTeam(EB_Team team)
    {
		if(team == EB_Team.Player1)
		{
            meshRend.material = materialsFriendly;            
            for (int i = 0; i < FriendlyGO.Length; i++)
            {
                FriendlyGO[i].SetActive(true);
            }
            for (int i = 0; i < EnemyGO.Length; i++)
            {
                EnemyGO[i].SetActive(false);
            }
        }
		else
		{
            meshRend.material = materialsEnemy;
            for (int i = 0; i < FriendlyGO.Length; i++)
            {
                FriendlyGO[i].SetActive(false);
            }
            for (int i = 0; i < EnemyGO.Length; i++)
            {
                EnemyGO[i].SetActive(true);
            }
        }
    }
}
