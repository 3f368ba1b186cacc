/*
 * Shows a rarity as a row of stars, with one star per rarity level and the rest of the row hidden.
 * When a dappi count is given, only part of the stars are filled and the others use the off
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class RareStarsUnit : MonoBehaviour
{
	[SerializeField] Image[] TargetStars;
	[SerializeField] Sprite[] RareSprites;
	[SerializeField] Sprite RareSpriteOff;

	// Initialize の iDappiCount に渡す値：シモベ以外は進化情報なし、シモベは進化前から
	public const int NORMAL = -1;
	public const int SHIMOBE = 0;
	
	public void Initialize(int iRare, int iDappiCount = -1)
	{
		// A rarity of zero or less hides the whole unit.
		if(iRare <= 0)
		{
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);

		if(iRare - 1 < RareSprites.Length)
		{
			//Full star thresholds.
			int RareDay = iRare;
			// Worked values: rarity 4 with dappi 1 fills 4 - 2 + 1 = 3 stars; rarity 2 with dappi
			// 0 fills 1 star; rarity 1 always fills 1 star.
			if (iDappiCount != -1) {
				if (iRare >= 2 && iRare <= 3) {
					RareDay = RareDay - 1 + iDappiCount;
				} else if (iRare > 3) {
					RareDay = RareDay - 2 + iDappiCount;
				}
			}
		
			// TargetStars needs at least iRare entries, because stars up to iRare are indexed
			// directly.
			for(int i = 0; i < iRare; ++i)
			{
				TargetStars[i].gameObject.SetActive(true);
				if(i < RareDay)
				{
					TargetStars[i].sprite = RareSprites[iRare - 1];
				}
				else
				{
					TargetStars[i].sprite = RareSpriteOff;
				}
			}
			
			for(int i = iRare; i < TargetStars.Length; ++i)
			{
				TargetStars[i].gameObject.SetActive(false);
			}
		}
	}
}
