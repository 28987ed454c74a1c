// Stand-in for NGUI's NGUITools: the helper that adds an instance of a prefab under a parent.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Instantiates the prefab as a child of the parent, at the parent's origin with no rotation,
	/// scale 1 and the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localEulerAngles = Vector3.zero;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}
}
