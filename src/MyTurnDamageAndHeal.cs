/*
 * Shows a running total of damage or healing for one turn at one of four fixed slots. The Show
 * animation plays on the first hit after a hide. InitializeGame picks the number font once and
 * resets the total.
 */
using UnityEngine;

public class MyTurnDamageAndHeal : MonoBehaviour
{

    /// <summary>
    /// Slot positions indexed by iShowIndex, so only 0 to 3 are valid.
    /// </summary>
    private static Vector3[] POS =
    {
        new Vector3(-10,41,0),
        new Vector3(120,41,0),
        new Vector3(250,41,0),
        new Vector3(380,41,0),
    };


    public NumberSprite NumberSpriteTurnDamage;
    public Animator TurnDamageAnimator;
    public Animator TurnDamageNumAnimator;

    private int TotalDamage;
    private bool IsActiveDamage;

    private bool IsInitializedNumberSprite;


    void Awake()
    {
        IsInitializedNumberSprite = false;
        Hide();
    }

    public void InitializeGame(bool iIsDamage)
    {
        // The font is chosen only on the first call, so a later call with a different iIsDamage
        // keeps the first font.
        if(!IsInitializedNumberSprite)
        {
            IsInitializedNumberSprite = true;

            if(iIsDamage)
            {
                NumberSpriteTurnDamage.Initialize(SpriteResourceManager.Instance.NumbersSpriteTotalDamage, false, NumberSprite.ADJUST_CENTER);
            }
            else
            {
                NumberSpriteTurnDamage.Initialize(SpriteResourceManager.Instance.NumbersSpriteGP3Heal, false, NumberSprite.ADJUST_CENTER);
            }
        }


        TotalDamage = 0;
        // Setting this flag to true forces the following Hide to fire its trigger, so the panel is
        // hidden in every case.
        IsActiveDamage = true;
        Hide();
    }


    public void ShowDamage(int iShowIndex, int iDamage)
    {
        transform.localPosition = POS[iShowIndex];

        // The panel's Show trigger plays only on the first hit after a hide. Later hits animate
        // only the number.
        if(!IsActiveDamage)
        {
            IsActiveDamage = true;
            TurnDamageAnimator.SetTrigger("Show");
        }

        // Hits accumulate until Hide. For example, 30 and then 45 display as 75.
        TotalDamage += iDamage;

        NumberSpriteTurnDamage.SetNumber(TotalDamage);
        TurnDamageNumAnimator.SetTrigger("Show");
    }

    public void Hide()
    {
        TotalDamage = 0;

        if(IsActiveDamage)
        {
            IsActiveDamage = false;
            TurnDamageAnimator.SetTrigger("Hide");
        }
    }
}
