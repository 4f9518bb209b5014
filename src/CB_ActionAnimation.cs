/*
 * Abstract MonoBehaviour base whose coroutine animates one unit's action, given targets, damage
 * info and turn data before and after.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public abstract class CB_ActionAnimation : MonoBehaviour {
    public abstract IEnumerator DoAnimation (int unitId, List<int> targetIds, Dictionary<int, List<CB_DamageInfo>> damageInfos, CB_ActionNode actionNode, CB_TurnData before, CB_TurnData after);
}
