/*
 * Runs the player's choice of actions for one unit's turn as a coroutine loop. ActionSelection
 * marks the component busy. Each round then builds a fresh State_Selection and waits for its
 * UserSelect to finish. It records and plays any chosen node, and stops when the state reports
 * END, the unit's Health reads Dead or its Active status reads Inactive. While busy, LateUpdate
 * steps the state each frame and the public UI handlers forward to it; the state reads this
 * object's turn data, cursor, move counter and node view through its owner reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using IxriTro.Discription.Standard;

public partial class CBUI_ActionSelection : CSingleton<CBUI_ActionSelection>
{
    public CBUI_BigThumbInfo bigThumbInfo;
    public CBUI_CardBar m_cardBar;
    public CBUI_WaitBtn m_waitBtn;

    /// <summary>
    /// Holds scene links the nested state reaches through its owner, notably the move-confirm
    /// widget shown after a valid move drag.
    /// </summary>
    public CBUI_ActionSelection.Reference reference;
    [SerializeField]
    CBFI_Cursor cursor;

    /// <summary>
    /// True only while the ActionSelection coroutine runs; it gates LateUpdate and every UI
    /// handler, and stops a second run from starting.
    /// </summary>
    bool inSelection = false;

    /// <summary>
    /// Moves made in the current turn. It is kept on the owner because a new State_Selection is
    /// built for each action, so the one-move limit outlasts each state; reset to 0 when a turn
    /// starts.
    /// </summary>
    int moveCount = 0;

    /// <summary>
    /// Per-action state, replaced at each round of the selection loop.
    /// </summary>
    State_Selection state_selection;

    public bool InSelection
    {
        get
        {
            return inSelection;
        }
    }

    /// <summary>
    /// Reports whether the player is steering an action's target; false before any state exists.
    /// </summary>
    public bool InNodeSelection
    {
        get
        {
            if(this.state_selection != null)
                return this.state_selection.inNodeControl;

            return false;
        }
    }

    void Start()
    {
        inSelection = false;
    }

    void selectionUpdate()
    {

        if (state_selection != null)
            state_selection.Update();
    }

    /// <summary>
    /// Runs after all Update calls each frame, and only while a selection is active.
    /// </summary>
    void LateUpdate()
    {
        if (inSelection)
        {
            selectionUpdate();
        }
    }

    class CActionChainViewData
    {
        public CB_ActionNodeView m_nodeView;
        public CBUI_Card cardUI;
        public CB_ActionNode actionNode;

    }

    class State_Base
    {
        protected CBUI_ActionSelection ActionSelection;

        public State_Base(CBUI_ActionSelection action_selection)
        {
            ActionSelection = action_selection;
        }
    }

    CActionChainViewData actionChainViews;
    CB_TurnData turnData;

    /// <summary>
    /// Stops the node view's coroutines before destroying its object, then drops the chain data, so
    /// callers must read actionChainViews.actionNode before calling this.
    /// </summary>
    void RemoveNodeView()
    {
        if (actionChainViews != null)
        {
            if (actionChainViews.m_nodeView != null)
            {
                actionChainViews.m_nodeView.StopAllCoroutines();
                UnityEngine.Object.Destroy(actionChainViews.m_nodeView.gameObject);
            }
            actionChainViews = null;
        }
    }

    /// <summary>
    /// Each UI handler below does nothing and returns false outside a selection; otherwise it hides
    /// the extra unit HUDs and forwards to the current state, returning false when no state exists.
    /// </summary>
    public bool UIEvent_MoveCard(CBUI_MoveBtn movebtn)
    {
        if (!inSelection)
            return false;

        CSingleton<CBUI_Manager>.Instance.HideAllExtraUnitHud();
        if (state_selection != null)
        {
            return state_selection.UIEvent_MoveCard(movebtn);
        }

        return false;
    }

    public bool UIAddCard(CBUI_Card card)
    {
        if (!inSelection)
            return false;
        
        CSingleton<CBUI_Manager>.Instance.HideAllExtraUnitHud();
        if (state_selection != null)
        {
            return state_selection.UIAddCard(card);
        }

        return false;
    }

    public bool UIClearCard()
    {

        if (!inSelection)
            return false;
        
        CSingleton<CBUI_Manager>.Instance.HideAllExtraUnitHud();
        if (state_selection != null)
        {
            return state_selection.UIClearCard();
        }

        return false;
    }

    public bool UIEvent_Discard(CBUI_Card card)
    {
        if (!inSelection)
            return false;

        CSingleton<CBUI_Manager>.Instance.HideAllExtraUnitHud();
        if (state_selection != null)
        {
            return state_selection.UIEvent_Discard(card);
        }
        return false;
    }

    public void UIEvent_TurnEnded()
    {
        if (!inSelection)
            return;
        
        CSingleton<CBUI_Manager>.Instance.HideAllExtraUnitHud();
        if (state_selection != null)
        {
            state_selection.UIEvent_TurnEnded();
        }
        return;
    }

    public void UIEvent_MoveConfirm()
    {
        if (!inSelection)
            return;

        CSingleton<CBUI_Manager>.Instance.HideAllExtraUnitHud();
        if (state_selection != null)
        {
            state_selection.UIEvent_MoveConfirm();
        }

        return;
    }

    public void UIEvent_MoveCancel()
    {
        if (!inSelection)
            return;

        CSingleton<CBUI_Manager>.Instance.HideAllExtraUnitHud();
        if (state_selection != null)
        {
            state_selection.UIEvent_MoveCancel();
        }

        return;
    }

    /// <summary>
    /// Exits at once if a selection is already running. Otherwise it resets the wait and move
    /// buttons, clears any leftover node view and zeroes the move counter before the loop. It also
    /// shows the unit's portrait and cost.
    /// </summary>
    public IEnumerator ActionSelection(CB_TurnData turnData)
    {
        if (!inSelection)
        {
            this.turnData = turnData;
            
            inSelection = true;
            m_waitBtn.m_mode = CBUI_WaitBtn.Mode.WAIT;
            CBUI_MoveBtn.Instance.m_HightLight = CBUI_MoveBtn.EHightLight.ON;
            RemoveNodeView();
            moveCount = 0;

            bigThumbInfo.SetChar(turnData.m_currentUnit, turnData);
            CSingleton<CBUI_CostMeter>.Instance.SetCost(turnData);
            CSingleton<CBUI_Manager>.Instance.ShowBigThumb(true);
            while (true)
            {
                if (turnData.m_currentUnit.GetStatus("Active").String != "Inactive")
                {
                    state_selection = new State_Selection(this);
                    // Steps the state's UserSelect by hand, yielding whatever it yields, so this
                    // coroutine resumes only once that state clears its selection flag.
                    IEnumerator corUS = CB_Coroutine.StartSeamlessCoroutine(state_selection.UserSelect());
                    while (corUS.MoveNext()) yield return corUS.Current;

                    State_Selection ss = state_selection;
                    if (ss.actionNode != null)
                    {
                        turnData.m_actions.Add(ss.actionNode);
                        CSingleton<CBUI_CostMeter>.Instance.SetCost(turnData);
                        // Plays only the node just added: with three recorded actions the index
                        // passed is 2.
                        IEnumerator corAction = CB_Coroutine.StartSeamlessCoroutine(turnData.m_currentUnit.unitView.OnSingleAction(turnData, turnData.m_actions.Count - 1));
                        while (corAction.MoveNext()) yield return corAction.Current;

                        // The card leaves the hand, by its container id, only after its action has
                        // played.
                        CB_Manager.Instance.RemoveCardInHand(ss.actionNode.actionContainer.m_id);
                        CBUI_CardBar.Instance.ReFresh();
                    }

                    CBUI_CardBar.Instance.showCardInAction(true);
                    // END ends the turn; any other result loops for another action unless the
                    // unit's Health status reads Dead.
                    if (ss.actionType == State_Selection.UIActionType.END)
                    {
                        CSingleton<CBUI_CostMeter>.Instance.SetCost(turnData);
                        ss = null;
                        break;
                    }
                    else
                    {
                        if (turnData.m_currentUnit.GetStatus("Health").String == "Dead")
                        {
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
            inSelection = false;
        }
    }

    [System.Serializable]
    public class Reference
    {
        public CBUI_ActionCursor cursor;
        public CBUI_ActionSelection_MoveConfrim MoveConfirm;


    }
}
