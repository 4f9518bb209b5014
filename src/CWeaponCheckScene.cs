using System.Collections.Generic;
using UnityEngine;

public class CWeaponCheckScene : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector; this class itself never reads either field.
    /// </summary>
    public Transform[] Types;
    public List<Transform> AllWeapons;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
