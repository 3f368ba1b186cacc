// Stand-in for InfiniteScroll, the recycling uGUI scroll list (in the modified form that the game
// calls), written from its callers. It sits on the scroll view's content. Initialize makes
// instantateItemCount copies of the item prefab (itemBase; the scene data would give it, so whoever
// builds the scene sets it) under the content, lines them up (vertical: downwards, horizontal:
// rightwards, ItemScale apart after offset_) and hands each its position number through
// onUpdateItem; the IInfiniteScrollSetup controllers on the same object size the panel and add the
// listener. Items tell the list they are ready with DecWaitInitializeCount; once each has, the
// Initialize callback runs (never before the next frame). When the content is moved (by the scroll
// view, SetMItemBasePosX/Y or AdjustPositionY), the items that leave one end are moved to the other
// end with new numbers, once the list has finished initializing.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using PluginStandIns;

public class InfiniteScroll : UIBehaviour
{
	public delegate void OnInitialized();

	public enum Direction
	{
		vertical,
		horizontal
	}

	[System.Serializable]
	public class OnItemPositionChange : UnityEvent<InfiniteScroll, int, GameObject>
	{
	}

	/// <summary>
	/// The item prefab (or a template child of the content, hidden once the list is set up).
	/// </summary>
	public RectTransform itemBase;

	/// <summary>
	/// How many items are made; they are reused as the list scrolls.
	/// </summary>
	[SerializeField, Range(0, 30)] private int instantateItemCount = 9;

	public Direction direction = Direction.vertical;

	/// <summary>
	/// Space before the first item.
	/// </summary>
	public float offset_;

	public OnItemPositionChange onUpdateItem = new OnItemPositionChange();

	/// <summary>
	/// The items, in the order they stand in the list.
	/// </summary>
	[System.NonSerialized] public List<RectTransform> m_itemList = new List<RectTransform>();

	// The position number that each item of m_itemList shows.
	private readonly List<int> itemIndices = new List<int>();
	private bool isSetUp;
	private bool initializing;
	private int waitInitializeCount;
	private int initializeGeneration;
	private OnInitialized onInitialized;

	/// <summary>
	/// The size of one item along the list (the prefab's height, or width for a horizontal list).
	/// </summary>
	public float ItemScale
	{
		get
		{
			if (itemBase == null)
			{
				return 0f;
			}
			return direction == Direction.vertical ? itemBase.sizeDelta.y : itemBase.sizeDelta.x;
		}
	}

	private RectTransform Content
	{
		get { return GetComponent<RectTransform>(); }
	}

	// How far the content has been scrolled from its start.
	private float ScrollPosition
	{
		get
		{
			Vector2 position = Content.anchoredPosition;
			return direction == Direction.vertical ? position.y : -position.x;
		}
	}

	public void Initialize(OnInitialized onInitialized = null)
	{
		initializeGeneration++;
		this.onInitialized = onInitialized;
		IInfiniteScrollSetup[] setups = GetComponents<IInfiniteScrollSetup>();
		foreach (IInfiniteScrollSetup setup in setups)
		{
			setup.OnSetupScrollPanel();
		}
		if (m_itemList.Count != instantateItemCount)
		{
			DestroyItems();
			MakeItems();
		}
		if (!isSetUp)
		{
			isSetUp = true;
			foreach (IInfiniteScrollSetup setup in setups)
			{
				setup.OnPostSetupItems();
			}
		}

		initializing = true;
		waitInitializeCount = m_itemList.Count;
		int first = FirstIndexForPosition();
		for (int i = 0; i < m_itemList.Count; i++)
		{
			itemIndices[i] = first + i;
			UpdateItem(i);
		}
		if (initializing && waitInitializeCount <= 0)
		{
			FinishInitializeNextFrame();
		}
	}

	/// <summary>
	/// Called by each item (or its controller) when it has shown its position; the Initialize
	/// callback runs when all have.
	/// </summary>
	public void DecWaitInitializeCount()
	{
		waitInitializeCount--;
		if (initializing && waitInitializeCount <= 0)
		{
			FinishInitializeNextFrame();
		}
	}

	public void Clear()
	{
		initializeGeneration++;
		DestroyItems();
		initializing = false;
		onInitialized = null;
	}

	/// <summary>
	/// Sets how many items the next Initialize makes.
	/// </summary>
	public void SetItemCount(int count)
	{
		instantateItemCount = count;
	}

	/// <summary>
	/// The item now showing the position number given, or null if none does.
	/// </summary>
	public GameObject GetItemByIndex(int index)
	{
		for (int i = 0; i < m_itemList.Count; i++)
		{
			if (itemIndices[i] == index)
			{
				return m_itemList[i].gameObject;
			}
		}
		return null;
	}

	public float GetMItemBasePosX()
	{
		return Content.anchoredPosition.x;
	}

	public void SetMItemBasePosX(float x)
	{
		RectTransform content = Content;
		Vector2 position = content.anchoredPosition;
		position.x = x;
		content.anchoredPosition = position;
	}

	public float GetMItemBasePosY()
	{
		return Content.anchoredPosition.y;
	}

	public void SetMItemBasePosY(float y)
	{
		RectTransform content = Content;
		Vector2 position = content.anchoredPosition;
		position.y = y;
		content.anchoredPosition = position;
	}

	/// <summary>
	/// Scrolls a vertical list so that the item with the position number given is at the top.
	/// </summary>
	public void AdjustPositionY(int index)
	{
		SetMItemBasePosY(ItemScale * Mathf.Max(0, index));
	}

	private void Update()
	{
		if (initializing || m_itemList.Count == 0 || ItemScale <= 0f)
		{
			return;
		}
		int first = FirstIndexForPosition();
		int count = m_itemList.Count;
		int shift = first - itemIndices[0];
		if (shift == 0)
		{
			return;
		}
		if (shift >= count || -shift >= count)
		{
			// Jumped further than the list is long: every item gets a new position.
			for (int i = 0; i < count; i++)
			{
				itemIndices[i] = first + i;
				UpdateItem(i);
			}
			return;
		}
		while (shift > 0)
		{
			// The first item goes to the end.
			RectTransform item = m_itemList[0];
			m_itemList.RemoveAt(0);
			itemIndices.RemoveAt(0);
			m_itemList.Add(item);
			itemIndices.Add(itemIndices[count - 2] + 1);
			UpdateItem(count - 1);
			shift--;
		}
		while (shift < 0)
		{
			// The last item goes to the front.
			RectTransform item = m_itemList[count - 1];
			m_itemList.RemoveAt(count - 1);
			itemIndices.RemoveAt(count - 1);
			m_itemList.Insert(0, item);
			itemIndices.Insert(0, itemIndices[0] - 1);
			UpdateItem(0);
			shift++;
		}
	}

	private int FirstIndexForPosition()
	{
		float scale = ItemScale;
		if (scale <= 0f)
		{
			return 0;
		}
		return Mathf.FloorToInt(ScrollPosition / scale);
	}

	protected override void Awake()
	{
		// A template standing in the content is not itself an item: it stays hidden from the start, as in the scene data.
		if (itemBase != null && itemBase.parent == transform)
		{
			itemBase.gameObject.SetActive(false);
		}
	}

	private void MakeItems()
	{
		if (itemBase == null)
		{
			return;
		}
		if (itemBase.parent == transform)
		{
			// A template standing in the content is not itself an item.
			itemBase.gameObject.SetActive(false);
		}
		for (int i = 0; i < instantateItemCount; i++)
		{
			RectTransform item = Instantiate(itemBase);
			item.SetParent(transform, false);
			item.gameObject.SetActive(true);
			m_itemList.Add(item);
			itemIndices.Add(i);
		}
	}

	private void DestroyItems()
	{
		foreach (RectTransform item in m_itemList)
		{
			if (item != null)
			{
				Destroy(item.gameObject);
			}
		}
		m_itemList.Clear();
		itemIndices.Clear();
	}

	// Puts the item at its position and hands the position to the listeners.
	private void UpdateItem(int listIndex)
	{
		RectTransform item = m_itemList[listIndex];
		int index = itemIndices[listIndex];
		float along = offset_ + ItemScale * index;
		if (direction == Direction.vertical)
		{
			item.anchoredPosition = new Vector2(item.anchoredPosition.x, -along);
		}
		else
		{
			item.anchoredPosition = new Vector2(along, item.anchoredPosition.y);
		}
		onUpdateItem.Invoke(this, index, item.gameObject);
	}

	private void FinishInitializeNextFrame()
	{
		initializing = false;
		int generation = initializeGeneration;
		OnInitialized callback = onInitialized;
		onInitialized = null;
		if (callback == null)
		{
			return;
		}
		NextFrame.Run(() =>
		{
			// A later Initialize or Clear replaces this one.
			if (generation == initializeGeneration && this != null)
			{
				callback();
			}
		});
	}
}
