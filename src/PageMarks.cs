/*
 * Highlights the current page's dot among serialized ImageSwitcher dots (image 1 on it, 0 on the
 * rest); an index past the end selects the first dot.
 */
using UnityEngine;

public class PageMarks : MonoBehaviour {
	public static PageMarks Instance;

	[SerializeField]
	ImageSwitcher[] Dots;
	public void Awake ()
	{
		Instance = this;
	}

	public void SetPage (int iPageIndex)
	{
		if (iPageIndex >= Dots.Length) {
			iPageIndex = 0;
		}
		
		for (int i = 0; i < Dots.Length; ++i) {
			Dots [i].ChangeImage (iPageIndex == i ? 1 : 0);
		}
	}
}
