/*
 * Static helper that converts the current mouse position to a world point, using the camera of the
 * instance registered in Start.
 */
using UnityEngine;

public class CameraForWorldPosition : MonoBehaviour {
	public static CameraForWorldPosition Instance;

	[SerializeField] private Camera MyCamera;

	// Use this for initialization
	void Start () {
		Instance = this;
	}

	public static Vector3 GetTapWorldPosition(){
		return Instance.MyCamera.ScreenToWorldPoint( new Vector3( Input.mousePosition.x, Input.mousePosition.y, 0 ) );
	}
}
