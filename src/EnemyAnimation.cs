/*
 * Exposes four public parameterless callback fields that other code assigns to react to enemy
 * animation moments, plus public hook methods meant to be called when those animations start or
 * end. The idle-start hook forwards to its callback only when one has been assigned. All callback
 * fields start as null, so nothing runs until a listener is set.
 */
using UnityEngine;

public class EnemyAnimation : MonoBehaviour
{
    /// <summary>
    /// Delegateするために用意した型
    /// </summary>
    public delegate void OnShownEnemyDeathAnimation();

    /// <summary>
    /// Delegateするために用意した型
    /// </summary>
    public delegate void OnShownEnemyEscapeAnimation();

    /// <summary>
    /// Delegateするために用意した型
    /// </summary>
    public delegate void OnShownEnemyScreamAnimation();

    /// <summary>
    /// Delegateするために用意した型
    /// </summary>
    public delegate void OnStartEnemyIdleAnimation();

    /// <summary>
    /// OnStartEnemyIdleAnimationのDelegate
    /// </summary>
    public OnStartEnemyIdleAnimation OnStartEnemyIdleAnimationDelegate = null;

    /// <summary>
    /// OnShownEnemyDeathAnimationのDelegate
    /// </summary>
    public OnShownEnemyDeathAnimation OnShownEnemyDeathAnimationDelegate = null;

    /// <summary>
    /// OnShownEnemyEscapeAnimationのDelegate
    /// </summary>
    public OnShownEnemyEscapeAnimation OnShownEnemyEscapeAnimationDelegate = null;

    /// <summary>
    /// OnShownEnemyScreamAnimationのDelegate
    /// </summary>
    public OnShownEnemyScreamAnimation OnShownEnemyScreamAnimationDelegate = null;

    /// <summary>
    /// 敵の死亡アニメーションが終了した時に呼ばれるメソッド
    /// </summary>
    public void OnEndEnemyDeathAnimation()
    {
        if (OnShownEnemyDeathAnimationDelegate != null)
        {
        }
    }

    /// <summary>
    /// 敵の逃走アニメーションが終了した時に呼ばれるメソッド
    /// </summary>
    public void OnEndEnemyEscapeAnimation()
    {
        if (OnShownEnemyEscapeAnimationDelegate != null)
        {
        }
    }

    /// <summary>
    /// 敵の叫びアニメーションが終了した時に呼ばれるメソッド
    /// </summary>
    public void OnEndEnemyScreamAnimation()
    {
        if (OnShownEnemyScreamAnimationDelegate != null)
        {
        }
    }

    /// <summary>
    /// 敵の待機アニメーションの開始時に呼ばれるメソッド
    /// </summary>
    public void OnStartEnemyIdleAnimationForAnim()
    {
        // The null check is needed because invoking an unassigned delegate field throws
        // NullReferenceException; with no listener the call does nothing.
        if (OnStartEnemyIdleAnimationDelegate != null)
        {
            // Invokes every method combined into the delegate, in the order they were added.
            OnStartEnemyIdleAnimationDelegate();
        }
    }
}
