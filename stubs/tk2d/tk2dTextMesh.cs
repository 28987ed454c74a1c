// Stand-in for 2D Toolkit's tk2dTextMesh: a text mesh that keeps the text and colour set on it and estimates the size of a text.
using UnityEngine;

/// <summary>
/// A text mesh; the text shows as set, with no Commit. Nothing is drawn, so the size of a text is
/// estimated from a fixed glyph of <see cref="GlyphWidth"/> by <see cref="LineHeight"/> pixels,
/// anchored at its lower centre (the speech bubbles are sized from max.x as half the width and
/// max.y as the height).
/// </summary>
public class tk2dTextMesh : MonoBehaviour
{
	private const float GlyphWidth = 6f;
	private const float LineHeight = 8f;

	[SerializeField] string _text = "";

	public Color color = Color.white;

	public string text { get { return _text; } set { _text = value; } }

	/// <summary>The bounds the text would take: its longest line wide, its lines tall.</summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = str.Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		float width = longest * GlyphWidth;
		float height = lines.Length * LineHeight;
		return new Bounds(new Vector3(0f, height / 2f, 0f), new Vector3(width, height, 0f));
	}
}
