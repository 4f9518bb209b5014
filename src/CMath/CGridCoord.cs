/*
 * Grid-space scalar and 2D vector types with arithmetic and conversion to Unity world space
 * through CB_Setting.GAME_TO_WORLD_UNIT. The == and != operators allow a tiny tolerance, while
 * Equals and GetHashCode compare floats exactly, so dictionary keys must match bit for bit.
 * Converting to Vector3 swaps axes: grid x becomes world z and grid y becomes world x, with world
 * y always zero.
 */
using System;
using UnityEngine;

namespace CMath
{
	[Serializable]
	public struct CGridUnit : IEquatable<CGridUnit>
	{
		#region data

		public float unit;
		public CGridUnit (float gridUnit)
		{
			unit = gridUnit;
		}

		/// <summary>
		/// The getter multiplies by the rate and the setter divides, so with rate r, 3 grid units
		/// read as 3r world units and writing 3r stores 3.
		/// </summary>
		public float unityUnit  {
			get { return unit * CB_Setting.GAME_TO_WORLD_UNIT; }
			set { unit = value / CB_Setting.GAME_TO_WORLD_UNIT; }
		}

		public static CGridUnit FromUnityUnit (float world)
		{
			// The object initializer runs the unityUnit setter, dividing the world value by the
			// rate.
			return new CGridUnit{ unityUnit = world };
		}

		#endregion

		#region props

		public static CGridUnit MaxValue {
			get { return new CGridUnit (float.MaxValue); }
		}
		public static CGridUnit zero {
			get { return new CGridUnit (0f); }
		}

		#endregion

		#region operators

		public static CGridUnit operator +(CGridUnit a, CGridUnit b) {
			return new CGridUnit (a.unit + b.unit);
		}

		public static CGridUnit operator /(CGridUnit a, float d) {
			return new CGridUnit (a.unit / d);
		}

		public static bool operator >(CGridUnit lhs, CGridUnit rhs) {
			return lhs.unit > rhs.unit;
		}
			
			public static bool operator <(CGridUnit lhs, CGridUnit rhs) {
			return lhs.unit < rhs.unit;
		}

		/// <summary>
		/// Differences under 1e-10 count as equal. Near 1 the gap between adjacent floats is about
		/// 1.2e-7, so there this acts as exact equality, and the tolerance matters only close to
		/// zero.
		/// </summary>
		public static bool operator ==(CGridUnit lhs, CGridUnit rhs) {
			float diff = Mathf.Abs(lhs.unit - rhs.unit);
			return diff < 1e-10f;
		}

		/// <summary>
		/// Exact complement of ==, so exactly one of the two holds for any pair.
		/// </summary>
		public static bool operator !=(CGridUnit lhs, CGridUnit rhs) {
			float diff = Mathf.Abs(lhs.unit - rhs.unit);
			return diff >= 1e-10f;
		}

		public static CGridUnit operator *(float d, CGridUnit a) {
			return new CGridUnit (a.unit * d);
		}

		public static CGridUnit operator *(CGridUnit a, CGridUnit b) {
			return new CGridUnit (a.unit * b.unit);
		}

		public static CGridUnit operator *(CGridUnit a, float d) {
			return new CGridUnit (a.unit * d);
		}

		public static CGridUnit operator -(CGridUnit a, CGridUnit b) {
			return new CGridUnit (a.unit - b.unit);
		}

		public static CGridUnit operator -(CGridUnit a) {
			return new CGridUnit (-a.unit);
		}

		#endregion

		#region object,hash and formatting

		/// <summary>
		/// Exact float comparison, consistent with GetHashCode, which is what Dictionary and
		/// HashSet rely on.
		/// </summary>
		public bool Equals (CGridUnit obj)
		{
			return unit.Equals (obj.unit);
		}

		public override bool Equals (object obj)
		{
			// Unboxes without a type check, so any other boxed type throws InvalidCastException.
			return Equals ((CGridUnit)obj);
		}

		public override int GetHashCode ()
		{
			return unit.GetHashCode ();
		}

		public override string ToString ()
		{
			return unit + "(CGridUnit)";
		}

		#endregion
	}

	[Serializable]
	public struct CGridVector
	{
		#region data

		public CGridUnit y;
		public CGridUnit x;

		public CGridVector(float x, float y)
		{
			this.x.unit = x;
			this.y.unit = y;
		}

		public CGridVector (CGridUnit x, CGridUnit y)
		{
			this.x = x;
			this.y = y;
		}

		#endregion

		#region props

		public static CGridVector down {
			get { return new CGridVector(0f, -1f); }
		}

		public static CGridVector left {
			get { return new CGridVector(-1f, 0f); }
		}

		public static CGridVector one {
			get { return new CGridVector(1f, 1f); }
		}

		public static CGridVector right {
			get { return new CGridVector(1f, 0f); }
		}

		public static CGridVector up {
			get { return new CGridVector(0f, 1f); }
		}

		public static CGridVector zero {
			get { return new CGridVector(0f, 0f); }
		}

		/// <summary>
		/// 向量长度.
		/// </summary>
		public CGridUnit magnitude {
			get { return new CGridUnit ( Mathf.Sqrt (x.unit * x.unit + y.unit * y.unit) );}
		}

		/// <summary>
		/// 单位向量.
		/// </summary>
		public CGridVector normalized {
			get {

				// Normalizes a copy and leaves this vector unchanged. Vectors shorter than 1e-5
				// come back as zero.
				CGridVector v = new CGridVector (this.x, this.y);
				v.Normalize ();

				return  v;
			}
		}

		/// <summary>
		/// 长度平方.
		/// </summary>
		public CGridUnit sqrMagnitude {
			get { return new CGridUnit(x.unit * x.unit + y.unit * y.unit); }
		}

		#endregion

		#region static func

		/// <summary>
		/// Rounds each axis toward the origin's side. Example: origin (0,0) and target (2.5,-1.5)
		/// give (2,-1). Equal coordinates are floored.
		/// </summary>
		public static CGridVector NearestGrid(CGridVector origin, CGridVector target)
		{
			var v = target;
			if (origin.x > target.x) {
				v.x.unit = Mathf.Ceil (v.x.unit);
			} else {
				v.x.unit = Mathf.Floor (v.x.unit);
			}

			if (origin.y > target.y) {
				v.y.unit = Mathf.Ceil (v.y.unit);
			} else {
				v.y.unit = Mathf.Floor (v.y.unit);
			}

			return v;
		}


		/// <summary>
		/// 向量夹角.
		/// </summary>
		/// <returns>The angle.</returns>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		public static float Angle(CGridVector from, CGridVector to)
		{
			// The clamp keeps rounding from pushing the dot product outside acos's domain. The
			// result is unsigned, 0 to 180 degrees, and a zero vector gives 90 because its
			// normalized form is zero.
			return Mathf.Acos (Mathf.Clamp (CGridVector.Dot (from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}


		/// <summary>
		/// Compares squared lengths to avoid a square root. Example: (3,4) with max 2 has 25 &gt; 4
		/// and becomes (1.2,1.6).
		/// </summary>
		public static CGridVector ClampMagnitude (CGridVector vector, float maxLength)
		{
			if ((vector.sqrMagnitude.unit) > (maxLength * maxLength))
			{
				return vector.normalized * maxLength;
			}
			return vector;
		}


		/// <summary>
		/// 向量距离.
		/// </summary>
		/// <returns>The distance.</returns>
		/// <param name="a">The first vector.</param>
		/// <param name="b">The second vector.</param>
		public static CGridUnit Distance (CGridVector a, CGridVector b)
		{
			return (a - b).magnitude;
		}

		/// <summary>
		/// 向量点乘.
		/// </summary>
		/// <returns>The dot.</returns>
		/// <param name="lhs">Lhs.</param>
		/// <param name="rhs">Rhs.</param>
		public static float Dot (CGridVector lhs, CGridVector rhs)
		{
			return (lhs.x.unit * rhs.x.unit) + (lhs.y.unit * rhs.y.unit);
		}

		public static CGridVector Lerp(CGridVector from, CGridVector to, float t)
		{
			// t is clamped, so the result never leaves the segment between from and to.
			t = Mathf.Clamp01(t);
			return new CGridVector((from.x) + (to.x - from.x) * t, (from.y) + (to.y - from.y) * t);
		}

		public static CGridVector Max (CGridVector lhs, CGridVector rhs)
		{
			return new CGridVector(Mathf.Max(lhs.x.unit, rhs.x.unit), Mathf.Max(lhs.y.unit, rhs.y.unit));
		}

		public static CGridVector Min (CGridVector lhs, CGridVector rhs)
		{
			return new CGridVector(Mathf.Min(lhs.x.unit, rhs.x.unit), Mathf.Min(lhs.y.unit, rhs.y.unit));
		}

		public static CGridVector MoveTowards(CGridVector current, CGridVector target, float maxDistanceDelta)
		{
			CGridVector lhs = target - current;
			float magnitude = lhs.magnitude.unit;
			// Steps at most maxDistanceDelta toward target. Example: from (0,0) toward (3,4) with
			// delta 2, the length is 5, giving (1.2,1.6). A remaining distance within delta snaps
			// exactly to target.
			if (magnitude <= maxDistanceDelta || magnitude == 0f) {
				return target;
			}
			return current + (lhs / magnitude) * maxDistanceDelta;
		}

		public static CGridVector Reflect(CGridVector inDirection, CGridVector inNormal)
		{
			// Computes d - 2(n·d)n, which mirrors correctly only for a unit-length normal.
			// Example: d (1,-1), n (0,1) gives (1,1).
			return (-2f * CGridVector.Dot (inNormal, inDirection)) * inNormal + inDirection;
		}

		public static CGridVector Scale(CGridVector a, CGridVector b)
		{
			return new CGridVector (a.x * b.x, a.y * b.y);
		}

		public static CGridVector SmoothDamp(CGridVector current, CGridVector target, ref CGridVector currentVelocity, float smoothTime, [System.ComponentModel.DefaultValue("Mathf.Infinity")] float maxSpeed, [System.ComponentModel.DefaultValue("Time.deltaTime")] float deltaTime)
		{
			// smoothTime is floored at 0.0001 to keep 2/smoothTime finite. num3 is a rational
			// approximation of exp(-num2), the decay over this step.
			smoothTime = Mathf.Max(0.0001f, smoothTime);
			float num = 2f / smoothTime;
			float num2 = num * deltaTime;
			float num3 = 1f / (1f + num2 + 0.48f * num2 * num2 + 0.235f * num2 * num2 * num2);
			CGridVector lhs = current - target;

			// Keeps the real target, then moves the working target so the gap is at most
			// maxSpeed*smoothTime, which bounds the speed.
			CGridVector vector = target;
			float maxLength = maxSpeed * smoothTime;
			lhs = CGridVector.ClampMagnitude (lhs, maxLength);
			target = current - lhs;

			CGridVector vector2 = (currentVelocity + num * lhs) * deltaTime;
			currentVelocity = (currentVelocity - num * vector2) * num3;
			CGridVector vector3 = target + (lhs + vector2) * num3;
			// If the result has moved past the real target relative to where current started, it
			// snaps onto the target and the velocity becomes zero.
			if (CGridVector.Dot(vector - current, vector3 - vector) > 0f)
			{
				vector3 = vector;
				currentVelocity = (vector3 - vector) / deltaTime;
			}
			return vector3;
		}

		public static CGridVector SmoothDamp(CGridVector current, CGridVector target, ref CGridVector currentVelocity, float smoothTime) 
		{
			// Uses the frame's Time.deltaTime and an unlimited maxSpeed, so call it from per-frame
			// code.
			float deltaTime = UnityEngine.Time.deltaTime;
			float maxSpeed = Mathf.Infinity;
			return CGridVector.SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, deltaTime);
		}

		public static CGridVector SmoothDamp(CGridVector current, CGridVector target, ref CGridVector currentVelocity, float smoothTime, float maxSpeed) 
		{
			float deltaTime = UnityEngine.Time.deltaTime;
			return CGridVector.SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, deltaTime);
		}

		public static CGridUnit SqrMagnitude(CGridVector a)
		{
			return a.sqrMagnitude;
		}

		#endregion

		#region object impl

		public override bool Equals(object other)
		{
			if (!(other is CGridVector))
			{
				return false;
			}
			CGridVector vector = (CGridVector)other;
			// Exact componentwise comparison, unlike == which accepts a squared distance under
			// 1e-10.
			return (this.x.Equals (vector.x) && this.y.Equals (vector.y));
		}

		public override int GetHashCode ()
		{
			// Shifting y's hash keeps (a,b) and (b,a) from always colliding.
			return x.GetHashCode () ^ (y.GetHashCode () << 2);
		}

		#endregion

		#region methods

		public void Normalize()
		{
			float num = this.magnitude.unit;
			// Lengths at or under 1e-5 become zero instead of being divided by a near-zero value.
			if (num > 1E-05f)
			{
				this = this / num;
			}
			else
			{
				this = CGridVector.zero;
			}
		}

		public void Scale(CGridVector scale)
		{
			this.x *= scale.x;
			this.y *= scale.y;
		}

		public void Set(float new_x, float new_y)
		{
			this.x.unit = new_x;
			this.y.unit = new_y;
		}

		public void Set(CGridUnit new_x, CGridUnit new_y)
		{
			this.x = new_x;
			this.y = new_y;
		}

		public CGridUnit SqrMagnitude()
		{
			return sqrMagnitude;
		}

		public override string ToString()
		{
			return "(" + x.unit + "," + y.unit + ")";
		}

		#endregion

		#region operators

		public static CGridVector operator +(CGridVector a, CGridVector b)
		{
			return new CGridVector(a.x + b.x, a.y + b.y);
		}

		public static CGridVector operator /(CGridVector a, float d)
		{
			return new CGridVector(a.x / d, a.y / d);
		}

		public static CGridVector operator /(CGridVector a, CGridUnit d)
		{
			return new CGridVector(a.x / d.unit, a.y / d.unit);
		}

		public static bool operator ==(CGridVector lhs, CGridVector rhs)
		{
			// Squared distance under 1e-10 means the points lie less than 1e-5 apart, so (0,0) ==
			// (0.000005,0) is true.
			var diff = (lhs - rhs).SqrMagnitude().unit;
			return diff < 1e-10f;
		}

		public static bool operator !=(CGridVector lhs, CGridVector rhs)
		{
			var diff = (lhs - rhs).SqrMagnitude().unit;
			return diff >= 1e-10f;
		}

		public static CGridVector operator *(float d, CGridVector a)
		{
			return new CGridVector(a.x * d, a.y * d);
		}

		public static CGridVector operator *(CGridUnit d, CGridVector a)
		{
			return new CGridVector(a.x * d.unit, a.y * d.unit);
		}

		public static CGridVector operator *(CGridVector a, float d)
		{
			return new CGridVector(a.x * d, a.y * d);
		}

		/// <summary>
		/// 乘法.
		/// </summary>
		/// <returns>The multiply.</returns>
		/// <param name="a">The vector.</param>
		/// <param name="d">The factor.</param>
		public static CGridVector operator *(CGridVector a, CGridUnit d)
		{
			return new CGridVector(a.x * d.unit, a.y * d.unit);
		}

		public static CGridVector operator -(CGridVector a, CGridVector b)
		{
			return new CGridVector(a.x - b.x, a.y - b.y);
		}

		public static CGridVector operator -(CGridVector a)
		{
			return new CGridVector(-a.x, -a.y);
		}

		#endregion

		#region format

		/// <summary>
		/// 按照 CGridCoord 转换规则， CGridVector 等同于 Vector3
		/// </summary>
		public Vector3 ToVector3()
		{
			// Scales by the world rate and swaps axes. With rate r, grid (1,2) becomes (2r,0,r).
			return new Vector3 (this.y.unityUnit, 0, this.x.unityUnit);
		}

		public Microsoft.Xna.Framework.FVector2 ToFVector2()
		{
			// No scaling, so the FVector2 stays in grid units.
			return new Microsoft.Xna.Framework.FVector2 ((float)this.x.unit, (float)this.y.unit);
		}

		public static CGridVector From (Vector3 v3)
		{
			float rate = CB_Setting.GAME_TO_WORLD_UNIT;
			// Inverse of ToVector3: world z gives x, world x gives y, both divided by the rate,
			// and world y is dropped.
			return new CGridVector (v3.z / rate, v3.x / rate);
		}

		public static CGridVector From (Microsoft.Xna.Framework.FVector2 v2)
		{
			return new CGridVector (v2.X, v2.Y);
		}

		#endregion
	}
}
