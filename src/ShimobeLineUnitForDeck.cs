/*
 * The deck-scene version of the shimobe row, reading its data from DeckScene. It joins the
 * parent's wait-count handshake only the first time it is filled. IsInitialized becomes true after
 * the first UpdateItem, so later recycled updates reinitialize units with no callback.
 * InitInitialized clears the flag so the next fill registers and counts again. Slots past the end
 * of the data are hidden instead of being given null data.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShimobeLineUnitForDeck : InfiniteScrollBaseItem
{
	public static int ITEM_COUNT = 5;       // 表示数＝５体

	// 宣言
	[SerializeField]
	private ShimobeUnit[] ShimobeUnits;

	private bool IsInitialized;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void UpdateItem( InfiniteScroll parent, int count )
	{
		this.index = count;

		// アイテムが最初に貼られた時のみ
		if( !IsInitialized ) OnInitializedDelegate = parent.DecWaitInitializeCount;

		List<ShimobeData> dataList = DeckScene.Instance.GetShimobeDatas();

		int length = dataList.Count;
		int start = count * ITEM_COUNT;

		for( int i = 0; i < ITEM_COUNT; i++ )
		{
			int index = start + i;

			if( index < length )
			{
				// Reactivated because an earlier fill may have hidden this slot when it ran past
				// the end of the data.
				ShimobeUnits[ i ].gameObject.SetActive( true );

				// 画像未表示リストの時のみコールバック
				if( !IsInitialized )
				{
					IncWaitInitializeCount( 1 );
					ShimobeUnits[ i ].Initialize( index, null, dataList[ index ], OnInitializedShimobeUnit );
				}
				else
				{
					// A null callback means the unit reports nothing, so the wait counter is left
					// unchanged.
					ShimobeUnits[ i ].Initialize( index, null, dataList[ index ], null );
				}
			}
			else
			{
				// Hidden without reinitializing, so the unit keeps the data and index from its
				// last fill.
				ShimobeUnits[ i ].gameObject.SetActive( false );
			}
		}

		// Set after the loop so that every slot in the first fill takes the callback path.
		IsInitialized = true;
	}

	private void OnInitializedShimobeUnit()
	{
		DecWaitInitializeCount( 1 );
	}

	/// <summary>
	/// 選択状態の解除
	/// </summary>
	public void ResetSelect( bool iFlag )
	{
		for( int i = 0; i < ShimobeUnits.Length; i++ )
		{
			if( ShimobeUnits[ i ] != null )
			{
				// Applies the same selection state to all slots in the row, whatever their index.
				ShimobeUnits[ i ].ResetSelect( iFlag );
			}
		}
	}

	public void InitInitialized()
	{
		IsInitialized = false;
	}

	/// <summary>
	/// 選択状態の解除
	/// </summary>
	public void ResetSelect( bool iFlag, int iIndex )
	{
		for( int i = 0; i < ShimobeUnits.Length; i++ )
		{
			if( ShimobeUnits[ i ] != null && ShimobeUnits[ i ].GetIndex() == iIndex )
			{
				ShimobeUnits[ i ].ResetSelect( iFlag );
			}
		}
	}

	/// <summary>
	/// 選択状態の解除
	/// </summary>
	public void RedrawSelectForDeck()
	{
		for( int i = 0; i < ShimobeUnits.Length; i++ )
		{
			if( ShimobeUnits[ i ] != null )
			{
				// Each unit recomputes its in-deck frame from the current deck.
				ShimobeUnits[ i ].RedrawSelectForDeck();
			}
		}
	}

	public ShimobeUnit GetShimobeUnitById( int iId )
	{
		if( this.ShimobeUnits != null )
		{
			for( int i = 0; i < this.ShimobeUnits.Length; i++ )
			{
				if( this.ShimobeUnits[ i ] != null )
				{
					if( this.ShimobeUnits[ i ].GetShimobeData() != null && ( int )this.ShimobeUnits[ i ].GetShimobeData().shimobeId == iId )
					{
						return this.ShimobeUnits[ i ];
					}
				}
			}
		}

		return null;
	}
}
