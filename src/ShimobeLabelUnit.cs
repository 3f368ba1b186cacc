/*
 * A label row for one shimobe that shows a base image coloured by type, the name, rarity stars and
 * a small icon texture. Completion of the icon load fires the stored callback once. The
 * four-argument overload also shows RebirghFrame when the given index equals another data's
 * DappiCount.
 */
using UnityEngine;
using System;

public class ShimobeLabelUnit : MonoBehaviour
{
	// 宣言
	[SerializeField]
	private TextureLoader iconObj;
	[SerializeField]
	private UnityEngine.UI.Text ShimobeName;
	[SerializeField]
	private ImageSwitcher BaseImage;
	[SerializeField]
	private RareStarsUnit RareStarsUnit;
	[SerializeField]
	private GameObject RebirghFrame;

	// delegate
	public OnInitialized OnInitializedDelegate
	{
		get;
		private set;
	}
	public delegate void OnInitialized();

	// メンバ変数
	private ShimobeData DappiShimobeData;
	private int Index;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="iShimobeData">しもべデータ</param>
	public void Initialize( ShimobeData iShimobeData,  OnInitialized iOnInitialized )
	{
		DappiShimobeData = iShimobeData;
		OnInitializedDelegate = iOnInitialized;

		// With null data nothing is drawn and no load starts, so OnLoaded never runs and the
		// stored callback is not invoked.
		if( DappiShimobeData == null ) return;

		// 絵の属性で色を変える
		BaseImage.ChangeImage( iShimobeData.ShimobeType );

		ShimobeName.text = DappiShimobeData.Name;

		this.RareStarsUnit.Initialize( DappiShimobeData.Rarity, DappiShimobeData.DappiCount );

		// Hidden by default; the indexed overload may turn it on after this call returns.
		RebirghFrame.SetActive( false );

		string iResourceName = DappiShimobeData.ResourceName;
		iconObj.LoadImage( URLs.GetShimobeTextureURL( iResourceName, URLs.TEXTURE_SIZE.small ),
		OnLoaded );
	}

	public void Initialize( int iIndex, ShimobeData iMyShimboeData, ShimobeData iShimobeData, OnInitialized iOnInitialized )
	{
		this.Initialize( iShimobeData, iOnInitialized );

		// For example, iIndex 2 with iMyShimboeData.DappiCount 2 shows the frame. iMyShimboeData
		// must be non-null here.
		RebirghFrame.SetActive( iIndex == iMyShimboeData.DappiCount );
	}

	/// <summary>
	/// テクスチャ読み込み完了
	/// </summary>
	/// <param name="obj">アセット</param>
	private void OnLoaded( bool success, UnityEngine.Object obj )
	{
		if( OnInitializedDelegate != null )
		{
			OnInitializedDelegate();
			// Cleared after firing, so a repeated load completion cannot notify the waiter twice.
			OnInitializedDelegate = null;
		}
	}
}
