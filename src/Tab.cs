/*
 * Keeps one TabItem of a group switched on and reports each selection to a delegate. Once the
 * delegate has received a report, later selections can first slide TargetMoveObject out to x
 * -1280. The caller then brings it back with ShowTargetMoveObject, which slides it in from x 1280.
 * The delegate's second argument is true only on the first report after setup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Tab : MonoBehaviour {
	public delegate void OnSelectedTab(int iIndex, bool iIsInitializedChange);
	[SerializeField]
	private TabItem[] TabItems;

	[SerializeField]
	private int DefaultTabIndex;

	private OnSelectedTab OnSelectedTabDelegate;

	private bool IsInitialized = false;

	private bool IsWithAnimation;

	private GameObject TargetMoveObject;

	private int SelectedTabIndex;

	private bool IsChagned;

	private bool IsInitializedChange = true;

	void Start() {
		Initialize();
	}

	void OnDestroy() {
		OnSelectedTabDelegate = null;
		TabItems = null;
	}

	/// <summary>
	/// The IsInitialized guard lets both Start and the public Initialize call this, while the items
	/// are set up only once.
	/// </summary>
	private void Initialize() {
		if(!IsInitialized) {
			IsInitialized = true;
			IsInitializedChange = true;

			for(int i = 0; i < TabItems.Length; ++i) {
				TabItems[i].Initialize(i, i == DefaultTabIndex, OnClickedTab);
			}
		}
	}

	/**
		iOnSelectedTab		タブが押されたときのイベント
		iDefaultTabIndex	初期で選択されるインデックス (-1で変更しない)
		iIsWithAnimation	平行移動あり
		iTargetMoveObject	平行移動させるオブジェクト
	 **/

	public void Initialize(OnSelectedTab iOnSelectedTab, int iDefaultTabIndex = -1, bool iIsWithAnimation = true, GameObject iTargetMoveObject = null) {
		Initialize();

		IsWithAnimation = iIsWithAnimation;
		OnSelectedTabDelegate = iOnSelectedTab;
		TargetMoveObject = iTargetMoveObject;
		// -1 keeps the serialized DefaultTabIndex.
		if(iDefaultTabIndex != -1) {
			DefaultTabIndex = iDefaultTabIndex;
		}

		// Reports the starting tab right away. IsInitializedChange is still true, so this first
		// report skips the slide.
		OnClickedTab(DefaultTabIndex, true);
	}

	public void ShowTargetMoveObject(Action iOnCompleteShow = null) {
		if(IsWithAnimation && TargetMoveObject != null) {
			TargetMoveObject.transform.localPosition = new Vector3(1280, TargetMoveObject.transform.localPosition.y, 0);

			LeanTween.moveLocalX(TargetMoveObject, 0, 0.2f).setEase(LeanTweenType.easeOutQuint).setOnComplete(iOnCompleteShow);
		}
	}

	public int GetSelectedTabIndex() {
		return SelectedTabIndex;
	}

	private void OnClickedTab(int iIndex, bool iIsChanged) {
		SelectedTabIndex = iIndex;
		IsChagned = iIsChanged;

		for(int i = 0; i < TabItems.Length; ++i) {
				TabItems[i].SetOnOff(iIndex == i);
		}

		// While IsInitializedChange is true, which covers the first report, the delegate is called
		// at once.
		if(!IsInitializedChange && IsWithAnimation && TargetMoveObject != null) {
			LeanTween.moveLocalX(TargetMoveObject, -1280, 0.1f).setOnComplete(OnCompleteHide);
		}
		else {
			OnCompleteHide();
		}
	}

	private void OnCompleteHide() {
		if(OnSelectedTabDelegate != null) {
			OnSelectedTabDelegate(SelectedTabIndex, IsInitializedChange);
			// The first-report flag is cleared only when a delegate exists. A selection with no
			// listener therefore does not consume it.
			IsInitializedChange = false;
		}
	}
}
