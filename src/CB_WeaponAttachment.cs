using UnityEngine;

public class CB_WeaponAttachment : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector; this class itself never moves or reads it.
    /// </summary>
    public GameObject moveToRoot;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
