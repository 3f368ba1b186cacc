/*
 * Shows the limited login bonus list from LimitedBonusData in rows of four, with a banner, and
 * scrolls to the row that holds the current pointer. Two initialize waits are held, one released
 * when the infinite scroll finishes initializing and one when the banner loads. Initialize plays a
 * jingle, and OnHidden passes the close on to the OnClose set by Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitedLoginBonusDialog : BaseDialog
{
	public static LimitedLoginBonusDialog Instance;

	[SerializeField]
	private InfiniteScroll infiniteScroll;
	[SerializeField]
	ItemControllerLimited itemController;
	[SerializeField]
	private TextureLoader bannerObj;
	[SerializeField]
	RectTransform content;
	[SerializeField]
	GameObject panel;

	public bool isAnimationPlay;

	int itemCount;

	public static GameObject Show(OnCloseDelegate onDelegate)
	{
		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/LimitedLoginBonusDialog")) as GameObject;
		obj.GetComponent<LimitedLoginBonusDialog>().OnClose = onDelegate;
		DialogManager.Instance.Show(obj);
		return obj;
	}

	public override void PreInitialize()
	{
		Instance = this;
		isAnimationPlay = false;
		
		onHiddenDelegate += OnHidden;
		IncWaitInitializeCount(2);
		
		// Rows are rounded up: 10 bonuses make 2 full rows plus 1, so 3 rows.
		itemCount = LimitedBonusData.LimitedBonusResponse.limitedBonus.limitedBonusList.Length / 4;
		if(LimitedBonusData.LimitedBonusResponse.limitedBonus.limitedBonusList.Length % 4 != 0)
			itemCount++;
		
		itemController.SetMax(itemCount);
		infiniteScroll.Clear();
		infiniteScroll.Initialize(OnInitializedInfiniteScroll);
		
		bannerObj.LoadImage(URLs.GetLimitedLoginBonusTextureURL(LimitedBonusData.LimitedBonusResponse.limitedBonus.limitedBonusId.ToString()), onLoadBanner);

		// With a single row or none, scrolling is turned off and the content is pinned at y -210.
		if(itemCount <= 1)
		{
			content.GetComponent<ScrollRect>().enabled = false;
			content.anchoredPosition = new Vector2(0.0f, -210.0f);
		}
		else
		{
			// The pointer's row is rounded up the same way. For example, pointer 5 is row 2, which
			// gives panel y = 270 + 210 = 480.
			int pointer = LimitedBonusData.LimitedBonusResponse.limitedBonus.pointer / 4;
			if(LimitedBonusData.LimitedBonusResponse.limitedBonus.pointer % 4 != 0)
				pointer += 1;
			
			panel.transform.localPosition = new Vector3(0.0f, 270.0f + 210.0f * (pointer - 1), 0.0f);
		}
	}

	private void OnInitializedInfiniteScroll()
	{
		DecWaitInitializeCount(1);
	}
	
	private void onLoadBanner(bool success, Object obj)
	{
		DecWaitInitializeCount(1);
	}


	private void OnHidden()
	{
		if(OnClose != null) OnClose();

	}

	public override void Initialize()
	{
		SoundManager.Instance.PlaySe("JINGLE05");
	}
}
