/*
 * Runs a wave-based battle as a field buff. OnAttach parses the level parameters into LevelInfo,
 * OnSpawnUnitPhase rebuilds team rosters, spawns Player1 at formation markers and starts the first
 * wave. OnUnitSpawn records wave unit ids in waveUnits; OnUnitDead removes them and queues the
 * next wave once none are left. Win and loss come from an OnDeadAction status, from running past
 * the last wave, or from no Player1 units remaining. SpawnNextWave places each wave unit in its
 * area, spawns it hidden and hands the views to WaitAnim.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using CMath;

public class CB_FieldBuff_Wave : CB_FieldBuff_General
{
	public const string BuffClassName = "Wave";

	#region Param & UI

	/// <summary>
	/// One spawn entry of a wave; Param keeps the raw CSON for that entry and is filled in by
	/// OnAttach rather than by deserialization.
	/// </summary>
	public class WaveUnitInfo
	{
		public string Id;
		[CSONSerialization("Team")] public EB_Team Team = EB_Team.Enemy;
		public CB_UnitView.BehaviourType Behaviour;
		public string LocationId;
		[IgnoreInCSONSerialization] public CSON Param;
		public int Level;
	}

	public class WaveInfo
	{
		[CSONSerialization("Units")] public WaveUnitInfo[] Units;
		/// <summary>
		/// Both fields carry the "Units" key; OnAttach rebuilds Units from UnitsParam, so
		/// UnitsParam is the list the code relies on.
		/// </summary>
		[CSONSerialization("Units")] public CSON[] UnitsParam;
	}

	public class TeamUnitInfo
	{
		[CSONSerialization("Id")] public string Id;
		[CSONSerialization("Team")] public EB_Team Team = EB_Team.Player1;
		/// <summary>
		/// These action ids become the unit's m_card list in OnSpawnUnitPhase.
		/// </summary>
		[CSONSerialization("Actions")] public string[] action = new string[0];
		[CSONSerialization("Level")] public int Level = 0;
	}

	public class TeamInfo
	{
		public TeamUnitInfo[] Units = new TeamUnitInfo[0];
	}

	public class LevelInfo
	{
		public WaveInfo[] Wave;
		public TeamInfo Team = new TeamInfo();
	}

	#endregion

	#region Level Query Function
	//==========================================================================
	//=================================V Override V=============================
	//==========================================================================
	public override string GetBuffClassName()
	{
		return BuffClassName;
	}

	protected override void OnAttach()
	{
		base.OnAttach();

		levelInfo = CSON.FromCSON<LevelInfo>(fieldBuffData.m_param);
		for (int i = 0; i < levelInfo.Wave.Length; ++i)
		{
			WaveInfo wave = levelInfo.Wave[i];

			// Units is rebuilt so each entry also keeps its raw CSON in Param, which SpawnNextWave
			// passes as both behaviour and unit parameters.
			wave.Units = new WaveUnitInfo[wave.UnitsParam.Length];

			for (int j = 0; j < wave.UnitsParam.Length; ++j)
			{
				wave.Units[j] = CSON.FromCSON<WaveUnitInfo>(wave.UnitsParam[j]);
				wave.Units[j].Param = wave.UnitsParam[j];
			}
		}
	}

	protected override void OnUnitDead(CB_UnitObject unitObject)
	{
		// Any unit not on Player1 drops rewards, whatever its team.
		if (unitObject.m_team != EB_Team.Player1)
		{
			CB_RewardBox.AddRewardItemsToRewardBox(unitObject);
		}

		CSON.Element onDeadAction = unitObject.GetStatus("OnDeadAction");
		// An explicit OnDeadAction outcome ends the handler before wave tracking and the lose
		// check.
		if (onDeadAction.ElementType == CSON.Element.EElementType.STRING && onDeadAction.String == "PlayerWin")
		{
			Win();
			return;
		}
		else if (onDeadAction.ElementType == CSON.Element.EElementType.STRING && onDeadAction.String == "PlayerLose")
		{
			Lose();
			return;
		}

		if (waveUnits.Contains(unitObject.m_id))
		{
			waveUnits.Remove(unitObject.m_id);

			// Last tracked unit of the wave is gone: ActionNumber is raised and the next wave is
			// queued.
			if (waveUnits.Count == 0)
			{
				CB_Coroutine_Utility.ActionNumber += 1;
				CB_Coroutine_Utility.Next(SpawnNextWave());
			}
		}

		{
			// Runs after wave tracking on each death not already settled above; with no Player1
			// unit left among active targetable units, the level is lost.
			int activePlayerUnitsCount = 0;
			CB_UnitObject[] activeTargetableUnits = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
			for (int i = 0; i < activeTargetableUnits.Length; ++i)
			{
				if (activeTargetableUnits[i].m_team == EB_Team.Player1)
				{
					++activePlayerUnitsCount;
				}
			}

			if (activePlayerUnitsCount <= 0)
			{
				Lose();
			}
		}
	}

	protected override void OnSpawnUnitPhase()
	{
		// First pass leaves each team named in the level with an empty roster, so the second pass
		// appends units in listed order; a team named twice is just cleared twice.
		for (int j = 0; j < levelInfo.Team.Units.Length; ++j)
		{
			TeamUnitInfo ui = levelInfo.Team.Units[j];

			if (CSingleton<CB_Manager>.Instance.TrueWorldData.m_teamStatus.ContainsKey(ui.Team))
			{
				CSingleton<CB_Manager>.Instance.TrueWorldData.m_teamStatus[ui.Team].teamData.m_unit.Clear();
			}
			else
			{
				CSingleton<CB_Manager>.Instance.TrueWorldData.m_teamStatus[ui.Team] = new CB_TeamStatus();
			}
		}

		for (int j = 0; j < levelInfo.Team.Units.Length; ++j)
		{
			TeamUnitInfo ui = levelInfo.Team.Units[j];

			CB_TeamUnitData teamUnitData = new CB_TeamUnitData();
			teamUnitData.m_unitId = ui.Id;
			teamUnitData.m_level = ui.Level;
			teamUnitData.m_card = new List<string>(ui.action);

			CSingleton<CB_Manager>.Instance.TrueWorldData.m_teamStatus[ui.Team].teamData.m_unit.Add(teamUnitData);
		}

		// Formation set id comes from the "FormationSet" parameter, defaulting to "1".
		var markers = CSingleton<CBS_Manager>.Instance.GetFormationSet(fieldBuffData.m_param.GetString("FormationSet", "1"));
		foreach (var marker in markers.m_unitMarkers)
		{
			if (marker.m_markerType == EBS_MarkerType.UNIT && marker.m_team == EB_Team.Player1)
			{
				CB_TeamStatus teamStatus = CSingleton<CB_Manager>.Instance.TrueWorldData.m_teamStatus[marker.m_team];

				string unitId = string.Empty;
				int Level = 1;
				// The marker's unit index picks a roster entry; an index out of range spawns with
				// an empty id and level 1.
				if (marker.m_sceneUnitData.m_unitIndex >= 0 && marker.m_sceneUnitData.m_unitIndex < teamStatus.teamData.m_unit.Count)
				{
					unitId = teamStatus.teamData.m_unit[marker.m_sceneUnitData.m_unitIndex].m_unitId;
					Level = teamStatus.teamData.m_unit[marker.m_sceneUnitData.m_unitIndex].m_level;
				}

				CB_Manager.SpawnUnitParameter spawnparam = new CB_Manager.SpawnUnitParameter()
				{
					unitId = unitId,
					position = marker.m_position,
					rotation = marker.m_rotation,
					team = marker.m_team,
					teamIndex = marker.m_sceneUnitData.m_unitIndex,
					behaviour = marker.m_sceneUnitData.m_behaviourType,
					behaviourParam = marker.m_sceneUnitData.m_behaviourParam,
					level = Level
				};

				CSingleton<CB_Manager>.Instance.SpawnUnit(spawnparam);
			}
		}

		// waveNumber starts at -1, so this first call spawns wave index 0.
		CB_Coroutine.StartNewCoroutine(SpawnNextWave());
	}

	protected override void OnUnitSpawn(CB_UnitObject spawnunit)
	{
		// Duplicate ids are ignored; a unit counts toward the wave unless its WaveUnit status is a
		// boolean false, so a missing status counts too.
		if (!waveUnits.Contains(spawnunit.m_id))
		{
			CSON.Element statau = spawnunit.GetStatus("WaveUnit");
			if (statau.ElementType != CSON.Element.EElementType.BOOLEAN || statau.Boolean)
				waveUnits.Add(spawnunit.m_id);
		}
	}

	private IEnumerator SpawnNextWave()
	{
		++waveNumber;

		CB_UnitObject[] activeUnits = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;

		WaveInfo[] waves = levelInfo.Wave;

		// With 3 waves, clearing the third raises waveNumber to 3 and wins.
		if (waveNumber >= waves.Length)
		{
			Win();
			yield break;
		}

		// Clearing here drops ids recorded before this wave, such as Player1 units spawned at
		// formation markers.
		waveUnits.Clear();

		// One random active unit is chosen; every unit of this wave is turned to face it.
		CB_UnitObject target = activeUnits[UnityEngine.Random.Range(0, activeUnits.Length)];
		CGridVector targetPosistion = target.m_position;

		List<CB_UnitView> spawneduv = new List<CB_UnitView>();

		foreach (var unit in waves[waveNumber].Units)
		{
			CGridVector position = new CGridVector();
			CRotation rotation = new CRotation();

			var area = CSingleton<CBS_Manager>.Instance.m_fieldMarker.GetAreaById(unit.LocationId);

			bool positionFound = false;
			// Up to 31 tries; inside an OBB area the offset stays within half its size on each
			// axis, other areas use an offset of about 10 units.
			for (int j = 0; j <= 30; ++j)
			{
				if (area.AreaType == CBS_FieldAreaData.EAreaType.OBB)
				{
					CBS_FieldAreaData_OBB areaa = (CBS_FieldAreaData_OBB)area;
					position.x.unit = area.Position.x.unit + UnityEngine.Random.Range(areaa.Size.x.unit / 2, -areaa.Size.x.unit / 2);
					position.y.unit = area.Position.y.unit + UnityEngine.Random.Range(areaa.Size.y.unit / 2, -areaa.Size.y.unit / 2);
				}
				else
				{
					position.x.unit = area.Position.x.unit + UnityEngine.Random.Range(10, -10);
					position.y.unit = area.Position.y.unit + UnityEngine.Random.Range(10, -10);
				}
				var unitData = CDatabase.getUnitData(unit.Id);
				// Without unit data the first sampled position is taken without a collision test.
				if (unitData == null)
				{
					positionFound = true;
					break;
				}
				if (!CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(0, position, unitData.m_radius.unit))
				{
					positionFound = true;
					break;
				}
			}

			// No free position after all tries: this unit is left out of the wave.
			if (!positionFound)
			{
				continue;
			}

			CB_UnitView.BehaviourType behaviourType = unit.Behaviour;

			rotation = CRotation.LookAt(position, target.m_position);
			// Adds up to one degree of random turn so units don't face the target exactly alike.
			rotation.degree += UnityEngine.Random.Range(1f, -1f);

			CB_Manager.SpawnUnitParameter spawnParameter = new CB_Manager.SpawnUnitParameter()
			{
				unitId = unit.Id,
				position = position,
				rotation = rotation,
				team = unit.Team,
				behaviour = behaviourType,
				behaviourParam = unit.Param,
				unitParam = unit.Param,
				level = unit.Level
			};

			int spawnedid = CSingleton<CB_Manager>.Instance.SpawnUnit(spawnParameter);
			var uv = CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(spawnedid).unitView;
			// Views stay hidden until WaitAnim plays their spawn animation.
			uv.gameObject.SetActive(false);
			spawneduv.Add(uv);
		}

		CB_Coroutine_Utility.Next(WaitAnim(spawneduv));

		// Shown 1-based: waveNumber 0 of 3 waves reads "Wave 1 / 3".
		CSingleton<CBUI_Menu>.Instance.SetProgress("Wave " + (waveNumber + 1) + " / " + levelInfo.Wave.Length);

		CSON customMessage = new CSON();
		// The message carries the 1-based wave number under the "Wave" key.
		customMessage[BuffClassName].Int = waveNumber + 1;
		yield return CB_Coroutine.StartNewCoroutine(CSingleton<CB_Manager>.Instance.SendCustomMessage("WaveChange", customMessage));
	}

	IEnumerator WaitAnim(List<CB_UnitView> uvs)
	{
		yield return CB_Coroutine.StartNewCoroutine(WaitSpawnUnitAnim(uvs));
		// After the spawn animation finishes, the wave banner shows the same 1-based count.
		CSingleton<CBUI_Manager>.Instance.reference.Wave.ShowWave(waveNumber + 1, levelInfo.Wave.Length);
	}

	//==========================================================================
	//=================================^ Override ^=============================
	//==========================================================================

	#endregion

	private LevelInfo levelInfo;
	/// <summary>
	/// -1 so the first SpawnNextWave call lands on index 0.
	/// </summary>
	private int waveNumber = -1;
	private bool showedTutorl = false;
	/// <summary>
	/// Ids of units whose deaths count toward clearing the current wave.
	/// </summary>
	private List<int> waveUnits = new List<int>();
}
