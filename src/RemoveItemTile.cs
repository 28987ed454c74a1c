using UnityEngine;

/// <summary>
/// The bag's remove tile. It shows what the piece the player holds will do, as InventoryScript
/// tells it each frame.
/// </summary>
public class RemoveItemTile : MonoBehaviour
{
	public static RemoveItemTile Instance;

	public tk2dTextMesh m_Text;

	void Awake()
	{
		Instance = this;
	}

	public void UpdateText(string text)
	{
		m_Text.text = text;
	}
}
