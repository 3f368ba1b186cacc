/*
 * Shows gachas grouped under tabs. Show stores the requested GachaType as the starting tab index.
 * PreInitialize blocks input and requests APIGachaList, and the reply initializes GachaList and
 * the tab, whose selection callback rebuilds the tab's units. Units are created one at a time,
 * each below the summed height of those before it. A turn passes through GachaManager, then
 * GachaEffect, then the caller's callback and a redraw of every unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaScene : BaseScene, APIBase.IAPIBaseEventHandler
{
	public delegate void OnTurnedGacha();
		
	public static GachaScene Instance;
	
	/// <summary>
	/// Cast straight to TabIndex, so the order must match the tabs and the first index of
	/// GachaList.ArrangedGachaList.
	/// </summary>
	public enum GachaType {
		shimobe = 0,
		accessory,
		friend,
		tower,
	}

	// グループ内の先頭のガチャがグループの種類とタブを決める
	public enum GachaDataIndex {
		Head = 0,
	}

	// GachaList.Gacha.display の値
	public enum GachaDisplayType {
		NotDisplay = 0,
	}

	// チケットの所持数
	public enum TicketHaveCount {
		NeverHave = 0,
	}
	
	[SerializeField] private GameObject AttachGachaUnitTarget;
	[SerializeField] private RectTransform ScrollContent;
	[SerializeField] private Tab tab;
	[SerializeField] private GameObject tabAnimationTargetObject;
	
	/// <summary>
	/// Selects both the active tab and the row of ArrangedGachaList that is read.
	/// </summary>
	private int TabIndex;
	/// <summary>
	/// Index of the next group to build.
	/// </summary>
	private int InitializeIndex;
	/// <summary>
	/// Height built so far, which is also the downward offset of the next unit.
	/// </summary>
	private int SumHeight;
	/// <summary>
	/// Decides whether finishing the build releases the init wait count or moves the tab target.
	/// </summary>
	private bool IsInitializedChange;
	
	private GachaEffect.OnEndGachaEffect OnEndGachaEffectDelegate             = null;
	private OnTurnedGacha OnTurnedGachaDelegate                               = null;
	/// <summary>
	/// Kept from the last turn; OnTurnedGachaManager reads its first element.
	/// </summary>
	private List<GachaList.Gacha> DrawGachaData                               = null;
	private bool DrawGachaIsFeverMode                                         = false ;
	
	public void Awake()
	{
		GachaScene.Instance = this;
	}
	
	
	public static void Show(GachaType iGachaType, bool iIsDeleteAllScene=false)
	{
		string sceneName = "GachaScene";
		var go = Instantiate( Resources.Load("Prefabs/UI/Scene/" + sceneName) ) as GameObject;
		var script = go.GetComponent<GachaScene>();
		script.TabIndex = (int)iGachaType;
		go.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}
	
	public override void PreInitialize()
	{
		NetLog.Log.d(this.SceneName + ".PreInitialize", this.TabIndex);
		
		Disabler.Instance.Show(false, true);
		//ガチャリストを取得してくるだけ
		this.IncWaitInitializeCount();
		APIGachaList.Exec(this, false);
	}

	private void OnLoadedSceneBg(bool success, UnityEngine.Object obj){
		this.DecWaitInitializeCount();
	}

	public override void StartHide()
	{
	}
	
	public override void Active()
	{
		// Refreshes the existing units whenever the scene becomes active again.
		this.RedrawGachaUnits();
	}
	
	// ------------------------------------------------------------------------
	public int GetTabIndex()
	{
		return this.TabIndex;
	}
	
	// ------------------------------------------------------------------------
	public void APIEventHandler (APIBase iSender, bool iSuccess)
	{
		// Reacts only to APIGachaList, whatever iSuccess is.
		if (iSender is APIGachaList) {
			Disabler.Instance.Hide();
			GachaList.Initialize(string.Empty);
			this.tab.Initialize(new Tab.OnSelectedTab(this.OnChangedTab), this.TabIndex, true, this.tabAnimationTargetObject);
		}
	}
	
	// ------------------------------------------------------------------------
	private void OnChangedTab(int iIndex, bool iIsInitializedChange)
	{
		this.TabIndex = iIndex;
		this.IsInitializedChange = iIsInitializedChange;
		this.ShowGachaList(iIndex);
	}
	
	// ------------------------------------------------------------------------
	private void ShowGachaList(int iType)
	{
		// Removes the previous tab's units and resets the counters, so the heights start from
		// zero.
		SGUtils.DestroyChildren(this.AttachGachaUnitTarget);
		
		this.InitializeIndex = 0;
		this.SumHeight = 0;
		
		this.InitializeGachaUnitOne();
	}
	
	// ------------------------------------------------------------------------
	private int GetGachaCount()
	{
		return GachaList.ArrangedGachaList[this.TabIndex].Count;
	}
	
	// ------------------------------------------------------------------------
	private List<GachaList.Gacha> GetGachaDataByIndex(int iIndex)
	{
		return GachaList.ArrangedGachaList[this.TabIndex][iIndex];
	}
	
	// ------------------------------------------------------------------------
	private void InitializeGachaUnitOne()
	{
		// With earlier units 300 and 200 high, SumHeight is 500 and the next unit is placed at y =
		// -500.
		Vector3 vPosition = new Vector3(0, -this.SumHeight, 0);
		List<GachaList.Gacha> iGachaData = this.GetGachaDataByIndex(this.InitializeIndex);
		GachaUnit.Initialize(this.AttachGachaUnitTarget.transform, vPosition, this.InitializeIndex, iGachaData, new GachaUnit.OnInitialized(this.OnInitializedGachaUnit));
	}
	
	/// <summary>
	/// Each unit reports its height when ready. The content is grown to 720 wide by the summed
	/// height, and the next unit is started until the tab's group count is reached.
	/// </summary>
	private void OnInitializedGachaUnit(int iHeight)
	{
		++this.InitializeIndex;
		this.SumHeight += iHeight;
		this.ScrollContent.sizeDelta = new Vector2(720, this.SumHeight);
		if (this.InitializeIndex >= this.GetGachaCount()) {
			if (this.IsInitializedChange) {
				this.DecWaitInitializeCount();
			}
			else {
				this.tab.ShowTargetMoveObject(null);
			}
		}
		else {
			this.InitializeGachaUnitOne();
		}
	}
	
	// ------------------------------------------------------------------------
	public void OnPressTurnGacha(List<GachaList.Gacha> iGachaData, int iTurnIndex, bool iFeverMode, OnTurnedGacha iOnTurnedGacha)
	{
		NetLog.Log.d("GachaScene.OnPressTurnGacha", iGachaData, iTurnIndex, iFeverMode, iOnTurnedGacha);
		Disabler.Instance.Show(false, true);
		// Stored for the callbacks that run after GachaManager finishes.
		this.OnTurnedGachaDelegate = iOnTurnedGacha;
		this.DrawGachaData         = iGachaData;
		this.DrawGachaIsFeverMode  = iFeverMode ;
		GachaManager.Instance.TurnGacha(iGachaData, iTurnIndex, iFeverMode, new GachaManager.OnTurnedGacha(this.OnTurnedGachaManager));
	}
	
	private void OnTurnedGachaManager()
	{
		NetLog.Log.d("GachaScene.OnTurnedGachaManager");
		
		Disabler.Instance.Hide();
		// The flag is true when the group's first gacha has a nonzero feverGachaId and this draw
		// was not in fever mode.
		GachaEffect.Instance.Show(new GachaEffect.OnEndGachaEffect(this.OnEndGachaEffect), (DrawGachaData[0].feverGachaId != 0 && !DrawGachaIsFeverMode));
	}
	
	private void OnEndGachaEffect()
	{
		NetLog.Log.d("GachaScene.OnEndGachaEffect");
		// Runs the caller's callback first, then the optional end delegate, then redraws the units
		// and updates the footer badge.
		if (this.OnTurnedGachaDelegate != null) {
			this.OnTurnedGachaDelegate();
		}
		
		if (this.OnEndGachaEffectDelegate != null) {
			this.OnEndGachaEffectDelegate();
		}
		
		this.RedrawGachaUnits();
		HeaderAndFooter.Instance.Footer.UpdateGachaBadge();
	}
	
	private void RedrawGachaUnits()
	{
		// Without an includeInactive argument, only units on active objects under the attach
		// target are found.
		GachaUnit[] comp = this.AttachGachaUnitTarget.transform.GetComponentsInChildren<GachaUnit>();
		foreach (GachaUnit script in comp) {
			script.Redraw();
		}
	}
	
}
