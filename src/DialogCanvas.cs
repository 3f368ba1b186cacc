/*
 * Toggles the canvas-wide disabler object on or off.
 */
using UnityEngine;

public class DialogCanvas : MonoBehaviour
{
	public GameObject disabler;

	public void SetDisabler(bool flag)
	{
		disabler.SetActive(flag);
	}
}
