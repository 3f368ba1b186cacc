/*
 * Builds the booster row from SystemSettings.Parameters.BOOSTER_ITEMS, one BoosterItemUnit per
 * entry, and tracks which item ids are selected. Initialize destroys old children, resets the id
 * list and sets a countdown to the item count. Each unit's icon load calls OnInitializedOne, and
 * the caller's callback runs when the count reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterItems : MonoBehaviour
{
	public delegate void OnInitialized();

	public static BoosterItems Instance;

	public List<int> SelectedItemIds { get; private set; }
	public BoosterItemUnit SelectedItem { get; private set; }

	private BoosterItemUnit[] BoosterItemUnits;

	private OnInitialized OnInitializedDelegate;
	private int WaitInitializedCount = 0;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
	}


	/** Interface *****************************/
	public void Initialize(OnInitialized iOnInitialized)
	{
		OnInitializedDelegate = iOnInitialized;
		SelectedItemIds = new List<int>();

		// Clear
		SGUtils.DestroyChildren(gameObject);

		// Create
		SystemSettings.ITEM[] boosterItems = SystemSettings.Parameters.BOOSTER_ITEMS;
		// With zero booster items nothing ever decrements the count, so the caller's callback does
		// not run.
		WaitInitializedCount = boosterItems.Length;
		BoosterItemUnits = new BoosterItemUnit[boosterItems.Length];
		for (int i = 0; i < boosterItems.Length; i++)
		{
			GameObject ItemObject = Instantiate(Resources.Load("Prefabs/UI/Dungeon/BoosterItem")) as GameObject;
			
			// Initialize
			BoosterItemUnit Item = ItemObject.GetComponent<BoosterItemUnit>();
			Item.Initialize(transform, boosterItems[i], i, boosterItems.Length, OnInitializedOne, OnClicked);

			BoosterItemUnits[i] = Item;
		}
	}

	public void Reload(int iItemId)
	{
		for (int i = 0; i < BoosterItemUnits.Length; i++)
		{
			// Every unit whose item id matches is reloaded, not only the first.
			if (BoosterItemUnits[i].ItemData.id == iItemId)
			{
				BoosterItemUnits[i].Reload();
			}
		}
	}


	/** Event *****************************/
	// 選択状態が変化したとき
	private void OnClicked(BoosterItemUnit iItem, bool iIsSelected)
	{
		SelectedItem = iItem;
		
		if (iIsSelected)
		{
			// Ids are appended in selection order; a deselect removes only the first matching
			// entry.
			SelectedItemIds.Add(iItem.ItemData.id);
		}
		else
		{
			for (int i = 0; i < SelectedItemIds.Count; i++)
			{
				if (SelectedItemIds[i] == iItem.ItemData.id)
				{
					SelectedItemIds.RemoveAt(i);
					break;
				}
			}
		}
	}

	// アイテムの初期化が完了したとき
	private void OnInitializedOne()
	{
		WaitInitializedCount--;
		if (WaitInitializedCount == 0)
		{
			if (OnInitializedDelegate != null)
			{
				OnInitializedDelegate();
			}
		}
	}
}
