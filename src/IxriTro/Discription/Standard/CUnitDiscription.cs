/*
 * String keys for unit stats and for the unit's buff, skill, active, health and level sections.
 * Where a class holds both a Key and other constants, Key names the section and the others name
 * its fields or allowed values.
 */
namespace IxriTro.Discription.Standard
{
    public static class CUnitDiscription
    {
        #region Stat
        public const string HP = "Hp";
        public const string HP_PERCENT = "HpPercent";
        public const string HP_MAX = "HpMax";
        public const string BASE_DELAY = "BaseDelay";
        /// <summary>
        /// The attack and defence keys use short forms: Str, Int, Def and Res.
        /// </summary>
        public const string PHYSICAL_ATTACK_POWER = "Str";
        public const string MAGICAL_ATTACK_POWER = "Int";
        public const string PHYSICAL_DEFENCE = "Def";
        public const string MAGICAL_DEFENCE = "Res";
        public const string MOVE_DISTANCE = "MoveDistance";
        public const string TARGETABLE = "Targetable";
        public const string DISCARD_SP = "DiscardSP";
        public const string MAX_SP = "MaxSP";

        #endregion
        #region BUFF
        public static class BUFF
        {
            public const string Key = "Buff";
        }
        #endregion
        #region Skill
        public static class SKILL
        {
            public const string Key = "Skill";
            public const string CURRENT_COOLDOWN = "CurrentCoolDown";
            public const string COOLDOWN = "CoolDown";
            public const string ACTION_ID = "ActionId";
        }
        #endregion
        #region Active
        public static class Active
        {
            /// <summary>
            /// Key and ACTIVE hold the same text, Active, so text alone cannot tell the section
            /// name from the value.
            /// </summary>
            public const string Key = "Active";
            public const string ACTIVE = "Active";
            public const string INACTIVE = "Inactive";
        }
        #endregion

        #region Health
        public static class Health
        {
            public const string Key = "Health";
            public const string HEALTHY = "Healthy";
            public const string DEAD = "Dead";
        }
        #endregion

        #region LEVEL_LIMIT
        /// <summary>
        /// LEVEL_LIMIT has no Key, only LEVEL.
        /// </summary>
        public static class LEVEL_LIMIT
        {
            public const string LEVEL = "Level";

        }
        #endregion
    }
}
