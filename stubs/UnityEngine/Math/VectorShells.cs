// Stand-in for the Unity engine: SHELLS ONLY, to be replaced by the math/UI helper.
namespace UnityEngine
{
	public struct Vector2 { public float x, y; }
	public struct Vector3 { public float x, y, z; }
}
