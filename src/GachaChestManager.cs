/*
 * Builds one chest object per reward under a shared parent and relays each chest's callbacks to
 * the caller. WaitCount is set to the chest count by Initialize and again by Show, and is shared
 * by the initialized and move-complete relays. Each relay decrements it, so the caller's callback
 * fires once the last chest reports. Chests then move to the center one at a time, driven by
 * MoveToCenterIndex through StartMoveToCenter and repeated NextStartMoveToCenter calls, until the
 * complete-all callback fires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaChestManager : MonoBehaviour
{
	public delegate void OnInitialized();

	public delegate void OnMoveComplete();

	public delegate void OnShownItem();

	public delegate void OnCompleteAll();

	public delegate void OnBackToTop();

	public static GachaChestManager Instance;

	[SerializeField]
	private GameObject AttachGachaChest;

	private List<GachaChest> GachaChests;

	private int WaitCount;

	private OnInitialized OnInitializedDelegate;

	private OnMoveComplete OnMoveCompleteDelegate;

	private OnShownItem OnShownItemDelegate;

	private OnCompleteAll OnCompleteAllDelegate;

	private OnBackToTop OnBackToTopDelegate;

	private int MoveToCenterIndex;

	private void Awake()
	{
		Instance = this;
		GachaChests = new List<GachaChest>();
		Hide();
	}

	public void Initialize(List<Reward> iRewards, OnInitialized iOnInitialized, OnMoveComplete iOnMoveComplete, OnShownItem iOnShownItem, OnCompleteAll iOnCompleteAll, OnBackToTop iOnBackToTop)
	{
		// Example: with 3 rewards, the third initialized callback takes this to 0 and raises the
		// caller's callback.
		WaitCount = iRewards.Count;
		OnInitializedDelegate = iOnInitialized;
		OnMoveCompleteDelegate = iOnMoveComplete;
		OnShownItemDelegate = iOnShownItem;
		OnCompleteAllDelegate = iOnCompleteAll;
		OnBackToTopDelegate = iOnBackToTop;
		GachaChests.Clear();
		for (int i = 0; i < iRewards.Count; i++)
		{
			// Each chest gets its index, the total count and the manager's relay methods, not the
			// caller's delegates.
			GachaChests.Add(GachaChest.Initialize(AttachGachaChest, iRewards[i], i, iRewards.Count, OnInitializedGachaChest, OnMoveCompleteGachaChest, OnShownItemGachaChest, OnBackToTopGachaChest));
		}
	}

	public void FinalizeGachaChestManager()
	{
		SGUtils.DestroyChildren(AttachGachaChest);
	}

	public void Show()
	{
		WaitCount = GachaChests.Count;
		for (int i = 0; i < GachaChests.Count; i++)
		{
			GachaChests[i].Show();
		}
	}

	private void OnInitializedGachaChest()
	{
		WaitCount--;
		// Because the test is <=, any callback arriving after the count reaches zero fires the
		// delegate again.
		if (WaitCount <= 0 && OnInitializedDelegate != null)
		{
			OnInitializedDelegate();
		}
	}

	private void OnMoveCompleteGachaChest()
	{
		WaitCount--;
		if (WaitCount <= 0 && OnMoveCompleteDelegate != null)
		{
			OnMoveCompleteDelegate();
		}
	}

	private void OnShownItemGachaChest()
	{
		if (OnShownItemDelegate != null)
		{
			OnShownItemDelegate();
		}
	}

	private void OnBackToTopGachaChest()
	{
		if (OnBackToTopDelegate != null)
		{
			OnBackToTopDelegate();
		}
	}

	public void StartMoveToCenter()
	{
		MoveToCenterIndex = 0;
		StartMoveToCenterOne();
	}

	public void NextStartMoveToCenter()
	{
		MoveToCenterIndex++;
		// Example: with 3 chests, indices 1 and 2 start the next move, and the third call reaches
		// 3 and raises complete-all.
		if (MoveToCenterIndex >= GachaChests.Count)
		{
			if (OnCompleteAllDelegate != null)
			{
				OnCompleteAllDelegate();
			}
		}
		else
		{
			StartMoveToCenterOne();
		}
	}

	public bool GetIsMoveToCenter()
	{
		bool isMoving = false;
		for (int i = 0; i < GachaChests.Count; i++)
		{
			// Once one chest reports moving, the || skips querying the rest.
			isMoving = isMoving || GachaChests[i].GetIsMoveToCenter();
		}
		return isMoving;
	}

	public void StartBackToTop()
	{
		if (MoveToCenterIndex >= 0 && GachaChests.Count > MoveToCenterIndex)
		{
			GachaChests[MoveToCenterIndex].MoveToTopForComplete();
		}
	}

	private void StartMoveToCenterOne()
	{
		// With an empty chest list, the call from StartMoveToCenter indexes past the end.
		GachaChests[MoveToCenterIndex].MoveToCenter();
	}

	public void Hide()
	{
	}

	public void SkipAll()
	{
		// Setting the index to Count makes StartBackToTop do nothing.
		MoveToCenterIndex = GachaChests.Count;
		for (int i = 0; i < GachaChests.Count; i++)
		{
			GachaChests[i].Skip();
		}
	}
}
