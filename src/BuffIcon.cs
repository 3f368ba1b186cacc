/*
 * Holds the buff slots of one buff kind and shows them as a single icon with a remaining-turn
 * number. Start builds MAX_BUFF_COUNT empty slots and finds the child effects; InitializeGame sets
 * the kind, and AddBuff, DecBuff and FinalizeBuff change the slots. After each change,
 * CalcSumBuffPer folds the active slots into a combined percentage and a combined flat value.
 * Unless asked for numbers only, it shows the icon when either is non-zero and hides it otherwise.
 * Delegates passed to AddBuff and PlayUseEffect run when the gained or used effect finishes.
 */
using UnityEngine;
using NetLog;

public class BuffIcon : MonoBehaviour
{
    /// <summary>
    /// One slot. BuffIndex is its position in the owning array and BuffType is its icon kind; both
    /// are used to put saved slots back in place.
    /// </summary>
    public class BUFF_DATA
    {
        public int ShimobeIndex;
        public int BuffType;
        public int BuffIndex;
        public bool IsActive;
        public int BuffValue;
        public string BuffValueType;
        public int BuffCount;
        public string SubType;
        public int BuffSkillId;
        public int BuffSkillLevel;
    }

    public delegate void OnStopGotEffect();
    private OnStopGotEffect OnStopGotEffectDelegate;
    public delegate void OnStopUseEffect();
    private OnStopUseEffect OnStopUseEffectDelegate;

    /// <summary>
    /// Kept by reference: InitializeBuffs and InitializeBuff store the caller's objects, and
    /// GetBuffs hands out this same array.
    /// </summary>
    private BUFF_DATA[] Buffs;

    private NumberSprite NumberSpriteBuff;
    /// <summary>
    /// The largest BuffCount among active slots; this is the number the icon shows.
    /// </summary>
    private int MaxBuffCount;
    private int SumBuffPer;
    private int SumBuffValue;
    private Particle EffectUse;
    private Particle EffectGot;
    private Particle Effect;

    private void Start()
    {
        Buffs = new BUFF_DATA[GameSettings.MAX_BUFF_COUNT];
        for (int loopCount = 0; loopCount < Buffs.Length; loopCount++)
        {
            Buffs[loopCount] = new BUFF_DATA();
            Buffs[loopCount].ShimobeIndex = -1;
            Buffs[loopCount].BuffIndex = loopCount;
            Buffs[loopCount].IsActive = false;
            Buffs[loopCount].BuffValue = 0;
            Buffs[loopCount].BuffValueType = string.Empty;
            Buffs[loopCount].BuffCount = 0;
            Buffs[loopCount].SubType = string.Empty;
        }

        EffectUse = transform.FindChild("EffectUse").GetComponent<Particle>();
        EffectUse.Stop();
        EffectGot = transform.FindChild("EffectGot").GetComponent<Particle>();
        EffectGot.Stop();

        // The "Effect" child is optional; ShowBuffIcon and HideBuffIcon skip it when it is absent.
        Transform effectTransform = transform.FindChild("Effect"); 
        if (effectTransform != null)
        {
            Effect = effectTransform.GetComponent<Particle>();
        }

        NumberSpriteBuff = transform.FindChild("NumberSprite").GetComponent<NumberSprite>();
        NumberSpriteBuff.Initialize(SpriteResourceManager.Instance.NumbersSpriteGP3BWMini, false, NumberSprite.ADJUST_CENTER, false);

        HideBuffIcon();
    }

    void OnStopEffectGot ()
    {
        if (OnStopGotEffectDelegate != null)
        {
            OnStopGotEffectDelegate();
        }
    }

    public void InitializeGame(int iBuffType)
    {
        for (int loopCount = 0; loopCount < Buffs.Length; loopCount++)
        {
            Buffs[loopCount].BuffType = iBuffType;
            Buffs[loopCount].IsActive = false;
        }
        // Recomputes the numbers only and leaves the icon shown or hidden as it was.
        CalcSumBuffPer(true);
    }

    public BUFF_DATA[] GetBuffs()
    {
        return Buffs;
    }

    public int GetBuffType()
    {
        // The kind is read from slot 0; with no slots it is -1, which ResetSwordAndShieldIcon in
        // BuffIcons skips.
        if (Buffs.Length > 0) {
            return Buffs[0].BuffType;
        }
        return -1;
    }

    public void InitializeBuffs(BUFF_DATA[] iBuffs)
    {
        Buffs = iBuffs;
        CalcSumBuffPer(false);
    }

    public void InitializeBuff(int iIndex, BUFF_DATA iBuff)
    {
        Buffs[iIndex] = iBuff;
        CalcSumBuffPer(false);
    }

    public bool AddBuff(int iShimobeIndex, SpMaster.SP_EFFECT iData, OnStopGotEffect iOnStopGotEffect)
    {
        Log.d("BuffIcon.AddBuff");

        OnStopGotEffectDelegate = iOnStopGotEffect;

        // A sword buff always overwrites slot 0, so sword buffs replace each other instead of
        // stacking, and this branch never returns false.
        if (GetBuffType() == BuffIcons.TYPE_SWORD)
        {
            Buffs[0].IsActive = true;
            Buffs[0].ShimobeIndex = iShimobeIndex;
            Buffs[0].BuffValue = iData.value;
            Buffs[0].BuffValueType = iData.valuetype;
            Buffs[0].BuffCount = iData.count;
            Buffs[0].SubType = iData.subtype;
            Buffs[0].BuffSkillId = iData.skillid;
            Buffs[0].BuffSkillLevel = iData.skilllevel;

            CalcSumBuffPer(false);
            EffectGot.Play(OnStopEffectGot);
            return true;
        }
        
        // Other kinds take the first inactive slot; when every slot is active, the buff is dropped
        // and false is returned.
        for (int loopCount = 0; loopCount < Buffs.Length; loopCount++)
        {
            if (Buffs[loopCount].IsActive == false)
            {
                Buffs[loopCount].IsActive = true;
                Buffs[loopCount].ShimobeIndex = iShimobeIndex;
                Buffs[loopCount].BuffValue = iData.value;
                Buffs[loopCount].BuffValueType = iData.valuetype;
                Buffs[loopCount].BuffCount = iData.count;
                Buffs[loopCount].SubType = iData.subtype;
                Buffs[loopCount].BuffSkillId = iData.skillid;
                Buffs[loopCount].BuffSkillLevel = iData.skilllevel;

                CalcSumBuffPer(false);
                EffectGot.Play(OnStopEffectGot);
                return true;
            }
        }
        return false;
    }

    public bool DecBuff()
    {
        bool isReset = false;

        for (int loopCount = 0; loopCount < Buffs.Length; loopCount++)
        {
            if (Buffs[loopCount].IsActive == true)
            {
                isReset = true;

                // Each call takes one turn from every active slot; a slot that reaches 0 or less
                // turns off.
                Buffs[loopCount].BuffCount--;
                if (Buffs[loopCount].BuffCount <= 0)
                {
                    Buffs[loopCount].IsActive = false;
                }
            }
        }
        if (isReset == true)
        {
            // Numbers only: the icon keeps its state until a later full recalculation, such as the
            // one after the use effect.
            CalcSumBuffPer(true);
        }

        return isReset;
    }

    public void FinalizeBuff()
    {
        for (int loopCount = 0; loopCount < Buffs.Length; loopCount++)
        {
            if (Buffs[loopCount].IsActive == true)
            {
                Buffs[loopCount].BuffCount = 0;
                Buffs[loopCount].IsActive = false;
            }
        }

        CalcSumBuffPer(false);
    }

    public void PlayUseEffect(OnStopUseEffect iOnStopUseEffect)
    {
        OnStopUseEffectDelegate = iOnStopUseEffect;
        EffectUse.Play(OnPlayedEffectUse);
    }

    public int GetSumBuffPer()
    {
        return SumBuffPer;
    }

    public int GetSumBuffValue()
    {
        return SumBuffValue;
    }

    void OnPlayedEffectUse()
    {
        // Recalculates with display, so a buff that ran out in DecBuff hides its icon only after
        // the use effect ends.
        CalcSumBuffPer(false);

        if (OnStopUseEffectDelegate != null)
        {
            OnStopUseEffectDelegate();
        }
    }

    private void CalcSumBuffPer(bool iIsNumberOnly)
    {
        MaxBuffCount = 0;
        SumBuffPer = 0;
        SumBuffValue = 0;
        for (int loopCount = 0; loopCount < Buffs.Length; loopCount++)
        {
            if (Buffs[loopCount].IsActive == true)
            {
                if (Buffs[loopCount].BuffCount > MaxBuffCount)
                {
                    MaxBuffCount = Buffs[loopCount].BuffCount;
                }

                // Slots with "per" combine into SumBuffPer and slots with "value" add into
                // SumBuffValue; slots with any other type are ignored.
                if (Buffs[loopCount].BuffValueType == "per")
                {
                    if (SumBuffPer == 0)
                    {
                        SumBuffPer = Buffs[loopCount].BuffValue;
                    }
                    else
                    {
                        // Above 100, only the excess is added: 120 then 130 gives 120 + 30 = 150.
                        if (Buffs[loopCount].BuffValue > 100)
                        {
                            SumBuffPer += Buffs[loopCount].BuffValue - 100;
                        }
                        else
                        {
                            // At 100 or less, the value takes that share of the gap to 100: 40
                            // then 50 gives 40 + 60 * 0.5 = 70. When the sum is already over 100
                            // the gap is negative, so 150 then 50 gives 125.
                            SumBuffPer = (int) ((float)SumBuffPer + (float)(100 - SumBuffPer) * (float)Buffs[loopCount].BuffValue * 0.01f);
                        }
                        // The sum is clamped to 0, and a sum of 0 makes the next "per" slot start
                        // afresh.
                        if (SumBuffPer < 0)
                        {
                            SumBuffPer = 0;
                        }
                    }
                }
                else if (Buffs[loopCount].BuffValueType == "value")
                {
                    if (SumBuffValue == 0)
                    {
                        SumBuffValue = Buffs[loopCount].BuffValue;
                    }
                    else
                    {
                        SumBuffValue += Buffs[loopCount].BuffValue;
                    }
                }
            }
        }

        Log.d("BuffIcon.CalcSumBuffPer...", SumBuffPer, SumBuffValue);

        if (iIsNumberOnly == false)
        {
            // A non-zero value in either sum counts as an active buff; BuffIcons.IsExistBuff uses
            // the same test.
            if (SumBuffPer != 0 || SumBuffValue != 0)
            {
                ShowBuffIcon();
            }
            else
            {
                HideBuffIcon();
            }
        }
    }

    private void ShowBuffIcon()
    {
        gameObject.SetActive(true);
        NumberSpriteBuff.SetNumber(MaxBuffCount);

        if (Effect != null)
        {
            Effect.Play ();
        }
    }

    private void HideBuffIcon()
    {
        gameObject.SetActive(false);

        if (Effect != null)
        {
            Effect.Stop ();
        }
    }
}
