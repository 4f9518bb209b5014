/*
 * Scene-wide singleton that forwards placement and path checks to its field marker and keeps named
 * formation sets of unit markers. ExecuteInEditMode makes it run in the editor as well as in play.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CB_WaveInfo
{
	public List<CBS_SceneUnitData> m_units = new List<CBS_SceneUnitData>();
}

[Serializable]
public class CB_FormationSet
{
	public string name;
	public List<CBS_Marker> m_unitMarkers = new List<CBS_Marker>();
}

[ExecuteInEditMode]
public class CBS_Manager : CSingleton<CBS_Manager>
{
	public CBS_FieldMarker m_fieldMarker;

	public  List<CB_FormationSet> formation = new List<CB_FormationSet> ();

	private void Start()
	{
		
	}

	/// <summary>
	/// Pure pass-through, so m_fieldMarker must be assigned before any query.
	/// </summary>
	public bool LocationAvailable(CMath.CGridVector location, CMath.CGridUnit radius)
	{
		return m_fieldMarker.LocationAvaliable(location, radius);
	}

	public bool PassingLocationAvaliable(CMath.CGridVector point1, CMath.CGridVector point2)
	{
		return m_fieldMarker.PassingLocationAvaliable(point1, point2);
	}


	/// <summary>
	/// An unknown name falls back to the first set, and an empty list throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public CB_FormationSet GetFormationSet(string name) 
	{
		for (int i = 0; i < formation.Count; i++) 
		{
			if (formation [i].name == name)
				return formation [i];
		}

		return formation [0];
	}

	public bool PosistionAvailable(Vector3 pos, float radius)
	{
		return true;
	}
}
