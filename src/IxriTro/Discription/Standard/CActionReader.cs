/*
 * Static entry point that turns CSON nodes into typed description objects, such as areas, circles,
 * lines, effects, level limits, buffs, animation data and weapon settings, mostly through
 * CSON.FromCSON. The buff and animation readers also consult the database. Buff data lays the
 * node's own values over the database defaults, and animation data follows ActionAnimationId
 * references from record to record. The class also owns three graded constant tables, for damage
 * multipliers, action distances and circle radii. Each is built from the game settings on first
 * access and then reused.
 */
using UnityEngine;
using CMath;
namespace IxriTro.Discription.Standard
{
    public static class CActionReader
    {
        /// <summary>
        /// Each cached table stays null until its property is first read.
        /// </summary>
        private static DamageConstant _damageConstant;
        private static AreaConstant _areaConstant;
        private static CircleRadiusConstant _circleConstant;

        /// <summary>
        /// Only an exact, case-sensitive enum member name passes IsDefined. Any other name leaves
        /// default(T) and returns false. If T is not an enum type, IsDefined throws.
        /// </summary>
        private static bool TryParse<T>(string valueToParse, out T returnValue)
        {
            returnValue = default(T);
            if (System.Enum.IsDefined(typeof(T), valueToParse))
            {
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                returnValue = (T)converter.ConvertFromString(valueToParse);
                return true;
            }
            return false;
        }

        #region Read Areas

        public static CAreaInfo ReadAreaInfo(CSON cson)
        {
            var cai = CSON.FromCSON<CAreaInfo>(cson);
            return cai;
        }

        public static CCircleInfo ReadCircleInfo(CSON cson)
        {
            var cci = CSON.FromCSON<CCircleInfo>(cson);
            return cci;
        }

        /// <summary>
        /// Writes into the caller's line info. A missing Length or Width key reads as zero grid
        /// units.
        /// </summary>
        public static void ReadLineInfo(ref CLineInfo lineInfo, CSON cson)
        {
            lineInfo.length = cson.GetGridUnit("Length", CGridUnit.zero);
            lineInfo.width = cson.GetGridUnit("Width", CGridUnit.zero);
        }
        #endregion

        public static CActionEffectInfo ReadActionEffectInfo(CSON cson)
        {
            var cae = CSON.FromCSON<CActionEffectInfo>(cson);
            return cae;
        }


        public static CLevelLimit ReadLevelLimit(CSON cson)
        {
            var cell = CSON.FromCSON<CLevelLimit>(cson);
            return cell;
        }

        /// <summary>
        /// Deserialises the node. If BuffId names a database record, the record's data is used as
        /// the base and the node's values are laid over it.
        /// </summary>
        public static CBuffDescData ReadBuffDescData(CSON cson)
        {
            var bcd = CSON.FromCSON<CBuffDescData>(cson);
            // param keeps a copy of the node as it was read. This copy is what remains when there
            // is no database link.
            bcd.param = cson.Clone();
            //和Database链接
            if (!string.IsNullOrEmpty(bcd.buffId))
            {
                string id = bcd.buffId;
                CB_Database_BuffData data = CDatabase.getBuffData(bcd.buffId);
                if (data != null)
                {
                    //以cson形式保留初始值:
                    CSON csonDefault = data.m_buffData.Clone();
                    //替换覆盖
                    csonDefault.RepaceElement(cson);
                    // The merged node is deserialised again, so fields the node left out take the
                    // record's values.
                    bcd = CSON.FromCSON<CBuffDescData>(csonDefault);
                    // The id is restored to the one the node asked for, whatever the merged node
                    // holds.
                    bcd.buffId = id;
                    bcd.param = data.m_buffData.Clone();
                    // param ends up holding the merged node.
                    bcd.param = csonDefault;
                }
            }

            return bcd;
        }

        /// <summary>
        /// Follows the ActionAnimationId chain. Each resolved record's data replaces the current
        /// result, and the loop stops at an empty id or an id with no record. For example, node id
        /// "X" leads to record X, whose data has id "Y", which leads to record Y with no id, so Y's
        /// data is returned and the node's own AssetId is dropped.
        /// </summary>
        public static CB_AnimationData ReadActionAnimationData(CSON cson)
        {
            var aad = CSON.FromCSON<CB_AnimationData>(cson);
            while (true)
            {
                if (!string.IsNullOrEmpty(aad.ActionAnimationId))
                {
                    CB_Database_ActionAnimationData data = CDatabase.getActionAnimationData(aad.ActionAnimationId);
                    if (data != null)
                    {
                        aad = CSON.FromCSON<CB_AnimationData>(data.m_ActionAnimationData);
                        continue;
                    }
                }
                break;
            }
            return aad;
        }

        public class CActionNodeInfo
        {
            public CB_ActionData.EActionCategory ActionType;
        }
        /// <summary>
        /// The category is copied from the node's action data.
        /// </summary>
        public static CActionNodeInfo ReadActionNodeInfo(CB_UnitObject unit, CB_ActionNode actionNode)
        {
            return new CActionNodeInfo()
            {
                ActionType = actionNode.actionContainer.m_actionData.m_category,
            };
        }

        public class WeaponAsset
        {
            public GameObject Weapon;
            public GameObject WeaponL;
            public GameObject WeaponR;
        }

        public static WeaponAsset ReadWeaponAsset(CB_ActionData actiondata)
        {
            // Weapon assets are read from the action data's param node.
            var __result = CSON.FromCSON<WeaponAsset>(actiondata.m_param);
            return __result;
        }

        public class WeaponData
        {
            public bool UnlimitedStock;
            /// <summary>
            /// The initializer sets 4 before deserialisation.
            /// </summary>
            public int DeckLimit = 4;
        }

        public static WeaponData ReadWeaponData(CB_ActionData actiondata)
        {
            var __result = CSON.FromCSON<WeaponData>(actiondata.m_param);
            return __result;
        }

        #region constants
        /// <summary>
        /// The first read creates the table and loads it from the game settings. Later reads return
        /// the same instance, so settings changed after that point are not picked up.
        /// </summary>
        public static DamageConstant DAMAGE_CONSTANT
        {
            get
            {
                if (_damageConstant == null)
                {
                    _damageConstant = new DamageConstant();
                    _damageConstant.SetUp();
                }
                return _damageConstant;
            }
        }

        public static AreaConstant AREA_CONSTANT
        {
            get
            {
                if (_areaConstant == null)
                {
                    _areaConstant = new AreaConstant();
                    _areaConstant.SetUp();
                }
                return _areaConstant;
            }
        }

        public static CircleRadiusConstant CIRCLE_RADIUS_CONSTANT
        {
            get
            {
                if (_circleConstant == null)
                {
                    _circleConstant = new CircleRadiusConstant();
                    _circleConstant.SetUp();
                }
                return _circleConstant;
            }
        }

        public class DamageConstant
        {
            public const string STAT_MULTIPLE_GRADE = "StatMultiple";
            public const string STAT_MULTIPLE_GRADE_Z = "Z";
            public const string STAT_MULTIPLE_GRADE_SS = "SS";
            public const string STAT_MULTIPLE_GRADE_S = "S";
            public const string STAT_MULTIPLE_GRADE_A = "A";
            public const string STAT_MULTIPLE_GRADE_B = "B";
            public const string STAT_MULTIPLE_GRADE_C = "C";
            public const string STAT_MULTIPLE_GRADE_D = "D";
            public const string STAT_MULTIPLE_GRADE_E = "E";
            public const string STAT_MULTIPLE_GRADE_F = "F";
            public const string STAT_MULTIPLE_GRADE_N = "N";

            /// <summary>
            /// StatBonusGrade and StatBonus are parallel arrays. Index i holds a grade name and its
            /// bonus, in the order listed.
            /// </summary>
            private string[] StatBonusGrade = new string[]{"Z", "SS", "S", "A", "B", "C", "D", "E", "F", "N"};
            private float[] StatBonus;

            public DamageConstant()
            {
                StatBonus = new float[StatBonusGrade.Length];
            }
            /// <summary>
            /// Reads the StatMultiple object and, for each grade, that grade's Value, defaulting to
            /// 0.
            /// </summary>
            public void SetUp()
            {
                var constants = CGameSetting.Get().GameConstant;
                var statMultipleData = constants.GetObject(STAT_MULTIPLE_GRADE);
                for (int i = 0; i < StatBonusGrade.Length; i++)
                {
                    StatBonus[i] = statMultipleData.GetObject(StatBonusGrade[i]).GetFloat("Value", 0);
                }
            }

            /// <summary>
            /// Finds the grade by exact, case-sensitive match. For example, "S" is index 2 and
            /// returns StatBonus[2]. An unknown or null grade returns 0.
            /// </summary>
            public float GetDamageBonusByGrade(string GradeName)
            {
                for (int i = 0; i < StatBonusGrade.Length; i++)
                {
                    if (StatBonusGrade[i] == GradeName)
                    {
                        return StatBonus[i];
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Every distance stays zero until SetUp loads it from the ActionDistance settings object.
        /// </summary>
        public class AreaConstant
        {
            public const string ACTION_DISTANCE_GRADE = "ActionDistance";
            public const string ACTION_DISTANCE_GRADE_ZERO = "ZERO";
            public const string ACTION_DISTANCE_GRADE_CLOSE = "CLOSE";
            public const string ACTION_DISTANCE_GRADE_SHORT = "SHORT";
            public const string ACTION_DISTANCE_GRADE_MEDIUM = "MEDIUM";
            public const string ACTION_DISTANCE_GRADE_LONG = "LONG";
            public const string ACTION_DISTANCE_GRADE_VLONG = "VLONG";

            CGridUnit ActionDistanceZero = CGridUnit.zero;
            CGridUnit ActionDistanceClose = CGridUnit.zero;
            CGridUnit ActionDistanceShort = CGridUnit.zero;
            CGridUnit ActionDistanceMedium = CGridUnit.zero;
            CGridUnit ActionDistanceLong = CGridUnit.zero;
            CGridUnit ActionDistanceVLong = CGridUnit.zero;

            /// <summary>
            /// Each grade's Value is read as a grid unit, and a missing Value gives zero.
            /// </summary>
            public void SetUp()
            {
                var constants = CGameSetting.Get().GameConstant;
                var statMultipleData = constants.GetObject(ACTION_DISTANCE_GRADE);

                ActionDistanceZero = statMultipleData.GetObject(ACTION_DISTANCE_GRADE_ZERO).GetGridUnit("Value", CGridUnit.zero);
                ActionDistanceClose = statMultipleData.GetObject(ACTION_DISTANCE_GRADE_CLOSE).GetGridUnit("Value", CGridUnit.zero);
                ActionDistanceShort = statMultipleData.GetObject(ACTION_DISTANCE_GRADE_SHORT).GetGridUnit("Value", CGridUnit.zero);
                ActionDistanceMedium = statMultipleData.GetObject(ACTION_DISTANCE_GRADE_MEDIUM).GetGridUnit("Value", CGridUnit.zero);
                ActionDistanceLong = statMultipleData.GetObject(ACTION_DISTANCE_GRADE_LONG).GetGridUnit("Value", CGridUnit.zero);
                ActionDistanceVLong = statMultipleData.GetObject(ACTION_DISTANCE_GRADE_VLONG).GetGridUnit("Value", CGridUnit.zero);
            }

            /// <summary>
            /// A grade name not listed returns zero, the same as ZERO.
            /// </summary>
            public CGridUnit GetActionDistanceByGrade(string GradeName)
            {
                switch (GradeName)
                {
                    case ACTION_DISTANCE_GRADE_ZERO:
                        return (ActionDistanceZero);
                    case ACTION_DISTANCE_GRADE_CLOSE:
                        return (ActionDistanceClose);
                    case ACTION_DISTANCE_GRADE_SHORT:
                        return (ActionDistanceShort);
                    case ACTION_DISTANCE_GRADE_MEDIUM:
                        return (ActionDistanceMedium);
                    case ACTION_DISTANCE_GRADE_LONG:
                        return (ActionDistanceLong);
                    case ACTION_DISTANCE_GRADE_VLONG:
                        return (ActionDistanceVLong);
                }
                return CGridUnit.zero;
            }
        }

        /// <summary>
        /// Every radius stays zero until SetUp loads it from the CircleRadius settings object.
        /// </summary>
        public class CircleRadiusConstant
        {
            public const string RADIUS_GRADE = "CircleRadius";
            public const string RADIUS_GRADE_ZERO = "ZERO";
            public const string RADIUS_GRADE_VSMALL = "VSMALL";
            public const string RADIUS_GRADE_SMALL = "SMALL";
            public const string RADIUS_GRADE_MEDIUM = "MEDIUM";
            public const string RADIUS_GRADE_LARGE = "LARGE";
            public const string RADIUS_GRADE_VLARGE = "VLARGE";

            CGridUnit RadiusZero = CGridUnit.zero;
            CGridUnit RadiusVSmall = CGridUnit.zero;
            CGridUnit RadiusSmall = CGridUnit.zero;
            CGridUnit RadiusMedium = CGridUnit.zero;
            CGridUnit RadiusLarge = CGridUnit.zero;
            CGridUnit RadiusVLarge = CGridUnit.zero;

            public void SetUp()
            {
                var constants = CGameSetting.Get().GameConstant;
                var statMultipleData = constants.GetObject(RADIUS_GRADE);

                RadiusZero = statMultipleData.GetObject(RADIUS_GRADE_ZERO).GetGridUnit("Value", CGridUnit.zero);
                RadiusVSmall = statMultipleData.GetObject(RADIUS_GRADE_VSMALL).GetGridUnit("Value", CGridUnit.zero);
                RadiusSmall = statMultipleData.GetObject(RADIUS_GRADE_SMALL).GetGridUnit("Value", CGridUnit.zero);
                RadiusMedium = statMultipleData.GetObject(RADIUS_GRADE_MEDIUM).GetGridUnit("Value", CGridUnit.zero);
                RadiusLarge = statMultipleData.GetObject(RADIUS_GRADE_LARGE).GetGridUnit("Value", CGridUnit.zero);
                RadiusVLarge = statMultipleData.GetObject(RADIUS_GRADE_VLARGE).GetGridUnit("Value", CGridUnit.zero);
            }

            /// <summary>
            /// A grade name not listed returns zero.
            /// </summary>
            public CGridUnit GetRadiusByGrade(string GradeName)
            {
                switch (GradeName)
                {
                    case RADIUS_GRADE_ZERO:
                        return (RadiusZero);
                    case RADIUS_GRADE_VSMALL:
                        return (RadiusVSmall);
                    case RADIUS_GRADE_SMALL:
                        return (RadiusSmall);
                    case RADIUS_GRADE_MEDIUM:
                        return (RadiusMedium);
                    case RADIUS_GRADE_LARGE:
                        return (RadiusLarge);
                    case RADIUS_GRADE_VLARGE:
                        return (RadiusVLarge);
                }
                return CGridUnit.zero;
            }
        }
        #endregion
    }
}
