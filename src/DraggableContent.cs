/*
 * Turns a horizontal strip into a paged swipe view. During a drag the content follows the pointer
 * in x only, and the drag distance is reported to an optional delegate. On release a swipe over 50
 * pixels moves the page index by one within bounds. OnMoveIndex then tweens the content to that
 * page, after which OnComplete recomputes the index from the final position and runs the
 * completion callback. Initialize must be called first to set the page count and width.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DraggableContent : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public delegate void Complete();

	public delegate void OnMoveContent(float iOffset);

	private RectTransform m_DraggingPlane;
	private float beginPosX;
	private float startPosX;
	private float unitWidth;
	public int index;
	private int indexMax;
	public Complete complete;
	public bool onDrag;
	private bool isEnoughOffsetHalf;
	public OnMoveContent OnMoveContentDelegate;

	public void Initialize(int iIndex, int max, float width, Complete onCompelete = null, OnMoveContent iOnMoveContent = null, bool iIsEnoughOffsetHalf = true)
	{
		index = iIndex;
		indexMax = max;
		unitWidth = width;
		complete = onCompelete;
		OnMoveContentDelegate = iOnMoveContent;
		isEnoughOffsetHalf = iIsEnoughOffsetHalf;
	}

	public void OnBeginDrag(PointerEventData data)
	{
		// Cancels any running snap tween so it does not fight the drag.
		LeanTween.cancel(gameObject);

		if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
		{
			m_DraggingPlane = data.pointerEnter.transform as RectTransform;
		}

		RectTransform rt = gameObject.GetComponent<RectTransform>();

		Vector3 globalMousePos;

		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
		{
			// Stores the gap between the content and the pointer in world x so the content keeps
			// its grab point instead of jumping under the finger.
			this.beginPosX = rt.position.x - globalMousePos.x;
		}

		startPosX = data.position.x;

		SetDraggedPosition(data);
	}

	public void OnDrag(PointerEventData data)
	{
		this.onDrag = true;
		SetDraggedPosition(data);

		if (OnMoveContentDelegate != null)
		{
			OnMoveContentDelegate(data.position.x - startPosX);
		}
	}

	private void SetDraggedPosition(PointerEventData data)
	{
		// If the pointer is over nothing with a RectTransform, the previous plane is reused.
		if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
		{
			m_DraggingPlane = data.pointerEnter.transform as RectTransform;
		}

		RectTransform rt = gameObject.GetComponent<RectTransform>();
		Vector3 globalMousePos;

		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
		{
			rt.position = new Vector3(globalMousePos.x + this.beginPosX, rt.position.y, rt.position.z);
		}
	}

	public void OnEndDrag(PointerEventData data)
	{
		float swipeLength = data.position.x - startPosX;

		// The swipe is measured in screen pixels; a leftward swipe advances a page. With index 2
		// and indexMax 3, a swipe of -80 gives 3, clamped back to 2.
		if (swipeLength < -50)
		{
			index = index + 1;

			if (index >= indexMax - 1)
			{
				index = indexMax - 1;
			}
		}
		else
		if (swipeLength > 50)
		{
			index = index - 1;

			if (index <= 0)
			{
				index = 0;
			}
		}

		// The sound and snap run even when the swipe was too short to change the page, returning
		// the content to its current page.
		SoundManager.Instance.PlaySe("SE_SWING");

		OnMoveIndex(index);
		this.onDrag = false;
	}

	public int GetItemCount()
	{
		return indexMax;
	}

	public void OnComplete()
	{
		// Truncation drops the half-page offset: at x = -500 with width 200, -2.5 becomes -2 and
		// the index is 2.
		index = Mathf.Abs((int)(gameObject.transform.localPosition.x / unitWidth));

		if (complete != null)
		{
			complete();
		}
	}

	public void OnMoveIndex(int moveIndex)
	{
		// Example: width 200, page 2 with the half offset gives a target x of -400 - 100 = -500,
		// reached in 0.4 seconds.
		float isEnoughOffsetHalfNum = isEnoughOffsetHalf ? unitWidth / 2 : 0.0f;

		LeanTween.moveLocalX(gameObject, -unitWidth * moveIndex - isEnoughOffsetHalfNum, 0.4f).setEase(LeanTweenType.easeOutCubic).setOnComplete(OnComplete);
	}

	private void OnApplicationPause(bool pause) 
	{
		// On pause, the content snaps back to the current page and the drag flag is cleared.
		if(pause)
		{
			OnMoveIndex(index);
			this.onDrag = false;
		}
	}
}
