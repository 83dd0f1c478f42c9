// Stand-in for UnityEngine (Unity 4/5 engine API): Renderer visibility against Camera.main's orthographic view, SpriteRenderer, Sprite, Texture2D, Camera, Gizmos, GUILayout; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder, sortingLayerID;
		public string sortingLayerName = "Default";
		[System.NonSerialized] bool m_Visible;
		public bool isVisible { get { return m_Visible; } }

		// Bounds: the transform's position, sized by a sibling BoxCollider2D or 1x1, times the lossy scale.
		internal Bounds bounds
		{
			get
			{
				var box = go.GetComponent<BoxCollider2D>();
				Vector3 size = box != null ? (Vector3)box.size : Vector3.one;
				return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
			}
		}

		// After LateUpdate: OnBecameVisible / OnBecameInvisible to the object's behaviours when that changes.
		internal static void CheckVisibility()
		{
			var cam = Camera.main;
			foreach (var r in Engine.objects.ToList().SelectMany(g => g.components.OfType<Renderer>().ToList()))
			{
				if (r.destroyed) continue;
				bool v = cam != null && r.enabled && r.go.activeInHierarchy && cam.View.Intersects(r.bounds);
				if (v == r.m_Visible) continue;
				r.m_Visible = v;
				foreach (var b in r.go.components.OfType<MonoBehaviour>().ToList())
					if (b.awoken && !b.destroyed) b.Message(v ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Size read from a PNG header; anything else gives Unity's 8x8 "missing" texture.
		internal static Texture2D FromBytes(byte[] b)
		{
			if (b.Length > 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
				return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
			return new Texture2D(8, 8);
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0.2f)); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot }; }
	}

	// Orthographic, portrait 9:16; Screen is 720x1280.
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float aspect { get { return 9f / 16f; } }

		public static Camera main
		{
			get { return Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
		}

		internal Bounds View { get { return new Bounds(transform.position, new Vector3(orthographicSize * 2 * aspect, orthographicSize * 2, float.MaxValue)); } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width - 0.5f) * orthographicSize * 2 * aspect, c.y + (p.y / Screen.height - 0.5f) * orthographicSize * 2, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(((p.x - c.x) / (orthographicSize * 2 * aspect) + 0.5f) * Screen.width, ((p.y - c.y) / (orthographicSize * 2) + 0.5f) * Screen.height, p.z - c.z);
		}
	}

	// Immediate-mode GUI: nothing is drawn, so no button is ever pressed.
	public static class GUILayout
	{
		public static bool Button(string text) { return false; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
