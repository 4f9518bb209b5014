/*
 * Makes every status read of its unit's Active key return Inactive.
 */
using System;

using UnityEngine;


public class CB_Buff_UnitInactive : CB_Buff_General
{
	public override string GetBuffClassName()
	{
		return "UnitInactive";
	}

	protected override void OnGetStatus(CSON.Element output)
	{
		if (output.Key == "Active")
		{
			output.String = "Inactive";
		}
	}
}
