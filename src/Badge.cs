/*
 * Count badge. ShowBadge hides itself for counts of zero or less and otherwise shows the count,
 * capped at MAX. ShowExcMark shows a yellow exclamation mark instead of a number.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バッジ。
/// </summary>
public class Badge : MonoBehaviour {
	[SerializeField] private GameObject messageBadgePlus;
	[SerializeField] private Text	 	messageBadgeText;
	
	/// <summary>Badgeの最大枚数</summary>
	private const int MAX = 99;

	private void AWake() {
		HideBadge();
	}
	
	/// <summary>
	/// バッジの表示
	/// </summary>
	/// <param name="iNum">バッジの枚数</param>
	public void ShowBadge(int iNum) {
        SetActive (iNum > 0);
        // Counts above 99 show as 99 with the plus marker on, so 150 shows "99" and the plus.
        messageBadgeText.text = "<color=#ffffff>" + (iNum <= MAX ? iNum.ToString() : MAX.ToString()) + "</color>";
		if (messageBadgePlus != null) 
		{
			messageBadgePlus.SetActive(iNum > MAX);
		}
	}

	public void ShowExcMark(){
		SetActive (true);
		messageBadgeText.text = "<color=#ffff00>！</color>";
	}

	public void SetActive(bool iValue) {
		gameObject.SetActive (iValue);
	}

	/// <summary>
	/// バッジを非表示にする。
	/// </summary>
	public void HideBadge() {
		SetActive (false);
	}

}
