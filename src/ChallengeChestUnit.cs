/*
 * Runs the chest panel for a challenge-area gacha: it shows the draw price, draws, plays an
 * opening animation and shows one got-item dialog per result. Initialize stores the price fields,
 * loads the price icon, wires ChestAnimationObserver.OnAction to OnOpenedChest and copies the
 * gacha list from the selector scene. A draw runs TurnGacha, then OnTurnedGacha fires the "Open"
 * trigger, then OnOpenedChest reads GachaResultData.DrawResponse. When there are no contents yet,
 * the contents button fetches them through APIGachaList before opening the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeChestUnit : MonoBehaviour, APIBase.IAPIBaseEventHandler
{
	public delegate void OnInitialized();
	
	public static ChallengeChestUnit Instance { get; private set; }
	
	[SerializeField]
	private UnityEngine.UI.Text PriceText;
	[SerializeField]
	private TextureLoader PriceIcon;
	[SerializeField]
	private Animator ChestAnimator;
	[SerializeField]
	private StopAnimationObserver ChestAnimationObserver;
	
	private OnInitialized OnInitializedDelegate;
	
	private List<GachaList.Gacha> GachaList;
	
	private int PriceType;
	private int PriceId;
	private int Price;
	
	void Awake()
	{
		NetLog.Log.d("ChallengeChestUnit.Start");
		Instance = this;
	}
	
    void Start()
	{
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public void Initialize(GachaList.Gacha iGachaData, OnInitialized iOnInitialized)
	{
		NetLog.Log.d("ChallengeChestUnit.Initialize", iGachaData);
		
		PriceType = iGachaData.type;
		PriceId = iGachaData.itemId;
		Price = iGachaData.price;
		
		Show();
		
		OnInitializedDelegate = iOnInitialized;
		// OnInitialized is raised only after this icon load completes.
		SGUtils.LoadPriceSmallIcon(PriceIcon, iGachaData.type, OnLoadedIcon, iGachaData.itemId);
		
		RedrawDrawButton();
		
		ChestAnimationObserver.OnAction = OnOpenedChest;
		
		GachaList = DungeonMenuChallengeDungeonSelectorScene.Instance.GetGachaList();
	}

	// 回せる状態かどうかを表示
	public void Redraw()
	{
		RedrawDrawButton();
	}

	private void RedrawDrawButton()
	{
		PriceText.text = SGUtils.GetPriceString(PriceType, Price, PriceId, true, 
		                                        9999, 0);
	}

	private void OnLoadedIcon(bool success, UnityEngine.Object obj)
	{
		if (OnInitializedDelegate != null)
		{
			OnInitializedDelegate();
		}
	}

	public void OnPressDrawGacha()
	{
		Disabler.Instance.Show(false);

		// Always draws the first gacha in the list.
		GachaManager.Instance.TurnGacha(GachaList, 0, false, OnTurnedGacha);
	}

	public void OnPressChestContentButton()
	{
		if (GetGachaContentCount() == 0)
		{
			Disabler.Instance.Show(false);
			APIGachaList.Exec(this);
		}
		else
		{
			ChestContentDialog.Show();
		}
	}

	public void APIEventHandler(APIBase iSender, bool iSuccess)
	{
		Disabler.Instance.Hide();

		// On failure, or from another API, only the blocker is hidden and no dialog opens.
		if (iSuccess && iSender is APIGachaList)
		{
			DungeonMenuChallengeDungeonSelectorScene.Instance.InitializeGachaList();
			GachaList = DungeonMenuChallengeDungeonSelectorScene.Instance.GetGachaList();
			ChestContentDialog.Show();
		}
	}

	private void OnTurnedGacha()
	{
		Disabler.Instance.Hide();
		// Input stays blocked while the open animation plays; OnOpenedChest releases it.
		Disabler.Instance.Show(false, false);

		ChestAnimator.SetTrigger("Open");
	}

	public void OnOpenedChest()
	{
		Disabler.Instance.Hide();
		
		RedrawDrawButton();
		
		// Opens one got-item dialog per result item.
		for (int i = 0; i < GachaResultData.DrawResponse.resultItems.Length; i++)
		{
			Reward reward = new Reward(GachaResultData.DrawResponse.resultItems[i]);
			GotItemDialog.Show(reward, null);
		}
	}

	public List<GachaList.Gacha> GetGachaList()
	{
		return GachaList;
	}

	public GachaList.GachaContent[] GetGachaContentItems()
	{
		// Only the first gacha's contents are returned; an empty list gives null, which
		// GetGachaContentCount turns into 0.
		if (GachaList.Count > 0)
		{
			return GachaList[0].contentItems;
		}
		return null;
	}

	public void OnPressGoToItemExchangeScene()
	{
		DungeonData.AREA_DATA areaData = MyStatus.status.DungeonManager.GetSelectedAreaData();
		List<int> rewardIds = SystemSettings.GetChallengeAreaRewardIds(areaData.areaId);
		
		ItemExchangeScene.Show(false, rewardIds, DungeonManager.Instance.ChallengeIndex);
	}

	private int GetGachaContentCount()
	{
		GachaList.GachaContent[] contents = GetGachaContentItems();
		
		if (contents != null)
		{
			return contents.Length;
		}
		else
		{
			return 0;
		}
	}
}
