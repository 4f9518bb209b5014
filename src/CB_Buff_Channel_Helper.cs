/*
 * Keeps a channelled action's view following its caster: once the unit view's local position
 * differs from the stored start, Update rewrites the start, may shift the action point, and
 * redraws the view. Setup must run before the first Update.
 */
using UnityEngine;

public class CB_Buff_Channel_Helper : MonoBehaviour
{
    private CB_ActionNode _actionNode;
    private CB_ActionNode _actionNodeOrigin;
    private CB_ActionNodeView _actionNodeView;
    private CB_UnitView _unitview;
    private CB_Buff_Channel.EChannelFollowType _follow;

    public void Setup(CB_UnitObject unit, CB_ActionNode an, CB_ActionNodeView anv, CB_Buff_Channel.EChannelFollowType follow)
    {
        _unitview = unit.unitView;
        _actionNode = an.Clone();
        _actionNodeOrigin = an.Clone();
        _actionNodeView = anv;
        _follow = follow;
    }

    void Update()
    {
        if (_unitview.transform.localPosition != _actionNode.m_posUnitStart.ToVector3())
        {
            _actionNode.m_posUnitStart = _unitview.transform.localPosition.ToGridVector();
            if (_follow == CB_Buff_Channel.EChannelFollowType.UnitPosition)
            {
                // Keeps the original start-to-action offset. For example, origin action (5,2),
                // origin start (3,2) and the unit now at (4,3) give (6,3).
                _actionNode.m_actionPosition = _actionNodeOrigin.m_actionPosition - _actionNodeOrigin.m_posUnitStart + _actionNode.m_posUnitStart;
            }
            _actionNodeView.SetView(_unitview.unitObject, _actionNode, false);
        }
    }
}
