// Stand-in for GoKit (the Go tween engine): a stand-in. A path through nodes.
using UnityEngine;

/// <summary>
/// Two nodes make a straight line, three a quadratic Bezier curve (the middle node pulls it),
/// more a line through each node in turn.
/// </summary>
public class GoSpline
{
	private readonly Vector3[] nodes;

	public GoSpline(Vector3[] nodes)
	{
		this.nodes = nodes;
	}

	internal Vector3 getPointOnPath(float t)
	{
		if (nodes.Length == 3)
		{
			float u = 1f - t;
			return nodes[0] * (u * u) + nodes[1] * (2f * u * t) + nodes[2] * (t * t);
		}
		if (nodes.Length == 1)
			return nodes[0];
		float scaled = Mathf.Clamp01(t) * (nodes.Length - 1);
		int i = Mathf.Min((int)scaled, nodes.Length - 2);
		return nodes[i] + (nodes[i + 1] - nodes[i]) * (scaled - i);
	}
}
