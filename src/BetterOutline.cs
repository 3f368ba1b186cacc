/*
 * Draws an outline around a Text by adding eight colored copies of its vertices: four diagonal and
 * four along the axes. It extends Unity UI's Shadow, so effectColor and effectDistance come from
 * that base. The unshifted vertices end up last in the stream, so they draw on top of the copies.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/ToJ Effects/Better Outline")]
[RequireComponent (typeof (Text))]
public class BetterOutline : Shadow {

	protected BetterOutline() {}

	public override void ModifyMesh (VertexHelper vh)
	{
		if (!this.IsActive())
			return;

		List<UIVertex> verts = new List<UIVertex>();
		vh.GetUIVertexStream(verts);
		int originalCount = verts.Count;
		int startingIndex = 0;
		int vertCount = 0;
		// Only the four corner combinations pass the test. 0.707 is about 1/√2, so with
		// effectDistance (2, 2) each diagonal copy moves by about (1.41, 1.41), a length near 2
		// like the axis copies.
		for (int x = -1; x <= 1; x++) {
			for (int y = -1; y <= 1; y++) {
				if (x != 0 && y != 0) {
					// Each pass offsets the range [startingIndex, Count), which holds the
					// unshifted vertices the previous call appended.
					startingIndex = vertCount;
					vertCount = verts.Count;
					this.ApplyShadowZeroAlloc(verts, this.effectColor, startingIndex, verts.Count, x * this.effectDistance.x * 0.707f, y * this.effectDistance.y * 0.707f);
				}
			}
		}
		startingIndex = vertCount;
		vertCount = verts.Count;
		this.ApplyShadowZeroAlloc(verts, this.effectColor, startingIndex, verts.Count, -this.effectDistance.x, 0);
		startingIndex = vertCount;
		vertCount = verts.Count;
		this.ApplyShadowZeroAlloc(verts, this.effectColor, startingIndex, verts.Count, this.effectDistance.x, 0);
		startingIndex = vertCount;
		vertCount = verts.Count;
		this.ApplyShadowZeroAlloc(verts, this.effectColor, startingIndex, verts.Count, 0, -this.effectDistance.y);
		startingIndex = vertCount;
		vertCount = verts.Count;
		this.ApplyShadowZeroAlloc(verts, this.effectColor, startingIndex, verts.Count, 0, this.effectDistance.y);
		if(GetComponent<Text>().material.shader == Shader.Find("Text Effects/Fancy Text")) {
			// The first Count - originalCount vertices are the eight outline copies, so only their
			// uv1 is cleared.
			for(int i = 0; i < verts.Count - originalCount; i++) {
				UIVertex v = verts[i];
				v.uv1 = new Vector2(0,0);
				verts[i] = v;
			}
		}
		vh.Clear();
		vh.AddUIVertexTriangleStream(verts);
	}
}
