/*
 * Records every SpriteRenderer below this object, inactive ones included, with the sorting order
 * it had at Awake, so the whole group can be shifted by one offset or moved to one sorting layer
 * together.
 */
using UnityEngine;

public class SortingLayerGroup : MonoBehaviour
{
	private Data[] ChildrenData;

	private void Awake()
	{
		SpriteRenderer[] iRenderers = gameObject.transform.GetComponentsInChildren<SpriteRenderer>(true);
		ChildrenData = new Data[iRenderers.Length];

		for (int nI = 0; nI < iRenderers.Length; nI++)
		{
			ChildrenData[nI] = new Data(iRenderers[nI]);
		}
	}

	public void SetSortingOrder(int iOrder)
	{
		for (int nI = 0; nI < ChildrenData.Length; nI++)
		{
			// The offset is added to the recorded base rather than to the current order, so calls
			// don't stack: a base of 3 with offset 5 gives 8, and a later offset of 2 gives 5, not
			// 10.
			ChildrenData[nI].Target.sortingOrder = ChildrenData[nI].DefaultSortingOrder + iOrder;
		}
	}

	public void SetSortingLayerName(string iSortingLayerName)
	{
		for (int nI = 0; nI < ChildrenData.Length; nI++)
		{
			ChildrenData[nI].Target.sortingLayerName = iSortingLayerName;
		}
	}

	private struct Data
	{
		public SpriteRenderer Target;
		public int DefaultSortingOrder;

		public Data(SpriteRenderer iSpriteRenderer)
		{
			Target = iSpriteRenderer;
			DefaultSortingOrder = iSpriteRenderer.sortingOrder;
		}
	}
}
