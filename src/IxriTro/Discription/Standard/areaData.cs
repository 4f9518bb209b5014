/*
 * Area descriptions for actions, read from CSON. CAreaInfo holds the shape type, movement,
 * targeting and blocking rules, and minimum and maximum action distances. Each distance comes as a
 * grade name or a grid value, in a regular form that adds the unit's radius and a "Net" form that
 * does not. CCircleInfo adds a radius given the same way. The getters resolve grades through
 * CActionReader's constant tables, prefer them over numeric values, and treat negative values as
 * unset.
 */
using System;
using UnityEngine;
using CMath;

namespace IxriTro.Discription.Standard
{
    public class CCircleInfo : CAreaInfo
    {
        [CSONSerialization("RadiusGrade")]
        public string __radiusGrade;

        [CSONSerialization("Radius")]
        public CGridUnit __radius = new CGridUnit(-1);

        public CGridUnit GetRadius()
        {
            // A grade wins over the numeric radius. The resolved value is written back into
            // __radius.
            if (!string.IsNullOrEmpty(__radiusGrade))
            {
                __radius = CActionReader.CIRCLE_RADIUS_CONSTANT.GetRadiusByGrade(__radiusGrade);
            }
            // A negative radius, meaning unset, is returned as zero.
            if (__radius.unit >= 0)
                return __radius;
            return CGridUnit.zero;
        }

        public string GetRadiusGrade()
        {
            if (!string.IsNullOrEmpty(__radiusGrade))
            {
                return __radiusGrade;
            }
            return string.Empty;
        }
    }

    public class CAreaInfo
    {
        [CSONSerialization("Type")]
        public EAreaType areaType;
        public enum EAreaType
        {
            NONE,
            CIRCLE,
            LINE,
            SINGLE,
        }

        [CSONSerialization("MoveDistance")]
        public CGridUnit moveDistance = CGridUnit.zero;

        [CSONSerialization("Move")]
        public bool movable;

        //====================================
        [CSONSerialization("DistanceGrade")]
        public string __actionDistanceGrade;

        [CSONSerialization("NetDistanceGrade")]
        public string __netActionDistanceGrade;

        /// <summary>
        /// -1 marks a distance as unset. The Net variants are returned without the unit radius
        /// added.
        /// </summary>
        [CSONSerialization("Distance")]
        public CGridUnit __actionDistance = new CGridUnit(-1);

        [CSONSerialization("NetDistance")]
        public CGridUnit __netActionDistance = new CGridUnit(-1);

        //===========
        [CSONSerialization("MinDistanceGrade")]
        public string __actionDistanceMinGrade;

        [CSONSerialization("NetMinDistanceGrade")]
        public string __netActionDistanceMinGrade;

        [CSONSerialization("MinDistance")]
        public CGridUnit __actionDistanceMin = new CGridUnit(-1);

        [CSONSerialization("NetMinDistance")]
        public CGridUnit __netActionDistanceMin = new CGridUnit(-1);
        //=========================================

        public CGridUnit GetMaxActionDistance(CGridUnit UnitRadius)
        {
            // Both grades are resolved and stored, then the regular form is checked before the net
            // form. For example, if SHORT resolves to 3 and the unit radius is 1, the result is 4.
            // If only NetDistance 5 is set, the result is 5 whatever the radius. An unknown grade
            // resolves to zero, which counts as set and gives the radius alone.
            if (!string.IsNullOrEmpty(__actionDistanceGrade))
            {
                __actionDistance = CActionReader.AREA_CONSTANT.GetActionDistanceByGrade(__actionDistanceGrade);
            }
            if (!string.IsNullOrEmpty(__netActionDistanceGrade))
            {
                __netActionDistance = CActionReader.AREA_CONSTANT.GetActionDistanceByGrade(__netActionDistanceGrade);
            }

            if (__actionDistance.unit >= 0)
                return (__actionDistance + UnitRadius);
            else if (__netActionDistance.unit >= 0)
                return __netActionDistance;

            // With neither distance set, the result is zero.
            return CGridUnit.zero;
        }

        /// <summary>
        /// Follows the same rules as the maximum distance: grades first, regular before net, and
        /// radius added only to the regular form.
        /// </summary>
        public CGridUnit GetMinActionDistance(CGridUnit UnitRadius)
        {
            if (!string.IsNullOrEmpty(__actionDistanceMinGrade))
            {
                __actionDistanceMin = CActionReader.AREA_CONSTANT.GetActionDistanceByGrade(__actionDistanceMinGrade);
            }
            if (!string.IsNullOrEmpty(__netActionDistanceMinGrade))
            {
                __netActionDistanceMin = CActionReader.AREA_CONSTANT.GetActionDistanceByGrade(__netActionDistanceMinGrade);
            }

            if (__actionDistanceMin.unit >= 0)
                return (__actionDistanceMin + UnitRadius);
            else if (__netActionDistanceMin.unit >= 0)
                return __netActionDistanceMin;
            return CGridUnit.zero;
        }

        /// <summary>
        /// Returns the regular grade name, then the net one, then an empty string for null or empty
        /// grades.
        /// </summary>
        public string GetActionDistanceGrade()
        {
            if (!string.IsNullOrEmpty(__actionDistanceGrade))
            {
                return __actionDistanceGrade;
            }
            else if (!string.IsNullOrEmpty(__netActionDistanceGrade))
            {
                return __netActionDistanceGrade;
            }
            return string.Empty;
        }

        public string GetActionDistanceMinGrade()
        {
            if (!string.IsNullOrEmpty(__actionDistanceMinGrade))
            {
                return __actionDistanceMinGrade;
            }
            else if (!string.IsNullOrEmpty(__netActionDistanceMinGrade))
            {
                return __netActionDistanceMinGrade;
            }
            return string.Empty;
        }

        public enum ETargetType
        {
            ENEMY,
            SELF,
            ALLY,
            ALL,
            ALL_NO_SELF,
            ALLY_NO_SELF,
            NONE,
        }

        public enum EMoveBlock
        {
            NONE,
            ALL,
            ENEMY
        }

        public enum ELocationBlock
        {
            NONE,
            ALL,
            ENEMY,
        }

        public enum EActionBlock
        {
            NONE,
            ALL,
            ENEMY,
        }

        [CSONSerialization("Target")]
        public ETargetType targetType;

        /// <summary>
        /// These initializers give MoveBlock ENEMY and LocationBlock ALL before deserialisation.
        /// </summary>
        [CSONSerialization("MoveBlock")]
        public EMoveBlock moveBlock = EMoveBlock.ENEMY;

        [CSONSerialization("LocationBlock")]
        public ELocationBlock locationBlock = ELocationBlock.ALL;

        [CSONSerialization("ActionBlock")]
        public EActionBlock actionBlock;

        public enum EActionTime
        {
            INSTANT,
            DELAY
        }

        [CSONSerialization("ActionTime")]
        public EActionTime actionTime;
    }
}
