/*
 * Runs a battle tutorial as an overlay: custom battle events each start an animated chapter at
 * most once, and its highlight panels are first moved onto the matching HUD elements. While a
 * chapter plays, view control is stopped; StopAnimation freezes the animator, any continue button
 * resumes it, and EndedAnimation hides the overlay and gives control back. OnAttach hides the card
 * bar, wait button and rubbish bin until the card-control chapter brings them back. Until that
 * chapter starts, a confirmed move is rejected unless it ends near a unit of another team.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using CMath;

public class CB_FieldBuffView_Tutorial : CB_FieldBuffView {
	public GameObject Wrap;
	public Animator Animator;
	public GameObject NextBtnTemplate;
	public CUI_Button[] ContBtns;
	public GameObject[] Next;
	public GameObject[] Chapter;

	[TitleAttribute("Base")]
	public GameObject UnitQueueTutorial;
	public GameObject UnitQueueTutorial2;
	public GameObject MaxCostTutorial;
	public GameObject CardBarTutorial;
	public GameObject CardBarTutorial2;
	public GameObject EndTurnTutorial;
	public GameObject EndTurnTutorial2;

	public GameObject WeaponViewPrefab;
	public GameObject WeaponView;

	[TitleAttribute("Channel")]
	public GameObject ChannelUnitQueueElement;

	// Use this for initialization
	void Start () {
		for (int i = 0; i < ContBtns.Length; i++) {
			// Every continue button resumes the animator at normal speed after StopAnimation froze
			// it.
			ContBtns[i].OnPressed +=  (kk) => {
				Animator.speed = 1;
			};
		}
		for (int i = 0; i < Next.Length; i++) {
			// Each Next anchor gets its own active copy of the next-button template.
			var g = Instantiate(NextBtnTemplate);
			g.SetActive(true);
			g.transform.parent = Next[i].transform;
			g.transform.Reset ();
		}


		// A weapon view for the fixed action id is built from the prefab and placed under the
		// WeaponView holder.
		var weapon = Instantiate(WeaponViewPrefab).GetComponent<CB_WeaponView>();
		weapon.GeneralSet(CDatabase.getActionData("_Card_bw001v1"));
		weapon.transform.parent = WeaponView.transform;
		weapon.transform.Reset ();
		// The overlay and the end-turn hint start hidden; a chapter shows the overlay, and the
		// end-turn hint appears only from EndedAnimation.
		Wrap.SetActive (false);
		this.EndTurnTutorial.gameObject.SetActive (false);
	}

	/// <summary>
	/// Unit id from the latest channel or unit-action event; while it is non-empty, Update keeps
	/// the channel highlight on that unit's queue entry.
	/// </summary>
	string unitIdinQueue = string.Empty;
	// Update is called once per frame
	void Update () {
		if (!string.IsNullOrEmpty (unitIdinQueue)) {
			var units = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
			// Units are matched by their data id, but the queue lookup uses the unit's own m_id;
			// if several units share the data id, the last one with a queue element sets the
			// position.
			for (int i = 0; i < units.Length; i++) {
				if (units [i].unitData.m_id == unitIdinQueue) {
					CBUI_UnitQueueElement queue = null;
					if(CSingleton<CBUI_UnitQueue>.Instance.QueueElements.TryGetValue (units[i].m_id,out queue))
					{
						// Only x and y follow the queue element; the highlight keeps its own z.
						var bak = ChannelUnitQueueElement.transform.position.z;
						var pos = queue.transform.position;
						pos.z = bak;
						ChannelUnitQueueElement.transform.position = pos;
					}
				}
			}
		}
	}

    /// <summary>
    /// Each flag records that a chapter has started, so its event triggers it only once;
    /// bEndTurnTutorial marks that the end-turn hint was shown.
    /// </summary>
    bool ChannelTutorial = false;
    bool BaseTutorial = false;
    bool ContorlTutorial = false;
    bool ContorlCardTutorial = false;
    bool bEndTurnTutorial = false;

    public void SetPos()
	{
		// Every highlight is moved over its HUD singleton in x and y while keeping its own z, so
		// it has to run after those HUD elements are placed; WaitPlayAnimation calls it before
		// each chapter.
		var bak = UnitQueueTutorial.transform.position.z;
		var pos = CSingleton<CBUI_UnitQueue>.Instance.transform.position;
		pos.z = bak;
		UnitQueueTutorial.transform.position = pos;

		 bak = UnitQueueTutorial2.transform.position.z;
		 pos = CSingleton<CBUI_UnitQueue>.Instance.transform.position;
		pos.z = bak;
		UnitQueueTutorial2.transform.position = pos;

		bak = MaxCostTutorial.transform.position.z;
		pos = CSingleton<CBUI_CostMeter>.Instance.transform.position;
		pos.z = bak;
		MaxCostTutorial.transform.position = pos;

		bak = CardBarTutorial.transform.position.z;
		pos = CSingleton<CBUI_CardBar>.Instance.transform.position;
		pos.z = bak;
		CardBarTutorial.transform.position = pos;

		bak = CardBarTutorial2.transform.position.z;
		pos = CSingleton<CBUI_CardBar>.Instance.transform.position;
		pos.z = bak;
		CardBarTutorial2.transform.position = pos;

		bak = EndTurnTutorial.transform.position.z;
		pos = CSingleton<CBUI_WaitBtn>.Instance.transform.position;
		pos.z = bak;
		EndTurnTutorial.transform.position = pos;

		bak = EndTurnTutorial2.transform.position.z;
		pos = CSingleton<CBUI_WaitBtn>.Instance.transform.position;
		pos.z = bak;
		EndTurnTutorial2.transform.position = pos;
	}
	
	IEnumerator WaitActive()
	{
		// Brings back the three HUD parts that OnAttach hid; it is handed on after the
		// card-control chapter.
		CSingleton<CBUI_CardBar>.InstanceGameObject.SetActive (true);
		CSingleton<CBUI_WaitBtn>.InstanceGameObject.SetActive (true);
		CSingleton<CBUI_RubbishBin>.InstanceGameObject.SetActive (true);
		yield break;
	}

    IEnumerator WaitPlayAnimation(string stateName)
    {
		// All chapter objects are hidden before the new state plays.
		for (int i = 0; i < Chapter.Length; i++) {
			Chapter[i].SetActive(false);
		}
		SetPos ();
        Wrap.SetActive(true);
        Animator.Play(stateName);
        // View control is stopped once more, one frame after the state starts, although the caller
        // already stopped it.
        yield return 0;
        CSingleton<CBUI_ViewControl>.Instance.StopViewControl();
    }

	protected override void OnAttach ()
	{
		base.OnAttach ();
		// Reparents under the UI manager and hides HUD parts that the tutorial reveals later.
		this.transform.parent = CSingleton<CBUI_Manager>.Instance.transform;
		this.transform.Reset ();
		CSingleton<CBUI_WaitBtn>.InstanceGameObject.SetActive (false);
		CSingleton<CBUI_CardBar>.InstanceGameObject.SetActive (false);
		CSingleton<CBUI_RubbishBin>.InstanceGameObject.SetActive (false);
		CSingleton<CBUI_Menu>.Instance.MenuToogleBtn.gameObject.SetActive (false);
	}

	public void StopAnimation()
    {
        // Freezes the animator until a continue button sets the speed back to 1.
        Animator.speed = 0;
    }

    public void EndedAnimation()
    {
		Wrap.gameObject.SetActive (false);
		CSingleton<CBUI_ViewControl>.Instance.StartViewControl ();
		// The end-turn hint is shown once, at the first chapter end after the base chapter has
		// started.
		if (BaseTutorial && !bEndTurnTutorial) {
			bEndTurnTutorial = true;
			EndTurnTutorial.gameObject.SetActive (true);
		}
    }

    protected override IEnumerator OnCustomEvent(string eventName, CSON param)
    {
        // Until the card-control chapter starts, a confirmed move fails unless its target lies
        // within 5.2 of a unit on another team; for example, an enemy at distance 5 allows it,
        // while at 6 the error shows and Result becomes Fail. A missing Position defaults to
        // (99999, 99999), so the move then fails unless such a unit stands near that point.
        if (!ContorlCardTutorial && eventName == "MoveConfrim")
        {
            var units = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
            var src = CSingleton<CB_Manager>.Instance.m_currentUnit;
            var targetPos = param.GetGridVector("Position", new CGridVector(99999, 99999));

            bool Block = false;
            for (int i = 0; i < units.Length; i++)
            {
                if (units[i].m_team != src.m_team)
                {
                    if ((units[i].m_position - targetPos).magnitude.unit < 5.2f)
                    {
                        Block = true;
                    }
                }
            }

            if (!Block)
            {
                CSingleton<CBUI_ErrorMessage>.Instance.Show(CLocalizationManager.GetString("TutorialBattle", "MoveError"));
                param["Result"].String = "Fail";
            }
        }
        // Wave 1 starts the control chapter; a missing Wave reads as -1 and never matches.
        if (!ContorlTutorial && eventName == "WaveChange" && param.GetInt("Wave",-1) == 1)
        {
            this.ContorlTutorial = true;
            CSingleton<CBUI_ViewControl>.Instance.StopViewControl();
            // Each chapter coroutine is passed to CB_Coroutine_Utility.Next between a matching
            // SubAction increment and decrement.
            CB_Coroutine_Utility.SubAction++;
            CB_Coroutine_Utility.Next(this.WaitPlayAnimation("Tutorial_Control"));
            CB_Coroutine_Utility.SubAction--;
        }
		if (!ContorlCardTutorial && eventName == "TutorialUnitMove") {
			this.ContorlCardTutorial = true;
			CSingleton<CBUI_ViewControl>.Instance.StopViewControl();
			CB_Coroutine_Utility.SubAction++;
			CB_Coroutine_Utility.Next(this.WaitPlayAnimation("Tutorial_ControlCard"));
			// WaitActive is passed on after the chapter coroutine, in that order, so the HUD parts
			// return with the card-control chapter.
			CB_Coroutine_Utility.Next(WaitActive());
			CB_Coroutine_Utility.SubAction--;
		}
        if (!ChannelTutorial && eventName == "TutorialEnemyChannel")
        {
            this.ChannelTutorial = true;
            // Sets the unit whose queue entry Update follows; an event without UnitId sets an
            // empty string, which stops that tracking.
            unitIdinQueue = param.GetString("UnitId",string.Empty);
            CSingleton<CBUI_ViewControl>.Instance.StopViewControl();
            CB_Coroutine_Utility.SubAction++;
            CB_Coroutine_Utility.Next(this.WaitPlayAnimation("Tutorial_EnemyChannel"));
            CB_Coroutine_Utility.SubAction--;
        }
        if (!BaseTutorial && eventName == "TutorialUnitAction")
        {
			this.BaseTutorial = true;
            unitIdinQueue = param.GetString("UnitId",string.Empty);
            CSingleton<CBUI_ViewControl>.Instance.StopViewControl();
            CB_Coroutine_Utility.SubAction++;
            CB_Coroutine_Utility.Next(this.WaitPlayAnimation("Tutorial_Base"));
            CB_Coroutine_Utility.SubAction--;
        }
		// Hides the end-turn hint when a turn ends, but only after the hint was shown.
		if(bEndTurnTutorial && eventName == "TutorialUnitEndedTurn"){
			EndTurnTutorial.gameObject.SetActive (false);
		}
        yield break;
    }
}
