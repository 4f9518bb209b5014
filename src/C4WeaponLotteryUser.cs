/*
 * Turns a list of action IDs set in the inspector into lottery results in random order, starts the
 * animation with them and logs when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class C4WeaponLotteryUser : MonoBehaviour
{
    public List<string> allDummyResult;
    
    // Use this for initialization
    void Start () {
        List<C4WeaponLotteryMasterController.SingleLotteryResultInfo> searchPool = new List<C4WeaponLotteryMasterController.SingleLotteryResultInfo>();
        foreach (string dummyResult in allDummyResult) {
            var thisResult = new C4WeaponLotteryMasterController.SingleLotteryResultInfo();
            thisResult.ActionID = dummyResult;
            searchPool.Add(thisResult);
        }
        searchPool = ShuffleList(searchPool);
        CSingleton<C4WeaponLotteryMasterController>.Instance.StartAnimationNow(searchPool.ToArray());
        Debug.Log("Start WeaponLottery animation now");
        // Subscribing after the start is still in time, because the sequence yields at least once
        // before it can finish.
        CSingleton<C4WeaponLotteryMasterController>.Instance.OnFullyFinished += ActionOnLotteryFullyFinished;
    }

    void ActionOnLotteryFullyFinished() {
        Debug.Log("lottery animation finished! show all results & an exit button!");
        Debug.Log("User click exit! can switch scene back to lobby now!");
    }
    
    
    /// <summary>
    /// Moves items out by picking a random remaining index on each pass, giving a random order; the
    /// input list is left empty.
    /// </summary>
    List<E> ShuffleList<E>(List<E> inputList)
    {
        List<E> randomList = new List<E>();

        System.Random r = new System.Random();
        int randomIndex = 0;
        while (inputList.Count > 0)
        {
            randomIndex = r.Next(0, inputList.Count); 
            randomList.Add(inputList[randomIndex]);
            inputList.RemoveAt(randomIndex);
        }

        return randomList;
    }
    
}
