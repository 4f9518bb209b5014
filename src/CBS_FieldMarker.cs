/*
 * Answers placement and path queries against a field made of box and circle areas, each marked
 * FIELD or BLOCK. BakeSceneData samples an integer lattice once into fieldData.m_AllPoints, and
 * OnEnable runs it only when that array is empty. GetAllPoints narrows the baked points to those
 * valid for a unit radius, caches them per radius, and then trims them to a search circle.
 * LocationAvaliable is the test behind both baking and filtering, so changing it changes both
 * stages.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using CMath;

public class CBS_FieldMarker : MonoBehaviour
{
	public CBS_FieldData fieldData;

	/// <summary>
	/// Filtered point arrays keyed by unit radius. The Dictionary uses CGridUnit.Equals and
	/// GetHashCode, which compare the float exactly, so a radius that differs only by rounding
	/// builds a new entry.
	/// </summary>
	Dictionary<CGridUnit, CGridVector[]> cache = new Dictionary<CGridUnit, CGridVector[]>();

	/// <summary>
	/// Searches boxes before circles and returns the first match, so a box shadows a circle with
	/// the same id. Returns null when neither list has the id.
	/// </summary>
	public CBS_FieldAreaData GetAreaById(string id)
	{
		for (int i = 0; i < fieldData.m_area_OBB.Count; i++)
		{
			if (fieldData.m_area_OBB[i].Id == id)
			{
				return fieldData.m_area_OBB[i];
			}
		}

		for (int i = 0; i < fieldData.m_area_Circle.Count; i++)
		{
			if (fieldData.m_area_Circle[i].Id == id)
			{
				return fieldData.m_area_Circle[i];
			}
		}

		return null;

	}

	/// <summary>
	/// A point is usable only if no BLOCK area (box or circle) overlaps the unit's radius and some
	/// FIELD box fully contains it; field circles are never checked here, so a point inside only
	/// a field circle is rejected.
	/// </summary>
	public bool LocationAvaliable(CGridVector point, CGridUnit radius)
	{
		// Block boxes and circles are checked before any field box, so a block overlap rejects the
		// point even when a field box contains it.
		foreach (var area in fieldData.m_area_OBB)
		{
			if (area.AreaUsage == CBS_FieldAreaData.EAreaUsage.BLOCK && area.collision.Overlap(CGridVector.zero, CRotation.zero, point, radius))
			{
				return false;
			}
		}

		foreach (var area in fieldData.m_area_Circle)
		{
			if (area.AreaUsage == CBS_FieldAreaData.EAreaUsage.BLOCK && area.collision.Overlap(CGridVector.zero, CRotation.zero, point, radius))
			{
				return false;
			}
		}

		foreach (var area in fieldData.m_area_OBB)
		{
			if (area.AreaUsage == CBS_FieldAreaData.EAreaUsage.FIELD &&area.collision.Inscribe(CGridVector.zero, CRotation.zero, point, radius))
			{
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// Rejects the segment as soon as any BLOCK box or circle reports EdgeCross for it. FIELD areas
	/// are not consulted, so a segment that leaves the field still passes.
	/// </summary>
	public bool PassingLocationAvaliable(CGridVector point1, CGridVector point2)
	{

		foreach (var area in fieldData.m_area_OBB)
		{
			if (area.AreaUsage == CBS_FieldAreaData.EAreaUsage.BLOCK && area.collision.EdgeCross(CGridVector.zero, CRotation.zero, point1, point2))
			{
				return false;
			}
		}

		foreach (var area in fieldData.m_area_Circle)
		{
			if (area.AreaUsage == CBS_FieldAreaData.EAreaUsage.BLOCK && area.collision.EdgeCross(CGridVector.zero, CRotation.zero, point1, point2))
			{
				return false;
			}
		}

		return true;
	}




	/// <summary>
	/// True when the point lies at least radius inside both ends along the segment and within
	/// radius of the segment's line across it, measured in the XZ plane. Example: vertices (0,0,0)
	/// and (10,0,0), point (5,0,1), radius 2. The axis is (-1,0,0), the ends project to -10 and 0,
	/// and the point's -5 lies inside [-8,-2]. The perpendicular (0,0,1) gives line distance 0 and
	/// point 1, within 2, so the result is true.
	/// </summary>
	public bool LineHit(Vector3[] vertex, Vector3 point, float radius)
	{
		Vector3 axis = vertex[0] - vertex[1];
		axis.Normalize();

		float a = Vector3.Dot(vertex[0], axis);
		float b = Vector3.Dot(vertex[1], axis);
		if (a > b)
		{
			float tmp = b;
			b = a;
			a = tmp;
		}

		float point_project = Vector3.Dot(point, axis);
		if (point_project > b - radius || point_project < a + radius)
		{
			return false;
		}

		axis = new Vector3(axis.z, 0f, -axis.x);
		float distance = Vector3.Dot(vertex[0], axis);
		point_project = Vector3.Dot(point, axis);
		if (point_project > distance + radius || point_project < distance - radius)
		{
			return false;
		}

		return true;
	}



	private void OnEnable()
	{
		if (fieldData != null)
		{
			// Baking runs only when the stored array is empty, so later enables reuse points
			// already held in fieldData.
			if (fieldData.m_AllPoints.Length == 0)
			{
				BakeSceneData();
			}
		}
	}


	/// <summary>
	/// Builds a square lattice of integer points centred on the origin and keeps those that pass
	/// LocationAvaliable with zero radius. The half-width is a loose bound: the largest
	/// |x|+|y|+width+height of any ground area, plus one. Example: a box at (3,2) of size (4,4) gives
	/// 13, then 14, so x and y run from -14 to 13 (784 points).
	/// </summary>
	public void BakeSceneData()
	{
		int xmax = int.MinValue;
		for (int i = 0; i < fieldData.m_area_OBB.Count; i++)
		{
			if(fieldData.m_area_OBB[i].AreaUsage == CBS_FieldAreaData.EAreaUsage.FIELD)
			{
				if(xmax < Mathf.Abs(fieldData.m_area_OBB[i].Position.x.unit) + Mathf.Abs(fieldData.m_area_OBB[i].Position.y.unit) + fieldData.m_area_OBB[i].Size.x.unit + fieldData.m_area_OBB[i].Size.y.unit)
				{
					xmax = (int)(Mathf.Abs(fieldData.m_area_OBB[i].Position.x.unit) + Mathf.Abs(fieldData.m_area_OBB[i].Position.y.unit) + fieldData.m_area_OBB[i].Size.x.unit + fieldData.m_area_OBB[i].Size.y.unit);
				}
			}
		}

		for (int i = 0; i < fieldData.m_area_Circle.Count; i++)
		{
			if (fieldData.m_area_Circle[i].AreaUsage == CBS_FieldAreaData.EAreaUsage.FIELD)
			{
				if(xmax < fieldData.m_area_Circle[i].Position.x.unit + fieldData.m_area_Circle[i].Position.y.unit + fieldData.m_area_Circle[i].radius.unit)
				{
					xmax = (int)(fieldData.m_area_Circle[i].Position.x.unit + fieldData.m_area_Circle[i].Position.y.unit + fieldData.m_area_Circle[i].radius.unit);
				}
			}
		}

		xmax++;
		// Entry i + 2*xmax*j holds (i - xmax, j - xmax), so x changes fastest and the first row is
		// y = -xmax.
		CGridVector[] allPoints = new CGridVector[xmax * 2 * xmax * 2];
		for (int i = 0; i < xmax * 2; i++)
		{
			for (int j = 0; j < xmax * 2; j++)
			{
				allPoints[i + xmax * 2 * j] = new CGridVector(i - xmax, j - xmax);
			}
		}

		List<CGridVector> pointList = new List<CGridVector>();
		for (int i = 0; i < allPoints.Length; i++)
		{
			// Zero radius keeps lattice points outside blocks and inside a field box.
			// Per-unit-radius filtering happens later, in GetAllPoints.
			if (LocationAvaliable(allPoints[i], new CGridUnit(0)))
			{
				pointList.Add(allPoints[i]);
			}
		}

		fieldData.m_AllPoints = pointList.ToArray();
	}


	public CGridVector[] GetAllPoints(CGridVector unitCenter, CGridUnit unitRadius, CGridUnit searchRadius)
	{
		// 对点遍历进行优化处理
		// 这样处理的 bug 是 中途新加入 建筑无法更新点阵缓存， ———— 不过只要不进行此类操作问题不大

		CGridVector[] allPoints = null;

		if (this.cache.ContainsKey(unitRadius))
		{
			// 不再进行逐点碰撞计算，只读预计算结果
			allPoints = this.cache[unitRadius];
		}
		else
		{
			if (unitRadius.unit > 0)
			{
				List<CGridVector> pointList = new List<CGridVector>();
				for (int i = 0; i < fieldData.m_AllPoints.Length; i++)
				{
					if (LocationAvaliable(fieldData.m_AllPoints[i], unitRadius))
					{
						pointList.Add(fieldData.m_AllPoints[i]);
					}
				}
				allPoints = pointList.ToArray();
				this.cache[unitRadius] = allPoints;
			}
			else
			{
				// A zero or negative radius skips filtering and returns an uncached copy, so
				// callers cannot alter the baked array.
				allPoints = new CGridVector[fieldData.m_AllPoints.Length];
				fieldData.m_AllPoints.CopyTo(allPoints, 0);
			}
		}

		List<CGridVector> availableList = new List<CGridVector>();
		CGridUnit search_radius_sqr = new CGridUnit(searchRadius.unit * searchRadius.unit);
		// A square one unit wider than the circle on every side rejects most points with cheap
		// bounds checks before the exact squared-distance test. Example: centre (0,0) and search
		// radius 3 give a square from -4 to 4. Point (2,2) has squared distance 8 <= 9 and is
		// kept, while (3,1) has 10 and is dropped.
		var checkWidth = new Rect(unitCenter.x.unit - searchRadius.unit - 1f, unitCenter.y.unit - searchRadius.unit - 1f, searchRadius.unit * 2 + 2f, searchRadius.unit * 2 + 2f);
		for (int i = 0; i < allPoints.Length; i++)
		{
			if (checkWidth.Contains(new Vector2(allPoints[i].x.unit, allPoints[i].y.unit)))
			{
				if ((allPoints[i] - unitCenter).sqrMagnitude.unit <= search_radius_sqr.unit)
				{
					availableList.Add(allPoints[i]);
				}
			}
		}
		return availableList.ToArray();
	}


}
