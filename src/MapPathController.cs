using System.Collections;
using UnityEngine;

/// <summary>
/// Maps a distance travelled in world meters to a point on the map spline.
/// </summary>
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

	public Vector3 GetPositionOnPath(long worldMeters)
	{
		long num = 0L;
		Hashtable hashtable = SWGM.shared.mapData;
		int num2 = 0;
		// Map data holds an entry "n0", "n1", ... per spline node with the distance to reach it;
		// nodes without an entry are skipped and the previous node is kept as the segment start.
		for (int i = 0; i < this.spline.SplineNodes.Length; i++)
		{
			Hashtable hashtable2 = (Hashtable)hashtable["n" + i];
			if (hashtable2 != null)
			{
				long num3 = SWHelper.SafeLongCast(hashtable2["distance"]);
				long num4 = num;
				num += num3;
				if (worldMeters < num)
				{
					float posInSpline = this.spline.SplineNodes[num2].Parameters[this.spline].PosInSpline;
					float posInSpline2 = this.spline.SplineNodes[i].Parameters[this.spline].PosInSpline;
					float num5 = posInSpline2 - posInSpline;
					// Fraction of the current segment covered. With 150 meters against segments of
					// 100 and 200 meters, the second segment is reached with 50 of 200 meters, a
					// fraction of 0.25.
					float num6 = (float)(worldMeters - num4) / (float)num3;
					return this.spline.GetPositionOnSpline(posInSpline + num6 * num5);
				}
				num2 = i;
			}
		}
		// Distances at or beyond the total map length pin the marker to the end of the spline.
		return this.spline.GetPositionOnSpline(1f);
	}

	public Spline spline;
}
