// Stand-in for 2D Toolkit's tk2dTextMesh: a text mesh that keeps the text set on it.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";

	public string text { get { return _text; } set { _text = value; } }
}
