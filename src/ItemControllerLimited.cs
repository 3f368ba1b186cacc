/*
 * Limits an InfiniteScroll to max rows: it sizes the content panel for max items, hides rows whose
 * index falls outside 0 to max-1, and sends in-range rows an UpdateItemP message.
 */
using UnityEngine;
using UnityEngine.UI;


using UnityEngine.EventSystems;

[RequireComponent(typeof(InfiniteScroll))]
public class ItemControllerLimited : UIBehaviour, IInfiniteScrollSetup
{
	[SerializeField, Range(1,999)] private int max = 30;

	public void OnPostSetupItems()
	{
		InfiniteScroll scroll = GetComponent<InfiniteScroll>();
		scroll.onUpdateItem.AddListener(OnUpdateItem);

		// 制限があるのでバウンス有効にしておけばよい
		GetComponentInParent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;
	}

	public void OnSetupScrollPanel()
	{
		InfiniteScroll scroll = GetComponent<InfiniteScroll>();

		RectTransform trans = GetComponent<RectTransform>();
		Vector2 size = trans.sizeDelta;

		if (scroll.direction == InfiniteScroll.Direction.vertical)
		{
			// For example ItemScale 100, max 30 and offset_ 20 give a length of 3020.
			size.y = scroll.ItemScale*max + scroll.offset_;
		}
		else
		{
			size.x = scroll.ItemScale*max + scroll.offset_;
		}

		trans.sizeDelta = size;
	}

	public void OnUpdateItem(InfiniteScroll parent, int itemCount, GameObject obj)
	{
		if (itemCount < 0 || itemCount >= max)
		{
			obj.SetActive(false);

			// 1個もアイテムがない場合はこのスクリプトを呼んでもUpdateItemが呼ばれないので
			// 先に初期化終了イベントを呼んでおく
			parent.DecWaitInitializeCount();
		}
		else
		{
			obj.SetActive(true);
			// Runs UpdateItemP on every component of obj itself that implements the interface;
			// children are not searched.
			ExecuteEvents.Execute<IInfiniteScrollBaseItemReceiveMessage>(obj, null, (recieveTarget,y) => { recieveTarget.UpdateItemP(parent, itemCount);} );
		}
	}

	public void SetMax(int iMax)
	{
		// Only the field changes; the panel length is recomputed only when OnSetupScrollPanel runs
		// again.
		max = iMax;
	}
}
