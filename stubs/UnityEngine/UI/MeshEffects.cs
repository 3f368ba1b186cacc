// Part of the stand-in for the Unity engine: uGUI mesh effects (BaseMeshEffect, Shadow) and the
// VertexHelper they work on. No mesh is built by the stand-in, but the vertex work is real when
// called.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper : System.IDisposable
	{
		private readonly List<UIVertex> verts_ = new List<UIVertex>();
		private readonly List<int> indices_ = new List<int>();

		public int currentVertCount { get { return verts_.Count; } }
		public int currentIndexCount { get { return indices_.Count; } }

		public void Clear()
		{
			verts_.Clear();
			indices_.Clear();
		}

		public void AddVert(UIVertex v)
		{
			verts_.Add(v);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			indices_.Add(idx0);
			indices_.Add(idx1);
			indices_.Add(idx2);
		}

		// Each listed three vertices make one triangle.
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null)
				return;
			int first = verts_.Count;
			verts_.AddRange(verts);
			for (int i = 0; i + 2 < verts.Count; i += 3)
				AddTriangle(first + i, first + i + 1, first + i + 2);
		}

		// Fills the list with three vertices per triangle.
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in indices_)
				stream.Add(verts_[i]);
		}

		public void Dispose()
		{
			Clear();
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		protected BaseMeshEffect()
		{
		}

		protected Graphic graphic { get { return GetComponent<Graphic>(); } }

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		protected Shadow()
		{
		}

		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
		public bool useGraphicAlpha { get; set; } = true;

		// Appends an untouched copy of the vertices start..end-1 and turns the originals into the
		// shadow: moved by (x, y) and tinted, so the shadow lies under what follows it.
		protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			for (int i = start; i < end; i++)
			{
				UIVertex original = verts[i];
				verts.Add(original);
				UIVertex shadow = original;
				shadow.position = new Vector3(original.position.x + x, original.position.y + y, original.position.z);
				Color32 c = color;
				if (useGraphicAlpha)
					c.a = (byte)(c.a * original.color.a / 255);
				shadow.color = c;
				verts[i] = shadow;
			}
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;
			List<UIVertex> verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			ApplyShadowZeroAlloc(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
