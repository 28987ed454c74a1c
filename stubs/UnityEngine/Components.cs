// Stand-in for UnityEngine's built-in components and assets: Camera (plain orthographic arithmetic), AudioSource and AudioClip (silent), Collider, BoxCollider, Canvas, ParticleSystem.
namespace UnityEngine
{
	public sealed class AudioClip : Object { }

	/// <summary>Plays silently: a source with a clip plays until stopped.</summary>
	public sealed class AudioSource : Behaviour
	{
		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip clip) { }
		public void Stop() { isPlaying = false; }
	}

	/// <summary>
	/// An orthographic camera one world unit to the pixel, its position at the centre of the 1280x720 screen; screen z is the
	/// distance in front of it.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		/// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in EngineHost._cameras)
					if (c.enabled && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy) return c;
				return null;
			}
		}

		public float nearClipPlane { get { return 0.3f; } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = position - transform.position;
			return new Vector3(p.x + Screen.width / 2f, p.y + Screen.height / 2f, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.position + new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position) { return new Ray(); }
	}

	public class Collider : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
		/// <summary>Set by a scene: the collider reports the colliders that enter it (see EngineHost's triggers).</summary>
		[field: SerializeField] public bool isTrigger { get; set; }
	}

	public sealed class BoxCollider : Collider
	{
		[field: SerializeField] public Vector3 center { get; set; }
		[field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
	}

	public sealed class Canvas : Behaviour { }

	public sealed class ParticleSystem : Component
	{
		public float duration { get { return 5f; } }
	}
}
