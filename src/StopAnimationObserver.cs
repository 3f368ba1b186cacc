/*
 * Relays two public notifications, OnStopAnimation and OnActionAnimation, to the assigned
 * callbacks, doing nothing when a callback is unset.
 */
using UnityEngine;

public class StopAnimationObserver : MonoBehaviour
{
    /**
	 * 終了したとき
	 */
	public delegate void OnStopDelegate();
    public OnStopDelegate OnStop { get; set; }
    public delegate void OnActionDelegate();
    public OnActionDelegate OnAction { get; set; }

    /**
	 * アニメーション終了
	 */
    public void OnStopAnimation()
    {
        if (null != OnStop)
        {
            OnStop();
        }
    }

    public void OnActionAnimation()
    {
        if (OnAction != null)
            OnAction();
    }

    public void OnDestroy()
    {
        FinalizeManager();
    }

    /// <summary>
    /// Clears only OnStop; OnAction stays assigned after OnDestroy.
    /// </summary>
    public void FinalizeManager()
    {
        OnStop = null;
    }
}
