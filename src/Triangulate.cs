/*
 * Splits a simple polygon into triangles by ear clipping. Process uses the signed Area to put the
 * vertex indices in counterclockwise order. It then repeatedly asks Snip whether three consecutive
 * remaining vertices form a convex ear that contains no other vertex, which InsideTriangle tests.
 * Each ear is appended to result as indices into the original contour, and its middle vertex is
 * removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Triangulate
{
	private static float EPSILON = 1e-10f;

	/// <summary>
	/// Shoelace formula. For the square (0,0),(1,0),(1,1),(0,1) the terms sum to 2, giving +1; a
	/// clockwise order gives -1.
	/// </summary>
	public static float Area(ref List<Vector2> contour)
	{
		int n = contour.Count;
		float area = 0f;

		for (int p = n - 1, q = 0; q < n; p = q++)
		{
			area += contour[p].x * contour[q].y - contour[q].x * contour[p].y;
		}

		return area * 0.5f;
	}

	/// <summary>
	/// True when P lies left of or on every edge of a counterclockwise ABC, so a vertex on an ear's
	/// edge blocks that ear.
	/// </summary>
	public static bool InsideTriangle(float Ax, float Ay, float Bx, float By, float Cx, float Cy, float Px, float Py)
	{
		float ax = Cx - Bx;
		float ay = Cy - By;
		float bx = Ax - Cx;
		float by = Ay - Cy;
		float cx = Bx - Ax;
		float cy = By - Ay;
		float apx = Px - Ax;
		float apy = Py - Ay;
		float bpx = Px - Bx;
		float bpy = Py - By;
		float cpx = Px - Cx;
		float cpy = Py - Cy;

		float aCrossBp = ax * bpy - ay * bpx;
		float cCrossAp = cx * apy - cy * apx;
		float bCrossCp = bx * cpy - by * cpx;

		return aCrossBp >= 0f && bCrossCp >= 0f && cCrossAp >= 0f;
	}

	public static bool Snip(ref List<Vector2> contour, int u, int v, int w, int n, ref List<int> V)
	{
		float ax = contour[V[u]].x;
		float ay = contour[V[u]].y;
		float bx = contour[V[v]].x;
		float by = contour[V[v]].y;
		float cx = contour[V[w]].x;
		float cy = contour[V[w]].y;

		// A cross product of AB and AC at or below EPSILON means a reflex or collinear corner,
		// which is never an ear.
		if (EPSILON > (bx - ax) * (cy - ay) - (by - ay) * (cx - ax))
			return false;

		for (int p = 0; p < n; p++)
		{
			if (p == u || p == v || p == w)
				continue;

			float px = contour[V[p]].x;
			float py = contour[V[p]].y;

			if (InsideTriangle(ax, ay, bx, by, cx, cy, px, py))
				return false;
		}

		return true;
	}

	/// <summary>
	/// result is appended to, not cleared. On a false return it may already hold some triangles.
	/// </summary>
	public static bool Process(ref List<Vector2> contour, ref List<int> result, out bool counterClockwise)
	{
		counterClockwise = false;

		int n = contour.Count;
		if (n < 3)
			return false;

		List<int> indices = new List<int>();

		if (0f < Area(ref contour))
		{
			counterClockwise = true;
			for (int i = 0; i < n; i++)
				indices.Add(i);
		}
		else
		{
			for (int i = 0; i < n; i++)
				indices.Add(n - 1 - i);
		}

		int nv = n;
		int count = 2 * nv;

		for (int v = nv - 1; nv > 2; )
		{
			// If 2*nv tries in a row find no ear, as with self-intersecting input, the method
			// returns false.
			if (0 >= count--)
				return false;

			int u = v;
			if (nv <= u)
				u = 0;

			v = u + 1;
			if (nv <= v)
				v = 0;

			int w = v + 1;
			if (nv <= w)
				w = 0;

			if (Snip(ref contour, u, v, w, nv, ref indices))
			{
				// Indices are emitted as w, v, u, the reverse of the counterclockwise walk.
				result.Add(indices[w]);
				result.Add(indices[v]);
				result.Add(indices[u]);

				// Shifting left removes position v from the live range.
				for (int s = v, t = v + 1; t < nv; s++, t++)
					indices[s] = indices[t];

				nv--;
				count = 2 * nv;
			}
		}

		return true;
	}
}
