// Stand-in for the SuperSplines plug-in (Spline, SplineNode): a stand-in that joins the nodes with
// straight segments, parameterised by length from 0 to 1.
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour
{
	public SplineNode[] SplineNodes = new SplineNode[0];

	private void Awake()
	{
		UpdateSpline();
	}

	// Sets each node's PosInSpline to its share of the path's length.
	public void UpdateSpline()
	{
		float total = 0f;
		float[] at = new float[SplineNodes.Length];
		for (int i = 1; i < SplineNodes.Length; i++)
		{
			total += Vector3.Distance(SplineNodes[i - 1].transform.position, SplineNodes[i].transform.position);
			at[i] = total;
		}
		for (int i = 0; i < SplineNodes.Length; i++)
			SplineNodes[i].Parameters[this] = new SplineNode.NodeParameters { PosInSpline = total > 0f ? at[i] / total : 0f };
	}

	public Vector3 GetPositionOnSpline(float param)
	{
		if (SplineNodes.Length == 0)
			return transform.position;
		if (!SplineNodes[0].Parameters.ContainsKey(this))
			UpdateSpline();
		param = Mathf.Clamp01(param);
		for (int i = 1; i < SplineNodes.Length; i++)
		{
			float from = SplineNodes[i - 1].Parameters[this].PosInSpline;
			float to = SplineNodes[i].Parameters[this].PosInSpline;
			if (param <= to && to > from)
				return Vector3.Lerp(SplineNodes[i - 1].transform.position, SplineNodes[i].transform.position, (param - from) / (to - from));
		}
		return SplineNodes[SplineNodes.Length - 1].transform.position;
	}
}

public class SplineNode : MonoBehaviour
{
	public class NodeParameters
	{
		public float PosInSpline;
	}

	public readonly Dictionary<Spline, NodeParameters> Parameters = new Dictionary<Spline, NodeParameters>();
}
