/// <summary>
/// Before general setup, sets the animation id from the unit's DeadEffect parameter, falling back
/// to a default effect id.
/// </summary>
public class CB_Buff_UnitDeadEffect : CB_Buff_General
{
	public override string GetBuffClassName()
	{
		return "UnitDeadEffect";
	}

	protected override void OnSetup()
	{
		buffData.m_param["Animation"].Object["ActionAnimationId"].String = unitObject.unitData.m_param.GetString("DeadEffect", "vfx_deadEffect_Default");
		Setup_Buff_General();
	}
}
