/*
 * Base for scroll list entries that counts pending initialisation steps and calls
 * OnInitializedDelegate once the count drops to zero or below.
 */
using UnityEngine;
using UnityEngine.UI;


using UnityEngine.EventSystems;

public class InfiniteScrollBaseItem : UIBehaviour, IEventSystemHandler, IInfiniteScrollBaseItemReceiveMessage
{
	public int index;

	// 初期化終了ディレゲート
	public OnInitialized OnInitializedDelegate;
	public delegate void OnInitialized();
	public int waitInitializeCount { get; private set; }

	public void UpdateItemP(InfiniteScroll parent, int count)
	{
		// Reset before the virtual UpdateItem so increments left from an earlier refresh do not
		// delay this one.
		waitInitializeCount = 0;
		UpdateItem(parent, count);
	}

	public virtual void UpdateItem(InfiniteScroll parent, int count) {}

	/// <summary>
	/// 初期化待ちインクリメント(SetActiveを連続で使用した際の初期化タイミングが狂うのを防ぐ)
	/// 初期化開始時にインクリメントし、終了時にデクリメントする
	/// </summary>
	public void IncWaitInitializeCount(int iCount = 1)
	{
		waitInitializeCount += iCount;
	}

	/// <summary>
	/// 初期化待ちデクリメント
	/// 初期化開始時にインクリメントし、終了時にデクリメントする
	/// </summary>
	public void DecWaitInitializeCount(int iCount = 1)
	{
		waitInitializeCount -= iCount;
		// Fires then clears, so Inc(2), Dec, Dec calls it on the second Dec only; further Decs
		// stay silent until a new delegate is set.
		if (waitInitializeCount <= 0 && OnInitializedDelegate != null)
		{
			OnInitializedDelegate();
			OnInitializedDelegate = null;
		}
	}

	public int GetIndex()
	{
		return index;
	}
}
