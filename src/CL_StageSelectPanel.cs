/*
 * Empty MonoBehaviour whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class CL_StageSelectPanel : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
