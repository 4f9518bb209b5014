/*
 * Plays a unit's voice lines on battle events such as ultimates, turn starts, attacks, heals,
 * kills, damage taken and death. Events queue PlayVoice, which starts a separate coroutine to wait
 * if needed and pick a random soundboard clip for the id. The fields keep the last clip, id and
 * end time to limit repeats and overlaps. An action whose data sets PlayVoice to false silences
 * its own lines.
 */
using System.Collections;
using System.Collections.Generic;
using IxriTro.Discription.Standard;
using UnityEngine;

public class CB_Buff_Voice : CB_Buff
{
	private CB_ActionData.EActionCategory lastActionType;

	private CB_ActionNode lastActionNode;

	/// <summary>
	/// Starts far in the past so the first turn start always passes the 12-second throttle.
	/// </summary>
	private float lastPlayTurnStartTime = -99f;

	private AudioClip _lastPlayAudioClip;

	private string _lastPlayAudioID;

	/// <summary>
	/// Game time at which the last played clip ends.
	/// </summary>
	private float nextSafeToPlayCvTime;

	public override string GetBuffClassName()
	{
		return "Voice";
	}

	protected override IEnumerator OnBeforeSelfAction(CB_ActionNode actionNode)
	{
		yield return CB_Coroutine.StartNewCoroutine(base.OnBeforeSelfAction(actionNode));
		lastActionNode = actionNode;
		// Returning here leaves lastActionType from the previous action unchanged.
		if (actionNode.actionContainer.m_actionData.m_param.ContainsKey("PlayVoice") && !actionNode.actionContainer.m_actionData.m_param.GetBoolean("PlayVoice", defaultValue: true))
		{
			yield break;
		}
		CActionReader.CActionNodeInfo cActionNodeInfo = CActionReader.ReadActionNodeInfo(unitObject, actionNode);
		if (cActionNodeInfo.ActionType == CB_ActionData.EActionCategory.SKILL)
		{
			CB_Coroutine_Utility.Next(PlayVoice("Char Ultimate"));
		}
		lastActionType = cActionNodeInfo.ActionType;
	}

	protected override IEnumerator OnSelfTurnStart()
	{
		// No turn-start line while the unit channels, nor within 12 seconds of the previous one.
		if (GetBuffCount(unitObject, "Channel") > 0)
		{
			yield break;
		}
		if (Time.time - lastPlayTurnStartTime < 12f)
		{
			yield break;
		}
		lastPlayTurnStartTime = Time.time;
		yield return PlayVoice("Turn Start");
	}

	protected override void OnBeforeDamage(CB_UnitObject target, CB_DamageInfo damageSource)
	{
		// After a skill action, no attack or heal line plays.
		if (lastActionType == CB_ActionData.EActionCategory.SKILL)
		{
			return;
		}
		if (damageSource.source == EB_EffectSource.CARD && (damageSource.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE || damageSource.damage.damageType == EB_DamageType.MAGICAL_DAMAGE))
		{
			// A silenced action returns from the whole method, so the heal check below is skipped
			// too.
			if (lastActionNode != null && lastActionNode.actionContainer.m_actionData.m_param.ContainsKey("PlayVoice") && !lastActionNode.actionContainer.m_actionData.m_param.GetBoolean("PlayVoice", defaultValue: true))
			{
				return;
			}
			CB_Coroutine_Utility.Next(PlayVoice("Attack"));
		}
		// The heal line plays only for card heal or typeless effects on a unit of the holder's own
		// team.
		if (damageSource.source != EB_EffectSource.CARD || (damageSource.damage.damageType != EB_DamageType.HEAL && damageSource.damage.damageType != EB_DamageType.NONE) || target.m_team != unitObject.m_team)
		{
			return;
		}
		if (lastActionNode != null && lastActionNode.actionContainer.m_actionData.m_param.ContainsKey("PlayVoice") && !lastActionNode.actionContainer.m_actionData.m_param.GetBoolean("PlayVoice", defaultValue: true))
		{
			return;
		}
		CB_Coroutine_Utility.Next(PlayVoice("Heal"));
	}

	protected override void OnAfterDamage(CB_UnitObject target, CB_DamageInfo damageSource)
	{
		if (damageSource.source == EB_EffectSource.CARD && target.GetStatus("Health").String == "Dead" && Random.value > 0.5f)
		{
			CB_Coroutine_Utility.Next(PlayVoice("Target Dead", 0.25f, waitUntilCurrentCVFinish: true));
		}
	}

	protected override void OnAfterBeingDamage(CB_UnitObject damager, CB_DamageInfo damageSource)
	{
		if (damageSource.source == EB_EffectSource.CARD && damageSource.damage.damage > 0 && (damageSource.damage.damageType == EB_DamageType.NONE || damageSource.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE || damageSource.damage.damageType == EB_DamageType.MAGICAL_DAMAGE) && unitObject.GetStatus("Health").String == "Healthy")
		{
			CB_Coroutine_Utility.Next(PlayVoice("Damage"));
		}
	}

	protected override void OnAfterUnitDead()
	{
		// The death voice goes straight to the global audio manager, outside the clip history and
		// timing used by other lines.
		CB_Coroutine_Utility.Next(PlayVoiceDead());
	}

	private IEnumerator PlayVoice(string id, float delayInSecond = 0f, bool waitUntilCurrentCVFinish = false)
	{
		// The real work runs as its own coroutine, so the caller resumes after one frame without
		// waiting for any delay.
		CB_Coroutine.StartNewCoroutine(internalActualWaitAndPlayVoice(id, delayInSecond, waitUntilCurrentCVFinish));
		yield return null;
	}

	private IEnumerator internalActualWaitAndPlayVoice(string id, float delayInSecond = 0f, bool waitUntilCurrentCVFinish = false)
	{
		if (delayInSecond > 0f)
		{
			yield return new WaitForSeconds(delayInSecond);
		}
		// Waiting applies only when the new id differs from the last one; the same id is handled
		// by the overlap check below.
		if (waitUntilCurrentCVFinish && _lastPlayAudioID != id)
		{
			yield return new WaitForSeconds(nextSafeToPlayCvTime - Time.time);
		}
		CB_UnitView unitView = unitObject.unitView;
		CB_UnitSoundboard sb = unitView.UnitAsset.SoundBoard;
		AudioClip targetClip;
		List<CB_UnitSoundboard.SoundboardData> allClipOfTargetID = sb.GetAllClipById(id);
		if (allClipOfTargetID.Count == 0)
		{
			yield break;
		}
		// When another clip is available the last one played is never picked twice in a row.
		do
		{
			targetClip = allClipOfTargetID[Random.Range(0, allClipOfTargetID.Count)].Audio;
		}
		while (allClipOfTargetID.Count > 1 && targetClip == _lastPlayAudioClip && allClipOfTargetID.Exists(d => d.Audio != _lastPlayAudioClip));
		if (targetClip == null)
		{
			Debug.LogWarning("try play CV of id [" + id + "], by " + unitView.name + "...failed, no clip found. did you assign id with none in soundboard?");
		}
		else
		{
			// A repeat of the same id is dropped if the new clip would end less than 0.25 s after
			// the current one: with the current clip ending at 10 s, the time now 8 s and a new
			// clip 2 s long, the result is 0, so it is skipped.
			if (_lastPlayAudioID == id && Time.time + targetClip.length - nextSafeToPlayCvTime < 0.25f)
			{
				yield break;
			}
			nextSafeToPlayCvTime = Time.time + targetClip.length;
			_lastPlayAudioClip = targetClip;
			_lastPlayAudioID = id;
			unitView.PlayVoice(targetClip);
		}
	}

	private IEnumerator PlayVoiceDead()
	{
		AudioClip clip = unitObject.unitView.GetVoiceById("Dead");
		CGlobalManager.Instance.AudioManager.PlayVoice(clip);
		yield break;
	}
}
