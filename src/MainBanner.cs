/*
 * Runs the main banner carousel. RefreshBanners rebuilds one BannerUnit per banner inside a
 * looping draggable container and reports once every banner has loaded. Update advances a page
 * every AUTO_MOVE_TIME ms while nothing is moving. While a drag or page move is under way, Update
 * repositions the units every frame instead, until OnCompleteMove clears the flag and restarts the
 * timer.
 */
using UnityEngine;
using System.Collections.Generic;


public class MainBanner : MonoBehaviour {
	public delegate void OnInitializedMainBanner();

	public static MainBanner Instance;

	/// <summary>
	/// The delay is in milliseconds, compared against APIBase epoch milliseconds, so it is 6
	/// seconds.
	/// </summary>
	private const int AUTO_MOVE_TIME = 6000;


	[SerializeField]
	private SGButton LButton;
	[SerializeField]
	private SGButton RButton;

	[SerializeField]
	private DraggableContentLoop TargetDraggableContentLoop;

	private OnInitializedMainBanner OnInitializedMainBannerDelegate;

	private List<BannerUnit> BannerUnits;

	private bool Initialized;
	private int WaitInitializeCount;
	private bool IsMove;

	private long NextMovetime;

	private void Start() {
		Instance = this;
		Initialized = false;
		WaitInitializeCount = 0;
		NextMovetime = APIBase.GetEpochMills () + AUTO_MOVE_TIME;
		IsMove = false;
	}

	private void Update() {
		// While moving, the auto-advance timer is not checked at all.
		if (IsMove) {
			UpdateBannerPositions ();
			return;
		}

		if (APIBase.GetEpochMills () > NextMovetime) {
			NextMovetime = APIBase.GetEpochMills () + AUTO_MOVE_TIME;

			MoveBanner (1, false);
		}
	}

	private void UpdateBannerPositions() {
		int index = TargetDraggableContentLoop.index;

		if (BannerData.bannerDataList != null) {

			// Places every banner, starting one slot before the current index. With 4 banners and
			// index 5, mod is 1, so units 0, 1, 2 and 3 go to position indices 4, 5, 6 and 7. Only
			// unit 1, at i == 0, gets SetTextureSize(true).
			int mod = GetMod(index, BannerData.bannerDataList.Count);

			for(int i = -1; i < BannerData.bannerDataList.Count - 1; i++) {
				int tmpMod = mod + i;
				tmpMod = GetArrayIndex(tmpMod, BannerData.bannerDataList.Count);
				// Skips indices that have no unit yet, which happens when the data list is longer
				// than the unit list.
				if (tmpMod < BannerUnits.Count) {
					BannerUnits[tmpMod].SetPosByPosIndex (index + i);
					BannerUnits[tmpMod].SetTextureSize(i==0);
				}
			}

		}
	}

	public void InitializeForActive() {
		UpdateBannerPositions ();
	}

	public void RefreshBanners(OnInitializedMainBanner iOnInitializedMainBanner) {
		OnInitializedMainBannerDelegate = iOnInitializedMainBanner;
		// Every banner is counted before any unit is created. With an empty list,
		// DecWaitInitializeCount(0) leaves the count at 0, which is enough to finish.
		IncWaitInitializeCount (BannerData.bannerDataList.Count);

		SGUtils.DestroyChildren (TargetDraggableContentLoop.gameObject);
		TargetDraggableContentLoop.Initialize (0, BannerData.bannerDataList.Count, 430f, OnDragBanner, OnEndDragBanner, OnCompleteMove);
		BannerUnits = new List<BannerUnit> ();
		for (int i = 0; i < BannerData.bannerDataList.Count; i++) {
			BannerUnits.Add (BannerUnit.Initialize (TargetDraggableContentLoop.gameObject, i, OnInitializedBannerUnit));
		}
		UpdateBannerPositions ();
		if (BannerData.bannerDataList.Count == 0) {
			DecWaitInitializeCount (0);
		}
	}

	private void OnCompleteMove() {
		IsMove = false;
		NextMovetime = APIBase.GetEpochMills () + AUTO_MOVE_TIME;
	}

	private void OnInitializedBannerUnit() {
		DecWaitInitializeCount ();
	}

	private void OnDragBanner(float iOffset) {
		IsMove = true;
	}

	private void OnEndDragBanner(float iOffset) {
	}

	/// <summary>
	/// Returns 0 for a size of 0 or less; otherwise the result takes the sign of the value, so -5
	/// with size 4 gives -1.
	/// </summary>
	private int GetMod(int iValue, int iSize) {
		if (iSize <= 0) {
			return 0;
		}
		if (iValue >= 0) {
			return iValue % iSize;
		}
		return -((-iValue) % iSize);
	}

	/// <summary>
	/// Wraps an index into the range 0 to length-1; for example, -1 with length 4 gives 3.
	/// </summary>
	private int GetArrayIndex(int iIndex, int iLength) {
		while (iIndex < 0) {
			iIndex += iLength;
		}
		while(iIndex >= iLength) {
			iIndex -= iLength;
		}
		return iIndex;
	}

	/* 以下ボタン */
	public void OnPressBannerLeft() {
		MoveBanner (-1, true);
	}

	public void OnPressBannerRight() {
		MoveBanner (1, true);
	}

	private void MoveBanner(int iIndex, bool iIsPlaySE) {
		IsMove = true;

		TargetDraggableContentLoop.MovePageH(iIndex, iIsPlaySE);
	}

	/* 初期化系 */
	public void IncWaitInitializeCount(int iAdd = 1) {
		// Counting stops once Initialized is set. Only Start resets it, so later RefreshBanners
		// calls neither count nor call their delegate.
		if (!Initialized) {
			WaitInitializeCount += iAdd;
		}
	}
	public void DecWaitInitializeCount(int iDec = 1) {
		if (!Initialized) {
			WaitInitializeCount -= iDec;
			// The first time the count reaches zero or below, it marks the banner initialized and
			// calls the stored delegate once.
			if (WaitInitializeCount <= 0) {
				Initialized = true;
				if (OnInitializedMainBannerDelegate != null) {
					OnInitializedMainBannerDelegate ();
				}
			}
		}
	}
}
