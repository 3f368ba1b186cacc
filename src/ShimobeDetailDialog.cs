/*
 * Shows a detail sheet for one shimobe: its evolution stages, name, rarity, skill and feature
 * texts, level, stats and, for the player's own shimobe, experience progress. Show instantiates
 * the prefab, stores the data, callback and show type on the static Instance, and then hands the
 * prefab to DialogManager. PreInitialize looks up the master record, fills the evolution row and
 * calls RedrawParams for the rest. Each texture load raises a wait count, and OnLoaded lowers it
 * when the load callback fires.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShimobeDetailDialog : BaseDialog
{
	/// <summary>
	/// Set both in Awake and in Show, so it refers to the most recently created dialog.
	/// </summary>
	public static ShimobeDetailDialog Instance;

	[SerializeField]
	private Text ShimobeName;

	[SerializeField]
	private TextureLoader AttachShimobe;

	[SerializeField]
	private ImageSwitcher ShimobeNameBase;		//シモベ名の下に表示するベース画像

	[SerializeField]
	private ImageSwitcher TypeIcon;			//シモベのタイプアイコン

	[SerializeField]
	private InvalidSickShields MyInvalidSickShields;		//状態異常を防ぐ盾

	[SerializeField]
	RareStarsUnit RareStarsUnit;

	[SerializeField]
	private TextureLoader[] RebirthImages;	//進化過程の画像

	[SerializeField]
	private GameObject[] RebirthArrows;	//進化に使われる矢印

	[SerializeField]
	private GameObject[] RebirthFrames;	//進化段階のフレーム(金枠など)

	[SerializeField]
	private Text GPointText;	//売値

	[SerializeField]
	private Text SpText;		//Spスキルがある場合は、その説明を表示する

	[SerializeField]
	private Text FeatureText;		//特性の説明を表示する

	[SerializeField]
	private Text LevelText;	//レベル

	[SerializeField]
	private Text StatusHpText;	//HP
	[SerializeField]
	private Text StatusAttackText;	//攻撃力
	[SerializeField]
	private Text StatusHealingText;	//回復力

	[SerializeField]
	private Text StatusHpPlusText;	//HP
	[SerializeField]
	private Text StatusAttackPlusText;	//攻撃力
	[SerializeField]
	private Text StatusHealingPlusText;	//回復力

	[SerializeField]
	private NumberGauge ExpGauge;	//経験値ゲージ

	[SerializeField]
	private Camera CameraForParticle;

	[SerializeField]
	private GameObject OooButton;

	[SerializeField]
	private GameObject MaxLevel;

	/// <summary>
	/// These fields are set by Show before the prefab is passed to DialogManager; PreInitialize and
	/// RedrawParams read them.
	/// </summary>
	ShimobeData MyShimobeData;
	ShowType MyShowType;
	ShimobeDetailDialog.OnHiddenShimboeDetailDialog OnHiddenShimobeDetailDialogDelegate;
	ShimobeMaster.ShimobeMasterData MasterData;

	public void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
	}

	public static GameObject Show(ShimobeData iShimobeData, ShimobeDetailDialog.OnHiddenShimboeDetailDialog iOnHiddenShimobeDetailDialog, ShowType iShowType, bool iIsDeleteAllDialog = false)
	{
		GameObject prefab = Instantiate(Resources.Load("Prefabs/UI/Dialog/ShimobeDetailDialog")) as GameObject;

		Instance = prefab.GetComponent<ShimobeDetailDialog>();

		Instance.OnHiddenShimobeDetailDialogDelegate = iOnHiddenShimobeDetailDialog;
		Instance.MyShimobeData = iShimobeData;
		Instance.MyShowType = iShowType;
		DialogManager.Instance.Show(prefab);

		return prefab;
	}
		
	public override void PreInitialize()
	{
		//-------------- ShimobeData
		this.MasterData = ShimobeMaster.GetShimobeDataById((int)this.MyShimobeData.shimobeId);
		// A master record with shimobeId 0 means no match was found; the dialog is then left
		// unfilled.
		if(this.MasterData.shimobeId == 0){
			return;
		}
		// One wait per evolution stage, matching the single LoadImage call per stage in the loop
		// below.
		IncWaitInitializeCount(this.MasterData.rebirth.Length);
		ShimobeNameBase.ChangeImage(MyShimobeData.ShimobeType);
		TypeIcon.ChangeImage(MyShimobeData.ShimobeType);
		for(int i = 0; i < this.MasterData.rebirth.Length; i++){
			this.RebirthImages[i].gameObject.SetActive(true);
			string resourceName = ShimobeMaster.GetShimobeResourceName((int)this.MyShimobeData.shimobeId, i);
			this.RebirthImages[i].LoadImage(URLs.GetShimobeTextureURL(resourceName, URLs.TEXTURE_SIZE.small), OnLoaded);
			
			// Arrow i-1 sits between stage i-1 and stage i, so there is one arrow fewer than
			// visible stages: three stages show arrows 0 and 1.
			if(i > 0){
				this.RebirthArrows[i-1].SetActive(true);
			}
		}
		// Stage slots past the shimobe's last evolution are hidden, together with the arrow
		// leading into each one.
		for(int i = this.MasterData.rebirth.Length; i < RebirthImages.Length; i++){
			this.RebirthImages[i].gameObject.SetActive(false);
			this.RebirthArrows[i-1].SetActive(false);
		}

		OooButton.SetActive(ShimobeMaster.GetIsExistOoo((int)this.MyShimobeData.shimobeId));

		this.GPointText.text = "0";

		MyInvalidSickShields.InitializeShields(true, this.MasterData.invalidSicks);
		// This extra wait covers the large portrait loaded in RedrawParams, whose callback is also
		// OnLoaded.
		IncWaitInitializeCount(1);
		
		RedrawParams();
	}

	private void OnLoaded(bool success, UnityEngine.Object obj)
	{
		DecWaitInitializeCount(1);
	}

	public void OnClickOooButton()
	{
		OooInfoDialog.Show((int)MyShimobeData.shimobeId);
	}


	private void RedrawParams()
	{
		// The portrait follows the current evolution stage, DappiCount.
		string resourceName = MyShimobeData.GetResourceNameByDappiCount(MyShimobeData.DappiCount);
		this.AttachShimobe.LoadImage(URLs.GetShimobeTextureURL(resourceName, URLs.TEXTURE_SIZE.large), OnLoaded);

		// A Plus of 3 appends " +3" in cyan to the name; zero or negative appends nothing.
		string plus = (MyShimobeData.Plus <= 0) ? string.Empty : "<color=#00ffff> +" + MyShimobeData.Plus + "</color>";
		this.ShimobeName.text = MyShimobeData.Name + plus;

		RareStarsUnit.Initialize(MyShimobeData.Rarity, MyShimobeData.DappiCount);

		// DappiCount is used here as an index into the master rebirth array, so it must be lower
		// than the number of stages.
		ShimobeMaster.Rebirth shimobeMasterRebirth = this.MasterData.rebirth[MyShimobeData.DappiCount];
				
		SpMaster.SP_DATA spData = SpMaster.GetSpDataBySpId(MyShimobeData.SpId);
		if(MyShimobeData.SpId > 0 && spData != null){
			// Master descriptions store line breaks as a backslash followed by n. Replace turns
			// these into real newlines before the SP turn count is appended in parentheses.
			this.SpText.text = spData.descript.Replace("\\n", "\n") + "\n(" + SystemSettings.Words.SPTURN + ":" + MyShimobeData.SpTurn + ")";
		}
		
		this.FeatureText.text = string.Empty;
		// A first feature id of 0 or less means there are no features. Otherwise, each id found in
		// FeatureMaster adds its description, and lines are joined by newlines with none at the
		// start.
		if(MyShimobeData.FeatureIds.Length > 0 && MyShimobeData.FeatureIds[0] > 0){
			for(int i = 0; i < MyShimobeData.FeatureIds.Length; i++){
				FeatureMaster.FEATURE_DATA featureData = FeatureMaster.GetFeatureDataByFeatureId(MyShimobeData.FeatureIds[i]);
				if(featureData != null){
					if(this.FeatureText.text != string.Empty){
						this.FeatureText.text += "\n" + featureData.descript;
					} else {
						this.FeatureText.text += featureData.descript;
					}
				}
			}
		}
				
		// Only the frame for the current evolution stage is shown.
		for(int i = 0; i < RebirthFrames.Length; i++){
			RebirthFrames[i].gameObject.SetActive(i == MyShimobeData.DappiCount);
		}
				
		// For level 40 with true max 60, this shows the level word, 40, then "/60" in smaller
		// text. A plus shimobe also gets "(+PlusMaxLevel)" in yellow.
		LevelText.text = SystemSettings.Words.LEVEL + " <size=34>" + MyShimobeData.Level + "</size><size=28>/" + MyShimobeData.TrueMaxLevel + "</size>";
		if(MyShimobeData.Plus > 0){
			LevelText.text += " <color=#ffff00>(+" + MyShimobeData.PlusMaxLevel + ")</color>";
		}

		if(MyShowType == ShowType.MyShimobe){
			if(!MyShimobeData.IsTrueMaxLevel){
				ExpGauge.SetIsMax(false);
				// The gauge shows progress within the current level. With BaseExp 100, NextExp 200
				// and exp 150, nextExp is 50 and AllExp is 100, so per = (100 - 50) / 100 = 0.5,
				// and 50 is passed as the remaining amount.
				long nextExp = MyShimobeData.NextExp - MyShimobeData.exp;
				long AllExp = MyShimobeData.NextExp - MyShimobeData.BaseExp;

				float per = (float)(AllExp - nextExp) / (float)AllExp;
				this.ExpGauge.InitializeByPerLong(per, nextExp);
			} else {
				ExpGauge.SetIsMax(true);
			}
		} else {
			// The pickup view shows an empty gauge with no text.
			this.ExpGauge.InitializeByPer(0.0f, string.Empty);
		}

		StatusHpText.text = MyShimobeData.Life.ToString();
		StatusAttackText.text = MyShimobeData.Attack.ToString();
		StatusHealingText.text = MyShimobeData.Healing.ToString();

		StatusHpPlusText.text = MyShimobeData.LifePlusStr;
		StatusAttackPlusText.text = MyShimobeData.AttackPlusStr;
		StatusHealingPlusText.text = MyShimobeData.HealingPlusStr;
	}

	public delegate void OnHiddenShimboeDetailDialog();
	/// <summary>
	/// MyShimobe shows experience progress; PickupShimobe shows an empty gauge.
	/// </summary>
	public enum ShowType
	{
		MyShimobe,
		PickupShimobe
	}

}
