/*
 * Picks one entry of the RandomBuff array at random and attaches that entry's Buff array to its
 * unit.
 */
using System;

using UnityEngine;


public class CB_Buff_Random : CB_Buff_General
{
	public const string BuffClassName = "Random";
	public override string GetBuffClassName()
	{
		return BuffClassName;
	}
	protected override void OnAttach()
	{
		base.OnAttach();
		var randomBuff = buffData.m_param.GetArray("RandomBuff");
		// Range with int bounds excludes the upper one: Count 3 gives index 0, 1 or 2.
		var randomNode = UnityEngine.Random.Range(0, randomBuff.Count);
		AttachBuffToTargets(unitObject, randomBuff[randomNode].Object["Buff"].Array, null);
	}
	public override CIcon GetIcon()
	{
		return null;
	}
}
