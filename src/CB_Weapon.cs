using UnityEngine;

public class CB_Weapon : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector; nothing in this class reads it.
    /// </summary>
    public Renderer MeshRenderer;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
