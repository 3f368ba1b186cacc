/*
 * Runs the in-game footer: it shows the current and maximum wave numbers, pops up damage and heal
 * numbers, and draws a row of icons for the selected boost items. Start caches the child number
 * sprites and must run before the wave and damage methods are used. Show and hide go through
 * Animator triggers, and a caller's callback is stored until OnShownAnimation or OnHiddenAnimation
 * invokes it. InitializeGame rebuilds the boost icon row from GameManager's selected boost item
 * list, and each icon image loads asynchronously.
 */
using System;
using UnityEngine;

public class GameFooter : MonoBehaviour
{
    public static GameFooter Instance;
    private Animator MyAnimator;
    private const string ANIM_SHOW = "Show";
    private const string ANIM_HIDE = "Hide";
    private const string ANIM_IDLE = "Idle";
    private const string ANIM_HIDEIDLE = "HideIdle";

    public delegate void OnShown();
    public delegate void OnHidden();
    private OnShown OnShownDelegate;
    private OnHidden OnHiddenDelegate;

    /// <summary>
    /// Horizontal spacing between boost icons. Each later icon is placed this far further to the
    /// left.
    /// </summary>
    private const int ICON_OFFSET_X = 57;

    private GameObject BoostIcons;

    private NumberSprite NumberSpriteWaveMax;
    private NumberSprite NumberSpriteWave;
    private NumberSpriteDamageAndHeal NumberSpriteMyDamageAndHeal;

    void Start()
    {
        Instance = this;

        MyAnimator = GetComponent<Animator>();
        NumberSpriteWaveMax = transform.FindChild("Wave/NumberSpriteWaveMax").GetComponent<NumberSprite>();
        NumberSpriteWave = transform.FindChild("Wave/NumberSpriteWave").GetComponent<NumberSprite>();

        NumberSpriteWaveMax.Initialize(SpriteResourceManager.Instance.NumbersSpriteGP3UI, false, NumberSprite.ADJUST_LEFT, false);
        NumberSpriteWave.Initialize(SpriteResourceManager.Instance.NumbersSpriteGP3UI, false, NumberSprite.ADJUST_RIGHT, false);

        NumberSpriteMyDamageAndHeal = transform.FindChild("NumberSpriteMyDamage").GetComponent<NumberSpriteDamageAndHeal>();
        NumberSpriteMyDamageAndHeal.Initialize(false, 0);
    }

    public void InitializeGame()
    {
        // Removes the icons from any previous game before new ones are built, so repeated calls do
        // not stack icons.
        BoostIcons = transform.FindChild("BoostIcons").gameObject;
        SGUtils.DestroyChildren(BoostIcons);

        int iconIndex = 0;

        // Walks the selected ids from last to first, while iconIndex counts up for placement. With
        // three ids, id[2] sits at x=0, id[1] at x=-57 and id[0] at x=-114.
        for (int i = GameManager.Instance.SelectedBoostItemIds.Count - 1; i >= 0; i--)
        {
            GameObject iconObj = new GameObject("icon" + i);
            iconObj.transform.SetParent(BoostIcons.transform);
            iconObj.transform.localScale = Vector3.one;
            iconObj.transform.localPosition = new Vector3((-ICON_OFFSET_X) * iconIndex, 0, 0);

            int itemId = GameManager.Instance.SelectedBoostItemIds[i];

            // Loads run asynchronously, so icons can finish in any order.
            SGTextureLoader.LoadSprite(iconObj, URLs.GetItemSmallURL(itemId), OnLoadedBoostIcon, 1f);

            iconIndex++;
        }
    }

    /// <summary>
    /// Runs after each successful load and reapplies the sorting layer and order to every icon's
    /// first child. Icons that loaded earlier are simply set again.
    /// </summary>
    private void OnLoadedBoostIcon(bool success, UnityEngine.Object obj)
    {
        if (success)
        {
            for (int i = 0; i < BoostIcons.transform.childCount; i++)
            {
                SpriteRenderer sr = BoostIcons.transform.GetChild(i).transform.GetChild(0).GetComponent<SpriteRenderer>();

                if (sr != null)
                {
                    sr.sortingLayerName = "GameUI";
                    sr.sortingOrder = 50;
                }
            }
        }
    }

    /// <summary>
    /// Replaces any earlier OnShown callback, so only the most recent caller is notified.
    /// </summary>
    public void ShowFooter(bool iWithAnimation = true, OnShown iOnShown = null)
    {
        OnShownDelegate = iOnShown;

        if (iWithAnimation)
        {
            MyAnimator.SetTrigger(ANIM_SHOW);
        }
        else
        {
            MyAnimator.SetTrigger(ANIM_IDLE);
        }
    }

    public void HideFooter(bool iWithAnimation = true, OnHidden iOnHidden = null)
    {
        OnHiddenDelegate = iOnHidden;

        if (iWithAnimation)
        {
            MyAnimator.SetTrigger(ANIM_HIDE);
        }
        else
        {
            MyAnimator.SetTrigger(ANIM_HIDEIDLE);
        }
    }

    /// <summary>
    /// The stored callback is not cleared after it is invoked, so another call here invokes it
    /// again.
    /// </summary>
    public void OnShownAnimation()
    {
        if (OnShownDelegate != null)
        {
            OnShownDelegate.Invoke();
        }
    }

    public void OnHiddenAnimation()
    {
        if (OnHiddenDelegate != null)
        {
            OnHiddenDelegate.Invoke();
        }
    }


    public void SetWaveNumber(int iWave, int iWaveMax, bool iIsBoss)
    {
        // Clamps the shown wave so it never exceeds the maximum. For example, wave 12 of 10
        // displays as 10/10.
        if (iWave > iWaveMax)
        {
            iWave = iWaveMax;
        }

        NumberSpriteWave.SetNumber(iWave);
        NumberSpriteWaveMax.SetNumber(iWaveMax);
    }

    public void ShowMyDamageAndHeal(AttackManager.HIT_TYPE iHitType, int iDamage)
    {
        NumberSpriteMyDamageAndHeal.Show(iHitType, null, 0, 0, iDamage);
    }
}
