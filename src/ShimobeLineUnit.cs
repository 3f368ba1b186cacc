/*
 * One row of the infinite-scroll shimobe list, filled from ShimobeListScene's data with up to
 * ITEM_COUNT units. UpdateItem maps the row number to a run of data indices. It registers the
 * parent's DecWaitInitializeCount as this row's completion, and counts up once per slot that has
 * data. As each unit reports done, OnInitializedShimobeUnit counts back down. The other methods
 * find units by data index or by shimobe id.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShimobeLineUnit : InfiniteScrollBaseItem
{
	public static int ITEM_COUNT = 5;       // 表示数＝５体

	// 宣言
	[SerializeField]
	private ShimobeUnit[] ShimobeUnits;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void UpdateItem( InfiniteScroll parent, int count )
	{
		this.index = count;

		OnInitializedDelegate = parent.DecWaitInitializeCount;

		List<ShimobeData> dataList = ShimobeListScene.Instance.GetShimobeDatas();

		ShimobeListScene.ShowType iShowType = ShimobeListScene.Instance.GetShowType();

		int length = dataList.Count;
		// For example, row 3 covers data indices 15 to 19. With 17 items, slots 0 and 1 get data
		// and slots 2 to 4 get null.
		int start = count * ITEM_COUNT;

		for( int i = 0; i < ITEM_COUNT; i++ )
		{
			int index = start + i;

			if( index < length )
			{
				// Counted before Initialize, because the unit may call back synchronously during
				// that call.
				IncWaitInitializeCount( 1 );
				ShimobeUnits[ i ].Initialize( index, null, dataList[ index ], OnInitializedShimobeUnit, true, iShowType == ShimobeListScene.ShowType.selector );
			}
			else
			{
				// Null data makes the unit deactivate itself.
				ShimobeUnits[ i ].Initialize( index, null, null, OnInitializedShimobeUnit, false, false );
			}
		}
	}

	private void OnInitializedShimobeUnit()
	{
		DecWaitInitializeCount( 1 );
	}

	/// <summary>
	/// 選択状態の解除
	/// </summary>
	public void ResetSelect( bool iFlag, int iIndex )
	{
		for( int i = 0; i < ShimobeUnits.Length; i++ )
		{
			if( ShimobeUnits[ i ] != null )
			{
				// Only the unit whose stored data index equals iIndex changes; the rest keep their
				// state.
				if( ShimobeUnits[ i ].GetIndex() == iIndex ) ShimobeUnits[ i ].ResetSelect( iFlag );
			}
		}
	}

	/// <summary>
	/// 選択状態の解除
	/// </summary>
	public void ResetSelectInDeck( bool iFlag, int iIndex )
	{
		for( int i = 0; i < ShimobeUnits.Length; i++ )
		{
			if( ShimobeUnits[ i ] != null )
			{
				if( ShimobeUnits[ i ].GetIndex() == iIndex ) ShimobeUnits[ i ].ResetSelectInDeck( iFlag );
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
					// Units without data are skipped, and shimobeId is cast to int for the
					// comparison. The first match is returned, or null if none matches.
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
