// Part of the stand-in for the Unity engine: uGUI graphics (Graphic, Image, RawImage, Text). Nothing
// is drawn; they keep what is set on them, and sizes come from their sprite, texture or text.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		private static Material defaultMaterial_;
		private Material material_;

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (defaultMaterial_ == null)
				{
					defaultMaterial_ = new Material(Shader.Find("UI/Default"));
					defaultMaterial_.name = "Default UI Material";
				}
				return defaultMaterial_;
			}
		}

		public virtual Color color { get; set; } = Color.white;
		public virtual bool raycastTarget { get; set; } = true;

		public virtual Material material
		{
			get { return material_ != null ? material_ : defaultGraphicMaterial; }
			set { material_ = value; }
		}

		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

		// Counts the asks to rebuild, since no mesh is ever built here.
		public int dirtyCount { get; private set; }

		public virtual void SetVerticesDirty()
		{
			dirtyCount++;
		}

		public virtual void SetAllDirty()
		{
			SetVerticesDirty();
		}

		public virtual void SetNativeSize()
		{
		}

		protected virtual void OnPopulateMesh(Mesh m)
		{
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public float fillAmount { get; set; } = 1f;
		public bool preserveAspect { get; set; }

		public virtual float preferredWidth { get { return sprite != null ? sprite.rect.width : 0f; } }
		public virtual float preferredHeight { get { return sprite != null ? sprite.rect.height : 0f; } }

		// Sizes the rectangle to the sprite's pixel size.
		public override void SetNativeSize()
		{
			if (sprite == null)
				return;
			RectTransform rt = rectTransform;
			if (rt != null)
				rt.sizeDelta = new Vector2(preferredWidth, preferredHeight);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public override void SetNativeSize()
		{
			if (texture == null)
				return;
			RectTransform rt = rectTransform;
			if (rt != null)
				rt.sizeDelta = new Vector2(texture.width * uvRect.width, texture.height * uvRect.height);
		}
	}

	public class Text : MaskableGraphic
	{
		private string text_ = "";

		public virtual string text
		{
			get { return text_; }
			set { text_ = value ?? ""; }
		}

		public int fontSize { get; set; } = 14;
		public float lineSpacing { get; set; } = 1f;
		public bool supportRichText { get; set; } = true;

		// A plain measure, as no font is loaded: each character is one font size wide and each
		// line one font size (times the line spacing) high.
		public virtual float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in text_.Split('\n'))
					longest = Math.Max(longest, line.Length);
				return longest * fontSize;
			}
		}

		public virtual float preferredHeight
		{
			get
			{
				if (text_.Length == 0)
					return 0f;
				return text_.Split('\n').Length * fontSize * lineSpacing;
			}
		}
	}
}
