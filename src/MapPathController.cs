/*
 * Converts a distance in world meters into a point on the map's spline by interpolating between
 * node positions.
 */
using System.Collections;
using UnityEngine;

public class MapPathController : MonoBehaviour
{
	private void Awake()
	{
		this.spline = base.GetComponent<Spline>();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Walks n0, n1, and so on, summing each node's distance; entries missing from the map data are
	/// skipped and never become a segment start. With n0 0, n1 100, n2 200 and 150 meters, the
	/// match is at n2, with fraction (150-100)/200 = 0.25 from n1 to n2 in spline parameter. Beyond
	/// the total, the spline end (1) is returned.
	/// </summary>
	public Vector3 GetPositionOnPath(long worldMeters)
	{
		long distanceToNodeEnd = 0L;
		Hashtable mapData = SWGM.shared.mapData;
		int segmentStartNode = 0;
		for (int i = 0; i < this.spline.SplineNodes.Length; i++)
		{
			Hashtable nodeData = (Hashtable)mapData["n" + i];
			if (nodeData != null)
			{
				long segmentDistance = SWHelper.SafeLongCast(nodeData["distance"]);
				long segmentStartDistance = distanceToNodeEnd;
				distanceToNodeEnd += segmentDistance;
				if (worldMeters < distanceToNodeEnd)
				{
					float posInSpline = this.spline.SplineNodes[segmentStartNode].Parameters[this.spline].PosInSpline;
					float posInSpline2 = this.spline.SplineNodes[i].Parameters[this.spline].PosInSpline;
					float segmentSplineSpan = posInSpline2 - posInSpline;
					float segmentFraction = (float)(worldMeters - segmentStartDistance) / (float)segmentDistance;
					return this.spline.GetPositionOnSpline(posInSpline + segmentFraction * segmentSplineSpan);
				}
				segmentStartNode = i;
			}
		}
		return this.spline.GetPositionOnSpline(1f);
	}

	public Spline spline;
}
