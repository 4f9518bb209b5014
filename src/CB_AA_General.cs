/*
 * Setup_AA_General has to run first. It caches the acting unit and the targets from both turn
 * states, resolves the action's animation data, and keeps only SpawnOnPhase sequence prefabs. Each
 * SetTimePhase call stores the phase and runs SpawnSequence. SpawnSequence starts and drops any
 * stored callback sequences bound to that phase, then spawns the matching prefabs at the targets,
 * at the acting unit or at the action position. Spawned instances are scanned for CallbackOnPhase
 * components, which wait in a list until their phase comes. WaitForTimePhase lets other coroutines
 * block until a phase is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for action animations: loads SpawnOnPhase sequences at setup, then spawns them whenever
/// SetTimePhase names their phase.
/// </summary>
public abstract class CB_AA_General : CB_ActionAnimation, IB_AnimationSequenceDriver
{
	public class ActionData
	{
		public class ActionData_Animation
		{
			[CSONSerialization("Sequence")]
			public GameObject[] Sequence;
			[CSONSerialization("ActionAnimationId")]
			public string ActionAnimationId;
		}

		public ActionData_Animation Animation = new ActionData_Animation();
	}

	private int m_unitid;

	private CB_UnitObject unitBefore;

	private CB_UnitObject unitAfter;

	private List<int> m_targetIds;

	private List<CB_UnitObject> targetsBefore = new List<CB_UnitObject>();

	private List<CB_UnitObject> targetsAfter = new List<CB_UnitObject>();

	private CB_ActionNode m_actionNode;

	private CB_TurnData m_beforeTurnData;

	private CB_TurnData m_afterTurnData;

	/// <summary>
	/// Starts at "NONE". SetTimePhase overwrites it, and setup sets "END" when there is nothing to
	/// spawn, so anything waiting for "END" finishes at once.
	/// </summary>
	private string m_timePhaseNow = "NONE";

	/// <summary>
	/// SpawnOnPhase prefabs gathered during setup. They are never removed, so setting the same
	/// phase twice spawns them twice.
	/// </summary>
	private List<CB_AnimationSequence> SequencePrefabs_Data = new List<CB_AnimationSequence>();

	/// <summary>
	/// Damage entries keyed by unit id. Setup replaces this with the caller's dictionary itself,
	/// not a copy.
	/// </summary>
	private Dictionary<int, List<CB_DamageInfo>> unitDamageInfo = new Dictionary<int, List<CB_DamageInfo>>();

	/// <summary>
	/// CallbackOnPhase components found on spawned instances. Each one runs once and is removed
	/// when its phase is set.
	/// </summary>
	private List<CB_AnimationSequence> callbacks = new List<CB_AnimationSequence>();

	public int UnitId
	{
		get
		{
			return m_unitid;
		}
	}

	public CB_UnitObject UnitBefore
	{
		get
		{
			return unitBefore;
		}
	}

	public CB_UnitObject UnitAfter
	{
		get
		{
			return unitAfter;
		}
	}

	public List<int> TargetIds
	{
		get
		{
			return m_targetIds;
		}
	}

	public List<CB_UnitObject> TargetsBefore
	{
		get
		{
			return targetsBefore;
		}
	}

	public List<CB_UnitObject> TargetsAfter
	{
		get
		{
			return targetsAfter;
		}
	}

	public CB_ActionNode ActionNode
	{
		get
		{
			return m_actionNode;
		}
	}

	public CB_TurnData BeforeTurnData
	{
		get
		{
			return m_beforeTurnData;
		}
	}

	public CB_TurnData AfterTurnData
	{
		get
		{
			return m_afterTurnData;
		}
	}

	public string TimePhaseNow
	{
		get
		{
			return m_timePhaseNow;
		}
	}

	/// <summary>
	/// Follows ActionAnimationId links. While the current Animation names an id, that database
	/// entry's data replaces Animation. The loop stops on an empty id or a missing entry, keeping
	/// the last Animation loaded. Example: A loads data naming B, and B's data has an empty id, so
	/// the result is B's Sequence.
	/// </summary>
	public static ActionData LoadActionAnimationData(CSON cson)
	{
		ActionData actionData = CSON.FromCSON<ActionData>(cson);
		while (!string.IsNullOrEmpty(actionData.Animation.ActionAnimationId))
		{
			CB_Database_ActionAnimationData actionAnimationData = CDatabase.getActionAnimationData(actionData.Animation.ActionAnimationId);
			if (actionAnimationData == null)
			{
				break;
			}
			actionData.Animation = CSON.FromCSON<ActionData.ActionData_Animation>(actionAnimationData.m_ActionAnimationData);
		}
		return actionData;
	}

	protected IEnumerator Setup_AA_General(int unitId, List<int> targetIds, Dictionary<int, List<CB_DamageInfo>> damageInfos, CB_ActionNode actionNode, CB_TurnData before, CB_TurnData after)
	{
		m_unitid = unitId;
		// The target id list is copied, so later changes to the caller's list do not affect this
		// animation.
		m_targetIds = new List<int>(targetIds);
		m_actionNode = actionNode;
		m_beforeTurnData = before;
		m_afterTurnData = after;
		unitDamageInfo = damageInfos;
		// Unit objects are looked up in both the before and after world states, so sequences can
		// use either one.
		unitBefore = m_beforeTurnData.m_worldData.GetUnitObject(unitId);
		unitAfter = m_afterTurnData.m_worldData.GetUnitObject(unitId);
		targetsBefore = targetIds.ConvertAll(delegate(int id)
		{
			return m_beforeTurnData.m_worldData.GetUnitObject(id);
		});
		targetsAfter = targetIds.ConvertAll(delegate(int id)
		{
			return m_afterTurnData.m_worldData.GetUnitObject(id);
		});
		ActionData actionData = LoadActionAnimationData(m_actionNode.actionContainer.m_actionData.m_param);
		// Sets the phase to "END" when no sequence is given, like the empty-list case below.
		if (actionData == null || actionData.Animation == null || actionData.Animation.Sequence == null)
		{
			m_timePhaseNow = "END";
			yield break;
		}
		for (int i = 0; i < actionData.Animation.Sequence.Length; i++)
		{
			CB_AnimationSequence[] anim_prefabs = CB_AnimationSequenceUtility.LoadAnimationSequence(actionData.Animation.Sequence[i]);
			// Logs an error but carries on; an empty result adds no prefabs.
			if (anim_prefabs.Length == 0)
			{
				Debug.LogError("CB_AA_General_Sequence or CB_AA_General_Sequence_Group not set in Animation Sequence (" + actionNode.actionContainer.m_actionData.m_desc.m_id + ")");
			}
			for (int j = 0; j < anim_prefabs.Length; j++)
			{
				// Only SpawnOnPhase sequences are stored here; CallbackOnPhase ones are collected
				// from spawned instances.
				if (anim_prefabs[j].m_mode == CB_AnimationSequence.Mode.SpawnOnPhase)
				{
					SequencePrefabs_Data.Add(anim_prefabs[j]);
				}
			}
		}
		// With no SpawnOnPhase prefab nothing can ever spawn, so the phase jumps straight to
		// "END".
		if (SequencePrefabs_Data.Count == 0)
		{
			m_timePhaseNow = "END";
		}
	}

	/// <summary>
	/// Without damage numbers it plays a plain hit. Otherwise it uses the unit's first damage entry
	/// and picks the hit or the death animation from its Health status string. A unit with no
	/// entry, or with any other status, plays nothing.
	/// </summary>
	public void PlayUnitDamageAnimation(CB_UnitObject unit, bool showDamageNumber)
	{
		if (!showDamageNumber)
		{
			unit.unitView.reference.animationHelper.PlayDamage(null);
		}
		else if (unitDamageInfo.ContainsKey(unit.m_id))
		{
			CB_DamageInfo damageInfo = unitDamageInfo[unit.m_id][0];
			if (unit.GetStatus("Health").String == "Healthy")
			{
				unit.unitView.reference.animationHelper.PlayDamage(damageInfo);
			}
			else if (unit.GetStatus("Health").String == "Dead")
			{
				unit.unitView.reference.animationHelper.PlayDead(damageInfo);
			}
		}
	}

	/// <summary>
	/// Places the effect at pos with Euler angles rot. Without targets the coroutine ends right
	/// after spawning. With targets and a helper, it starts one damage coroutine per DamageTiming
	/// entry, then waits helper.Length seconds when that is zero or more. The default of -1 skips
	/// the wait.
	/// </summary>
	protected IEnumerator SpawnEffect(GameObject effectToSpawn, Vector3 pos, Vector3 rot, List<int> targets)
	{
		GameObject effect = UnityEngine.Object.Instantiate(effectToSpawn);
		effect.transform.position = pos;
		effect.transform.eulerAngles = rot;
		if (targets == null || targets.Count <= 0)
		{
			yield break;
		}
		CB_AA_General_Helper helper = effect.GetComponent<CB_AA_General_Helper>();
		if (helper != null)
		{
			float[] damageTiming = helper.DamageTiming;
			for (int i = 0; i < damageTiming.Length; i++)
			{
				StartCoroutine(WaitForUnitDamage(helper.showDamageNumbers, damageTiming[i], targets));
			}
			if (helper.Length >= 0f)
			{
				yield return new WaitForSeconds(helper.Length);
			}
		}
	}

	private IEnumerator WaitForUnitDamage(bool showDamage, float t, List<int> targets)
	{
		// Waits t seconds before doing anything, and stops there when showDamage is false.
		yield return new WaitForSeconds(t);
		if (!showDamage)
		{
			yield break;
		}
		for (int j = 0; j < targets.Count; j++)
		{
			CB_UnitObject targetBefore = m_beforeTurnData.m_worldData.GetUnitObject(targets[j]);
			CB_UnitObject targetAfter = m_afterTurnData.m_worldData.GetUnitObject(targets[j]);
		}
	}

	public void SpawnSequence(string timephase)
	{
		// Loops over a copy because matching callbacks are removed from the list inside the loop.
		CB_AnimationSequence[] array = callbacks.ToArray();
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].GetTimePhase() == timephase)
			{
				CB_Coroutine.StartNewCoroutine(array[i].Run(this));
				callbacks.Remove(array[i]);
			}
		}
		for (int j = 0; j < SequencePrefabs_Data.Count; j++)
		{
			if (timephase != SequencePrefabs_Data[j].GetTimePhase())
			{
				continue;
			}
			// ALL_TARGETS spawns one instance per after-state target, so three targets give three
			// instances.
			if (SequencePrefabs_Data[j].m_Position == EAA_Position.ALL_TARGETS)
			{
				for (int k = 0; k < TargetsAfter.Count; k++)
				{
					CheckAndSaveCallback(CB_AnimationSequenceUtility.SpawnSequenceAtUnit(this, TargetsAfter[k], SequencePrefabs_Data[j]));
				}
			}
			else if (SequencePrefabs_Data[j].m_Position == EAA_Position.SELF)
			{
				// SELF spawns on the acting unit's after-state object.
				CheckAndSaveCallback(CB_AnimationSequenceUtility.SpawnSequenceAtUnit(this, unitAfter, SequencePrefabs_Data[j]));
			}
			else if (SequencePrefabs_Data[j].m_Position == EAA_Position.ACTION_POSITION)
			{
				// A position value with no branch here spawns nothing.
				CheckAndSaveCallback(CB_AnimationSequenceUtility.SpawnSequenceAt(this, ActionNode.m_actionPosition, SequencePrefabs_Data[j]));
			}
		}
	}

	private void CheckAndSaveCallback(CB_AnimationSequence asq)
	{
		// GetComponents looks only at the spawned object itself, not its children, so callbacks on
		// child objects are not collected.
		CB_AnimationSequence[] components = asq.GetComponents<CB_AnimationSequence>();
		for (int i = 0; i < components.Length; i++)
		{
			if (components[i].m_mode == CB_AnimationSequence.Mode.CallbackOnPhase)
			{
				callbacks.Add(components[i]);
			}
		}
	}

	private Transform getParts(CB_HierarchyHelper hh, EAA_BodyParts bodyParts)
	{
		// NONE and any value not listed give null.
		switch (bodyParts)
		{
		case EAA_BodyParts.NONE:
			return null;
		case EAA_BodyParts.HEAD:
			return hh.getParts(CB_HierarchyHelper.Part.Head);
		case EAA_BodyParts.LEFT_HAND:
			return hh.getParts(CB_HierarchyHelper.Part.Hand_Left);
		case EAA_BodyParts.RIGHT_HAND:
			return hh.getParts(CB_HierarchyHelper.Part.Hand_Right);
		default:
			return null;
		}
	}

	public void SetTimePhase(string timePhaseNow)
	{
		// Stores the phase, which releases any WaitForTimePhase waiting for it, and then spawns
		// whatever is bound to that phase.
		m_timePhaseNow = timePhaseNow;
		SpawnSequence(timePhaseNow);
	}

	/// <summary>
	/// Checks once per frame end until the phase matches or 10 seconds of level time pass. On
	/// timeout it only logs and returns normally, so callers cannot tell that it timed out.
	/// </summary>
	public IEnumerator WaitForTimePhase(string timePhaseNow)
	{
		float startTime = Time.timeSinceLevelLoad;
		while (m_timePhaseNow != timePhaseNow && Time.timeSinceLevelLoad - startTime < 10f)
		{
			yield return new WaitForEndOfFrame();
		}
		if (Time.timeSinceLevelLoad - startTime >= 10f)
		{
			Debug.Log("Wait End too long");
		}
	}
}
