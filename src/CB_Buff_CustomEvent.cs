/*
 * Fires a one-shot custom message: on attach it reads an event name and a parameter object from
 * the buff parameters, starts a coroutine that sends them through CB_Manager, then detaches at
 * once.
 */
using IxriTro.Discription.Standard;
using UnityEngine;

public class CB_Buff_CustomEvent : CB_Buff
{
    public override string GetBuffClassName()
    {
        return "CustomEvent";
    }

    protected override void OnAttach()
    {
        BuffInfo buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);

        //发送消息
        CB_Coroutine.StartNewCoroutine(CSingleton<CB_Manager>.Instance.SendCustomMessage(buffInfo.Event, buffInfo.Param));

        //自身消除
        Detach();
    }


    public class BuffInfo
    {
        public string Event;
        public CSON Param = new CSON();
    }
}
