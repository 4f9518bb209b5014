/*
 * Holds an action's effect settings read from CSON through attributes: damage type text, a base
 * stat, and a multiplier for each stat given either as a number or as a grade letter. Lookups by
 * the stat names "Str" or "Int" prefer the grade and resolve it to a value through the shared
 * damage constant table, falling back to the number.
 */
using System.Linq;
using UnityEngine;

namespace IxriTro.Discription.Standard
{
    public class CActionEffectInfo
    {
        [CSONSerialization("DamageType")]
        public string __DamageType;

        [CSONSerialization("BaseStat")]
        public int BaseStat = 0;

        /// <summary>
        /// -1 marks a multiplier as unset. GetMultiple clamps such a value to 0.
        /// </summary>
        [CSONSerialization("StrMul")]
        public float __STR_Multiple = -1;

        [CSONSerialization("StrMulGrade")]
        public string __STR_MultipleGrade = string.Empty;

        [CSONSerialization("IntMul")]
        public float __INT_Multiple = -1;

        [CSONSerialization("IntMulGrade")]
        public string __INT_MultipleGrade = string.Empty;

        /// <summary>
        /// An unknown stat name or an empty grade gives "N".
        /// </summary>
        public string GetMultipleGrade(string statName)
        {
            string __result = string.Empty;
            switch (statName)
            {
                case "Str":
                    __result = __STR_MultipleGrade;
                    break;
                case "Int":
                    __result = __INT_MultipleGrade;
                    break;
            }
            if (!string.IsNullOrEmpty(__result))
                return __result;
            return "N";
        }

        public float GetMultiple(string statName)
        {
            float __result = -1;
            string __strMultGrade = string.Empty;
            switch (statName)
            {
                case "Str":
                    __result = __STR_Multiple;
                    __strMultGrade = __STR_MultipleGrade;
                    break;
                case "Int":
                    __result = __INT_Multiple;
                    __strMultGrade = __INT_MultipleGrade;
                    break;
            }
            // A grade overrides the number. For example, StrMul 1.5 with StrMulGrade "A" returns
            // the table value for "A", and an unknown grade string returns 0.
            if (!string.IsNullOrEmpty(__strMultGrade))
            {
                __result = CActionReader.DAMAGE_CONSTANT.GetDamageBonusByGrade(__strMultGrade);
            }

            // This is effectively max(result, 0). An unset -1 becomes 0, and 1.5 stays 1.5.
            return Mathf.Max(__result, 0, __result);
        }

        public EB_DamageType GetDamageType()
        {
            // A null or unrecognised damage type text falls to the default and is treated as
            // physical damage.
            switch (__DamageType)
            {
                case "Heal":
                    return EB_DamageType.HEAL;
                case "Real":
                    return EB_DamageType.REAL_DAMAGE;
                case "Phy":
                    return EB_DamageType.PHYISCAL_DAMAGE;
                case "Mag":
                    return EB_DamageType.MAGICAL_DAMAGE;
                case "None":
                    return EB_DamageType.NONE;
                default:
                    return EB_DamageType.PHYISCAL_DAMAGE;
            }
        }
    }
}
