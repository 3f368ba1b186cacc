using UnityEngine;
using System;

/// <summary>
/// The event-info version of ShimobeUnitSimple. It initializes through the base class, then shows
/// either the Exist or the NotExist object, the rarity sprite and the event's experience bonus
/// rate.
/// </summary>
public class ShimobeUnitForEventInfo : ShimobeUnitSimple
{
	[SerializeField]
	private GameObject Exist;
	[SerializeField]
	private GameObject NotExist;

	[Serializable]
	public struct SpriteList
	{
		public Sprite[] Sprites;
	}

	[SerializeField]
	private UnityEngine.UI.Image Rare;
	[SerializeField]
	private UnityEngine.UI.Text BonusRate;

	[SerializeField]
	private SpriteList[] RareSprites;

	public void InitializeShimobeUnitForEventInfo( ShimobeData iShimobeData, EventDataMaster.SHIMOBEBONUS_DATA iShimobeBonusData, InfiniteScrollBaseItem.OnInitialized iOnInitialized )
	{
		this.InitializeByShimobeData( iShimobeData, iOnInitialized );

		this.Exist.SetActive( MyShimobeData != null );
		this.NotExist.SetActive( MyShimobeData == null );

		if( MyShimobeData != null )
		{
			if( MyShimobeData.Rarity - 1 < RareSprites.Length )
			{
				// Always takes the last sprite of the rarity row; for example, Rarity 2 with three
				// sprites uses RareSprites[1].Sprites[2]. A rarity beyond the table keeps the
				// previous sprite.
				Rare.sprite = RareSprites[ MyShimobeData.Rarity - 1 ].Sprites[ RareSprites[ MyShimobeData.Rarity - 1 ].Sprites.Length - 1 ];
				Rare.SetNativeSize();
			}

			// The bonus rate is shown in yellow rich text between the label words.
			this.BonusRate.text = "経験値<color=#FFFF00>" + iShimobeBonusData.bonusRate + "</color>倍";
		}
	}
}
