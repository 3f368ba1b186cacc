/*
 * Image whose generated mesh is emptied, so it draws nothing but remains a Graphic.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicCast : Image
{
	protected override void OnPopulateMesh(Mesh mesh )
	{
		base.OnPopulateMesh(mesh);
		
		mesh.Clear();
	}
}
