/*
 * Builds one gacha card from a list of related gacha entries: a downloaded banner, an optional
 * fever gauge, one or two draw buttons with price and count, bonus and limited-count markers, and
 * an end-time countdown. Entry 0 supplies the tab, fever, detail and end-time values for the whole
 * card. Once the banner image arrives, the card repositions its lower block and reports the banner
 * height to the caller, and after a draw GachaScene calls back so the card redraws.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GachaUnit : MonoBehaviour {

	public const string GACHAUNIT_RESOURCE = "Prefabs/UI/Gacha/GachaUnit";

	private const int DEFAULT_HEIGHT = 600;
	private static Vector3 BOTTOMUNITPOS_EXIST_FEVERGAUGE = new Vector3(0, -206, 0);
	private static Vector3 BOTTOMUNITPOS_NOEXIST_FEVERGAUGE = new Vector3(0, -283, 0);
	

	public delegate void OnInitialized(int iHeight);
	/// <summary>
	/// Creates the card from the prefab under iParent at local position iPos with unit scale; count
	/// is the card's position within its tab and picks the banner.
	/// </summary>
	public static void Initialize(Transform iParent, Vector3 iPos, int count, List<GachaList.Gacha> iGachaData, OnInitialized iOnInitialized){
		GameObject obj = GameObject.Instantiate(Resources.Load(GACHAUNIT_RESOURCE)) as GameObject;
		GachaUnit unit = obj.GetComponent<GachaUnit>();
		obj.transform.SetParent(iParent);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = iPos;
		unit.Initialize(count, iGachaData, iOnInitialized);
	}
	

	[SerializeField] private SGButton DetailButton = null;

	[SerializeField] private TextureLoader AttachBG = null;

	[SerializeField] private GameObject BottomUnit = null;

	[SerializeField] private GameObject LimitedBalloon = null;

	[SerializeField] private GameObject BonusLabel = null;

	[SerializeField] private Text GemCount = null;

	[SerializeField] private SGButtonEx[] bottomButtons = null;

	[SerializeField] private NumberGauge FeverGauge = null;

	[SerializeField] private Text FeverGaugeMessage = null;

	[SerializeField] private Animator FeverGaugeAnimator = null;

	[SerializeField] private Text LeftTime = null;

	//
	private int index;
	private List<GachaList.Gacha> MyGachaData;
	private OnInitialized OnInitializedDelegate;
	private bool IsFeverMode;
	
	//
	private bool IsExistLeftTime;
	private long EndDate;

	void  Initialize (int count, List<GachaList.Gacha> iGachaData, OnInitialized iOnInitialized){
		index = count;
		OnInitializedDelegate = iOnInitialized;
		MyGachaData = iGachaData;
		IsFeverMode = false;
		int tab = MyGachaData[0].tabId;
		
		AttachBG.LoadImage(URLs.GetGachaBannerLarge(GachaList.ArrangedGachaList[tab][count][0].groupId), onLoaded);
		
		Redraw();
		
		// Time
		EndDate = MyGachaData[0].endTime / 1000;
		long nowDiff = EndDate - APIBase.GetEpochMills() / 1000;
		IsExistLeftTime = (nowDiff <= (365 * 24 * 3600));
		LeftTime.gameObject.SetActive(IsExistLeftTime);
		RedrawLeftTime();

	}


	///
	void Update(){
		if (IsExistLeftTime){
			RedrawLeftTime();
		}
	}
	

	/// <summary>
	/// 描画更新
	/// </summary>
	public void Redraw(){
		// フィーバーゲージ
		if (MyGachaData[0].feverGachaId != 0){
			FeverGauge.gameObject.SetActive(true);
			// Example: 30 of 100 points gives a ratio of 0.3 and the normal trigger; 100 of 100
			// sets IsFeverMode, which also limits the buttons to the first entry. A required value
			// of 0 never counts as fever.
			float per = (float)MyGachaData[0].currentFeverPoint / (float)MyGachaData[0].requiredFeverPoint;
			IsFeverMode = ((MyGachaData[0].requiredFeverPoint > 0) && (MyGachaData[0].currentFeverPoint >= MyGachaData[0].requiredFeverPoint));
			if (!IsFeverMode){
				FeverGaugeAnimator.SetTrigger("Default");
				FeverGauge.InitializeByPer(per, "フィーバーチャンス "+ MyGachaData[0].currentFeverPoint +"/"+MyGachaData[0].requiredFeverPoint);
			} else {
				FeverGaugeAnimator.SetTrigger("Fever");
				FeverGauge.InitializeByPer(per, "フィーバー中！大当たり確率大幅UP！");
			}

			FeverGaugeMessage.text = "獲得フィーバーポイント平均値 <color=#006600>" + MyGachaData[0].consecutiveNum + "回:" + MyGachaData[0].feverPointAverage  + "</color> / <color=#bb0000>";
			if (MyGachaData.Count > 1){
				// For the second entry the average is multiplied by its consecutive count before
				// it is shown, while the first entry's average is shown as it is.
				FeverGaugeMessage.text += MyGachaData[1].consecutiveNum + "回:" + (MyGachaData[1].feverPointAverage * MyGachaData[1].consecutiveNum) + "</color>";
			}
		} else {
			FeverGauge.gameObject.SetActive(false);
		}

		InitializeBottomUnitPosition();
		
		// ガチャボタン
		InitBottomButtons();
	}
	public void OnPressGachaDetail(){
		GachaDetailScene.Show(MyGachaData, false, string.Empty);
	}


	void RedrawLeftTime(){
		if (IsExistLeftTime){
			LeftTime.text = SGUtils.GetLeftTimeString(EndDate);
		}
	}
	
	/// <summary>
	/// Runs once the banner has loaded: setting its native size gives it its real height, so the
	/// lower block is placed again and that height is passed to the delegate given to Initialize.
	/// </summary>
	void onLoaded(bool success, Object obj){
		Image img = (obj as GameObject).GetComponent<Image>();
		img.SetNativeSize();
		InitializeBottomUnitPosition();

		if (OnInitializedDelegate != null){
			OnInitializedDelegate((int)img.GetComponent<RectTransform>().sizeDelta.y);
		}
	}

	private void InitializeBottomUnitPosition(){
		// The lower block moves up by however much the banner falls short of 600. Example: a
		// 450-high banner gives 150, putting the block at y -56 with a fever gauge and at y -133
		// without one.
		float bannerHeight = DEFAULT_HEIGHT - AttachBG.GetComponent<RectTransform>().sizeDelta.y;
		
		if (MyGachaData[0].feverGachaId != 0){
			BottomUnit.transform.localPosition = BOTTOMUNITPOS_EXIST_FEVERGAUGE + new Vector3(0, bannerHeight, 0);
		} else {
			BottomUnit.transform.localPosition = BOTTOMUNITPOS_NOEXIST_FEVERGAUGE + new Vector3(0, bannerHeight, 0);
		}
	}


	//
	/// <summary>
	/// 二個まわすボタン・一回まわすボタン
	/// </summary>
	public void InitBottomButtons(){
		// In fever mode only the first entry gets a button; otherwise each entry gets one, so
		// bottomButtons must hold at least as many elements as the list has entries.
		int length = IsFeverMode ? 1 : MyGachaData.Count;

		//	タブID
		int tab = MyGachaData[0].tabId;
		
		//	詳細ボタン
		if (MyGachaData[0].contents > 0){
			DetailButton.gameObject.SetActive(true);
		} else {
			DetailButton.gameObject.SetActive(false);
		}

		//	ガチャボタンの設置
		for (int i = 0; i < bottomButtons.Length; i++){
			bottomButtons[i].gameObject.SetActive(length > i);
		}

		//	ボタンの位置
		if (length == 1){
			bottomButtons[0].transform.localPosition = new Vector3(0, bottomButtons[0].transform.localPosition.y, bottomButtons[0].transform.localPosition.z);
			LimitedBalloon.transform.localPosition = new Vector3(0, LimitedBalloon.transform.localPosition.y, 0);
			BonusLabel.transform.localPosition = new Vector3(0, BonusLabel.transform.localPosition.y, 0);
		} else if (length == 2){
			int offset = 170;
			bottomButtons[0].transform.localPosition = new Vector3(-offset, bottomButtons[0].transform.localPosition.y, bottomButtons[0].transform.localPosition.z);
			bottomButtons[1].transform.localPosition = new Vector3(offset, bottomButtons[1].transform.localPosition.y, bottomButtons[1].transform.localPosition.z);
			LimitedBalloon.transform.localPosition = new Vector3(-offset, LimitedBalloon.transform.localPosition.y, 0);
			BonusLabel.transform.localPosition = new Vector3(offset, BonusLabel.transform.localPosition.y, 0);
		}

		
		bool showBonus = false;
		bool isLimitedNum = false;
		//	ボタン内容の変更
		for (int i = 0; i < length; i++){
			// ボーナス回数
			if (MyGachaData[i].consecutiveNum > 1){
				showBonus = true;
			}

			if (MyGachaData[i].limitedNum > 0){
				//	回数制限を表示
				isLimitedNum = true;
				// A count-limited entry stays pressable only while it has draws left today.
				bottomButtons[i].SetEnabled((MyGachaData[i].remainingNum > 0), false);
			} else {
				//	回数制限消去（回数リストボタンじゃない場合）
				bottomButtons[i].SetEnabled(true, false);
			}
		}

		//	ボーナス回数
		BonusLabel.SetActive(showBonus);
		if (showBonus){
			// Tabs 0 and 1 pick the label image, tab 2 hides the label, and any other tab keeps
			// whatever image was set before.
			switch (tab){
				// ジュエルガチャなら残りがジュエル
				case 0:
					BonusLabel.GetComponent<ImageSwitcher>().ChangeImage(0);
					break;
				// メダル（または通常）ガチャならメダルがもらえるということを表記
				case 1:
					BonusLabel.GetComponent<ImageSwitcher>().ChangeImage(1);
					break;
				// シモベガチャ（ミドル・ハイポス）はもらえたらボーナスとしない
				case 2:
					BonusLabel.SetActive(false);
					break;
			}
		}

		//	回数限定ガチャアイコンを表示
		LimitedBalloon.SetActive(isLimitedNum);
		
		//	ジュエル
		GemCount.text = MyStatus.status.paidGem.ToString();

		//	きっちりとボタンに値を割り当てられるように
		for (int i = 0; i < length; i++){
			// アイテムの値段アイコン
			GameObject icon = SGUtils.FindChild(bottomButtons[i].gameObject, "icon");
			SGTextureLoader.LoadImage(icon, URLs.GetItemSmallURL(MyGachaData[i].itemId));
			
			// 値段
			GameObject priceTextObj = SGUtils.FindChild(bottomButtons[i].gameObject, "Text");
			// Passed to GetPriceString as 1 for count-limited entries and 0 otherwise.
			int limitedFlag=0;
			if(MyGachaData[i].limitedNum >0)
				limitedFlag=1;
			priceTextObj.GetComponent<Text>().text = SGUtils.GetPriceString(MyGachaData[i].type, MyGachaData[i].price, MyGachaData[i].itemId, true, 9999, limitedFlag);

			// 回数または回数制限の有無
			GameObject countObj = SGUtils.FindChild(bottomButtons[i].gameObject, "Count");
			string count = string.Empty;
			// Unlimited entries show how many draws one press makes; limited ones show how many
			// draws are left today.
			if (MyGachaData[i].limitedNum == 0){
				count = MyGachaData[i].consecutiveNum + "回召喚";
			} else {
				count = "今日あと" + MyGachaData[i].remainingNum + "回";
			}
			countObj.GetComponent<Text>().text = count;

			
		}
	}

	/// <summary>
	/// ガチャを回すボタンを押したときのコールバック
	/// </summary>
	/// <param name="turnIndex"> ガチャの回す回数0で１回目　1で2回目</param>
	public void OnPressTurnGacha(int turnIndex = 0)
	{
		// OnTurnedGacha redraws the gauge and buttons once GachaScene reports that the draw is
		// done.
		GachaScene.Instance.OnPressTurnGacha(MyGachaData, turnIndex, IsFeverMode, OnTurnedGacha);
	}

	/// <summary>
	/// ガチャを回した
	/// </summary>
	private void OnTurnedGacha (){
		Redraw();
	}

}
