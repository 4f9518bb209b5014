/*
 * Empty behaviour whose Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CL_LotteryList : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}
