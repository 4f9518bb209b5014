/*
 * Fills one entry of a stage list with its name, suggested team level, lock state and up to three
 * earned stars, falling back to the level id when the name is empty. A stage is locked when an
 * unlock rule of the form "Clear|StageID|..." names a stage id that is not an item in the player's
 * inventory. A locked entry drops its main click handler and gives its lock button a localized
 * message naming the required stage. An unlocked entry sends clicks to the callback passed to Set,
 * together with this entry's stage data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CL_StageSelect_StageSelectButton : MonoBehaviour 
{
    public float height;

    [Sirenix.OdinInspector.FoldoutGroup("Reference")]
    public Text StageName;
    [Sirenix.OdinInspector.FoldoutGroup("Reference")]
    public Text TeamLv;


    [Sirenix.OdinInspector.FoldoutGroup("Reference")]
    public Button button;
    [Sirenix.OdinInspector.FoldoutGroup("Reference")]
    public GameObject Locked;
	[Sirenix.OdinInspector.FoldoutGroup("Reference")]
	public Button LockBtn;

	[Sirenix.OdinInspector.FoldoutGroup("Reference")]
    public GameObject[] Stars;




	Action<CB_ChapterStageData> _callback;

	CB_ChapterStageData _stageData;

	void Start () 
    {

	}

	public void Set(CB_ChapterStageData stageData, CB_LevelData levelData, Action<CB_ChapterStageData> callback)
    {
		_callback = callback;

		_stageData = stageData;

        StageName.text = levelData.m_name;

		if (string.IsNullOrEmpty(levelData.m_name))
		{
            StageName.text = levelData.m_id;
		}
        TeamLv.text = stageData.m_teamLevel.ToString();


		/* 
		 * 클리어 : 스테이지 혹은 미션을 클리어
		 * Clear|ChapterStageID
		*/

		// 잠금상태
        bool locked = false;
        if (stageData.m_unlock.Count > 0)
        {
			// Stops at the first unmet rule; rules whose first field is anything other than
			// "Clear" are ignored.
			for (int i = 0; i < stageData.m_unlock.Count && !locked; i++)
			{
                string unlock = stageData.m_unlock[i];
                string[] data = unlock.Split('|');

                if (data.Length > 0)
                {
                    switch (data[0].Trim())
                    {
                        case "Clear":
                            {

                                //data = Clear|StageID|Name|ShowFlag

                                var flag = data[1];//stageid

                                // The rule is met when its stage id is empty or the inventory
                                // holds an item with that id; otherwise the lock button's event is
                                // replaced so a reused entry does not keep listeners from an
                                // earlier Set.
                                if(!string.IsNullOrEmpty( flag) &&
                                   !CGlobalManager.Instance.PlayerInfo.Inventroy.ItemExist(flag))
                                {
                                    //잠금!
                                    locked = true;

					                //해금
					                LockBtn.onClick = new Button.ButtonClickedEvent();
                                    var targetStage = CDatabase.getLevelData(flag);
                                    LockBtn.onClick.AddListener(() =>
									{

                                        var str = CLocalizationManager.GetString("StageTarget","UnlockByClear");

                                        // The "UnlockByClear" template receives the required
                                        // stage's name followed by this entry's own difficulty in
                                        // brackets, for example "Name[HARD]".
                                        str = string.Format( str,targetStage.m_name +"["+ stageData.m_stageLevelName.ToString() + "]");

										CGlobalManager.Instance.UIUtility.MessageBoxOk( str);

									});
                                }
                            }
                            break;
                        
                        default:
                            break;
                    }
                }

			}
        }


		if (locked)
		{
			button.onClick = null;
			Locked.gameObject.SetActive(true);
		}
		else
		{
			Locked.gameObject.SetActive(false);
			// A new click event is built on each Set, and its listener reads _callback and
			// _stageData when clicked, so it reports the latest stage.
			button.onClick = onclick();
		}


		// Stars 0 to 2 are checked against items named level id + "Star" + i, so the Stars array
		// needs at least three entries.
		for (int i = 0; i < 3; i++)
		{
			if (CGlobalManager.Instance.PlayerInfo.Inventroy.ItemExist(levelData.m_id+"Star" + i) == false)
			{
				Stars[i].SetActive(false);
			}
			else
			{
				Stars[i].SetActive(true);
			}
		}
	}


	UnityEngine.UI.Button.ButtonClickedEvent onclick()
	{
		var result = new UnityEngine.UI.Button.ButtonClickedEvent();

		result.AddListener(() =>
		{
			if (_callback != null)
			{
                _callback(_stageData);
			}
		});

		return result;
	}

	class Lock
	{
		public string Flag = string.Empty;
	}
}
