// Stand-in for the Unity engine's built-in components and assets that the game uses: Camera (one unit a
// pixel, 960 x 640 screen), Collider/BoxCollider (a box around the object), AudioSource (prints what it
// plays), AudioClip, LineRenderer, Material, Shader, Texture2D and TextAsset. Not Unity's code.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Ray(new Vector3(position.x + c.x - Screen.width / 2, position.y + c.y - Screen.height / 2, c.z), new Vector3(0, 0, 1));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(position.x - c.x + Screen.width / 2, position.y - c.y + Screen.height / 2, position.z - c.z);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		internal virtual Vector3 Size { get { return new Vector3(80, 80, 80); } }

		/// <summary>
		/// Only the ray's origin is tested, by x and y inside the box and by z distance; unlike
		/// Unity, the direction is ignored.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Vector3 p = transform.position, s = Vector3.Scale(transform.lossyScale, Size);
			return Mathf.Abs(ray.origin.x - p.x) <= Mathf.Abs(s.x) / 2 && Mathf.Abs(ray.origin.y - p.y) <= Mathf.Abs(s.y) / 2
				&& Mathf.Abs(p.z - ray.origin.z) <= distance;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(80, 80, 80);

		internal override Vector3 Size { get { return size; } }

		internal override void OnPrefabArgs(string args)
		{
			string[] wh = args.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
			size = new Vector3(float.Parse(wh[0]), float.Parse(wh[1]), 80);
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop = true;

		public void Play() { Engine.Print("music " + (clip != null ? clip.name : name)); }
		public void Pause() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { Engine.Print("sound " + (clip != null ? clip.name : "(none)")); }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Gives a shader for any name, where Unity returns null for one it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { name = shader?.name; }
	}

	public class LineRenderer : Component
	{
		public Material material;
		public void SetColors(Color start, Color end) { }
		public void SetWidth(float start, float end) { }
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture { }

	public class TextAsset : Object
	{
		public string text;
	}
}

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
}
