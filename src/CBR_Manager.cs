/*
 * Builds the battle result screen and grants the battle's rewards. Setup, started from Awake,
 * first loads the unit, weapon and item inventories, because everything after it reads and edits
 * them. It then grants star bonuses, box rewards, chapter experience and the stage flag, and saves
 * all three inventories. Only after that does it fill the UI, build the victory unit inside a pose
 * object, wait for the stage scene it loaded additively, force several graphics settings, and play
 * the pose, voice and result animation. The quit button puts back the two graphics settings that
 * Setup captured and loads the lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;

public class CBR_Manager : CSingleton<CBR_Manager> {
    [TitleAttribute("Stage Detail")]
    public Text StageName;
    public Text ChapterName;
    public Text ChapterNumber;

    /// <summary>
    /// Icon 0 serves as the template for cloning when the team has more members than there are
    /// icons, so the list must hold at least one icon.
    /// </summary>
    [TitleAttribute("Stage Detail")]
    public List<CBR_UnitIcon> UnitIcons;
    public Button QuitButton;
    public RectTransform RightPanel;
    public Animator Animator;

    public List<CB_WeaponView> weaponViews = new List<CB_WeaponView>();

    public GameObject DefaultVictoryPose;
    CBR_VictoryPose _victoryPose;
    #region CBR Manager
    public GameObject weaponViewPerfab;
    #endregion

    #region Reward
    public GameObject RewardsListWrap;
    public List<CBR_RewardItem> RewardItems;
    /// <summary>
    /// Indices 0, 1 and 2 show the NORMAL, HARD and LUNATIC ribbons, so three entries are needed
    /// whenever stage data exists.
    /// </summary>
    public GameObject[] LevelRibbon;
    /// <summary>
    /// Needs at least as many labels as the chapter has extra targets, because the labels are
    /// indexed by target.
    /// </summary>
    public Text[] ExtraTarget;
    /// <summary>
    /// Indexed by star number 0 to 2 in Setup and by PlayStarSFX.
    /// </summary>
    public GameObject[] Stars;

    public AudioClip[] sfx;
    #endregion

    #region Graphics
    /// <summary>
    /// Stays null until Setup copies the player's setting, just before it forces the setting on.
    /// The quit handler restores a value only when one was captured, so quitting earlier leaves the
    /// setting as it was.
    /// </summary>
    bool? ShouldForce60Fps;
    bool? ShouldForceHighestBoneCountForSkinninfBlendWeight;
    #endregion

    void Awake() {
    
        StartCoroutine( Setup() );
    }
	
    IEnumerator Setup() {

        yield return 0;

        // The loads run one after another; each must finish before the reward code below edits
        // that inventory and before the Save calls write it back.
        yield return StartCoroutine(CGlobalManager.Instance.PlayerInfo.UnitInventory.Load());
        yield return StartCoroutine(CGlobalManager.Instance.PlayerInfo.WeaponInventory.Load());
        yield return StartCoroutine(CGlobalManager.Instance.PlayerInfo.Inventroy.Load());

        // The handler reads the nullable fields when the button is clicked, not now, so it
        // restores whatever Setup captured later.
        QuitButton.onClick.AddListener(() => {
            if (ShouldForce60Fps.HasValue)
            {
                C4_GraphicsSettingForPlayer.Instance.ShouldForce60Fps = ShouldForce60Fps.Value;
            }
            if(ShouldForceHighestBoneCountForSkinninfBlendWeight.HasValue)
			{
                C4_GraphicsSettingForPlayer.Instance.ShouldForceHighestBoneCountForSkinninfBlendWeight = ShouldForceHighestBoneCountForSkinninfBlendWeight.Value;
            }
            CGlobalManager.Lobby.load();

        });

        var battleResultData = CGlobalManager.BattleResult.param;

        var LevelData = CDatabase.getLevelData(battleResultData.LevelId);
        var ChapterData = CDatabase.Chapter.getChapterStageData(battleResultData.LevelId);
        // All ribbons are hidden first; at most one is then turned back on, and none is shown when
        // LevelData is null or the difficulty matches no branch.
        for(int i=0;i<LevelRibbon.Length;i++)
        {
            LevelRibbon[i].gameObject.SetActive(false);
        }
        var stageData = LevelData != null ? CDatabase.Chapter.getChapterStageData(LevelData.m_id) : null;
        if (stageData != null)
        {
            var stage = stageData.m_stageLevelName;
            if(stage == EStageLevelName.NORMAL)
            {
                LevelRibbon[0].gameObject.SetActive(true);
            }else if(stage == EStageLevelName.HARD)
            {
                LevelRibbon[1].gameObject.SetActive(true);
            }else if(stage == EStageLevelName.LUNATIC)
            {
                LevelRibbon[2].gameObject.SetActive(true);
            }
        }

        // Falls back in order: the victory scene, then the level's own scene, then "Battle". For
        // example, an empty m_victoryScene and an m_sceneName of "Forest" loads "Forest".
        string sceneName = "Battle";

        if (LevelData != null && !string.IsNullOrEmpty(LevelData.m_victoryScene) )
        {
            sceneName = LevelData.m_victoryScene;
        }
        else if (LevelData != null && !string.IsNullOrEmpty(LevelData.m_sceneName) )
        {
            sceneName = LevelData.m_sceneName;
        }

        yield return 0;
        // The load is started here but not awaited until later, so the reward and model setup runs
        // while the scene loads.
        AsyncOperation loadScene = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        yield return 0;

        yield return 0;

        // Remove deletes one match per call and returns false once none remain, so each loop
        // strips every blank id. For example ["a","",null,"b"] becomes ["a","b"]. The icon loops
        // below index by position in this list.
        while (battleResultData.TeamUnitId.Remove(string.Empty)) { }
        while (battleResultData.TeamUnitId.Remove(null)) { }

        // Clones icon 0 under the same parent until there is one icon per team member.
        for (int i = UnitIcons.Count; i < battleResultData.TeamUnitId.Count; i++)
        {
            var npcComp = GameObject.Instantiate(UnitIcons[0].gameObject).GetComponent <CBR_UnitIcon> ();
            npcComp.transform.parent = UnitIcons[0].transform.parent;
            npcComp.transform.Reset();
            npcComp.gameObject.name = i.ToString();
            UnitIcons.Add(npcComp);
        }

        // Icons beyond the team size are set with a null id and zero exp.
        for (int i = battleResultData.TeamUnitId.Count; i < UnitIcons.Count; i++)
        {
            UnitIcons[i].Set(i, null, 0, 0);
        }

        if (battleResultData.RewardBox != null)
        {
            var allRewards = battleResultData.RewardBox.GetItemList();
            if (ChapterData != null)
            {
                // For each earned star there is a flag item with the id LevelId+"Star"+i. The
                // first time it is created with quantity 1 and a reward of 2 "_Item_Bar_Magic001"
                // is put at the front of the list; later times only raise its quantity. For
                // example, star 2 on level "L1" uses "L1Star2".
                for (int i = 0; i < battleResultData.Stars.Count; i++)
                {
                    if (battleResultData.Stars[i])
                    {
                        var item = CGlobalManager.Instance.PlayerInfo.Inventroy.GetAItemByItemId(battleResultData.LevelId + "Star" + i);
                        if (item == null)
                        {
                            item = CGlobalManager.Instance.PlayerInfo.Inventroy.GetEmptyItemTemplate();
                            item.ItemId = battleResultData.LevelId + "Star" + i;
                            item.Type = "flag";
                            item.Quantity = 1;
                            var reward = new CB_RewardBox.RewardItem();
                            reward.ItemId = "_Item_Bar_Magic001";
                            reward.Count = 2;
                            allRewards.Insert(0, reward);
                        }
                        else
                        {
                            item.Quantity++;
                        }
                        CGlobalManager.Instance.PlayerInfo.Inventroy.SetItem(item);
                    }
                }
            }


            // Same template growth as the unit icons, using reward item 0; surplus slots are then
            // hidden.
            for (int i = RewardItems.Count; i < allRewards.Count; i++)
            {
                var item = GameObject.Instantiate(RewardItems[0].gameObject).GetComponent<CBR_RewardItem>();
                item.transform.parent = RewardItems[0].transform.parent;
                item.transform.Reset();
                RewardItems.Add(item);
            }

            for (int i = allRewards.Count; i < RewardItems.Count; i++)
            {
                RewardItems[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < allRewards.Count; i++)
            {
                // Lays the rewards out in rows of five, 110 units apart, relative to item 0. With
                // integer division, i=7 gives column 2 and row 1, an offset of (220, -110).
                RewardItems[i].transform.localPosition = RewardItems[0].transform.localPosition + new Vector3(110 * (i % 5), i / 5 * -110, 0);
                RewardItems[i].SetUp(allRewards[i].ItemId, allRewards[i].Count);
                // Each shown reward is also added to the item inventory here, including the star
                // bonuses inserted above.
                CGlobalManager.Instance.PlayerInfo.Inventroy.AddItem(allRewards[i].ItemId, allRewards[i].Count);
            }
        }

        if (ChapterData != null)
        {
            // Each reward string is split on '|'. "Exp|N" grants N exp. "ExpLevel|f" grants the
            // fraction f of the exp between team level and team level+1, parsed with the invariant
            // culture: a 1000-exp gap and f=0.5 gives 500. Any other kind yields 0 and is skipped.
            for (int i = 0; i < ChapterData.m_reward.Count; i++)
            {
                var e = ChapterData.m_reward[i];

                var e2 = 0;

                var ee = e.Split('|');

                switch (ee[0])
                {
                    case "Exp":
                        e2 = int.Parse(ee[1]);
                        break;
                    case "ExpLevel":
                        var e2Float = (
                            CPlayerInfo.GetTotalExplFromLevel(
                                ChapterData.m_teamLevel + 1
                            ) - CPlayerInfo.GetTotalExplFromLevel(
                                ChapterData.m_teamLevel
                            )
                        ) * float.Parse(ee[1], System.Globalization.CultureInfo.InvariantCulture);

                        // The cast truncates toward zero, so 499.9 becomes 499.
                        e2 = (int)e2Float;
                        break;
                    default:
                        break;
                }

                // Every team member gets e2. Each team id must resolve to a unit, because the
                // result is used without a check. The icon receives the exp before the gain. The x
                // position is j*170 - 170*(n-1)/2 with integer math: for n=3 that is -170, 0, 170,
                // and for n=2 it is -85, 85.
                if (e2 > 0)
                {
                    for (int j = 0; j < battleResultData.TeamUnitId.Count; j++)
                    {
                        var unit = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByUnitId(battleResultData.TeamUnitId[j]);
                        UnitIcons[j].Set(j, battleResultData.TeamUnitId[j], unit.TotalExp, e2);
                        UnitIcons[j].transform.localPosition = new Vector3(j * 170 - 170 * (battleResultData.TeamUnitId.Count - 1) / 2, 0, 0);
                        unit.TotalExp += e2;
                        CGlobalManager.Instance.PlayerInfo.UnitInventory.SetUnit(unit);
                    }
                }
            }
        }
        // A flag item keyed by the level id; its quantity rises each time this code runs.
        var stageItem = CGlobalManager.Instance.PlayerInfo.Inventroy.GetAItemByItemId(battleResultData.LevelId);
        if (stageItem == null)
        {
            stageItem = CGlobalManager.Instance.PlayerInfo.Inventroy.GetEmptyItemTemplate();
            stageItem.ItemId = battleResultData.LevelId;
            stageItem.Type = "flag";
            stageItem.Quantity = 1;
        }
        stageItem.Quantity++;
        CGlobalManager.Instance.PlayerInfo.Inventroy.SetItem(stageItem);

        // The saves run before any visual setup, so the rewards are written first.
        yield return StartCoroutine(CGlobalManager.Instance.PlayerInfo.UnitInventory.Save());
        yield return StartCoroutine(CGlobalManager.Instance.PlayerInfo.WeaponInventory.Save());
        yield return StartCoroutine(CGlobalManager.Instance.PlayerInfo.Inventroy.Save());

        StageName.text = LevelData.m_name;
        // Chapter texts are set only when ChapterData exists, like the blocks around it.
        if (ChapterData != null)
        {
            ChapterNumber.text = "Chapter "+ ChapterData.ChapterData.m_ChapterNumber;
            ChapterName.text = ChapterData.ChapterData.m_ChapterName;
        }
        GameObject unitGO = null;
        GameObject victoryPoseGO = null;
        CB_Database_UnitData unitData = null;

        if (ChapterData != null) 
        {
            // All target labels are cleared before the chapter's targets are written, so labels
            // left over from the prefab do not show.
            for (int i = 0; i < ExtraTarget.Length; i++)
            {
                ExtraTarget[i].text = string.Empty;
            }
            for (int i = 0; i < ChapterData.m_extraTarget.Count; i++)
            {
                ExtraTarget[i].text = CLocalizationManager.GetString(new string[] { "StageTarget", ChapterData.m_extraTarget[i] });
            }

            // Stars come from whether the flag items exist, so stars earned in earlier runs also
            // light up.
            for (int i = 0; i < 3; i++)
            {
                if (CGlobalManager.Instance.PlayerInfo.Inventroy.ItemExist(battleResultData.LevelId + "Star" + i))
                {
                    Stars[i].gameObject.SetActive(true);
                }
                else
                {
                    Stars[i].gameObject.SetActive(false);
                }
            }
        }

        // unitGO, victoryPoseGO, unitData and _victoryPose are only set inside this block; the
        // later steps check them for null.
        if (!string.IsNullOrEmpty(battleResultData.UnitId)) 
        {
            unitData = CDatabase.getUnitData(battleResultData.UnitId);
            unitGO = GameObject.Instantiate(CAssetLoader.GetAsset<GameObject>(unitData.m_prefabId)) as GameObject;

            unitGO.transform.localPosition = Vector3.zero;
            unitGO.transform.localScale = Vector3.one;
            unitGO.transform.localEulerAngles = new Vector3( 0, 180, 0 );

            var unitViewRef = unitGO.GetComponent<CB_UnitViewRef>();
            unitViewRef.lodController.ShouldForceHighestQualityLOD = true;

            //As of 2019/1/11, 在C4_UnitGraphicsController.LateUpdate裡面關掉來讓這件事情真的發生，會引發Native Crash，我猜是Strip Skinned Mesh資料時需要用到GameObject[]，但是引用的因為沒被SetActive而估到而完蛋。
            unitViewRef.lodController.enabled = false;
            Debug.Log("disable lodController update, to avoid Unity's Native crash");

            unitViewRef.graphicController.shouldReduceCharFaceAreaEdgeOutlineArtifact = true;
		
            victoryPoseGO = null;
            // A unit-specific pose prefab drives the model, so the unit's own animator is switched
            // off; otherwise the default pose is used.
            if(unitViewRef.UnitViewAsset != null && unitViewRef.UnitViewAsset.VictoryPosePerfab != null) {
                victoryPoseGO = GameObject.Instantiate(unitViewRef.UnitViewAsset.VictoryPosePerfab) as GameObject;
                unitViewRef.animationHelper.animator.enabled = false;
            } else {
                victoryPoseGO = GameObject.Instantiate(DefaultVictoryPose) as GameObject;
            }
            victoryPoseGO.transform.localPosition = Vector3.zero;
            victoryPoseGO.transform.localScale = Vector3.one;
            victoryPoseGO.transform.localEulerAngles = new Vector3( 0, 180, 0 );
	
            _victoryPose = victoryPoseGO.GetComponent<CBR_VictoryPose>();

            // Reparenting during foreach shifts the remaining children, so one pass can miss some;
            // the outer loop repeats until unitGO has no children.
            while (unitGO.transform.childCount > 0) {
                foreach (Transform t in unitGO.transform) {
                    t.parent = victoryPoseGO .transform;
                }
            }

            // Later checks overwrite wGO, so "Weapon" wins over "WeaponL", which wins over
            // "WeaponR".
            GameObject wGO = null;

            if (unitData.m_param.ContainsKey("WeaponR")) {
                wGO = unitData.m_param.GetAsset<GameObject>("WeaponR");
            }

            if (unitData.m_param.ContainsKey("WeaponL")) {
                wGO = unitData.m_param.GetAsset<GameObject>("WeaponL");
            }

            if (unitData.m_param.ContainsKey("Weapon")) {
                wGO = unitData.m_param.GetAsset<GameObject>("Weapon");
            }

            if (wGO != null) {
                wGO = GameObject.Instantiate(wGO) as GameObject;
                // The pose's WeaponTrs comes first. Without it, the same key order picks the right
                // hand, the left hand or the pose root.
                if (_victoryPose.WeaponTrs != null) {
                    wGO.transform.parent = _victoryPose.WeaponTrs;
                } else {
                    if (unitData.m_param.ContainsKey("WeaponR")) {
                        wGO.transform.parent = unitViewRef.hierarchyHelper.getParts(CB_HierarchyHelper.Part.Weapon_R);
                    }

                    if (unitData.m_param.ContainsKey("WeaponL")) {
                        wGO.transform.parent = unitViewRef.hierarchyHelper.getParts(CB_HierarchyHelper.Part.Weapon_L);
                    }

                    if (unitData.m_param.ContainsKey("Weapon")) {
                        wGO.transform.parent = victoryPoseGO.transform;
                    }
                }
                wGO.transform.localPosition = Vector3.zero;
                wGO.transform.localScale = Vector3.one;
                wGO.transform.localRotation = Quaternion.identity;

                var wa = wGO.GetComponent<CB_WeaponAttachment>();
                if (wa != null) {
                    wa.moveToRoot.transform.parent = victoryPoseGO.transform;
                }

                var w = wGO.GetComponent<CB_Weapon>();
                if (w != null && w.MeshRenderer is SkinnedMeshRenderer) {
                    var meshRd = (SkinnedMeshRenderer)w.MeshRenderer;
                    if (meshRd != null) {
                        // Keeps the skinned weapon mesh updating even when its bounds are judged
                        // off-screen.
                        meshRd.updateWhenOffscreen = true;
                    }
                }
            }
		
            victoryPoseGO.transform.localEulerAngles = new Vector3( 0, -180, 0 );
        }

        yield return 0;

        // The scene is needed from here on: the "_VictoryPose" anchor and the camera below come
        // after it.
        while (!loadScene.isDone) {
            yield return 0;
        }

        // The player's current value is captured before it is forced on; the quit handler puts
        // back this captured value.
        ShouldForce60Fps = C4_GraphicsSettingForPlayer.Instance.ShouldForce60Fps;
        C4_GraphicsSettingForPlayer.Instance.ShouldForce60Fps = true;
        
        ShouldForceHighestBoneCountForSkinninfBlendWeight = C4_GraphicsSettingForPlayer.Instance.ShouldForceHighestBoneCountForSkinninfBlendWeight;
        C4_GraphicsSettingForPlayer.Instance.ShouldForceHighestBoneCountForSkinninfBlendWeight = true;

        C4DynamicResolutionManager.Instance.ShouldApplyAutoDynamicResolution = false;
        C4_MSAA_Manager.Instance.ShouldForceAtLeast4XMSAA = true;
        

        // Copies local, not world, values from the scene's anchor; this replaces the earlier zero
        // position and rotation. If the anchor is missing, the objects keep their previous
        // placement.
        var poseparent = GameObject.Find("_VictoryPose");
        if(unitGO != null && poseparent != null){
            unitGO.transform.localPosition = poseparent.transform.localPosition;
            unitGO.transform.localScale = poseparent.transform.localScale;
            unitGO.transform.localRotation = poseparent.transform.localRotation;
        }

        if(victoryPoseGO != null && poseparent != null){
            victoryPoseGO.transform.localPosition = poseparent.transform.localPosition;
            victoryPoseGO.transform.localScale = poseparent.transform.localScale;
            victoryPoseGO.transform.localRotation = poseparent.transform.localRotation;
        }

        // _victoryPose is set only when UnitId is set; with an empty UnitId the pose steps are skipped.
        if (_victoryPose != null)
        {
            _victoryPose.SetCamera(CB_Camera.Instance.mainCamera);
        }
	
        yield return 0;

        yield return 0;

        CB_BGMControl.Instance.BGMAudioSource.Play();
        if (_victoryPose != null)
        {
            // Fading out and the victory voice wait until the pose coroutine ends.
            yield return StartCoroutine(_victoryPose.Play());
        }
		
		StartCoroutine(CGlobalManager.Instance.Loading.FadeOut());

        if (unitData != null) {
            var unitAsset = unitData.UnitAsset;
            if (unitAsset != null && unitAsset.SoundBoard != null) {
                var clip = unitAsset.SoundBoard.GetRandomClipById("Victory");
                if (clip != null) {
                    CGlobalManager.Instance.AudioManager.PlayVoice(clip);
                }
            }
        }


        // The panel starts 950 units to the right; MoveGuiElement can set a new position.
        RightPanel.anchoredPosition = new Vector3(950,0,0);
        
        for(int i=0;i<weaponViews.Count;i++)
        {
            // The weapon views are staggered by 0.15 s each after 2.3 s: the third view (i=2)
            // starts at 2.6 s.
            iTween.ScaleTo(weaponViews[i].gameObject, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 0.3f, "delay", 2.3f + 0.15f * i));
        }

        // The animator is held off for 1.3 s. Rebind then resets it, and one frame later
        // "BattleResult" starts from the beginning.
        Animator.enabled = false;
        yield return new WaitForSeconds(1.3f);
        Animator.enabled = true;
        Animator.Rebind();
        yield return 0;
        Animator.Play("BattleResult");
        yield return new WaitForSeconds(1f);
        // One second after the result animation starts, each team icon plays its exp animation.
        for (int i = 0; i < battleResultData.TeamUnitId.Count; i++)
        {
            UnitIcons[i].Play();
        }


    }

    public void MoveGuiElement( Vector2 position )
    {
        RightPanel.anchoredPosition = position;
    }

    /// <summary>
    /// Plays sfx[0] only when the star at index is showing, so unearned stars stay silent; index
    /// must be within Stars.
    /// </summary>
    public void PlayStarSFX(int index)
    {
        if (Stars[index].activeSelf)
        {
            CGlobalManager.Instance.AudioManager.PlaySFX(sfx[0]);
        }
    }
}
