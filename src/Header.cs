/*
 * Runs the top status bar: coins, gems, energy with its recovery timer, user name, rank and
 * experience gauge, plus a gem sale tag with a countdown. Initialize pulls all of these from
 * MyStatus, UserStatusData and APIInfo at once, while Update only refreshes the sale countdowns; a
 * sale end time of -1 means no countdown. The show and hide methods slide the bar between its
 * resting position and 200 units above it, and the shop buttons open shop scenes on top of the
 * current one.
 */
using UnityEngine;
using UnityEngine.UI;

public class Header : MonoBehaviour
{
	[SerializeField] private GameObject parent;
	[SerializeField] private ImageSwitcher gemSaleImgSwitcher;
	[SerializeField] private ImageSwitcher energySaleImageSwitcher;
	[SerializeField] private Text gemSaleText;
	[SerializeField] private Text energySaleText;

	//================
	// インスタンス
	//================
	private static Header instance_;

	private bool isShow;
	private static Vector3 HIDEPOS = new Vector3(0f, 200f, 0f);
	
	private long GemSaleEndTime;
	private long EnergySaleEndTime;


	//	スマホ向け解像度
	[SerializeField] private Text coinText = null;
	[SerializeField] private Text gemText = null;
	[SerializeField] private Text energyTimeText = null;

	//	Instantより取得できる項目。
	[SerializeField] private Text energyText;			//	スタミナ数
	
	//	UserStatusResponseより取得できる項目。（スマホ専用）
	[SerializeField] private Text UserNameText;			//	ユーザ名
	[SerializeField] private Text UserRankText;			//	ランク
	[SerializeField] private NumberGauge UserRankExpGauge = null;	//	ゲージ
	

	//	スタミナ表示用valiables
	private int lastViewEnergy = -1;
	private int lastViewMaxEnergy = -1;
	private static int VIEW_MAX_ENERGY	 = 999;	//	最大値
	
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake (){
	}
	
	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () {
		Hide();
	}
	
	/// <summary>
	/// 初期値設定
	/// </summary>
	public void Initialize ()
	{
		NetLog.Log.d(new object [] {"Header.Initialize"});
		// Coin
		if (MyStatus.status.coin > SystemSettings.Parameters.COIN_MAX) {
			coinText.text = SystemSettings.Parameters.COIN_MAX.ToString ();
			coinText.color = SystemSettings.Parameters.COIN_OVER_COLOR;
		} else {
			coinText.text = MyStatus.status.coin.ToString ();
			coinText.color = SystemSettings.Parameters.COIN_NORMAL_COLOR;
		}
		
		// Gem
		if (MyStatus.status.totalGem > SystemSettings.Parameters.GEM_MAX) {
			gemText.text = SystemSettings.Parameters.GEM_MAX.ToString ();
			gemText.color = SystemSettings.Parameters.GEM_OVER_COLOR;
		} else {
			gemText.text = MyStatus.status.totalGem.ToString ();
			gemText.color = SystemSettings.Parameters.GEM_NORMAL_COLOR;
		}
		// スタミナ
		RedrawEnergy ();
		RedrawEnergyLeftTime ();
		
		// User
		RedrawGemSaleTag();
		RedrawEnergySaleTag();
		if (UserStatusData.UserStatusResponse != null) {
			UserNameText.text = UserStatusData.UserStatusResponse.userName;
		} else {
			UserNameText.text = string.Empty;
		}
		int rank = MyStatus.status.userRank;
		UserRankText.text = rank.ToString ();
		// AddExp is called with 0 so that its Result can seed the rank gauge.
		Result result = MyStatus.status.AddExp (0, true);
		UserRankExpGauge.InitializeByResultBefore (result);
		
		
	}
	
	// 流用
	public void RedrawGemSaleTag()
	{
		gemSaleImgSwitcher.gameObject.SetActive(APIInfo.campaignId != 0);	//	キャンペーン申請有りなら画像表示
		if (APIInfo.campaignId != 0)
		{	//	キャンペーン有り
			// The sale image index is campaignId - 1, and the end time is kept for the per-frame
			// countdown.
			gemSaleImgSwitcher.ChangeImage(APIInfo.campaignId - 1);
			GemSaleEndTime = APIInfo.campaignEndTime;
		}else {
			GemSaleEndTime = -1;
		}
	}
	
	public void RedrawEnergySaleTag()
	{
		// The energy sale tag is always hidden, and its countdown is kept off.
		EnergySaleEndTime = -1;
		energySaleImageSwitcher.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update () {
		// Gem期間限定
		if (GemSaleEndTime != -1)
		{
			RedrawGemSaleLeftTime();
		}
		
		//	スタミナ期間限定（常時非表示だが）
		if (EnergySaleEndTime != -1)
		{
			RedrawEnergySaleLeftTime();
		}
	}
	
	/// <summary>
	/// Gemセール時間表示
	/// </summary>
	private void RedrawGemSaleLeftTime()
	{
		// TIME表示更新
		long leftTime = GemSaleEndTime - APIBase.GetEpochMills();
		// Times are in milliseconds; once the end has passed, the tag shows three dashes instead
		// of a time.
		string timeStr = leftTime <= 0 ? "---" :  SGUtils.getMinimumTimeStringBySeconds(leftTime / 1000);
		gemSaleText.text = timeStr; 
	}

	private void RedrawEnergySaleLeftTime()
	{
	}
	
	public void Show()
	{
		isShow = true;
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		isShow = false;
		gameObject.SetActive(false);
	}
	
	public void ShowWithAnimation()
	{
		if (!isShow)
		{
			Show();
			LeanTween.cancel (gameObject);
			LeanTween.moveLocal (gameObject, Vector3.zero, 0.3f)
				.setEase (LeanTweenType.easeOutQuad);
		}
	}
	
	public void HideWithAnimation()
	{
		isShow = false;
		LeanTween.cancel (gameObject);
		LeanTween.moveLocal (gameObject, HIDEPOS, 0.3f)
			.setEase(LeanTweenType.easeOutQuad)
			.setOnComplete(OnHidden);
	}
	
	private void OnHidden()
	{
		Hide();
	}
	
	public void OnPressCoinShop()
	{
	}
	
	public void OnPressGemShop()
	{
		string gemShopSceneName = typeof(GemShopScene).Name;
		// Nothing opens when the gem shop is already the last scene; otherwise scenes by that name
		// are deleted before a new one is shown.
		if (SceneManager.Instance.GetLastSceneName() != gemShopSceneName)
		{
			SceneManager.Instance.DeleteBySceneName(gemShopSceneName);
			GemShopScene.Show(false);
		}
	}
	
	public void OnPressEnergyShop()
	{
		string energyShopSceneName = typeof(EnergyShopScene).Name;
		
		if (SceneManager.Instance.GetLastSceneName() != energyShopSceneName)
		{
			SceneManager.Instance.DeleteBySceneName(energyShopSceneName);
			EnergyShopScene.Show(false);
		}
	}
	
	public void RedrawEnergy()
	{
		int energy = MyStatus.status.energy;
		int maxEnergy = MyStatus.status.maxEnergy;
		bool isOverLimit = false;
		
		// Counts above 999 are drawn as 999 in the limit-over color. The cache compares the
		// clamped value, so a change from 1,200 to 1,500 energy skips the redraw.
		if ( energy > VIEW_MAX_ENERGY ){
			energy = VIEW_MAX_ENERGY;
			isOverLimit = true;
		}
		
		if ( energy == lastViewEnergy && maxEnergy == lastViewMaxEnergy ){
			return;	//	描画更新なし。
		}
		lastViewEnergy =  energy;
		lastViewMaxEnergy = maxEnergy;
		
		//	個数反映
		energyText.text = energy + "<size=20>/" + maxEnergy + "</size>";
		if(isOverLimit){
			energyText.color = SystemSettings.Parameters.ENERGY_LIMIT_OVER_COLOR;
		}else if (MyStatus.status.energy > MyStatus.status.maxEnergy){
			energyText.color = SystemSettings.Parameters.ENERGY_OVER_COLOR;
		}else{
			energyText.color = SystemSettings.Parameters.ENERGY_NORMAL_COLOR;
		}
	}
	
	public void RedrawEnergyLeftTime()
	{
		if (energyTimeText != null) {
			// At full energy, or while healingTime is still 0, the max word is shown; otherwise
			// the milliseconds left until healingTime are formatted.
			if (MyStatus.status.energy >= MyStatus.status.maxEnergy) {							//	スタミナ最大時
				energyTimeText.text = SystemSettings.Words.ENERGY_MAX_WORD;
			} else if ((long)MyStatus.status.healingTime == 0) {								//	healingTime未取得時（起動直後）
				energyTimeText.text = SystemSettings.Words.ENERGY_MAX_WORD;
			} else {
				long diffTime = (long)MyStatus.status.healingTime - APIBase.GetEpochMills();	//	スタミナ回復まで時刻
				energyTimeText.text = SGUtils.getSimpleTimeStringByMilliSeconds(diffTime , false);
			}
		}
	}
}
