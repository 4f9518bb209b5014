/*
 * String keys and allowed values for an action description, grouped by section in nested static
 * classes. In most groups a Key constant names the section or field, and the other constants name
 * its sub-fields or the values it may take. The texts are const, so they are copied into compiled
 * callers, and any change needs those callers rebuilt.
 */
using System;

namespace IxriTro.Discription.Standard
{
    public static class CActionDiscription
    {
        #region Animation
        /// <summary>
        /// Key names the section; the other three name its asset, sequence and action animation id
        /// fields.
        /// </summary>
        public static class Animation
        {
            public const string Key = "Animation";
            public const string AssetId = "AssetId";
            public const string Sequence = "Sequence";
            public const string ActionAnimationId = "ActionAnimationId";
        }
        #endregion
        #region Area
        /// <summary>
        /// Area holds the shape choice, the range and movement field names, the target filter, and
        /// the block and timing options.
        /// </summary>
        public static class Area
        {
            #region Area Key
            public const string Key = "Area";
            #endregion
            #region Type
            /// <summary>
            /// Key is the shape field's name. Each nested class's Key is one allowed shape, listed
            /// with that shape's own field names.
            /// </summary>
            public static class Type
            {
                #region Type.Key
                public const string Key = "Type";
                #endregion

                public static class Circle
                {
                    #region Circle.Key
                    public const string Key = "Circle";
                    #endregion
                    /// <summary>
                    /// Radius pairs with RadiusGrade, and the same name-plus-Grade pairing recurs
                    /// for the distance keys and the attack multipliers.
                    /// </summary>
                    public const string RADIUS = "Radius";
                    public const string RADIUS_GRADE = "RadiusGrade";
                }
                public static class Line
                {
                    #region Line.Key
                    public const string Key = "Line";
                    #endregion
                    public const string LENGTH = "Length";
                    public const string WIDTH = "Width";
                }
                public static class Single
                {
                    #region Single.Key
                    public const string Key = "Single";
                    #endregion
                }

            }
            #endregion
            #region Stuffing more prepositions for Action_properties

            /// <summary>
            /// There are eight distance keys: maximum and minimum, each plain or Net-prefixed, and
            /// each with a Grade partner. The maximum's text is Distance, not MaxDistance.
            /// </summary>
            public const string ACTION_DISTANCE_MAX = "Distance";

            public const string ACTION_DISTANCE_MAX_GRADE = "DistanceGrade";

            public const string NET_ACTION_DISTANCE_MAX = "NetDistance";

            public const string NET_ACTION_DISTANCE_MAX_GRADE = "NetDistanceGrade";

            public const string ACTION_DISTANCE_MIN = "MinDistance";

            public const string ACTION_DISTANCE_MIN_GRADE = "MinDistanceGrade";

            public const string NET_ACTION_DISTANCE_MIN = "NetMinDistance";

            public const string NET_ACTION_DISTANCE_MIN_GRADE = "NetMinDistanceGrade";

            public const string MOVE = "Move";

            /// <summary>
            /// MoveDistance has the same text as CUnitDiscription.MOVE_DISTANCE.
            /// </summary>
            public const string MOVE_DISTANCE = "MoveDistance";

            #endregion


            #region Area.TARGET
            /// <summary>
            /// Key names the target field; the other constants are its allowed values.
            /// </summary>
            public static class TARGET
            {
                #region Area.TARGET.Key
                public const string Key = "Target";
                #endregion
                public const string NONE = "None";
                public const string ALL = "All";
                public const string SELF = "Self";
                public const string ENEMY = "Enemy";
                public const string ALLY = "Ally";
            }
            #endregion

            #region Area.Static params

            #region Area.arg_for MOVE Action
            /// <summary>
            /// The three block groups share the values All, None and Enemy and differ only in their
            /// Key.
            /// </summary>
            public static class MOVE_BLOCK_TYPE
            {

                public const string Key = "MoveBlock";
                public const string ALL = "All";
                public const string NONE = "None";
                public const string ENEMY = "Enemy";
            }
            #endregion
            #region Area.args_for LOCATION Action
            public static class LOCATION_BLOCK_TYPE
            {

                public const string Key = "LocationBlock";
                public const string ALL = "All";
                public const string NONE = "None";
                public const string ENEMY = "Enemy";
            }
            #endregion
            #region Area.args_for ACTION Action and Recieve Action.
            public static class ACTION_BLOCK_TYPE
            {

                public const string Key = "ActionBlock";
                public const string ALL = "All";
                public const string NONE = "None";
                public const string ENEMY = "Enemy";
            }
            /// <summary>
            /// Its values are upper case, INSTANT and DELAY, unlike the other groups, so a
            /// case-sensitive match must keep that case.
            /// </summary>
            public static class ACTION_TIME_TYPE
            {

                public const string Key = "ActionTime";
                public const string INSTANT = "INSTANT";
                public const string DELAY = "DELAY";
            }
            #endregion

            #endregion
        }
        #endregion
        #region Buff
        /// <summary>
        /// Here Type is a plain string field name, not a nested class as under Area.
        /// </summary>
        public static class Buff
        {
            public const string Key = "Buff";
            public const string Type = "Type";
            public const string Time = "Time";

        }
        #endregion
        #region Effect
        public static class Effect
        {
            #region Action_Damage.Key
            public const string Key = "Effect";
            #endregion
            #region Action_Damage.DamageType
            /// <summary>
            /// Values are short forms such as Phy and Mag, not the EB_DamageType member names, so
            /// the two cannot be matched by name.
            /// </summary>
            public static class DamageType
            {
                #region Action_Damage.DamageType.Key
                public const string Key = "DamageType";
                #endregion
                public const string None = "None";
                public const string Heal = "Heal";
                public const string RealDamage = "Real";
                public const string PhysicalDamage = "Phy";
                public const string MagicalDamage = "Mag";
            }
            #endregion
            #region Action_Damage.Base
            public const string BASE_STAT = "BaseStat";
            /// <summary>
            /// StrMul and IntMul start with Str and Int, which are the texts of the unit attack
            /// power stat keys in CUnitDiscription.
            /// </summary>
            public const string PHYSICAL_ATTACK_POWER_MULTIPLE = "StrMul";
            public const string PHYSICAL_ATTACK_POWER_MULTIPLE_GRADE = "StrMulGrade";
            public const string MAGICAL_ATTACK_POWER_MULTIPLE = "IntMul";
            public const string MAGICAL_ATTACK_POWER_MULTIPLE_GRADE = "IntMulGrade";
            #endregion

        }
        #endregion
        /// <summary>
        /// Two keys that sit at the root, outside every section.
        /// </summary>
        public const string ANV_ID = "AnvID";
        public const string TURNS = "Turn";
    }
}
