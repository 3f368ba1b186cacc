/*
 * Draws an integer with one Image per digit from a ten-sprite set, laid out left to right, and
 * hides unused slots. It can also shift itself right to center shorter numbers. GetEdgePosX
 * returns the right edge of the last visible digit.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageNum : MonoBehaviour {
	public Image[] numImages;

	private float baseX  	= 0;

	public int digit;

	public void Initialize(Sprite[] iSprites, int iNum, bool isAdjust = false) {

		// baseX is read only on the first call, so later shifts start from the original position.
		// A starting x of exactly 0 is read again on each call.
		if (baseX == 0) {
			baseX = this.gameObject.transform.localPosition.x; 
		}

		// Counts characters: 123 gives 3.
		digit	= iNum.ToString().Length;

		int i;
		int c;

		for (i = 0; i < numImages.Length; i++) {
			if( i > digit-1){
				numImages[i].gameObject.SetActive( false );
			}else{
				c = int.Parse( iNum.ToString()[digit-i-1].ToString() );
				numImages[i].gameObject.SetActive( true );
				numImages[digit-i-1].sprite = iSprites[c];
				numImages[digit-i-1].SetNativeSize();
				// Slot i is placed at i times its own preferred width, so 20-px digits sit at 0,
				// 20 and 40.
				numImages[i].gameObject.transform.localPosition = new Vector3(i * numImages[i].preferredWidth, 0f, 0f);
			}

		}
	
		int num;
		int pos;
		if (isAdjust) {
			num		= numImages.Length;
			if (num > digit) {
				// Shifts right by half a digit width per unused slot. For example, 5 slots, 3
				// digits and 20-px digits move it 20 from baseX.
				pos = num - digit;
				this.gameObject.transform.localPosition = new Vector3(baseX + (numImages[0].preferredWidth / 2) * pos,
				                                                      this.gameObject.transform.localPosition.y,
				                                                      this.gameObject.transform.localPosition.z);
			}
		}
	}

	// 画像の右端のX座標を取得
	public float GetEdgePosX(){
		float xPos = 0.0f;
		if (this.gameObject.GetComponent<RectTransform>() != null) {
			var pos = this.gameObject.GetComponent<RectTransform>().anchoredPosition;
			xPos = pos.x;
			// Falls back to slot 0 when no digit is active.
			int maxIndex = 0;
			for (int i = 0; i < numImages.Length; i++) {
				if (numImages[i].gameObject.activeSelf) {
					maxIndex = i;
				}
			}
			xPos += numImages[maxIndex].rectTransform.anchoredPosition.x + numImages[maxIndex].rectTransform.sizeDelta.x;
		}
		return xPos;
	}
}
