/*
 * Drives the bottom navigation bar: it tracks which of six buttons is selected, opens the matching
 * scene when a different button is pressed, and keeps the dungeon key count and the gacha
 * exclamation mark current. FooterButton components forward clicks here through SelectButton,
 * which makes no change while SceneManager.Instance.IsAddable is false. The animated show and hide
 * slide the bar between its resting position and 200 units below it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Footer : MonoBehaviour {

	//////////////////////////////////////////////////////////////////////
	// フッター部分
	//////////////////////////////////////////////////////////////////////
	private const int BUTTON_HOME		= 0x00;
	private const int BUTTON_DUNGEON	= 0x01;
	private const int BUTTON_SHIMOBE	= 0x02;
	private const int BUTTON_GACHA		= 0x03;
	private const int BUTTON_SHOP		= 0x04;
	private const int BUTTON_MENU		= 0x05;

	/// <summary>
	/// Indexed by the BUTTON_ constants, so the array order must match them; UpdateGachaBadge
	/// addresses the gacha button as index 3.
	/// </summary>
	[SerializeField] private FooterButton[] FooterButtons;

	[SerializeField] private GameObject KeyIcon;
	[SerializeField] private Text KeyCount;

	//
	private int SelectedId = -1;
	private bool IsShow;
	private static Vector3 HIDEPOS = new Vector3(0f, -200f, 0f);

	void Start () {
		// フッター非表示
		Hide();
	}

	public void SelectHome()
	{
		SelectButton(BUTTON_HOME);
	}

	// ゲーム起動時のみ
	public void InitializeSelectedIdToHome()
	{
		if (SelectedId != -1){
			FooterButtons[SelectedId].SetIsSelected(false);
		}
		SelectedId = BUTTON_HOME;
		FooterButtons[SelectedId].SetIsSelected(true);
	}

	/// <summary>
	/// メインメニュー・ダンジョン・ショップ・シモベ
	/// ホーム画面から遷移する用
	/// </summary>
	public void SelectButton(int iIndex)
	{
		if (SelectedId != iIndex)
		{
			if (!SceneManager.Instance.IsAddable) return;

			if (SelectedId != -1){
				FooterButtons[SelectedId].SetIsSelected(false);
			}
			// The highlight moves before the switch runs, so for the two tutorial-gated buttons it
			// changes even when the tutorial check fails and no scene opens.
			SelectedId = iIndex;
			FooterButtons[SelectedId].SetIsSelected(true);

			switch(iIndex)
			{
				case BUTTON_HOME:
					MainScene.Show(true);
					break;
				case BUTTON_DUNGEON:
					DungeonMenuScene.Show(true);
					break;
				case BUTTON_SHIMOBE:
					if (Scenario.Instance.GetIsClearedFirstTutorial(true)){
						ShimobeMenuScene.Show(true);
					}
					break;
				case BUTTON_GACHA:
					if (Scenario.Instance.GetIsClearedFirstTutorial(true)){
						GachaScene.Show(GachaScene.GachaType.shimobe, true);
					}
					break;
				case BUTTON_SHOP:
					ShopMenuScene.Show(true);
					break;
				case BUTTON_MENU:
					MenuScene.Show(true);
					break;
				default:
					break;
			}

		}
		else
		{
			// Pressing the already selected button does not reopen its scene; it asks SceneManager
			// to drop the center scene and show the first one.
			if (!SceneManager.Instance.IsAddable) return;
			SceneManager.Instance.DeleteCenterSceneAndShowFirst();
		}
	}

	public void UpdateDungeonKeyCount()
	{
		int count = SGUtils.GetHaveCountByPriceType(12, 0)
			+ SGUtils.GetHaveCountByPriceType(13, 0)
			+ SGUtils.GetHaveCountByPriceType(16, 0);
		// Example: 5 + 3 + 4 owned keys give 12, shown as 9; at 0 both the icon and the number are
		// hidden.
		if (count > 9) count = 9;	//	最大表示9。
		KeyIcon.SetActive(count > 0);
		KeyCount.text = count.ToString();
		KeyCount.gameObject.SetActive(count > 0);
	}

	public void UpdateGachaBadge()
	{
		bool existBadge = false;
		if (GachaList.GachaResponse.gachaList != null)
		{
			for (int i = 0; i < GachaList.GachaResponse.gachaList.Length; i++)
			{
				if (GachaList.GachaResponse.gachaList[i].type == 3)
				{
					ItemMaster.ItemData itemData = ItemMaster.GetItemMasterDataById(GachaList.GachaResponse.gachaList[i].itemId);
					// An entry lights the badge when its price type is 3, its item lookup returns
					// a nonzero id in category 1, its tab is below 3, and the player owns at least
					// its price; the first such entry ends the search.
					if (itemData.itemId != 0 && itemData.itemCategory == 1
						&& GachaList.GachaResponse.gachaList[i].tabId < 3)
					{
						int haveNum = SGUtils.GetHaveCountByPriceType(GachaList.GachaResponse.gachaList[i].type, GachaList.GachaResponse.gachaList[i].itemId);
						if (haveNum >= GachaList.GachaResponse.gachaList[i].price)
						{
							existBadge = true;
							break;
						}
					}
				}
			}
		}
		
		if (existBadge)
		{
			FooterButtons[3].ShowExcMark();
		}else {
			FooterButtons[3].HideExcMark();
		}
	}

	public void Show()
	{
		IsShow = true;
		gameObject.SetActive(true);
		UpdateDungeonKeyCount();
		UpdateGachaBadge();
	}

	public void Hide()
	{
		IsShow = false;
		gameObject.SetActive(false);
	}

	public void ShowWithAnimation()
	{
		// HideWithAnimation clears IsShow at once, so a show during the slide-out cancels that
		// tween before its OnHidden can deactivate the bar.
		if (!IsShow)
		{
			Show();
			LeanTween.cancel (gameObject);
			LeanTween.moveLocal (gameObject, Vector3.zero, 0.3f)
				.setEase (LeanTweenType.easeOutQuad);
		}
	}

	public void HideWithAnimation()
	{
		IsShow = false;
		LeanTween.cancel (gameObject);
		LeanTween.moveLocal (gameObject, HIDEPOS, 0.3f)
			.setEase(LeanTweenType.easeOutQuad)
			.setOnComplete(OnHidden);
	}

	private void OnHidden()
	{
		Hide();
	}
}
