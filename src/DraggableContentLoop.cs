/*
 * Drags a UI element sideways with the pointer and, on release, snaps it to a page by tweening its
 * local x to -unitWidth × index. Initialize must run first to set the index, width and callbacks.
 * OnBeginDrag records the gap between element and pointer and the starting screen x. OnDrag then
 * repositions through SetDraggedPosition and reports the screen-space offset to the move callback.
 * OnEndDrag turns that offset into a page change and calls OnMoveIndex, whose tween ends in the
 * completion callback; MovePageH and OnApplicationPause reuse the same tween.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DraggableContentLoop : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	public int index;
	/// <summary>
	/// Set true during a drag and cleared on release or on application pause.
	/// </summary>
	public bool onDrag = false;
	OnMoveContent OnMoveContentDelegate;
	OnEndDragContent OnEndDragContentDelegate;
	OnCompleteMove OnCompleteMoveDelegate;

	RectTransform m_DraggingPlane;

	/// <summary>
	/// World-space x gap between element and pointer at drag start, added back in
	/// SetDraggedPosition so the element keeps its grip point instead of jumping under the pointer.
	/// </summary>
	float beginPosX;

	/// <summary>
	/// Screen-space x where the drag began; both callbacks receive current pointer x minus this
	/// value.
	/// </summary>
	float startPosX;
	float unitWidth;

	int indexMax;

	bool isEnoughOffsetHalf;

	public delegate void OnMoveContent(float iOffset);
	public delegate void OnEndDragContent(float iOffset);
	public delegate void OnCompleteMove();

	public void Initialize(int iIndex, int max, float width, OnMoveContent iOnMoveContent = null,
		OnEndDragContent iOnEndDragContent = null, OnCompleteMove iOnCompleteMove = null) {
		index = iIndex;
		indexMax = max;
		unitWidth = width;
		OnMoveContentDelegate = iOnMoveContent;
		OnEndDragContentDelegate = iOnEndDragContent;
		OnCompleteMoveDelegate = iOnCompleteMove;
	}

	public void OnBeginDrag (PointerEventData data) {
		//アニメーション中なら止める
		LeanTween.cancel(gameObject);
		if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
		{
			m_DraggingPlane = data.pointerEnter.transform as RectTransform;
		}

		var rt = gameObject.GetComponent<RectTransform>();
		Vector3 globalMousePos;
		// If the projection fails, beginPosX keeps its value from the previous drag.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
		{
			beginPosX = rt.position.x - globalMousePos.x;
		}

		startPosX = data.position.x;

		SetDraggedPosition(data);
	}
	public void OnDrag (PointerEventData data) {
		onDrag = true;
		SetDraggedPosition(data);

		if (OnMoveContentDelegate != null) {
			OnMoveContentDelegate(data.position.x - startPosX);
		}
	}

	void SetDraggedPosition(PointerEventData data)
	{
		// The plane follows whatever RectTransform is under the pointer; when nothing is, the
		// previous plane is reused.
		if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
		{
			m_DraggingPlane = data.pointerEnter.transform as RectTransform;
		}

		var rt = gameObject.GetComponent<RectTransform>();
		Vector3 globalMousePos;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
		{
			// Only x follows the pointer; y and z stay fixed.
			rt.position = new Vector3(globalMousePos.x + beginPosX, rt.position.y, rt.position.z );
		}
	}

	public void OnEndDrag (PointerEventData data) {
		float offsetX = data.position.x - startPosX;
		if (OnEndDragContentDelegate != null) {
			OnEndDragContentDelegate(data.position.x - startPosX);
		}
		// More than 50 screen units to the left advances one page and more than 50 to the right
		// goes back one; e.g. an offset of -80 turns index 2 into 3, while 30 leaves it at 2 and
		// the element snaps back.
		if (offsetX < -50) {
			index += 1;
		} else if (offsetX > 50) {
			index -= 1;
		}
		onDrag = false;
		OnMoveIndex(index, true);
	}
	public void OnComplete() {
		if (OnCompleteMoveDelegate != null) {
			OnCompleteMoveDelegate ();
		}
	}
	public void OnMoveIndex(int moveIndex, bool iIsPlaySE = true) {
		if (iIsPlaySE) {
			SoundManager.Instance.PlaySe("SE_SWING");
		}
		// Page n sits at local x = -unitWidth × n; with a width of 640 and page 2 the target is
		// -1280, reached in 0.4 s with cubic ease-out before OnComplete fires.
		LeanTween.moveLocalX(gameObject, -unitWidth * moveIndex, 0.4f).setEase(LeanTweenType.easeOutCubic).setOnComplete(OnComplete);
	}
	void OnApplicationPause(bool pause) {
		// On pause the element is snapped back to its current page and any drag state is dropped.
		if (pause) {
			OnMoveIndex(index);
			onDrag = false;
		}
	}

	/// <summary>
	/// Moves by a relative page count, e.g. -1 for the previous page.
	/// </summary>
	public void MovePageH(int iOffset, bool iIsPlaySE = true) {
		index += iOffset;
		OnMoveIndex(index, iIsPlaySE);
	}
}
