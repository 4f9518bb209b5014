/*
 * Serialized description of a scene unit, plus a component that places a marker with team, type,
 * grid position and rotation.
 */
using UnityEngine;
using System;

[Serializable]
public class CBS_SceneUnitData
{
	public int m_unitIndex;
	public string m_unitAssetID;
	public CB_UnitView.BehaviourType m_behaviourType;
	public CSON m_behaviourParam;
}

[ExecuteInEditMode]
public class CBS_Marker : MonoBehaviour
{
	public EB_Team m_team;
	public EBS_MarkerType m_markerType;

	public CMath.CGridVector m_position;
	public CRotation m_rotation;

	public CBS_SceneUnitData m_sceneUnitData;

	void Start()
	{
		

	}

}
