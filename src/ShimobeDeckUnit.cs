/*
 * A deck slot that shows one character image, holds one ShimobeUnit and passes its clicks up to
 * the DeckUnit that owns it. Initialize stores the index and parent and clears the selection
 * frame. It then either initializes the child unit or, when there is no shimobe data, calls
 * OnInitializedShimobeUnit directly. In both cases the caller's OnInitialized callback runs once
 * the slot is ready. ResetSelect can update this slot's frame and the child's frame independently.
 */
using UnityEngine;
using System;

public class ShimobeDeckUnit : MonoBehaviour
{
	// 宣言
	[SerializeField]
	private ShimobeUnit MyShimobeUnit;
	[SerializeField]
	private GameObject SelectedFrame;
	[SerializeField]
	private ImageSwitcher CharacterImage;

	// delegate
	public OnInitialized OnInitializedDelegate
	{
		get;
		private set;
	}
	public delegate void OnInitialized();

	// メンバ変数
	private DeckUnit Parent;
	private int Index;
	private CharacterData MyCharacterData;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="iShimobeData">デッキのしもべデータ</param>
	/// <param name="noUsetype">0:未使用（引数合わせのため）</param>
	public void Initialize( int iIndex, CharacterData iChar, DeckUnit iParent, ShimobeData iShimobeData, int noUsetype=0, OnInitialized iOnInitialized=null )
	{
		Index = iIndex;
		// InitializeChar ignores a null character, so a null iChar keeps the previous character
		// data and image.
		InitializeChar( iChar );
		// Set before the child unit is initialized, because the child's completion can arrive
		// synchronously and OnInitializedShimobeUnit reads this property.
		OnInitializedDelegate = iOnInitialized;
		Parent = iParent;
		SetSelect( false );

		if( iShimobeData != null )
		{
			MyShimobeUnit.Initialize( iIndex, this, iShimobeData, OnInitializedShimobeUnit );
		}
		else
		{
			// With no shimobe data, the child is left untouched and completion is reported
			// immediately, so a caller waiting on the callback is still notified.
			OnInitializedShimobeUnit();
		}
	}

	public void InitializeChar( CharacterData iChar )
	{
		if( iChar != null )
		{
			MyCharacterData = iChar;
			CharacterImage.ChangeImage( iChar.charId );
		}
	}

	private void OnInitializedShimobeUnit()
	{
		if( OnInitializedDelegate != null )
		{
			OnInitializedDelegate();
		}
	}

	/// <summary>
	/// ロングタップした時にキャラクターの詳細を開く
	/// </summary>
	public void OnLongTap()
	{
		CharacterDetailScene.Show( MyCharacterData );
	}

	// しもべタップ
	public void OnTapShimobe()
	{
		ShimobeDetailDialog.Show( MyShimobeUnit.GetShimobeData(), null, ShimobeDetailDialog.ShowType.PickupShimobe, false );
	}

	// クリック
	public void OnClickShimobeDeckUnit()
	{
		Parent.OnClickShimobeDeckUnit( this );
	}

	// クリック
	public void OnClickShimobeUnit( ShimobeUnit iShimobeUnit )
	{
		Parent.OnClickShimobeUnit( iShimobeUnit );
	}

	// 選択の解除
	public void ResetSelect( bool iIsDeckUnit, bool iIsSelectDeckUnit, bool iIsShimobeUnit, bool iIsSelectShimobeUnit )
	{
		// Each pair works as "touch this target?" followed by "new state". For example, (true,
		// false, false, true) clears only this slot's frame and leaves the child as it is.
		if( iIsDeckUnit )
		{
			SetSelect( iIsSelectDeckUnit );
		}

		if( iIsShimobeUnit )
		{
			MyShimobeUnit.ResetSelect( iIsSelectShimobeUnit );
		}
	}

	// ゲッター
	public int GetIndex()
	{
		return Index;
	}

	public ShimobeUnit GetShimobeUnit()
	{
		return MyShimobeUnit;
	}

	public CharacterData GetCharacterData()
	{
		return MyCharacterData;
	}

	// 選択状態にするかどうか
	private void SetSelect( bool iValue )
	{
		// The frame is optional; a slot without one simply has no selection display.
		if( SelectedFrame != null )
		{
			SelectedFrame.gameObject.SetActive( iValue );
		}
	}
}
