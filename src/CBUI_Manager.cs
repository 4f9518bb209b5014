/*
 * Central battle UI singleton: it holds inspector links to the battle panels, converts points
 * between the battle camera and the UI camera, and shows or hides panels as turns change. Opening
 * the unit info panel stops view control and closing it restarts it, and the victory sequence
 * depends on that order when it clears the HUD. The environment tint works in two parts:
 * SetSceneTincArea stores a target color and an area, and Update eases the live color toward that
 * target while the tint flag is on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CMath;
using CALDAREX;

public class CBUI_Manager : CSingleton<CBUI_Manager>
{
    [Serializable]
    public class Reference
    {
        public CBUI_FullUnitInfo FullUnitInfo;
        public CBUI_TurnNotice TurnNotice;
        public CBUI_BigThumbInfo BigThumb;
        public CBUI_EndTurnPanel EndTurnPanel;
        public CBUI_FullWeaponInfo FullWeaponInfo;
        public Animator VictoryStamp;
        public CBUI_Victory Victory;
        public CBUI_Wave Wave;
        public CBUI_ActionNotification ActionNotification;
        public CBUI_DeckCount DeckCount;
        public CUI_Button ResetCamBtn;
    }
    /// <summary>
    /// Drawn by OnDrawGizmos as a yellow box, with the rect offset by this object's position;
    /// m_ViewControlArea is drawn the same way in blue.
    /// </summary>
    public Rect m_SceneControlArea;

    public Rect m_ViewControlArea;


    public Reference reference;

    /// <summary>
    /// Target tint color that Update eases the live color toward; white until SetSceneTincArea is
    /// called.
    /// </summary>
    Color enviTargetMulColor = Color.white;
    public CBUI_Tutorial[] tutorial;

    /// <summary>
    /// Projects the point to screen pixels with the battle camera, then unprojects those pixels
    /// with the UI camera, so the result lies in UI space; the depth is kept for the unprojection
    /// and then dropped by the Vector2 conversion.
    /// </summary>
    public Vector2 WorldToScreenPosition(Vector3 pos){
		Vector3 Pos = CSingleton<CB_Camera>.Instance.mainCamera.WorldToScreenPoint(pos);
		return CSingleton<CBUI_Camera>.Instance.mainCamera.ScreenToWorldPoint(Pos);
	}

	/// <summary>
	/// Measured from the UI camera's own position rather than from the world origin.
	/// </summary>
	public Vector2 MouseViewPosition()
	{
		return (Vector2)CSingleton<CBUI_Camera>.Instance.mainCamera.ScreenToWorldPoint (Input.mousePosition) - (Vector2)CSingleton<CBUI_Camera>.InstanceGameObject.transform.position;
	}


    public void OnDrawGizmos() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(new Vector3(m_SceneControlArea.center.x + transform.position.x, m_SceneControlArea.center.y + transform.position.y, transform.position.z), m_SceneControlArea.size);
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(new Vector3(m_ViewControlArea.center.x + transform.position.x, m_ViewControlArea.center.y + transform.position.y, transform.position.z), m_ViewControlArea.size);
    }

    /// <summary>
    /// Applies to the HUD of every unit in the true world data, whatever its team.
    /// </summary>
    public void HideAllExtraUnitHud()
    {
        Dictionary<int, CB_UnitObject> allUnits = CSingleton<CB_Manager>.Instance.TrueWorldData.m_allUnits;
        foreach(var item in allUnits)
        {
            item.Value.unitView.hud.ShowShowUnitInfoBtn(false);
        }
    }

    public void ShowUnitInfo(bool show, CB_UnitObject unitObj)
    {
        if (show)
            CSingleton<CBUI_ViewControl>.Instance.StopViewControl();
        else
            CSingleton<CBUI_ViewControl>.Instance.StartViewControl();

        reference.FullUnitInfo.Show(show, unitObj);
    }

    /// <summary>
    /// This only hides the thumb group when the current unit is not Player1's; nothing here shows
    /// it.
    /// </summary>
    public void SetTurn(CB_WorldData worldData)
    {
        reference.TurnNotice.Set(worldData);
        if (worldData.m_currentUnit.m_team != EB_Team.Player1)
            ShowBigThumb(false);
    }


    /// <summary>
    /// One flag drives the thumb, the end-turn panel and the rubbish bin, so they appear or vanish
    /// together; for the bin, true selects the animated slide.
    /// </summary>
    public void ShowBigThumb(bool show)
    {
        reference.BigThumb.Show(show, true);

        reference.EndTurnPanel.Show(show, true);
        CSingleton<CBUI_RubbishBin>.Instance.Show(show, true);

    }

    public void ShowWeaponInfo(bool show, CB_ActionData ad)
    {
        reference.FullWeaponInfo.SetWeapon(show, ad);
    }

    public void ShowWin()
    {
        CB_Coroutine_Utility.ActionNumber++;
        CB_Coroutine_Utility.Next(ShowWinCoro());
    }

    /// <summary>
    /// Runs in three steps. First the stamp and banner activate. After 0.5 s, time is reset and
    /// locked at scale 1, the camera centers on the current unit, the HUD closes, and the queue,
    /// turn notice and card bar slide away over 0.5 s. After another 0.7 s, the stamp's animator is
    /// enabled.
    /// </summary>
    IEnumerator ShowWinCoro()
    {
        reference.VictoryStamp.gameObject.SetActive(true);
        reference.Victory.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        CB_Manager.GameTime.ResetAll();
        CB_Manager.GameTime.LockTimeScale = true;
        CB_Manager.GameTime.trueTimeScale = 1.0f ;

        CSingleton<CB_Camera>.Instance.FocusCenterPoint(CSingleton<CB_Manager>.Instance.m_currentUnit.unitView.transform.position);
        ShowBigThumb(false);
        ShowWeaponInfo(false, null);
        ShowUnitInfo(false, null);
        // This must come after ShowUnitInfo(false, null), which restarts view control.
        CSingleton<CBUI_ViewControl>.Instance.StopViewControl();

        iTween.MoveTo(CSingleton<CBUI_UnitQueue>.Instance.transform.parent.gameObject,
        iTween.Hash("position", new Vector3(0.0f, 350.0f, 0.0f), "islocal", true, "time", 0.5f));

        iTween.MoveTo(reference.TurnNotice.transform.parent.gameObject,
		iTween.Hash("position", new Vector3(reference.TurnNotice.transform.parent.localPosition.x, 900.0f, 2000.0f), "islocal", true, "time", 0.5f));

        // Reuses the turn notice parent's x, so the card bar keeps that column while it drops to y
        // -300.
        iTween.MoveTo(CSingleton<CBUI_CardBar>.Instance.transform.gameObject,
        iTween.Hash("position", new Vector3(reference.TurnNotice.transform.parent.localPosition.x, -300.0f, -300f), "islocal", true, "time", 0.5f));

        CSingleton<CBUI_MoveBtn>.Instance.gameObject.SetActive(false);
        reference.Victory.Play();

        yield return new WaitForSeconds(0.7f);

        reference.VictoryStamp.enabled = true; 


    }

    /// <summary>
    /// Activates each tutorial whose stageId equals the current level id and deactivates the rest;
    /// with no match all stay off, and with several matches all show.
    /// </summary>
    public void ShowTutorial()
    {
        for (int i = 0; i < tutorial.Length; ++i)
        {
            if (tutorial[i].stageId == CGlobalManager.Battle.BattleParam.levelId)
                tutorial[i].gameObject.SetActive(true);
            else
                tutorial[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The tint flag, center and radii take effect at once, with the radii converted from grid
    /// units to Unity units; the color is only stored as the target.
    /// </summary>
    public void SetSceneTincArea(Color color, CGridVector pos, CGridUnit radius, CGridUnit minRadius)
    {
        CSingleton<C4_EnviromentGraphicsManager>.Instance.globalShouldTintBaseOnTarget2DCircle = true;
        CSingleton<C4_EnviromentGraphicsManager>.Instance.TintBaseOnTarget2DCircle_CenterPos = pos.ToVector3();
        CSingleton<C4_EnviromentGraphicsManager>.Instance.TintBaseOnTarget2DCircle_MaxRadius = radius.unityUnit;
        CSingleton<C4_EnviromentGraphicsManager>.Instance.TintBaseOnTarget2DCircle_MinRadius = minRadius.unityUnit;
        enviTargetMulColor = color;
    }
    /// <summary>
    /// Changes only the target color and leaves the area and the tint flag as they were.
    /// </summary>
    public void SetSceneTincArea(Color color)
    {
        enviTargetMulColor = color;
    }

    void Update()
    {
        // With t = deltaTime*10, each frame closes a fixed share of the gap: at 60 fps t is about
        // 0.17, so about a sixth. Any frame of 0.1 s or longer snaps to the target, because
        // Color.Lerp clamps t to 1.
        if (CSingleton<C4_EnviromentGraphicsManager>.Instance.globalShouldTintBaseOnTarget2DCircle)
        {
            CSingleton<C4_EnviromentGraphicsManager>.Instance.TintBaseOnTarget2DCircle_MulColor =
                 Color.Lerp(CSingleton<C4_EnviromentGraphicsManager>.Instance.TintBaseOnTarget2DCircle_MulColor, enviTargetMulColor, Time.deltaTime*10);
        }
    }

    void Start () {
		// Resets zoom to 0.3 and rotation offset to 0, and refocuses on the current unit only
		// while action selection is active on a Player1 turn.
		reference.ResetCamBtn.OnPressed += (btn) =>
		{
			CSingleton<CB_Camera>.Instance.m_cameraZoomLevel = 0.3f;
			CSingleton<CB_Camera>.Instance.m_cameraRotOffset = 0.0f;
			if (CSingleton<CBUI_ActionSelection>.Instance.InSelection && CSingleton<CB_Manager>.Instance.m_currentUnit.m_team == EB_Team.Player1)
			{
				CSingleton<CB_Camera>.Instance.FocusCenterPoint(CSingleton<CB_Manager>.Instance.m_currentUnit.unitView.transform.position);
			}
		};
		ShowTutorial();
	}
	

}
