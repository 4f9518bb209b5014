using UnityEngine;
using TMPro;

/// <summary>
/// Data holder pairing a class name with the text that shows its deck count.
/// </summary>
public class CBUI_DeckCount_Class : MonoBehaviour
{
    public string Class;
    public TextMeshPro CardCount;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
