/*
 * Forwards taps on a dialog's backdrop to a delegate, ignoring them while the server connector
 * reports an active API call, and reporting them to the scenario first.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogDisabler : MonoBehaviour
{
	//Delegate
	public delegate void OnClick();
	public OnClick OnClickDelegate { get; set; }

	public Image disabler;

	public void OnClickDisalber()
	{
		// Taps are swallowed while a request is in progress.
		if (ServerConnector.Instance.GetEnableCurrentApi())
		{ 
			return;
		}

		if (Scenario.Instance != null)
		{
			Scenario.Instance.Act("ButtonClick", name);
		}

		if (OnClickDelegate != null) 
		{
			OnClickDelegate();
		}
	}
}
