/*
 * Test driver that, on Start, builds lottery results from the allDummyResult IDs, gives each a
 * random isNewUnit, shuffles them and hands them to the master controller singleton. It then
 * subscribes a handler to OnFullyFinished that only logs. reloadThisScene waits 1.5 s and reloads
 * the active scene by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class C4CharacterLotteryUser : MonoBehaviour
{
    public List<string> allDummyResult;

    // Use this for initialization
    void Start()
    {
        List<C4CharacterLotteryMasterController.SingleLotteryResultInfo> allResult = new List<C4CharacterLotteryMasterController.SingleLotteryResultInfo>();
        foreach (string id in allDummyResult)
        {
            allResult.Add(new C4CharacterLotteryMasterController.SingleLotteryResultInfo()
            {
                unitID = id,
                isNewUnit = Random.value > 0.5f
            });
        }
        allResult = ShuffleList(allResult);
        CSingleton<C4CharacterLotteryMasterController>.Instance.StartAnimationNow(allResult.ToArray());
        Debug.Log("Start CharacterLottery animation now");

        // Subscribing after starting still catches the event, because the show cannot finish
        // before the player's first click.
        CSingleton<C4CharacterLotteryMasterController>.Instance.OnFullyFinished += ActionOnLotteryFullyFinished;
    }

    private void ActionOnLotteryFullyFinished()
    {
        Debug.Log("lottery animation finished! show all results & an exit button!");
        Debug.Log("User click exit! can switch scene back to lobby now!");
    }

    private IEnumerator reloadThisScene()
    {
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    // random shuffle a list
    List<E> ShuffleList<E>(List<E> inputList)
    {
        List<E> randomList = new List<E>();

        System.Random r = new System.Random();
        int randomIndex = 0;
        while (inputList.Count > 0)
        {
            randomIndex = r.Next(0, inputList.Count); //Choose a random object in the list
            randomList.Add(inputList[randomIndex]); //add it to the new, random list
            inputList.RemoveAt(randomIndex); //remove to avoid duplicates
        }

        return randomList; //return the new random list
    }
}
