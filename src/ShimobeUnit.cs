/*
 * An icon cell for one shimobe, used on the list, deck and dungeon-confirm screens, showing level,
 * plus text, a rarity sprite, an icon texture and two selection frames. Every Initialize overload
 * funnels into the six-argument one, which resets both frames, stores the flags and calls
 * InitializeShimobeData. That method shows or hides the cell, greys it out when isUserData is
 * false, picks the rarity sprite and starts the icon load. OnLoaded then fires the completion
 * callback once. Taps are routed by whichever scene singleton exists, checked in the order
 * ShimobeListScene, DeckScene, DungeonConfirmScene.
 */
using UnityEngine;
using System;

public class ShimobeUnit : MonoBehaviour
{
	// 宣言
	[SerializeField]
	private TextureLoader iconObj;
	[SerializeField]
	private UnityEngine.UI.Text Level;
	[SerializeField]
	private UnityEngine.UI.Text Plus;
	[SerializeField]
	private UnityEngine.UI.Image Rare;
	[SerializeField]
	private GameObject SelectedFrame;
	[SerializeField]
	private GameObject SelectedInDeckFrame;
	[SerializeField]
	private GameObject Blank;

	/// <summary>
	/// The grey tint used for icon and rarity when the data's isUserData is false.
	/// </summary>
	private static Color DISABLE_COLOR = new Color( 0.4f, 0.4f, 0.4f, 1.0f );

	// delegate
	public OnInitialized OnInitializedDelegate
	{
		get;
		private set;
	}
	public delegate void OnInitialized();

	// メンバ変数
	private ShimobeData MyShimobeData;
	private ShimobeDeckUnit Parent;
	private int Index;
	private bool Clickable;
	private bool IsSelector;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="iShimobeData">しもべデータ</param>
	public void Initialize( ShimobeData iShimobeData, OnInitialized iOnInitialized, bool iClickable=true )
	{
		// Standalone use: index -1, no parent deck slot and not in selector mode.
		Initialize( -1, null, iShimobeData, iOnInitialized, iClickable, false );
	}
	public void InitializeForSelector( int iIndex, ShimobeData iShimobeData, OnInitialized iOnInitialized )
	{
		Initialize( iIndex, null, iShimobeData, iOnInitialized, true, true );
	}
	public void Initialize( int iIndex, ShimobeDeckUnit iParent, ShimobeData iShimobeData, OnInitialized iOnInitialized, bool iClickable=true, bool iIsSelector=false )
	{
		Index = iIndex;
		OnInitializedDelegate = iOnInitialized;
		Parent = iParent;
		// Both frames are cleared first so a recycled cell drops its previous selection;
		// InitializeShimobeData may turn them back on.
		ResetSelect( false );
		ResetSelectInDeck( false );
		Clickable = iClickable;
		IsSelector = iIsSelector;

		if( Blank != null ) Blank.SetActive( false );

		InitializeShimobeData( iShimobeData );
	}


	public void InitializeShimobeData( ShimobeData iShimobeData )
	{
		MyShimobeData = iShimobeData;

		// Null data hides the cell and reports completion synchronously, then clears the callback
		// so it cannot fire again.
		if( MyShimobeData == null )
		{
			gameObject.SetActive( false );

			// ロードが終わった時のイベントが空の時は、コールバックを呼ばない
			// 　→じゃないとコールバック待ちが無限になる
			if( OnInitializedDelegate != null )
			{
				OnInitializedDelegate();
				OnInitializedDelegate = null;
			}

			return;
		}
		else
		{
			gameObject.SetActive( true );
		}

		if( MyShimobeData.isUserData )
		{
			Level.text			= MyShimobeData.LevelStr;
			Plus.text			= MyShimobeData.PlusStr;
			iconObj.SetColor( Color.white );
			Rare.color = Color.white;
		}
		else
		{
			iconObj.SetColor( DISABLE_COLOR );
			Rare.color = DISABLE_COLOR;
			Level.text			= string.Empty;
			Plus.text			= string.Empty;
		}

		// レアリティ
		if( MyShimobeData.Rarity > 0 )
		{
			// The sprite table is indexed as row Rarity-1 and column DappiCount. For example,
			// Rarity 3 with DappiCount 1 uses RareSprites[2].Sprites[1], and anything out of range
			// falls back to [0][0]. A Rarity of 0 or below keeps the previous sprite.
			if( MyShimobeData.Rarity - 1 < SpriteResourceManager.Instance.RareSprites.Length &&
			   MyShimobeData.DappiCount < SpriteResourceManager.Instance.RareSprites[ MyShimobeData.Rarity - 1 ].Sprites.Length )
			{
				Rare.sprite = SpriteResourceManager.Instance.RareSprites[ MyShimobeData.Rarity - 1 ].Sprites[ MyShimobeData.DappiCount ];
			}
			else
			{
				Rare.sprite = SpriteResourceManager.Instance.RareSprites[ 0 ].Sprites[ 0 ];
			}
			Rare.SetNativeSize();
		}

		string iResourceName = MyShimobeData.ResourceName;

		if( gameObject.activeSelf )
		{
			iconObj.LoadImage( URLs.GetShimobeTextureURL( iResourceName, URLs.TEXTURE_SIZE.small ),
			                   OnLoaded );
		}
		else
		{
			OnLoaded( false, null );
		}

        if (SelectedFrame != null)
        {
            // When a selection frame exists, DeckScene.Instance must be present, because the frame
            // state is read from it by this cell's Index.
            SetSelected(DeckScene.Instance.GetIsSelected(Index));
        }

		RedrawSelectForDeck();
	}

	/// <summary>
	/// デッキ中なら、デッキ用の選択状態
	/// </summary>
	public void RedrawSelectForDeck()
	{
		// The frame is updated only when the cell has an in-deck frame.
		if( SelectedInDeckFrame != null ) SetSelectedInDeck( GetIsInDeck() );
	}
	private bool GetIsInDeck()
	{
		bool iIsInDeck = false;

		// The cell's shimobeId is compared with every entry of the deck returned by GetDeck(-1).
		// The scan continues after a match, and the result is false when this cell has no data.
		MyStatus.DeckData deckData = MyStatus.status.GetDeck( -1 );
		for( int i = 0; i < deckData.shimobeList.Count; i++ )
		{
			if( deckData.shimobeList[ i ] != null && MyShimobeData != null )
			{
				if( deckData.shimobeList[ i ].shimobeId == this.MyShimobeData.shimobeId )
				{
					iIsInDeck = true;
				}
			}
		}

		return iIsInDeck;
	}

	/// <summary>
	/// テクスチャ読み込み完了
	/// </summary>
	/// <param name="obj">アセット</param>
	private void OnLoaded( bool success, UnityEngine.Object obj )
	{
		// The tint is applied again once loading finishes, whether or not it succeeded: white for
		// user data, grey otherwise.
		if( MyShimobeData != null && MyShimobeData.isUserData )
		{
			iconObj.SetColor( Color.white );
		}
		else
		{
			iconObj.SetColor( DISABLE_COLOR );
		}

		if( OnInitializedDelegate != null )
		{
			OnInitializedDelegate();
			OnInitializedDelegate = null;
		}
	}

	/// <summary>
	/// クリック
	/// </summary>
	public void OnPressButton()
	{
		if (!IsSelector)
        {
            if (ShimobeListScene.Instance != null)
            {
                // The tapped data is recorded in the list scene before the mode decides between
                // opening details and opening the exp-stone screen.
                ShimobeListScene.Instance.SetSelectedShimobeData(MyShimobeData);

                // タップした時：一覧の時のみ詳細
                if (ShimobeListScene.Instance.GetShowType() == ShimobeListScene.ShowType.normal)
                {
                    // 所持していないしもべは表示しない
                    if (MyShimobeData.isUserData)
                    {
                        ShimobeDetailScene.ShowType iLocalShowType;

                        if (Clickable)
                        {
                            iLocalShowType = ShimobeDetailScene.ShowType.MyShimobe;
                        }
                        else
                        {
                            iLocalShowType = ShimobeDetailScene.ShowType.PickupShimobe;
                        }
                        ShimobeDetailScene.Show(MyShimobeData, null, iLocalShowType);
                    }
                }

                // タップした時：🍀強化の時
                else
                {
                    UseExpStoneScene.Show(false, (int)MyShimobeData.shimobeId);
                }
            }
            else if (DeckScene.Instance != null)
            {
                DeckScene.Instance.SetSelectedShimobeData(MyShimobeData);

                // A cell owned by a deck slot reports to that slot. A plain list cell reports to
                // DeckScene only if its shimobe is not already in the current deck.
                if (Parent != null)
                {
                    // まだデッキ未作成時
                    Parent.OnClickShimobeUnit(this);
                }
                else if (!GetIsInDeck())
                {
                    DeckScene.Instance.OnClickShimobeListShimobeUnit(this);
                }
            }
            else if (DungeonConfirmScene.Instance != null)
            {
                ShimobeDetailScene.ShowType iLocalShowType;

                // Clickable chooses between the MyShimobe and PickupShimobe views of the detail
                // scene.
                if (Clickable)
                {
                    iLocalShowType = ShimobeDetailScene.ShowType.MyShimobe;
                }
                else
                {
                    iLocalShowType = ShimobeDetailScene.ShowType.PickupShimobe;
                }
                ShimobeDetailScene.Show(MyShimobeData, null, iLocalShowType);
            }
        }
        else
        {
            // Selector mode always opens the exp-stone screen, whichever scene is active.
            UseExpStoneScene.Show(false, (int)MyShimobeData.shimobeId);
        }
	}

	public void OnPressButtonForShowDetail()
	{
		if( MyShimobeData != null )
		{
			ShimobeDetailDialog.Show( MyShimobeData, null, ShimobeDetailDialog.ShowType.PickupShimobe, false );
		}
	}

	/// <summary>
	/// ロングタップ
	/// </summary>
	public void OnLongPressButton()
	{
		if( !IsSelector )
		{
			if( ShimobeListScene.Instance != null )
			{
				ShimobeListScene.Instance.SetSelectedShimobeData( MyShimobeData );
			}
			else if( DeckScene.Instance != null )
			{
				DeckScene.Instance.SetSelectedShimobeData( MyShimobeData );
			}

			// タップした時：一覧の時のみ詳細
			if( MyShimobeData.isUserData )
			{
				// Details open in any scene except ShimobeListScene in a non-normal mode.
				if( ShimobeListScene.Instance == null || ShimobeListScene.Instance.GetShowType() == ShimobeListScene.ShowType.normal )
				{
					ShimobeDetailScene.ShowType iLocalShowType;
					if( Clickable ){
						iLocalShowType = ShimobeDetailScene.ShowType.MyShimobe;
					}else{
						iLocalShowType = ShimobeDetailScene.ShowType.PickupShimobe;
					}
					ShimobeDetailScene.Show( MyShimobeData, null, iLocalShowType );
				}
			}
		}
		else
		{
			if( ShimobeListScene.Instance != null )
			{
				ShimobeListScene.Instance.SetSelectedShimobeData( MyShimobeData );
			}

			UseExpStoneScene.Show( false, (int)MyShimobeData.shimobeId );
		}
	}

	// ゲッター
	public ShimobeData GetShimobeData()
	{
		return MyShimobeData;
	}
	public int GetShimobeId()
	{
		// Needs data to be present; there is no null check here.
		return ( int )MyShimobeData.shimobeId;
	}
	public int GetIndex()
	{
		return Index;
	}

	/// <summary>
	/// 選択状態の解除
	/// </summary>
	public void ResetSelect( bool iIsSelected )
	{
		// Despite the name, true marks the cell as selected and false clears it.
		SetSelected( iIsSelected );
	}

	/// <summary>
	/// 選択状態の解除
	/// </summary>
	public void ResetSelectInDeck( bool iIsSelected )
	{
		SetSelectedInDeck( iIsSelected );
	}

	/// <summary>
	/// 選択状態であることを示すフレームの表示めせ
	/// </summary>
	private void SetSelected( bool iFlag )
	{
		if( SelectedFrame != null )
		{
			SelectedFrame.gameObject.SetActive( iFlag );
		}
	}

	/// <summary>
	/// 選択状態であることを示すフレームの表示めせ
	/// </summary>
	private void SetSelectedInDeck( bool iFlag )
	{
		if( SelectedInDeckFrame != null )
		{
			SelectedInDeckFrame.gameObject.SetActive( iFlag );
        }
    }
}
