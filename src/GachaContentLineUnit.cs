/*
 * Fills one scroll row with up to five icons from the scene's content list and hides slots past
 * the list's end. It counts pending icon initializations so the parent scroll is told when each
 * one finishes.
 */
using UnityEngine;

public class GachaContentLineUnit : InfiniteScrollBaseItem
{
	public ShimobeUnit[] item;

	public override void UpdateItem(InfiniteScroll parent, int count)
	{
		OnInitializedDelegate = parent.DecWaitInitializeCount;
		for (int i = 0; i < item.Length; i++)
		{
			// Example: row 2, slot 3 reads entry 13.
			if (count * 5 + i < GachaContentScene.Instance.ContentList.Count)
			{
				IncWaitInitializeCount(1);
				item[i].gameObject.SetActive(true);
				ShimobeData shimobeData = new ShimobeData();
				shimobeData.Init((int)GachaContentScene.Instance.ContentList[count * 5 + i].shimobeId, 0L, 0, 0, null);
				item[i].Initialize(i, null, shimobeData, OnInitializedIcon, false, false);
			}
			else
			{
				item[i].gameObject.SetActive(false);
			}
		}
	}

	private void OnInitializedIcon()
	{
		DecWaitInitializeCount(1);
	}
}
