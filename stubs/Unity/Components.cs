// Stand-in for Unity's built-in components and assets: Camera, Canvas, CanvasGroup, Animator, 2D colliders,
// LineRenderer, Material, Shader, Texture2D, Sprite, TextAsset and Gizmos. Nothing is drawn; they hold values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace UnityEngine {
	public sealed class Camera : Behaviour {
		float m_OrthographicSize = 5f, m_Aspect = (float)Screen.width / Screen.height;
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float aspect { get { return m_Aspect; } set { m_Aspect = value; } }
		/// <summary>
		/// Returns the position unchanged, whereas Unity converts screen pixels to world space
		/// through the camera's projection.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		// Every Unity scene has a main camera; one is made here when the scene has none.
		public static Camera main {
			get {
				Camera c = Engine.Live<Camera>().FirstOrDefault(x => x.isActiveAndEnabled && x.tag == "MainCamera");
				return c ?? new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			}
		}
	}

	public sealed class Canvas : Behaviour {
		float m_ScaleFactor = 1f;
		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; } }
	}

	public sealed class CanvasGroup : Behaviour {
		float m_Alpha = 1f;
		bool m_Interactable = true, m_BlocksRaycasts = true;
		public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
	}

	public class Animator : Behaviour {
		[NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
	}

	public class Collider2D : Behaviour { }
	public sealed class BoxCollider2D : Collider2D { }
	public sealed class EdgeCollider2D : Collider2D {
		Vector2[] m_Points = new Vector2[0];
		public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = value; } }
	}
	public sealed class PolygonCollider2D : Collider2D {
		Vector2[] m_Points = new Vector2[0];
		public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = value; } }
	}

	public class Renderer : Component {
		Material m_Material;
		public Material material { get { return m_Material; } set { m_Material = value; } }
	}

	public sealed class LineRenderer : Renderer {
		[NonSerialized] readonly List<Vector3> positions = new List<Vector3>();
		bool m_UseWorldSpace = true;
		public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }
		public void SetVertexCount(int count) {
			while (positions.Count > count) positions.RemoveAt(positions.Count - 1);
			while (positions.Count < count) positions.Add(Vector3.zero);
		}
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		/// <summary>
		/// Width and colours are ignored, since nothing is drawn.
		/// </summary>
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}

	public sealed class Shader : Object {
		/// <summary>
		/// Gives a new Shader for any name and never null, while Unity returns null when no shader
		/// has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; }
	}

	public class Texture : Object {
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public sealed class Texture2D : Texture {
		internal byte[] data;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public bool LoadImage(byte[] data) {
			IImageInfo info = Image.Identify(data);
			if (info == null) return false;
			this.data = data;
			width = info.Width;
			height = info.Height;
			return true;
		}
		public void Apply() { }
		/// <summary>
		/// Does nothing in this stub, whereas Unity copies pixels from the active render target
		/// into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		/// <summary>
		/// Without a loaded image this yields a blank white picture of the texture's size, because
		/// the stub keeps no pixels from any other call.
		/// </summary>
		public byte[] EncodeToJPG(int quality) { return Imaging.Encode(data, width, height, quality); }
	}

	public sealed class Sprite : Object {
		public Texture2D texture { get; private set; }
		/// <summary>
		/// The rect and pivot are dropped, and only the texture is kept.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	public sealed class TextAsset : Object {
		public string text { get; private set; }
		internal TextAsset(string text) { this.text = text; }
	}

	public static class Gizmos {
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	// Image work through ImageSharp: a source image (or a blank white one) at the given size, as JPEG
	// (quality 1-100) or PNG (quality < 0). Width or height 0 keeps the source size.
	internal static class Imaging {
		internal static byte[] Encode(byte[] source, int width, int height, int quality) {
			using (Image<Rgb24> image = source == null
				? new Image<Rgb24>(Math.Max(1, width), Math.Max(1, height), new Rgb24(255, 255, 255))
				: Image.Load<Rgb24>(source))
			using (var stream = new MemoryStream()) {
				if (width > 0 && height > 0 && (image.Width != width || image.Height != height)) image.Mutate(x => x.Resize(width, height));
				if (quality < 0) image.SaveAsPng(stream, new PngEncoder());
				else image.SaveAsJpeg(stream, new JpegEncoder { Quality = Math.Clamp(quality, 1, 100) });
				return stream.ToArray();
			}
		}

		internal static void Resize(Texture2D texture, int width, int height) {
			if (texture.data != null) texture.data = Encode(texture.data, width, height, -1);
			texture.width = width;
			texture.height = height;
		}
	}
}
