/*
 * Hooks into an InfiniteScroll after item setup, lets the scroll view move without bounds, and
 * forwards each update to the Item component found under the row object.
 */
using UnityEngine;
using UnityEngine.UI;


using UnityEngine.EventSystems;

[RequireComponent(typeof(InfiniteScroll))]
public class ItemControllerInfinite : UIBehaviour, IInfiniteScrollSetup
{
	public void OnPostSetupItems()
	{
		GetComponent<InfiniteScroll>().onUpdateItem.AddListener(OnUpdateItem);

		// 基本伸びしろがないので、バウンス無効化
		GetComponentInParent<ScrollRect>().movementType = ScrollRect.MovementType.Unrestricted;
	}

	public void OnSetupScrollPanel() {}

	public void OnUpdateItem(InfiniteScroll parent, int itemCount, GameObject obj)
	{
		Item item = obj.GetComponentInChildren<Item>();
		item.UpdateItem(parent, itemCount);
	}
}
