/*
 * Drives the deck-editing screen: a horizontally snapping row of decks above a scrollable grid of
 * the player's owned shimobe. PreInitialize fills both scrolls and caches each deck's base and
 * plus life, attack and healing values. Update keeps the saved deck id in step with the snapped
 * page. Click handlers swap or replace entries in the shimobe and character lists of the deck
 * returned by GetDeck(-1), using three selection fields that ResetAllSelect clears. CalcParameter
 * then pushes the cached values for the current page to that deck's parameter unit, and leaving
 * the screen waits for a successful user save.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class DeckScene : BaseScene, APIBase.IAPIBaseEventHandler
{
	/// <summary>
	/// Set in Awake to the last DeckScene that woke, so other components can call back into the
	/// open scene.
	/// </summary>
	public static DeckScene Instance;

	[SerializeField]
	InfiniteScroll infiniteScrollForDeck;
	[SerializeField]
	ItemControllerLimited itemControllerForDeck;

	[SerializeField]
	InfiniteScroll infiniteScrollForShimobeList;
	[SerializeField]
	ItemControllerLimited itemControllerForShimobeList;

	[SerializeField]
	SGButtonEx sortButton;

	[SerializeField]
	ScrollSnap scrollSnap;
	[SerializeField]
	PageMarks PageMarks;

	/// <summary>
	/// Set by Show before BaseShow; switches the auto-fill scoring to dungeon area bonuses and the
	/// dungeon rarity limit.
	/// </summary>
	bool IsForDeungeon;
	/// <summary>
	/// Owned shimobe after the type filter and user sort, rebuilt by RadrawShimobeList; list units'
	/// indexes point into this list.
	/// </summary>
	List<ShimobeData> ShimobeDatas;
	/// <summary>
	/// One entry per deck index, each holding life, attack and healing in that order; filled once
	/// in PreInitialize and not recomputed after edits.
	/// </summary>
	List<List<int>> OrgParameters;
	List<List<int>> OrgPlusParameters;

	/// <summary>
	/// At most one of these three selections is set at a time: a deck slot with its character, a
	/// shimobe unit inside a deck, or a list index (-1 for none).
	/// </summary>
	ShimobeDeckUnit SelectedShimobeDeckUnit;
	ShimobeUnit SelectedShimobeUnit;
	DeckUnit SelectedDeckUnit;
	ShimobeData SelectedShimobeData;
	int SelectedShimobeListShimobeUnitIndex = -1;


	public void Awake( )
	{
		Instance = this;
	}

	public override void Initialize( )
	{

	}

	void Update( )
	{
		// Swiping or the arrow buttons change hIndex; copying it into the saved deck id here is
		// how the page change is noticed and redrawn.
		if( UserFreeData.freeData.deckId != scrollSnap.hIndex ) {
			UserFreeData.freeData.deckId = scrollSnap.hIndex;
			RedrawPageMarks( );
		}
	}

	static public void Show( bool iIsForDungeon, bool iIsDeleteAllScene = false, string iAreaType = "" )
	{
		const string SceneName = "DeckScene";

		// The prefab path is built from the scene name, so the prefab must be named DeckScene
		// under Prefabs/UI/Scene.
		GameObject obj = ( GameObject )Instantiate( Resources.Load( "Prefabs/UI/Scene/" + SceneName ) );
		DeckScene scene = obj.GetComponent<DeckScene>( );
		// Must be set before BaseShow so the flag is in place when the base class runs the
		// initialize hooks.
		scene.IsForDeungeon = iIsForDungeon;

		obj.GetComponent<BaseScene>( ).BaseShow( SceneName, iIsDeleteAllScene );
	}

	public override void PreInitialize( )
	{
		NetLog.Log.d( SceneName + ".PreInitialize" );

		infiniteScrollForDeck.Clear( );
		itemControllerForDeck.SetMax( MyStatus.status.deckDataList.Count );

		// Starts on the saved deck id so the editor reopens on the last deck viewed.
		scrollSnap.Initialize( MyStatus.status.deckDataList.Count, UserFreeData.freeData.deckId );

		infiniteScrollForDeck.Initialize( new InfiniteScroll.OnInitialized( OnInitializedDeck ) );
		infiniteScrollForDeck.GetComponent<RectTransform>( ).anchoredPosition = Vector2.zero;
		// Two waits: one released by OnInitializedDeck for the deck scroll, one by OnInitialized
		// for the shimobe list started next.
		IncWaitInitializeCount( 2 );

		RadrawShimobeList( new InfiniteScroll.OnInitialized( OnInitialized ) );

		OrgParameters = new List<List<int>>( );
		OrgPlusParameters = new List<List<int>>( );
		for( int i = 0, imax = MyStatus.status.GetDeckCount( ); i < imax; i++ ) {
			List<int> tmp = new List<int>( );
			tmp.Add( ShimobeData.GetLifeByDeckData( i, MyStatus.status.GetDeck( i ) ) );
			tmp.Add( ShimobeData.GetAttackByDeckData( i, MyStatus.status.GetDeck( i ) ) );
			tmp.Add( ShimobeData.GetHealingByDeckData( i, MyStatus.status.GetDeck( i ) ) );
			OrgParameters.Add( tmp );

			List<int> tmp2 = new List<int>( );
			tmp2.Add( ShimobeData.GetLifePlusByDeckData( i, MyStatus.status.GetDeck( i ) ) );
			tmp2.Add( ShimobeData.GetAttackPlusByDeckData( i, MyStatus.status.GetDeck( i ) ) );
			tmp2.Add( ShimobeData.GetHealingPlusByDeckData( i, MyStatus.status.GetDeck( i ) ) );
			OrgPlusParameters.Add( tmp2 );
		}

		// A third wait, released by WaitOneFrame after the end of the frame, once scrolled items
		// exist to redraw.
		IncWaitInitializeCount( 1 );
		StartCoroutine( WaitOneFrame( ) );
	}

	IEnumerator WaitOneFrame( )
	{
		yield return new WaitForEndOfFrame( );
		// Runs after the deck scroll has laid out its items, so GetItemByIndex can find the deck
		// unit for the current page.
		RedrawPageMarks( );
		DecWaitInitializeCount( 1 );
	}

	public override void OnPreInitialized( )
	{
	}

	public override void Active( )
	{
		// Set through SetSelectedShimobeData, presumably by another screen; the first list row
		// holding that id is refreshed, but every deck unit holding it is refreshed because the
		// same shimobe can show on several decks.
		if( SelectedShimobeData != null ) {
			for( int i = 0; i < infiniteScrollForShimobeList.m_itemList.Count; i++ ) {
				ShimobeLineUnitForDeck su = infiniteScrollForShimobeList.m_itemList[i].GetComponent<ShimobeLineUnitForDeck>( );
				if( su != null ) {
					ShimobeUnit item = su.GetShimobeUnitById( ( int )SelectedShimobeData.shimobeId );
					if( item != null ) {
						item.InitializeShimobeData( SelectedShimobeData );
						break;
					}
				}
			}

			for( int i = 0; i < infiniteScrollForDeck.m_itemList.Count; i++ ) {
				DeckUnit du = infiniteScrollForDeck.m_itemList[i].GetComponent<DeckUnit>( );
				if( du != null ) {
					ShimobeUnit item = du.GetShimobeUnitById( ( int )SelectedShimobeData.shimobeId );
					if( item != null ) {
						item.InitializeShimobeData( SelectedShimobeData );
					}
				}
			}
		}

		CalcParameter( );
	}

	void OnInitialized2( )
	{
		DecWaitInitializeCountForActive( 1 );
	}

	public override void OnPressBack( )
	{
		// Flushes local settings such as the deck id before the save request that follows.
		MyStatus.status.UpdateFreeData( );

		// Blocks input until APIEventHandler hides the disabler again.
		Disabler.Instance.Show( false, true );
		APIUserSave.Exec( "Loader.APIEventHandler(DeckScene)", this, null, false );
	}

	public void APIEventHandler( APIBase iSender, bool iSuccess )
	{
		Disabler.Instance.Hide( );

		// The scene is only left when the save succeeded; on failure the disabler is hidden and
		// the player stays on this screen.
		if( iSuccess && iSender is APIUserSave ) {
			base.OnPressBack( );
		}
	}

	public override void OnHidden( )
	{
	}

	void RedrawPageMarks( )
	{
		PageMarks.SetPage( scrollSnap.hIndex );
		// May be null while the scroll has no item for this page; SelectedDeckUnit then keeps its
		// previous value.
		var item = infiniteScrollForDeck.GetItemByIndex( scrollSnap.hIndex );
		if(item != null ) {
			SelectedDeckUnit = item.GetComponent<DeckUnit>( );
		}
		RedrawSelectForDeck( );
		// Page changes drop any pending selection, since deck indexes would refer to a different
		// deck.
		ResetAllSelect( false );
		SelectedShimobeDeckUnit = null;
		SelectedShimobeUnit = null;
		SelectedShimobeListShimobeUnitIndex = -1;


		CalcParameter( );
	}

	void OnInitializedDeck( )
	{
		DecWaitInitializeCount( 1 );
	}

	void RadrawShimobeList( InfiniteScroll.OnInitialized iOnInitialized )
	{
		ShimobeDatas = new List<ShimobeData>( );
		for( int i = 0; i < ShimobeMaster.shimobeMaster.Length; i++ ) {
			ShimobeData shimobeData = new ShimobeData( );
			shimobeData = MyStatus.status.GetUserShimobeData( ShimobeMaster.shimobeMaster[i].shimobeId );
			if( shimobeData.isUserData ) {
				//保持フィルター
				bool isDisp = false;
				// filter[0] shows every type; otherwise entry ShimobeType + 1 decides, so type 0
				// reads filter[1].
				if( UserFreeData.freeData.sortData.filter[0] ) {
					isDisp = true;
				}
				else {
					if( UserFreeData.freeData.sortData.filter[shimobeData.ShimobeType + 1] ) {
						isDisp = true;
					}
				}
				if( isDisp ) {
					ShimobeDatas.Add( shimobeData );
				}
			}
		}

		SGUtils.SortShimobeListByUserSettings( ShimobeDatas );
		RedrawSortButtonText( );

		infiniteScrollForShimobeList.Clear( );
		// Rows needed by ceiling division: with 5 per row, 10 shimobe give 9/5+1 = 2 rows and 11
		// give 10/5+1 = 3.
		itemControllerForShimobeList.SetMax( ( ShimobeDatas.Count - 1 ) / ShimobeLineUnitForDeck.ITEM_COUNT + 1 );
		// The callback is null when redrawing after the sort dialog, since no initialize wait is
		// pending then.
		infiniteScrollForShimobeList.Initialize( iOnInitialized );

		infiniteScrollForShimobeList.GetComponent<RectTransform>( ).anchoredPosition = Vector2.zero;
	}

	void OnInitialized( )
	{
		DecWaitInitializeCount( 1 );
	}

	public List<ShimobeData> GetShimobeDatas( )
	{
		return ShimobeDatas;
	}

	public void OnClickSortButton( )
	{
		ShimobeSortDialog.Show( false, OnCloseSortDialog );
	}

	void OnCloseSortDialog( )
	{
		RedrawSortButtonText( );
		// The filter may have changed as well as the order, so the whole list is rebuilt rather
		// than only re-sorted.
		RadrawShimobeList( null );
	}

	void RedrawSortButtonText( )
	{
		sortButton.SetButtonText( SGUtils.GetSortButtonLabel( UserFreeData.freeData.sortData, null, true ) );
	}

	public void SetSelectedShimobeData( ShimobeData iShimobeData )
	{
		SelectedShimobeData = iShimobeData;
	}

	public void OnClickShimobeDeckUnit( ShimobeDeckUnit iShimobeDeckUnit )
	{
		// Clears highlights on every unit but keeps the selection fields, which are read below.
		ResetAllSelect( false );

		if( SelectedShimobeDeckUnit != null ) {
			// Second click: swap shimobe and character between the two slots of the current deck,
			// then refresh both units and drop the selection.
			MyStatus.DeckData deckData = MyStatus.status.GetDeck( -1 );
			int selectedIndex = SelectedShimobeDeckUnit.GetIndex( );
			int clickedIndex = iShimobeDeckUnit.GetIndex( );

			ShimobeData shimobeData = deckData.shimobeList[ selectedIndex ];
			deckData.shimobeList[ selectedIndex ] = deckData.shimobeList[ clickedIndex ];
			deckData.shimobeList[ clickedIndex ] = shimobeData;

			CharacterData characterData = deckData.charList[ selectedIndex ];
			deckData.charList[ selectedIndex ] = deckData.charList[ clickedIndex ];
			deckData.charList[ clickedIndex ] = characterData;

			SelectedShimobeDeckUnit.GetShimobeUnit( ).InitializeShimobeData( deckData.shimobeList[ selectedIndex ] );
			iShimobeDeckUnit.GetShimobeUnit( ).InitializeShimobeData( deckData.shimobeList[ clickedIndex ] );

			SelectedShimobeDeckUnit.InitializeChar( deckData.charList[ selectedIndex ] );
			iShimobeDeckUnit.InitializeChar( deckData.charList[ clickedIndex ] );

			ResetAllSelect( true );
		}
		else {
			// First click only highlights and remembers the slot; nothing in the deck changes yet.
			iShimobeDeckUnit.ResetSelect( true, true, false, false );
			SelectedShimobeDeckUnit = iShimobeDeckUnit;
		}
	}

	public void OnClickShimobeUnit( ShimobeUnit iShimobeUnit )
	{
		ResetAllSelect( false );

		// A list entry was picked first: it overwrites the clicked deck slot; the displaced
		// shimobe is not put anywhere.
		if( SelectedShimobeListShimobeUnitIndex != -1 ) {
			MyStatus.DeckData deckData = MyStatus.status.GetDeck( -1 );

			List<ShimobeData> shimobeDatas = GetShimobeDatas( );

			int selectedIndex = SelectedShimobeListShimobeUnitIndex;
			int clickedIndex = iShimobeUnit.GetIndex();
			ShimobeData shimobeData = deckData.shimobeList[ clickedIndex ];
			deckData.shimobeList[ clickedIndex ] = shimobeDatas[ selectedIndex ];

			iShimobeUnit.InitializeShimobeData( deckData.shimobeList[ clickedIndex ] );

			ResetAllSelect( true );
			CalcParameter( );
		}
		else if( SelectedShimobeUnit != null ) {
			MyStatus.DeckData deckData = MyStatus.status.GetDeck( -1 );

			int selectedIndex = SelectedShimobeUnit.GetIndex( );
			int clickedIndex = iShimobeUnit.GetIndex( );

			ShimobeData shimobeData = deckData.shimobeList[ selectedIndex ];
			deckData.shimobeList[ selectedIndex ] = deckData.shimobeList[ clickedIndex ];
			deckData.shimobeList[ clickedIndex ] = shimobeData;

			SelectedShimobeUnit.InitializeShimobeData( deckData.shimobeList[ selectedIndex ] );
			iShimobeUnit.InitializeShimobeData( deckData.shimobeList[ clickedIndex ] );

			ResetAllSelect( true );
			CalcParameter( );
		}
		else {
			iShimobeUnit.ResetSelect( true );
			SelectedShimobeUnit = iShimobeUnit;
		}
	}

	public void OnClickShimobeListShimobeUnit( ShimobeUnit iShimobeUnit )
	{
		ResetAllSelect( false );

		// Clicking the already selected list entry again only cancels that selection.
		if(SelectedShimobeListShimobeUnitIndex != -1 && SelectedShimobeListShimobeUnitIndex == iShimobeUnit.GetIndex() ) {
			SelectedShimobeListShimobeUnitIndex = -1;
		}
		else {
			// A deck shimobe was picked first: the clicked list entry replaces it in that slot.
			if( SelectedShimobeUnit != null ) {
				MyStatus.DeckData deckData = MyStatus.status.GetDeck( -1 );

				List<ShimobeData> shimobeDatas = GetShimobeDatas( );

				int selectedIndex = SelectedShimobeUnit.GetIndex( );
				int clickedIndex = iShimobeUnit.GetIndex( );

				ShimobeData shimobeData = deckData.shimobeList[ selectedIndex ];
				deckData.shimobeList[ selectedIndex ] = shimobeDatas[ clickedIndex ];

				SelectedShimobeUnit.InitializeShimobeData( deckData.shimobeList[ selectedIndex ] );
				// Marks the list entry as now being in the deck.
				iShimobeUnit.ResetSelectInDeck( true );

				ResetAllSelect( true );
				CalcParameter( );
			}
			else {
				iShimobeUnit.ResetSelect( true );
				SelectedShimobeListShimobeUnitIndex = iShimobeUnit.GetIndex( );
			}
		}
	}

	void RedrawSelectForDeck( )
	{
		for( int i = 0; i < infiniteScrollForShimobeList.m_itemList.Count; i++ ) {
			ShimobeLineUnitForDeck su = infiniteScrollForShimobeList.m_itemList[ i ].GetComponent<ShimobeLineUnitForDeck>( );
			su.RedrawSelectForDeck( );
		}
	}

	/// <summary>
	/// true clears all three selection fields and redraws list selection marks; false only resets
	/// the highlights on visible deck units and list rows.
	/// </summary>
	void ResetAllSelect( bool iFlug )
	{
		if( iFlug ) {
			SelectedShimobeDeckUnit = null;
			SelectedShimobeListShimobeUnitIndex = -1;
			SelectedShimobeUnit = null;
			RedrawSelectForDeck( );
		}
		else {
			for( int i = 0; i < infiniteScrollForDeck.m_itemList.Count; i++ ) {
				DeckUnit du = infiniteScrollForDeck.m_itemList[ i ].GetComponent<DeckUnit>( );
				du.ResetSelect( true, false, true, false );
			}

			for( int i = 0; i < infiniteScrollForShimobeList.m_itemList.Count; i++ ) {
				ShimobeLineUnitForDeck su = infiniteScrollForShimobeList.m_itemList[ i ].GetComponent<ShimobeLineUnitForDeck>( );
				su.ResetSelect( false );
			}
		}
	}

	/// <summary>
	/// True only for the list index currently picked; -1 never matches.
	/// </summary>
	public bool GetIsSelected( int iIndex )
	{
		if( SelectedShimobeListShimobeUnitIndex != -1 && SelectedShimobeListShimobeUnitIndex == iIndex ) {
			return true;
		}
		return false;
	}

	public void OnClickOmakaseButton( )
	{
		List<ShimobeData> shimobeDatas = new List<ShimobeData>( );

		// Shown before the sort and hidden at the end, blocking input while the deck is refilled.
		Disabler.Instance.Show( false, true );

		//　所持シモベの中で並び替え
		for( int i = 0; i < ShimobeMaster.shimobeMaster.Length; i++ ) {
			var shimobeData = new ShimobeData( );
			shimobeData = MyStatus.status.GetUserShimobeData( ShimobeMaster.shimobeMaster[ i ].shimobeId );
			if( shimobeData.isUserData ) {
				shimobeDatas.Add( shimobeData );
			}
		}

		NetLog.Log.d( "ShimobeSelectDialog.OnOmakase...", IsForDeungeon );
		// Sorts owned shimobe by descending score: a weighted sum of rarity, attack, healing, life
		// and feature count, with the stat weights multiplied by area bonuses for the chosen
		// dungeon.
		shimobeDatas.Sort( delegate( ShimobeData aItem, ShimobeData bItem ) {
			float aLifeRate = 1f;
			float bLifeRate = 1f;
			float aAttackRate = 1f;
			float bAttackRate = 1f;
			float aHealingRate = 1f;
			float bHealingRate = 1f;
			if( IsForDeungeon ) {
				aLifeRate = ShimobeMaster.GetOooHPStatusUpValue( (int)aItem.shimobeId, MyStatus.status.DungeonManager.GetSelectedDungeonData( ).areaId );
				bLifeRate = ShimobeMaster.GetOooHPStatusUpValue( ( int )bItem.shimobeId, MyStatus.status.DungeonManager.GetSelectedDungeonData( ).areaId );
				aAttackRate = ShimobeMaster.GetOooAttackStatusUpValue( ( int )aItem.shimobeId, MyStatus.status.DungeonManager.GetSelectedDungeonData( ).areaId );
				bAttackRate = ShimobeMaster.GetOooAttackStatusUpValue( ( int )bItem.shimobeId, MyStatus.status.DungeonManager.GetSelectedDungeonData( ).areaId );
				aHealingRate = ShimobeMaster.GetOooHealingStatusUpValue( ( int )aItem.shimobeId, MyStatus.status.DungeonManager.GetSelectedDungeonData( ).areaId );
				bHealingRate = ShimobeMaster.GetOooHealingStatusUpValue( ( int )bItem.shimobeId, MyStatus.status.DungeonManager.GetSelectedDungeonData( ).areaId );
			}
			float aAttackRate2 = !IsForDeungeon ? 1f : aAttackRate;
			float aHealingRate2 = !IsForDeungeon ? 1f : aHealingRate;
			float aLifeRate2 = !IsForDeungeon ? 1f : aLifeRate;

			float bAttackRate2 = !IsForDeungeon ? 1f : bAttackRate;
			float bHealingRate2 = !IsForDeungeon ? 1f : bHealingRate;
			float bLifeRate2 = !IsForDeungeon ? 1f : bLifeRate;

			float aValue = 0;
			float bValue = 0;


			aValue += aItem.Rarity * SystemSettings.Parameters.OmakaseSortCalcParams.RARITY_RATE;
			aValue += aItem.Attack * SystemSettings.Parameters.OmakaseSortCalcParams.ATTACK_RATE * aAttackRate2;
			aValue += aItem.Healing * SystemSettings.Parameters.OmakaseSortCalcParams.HEALING_RATE * aHealingRate2;
			aValue += aItem.Life * SystemSettings.Parameters.OmakaseSortCalcParams.LIFE_RATE * aLifeRate2;
			aValue += aItem.FeatureIds.Length * SystemSettings.Parameters.OmakaseSortCalcParams.FEATURECOUNT_RATE;


			bValue += bItem.Rarity * SystemSettings.Parameters.OmakaseSortCalcParams.RARITY_RATE;
			bValue += bItem.Attack * SystemSettings.Parameters.OmakaseSortCalcParams.ATTACK_RATE * bAttackRate2;
			bValue += bItem.Healing * SystemSettings.Parameters.OmakaseSortCalcParams.HEALING_RATE * bHealingRate2;
			bValue += bItem.Life * SystemSettings.Parameters.OmakaseSortCalcParams.LIFE_RATE * bLifeRate2;
			bValue += bItem.FeatureIds.Length * SystemSettings.Parameters.OmakaseSortCalcParams.FEATURECOUNT_RATE;
			// In a dungeon with a positive rarity limit, shimobe above it score 0 and sink toward
			// the end.
			if(IsForDeungeon && MyStatus.status.DungeonManager.GetSelectedDungeonData().shimobeRareLimit > 0) {
				if(MyStatus.status.DungeonManager.GetSelectedDungeonData().shimobeRareLimit < aItem.Rarity ) {
					aValue = 0;
				}
				if( MyStatus.status.DungeonManager.GetSelectedDungeonData( ).shimobeRareLimit < bItem.Rarity ) {
					bValue = 0;
				}
			}
			// The float difference is truncated, so scores less than 1 apart compare equal: 12.7
			// against 12.2 gives (int)(-0.5) = 0.
			return (int)( bValue - aValue );
		} );

		ResetAllSelect( false );


		// Slot i takes the i-th best shimobe, read again through GetUserShimobeData by id before
		// the deck unit is redrawn.
		MyStatus.DeckData deckData = MyStatus.status.GetDeck(-1);
		for( int i = 0; i < deckData.shimobeList.Count; i++ ) {
			deckData.shimobeList[ i ] = MyStatus.status.GetUserShimobeData((int)shimobeDatas[ i ].shimobeId);

			SelectedDeckUnit.GetShimobeDeckUnit( i ).GetShimobeUnit( ).InitializeShimobeData( deckData.shimobeList[ i ] );
		}

		ResetAllSelect( true );
		CalcParameter( );
		Disabler.Instance.Hide( );
	}

	void CalcParameter( )
	{
		// Needs SelectedDeckUnit, which is set from the deck scroll in RedrawPageMarks.
		ShimobeParameterUnit parameter = SelectedDeckUnit.GetShimobeParameterUnit( );

		// Passes the cached values for the current page together with that deck's live data.
		parameter.Initialize( OrgParameters[ scrollSnap.hIndex ][ 0 ], OrgParameters[ scrollSnap.hIndex ][ 1 ], OrgParameters[ scrollSnap.hIndex ][ 2 ], OrgPlusParameters[ scrollSnap.hIndex ][ 0 ], OrgPlusParameters[ scrollSnap.hIndex ][ 1 ], OrgPlusParameters[ scrollSnap.hIndex ][ 2 ], scrollSnap.hIndex, MyStatus.status.deckDataList[ scrollSnap.hIndex ] );
	}

	public void OnPressDeckLeft( )
	{
		// Only moves the snap; Update sees the new hIndex and redraws the marks.
		scrollSnap.MovePageH( -1 );
	}

	public void OnPressDeckRight( )
	{
		scrollSnap.MovePageH( 1 );
	}



}
