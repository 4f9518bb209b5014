/*
 * Shows one dialog line with the unit's circle thumbnail on attach, then detaches. The line comes
 * from localization when a LocalizationId is given, else from the literal Line text.
 */
using System.Collections;
using IxriTro.Discription.Standard;

public class CB_Buff_Dialog : CB_Buff
{
    BuffInfo buffInfo;
    public override string GetBuffClassName()
    {
        return "Dialog";
    }

    protected override void OnAttach()
    {
        UnityEngine.Debug.Log(buffData.m_param);
        base.OnAttach();

         buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);

         CB_ActionNode actionNode = CSON.FromCSON<CB_ActionNode>(buffData.m_param);
        // The localization lookup uses the category, the description id of the action carried in
        // the parameters, and the LocalizationId, so the parameters must also describe an action
        // node.
        if(!string.IsNullOrEmpty(buffInfo.LocalizationId))
        {
            CB_Coroutine_Utility.Next(Wait(unitObject.unitData.UnitAsset.CircleThumb, CLocalizationManager.GetString(buffInfo.LocalizationCategory,actionNode.actionContainer.m_actionData.m_desc.m_id, buffInfo.LocalizationId)));
        }
        else
        {
            CB_Coroutine_Utility.Next(Wait(unitObject.unitData.UnitAsset.CircleThumb, buffInfo.Line));
        }
        

        Detach();
    }

    IEnumerator Wait(UnityEngine.Sprite sp, string line)
    {
        CSingleton<CB_DialogManager>.Instance.Show(sp, line);
        yield break;
    }

    class BuffInfo
    {
        public string Line;
        public string LocalizationId;
        public string LocalizationCategory;
    }
}
