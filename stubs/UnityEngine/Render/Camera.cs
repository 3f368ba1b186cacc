// Part of the stand-in for the Unity engine: camera and canvas components. Nothing is drawn; a
// camera maps screen and world points one to one (as a pixel-sized orthographic camera at the
// origin would), and the canvas parts keep the values set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private static readonly List<Camera> cameras_ = new List<Camera>();

		public Camera()
		{
			cameras_.Add(this);
		}

		// The first live, enabled camera, or null when there is none.
		public static Camera main
		{
			get
			{
				cameras_.RemoveAll(c => c == null);
				foreach (Camera c in cameras_)
					if (c.isActiveAndEnabled)
						return c;
				return null;
			}
		}

		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return position;
		}
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
	}

	public class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public sealed class RectTransformUtility
	{
		// With no camera (an overlay canvas) the screen point lies on the rectangle's plane at the
		// same x and y; a camera here maps points one to one as well.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			float z = rect != null ? rect.position.z : 0f;
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, z);
			return true;
		}
	}
}
