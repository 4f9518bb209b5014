/*
 * Holds the per-action state that turns player input into one CB_ActionNode. A UI event such as
 * UIAddCard, UIEvent_MoveCard or UIEvent_Discard builds and checks a node, stores it in the
 * owner's chain view and usually enters node control. Update then follows the mouse on the floor,
 * re-runs the node view's Control and previews the result. On mouse release it commits the node,
 * opens the move confirm widget or clears the card. Clearing inselection ends UserSelect, and the
 * owner's loop then reads actionNode and actionType; a move commits only after a MoveConfrim
 * message that doesn't report Fail.
 */
using System.Collections;
using UnityEngine;
using IxriTro.Discription.Standard;

public partial class CBUI_ActionSelection : CSingleton<CBUI_ActionSelection>
{
	private class State_Selection : State_Base
    {
        #region Enum

        public enum UIActionType
        {
            NONE,
            CARD,
            END
        }

        public enum UICardType
        {
            CARD,
            MOVE,
            SKILL
        };


        enum NodeState
        {
            NONE,
            VALID,
            NOT_VALID
        }

        #endregion

        /// <summary>
        /// Read by the owner's loop: END stops the turn, any other value lets it ask for another
        /// action.
        /// </summary>
        public UIActionType actionType;

        /// <summary>
        /// Chooses what a valid mouse release does in Update.
        /// </summary>
        public UICardType cardType;
        /// <summary>
        /// The node the owner's loop records once UserSelect returns; null means nothing is
        /// recorded.
        /// </summary>
        public CB_ActionNode actionNode;

        /// <summary>
        /// Keeps UserSelect waiting; set false to hand control back to the owner's loop.
        /// </summary>
        bool inselection = false;
        /// <summary>
        /// True while the mouse is steering a node's target in Update.
        /// </summary>
        public bool inNodeControl = false;

        /// <summary>
        /// Result of the latest Control pass; NONE means no pass has run since the node was set up,
        /// so a release then only stops the preview.
        /// </summary>
        NodeState NodeValid = NodeState.NONE;

        public State_Selection(CBUI_ActionSelection action_selection) : base(action_selection)
        { }

        /// <summary>
        /// Returns the container when the unit's class list contains the action's unit class;
        /// otherwise shows the class error and returns null.
        /// </summary>
        public CB_ActionContainer ValidActionContainer(CB_UnitObject unitObj, CB_ActionContainer actionContainer)
        {
            if (unitObj.unitData.ContainClass(actionContainer.m_actionData.m_desc.m_unitClass))
                return actionContainer;
            else
                CSingleton<CBUI_ErrorMessage>.Instance.Show(CLocalizationManager.GetString("_Battle_Error", "ClassNotMatch"));
                return null;
        }

        /// <summary>
        /// Builds a node only if the class check passes and the SP left after the cost is not
        /// negative. With 5 SP a cost of 3 passes (5 - 3 = 2), while a cost of 6 fails, showing the
        /// SP error and flashing the cost meter.
        /// </summary>
        public CB_ActionNode GetActionNode(CB_TurnData td, CB_ActionContainer actionContainer)
        {
            CB_UnitObject attacker = td.m_currentUnit;
            CB_ActionNode actionNode = new CB_ActionNode();
            actionNode.actionContainer = ValidActionContainer(attacker, actionContainer);

            if (actionNode.actionContainer == null)
                return null;

            int currentSP = td.m_currentSP;
            if ((currentSP - actionNode.actionContainer.m_actionData.m_action.SPCost()) >= 0)
                return actionNode;
            else
                CSingleton<CBUI_ErrorMessage>.Instance.Show(CLocalizationManager.GetString("_Battle_Error", "SPNotEnough"));
                CSingleton<CBUI_CostMeter>.Instance.ShowError();
                return null;
        }

        #region Preview

        /// <summary>
        /// Resets every targetable unit to selectable with no HP preview, then marks the action's
        /// targets and previews their HP after the effect's damage.
        /// </summary>
        public void ShowPreview(CB_UnitObject self, CB_Action ac, CB_ActionNode an)
        {
            CB_UnitObject[] all_target = CB_Manager.Instance.WorldData.m_activeTargetableUnits;
            CBUI_UnitQueue queue = CBUI_UnitQueue.Instance;
            foreach (var item in all_target)
            {
                item.unitView.Select(CB_UnitView.ESelectionMode.Selectable);
                item.unitView.hud.StopHpPreview();
                queue.SetTargetedUnit(false, item.m_id);
            }

            var targets = ac.GetTarget(self, an);
            
            IxriTro.Discription.Standard.CActionEffectInfo effect = IxriTro.Discription.Standard.CActionReader.ReadActionEffectInfo(an.actionContainer.m_actionData.m_param.GetObject("Effect"));
            CB_Damage damage = self.GetDamage(effect);

            foreach (var i in targets)
            {
                i.unitView.Select(CB_UnitView.ESelectionMode.Target);
                // Physical and magical damage are reduced by the target's Def or Res: HP 30,
                // physical damage 12, Def 5 gives 30 - (12 - 5) = 23. Heal adds instead, and the
                // shown value is kept in 0..HpMax, so HP 28 healed by 10 with HpMax 30 shows 30.
                int Hp = i.m_hp;
                switch (damage.damageType)
                {
                    case EB_DamageType.REAL_DAMAGE:
                        Hp -= damage.damage;
                        break;
                    case EB_DamageType.PHYISCAL_DAMAGE:
                        Hp -= damage.damage - i.GetStatus("Def").Int;
                        break;
                    case EB_DamageType.MAGICAL_DAMAGE:
                        Hp -= damage.damage - i.GetStatus("Res").Int;
                        break;
                    case EB_DamageType.HEAL:
                        Hp += damage.damage;
                        break;
                }
                Hp = Mathf.Max(0, Hp);

                i.unitView.hud.ShowHpPreview(Mathf.Clamp(Hp, 0, i.GetStatus("HpMax").Int));
                queue.SetTargetedUnit(true, i.m_id);
            }
        }

        /// <summary>
        /// Undoes ShowPreview on every targetable unit and resets the scene tint to white.
        /// </summary>
        public void StopPreview()
        {
            CB_UnitObject[] all_target = CB_Manager.Instance.WorldData.m_activeTargetableUnits;
            CBUI_UnitQueue queue = CBUI_UnitQueue.Instance;
            foreach ( var item in all_target)
            {
                item.unitView.Select(CB_UnitView.ESelectionMode.None);
                item.unitView.SetColor(CB_UnitView.EUnitColorMode.None);
                item.unitView.hud.StopHpPreview();
                queue.SetTargetedUnit(false, item.m_id);
            }

            CSingleton<CBUI_Manager>.Instance.SetSceneTincArea(Color.white);
        }

        #endregion

        #region Update
        
        /// <summary>
        /// Last floor position Control was run for; Update re-runs Control only when the mouse's
        /// floor position differs.
        /// </summary>
        Vector3 targetO = Vector3.zero;

        /// <summary>
        /// Does nothing unless a selection is open and a node is being steered.
        /// </summary>
        public void Update()
        {
            if (!inselection)
                return;

            if (inNodeControl)
            {
                if (ActionSelection.actionChainViews != null)
                {
                    Rect sceneArea = CSingleton<CBUI_Manager>.Instance.m_SceneControlArea;

                    CBUI_ActionSelection.CActionChainViewData AC = ActionSelection.actionChainViews;
                    CB_ActionData AD = AC.actionNode.actionContainer.m_actionData;

                    // The node view is made lazily, and only once the mouse lies inside the scene
                    // control area, converted through the UI camera relative to this object; until
                    // then the frame is skipped.
                    if (AC.m_nodeView == null)
                    {
                        if(sceneArea.Contains(CBUI_Camera.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition) - ActionSelection.transform.position))
                        {
                            AC.m_nodeView = AD.m_action.CreateActionNodeView();
                            ActionSelection.cursor.gameObject.SetActive(true);
                            ActionSelection.cursor.setLoc(targetO);
                            // The 0.1 offset makes targetO differ from this frame's floor point,
                            // so the comparison below is sure to run Control on the first pass.
                            targetO = CB_Camera.Instance.ToFloorPosition(Input.mousePosition) + new Vector3(0,0,0.1f);
                        }
                        else
                        {
                            return;
                        }
                    }

                    Vector3 v;
                    v = CB_Camera.Instance.ToFloorPosition(Input.mousePosition);

                    if (targetO != v)
                    {
                        CBUI_ActionSelection.CActionChainViewData ac = ActionSelection.actionChainViews;
                            Vector3 p0 = CB_Manager.Instance.WorldData.m_currentUnit.m_position.ToVector3();
                        CB_ActionNodeView nodeview = ac.m_nodeView;
                        CB_ActionNode node = ac.actionNode;

                        // Control recomputes the node from the unit's position p0 toward the mouse
                        // floor point v; its start and end positions are used below.
                        nodeview.Control(p0, v, ActionSelection.turnData.m_currentUnit, node);


                        if (nodeview.action.Valid(ActionSelection.turnData.m_currentUnit, node))
                        {
                            ShowPreview(ActionSelection.turnData.m_currentUnit, nodeview.action, node);
                            NodeValid = NodeState.VALID;
                        }
                        else
                        {
                            NodeValid = NodeState.NOT_VALID;
                        }

                        // A move that ends on its start tile is refused even when the action calls
                        // it valid.
                        if (cardType == UICardType.MOVE && node.m_posUnitStart == node.m_posUnitEnd)
                        {
                            NodeValid = NodeState.NOT_VALID;
                        }

                        nodeview.SetLocationAvailable(NodeValid == NodeState.VALID);
                        targetO = v;

                        // With no displacement the cursor marks the action's target position;
                        // otherwise it marks where the unit ends up.
                        if (node.m_posUnitStart == node.m_posUnitEnd)            
                        {
                            ActionSelection.cursor.setLoc(node.m_actionPosition.ToVector3());
                        }
                        else
                        {
                            ActionSelection.cursor.setLoc(node.m_posUnitEnd.ToVector3());
                        }
                    }

                    // UI-Event ...
                    if (Input.GetMouseButtonUp(0))
                    {
                        // A valid CARD or SKILL release commits the node and ends UserSelect;
                        // actionType finishes as NONE, so the owner's loop records the node and
                        // continues.
                        if (NodeValid == NodeState.VALID)
                        {
                             if (cardType == UICardType.CARD)
                            {
                               
                                    ActionSelection.m_waitBtn.m_mode = CBUI_WaitBtn.Mode.END;
                                inselection = false;
                                actionType = UIActionType.CARD;
                                actionNode = ActionSelection.actionChainViews.actionNode;

                                inNodeControl = false;
                                NodeValid = NodeState.NONE;
                                actionType = UIActionType.NONE;
                                ActionSelection.cursor.gameObject.SetActive(false);
                                ActionSelection.RemoveNodeView();

                            }
                            else if (cardType == UICardType.MOVE)
                            {

                                // A valid move is not committed yet. It counts against the move
                                // limit at once, stops steering and waits for the confirm widget
                                // at the move's end tile. The chain view is kept because the
                                // confirm reads its node.
                                ActionSelection.moveCount++;
                                inNodeControl = false;
                                NodeValid = NodeState.NONE;
                                actionType = UIActionType.NONE;
                                ActionSelection.cursor.gameObject.SetActive(false);

                                waitingMoveConfrim = true;
                                ActionSelection.reference.MoveConfirm.Show(ActionSelection.actionChainViews.actionNode.m_posUnitEnd.ToVector3());

                            }
                            else if (cardType == UICardType.SKILL)
                            {
                                         ActionSelection.m_waitBtn.m_mode = CBUI_WaitBtn.Mode.END;
                                if (ActionSelection.turnData.m_currentUnit.m_skill.Count >= 0)
                                {
                                    // Puts the unit's first skill on full cooldown as the skill is
                                    // committed.
                                    ActionSelection.turnData.m_currentUnit.m_skill[0].CoolDown = ActionSelection.turnData.m_currentUnit.m_skill[0].FullCoolDown;
                                }
                                inselection = false;
                                actionType = UIActionType.CARD;
                                actionNode = ActionSelection.actionChainViews.actionNode;

                                inNodeControl = false;
                                NodeValid = NodeState.NONE;
                                actionType = UIActionType.NONE;
                                ActionSelection.cursor.gameObject.SetActive(false);
                                ActionSelection.RemoveNodeView();
                            }
                        }
                        else if (NodeValid == NodeState.NOT_VALID)
                        {
                                        
                            // An invalid release drops the card and its node view; both branches
                            // clear the same way.
                            if (cardType == UICardType.MOVE)
                            {
                                UIClearCard();
                            }
                            else
                            {
                                UIClearCard();
                            }

                            inNodeControl = false;

                            NodeValid = NodeState.NONE;
                            actionType = UIActionType.NONE;
                            ActionSelection.cursor.gameObject.SetActive(false);
                            ActionSelection.RemoveNodeView();


                        }
                        // Runs on every release, even when the node was still NONE.
                        StopPreview();
                    }
                }
            }
            
        }
        #endregion

        #region UI Event

        /// <summary>
        /// Set after a valid move release; until then confirm and cancel just clear the card.
        /// </summary>
        bool waitingMoveConfrim = false;
        /// <summary>
        /// Latches once a confirm or cancel starts, so a second press of either is ignored until
        /// UIEvent_MoveCard resets it or the confirm fails.
        /// </summary>
        bool movec = false;
        public void UIEvent_MoveConfirm()
        {
            if (!waitingMoveConfrim)
            {
                UIClearCard();
            }
            else
            {
                if (movec)
                    return;

                movec = true;
                CB_Coroutine.StartNewCoroutine(WaitMoveConfrim());
            }
        }

        /// <summary>
        /// Sends the end tile in a MoveConfrim message and waits for it to finish; a Result entry
        /// of Fail in the same param object undoes the move.
        /// </summary>
        private IEnumerator WaitMoveConfrim()
        {
            CSON param = new CSON();
            param["Position"].GridVector = actionNode.m_posUnitEnd;
            IEnumerator CMC = CB_Coroutine.StartSeamlessCoroutine(CB_Manager.Instance.SendCustomMessage("MoveConfrim", param, null));
            while(CMC.MoveNext()) yield return CMC.Current;

            if(param.ContainsKey("Result") && param.GetString("Result", string.Empty) == "Fail")
            {
                // The latch is released first; otherwise UIEvent_MoveCancel would return at its
                // own movec check and nothing would be undone.
                movec = false;
                UIEvent_MoveCancel();
                yield break;
            }

            ActionSelection.m_waitBtn.m_mode = CBUI_WaitBtn.Mode.END;
            inselection = false;
            actionType = UIActionType.CARD;
            // The node is taken from the chain view before RemoveNodeView drops it.
            actionNode = ActionSelection.actionChainViews.actionNode;

            inNodeControl = false;
            ActionSelection.RemoveNodeView();
            CSingleton<CBUI_CardBar>.Instance.showCardInAction(true);
        }

        /// <summary>
        /// Cancelling a pending move clears the card, gives the move back to the counter and resets
        /// the move button to match.
        /// </summary>
        public void UIEvent_MoveCancel()
        {
            if (!waitingMoveConfrim)
            {
                UIClearCard();
            }
            else
            {
                if (movec)
                    return;

                movec = true;
                UIClearCard();

                inNodeControl = false;
                NodeValid = NodeState.NONE;
                actionType = UIActionType.NONE;
                ActionSelection.cursor.gameObject.SetActive(false);
                ActionSelection.RemoveNodeView();

                ActionSelection.moveCount--;
                SetMoveBtn();

                CSingleton<CBUI_CardBar>.Instance.showCardInAction(true);
            }


        }

        /// <summary>
        /// Restarts view control, then yields each end of frame until a handler or Update clears
        /// inselection.
        /// </summary>
        public IEnumerator UserSelect()
        {
            CSingleton<CBUI_ViewControl>.Instance.StartViewControl();
            inselection = true;
            WaitForEndOfFrame weof = new WaitForEndOfFrame();

            while (inselection)
                yield return weof;

        }

        /// <summary>
        /// ON when no move has been made; with a move made, CANCEL if the last recorded action is
        /// the move card, else OFF.
        /// </summary>
        void SetMoveBtn()
        {
            if (ActionSelection.moveCount > 0)
            {
                if (ActionSelection.turnData.m_actions.Count > 0 && ActionSelection.turnData.m_actions[ActionSelection.turnData.m_actions.Count - 1].actionContainer.m_actionData.m_desc.m_id == "_card_move")
                {
                CBUI_MoveBtn.Instance.m_HightLight = CBUI_MoveBtn.EHightLight.CANCEL;
                }
                else
                {
                CBUI_MoveBtn.Instance.m_HightLight = CBUI_MoveBtn.EHightLight.OFF;
                }
            }
            else
            {
                CBUI_MoveBtn.Instance.m_HightLight = CBUI_MoveBtn.EHightLight.ON;
            }
        }

        /// <summary>
        /// Leaves node control, then rebuilds the turn queue, cost meter, card bar and move button
        /// from turn data and the hand; always returns true.
        /// </summary>
        public bool UIClearCard()
        {
            StopPreview();
            inNodeControl = false;

            NodeValid = NodeState.NONE;

            ActionSelection.cursor.gameObject.SetActive(false);
            ActionSelection.RemoveNodeView();

            CB_Coroutine.StartNewCoroutine(CSingleton<CBUI_UnitQueue>.Instance.SetTurnQueue(ActionSelection.turnData));
            CSingleton<CBUI_CostMeter>.Instance.SetCost(ActionSelection.turnData);
            CSingleton<CBUI_ActionSelection>.Instance.m_cardBar.SetCardUI(ActionSelection.turnData.m_currentUnit, CSingleton<CB_Manager>.Instance.GetCardsInHand(ActionSelection.turnData.m_currentUnit.m_team), false);
            SetMoveBtn();
            CSingleton<CBUI_CardBar>.Instance.showCardInAction(true);
            return true;
        }

        /// <summary>
        /// Skill cards need the unit's first skill to exist and be available. Their node is built
        /// from that skill's action id under the unit's team, not from the card; other cards use
        /// their own container.
        /// </summary>
        public bool UIAddCard(CBUI_Card card)
        {
            CB_ActionNode AN;
            if (card.actionContainer.m_actionData.m_category == CB_ActionData.EActionCategory.SKILL)
            {
                if (ActionSelection.turnData.m_currentUnit.m_skill.Count <= 0)
                {
                    CSingleton<CBUI_ErrorMessage>.Instance.Show(CLocalizationManager.GetString("_Battle_Error", "SkillNotReady"));
                    return false;
                }
                if (!ActionSelection.turnData.m_currentUnit.m_skill[0].Available())
                {
                    CSingleton<CBUI_ErrorMessage>.Instance.Show(CLocalizationManager.GetString("_Battle_Error", "SkillNotReady"));
                    return false;
                }
                CB_ActionContainer skill = CB_ActionContainer.Build(ActionSelection.turnData.m_currentUnit.m_skill[0].Actionid);
                skill.m_ownerTeam = ActionSelection.turnData.m_currentUnit.m_team;
                AN = GetActionNode(ActionSelection.turnData, skill);
            }
            else
                AN = GetActionNode(ActionSelection.turnData, card.actionContainer);

            if (AN == null)
                return false;

            ActionSelection.actionChainViews = new CBUI_ActionSelection.CActionChainViewData();
            ActionSelection.actionChainViews.cardUI = card;
            ActionSelection.actionChainViews.actionNode = AN;

            NodeValid = NodeState.NONE;
            inNodeControl = true;

            cardType = UICardType.CARD;
            if (card.actionContainer.m_actionData.m_category == CB_ActionData.EActionCategory.SKILL)
            {
                cardType = UICardType.SKILL;
            }
            // Previews spending: with 5 SP and a cost of 3 the cost meter shows 2.
            CSingleton<CBUI_UnitQueue>.Instance.SetSPUsing(ActionSelection.turnData, ActionSelection.turnData.m_currentUnit, ActionSelection.turnData.m_currentSP, AN.actionContainer.m_actionData.m_action.SPCost());
            CSingleton<CBUI_CostMeter>.Instance.SetCostUsing(ActionSelection.turnData.m_currentSP - AN.actionContainer.m_actionData.m_action.SPCost());

            SetMoveBtn();

            CSingleton<CBUI_CardBar>.Instance.showCardInAction(false);
            return true;
        }

        /// <summary>
        /// Discarding needs no target: the node is built, placed at the unit's position and
        /// committed at once, so UserSelect ends without node control running.
        /// </summary>
        public bool UIEvent_Discard(CBUI_Card card)
        {
            CB_ActionContainer discard = CB_ActionContainer.Build("_Card_Discard");
            // Takes the card's id so the owner's loop removes this card from hand; the SP cost
            // comes from the unit's DiscardSP status.
            discard.m_id = card.actionContainer.m_id;
             discard.m_actionData.m_SP = ActionSelection.turnData.m_currentUnit.GetStatus("DiscardSP").Int;
            CB_ActionNode AN = GetActionNode(ActionSelection.turnData, discard);
            // On failure only the queue, cost meter and card bar are refreshed.
            if (AN == null)
            {
                CB_Coroutine.StartNewCoroutine(CSingleton<CBUI_UnitQueue>.Instance.SetTurnQueue(ActionSelection.turnData));
                CSingleton<CBUI_CostMeter>.Instance.SetCost(ActionSelection.turnData);
                CSingleton<CBUI_ActionSelection>.Instance.m_cardBar.SetCardUI(ActionSelection.turnData.m_currentUnit, CSingleton<CB_Manager>.Instance.GetCardsInHand(ActionSelection.turnData.m_currentUnit.m_team), false);

                return false;
            }

            AN.m_posUnitStart = ActionSelection.turnData.m_currentUnit.m_position;
            AN.m_posUnitEnd = AN.m_posUnitStart;
            AN.m_actionPosition = AN.m_posUnitStart;


            ActionSelection.actionChainViews = new CBUI_ActionSelection.CActionChainViewData();
            ActionSelection.actionChainViews.cardUI = card;
            ActionSelection.actionChainViews.actionNode = AN;
            NodeValid = NodeState.NONE;
            inNodeControl = true;
            cardType = UICardType.CARD;
            CSingleton<CBUI_UnitQueue>.Instance.SetSPUsing(ActionSelection.turnData, ActionSelection.turnData.m_currentUnit, ActionSelection.turnData.m_currentSP, AN.actionContainer.m_actionData.m_action.SPCost());
            CSingleton<CBUI_CostMeter>.Instance.SetCostUsing(ActionSelection.turnData.m_currentSP - AN.actionContainer.m_actionData.m_action.SPCost());
            CSingleton<CB_Manager>.Instance.DiscardAndReplaceCardInHard(discard.m_id);
            ActionSelection.m_waitBtn.m_mode = CBUI_WaitBtn.Mode.END;
            SetMoveBtn();
            inselection = false;
            actionNode = AN;

            CSingleton<CBUI_CardBar>.Instance.showCardInAction(true);
            return true;
        }

        /// <summary>
        /// Ends the selection with END. When no action has been recorded this turn, a wait node is
        /// built so the loop records and plays it before stopping.
        /// </summary>
        public void UIEvent_TurnEnded()
        {
            if (ActionSelection.turnData.m_actions.Count > 0)
            {
                CSingleton<CBUI_ViewControl>.Instance.StartViewControl();
                actionType = UIActionType.END;
            }
            else
            {
                actionNode= CB_ActionNode.Build("_card_wait", ActionSelection.turnData.m_currentUnit);
                actionType = UIActionType.END;
                CSingleton<CBUI_ViewControl>.Instance.StartViewControl();
            }
            inselection = false;
            CSingleton<CBUI_CardBar>.Instance.showCardInAction(true);
        }
        
        /// <summary>
        /// Refused while another node is being steered or once a move has been made this turn.
        /// Start and end both sit at the unit's tile, so Update marks the move invalid until the
        /// mouse reaches another tile. View control is stopped while the drag runs.
        /// </summary>
        public bool UIEvent_MoveCard(CBUI_MoveBtn movebtn)
        {
            if (inNodeControl)
                return false;

            if (ActionSelection.moveCount > 0)
            {
                CSingleton<CBUI_ErrorMessage>.Instance.Show(CLocalizationManager.GetString("_Battle_Error", "MoveLimit"));
                return false;
            }

            actionType = UIActionType.CARD;
            cardType = UICardType.MOVE;

            CB_ActionContainer CAC = CB_ActionContainer.Build("_card_move");
            actionNode = GetActionNode(ActionSelection.turnData, CAC);

            if (actionNode == null)
                return false;

            actionNode.m_posUnitStart = ActionSelection.turnData.m_currentUnit.m_position;
            actionNode.m_posUnitEnd = ActionSelection.turnData.m_currentUnit.m_position;


            ActionSelection.actionChainViews = new CBUI_ActionSelection.CActionChainViewData();
            ActionSelection.actionChainViews.actionNode = actionNode;

            NodeValid = NodeState.NONE;
            inNodeControl = true;

            CSingleton<CBUI_ViewControl>.Instance.StopViewControl();

            CSingleton<CBUI_UnitQueue>.Instance.SetSPUsing(ActionSelection.turnData, ActionSelection.turnData.m_currentUnit, ActionSelection.turnData.m_currentSP, CAC.m_actionData.m_action.SPCost());
            CSingleton<CBUI_CostMeter>.Instance.SetCostUsing(ActionSelection.turnData.m_currentSP - CAC.m_actionData.m_action.SPCost());
            movec = false;

            CSingleton<CBUI_CardBar>.Instance.showCardInAction(false);
            return true;
        }
        #endregion

    }
}
