/// <summary>
/// Before general setup, sets the animation id from the unit's SpawnEffect parameter, falling back
/// to a default effect id.
/// </summary>
public class CB_Buff_UnitSpawnEffect : CB_Buff_General
{
	public override string GetBuffClassName()
	{
		return "UnitSpawnEffect";
	}

	protected override void OnSetup()
	{
		buffData.m_param["Animation"].Object["ActionAnimationId"].String = unitObject.unitData.m_param.GetString("SpawnEffect", "vfx_spawnEffect_default");
		Setup_Buff_General();
	}
}
