/*
 * Fills a list row with its one-based number and alternates between two background colours.
 */
using UnityEngine;
using UnityEngine.UI;


using UnityEngine.EventSystems;

public class Item :  UIBehaviour
{
	[SerializeField]
	private Text uiText;

	[SerializeField]
	private Image uiBackground;

	[SerializeField]
	private Image uiIcon;

	private readonly Color[] colors = new Color[]{
		new Color(1f, 1f, 1f, 1f),
		new Color(0.9f, 0.9f, 1.0f, 1f)
	};

	public void UpdateItem(InfiniteScroll parent, int count)
	{
		uiText.text = (count+1).ToString("00");
		// Abs keeps negative counts in range: count -3 gives index 1, count 4 gives index 0.
		uiBackground.color = colors[Mathf.Abs(count)%colors.Length];
	}
}
