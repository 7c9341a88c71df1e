// Stand-in for 2D Toolkit (tk2d): text meshes and fonts. A text mesh keeps what the code sets; its
// size is estimated from a fixed glyph size (no font data here).
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
}

public class tk2dFont : MonoBehaviour
{
	public tk2dFontData data;
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	// Glyph advance and line height at scale 1, in world units.
	const float CharWidth = 0.5f;
	const float LineHeight = 1f;

	string _text = "";
	public Color color = Color.white;
	public bool useGradient;
	public Vector3 scale = new Vector3(1f, 1f, 1f);
	public TextAnchor anchor = TextAnchor.LowerLeft;
	public int wordWrapWidth;
	public float LineSpacing;
	public float Spacing;

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	public void Commit()
	{
	}

	// Local bounds of the string as this mesh would lay it out: widest line times glyph
	// advance, lines times line height, both times scale, placed by the anchor.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = (str ?? "").Split('\n');
		int widest = 0;
		foreach (string line in lines)
			widest = Mathf.Max(widest, line.Length);
		float width = widest * (CharWidth + Spacing) * scale.x;
		float height = (lines.Length * LineHeight + (lines.Length - 1) * LineSpacing) * scale.y;
		string a = anchor.ToString();
		float x = a.EndsWith("Left") ? width * 0.5f : a.EndsWith("Right") ? -width * 0.5f : 0f;
		float y = a.StartsWith("Upper") ? -height * 0.5f : a.StartsWith("Lower") ? height * 0.5f : 0f;
		return new Bounds(new Vector3(x, y, 0f), new Vector3(Mathf.Abs(width), Mathf.Abs(height), 0f));
	}
}
