/*
 * Shows one footer button in one of three looks, keeping exactly one of the enabled, selected and
 * disabled child objects active, and passes clicks on to the footer only while the button is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class FooterButton : MonoBehaviour
{
	public static int STATE_ENABLE = 0;
	public static int STATE_SELECTED = 1;
	public static int STATE_DISABLE = 2;

	public GameObject EnabledButton;
	public GameObject DisabledButton;
	public GameObject SelectedButton;

	private int ButtonState = 0;

	private bool IsEnabled = false;
	private bool IsSelected = false;

	public Badge Badge = null;

	// Use this for initialization
	void Start () {
		SetIsEnabled(true);
		SetIsSelected(false);
	}

	public void SetIsEnabled(bool iIsEnabled)
	{
		IsEnabled = iIsEnabled;
		RefreshButton();
	}

	public void SetIsSelected(bool iIsSelected)
	{
		IsSelected = iIsSelected;
		RefreshButton();
	}

	/// <summary>
	/// Disabled wins over selected: a disabled button shows its disabled look whatever IsSelected
	/// holds, and enabling it again brings back the selected look if that flag is still set.
	/// </summary>
	private void RefreshButton()
	{
		if (IsEnabled)
		{
			if (IsSelected)
			{
				SetState(STATE_SELECTED);
			}else{
				SetState(STATE_ENABLE);
			}
		}else{
			SetState(STATE_DISABLE);
		}
	}

	private void SetState(int iState)
	{
		ButtonState = iState;
		EnabledButton.gameObject.SetActive(iState == STATE_ENABLE);
		SelectedButton.gameObject.SetActive(iState == STATE_SELECTED);
		DisabledButton.gameObject.SetActive(iState == STATE_DISABLE);
	}

	public void OnClickButton(int iIndex)
	{
		if (IsEnabled)
		{
			HeaderAndFooter.Instance.Footer.SelectButton(iIndex);
		}
	}

	/// <summary>
	/// Badge is optional; with none assigned, all three badge methods do nothing.
	/// </summary>
	public void UpdateBadge(int iCount)
	{
		if (this.Badge != null)
		{
			this.Badge.ShowBadge(iCount);
		}
	}

	public void ShowExcMark()
	{
		if (this.Badge != null)
		{
			this.Badge.ShowExcMark();
		}
	}

	public void HideExcMark()
	{
		if (this.Badge != null)
		{
			this.Badge.HideBadge();
		}
	}
}
