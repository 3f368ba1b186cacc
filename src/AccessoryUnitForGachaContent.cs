/*
 * Fills one list icon for an accessory. It stores the index and a callback, shows the rarity frame
 * and starts an async icon load. It calls the callback once when the load reports back, whether or
 * not the load succeeded.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccessoryUnitForGachaContent : MonoBehaviour {
	[SerializeField] private TextureLoader iconObj;
	[SerializeField] private Image Rare;
	[SerializeField] private Sprite[] RareSprites;

	private AccessoryMaster.ACCESSORY_DATA MyAccessoryData;
	private int Index;

	public OnInitialized OnInitializedDelegate{ get; private set; }
	public delegate void OnInitialized();

	public void InitializeForListIcon( int iIndex, AccessoryMaster.ACCESSORY_DATA iAccessoryData, OnInitialized iOnInitialized ){
		Index = iIndex;
		OnInitializedDelegate = iOnInitialized;
		this.InitializeAccessoryData(iAccessoryData);
	}

	public void InitializeAccessoryData( AccessoryMaster.ACCESSORY_DATA iAccessoryData ){

		MyAccessoryData = iAccessoryData;
		this.gameObject.SetActive( true );
		// With null data the object is active but nothing loads, so OnLoaded and the callback
		// never run.
		if(MyAccessoryData != null ){
			iconObj.gameObject.SetActive( true );
			Rare.gameObject.SetActive( true );

			// Rarity counts from 1 into RareSprites, so rarity 3 picks RareSprites[2]. Zero,
			// negative or too-large rarities keep whatever sprite was already set.
			if( MyAccessoryData.rarity > 0 && MyAccessoryData.rarity - 1 < RareSprites.Length ){
				Rare.sprite = RareSprites[ MyAccessoryData.rarity - 1 ];
				Rare.SetNativeSize();
			}

			string iconImageURL = SGUtils.GetIconResourceURL( 10, MyAccessoryData.Id );

			iconObj.LoadImage( iconImageURL, OnLoaded );
		}
	}

	private void OnLoaded( bool success, UnityEngine.Object obj ){
		iconObj.SetColor( Color.white );

		// The delegate is cleared after the call, so a second load callback does not report
		// initialization again.
		if(OnInitializedDelegate != null){
			OnInitializedDelegate();
			OnInitializedDelegate = null;
		}
	}

	public int GetIndex(){
		return Index;
	}
}
