// Stand-in for 2D Toolkit's tk2dCamera: the pixel-perfect 2D camera, keeping its zoom.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	/// <summary>The zoom, 1 at one pixel a unit; larger zooms in.</summary>
	public float ZoomFactor = 1f;
}
