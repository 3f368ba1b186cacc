using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Plays the draw reveal one result at a time, indexed by animation3Index, and handles skipping,
/// duplicate conversion into a sub item, and handing off to the results grid.
/// </summary>
public class GachaAnimationDialog : BaseDialog
{
    static GachaAnimationDialog instance_;
	public static GachaAnimationDialog Instance {
		get {
			return instance_;
		}
	}

    [SerializeField]
    GameObject attachShimobeObj;
	[SerializeField]
	GameObject attachSubItemObj;
	[SerializeField]
	GameObject subItemImageObj;
	[SerializeField]
	Text subItemCountText;
    [SerializeField]
    GameObject fadeObject;

    [SerializeField]
	GameObject gachaRareTextGold;
	[SerializeField]
	GameObject gachaRareTextSilver;
	[SerializeField]
	GameObject gachaRareTextNormal;

    [SerializeField]
    GameObject gachaGoldEffect;
    [SerializeField]
    GameObject gachaSilverEffect;
    [SerializeField]
    GameObject gachaNormalEffect;
    [SerializeField]
    GameObject gachaEffect;
	[SerializeField]
	GameObject gachaParticle;

	[SerializeField]
	Image leftImage;
	[SerializeField]
	Image rightImage;
    [SerializeField]
    Animator dialogAnimator;

    [SerializeField]
    GameObject parentObj;
	[SerializeField]
	GameObject disablerObject;
	[SerializeField]
	SGButton closeButton;
	[SerializeField]
	SGButton skipButton;

    [SerializeField]
    Animator gachaAnimator;

    [SerializeField]
    Sprite eggSp0_0;
    [SerializeField]
    Sprite eggSp0_1;
    [SerializeField]
    Sprite eggSp1_0;
    [SerializeField]
    Sprite eggSp1_1;
    [SerializeField]
    Sprite eggSp2_0;
    [SerializeField]
    Sprite eggSp2_1;

	bool isSkip { get; set; }

	/// <summary>
	/// Animation3で描画対象となるアイテムのリストにおける要素インデックスを保持
	/// 正の数で、一回のガチャ引きで確定できるシモベの最大数までが上限
	/// 初期値は0で、それ以外に値を入れる際はGachaResultData.gachaResultListのサイズの値を越さないように
	/// </summary>
	int _animation3Index;
	public int animation3Index {
		get { return _animation3Index; }
		set
		{
			// Clamped to the list size, so after the last result the index can equal Count, which
			// CheckSkipDialog uses as its end signal.
			if (GachaResultData.gachaResultList.Count <= value) {
				value = GachaResultData.gachaResultList.Count;
			}
			_animation3Index = value;
		}
	}

    /// <summary>
    /// アニメーション終了後のフェードアウト中に実行される
    /// </summary>
    public delegate void FadeDelegate();
    private FadeDelegate fadeDelegate;
	List<Reward> rewards;

	public int RarityLevel {
		get;
		private set;
	}

	void Start() {
		instance_ = this;
	}

	public override void PreInitialize()
    {
		isIgnorePressBack = true;

		animation3Index = 0;
        isSkip = false;
		disablerObject.SetActive(false);

		gachaRareTextGold.SetActive(false);
		gachaRareTextSilver.SetActive(false);

        gachaGoldEffect.SetActive(false);
        gachaSilverEffect.SetActive(false);
        gachaNormalEffect.SetActive(false);
        gachaEffect.SetActive(false);
        gachaAnimator.gameObject.SetActive(true);

		rewards = new List<Reward>();
		for (int i = 0; i < GachaResultData.DrawResponse.resultItems.Length; i++) {
			rewards.Add(new Reward(GachaResultData.DrawResponse.resultItems[i]));
		}

		closeButton.gameObject.SetActive(false);
		skipButton.gameObject.SetActive(true);

		// Holds initialization open until the duplicate-reward image has loaded; OnItemLoad
		// releases it whether or not loading succeeded.
		IncWaitInitializeCount();

		// Picks the item given for a duplicate, by currency type. Any other type leaves id 0.
		int conflictImgId = 0;
		switch (APIGachaDraw.DrawedGacha.type) {
			case Types.ITEMTYPE_GEM:
				conflictImgId = SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_ID;
				break;
			case Types.ITEMTYPE_COIN:
				conflictImgId = SystemSettings.Parameters.COIN_GACHA_CONFICT_ITEM_ID;
				break;
			case Types.ITEMTYPE_ITEM:
				conflictImgId = SystemSettings.Parameters.TICKET_GACHA_CONFICT_ITEM_ID;
				break;
		}
		SGTextureLoader.LoadImage(subItemImageObj, URLs.GetItemMiddleURL(conflictImgId), OnItemLoad);
	}
	public override void OnPreInitialized()
	{
		// The animator is active during PreInitialize only; it is turned on again when a reveal
		// starts.
		gachaAnimator.gameObject.SetActive(false);
	}

	void OnItemLoad(bool success, Object obj) {
		NetLog.Log.d("OnItemLoad");
		DecWaitInitializeCount();
	}

	/// <summary>
	/// If the character texture fails to load, the reveal never starts and the input blocker stays
	/// up.
	/// </summary>
	void OnLoaded(bool success, Object obj) {
		if (success) {
			PlayAnimation3();
		}
	}

	public override void Initialize()
	{
		StartPlayAnimation3();
	}

	/// <summary>
	/// Animation3.animationのanimationEventが該当
	/// </summary>
	public void AnimationEnd() {
		if (isSkip) {
			return;
		}
	}

	public void StartPlayAnimation3() {
		NetLog.Log.d ("StartPlayAnimation3 :" + animation3Index);
		gachaAnimator.gameObject.SetActive(true);
		closeButton.gameObject.SetActive(false);
		skipButton.gameObject.SetActive(true);
		disablerObject.SetActive(true);
		Disabler.Instance.Show (false, true);

		ShimobeData shimobeData = new ShimobeData();
		shimobeData = MyStatus.status.GetUserShimobeData(GachaResultData.DrawResponse.resultItems[animation3Index].itemId);

		attachShimobeObj.SetActive(true);
		// Parked off screen while its texture loads, and moved into place in PlayAnimation3.
		attachShimobeObj.transform.localPosition = new Vector3(1200, 0, 0);

		SGTextureLoader.LoadImage(attachShimobeObj, URLs.GetShimobeTextureURL(shimobeData.GetResourceNameByDappiCount(shimobeData.DappiCount), URLs.TEXTURE_SIZE.large), OnLoaded);
	}


	public void PlayAnimation3()
	{
		NetLog.Log.d("PlayAnimation3: " + animation3Index);
		attachShimobeObj.SetActive(false);
		attachShimobeObj.transform.localPosition = new Vector3(190, -185, 0);
		attachSubItemObj.transform.localPosition = new Vector3(280, 90, 0);
		attachSubItemObj.SetActive(false);

		gachaRareTextGold.SetActive(false);
		gachaRareTextSilver.SetActive(false);
		gachaRareTextNormal.SetActive(false);

		gachaGoldEffect.SetActive(false);
		gachaSilverEffect.SetActive(false);
		gachaNormalEffect.SetActive(false);
		gachaEffect.SetActive(false);
        gachaParticle.SetActive(true);

		var rarity = rewards[animation3Index].GetRarityStep();

		gachaAnimator.enabled = true;

		gachaAnimator.SetTrigger("Play");
    }

    public void OnAnimationSkip()
    {
		fadeObject.GetComponent<Animator>().SetTrigger("Play");

        // Past 80% of the reveal, a skip moves on to the detail view or the next result. Earlier,
        // it jumps the reveal to its end state instead.
        if (gachaAnimator.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.8)
		{
			// On the last result, the next step waits for the fade via fadeDelegate. Mid-sequence
			// it runs at once.
			if (animation3Index >= GachaResultData.DrawResponse.resultItems.Length - 1)
            {
				fadeDelegate = () => {
							OnPressClose();

							if(GachaResultData.gachaResultList[animation3Index].isPlusLevelOver){
								string itemName=string.Empty;
								switch(APIGachaDraw.DrawedGacha.type){
									case Types.ITEMTYPE_GEM:
										var gachaItem = ItemMaster.GetItemMasterDataById(SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_ID);
										itemName = gachaItem.itemName;
										break;
									case Types.ITEMTYPE_COIN:
										var coinItem = ItemMaster.GetItemMasterDataById(SystemSettings.Parameters.COIN_GACHA_CONFICT_ITEM_ID);
										itemName = coinItem.itemName;
										break;
									case Types.ITEMTYPE_ITEM:
										itemName = ItemMaster.GetItemMasterDataById(SystemSettings.Parameters.TICKET_GACHA_CONFICT_ITEM_ID).itemName;
										break;
								}
								// メッセージ表示
								string messege = SystemSettings.Words.Descriptions.GACHA_CONFLICT1 + itemName + SystemSettings.Words.Descriptions.GACHA_CONFLICT2;
								MessageReceiveDialog.Show(messege, ()=>{
									// With several draws, the grid follows the message. A single
									// draw ends with only the message.
									if(GachaResultData.DrawResponse.resultItems.Length>1){
										detailDialogHidden2();
									}
								});
							}else{
								ShimobeData shimobeData = new ShimobeData();
								if (GachaResultData.DrawResponse.resultItems.Length == 1)
								{
									shimobeData = MyStatus.status.GetUserShimobeData(GachaResultData.DrawResponse.resultItems[0].itemId);
									ShimobeDetailScene.Show(shimobeData, detailDialogHidden);
								}
								else
								{
									shimobeData = MyStatus.status.GetUserShimobeData(GachaResultData.DrawResponse.resultItems[animation3Index].itemId);
									ShimobeDetailScene.Show(shimobeData, detailDialogHidden2);
								}
							}
                        };
            } else {
				gachaEffect.SetActive (false);
				if(GachaResultData.gachaResultList[animation3Index].isPlusLevelOver){
								string itemName=string.Empty;
								switch(APIGachaDraw.DrawedGacha.type){
									case Types.ITEMTYPE_GEM:
										var gachaItem = ItemMaster.GetItemMasterDataById(SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_ID);
										itemName = gachaItem.itemName;
										break;
									case Types.ITEMTYPE_COIN:
										var coinItem = ItemMaster.GetItemMasterDataById(SystemSettings.Parameters.COIN_GACHA_CONFICT_ITEM_ID);
										itemName = coinItem.itemName;
										break;
									case Types.ITEMTYPE_ITEM:
										itemName = ItemMaster.GetItemMasterDataById(SystemSettings.Parameters.TICKET_GACHA_CONFICT_ITEM_ID).itemName;
										break;
								}
								// メッセージ表示
								string messege = SystemSettings.Words.Descriptions.GACHA_CONFLICT1 + itemName + SystemSettings.Words.Descriptions.GACHA_CONFLICT2;
								MessageReceiveDialog.Show(messege, ()=>{
										// Mid-sequence, closing the message goes on to the next
										// result through detailDialogHidden.
										detailDialogHidden();
								});
				}else{
					ShimobeData shimobeData = new ShimobeData();
					shimobeData = MyStatus.status.GetUserShimobeData(GachaResultData.DrawResponse.resultItems[animation3Index].itemId);
					ShimobeDetailScene.Show(shimobeData, detailDialogHidden);
				}
            }
        }
        else
        {
            fadeDelegate = () => {
				if(GachaResultData.gachaResultList[animation3Index].isPlusLevelOver){
					ShimobeData shimobeData = new ShimobeData();
					shimobeData = MyStatus.status.GetUserShimobeData(GachaResultData.DrawResponse.resultItems[animation3Index].itemId);

					attachSubItemObj.SetActive(true);

					int subItemCount = 0;
						switch (APIGachaDraw.DrawedGacha.type) {
							case Types.ITEMTYPE_GEM:
								// The duplicate count is looked up by rarity, with rarity 1 at
								// index 0. Rarity must be 1 or higher and within the list length.
								subItemCount = SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_NUM_LIST [shimobeData.Rarity - 1];
								break;
							case Types.ITEMTYPE_COIN:
								subItemCount = SystemSettings.Parameters.COIN_GACHA_CONFICT_ITEM_NUM_LIST [shimobeData.Rarity - 1];
								break;
							case Types.ITEMTYPE_ITEM:
								subItemCount = SystemSettings.Parameters.TICKET_GACHA_CONFICT_ITEM_NUM_LIST [shimobeData.Rarity - 1];
								break;
						}
					subItemCountText.text = "x" + subItemCount;

					attachSubItemObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(280, -110f);
				}
                // A large normalizedTime jumps the animation to its final frame.
                gachaAnimator.Play(0, 0, 250f);
                ShowText();
                // The voice plays only if the animation had not yet reached this point, so it does
                // not play twice.
                if (gachaAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.718)
                {
					gachaAnimator.GetComponent<GachaAnimation>().PlayResultVoice();
                }
				ShowCloseButton();
            };
        }
    }

	/// <summary>
	/// Several results: advances to the next reveal. Single result: shows the draw's bonus items,
	/// or clears the bonus-opened data if there are none.
	/// </summary>
	private void detailDialogHidden()
	{
		if (GachaResultData.DrawResponse.resultItems.Length > 1)
		{
			animation3Index += 1;
			StartPlayAnimation3();
		}
		else
		{
			bool isItemOpened = false;
			for(int i=0; i<GachaList.GachaResponse.gachaList.Length; i++){
				if (GachaList.GachaResponse.gachaList[i].gachaId == APIGachaDraw.DrawedGacha.gachaId){
					// Only the first gacha with a matching id is considered.
					if(GachaList.GachaResponse.gachaList[i].bonusItems.Length>0){
						for(int j=0; j<GachaList.GachaResponse.gachaList[i].bonusItems.Length; j++){
							Reward reward = new Reward(GachaList.GachaResponse.gachaList[i].bonusItems[j]);
							GotItemDialog.Show(reward);
							isItemOpened = true;
						}
					}
					break;
				}
			}
			if(isItemOpened==false){
				MyStatus.status.GachaBonusOpenedData.Clear();
			}

		}
	}
	private void detailDialogHidden2()
	{
		GameObject gachaResultDialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/GachaResultDialog")) as GameObject;
		DialogManager.Instance.Show(gachaResultDialog);
	}

    /// <summary>
    /// Called at the fade's midpoint; the delegate runs once and is then cleared.
    /// </summary>
    public void OnFade()
    {
        if (fadeDelegate != null)
        {
            fadeDelegate();
        }
        fadeDelegate = null;
    }

    public void PlayDialogAnimation()
    {
        dialogAnimator.SetTrigger("Play");
    }

	public void PlayItemAnimation()
    {
		if(GachaResultData.gachaResultList[animation3Index].isPlusLevelOver){
			ShimobeData shimobeData = new ShimobeData();
			shimobeData = MyStatus.status.GetUserShimobeData(GachaResultData.DrawResponse.resultItems[animation3Index].itemId);

	        attachSubItemObj.SetActive(true);
			attachSubItemObj.GetComponent<Animator>().enabled = true;
			int subItemCount = 0;
			switch (APIGachaDraw.DrawedGacha.type) {
				case Types.ITEMTYPE_GEM:
					subItemCount = SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_NUM_LIST [shimobeData.Rarity - 1];
					break;
				case Types.ITEMTYPE_COIN:
					subItemCount = SystemSettings.Parameters.COIN_GACHA_CONFICT_ITEM_NUM_LIST [shimobeData.Rarity - 1];
					break;
				case Types.ITEMTYPE_ITEM:
					subItemCount = SystemSettings.Parameters.TICKET_GACHA_CONFICT_ITEM_NUM_LIST [shimobeData.Rarity - 1];
					break;
			}

			subItemCountText.text = "x" + subItemCount;
		}
    }

    public void ShowText()
    {
		NetLog.Log.d("ShowText: " + animation3Index);
		ShimobeData shimobeData = new ShimobeData();
		shimobeData = MyStatus.status.GetUserShimobeData(GachaResultData.DrawResponse.resultItems[animation3Index].itemId);
    }

    public void HideDisabler()
    {
		NetLog.Log.d("HideDisabler");
        Disabler.Instance.Hide();
		disablerObject.SetActive(false);
    }

	/// <summary>
	/// Skipping a multi-draw steps through detail screens without animation, and opens the results
	/// grid once all results are shown.
	/// </summary>
	public void OnPressSkip()
	{
		SoundManager.Instance.StopSe();
		gachaParticle.SetActive(false);
		gachaEffect.SetActive(false);
		Disabler.Instance.Show( false, true );
		isSkip = true;

		if (GachaResultData.DrawResponse.resultItems.Length == 1) {
			OnAnimationSkip ();
		} else {
			parentObj.GetComponent<Animator> ().enabled = false;
			disablerObject.SetActive(true);
			if (CheckSkipDialog ()) {
				CloseWithAnimation ();

				GameObject gachaResultDialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/GachaResultDialog")) as GameObject;
				DialogManager.Instance.Show(gachaResultDialog);
			}
		}
	}

	/// <summary>
	/// Returns true only when every result has been shown. Otherwise it opens the current result's
	/// detail and returns false; closing that detail continues the chain.
	/// </summary>
	public bool CheckSkipDialog(){
		if (animation3Index < GachaResultData.gachaResultList.Count) {
			ShimobeData shimobeData = new ShimobeData();
			shimobeData = MyStatus.status.GetUserShimobeData(GachaResultData.DrawResponse.resultItems[animation3Index].itemId);
			if(GachaResultData.gachaResultList[animation3Index].isPlusLevelOver){
				ShimobeDetailScene.Show(shimobeData, OnClosePlusLevelOver);
			}else{
				ShimobeDetailScene.Show(shimobeData, SkipDialogHidden);
			}
			return false;
		}
		return true;
	}
	void OnClosePlusLevelOver(){
		string itemName=string.Empty;
		switch(APIGachaDraw.DrawedGacha.type){
			case Types.ITEMTYPE_GEM:
				var gachaItem = ItemMaster.GetItemMasterDataById(SystemSettings.Parameters.GEM_GACHA_CONFICT_ITEM_ID);
				itemName = gachaItem.itemName;
				break;
			case Types.ITEMTYPE_COIN:
				var coinItem = ItemMaster.GetItemMasterDataById(SystemSettings.Parameters.COIN_GACHA_CONFICT_ITEM_ID);
				itemName = coinItem.itemName;
				break;
			case Types.ITEMTYPE_ITEM:
				itemName = ItemMaster.GetItemMasterDataById(SystemSettings.Parameters.TICKET_GACHA_CONFICT_ITEM_ID).itemName;
				break;
		}
		// メッセージ表示
		string messege = SystemSettings.Words.Descriptions.GACHA_CONFLICT1 + itemName + SystemSettings.Words.Descriptions.GACHA_CONFLICT2;
		MessageReceiveDialog.Show(messege, ()=>{
			SkipDialogHidden();
		});
	}
	/// <summary>
	/// Advances, and either ends with the grid or shows the next detail. Both exits close this
	/// dialog first.
	/// </summary>
	void SkipDialogHidden(){
		animation3Index += 1;
		if (animation3Index >= GachaResultData.DrawResponse.resultItems.Length) {
			CloseWithAnimation ();

			GameObject gachaResultDialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/GachaResultDialog")) as GameObject;
			DialogManager.Instance.Show(gachaResultDialog);

		} else {
			if (CheckSkipDialog ()) {
				CloseWithAnimation ();

				GameObject gachaResultDialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/GachaResultDialog")) as GameObject;
				DialogManager.Instance.Show(gachaResultDialog);
			}
		}
	}
	public void OnPressCloseButton(){
		OnAnimationSkip ();
	}
	public override void OnPressBack() {
		OnPressSkip();
	}
	public void ShowCloseButton(){
		closeButton.gameObject.SetActive(true);
		skipButton.gameObject.SetActive(false);

		if (attachSubItemObj.activeSelf) {
			Scenario.Instance.PlayScenario ("GachaMaxConflict");
		}
		Disabler.Instance.Hide();
	}
}
