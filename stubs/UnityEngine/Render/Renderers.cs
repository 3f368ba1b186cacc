// Part of the stand-in for the Unity engine: renderers, materials, shaders and meshes. Nothing is
// drawn; they keep the values set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> shaders_ = new Dictionary<string, Shader>();

		public Shader()
		{
		}

		// A blank shader of that name, the same one for each ask.
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders_.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				shaders_[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		// Replaced, not changed, on each SetColor, so a copy made by Instantiate keeps its own.
		private Dictionary<string, Color> colors_ = new Dictionary<string, Color>();

		public Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			colors_ = source.colors_;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string name, Color value)
		{
			Dictionary<string, Color> colors = new Dictionary<string, Color>(colors_);
			colors[name] = value;
			colors_ = colors;
		}

		public Color GetColor(string name)
		{
			Color c;
			return colors_.TryGetValue(name, out c) ? c : Color.white;
		}
	}

	public class Mesh : Object
	{
		public Mesh()
		{
		}

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
		}
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;

		public static UIVertex simpleVert
		{
			get
			{
				UIVertex v = new UIVertex();
				v.normal = Vector3.back;
				v.color = new Color32(255, 255, 255, 255);
				return v;
			}
		}
	}

	public class Renderer : Component
	{
		private Material material_;

		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get; set; }

		// The renderer's own material, made on first ask as the engine does.
		public Material material
		{
			get
			{
				if (material_ == null)
					material_ = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
				return material_;
			}
			set
			{
				material_ = value;
				sharedMaterial = value;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}
}
