/*
 * Holds the game's data tables as a MonoBehaviour and gives static lookups by id through
 * CGlobalManager.Database. OnEnable loads every table while the static loaded flag is false and
 * empties the action cache. Action lookups go through that cache and return clones; unit and level
 * lookups scan their rows linearly and return null when no id matches; the rest use each
 * database's indexer.
 */
using UnityEngine;
using System.Collections.Generic;

public class CDatabase : MonoBehaviour
{
	public CB_Database_Action ActionDatabse;
	public CB_Database_Unit UnitDatabase;
	public CB_Database_Level LevelDatabase;
	public CB_Database_Buff BuffDatabase;
	public CB_Database_ActionAnimation ActionAnimationDatabase;
	public CB_Database_Item ItemDatabase;
	public CB_Database_Recipe RecipeDatabase;
	public CB_Database_Chapter ChapterDatabase;
	
	private void OnEnable()
	{
		if (!loaded)
		{
			UnitDatabase.Load();
			ActionDatabse.Load();
			LevelDatabase.Load();
			BuffDatabase.Load();
			ActionAnimationDatabase.Load();
			ItemDatabase.Load();
			RecipeDatabase.Load();
			ChapterDatabase.Load();
		}
		// Emptied on each enable so cached action rows from an earlier load are not reused.
		ActionDatas.Clear();
	}
	
	static bool loaded = false;

	private static Dictionary<string, CB_ActionData> ActionDatas = new Dictionary<string, CB_ActionData>();

	public static CB_ActionData getActionData(string id)
	{
		CB_ActionData actionData = null;

		// Hits return a clone, so a caller can change its copy without touching the cached row.
		if (ActionDatas.TryGetValue(id, out actionData))
		{
			return actionData.Clone();
		}

		foreach (CB_ActionData item in CGlobalManager.Database.ActionDatabse.actionData)
		{
			if (item.m_desc.m_id == id)
			{
				// The cache keeps the original row and clones it on each hit; ids that are not
				// found are not cached and are scanned again on every call.
				ActionDatas[id] = item;
				return item.Clone();
			}
		}

		return null;
	}

	public static CB_Database_UnitData getUnitData(string id)
	{
		foreach (CB_Database_UnitData item in CGlobalManager.Database.UnitDatabase.unitData)
		{
			if (item.m_id == id)
			{
				return item;
			}
		}
		return null;
	}

	public static CB_UnitData getUnitDataWithLevel(string id, int level)
	{
		foreach (CB_Database_UnitData item in CGlobalManager.Database.UnitDatabase.unitData)
		{
			if (item.m_id == id)
			{
				CB_UnitData cud = new CB_UnitData();
				// Builds a fresh CB_UnitData holding this row's values for the given level.
				item.GetUnitDataByLevel(level, cud);
				return cud;
			}
		}
		return null;
	}

	public static CB_LevelData getLevelData(string id)
	{
		foreach (CB_LevelData item in CGlobalManager.Database.LevelDatabase.AllRows)
		{
			if (item.m_id == id)
			{
				return item;
			}
		}

		return null;
	}

	/// <summary>
	/// These lookups use the database's indexer, so a missing id gets whatever that indexer
	/// returns.
	/// </summary>
	public static CB_Database_BuffData getBuffData(string id)
	{
		return CGlobalManager.Database.BuffDatabase[id];
	}

	public static CB_Database_ActionAnimationData getActionAnimationData(string id)
	{
		return CGlobalManager.Database.ActionAnimationDatabase[id];
	}

	public static CItemData getItemData(string id)
	{
		return CGlobalManager.Database.ItemDatabase[id];
	}

	public static CRecipeData getRecipe(string id)
	{
		return CGlobalManager.Database.RecipeDatabase[id];
	}

	public class Chapter
	{
		public static CB_ChapterStageData getChapterStageData(string id)
		{
			return CGlobalManager.Database.ChapterDatabase.GetChapterStageData(id);
		}

		public static CB_ChapterData getChapterData(string id)
		{
			return CGlobalManager.Database.ChapterDatabase[id];
		}

		public static List<CB_ChapterData> getAllChapterData()
		{
			return CGlobalManager.Database.ChapterDatabase.AllRows;
		}
	}
}
