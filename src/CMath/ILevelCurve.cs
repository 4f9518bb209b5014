/*
 * Maps an integer level to a value using (value, level) pairs added through SetValue. Precalc must
 * run after all pairs are added and before GetValue, because it pads the ends with Int32.MinValue
 * and Int32.MaxValue sentinels so every level falls in some interval. The discrete curve returns
 * the step value of the interval, and the linear curve interpolates through float conversion.
 * Concrete subclasses own the backing lists and mark them as protobuf members.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProtoBuf;
using UnityEngine;
using YamlDotNet.Serialization;

namespace CMath
{
    public interface ILevelCurve
    {
        /// <summary>
        /// Non-generic access for callers that do not know T, returning the value boxed.
        /// </summary>
        object GetValue(int level);
    }

    [Serializable]
    [ProtoContract(Name = "Curve")]
    public abstract class CLevelCurve<T> : ILevelCurve
    {
        [YamlIgnore]
        protected abstract List<T> Values { get; set; }

        [YamlIgnore]
        protected abstract List<int> Levels { get; set; }

        [YamlIgnore]
        public int NO_LEVEL { get { return -1; } }

        public abstract T GetValue(int fraction);

        public abstract void Precalc();

        protected CLevelCurve()
        {
        }

        /// <summary>
        /// Writes "value|level" pairs joined by " ~ " and omits sentinel levels. Example: a
        /// discrete curve with values [5,8] at levels [1,10] prints "5 ~ 8|10 ~ 8" after Precalc.
        /// </summary>
        public override String ToString()
        {
            StringBuilder strs = new StringBuilder();

            if (Values.Count > 0)
            {
                strs.Append(Values[0]);
                if (Levels[0] != Int32.MaxValue && Levels[0] != Int32.MinValue)
                {
                    strs.Append('|');
                    strs.Append(Levels[0]);
                }
            }

            for (int i = 1; i < Values.Count; i++)
            {
                strs.Append(" ~ ");
                strs.Append(Values[i]);
                if (Levels[i] != Int32.MaxValue && Levels[i] != Int32.MinValue)
                {
                    strs.Append('|');
                    strs.Append(Levels[i]);
                }
            }
            return strs.ToString();
        }

        /// <summary>
        /// Appends without sorting, so pairs must be added in ascending level order because
        /// GetValue scans adjacent levels. The value must box exactly T, so a boxed int into a
        /// float curve throws InvalidCastException.
        /// </summary>
        public void SetValue(object value, int level)
        {
            Values.Add((T)value);
            Levels.Add(level);
        }

        object ILevelCurve.GetValue(int level)
        {
            return GetValue(level);
        }

        public Type GetValueType()
        {
            return typeof(T);
        }


    }

    [Serializable]
    [ProtoContract(Name = "DiscreteCurve")]
    public class CDiscreteLevelCurve<T> : CLevelCurve<T>
    {
        private List<T> _values = new List<T>();
        private List<int> _levels = new List<int>();

        [ProtoMember(1, Name = "values")]
        [YamlIgnore]
        protected override List<T> Values
        {
            get { return _values; }
            set { _values = value; }
        }

        [ProtoMember(2, Name = "levels")]
        [YamlIgnore]
        protected override List<int> Levels
        {
            get { return _levels; }
            set { _levels = value; }
        }

        /// <summary>
        /// Returns the value of the interval with Levels[i] &lt;= level &lt; Levels[i+1]. After
        /// Precalc on values [5,8] and levels [1,10], the levels are [Min,10,Max], so level 3 gives
        /// 5 and levels 10 and 1000 give 8. With no matching interval it falls back to the first
        /// value, or default(T) when empty.
        /// </summary>
        public override T GetValue(int level)
        {
            for (int i = 0; i < Levels.Count - 1; i++)
            {
                if (Levels[i] <= level && Levels[i + 1] > level)
                {
                    return Values[i];
                }
            }

            if (Values.Count > 0)
            {
                return Values[0];
            }
            return default(T);
        }

        /// <summary>
        /// Overwrites the first level with Min, so any level below the second entry takes the first
        /// value. It then appends a copy of the last value at Max, so the last level and above keep
        /// that value.
        /// </summary>
        public override void Precalc()
        {
            if (Levels.Count > 0)
            {
                Levels[0] = Int32.MinValue;
                Values.Add(Values[Values.Count - 1]);
                Levels.Add(Int32.MaxValue);
            }
        }
    }

    [Serializable]
    [ProtoContract(Name = "LinearCurve")]
    public abstract class CLinearLevelCurve<T> : CLevelCurve<T>
    {
        protected CLinearLevelCurve()
        {
        }

        /// <summary>
        /// Example: values [10,20] at levels [0,10] become levels [Min,0,10,Max] and values
        /// [10,10,20,20] after Precalc. Level 5 falls in i=1 with progress 0.5, giving 15. The
        /// sentinel intervals hold equal values at both ends, so levels outside the range return
        /// the end value.
        /// </summary>
        public override T GetValue(int level)
        {
            for (int i = 0; i < Levels.Count - 1; i++)
            {
                if (Levels[i] <= level && Levels[i + 1] > level)
                {
                    float progress = (float)(level - Levels[i]) / (float)(Levels[i + 1] - Levels[i]);
                    float fromValue = (float)Convert.ChangeType(Values[i], typeof(float));
                    float toValue = (float)Convert.ChangeType(Values[i + 1], typeof(float));
                    float result = Mathf.Lerp(fromValue, toValue, progress);
                    // For int, Convert rounds to the nearest integer with ties to even, so 12.5
                    // becomes 12 and 13.5 becomes 14.
                    return (T)Convert.ChangeType(result, typeof(T));
                }
            }

            if (Values.Count > 0)
            {
                return Values[0];
            }
            return default(T);
        }

        /// <summary>
        /// Unlike the discrete curve, this keeps the first real level and inserts a Min sentinel in
        /// front with a copy of the first value.
        /// </summary>
        public override void Precalc()
        {
            if (Values.Count > 0)
            {
                Levels.Insert(0, Int32.MinValue);
                Values.Insert(0, Values[0]);
                Values.Add(Values[Values.Count - 1]);
                Levels.Add(Int32.MaxValue);
            }
        }
    }

    [Serializable]
    [ProtoContract(Name = "LinearIntCurve")]
    public class CLinearIntLevelCurve : CLinearLevelCurve<int>
    {
        /// <summary>
        /// Concrete int curve that supplies the backing lists, so a new instance accepts SetValue
        /// immediately.
        /// </summary>
        private List<int> _values = new List<int>();
        private List<int> _levels = new List<int>();

        [ProtoMember(1, Name = "values")]
        [YamlIgnore]
        protected override List<int> Values
        {
            get { return _values; }
            set { _values = value; }
        }

        [ProtoMember(2, Name = "levels")]
        [YamlIgnore]
        protected override List<int> Levels
        {
            get { return _levels; }
            set { _levels = value; }
        }
    }
}
