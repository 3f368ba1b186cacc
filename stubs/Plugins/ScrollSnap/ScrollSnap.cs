// Stand-in for the uGUI ScrollSnap component (a scroll view that snaps page by page): plain, it
// keeps the page count and the current horizontal page. Nothing is drawn or dragged; MovePageH
// turns the page at once, within the pages given to Initialize.
using UnityEngine;

public class ScrollSnap : MonoBehaviour
{
	private int pageCount;

	/// <summary>
	/// The current horizontal page, 0 to the page count - 1.
	/// </summary>
	public int hIndex { get; private set; }

	public void Initialize(int pageCount, int index)
	{
		this.pageCount = pageCount;
		hIndex = Clamp(index);
	}

	public void MovePageH(int delta)
	{
		hIndex = Clamp(hIndex + delta);
	}

	private int Clamp(int index)
	{
		if (index >= pageCount)
		{
			index = pageCount - 1;
		}
		if (index < 0)
		{
			index = 0;
		}
		return index;
	}
}
