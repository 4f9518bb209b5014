/*
 * Kills its unit on attach, queues the death animation with no damage info, then detaches.
 */
using System.Collections;
using IxriTro.Discription.Standard;

//Caster 伤害来源

//计算属性来自父
public class CB_Buff_Kill : CB_Buff_General
{
    public override string GetBuffClassName()
    {
        return "Kill";
    }

    protected override void OnAttach()
    {
        base.OnAttach();

        unitObject.Kill();
        // The kill takes effect at once; only the animation waits in the queue.
        CB_Coroutine_Utility.Next(Wait());
        Detach();
    }

    private IEnumerator Wait()
    {
        unitObject.unitView.reference.animationHelper.PlayDead(null);
        yield break;
    }

}
