/*
 * Runs the SP skill of a Shimobe, one effect at a time. DoSpSkill reads the effect at EffectIndex
 * and starts its visuals, sounds, timers or manager calls, each with a completion callback. The
 * shared fields (SpData, EffectIndex, TargetShimobe, DoneShimobeIndex, WaitCounter) carry the
 * current effect's state to those later callbacks. Completion callbacks reach EndSpSkill, which
 * hides the dark overlay. It then either calls DoSpSkill again for the next effect index or
 * invokes the done delegate after the last one. Effects of an entry therefore run strictly in
 * sequence, never in parallel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class SpSkill
{
    /// <summary>
    /// Called once, after the final effect of the SP entry has finished.
    /// </summary>
    public delegate void OnDoneSpSkill();


    /// <summary>
    /// Owner set by the constructor; the target selectors use it for "self" and "other". It may
    /// differ from the Shimobe passed to DoSpSkill.
    /// </summary>
    private Shimobe Me;


    public SpSkill(Shimobe iShimobe)
    {
        this.Me = iShimobe;
    }


    /// <summary>
    /// Entry of the effect now running, reloaded on each DoSpSkill call. Timer callbacks read
    /// effects[EffectIndex] from it, so it must not change while an effect is pending.
    /// </summary>
    private SpMaster.SP_DATA SpData;

    /// <summary>
    /// Index into SpData.effects of the effect now running; EndSpSkill advances it by re-entering
    /// DoSpSkill.
    /// </summary>
    private int EffectIndex;
    /// <summary>
    /// PosIndex of the Shimobe that used the skill; it is written into spawned skill blocks and
    /// passed to DoSkillLevelUp.
    /// </summary>
    private int DoneShimobeIndex;
    private int Counter;


    /// <summary>
    /// Count of pending timer callbacks for multi-part effects (spawnskill, remakeskill). Each
    /// callback decrements it, and the one that takes it to zero or below calls EndSpSkill.
    /// </summary>
    private int WaitCounter;

    /// <summary>
    /// Kept so that EndSpSkill can pass it on to the next effect or call it at the end.
    /// </summary>
    private OnDoneSpSkill OnDoneSpSkillDelegate;

    /// <summary>
    /// Kept so that EndSpSkill can re-enter DoSpSkill with the same Shimobe, and so that the scream
    /// callback can reset its icon animation.
    /// </summary>
    private Shimobe TargetShimobe = null;

    /// <summary>
    /// Runs effect iEffectIndex of the SP entry iSpID. Callers start at the default 0; EndSpSkill
    /// supplies the higher indices. Most branches return at once and finish later through a timer,
    /// particle or manager callback.
    /// </summary>
    public void DoSpSkill(Shimobe iShimobe, int iSpID, OnDoneSpSkill iOnDoneSpSkill, int iEffectIndex = 0)
    {
        NetLog.Log.d("SpSkill.DoSpSkill", "ShimobePosIndex:", iShimobe.PosIndex, "SpId:", iSpID, "iEffectIndex:", iEffectIndex);

        SpData = SpMaster.GetSpDataBySpId(iSpID);
        OnDoneSpSkillDelegate = iOnDoneSpSkill;

        DoneShimobeIndex = iShimobe.PosIndex;
        TargetShimobe = iShimobe;
        EffectIndex = iEffectIndex;



        // An unrecognised type matches no case, so nothing is scheduled for it.
        switch (SpData.effects[EffectIndex].type)
        {
            case "spawnskill":
                
                { 
                    SoundManager.Instance.PlaySe("SE_SKILL_SPAWN");

                    List<LayerObject> aList = new List<LayerObject>();

                    int aCount = SpData.effects[EffectIndex].count;

                    // Rarity is 1-based here: rarity 1 reads element 0 of SkillIntelliByRare.
                    float aIntelliValue = GameSettings.SkillIntelliByRare[iShimobe.ShimobeData.Rarity - 1];

                    aList = LayerObjectManager.Instance.GetIntelliRandomBlankLayerObjectBySkill(SpData.effects[EffectIndex].skillid, aCount, aIntelliValue, null);


                    // One 0.4 s timer is started for each returned block. OnFinishSkillSpawnEffect
                    // decrements this counter, and the last timer ends the skill.
                    WaitCounter = aList.Count;



                    for (int i = 0; i < WaitCounter; i++)
                    {
                        // Only the first block's particle gets a callback, and that callback is
                        // empty. Completion is tracked by the timers instead.
                        if (i == 0)
                            ParticleManager.Instance.Play("SpawnSkillBlockEffect", aList[i].GetPos(), OnActionSpawnSkillBlockEffect);
                        else
                            ParticleManager.Instance.Play("SpawnSkillBlockEffect", aList[i].GetPos());

                        // The LayerObject rides on the timer as its Object, which
                        // OnFinishSkillSpawnEffect casts back to turn it into a skill block.
                        TimerController.Instance.AddTimer(0.4f, OnFinishSkillSpawnEffect, null, aList[i]);
                    }

                    // With no blank blocks there are no timers to end the skill, so it ends here
                    // directly.
                    if (aList.Count > 0)
                        DarkEffectBase.Instance.ShowDark();
                    else
                        this.EndSpSkill();
                }
                break;
          
            case "sword":
                // The dark overlay stays up until the buff effect stops and OnStopGotBuffEffect
                // reaches EndSpSkill.
                BuffIcons.Instance.AddBuff(iShimobe.PosIndex, BuffIcons.TYPE_SWORD, SpData.effects[EffectIndex], OnStopGotBuffEffect);
                DarkEffectBase.Instance.ShowDark();
                break;
            case "shield":
                BuffIcons.Instance.AddBuff(iShimobe.PosIndex, BuffIcons.TYPE_SHIELD, SpData.effects[EffectIndex], OnStopGotBuffEffect);
                DarkEffectBase.Instance.ShowDark();
                break;
            case "sickshield":
                BuffIcons.Instance.AddBuff(iShimobe.PosIndex, BuffIcons.TYPE_SICKSHIELD, SpData.effects[EffectIndex], OnStopGotBuffEffect);
                DarkEffectBase.Instance.ShowDark();
                break;
            case "sickshieldshield":
                // Two buffs come from the same effect data. Only the shield buff carries the
                // callback, so its stop alone advances the skill.
                BuffIcons.Instance.AddBuff(iShimobe.PosIndex, BuffIcons.TYPE_SHIELD, SpData.effects[EffectIndex], OnStopGotBuffEffect);
                BuffIcons.Instance.AddBuff(iShimobe.PosIndex, BuffIcons.TYPE_SICKSHIELD, SpData.effects[EffectIndex], null);
                DarkEffectBase.Instance.ShowDark();
                break;
            case "regene":
                BuffIcons.Instance.AddBuff(iShimobe.PosIndex, BuffIcons.TYPE_REGENE, SpData.effects[EffectIndex], OnStopGotBuffEffect);
                DarkEffectBase.Instance.ShowDark();
                break;
            case "heal":
                {
                    // "hpandsick" matches both this check and the sick check below, so it restores
                    // HP and cures sickness.
                    if (SpData.effects[EffectIndex].subtype == "hp" || SpData.effects[EffectIndex].subtype == "hpandsick")
                    {
                        int aRecoverValue = 0;

                        switch (SpData.effects[EffectIndex].valuetype)
                        {
                            case "value":
                                aRecoverValue = SpData.effects[EffectIndex].value;
                                break;
                            case "per":
                                // Percent of max HP, truncated. For example, MaxHP 250 and value
                                // 10 give 250 * 10 * 0.01 = 25.
                                aRecoverValue = (int)(MyHP.Instance.MaxHP * SpData.effects[EffectIndex].value * 0.01);
                                break;
                        }

                        // Keeps the heal at least 1. MaxHP 50 and value 1 give 0.5, which
                        // truncates to 0 and is raised to 1. An unknown valuetype also leaves 0
                        // and becomes 1.
                        if (aRecoverValue <= 0)
                            aRecoverValue = 1;

                        MyHP.Instance.Recover(aRecoverValue, false);
                    }

                    if (SpData.effects[EffectIndex].subtype == "sick" || SpData.effects[EffectIndex].subtype == "hpandsick")
                    {
                        List<Shimobe> aTargetSickedShimobesList = GetTargetSickedShimobes();

                        if (aTargetSickedShimobesList.Count > 0)
                        {
                            for (int i = 0; i < aTargetSickedShimobesList.Count; i++)
                            {
                                aTargetSickedShimobesList[i].MyHealth.RecoverSick(-1, true);
                            }
                        }
                    }

                    // Both heal parts apply at once; the 1 s timer only delays the end of the
                    // effect.
                    TimerController.Instance.AddTimer(1.0f, OnFinishRecoverEffect);
                }
                break;
            case "attackrandomonebyattack":
            case "attackrandomonebyvalue":
            case "attackrandomonebyhpper":
                // Schedules count attacks at 0 s, 1 s, 2 s and so on (delay 1.0 * i), and each
                // attack is handed OnEndAttackRandomOne.
                for(int i = 0; i < SpData.effects[EffectIndex].count; i ++)
                {
                    AttackManager.Instance.AttackRandomOne(SpData.effects[EffectIndex], 1.0f * i, iShimobe, OnEndAttackRandomOne);
                }
                
                DarkEffectBase.Instance.ShowDark();
                break;
            case "attackallbyattack":
            case "attackallbyvalue":
            case "attackallbyhpper":
                AttackManager.Instance.AttackAll(SpData.effects[EffectIndex], OnEndAttackAll);
                DarkEffectBase.Instance.ShowDark();
                break;
            
            case "colorchange":
            {
                // Subtype has the form "from-to", each side a comma-separated list of integers.
                // For example, "1,2-3" changes colors 1 and 2 to 3. The colors are applied in
                // OnHitColorChangeEffect after 1.4 s.
                string aChangeStr = SpData.effects[EffectIndex].subtype;
                string[] aChangeGroupWords = aChangeStr.Split('-');
                
                // A subtype without exactly one '-' schedules nothing here.
                if (aChangeGroupWords.Length == 2)
                {
                    // The target-color text after the '-' is passed to the particle as-is.
                    ParticleManager.Instance.Play("PaintBlock", new Vector2(300.0f, 438.0f), null, 0, aChangeGroupWords[1]);
                    TimerController.Instance.AddTimer(1.4f, OnHitColorChangeEffect);
                    DarkEffectBase.Instance.ShowDark();
                    
                    SoundManager.Instance.PlaySe("SE39");
                }
            }
                break;
            case "scream"://スクリーム
                {
                    // Scream is the one effect that animates the Shimobe's icon;
                    // OnShownMyScreamWave returns it to idle 1.8 s later.
                    Vector2 aPos = ShimobeManager.Instance.GetShimobeIconPosByPosIndex(iShimobe.PosIndex);

                    //　攻撃するひとのアニメーション
                    iShimobe.ShimobeIcon.ChangeAnimation(ShimobeIcon.ANIMATION_SCREAM);
                    ParticleManager.Instance.Play("MyScreamWave", aPos);
                    TimerController.Instance.AddTimer(1.8f, OnShownMyScreamWave);
                    SoundManager.Instance.PlaySe("SE30");
                }
                break;
            case "supergas"://スーパーガス
                // Subtype must be an integer string here, because int.Parse throws FormatException
                // otherwise.
                ParticleManager.Instance.Play("SuperGas", new Vector2(300, 438), null, int.Parse(SpData.effects[EffectIndex].subtype));
                TimerController.Instance.AddTimer(1.4f, OnShownSuperGas);
                SoundManager.Instance.PlaySe("SE40");
                break;
            case "skilllevelup":
                ParticleManager.Instance.Play("BreakSickBlock", new Vector2(300, 438));
                TimerController.Instance.AddTimer(1.2f, OnShownSkillLevelUp);
                SoundManager.Instance.PlaySe("SE41");
                break;
            case "breaksickblock":
                // The same integer subtype is parsed again in OnShownBreakSickBlock to pick which
                // sick blocks to break.
                ParticleManager.Instance.Play("BreakSickBlock", new Vector2(300, 438), null, int.Parse(SpData.effects[EffectIndex].subtype));
                TimerController.Instance.AddTimer(0.9f, OnShownBreakSickBlock);
                SoundManager.Instance.PlaySe("SE41");
                break;
            case "breakbomb":
                ParticleManager.Instance.Play("BreakSickBlock", new Vector2(300, 438));
                TimerController.Instance.AddTimer(0.9f, OnShownBreakBomb);
                SoundManager.Instance.PlaySe("SE41");
                break;
            case "remakeskill":
                ParticleManager.Instance.Play("BreakSickBlock", new Vector2(300, 438));
                TimerController.Instance.AddTimer(0.9f, OnShownRemakeSkill);
                SoundManager.Instance.PlaySe("SE41");
                break;
            case "drain":
                AttackManager.Instance.Drain(SpData.effects[EffectIndex], OnEndDrain);
                break;
            case "spboost":
                // Selects Shimobes whose SP counter is still above zero and shifts each one's SP
                // turn by the negated effect value.
                List<Shimobe> aNotFullSpGaugeShimobesList = GetNotFullSpGaugeShimobes();

                if (aNotFullSpGaugeShimobesList.Count > 0)
                {
                    for (int i = 0; i < aNotFullSpGaugeShimobesList.Count; i++)
                    {
                        aNotFullSpGaugeShimobesList[i].ChangeSpTurn(-SpData.effects[EffectIndex].value);
                    }
                }

                // The heal's end timer is reused, ending the effect 1 s later.
                TimerController.Instance.AddTimer(1.0f, OnFinishRecoverEffect);
                break;
            case "skillrandomdrop":
                BuffIcons.Instance.AddBuff(iShimobe.PosIndex, BuffIcons.TYPE_SKILLRANDOMDROP, SpData.effects[EffectIndex], OnStopGotBuffEffect);
                DarkEffectBase.Instance.ShowDark();
                break;
            case "fixcolor":
                BuffIcons.Instance.AddBuff(iShimobe.PosIndex, BuffIcons.TYPE_FIXCOLOR, SpData.effects[EffectIndex], OnStopGotBuffEffect);
                DarkEffectBase.Instance.ShowDark();
                break;
        }
    }

    private void OnEndAttackRandomOne()
    {
        EndSpSkill();
    }

    private void OnEndDrain()
    {
        EndSpSkill();
    }

    private void OnHitGotHealEffect(GotHeal iGotHeal)
    {

    }

    private void OnShownMyScreamWave(TimerController.TIMER iTimer)
    {
        // Runs 1.8 s after the scream wave starts, so the hit matches the animation.
        AttackManager.Instance.DoMyScream(SpData.effects[EffectIndex]);

        //　ジッとするアニメーション
        TargetShimobe.ShimobeIcon.ChangeAnimation(ShimobeIcon.ANIMATION_IDLE);

        EndSpSkill();
    }

    private void OnShownSkillLevelUp(TimerController.TIMER iTimer)
    {
        // DoneShimobeIndex identifies the Shimobe that used the skill.
        AttackManager.Instance.DoSkillLevelUp(SpData.effects[EffectIndex].value, DoneShimobeIndex);

        EndSpSkill();
    }

    private void OnShownBreakSickBlock(TimerController.TIMER iTimer)
    {
        // Breaks count sick blocks of the subtype, then waits 0.5 s before dropping blocks into
        // the gaps and ending.
        AttackManager.Instance.DoBreakSickBlock(int.Parse(SpData.effects[EffectIndex].subtype), SpData.effects[EffectIndex].count);

        TimerController.Instance.AddTimer(0.5f, OnWaitedBreakSkillBlock);
    }

    private void OnWaitedBreakSkillBlock(TimerController.TIMER iTimer)
    {
        ColorBlockManager.Instance.FallBlocksForSpSkill();

        EndSpSkill();
    }

    private void OnShownBreakBomb(TimerController.TIMER iTimer)
    {
        AttackManager.Instance.DoBreakBomb(SpData.effects[EffectIndex]);

        EndSpSkill();
    }

    private void OnShownSuperGas(TimerController.TIMER iTimer)
    {
        AttackManager.Instance.DoSuperGas(SpData.effects[EffectIndex]);

        EndSpSkill();
    }

    /// <summary>
    /// Returns every sick block of the subtype. It shuffles them only when there are more blocks
    /// than iCount, because callers use just the first iCount and otherwise take all of them
    /// anyway.
    /// </summary>
    private List<ColorBlock> GetShuffleSickColorBlocks(int iSubType, int iCount)
    {
        List<ColorBlock> aColorBlock = ColorBlockManager.Instance.GetSickColorBlocks(iSubType, false);

        int aTotalScore = iCount;

        // For example, iCount 2 with 5 sick blocks shuffles; iCount 5 with 3 blocks returns them
        // in manager order.
        if (aTotalScore < aColorBlock.Count)
        {
            int aBlockCount = aColorBlock.Count;

            //配置場所のシャッフル
            while (aBlockCount > 1)
            {
                aBlockCount--;

                // Unity's integer Random.Range excludes its max, so aIndex lies in 0..aBlockCount
                // inclusive. That is a Fisher-Yates step: with 4 blocks, slots 3, 2 and 1 each
                // swap with a random earlier-or-same slot.
                int aIndex = Random.Range(0, aBlockCount + 1);

                ColorBlock aTmp = aColorBlock[aIndex];

                aColorBlock[aIndex] = aColorBlock[aBlockCount];
                aColorBlock[aBlockCount] = aTmp;
            }
        }

        return aColorBlock;
    }

    private void OnShownRemakeSkill(TimerController.TIMER iTimer)
    {
        // When subtype equals Health.SICKTYPECOUNT, count blocks are made into skill blocks with no break
        // fallback, and then another count blocks are healed from any subtype (-1).
        if (int.Parse(SpData.effects[EffectIndex].subtype) == Health.SICKTYPECOUNT)
        {
            // RemakeSkill runs before RemakeHeal, which relies on the WaitCounter set here and
            // adds to it.
            RemakeSkill(int.Parse(SpData.effects[EffectIndex].subtype), SpData.effects[EffectIndex].count, false);
            RemakeHeal(-1, SpData.effects[EffectIndex].count);
        }
        else
        {
            RemakeSkill(int.Parse(SpData.effects[EffectIndex].subtype), SpData.effects[EffectIndex].count);
        }
    }

    /// <summary>
    /// Cures up to iCount shuffled sick blocks and, 0.4 s later, converts each one that has a
    /// LayerObject into a skill block. When iIsRemake is true, it breaks random sick blocks to make
    /// up any shortfall.
    /// </summary>
    private void RemakeSkill(int iSubType, int iCount, bool iIsRemake = true)
    {
        List<ColorBlock> aColorBlock = GetShuffleSickColorBlocks(iSubType, iCount);

        int aSpawnCount = 0;

        for (int i = 0; i < iCount; i++)
        {
            if (i < aColorBlock.Count)
            {
                // A block is cured even if it has no LayerObject, but it only counts as spawned
                // when one exists.
                aColorBlock[i].ColorBlockHealth.RecoverSick(-1, true, false);

                LayerObject aLayerObject = LayerObjectManager.Instance.GetLayerObject(aColorBlock[i].IdX, aColorBlock[i].IdY);

                if (aLayerObject != null)
                {
                    aSpawnCount++;

                    ParticleManager.Instance.Play("SpawnSkillBlockEffect", aLayerObject.GetPos());

                    TimerController.Instance.AddTimer(0.4f, OnFinishSkillSpawnEffect, null, aLayerObject);

                    ParticleManager.Instance.Play("HealSickBlock", aLayerObject.GetPos());
                }
            }
        }

        // One extra count covers the OnWaitedRemakeSkill timer below. For example, 2 spawned
        // blocks set WaitCounter to 3.
        WaitCounter = aSpawnCount + 1;

        if (iIsRemake == true)
        {
            // For example, iCount 3 with only 2 spawned blocks breaks 1 sick block of any subtype
            // (-1).
            if (aSpawnCount < iCount)
            {
                int aBreakCount = iCount - aSpawnCount;
                AttackManager.Instance.DoBreakSickBlock(-1, aBreakCount);
            }
        }

        // This timer is counted in WaitCounter together with the spawn timers, so EndSpSkill
        // runs once.
        TimerController.Instance.AddTimer(0.5f, OnWaitedRemakeSkill);
    }

    /// <summary>
    /// Works like RemakeSkill, except that the cured blocks are healed through
    /// OnFinishHealSpawnEffect rather than turned into skills. The shortfall is always broken here.
    /// </summary>
    private void RemakeHeal(int iSubType, int iCount)
    {
        List<ColorBlock> aColorBlock = GetShuffleSickColorBlocks(iSubType, iCount);

        int aSpawnCount = 0;

        for (int i = 0; i < iCount; i++)
        {
            if (i < aColorBlock.Count)
            {
                aColorBlock[i].ColorBlockHealth.RecoverSick(-1, true, true);

                LayerObject aLayerObject = LayerObjectManager.Instance.GetLayerObject(aColorBlock[i].IdX, aColorBlock[i].IdY);

                if (aLayerObject != null)
                {
                    aSpawnCount++;
                    ParticleManager.Instance.Play("SpawnSkillBlockEffect", aLayerObject.GetPos());

                    // The ColorBlock at the LayerObject's coordinates is carried on the timer for
                    // OnFinishHealSpawnEffect.
                    TimerController.Instance.AddTimer(0.4f, OnFinishHealSpawnEffect, null, ColorBlockManager.Instance.GetBlockByID(aLayerObject.IdX, aLayerObject.IdY));

                    ParticleManager.Instance.Play("HealSickBlock", aLayerObject.GetPos());
                }
            }
        }

        // Adds to WaitCounter instead of replacing it, so the count still covers the timers
        // RemakeSkill started. For example, 2 skill spawns plus 3 heal spawns give (2 + 1) + (3 +
        // 1) = 7 callbacks before EndSpSkill.
        WaitCounter += aSpawnCount + 1;

        if (aSpawnCount < iCount)
        {
            int aBreakCount = iCount - aSpawnCount;
            // The break call has no callback; only this method's 0.5 s timer and the spawn timers
            // count toward WaitCounter.
            AttackManager.Instance.DoBreakSickBlock(-1, aBreakCount);
        }

        TimerController.Instance.AddTimer(0.5f, OnWaitedRemakeSkill);
    }

    /// <summary>
    /// Drops blocks on each call (twice after a combined remake), but ends the skill only when the
    /// shared counter runs out.
    /// </summary>
    private void OnWaitedRemakeSkill(TimerController.TIMER iTimer)
    {
        ColorBlockManager.Instance.FallBlocksForSpSkill();

        WaitCounter--;
        if (WaitCounter <= 0)
        {
            EndSpSkill();
        }
    }

    private void OnFinishSkillSpawnEffect(TimerController.TIMER iTimer)
    {
        // Without SpData the block is left unchanged, but the counter still decrements so the
        // skill can end.
        if (SpData != null)
        {
            AttackData.SKILL_DATA aSkillData = new AttackData.SKILL_DATA()
            {
                SkillID = SpData.effects[EffectIndex].skillid,
                SkillLevel = SpData.effects[EffectIndex].skilllevel,
                ShimobeIndex = DoneShimobeIndex
            };

            (iTimer.Object as LayerObject).ChangeLayerObjectToSkill(aSkillData);
            // Refreshes the skill block count after the conversion.
            GameManager.Instance.RedrawSkillBlockCount();
        }

        WaitCounter--;

        if (WaitCounter <= 0)
        {
            EndSpSkill();
        }
    }

    private void OnFinishHealSpawnEffect(TimerController.TIMER iTimer)
    {
        (iTimer.Object as ColorBlock).BlockToHeal();

        WaitCounter--;
        if (WaitCounter <= 0)
        {
            EndSpSkill();
        }
    }

    /// <summary>
    /// Particle callback for the first spawnskill block; intentionally does nothing.
    /// </summary>
    private void OnActionSpawnSkillBlockEffect()
    {
    }

    /// <summary>
    /// Parses the "from-to" subtype again at hit time, e.g. "1,2-3" gives from [1, 2] and to [3].
    /// It ends the skill even when the format is invalid.
    /// </summary>
    private void OnHitColorChangeEffect(TimerController.TIMER iTimer)
    {
        string aChangeStr = SpData.effects[EffectIndex].subtype;
        string[] aChangeGroupWords = aChangeStr.Split('-');

        if (aChangeGroupWords.Length == 2)
        {
            string[] aChangeFromWords = aChangeGroupWords[0].Split(',');
            string[] aChangeToWords = aChangeGroupWords[1].Split(',');

            int[] aChangeFromColors = new int[aChangeFromWords.Length];
            int[] aChangeToColors = new int[aChangeToWords.Length];

            for (int i = 0; i < aChangeFromWords.Length; i++)
            {
                aChangeFromColors[i] = int.Parse(aChangeFromWords[i]);
            }
            for (int i = 0; i < aChangeToWords.Length; i++)
            {
                aChangeToColors[i] = int.Parse(aChangeToWords[i]);
            }

            ColorBlockManager.Instance.ChangeColorBlocks(aChangeFromColors, aChangeToColors);
        }

        EndSpSkill();
    }

    /// <summary>
    /// Checks, before a color change is used, whether any block with one of the "from" colors
    /// exists. It returns false when the subtype lacks exactly one '-', so the "to" side is not
    /// read.
    /// </summary>
    public bool GetIsEnableColorChange(SpMaster.SP_DATA iSpData, int iEffectIndex)
    {
        string aChangeStr = iSpData.effects[iEffectIndex].subtype;
        string[] aChangeGroupWords = aChangeStr.Split('-');

        if (aChangeGroupWords.Length == 2)
        {
            string[] aChangeFromWords = aChangeGroupWords[0].Split(',');

            int[] aChangeFromColors = new int[aChangeFromWords.Length];

            for (int i = 0; i < aChangeFromWords.Length; i++)
            {
                aChangeFromColors[i] = int.Parse(aChangeFromWords[i]);
            }

            return ColorBlockManager.Instance.GetIsExistBaseColorBlocks(aChangeFromColors);
        }

        return false;
    }

    private void OnEndAttackAll()
    {
        EndSpSkill();
    }

    private void OnFinishRecoverEffect(TimerController.TIMER iTimer)
    {
        EndSpSkill();
    }

    private void OnStopGotBuffEffect()
    {
        EndSpSkill();
    }

    /// <summary>
    /// Example: with 3 effects, EffectIndex 1 leads to DoSpSkill for index 2 (3 &gt; 2), and at
    /// index 2 the done delegate runs (3 &gt; 3 is false).
    /// </summary>
    private void EndSpSkill()
    {
        // Hides the overlay before the next effect starts, because most following branches call
        // ShowDark again.
        DarkEffectBase.Instance.HideDark();


        if (SpData.effects.Length > EffectIndex + 1)
            DoSpSkill(TargetShimobe, SpData.spId, OnDoneSpSkillDelegate, EffectIndex + 1);
        else if (OnDoneSpSkillDelegate != null)
            OnDoneSpSkillDelegate();
    }

    private void OnEndHitMeteoEffect()
    {
        Counter--;
        if (Counter == 0)
        {
            ColorBlockManager.Instance.ContinueSkill();
        }
    }

    /// <summary>
    /// Picks sick Shimobes according to the effect's target: "all", one "random" sick one, "self"
    /// (Me) or "other" (everyone except Me). Any other target yields an empty list.
    /// </summary>
    private List<Shimobe> GetTargetSickedShimobes()
    {
        List<Shimobe> aSickedShimobeList = new List<Shimobe>();

        int aShimobeCount = ShimobeManager.Instance.GetShimobeCount();

        switch (SpData.effects[EffectIndex].target)
        {
            case "all":
                //じもべ全員
                for (int i = 0; i < aShimobeCount; i++)
                {
                    Shimobe aSickShimobe = ShimobeManager.Instance.GetShimobeByIndex(i, true);

                    if (aSickShimobe.MyHealth.IsHealthy() == false)
                    {
                        aSickedShimobeList.Add(aSickShimobe);
                    }
                }
                break;
            case "random":
                // The first pass counts the sick Shimobes, so the second pass can stop at the
                // aRandom-th one.
                int aTotalSickedShimobeCount = 0;

                for (int i = 0; i < aShimobeCount; i++)
                {
                    Shimobe aSickShimobe = ShimobeManager.Instance.GetShimobeByIndex(i, true);

                    if (aSickShimobe.MyHealth.IsHealthy() == false)
                    {
                        aTotalSickedShimobeCount++;
                    }
                }

                if (aShimobeCount > 0)
                {
                    int aRandom = RandomManager.Range(0, aTotalSickedShimobeCount);

                    int aCount = 0;

                    for (int i = 0; i < aShimobeCount; i++)
                    {
                        Shimobe aSickShimobe = ShimobeManager.Instance.GetShimobeByIndex(i, true);

                        if (aSickShimobe.MyHealth.IsHealthy() == false)
                        {
                            // For example, with sick Shimobes at indices 1 and 4 and aRandom 1,
                            // index 1 only advances aCount to 1, and index 4 is picked.
                            if (aCount == aRandom)
                            {
                                aSickedShimobeList.Add(aSickShimobe);
                                break;
                            }
                          else
                          { 
                            aCount++;
                          }
                        }
                    }
                }
 
                break;
            case "self":
                //自分
                if (Me.MyHealth.IsHealthy() == false)
                {
                    aSickedShimobeList.Add(Me);
                }
                break;
            case "other":
                //自分以外
                for (int i = 0; i < aShimobeCount; i++)
                {
                    Shimobe aSickShimobe = ShimobeManager.Instance.GetShimobeByIndex(i, true);

                    if (aSickShimobe != Me && aSickShimobe.MyHealth.IsHealthy() == false)
                    {
                        aSickedShimobeList.Add(aSickShimobe);
                    }
                }
                break;
        }

        return aSickedShimobeList;
    }

    /// <summary>
    /// Same target rules as GetTargetSickedShimobes, but the test is GetLeftSpCounter() &gt; 0
    /// instead of being unhealthy.
    /// </summary>
    private List<Shimobe> GetNotFullSpGaugeShimobes()
    {
        List<Shimobe> aNotFullSpGaugeShimobeList = new List<Shimobe>();

        int aShimobeCount = ShimobeManager.Instance.GetShimobeCount();

        switch (SpData.effects[EffectIndex].target)
        {
            case "all":
                //じもべ全員
                for (int i = 0; i < aShimobeCount; i++)
                {
                    Shimobe aNotFullSpGaugeShimobe = ShimobeManager.Instance.GetShimobeByIndex(i, true);

                    if (aNotFullSpGaugeShimobe.GetLeftSpCounter() > 0)
                    {
                        aNotFullSpGaugeShimobeList.Add(aNotFullSpGaugeShimobe);
                    }
                }
                break;
            case "random":
                // Counts matching Shimobes, not colors; it serves as the upper bound for the
                // random pick below.
                int aTotalColorCount = 0;

                for (int i = 0; i < aShimobeCount; i++)
                {
                    Shimobe aNotFullSpGaugeShimobe = ShimobeManager.Instance.GetShimobeByIndex(i, true);

                    if (aNotFullSpGaugeShimobe.GetLeftSpCounter() > 0)
                    {
                        aTotalColorCount++;
                    }
                }

                if (aShimobeCount > 0)
                {
                    int aRandom = RandomManager.Range(0, aTotalColorCount);

                    int aCount = 0;

                    for (int i = 0; i < aShimobeCount; i++)
                    {
                        Shimobe aNotFullSpGaugeShimobe = ShimobeManager.Instance.GetShimobeByIndex(i, true);

                        if (aNotFullSpGaugeShimobe.GetLeftSpCounter() > 0)
                        {
                            // The pick works as in GetTargetSickedShimobes: the aRandom-th
                            // matching Shimobe in index order is selected.
                            if (aCount == aRandom)
                            {
                                aNotFullSpGaugeShimobeList.Add(aNotFullSpGaugeShimobe);
                                break;
                            }
                           else
                           {
                            aCount++;
                           }
                        }
                    }
                }
                break;
            case "self":
                //自分
                if (Me.GetLeftSpCounter() > 0)
                {
                    aNotFullSpGaugeShimobeList.Add(Me);
                }
                break;
            case "other":
                for (int i = 0; i < aShimobeCount; i++)
                {
                    Shimobe aNotFullSpGaugeShimobe = ShimobeManager.Instance.GetShimobeByIndex(i, true);

                    if (aNotFullSpGaugeShimobe != Me && aNotFullSpGaugeShimobe.GetLeftSpCounter() > 0)
                    {
                        aNotFullSpGaugeShimobeList.Add(aNotFullSpGaugeShimobe);
                    }
                }
                break;
        }

        return aNotFullSpGaugeShimobeList;
    }
}
