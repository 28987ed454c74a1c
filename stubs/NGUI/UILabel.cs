// Stand-in for NGUI's UILabel: a widget that keeps its text (BBCode colour tags such as [ff0000]...[-] are kept as written).
using UnityEngine;

/// <summary>A text widget; the text is kept as set, and null is kept as an empty string.</summary>
public class UILabel : UIWidget
{
	[SerializeField] string _text = "";

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}
}
