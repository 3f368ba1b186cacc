/*
 * Shows one tab as either its On or its Off object. A click on a tab that is off reports its index
 * to the owning Tab. A click on a tab that is already on is ignored. The item does not switch
 * itself on; Tab does that through SetOnOff.
 */
using UnityEngine;

public class TabItem : MonoBehaviour {
	public delegate void OnChanged(int iIndex, bool iIsChanged);

	[SerializeField]
	private GameObject OffUnit;

	[SerializeField]
	private GameObject OnUnit;

	private OnChanged OnChangedDelegate;

	private int Index;

	private bool IsOn;

	public void Initialize(int iIndex, bool iIsOn, OnChanged iOnChanged) {
		Index = iIndex;
		SetOnOff(iIsOn);
		OnChangedDelegate = iOnChanged;
	}

	void OnDestroy() {
		OnChangedDelegate = null;
	}

	public void SetOnOff(bool iIsOn) {
		IsOn = iIsOn;

		OnUnit.SetActive(iIsOn);
		OffUnit.SetActive(!iIsOn);
	}

	public void OnClickTab() {
		if(!IsOn && OnChangedDelegate != null) {
			// Because IsOn is false here, the second argument is always true.
			OnChangedDelegate(Index, !IsOn);
		}
	}
}
