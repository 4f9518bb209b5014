/*
 * Drives random typewriter key presses. Start collects the C4CharacterLotteryTypingButton
 * components among its children and starts an endless loop. Every 0.05 s while shouldType is true,
 * the loop asks one random button for a 0.15 s press with displacement -0.5; a button already
 * pressing ignores the request.
 */
using UnityEngine;
using System.Collections;

public class C4CharacterLotteryTypingButtonManager : CSingleton<C4CharacterLotteryTypingButtonManager>
{
    private C4CharacterLotteryTypingButton[] allTypingButtons;

    [System.NonSerialized]
    public bool shouldType = false;

    public AnimationCurve typeCurve;

    // Use this for initialization
    void Start()
    {
        allTypingButtons = GetComponentsInChildren<C4CharacterLotteryTypingButton>();
        StartCoroutine(typing());
    }

    private IEnumerator typing()
    {
        while (true)
        {
            if (shouldType)
            {
                // The integer Random.Range excludes its upper bound, giving an index from 0 to
                // Length-1. With no buttons found, Length is 0 and the indexing throws.
                int pick = Random.Range(0, allTypingButtons.Length);
                allTypingButtons[pick].TypeOnce(
                    0.15f,
                    typeCurve,
                    -0.5f
                    );
            }
            yield return new WaitForSeconds(0.05f);
        }
    }
}
