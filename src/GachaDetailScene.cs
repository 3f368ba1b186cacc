/*
 * Scene that shows the pickups of the first gacha in the list as an endless carousel. Show
 * instantiates the prefab, passes it the gacha list and displays it. PreInitialize blocks input
 * without a tint, builds one unit per pickup and raises the wait count by the pickup count. Each
 * unit lowers that count once, and Initialize hides the blocker. On a drag or an arrow press,
 * every unit except the current one is placed in sequence on one side of the loop index, so the
 * carousel wraps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class GachaDetailScene : BaseScene
{
	public static GachaDetailScene Instance { get; private set; }
    void Awake()
    {
        Instance 		= this;
    }

	[SerializeField] private DraggableContentLoop GachaDetailUnitTarget;
	[SerializeField] private ParticleSystem BGParticle;

	private List<GachaDetailUnit> GachaDetailUnits;
	private List<AccessoryGachaDetailUnit> AccessoryGachaDetailUnits;
	private int PlayedTurnIndex;
	private List<int> PickupList;

    public static void Show( List<GachaList.Gacha> iGachaData, bool iIsDeleteAllScene = false, string iAreaType = "" )
    {
		string sceneName = "GachaDetailScene";
        GameObject sceneObject = Instantiate( Resources.Load( "Prefabs/UI/Scene/" + sceneName ) ) as GameObject;

		GachaDetailScene scene = sceneObject.GetComponent<GachaDetailScene>();
		// PreInitialize reads GachaData[0], so the list must be set here and must not be empty.
		scene.GachaData = iGachaData;
        sceneObject.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
    }

	private List<GachaList.Gacha> GachaData;

	private bool IsShimobeGacha = false;

	public override void PreInitialize(){

		Disabler.Instance.Show( false );

		PickupList = GachaData[0].GetPickupList();
		NetLog.Log.d("GachaDetailScene.PickupCount...", PickupList.Count );
		// Each unit's callback decrements the count once, so this number must match the units
		// created below.
		IncWaitInitializeCount( PickupList.Count );

		// tabId 0 builds GachaDetailUnits; any other value builds AccessoryGachaDetailUnits. Only
		// the matching list exists afterwards.
		IsShimobeGacha = GachaData[0].tabId == 0;
		if( IsShimobeGacha ){
			// ドラッグのスクロール設定（位置、何ページ目から、何ページ分、サイズ）
			GachaDetailUnitTarget.Initialize( 0, PickupList.Count, GachaDetailUnit.OFFSET.x, OnDragGachaDetail, OnEndDragGachaDetail );
			GachaDetailUnits = new List<GachaDetailUnit>();
			for (int i = 0; i < PickupList.Count; i++) {
				GachaDetailUnits.Add( GachaDetailUnit.Initialize(GachaDetailUnitTarget.gameObject, i, OnInitializedGachaDetailUnit) );
			}
		}else{
			// ドラッグのスクロール設定（位置、何ページ目から、何ページ分、サイズ）
			GachaDetailUnitTarget.Initialize( 0, PickupList.Count, GachaDetailUnit.OFFSET.x, OnDragGachaDetail, OnEndDragGachaDetail );
			AccessoryGachaDetailUnits = new List<AccessoryGachaDetailUnit>();
			for (int i = 0; i < PickupList.Count; i++) {
				AccessoryGachaDetailUnits.Add( AccessoryGachaDetailUnit.Initialize(GachaDetailUnitTarget.gameObject, i, OnInitializedGachaDetailUnit) );
			}
		}

		// Simulating 10 s first makes the background particles start out already filled in rather
		// than empty.
		BGParticle.Simulate( 10.0f, true );
		BGParticle.Play( true );

	}

	public override void Initialize()
	{
		Disabler.Instance.Hide();
	}

	private void OnInitializedGachaDetailUnit(){
		DecWaitInitializeCount( 1 );
	}

	private void ResetPosition( bool iIsToRight ){
		if( iIsToRight ){
			OnDragGachaDetail( 1f );
		}else{
			OnDragGachaDetail( -1f );
		}
	}

	private void OnDragGachaDetail( float iOffset ){
		// A negative offset places the units after the current one, in array order, at positions
		// idx+1 onward. For example, with 3 pickups and index 4, moveIdx is 1, so units 2 and 0 go
		// to positions 5 and 6.
		if( iOffset < 0 ){
			int idx = GachaDetailUnitTarget.index;
			int moveIdx = this.GetMod( idx, PickupList.Count);

			for (int i = 1; i < PickupList.Count; i++) {
				int moveIdx2 = moveIdx + i;
				moveIdx2 = GetArrayIndex( moveIdx2, PickupList.Count );
				if( IsShimobeGacha ){
					GachaDetailUnits[ moveIdx2 ].SetPosByPosIndex( idx + i );
				}else{
					AccessoryGachaDetailUnits[ moveIdx2 ].SetPosByPosIndex( idx + i );
				}
			}

		}else if( iOffset > 0 ){
			// A positive offset mirrors this, placing the preceding units at idx-1 downward. For
			// example, with index -1 and 3 pickups, GetMod gives -1, so units 1 and 0 go to
			// positions -2 and -3.
			int idx = GachaDetailUnitTarget.index;
			int moveIdx = this.GetMod( idx, PickupList.Count);

			for (int i = 1; i < PickupList.Count; i++) {
				
				int moveIdx2 = moveIdx - i;
				moveIdx2 = GetArrayIndex( moveIdx2, PickupList.Count );
				if( IsShimobeGacha ){
					GachaDetailUnits[ moveIdx2 ].SetPosByPosIndex( idx - i );
				}else{
					AccessoryGachaDetailUnits[ moveIdx2 ].SetPosByPosIndex( idx - i );
				}
			}
		}
	}

	/// <summary>
	/// Wraps any index into 0 to iLength-1 by repeated adding or subtracting; for example, -2 with
	/// length 3 gives 1.
	/// </summary>
	private int GetArrayIndex( int iIndex, int iLength ){
		for (; iIndex < 0 ; iIndex += iLength) {}
		for (; iIndex >= iLength ; iIndex -= iLength ) {}
		return iIndex;
	}

	public void OnPressContents(){
		GachaContentScene.Show( GachaData[0], GachaContentScene.GachaContentType.normal );
	}

	public List<GachaList.Gacha> GetGachaData(){
		return GachaData;
	}

	/// <summary>
	/// The result keeps the sign of iValue: 4 and 3 give 1, and -4 and 3 give -1. Callers therefore
	/// still wrap it with GetArrayIndex.
	/// </summary>
	private int GetMod( int iValue, int iSize ){
		if( iValue >= 0 ){
			return iValue % iSize;
		}
		return -( - iValue % iSize );
	}

	private void OnEndDragGachaDetail( float iOffset )
	{
		OnDragGachaDetail( iOffset );
	}


	/// <summary>
	/// Lays out the units before the current index, then moves the page one step left.
	/// </summary>
	public void OnPressLeft(){
		ResetPosition( true );
		GachaDetailUnitTarget.MovePageH( -1, true );
	}

	/// <summary>
	/// Lays out the units after the current index, then moves the page one step right.
	/// </summary>
	public void OnPressRight(){
		ResetPosition( false );
		GachaDetailUnitTarget.MovePageH( 1, true );
	}
}
