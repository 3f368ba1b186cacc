/*
 * Lets the player spend plus items that raise a shimobe's life, attack and healing bonuses, and
 * previews the result before committing. Show instantiates the prefab, stores the shimobe id and
 * passes the object to BaseShow. PreInitialize and Active read the shimobe from MyStatus and show
 * its bonuses through AddPlus with zero amounts. Counter changes rerun AddPlus with the three
 * totals to refresh the preview and the per-stat button limits. Using the items consumes them,
 * applies the bonuses and saves; the save callback then plays an effect, a fire tween and a gauge
 * animation while back navigation is turned off.
 */
using UnityEngine;

public class UsePlusScene : BaseScene, APIBase.IAPIBaseEventHandler
{
    public static UsePlusScene Instance;

    [SerializeField]
    private ShimobeLabelUnit ShimobeLabelUnit;

    [SerializeField]
    private ResultShimobeUnit ResultShimobeUnit;

    [SerializeField]
    private PlusUnits PlusUnits;

    [SerializeField]
    private SGButtonEx UsePlusButton;

    [SerializeField]
    private SGButton SkipButton;

    [SerializeField]
    private ParticleSystem UsePlusEffect;

    [SerializeField]
    private ParticleSystem UsePlusFire;

    /// <summary>
    /// Read again from MyStatus on every InitializeShimobeState.
    /// </summary>
    private ShimobeData TargetShimobeData;

    /// <summary>
    /// Committed AddPlus result from OnClickUseItemButton, shown when the save returns.
    /// </summary>
    private Result ShimobeDataResult;

    private int MyShimobeId;

    /// <summary>
    /// 0 for a save from OnClickUseItemButton; SaveAtDappi sets 1 so the effect is skipped.
    /// </summary>
    private int SaveType;

    void Awake()
    {
        Instance = this;
    }

    public static void Show(bool iIsDeleteAllScene = false, int iShimobeId = 0)
    {
        string sceneName = "UsePlusScene";

        GameObject tran = Instantiate(Resources.Load("Prefabs/UI/Scene/" + sceneName)) as GameObject;
        UsePlusScene tranScene = tran.GetComponent<UsePlusScene>();
        // Must be set before BaseShow so that PreInitialize reads this id.
        tranScene.MyShimobeId = iShimobeId;

        tran.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
    }

    public override void PreInitialize()
    {
        NetLog.Log.d(this.SceneName + ".PreInitialize");
        // Released in OnInitializedPlusUnits; InitializeShimobeState holds a second count for the
        // label unit.
        this.IncWaitInitializeCount();

        this.PlusUnits.Initialize(this, OnInitializedPlusUnits);

        this.InitializeShimobeState(this.MyShimobeId);

        this.SkipButton.gameObject.SetActive(false);

        SetUseItemButtonEnable(false);
    }

    private void OnInitializedPlusUnits()
    {
        this.DecWaitInitializeCount();
    }

    public override void Initialize()
    {
        Scenario.Instance.PlayScenario("UsePlus");
    }

    private void OnDestroy()
    {
        LeanTween.cancel(UsePlusFire.gameObject);
    }

    public override void OnHidden()
    {
        base.OnHidden();
    }

    public override void Active()
    {
        NetLog.Log.d("UsePlusScene.Active");

        // Reloads the shimobe and its bonus preview each time the scene becomes active again.
        this.InitializeShimobeState(this.MyShimobeId);
    }

    private void InitializeShimobeState(int iShimobeId)
    {
        this.TargetShimobeData = MyStatus.status.GetUserShimobeData(iShimobeId);

        this.IncWaitInitializeCount();
        this.ShimobeLabelUnit.Initialize(this.TargetShimobeData, this.OnInitializedShimobeLabelUnit);

        // Zero amounts give the current bonuses and the per-stat max flags that cap each row of
        // plus and minus buttons.
        Result baseResult = this.TargetShimobeData.AddPlus(0, 0, 0, true);
        this.ResultShimobeUnit.Initialize(null, -1, null);
        ShimobeMaster.ShimobeMasterData shimobeData = ShimobeMaster.GetShimobeDataById((int)this.TargetShimobeData.shimobeId);
        this.ResultShimobeUnit.SetResult(this.TargetShimobeData, baseResult, true, true);
        this.PlusUnits.ResetPlusMinusButton(baseResult.isMaxLifePlus, baseResult.isMaxAttackPlus, baseResult.isMaxHealingPlus);
    }

    private void OnInitializedShimobeLabelUnit()
    {
        this.DecWaitInitializeCount();
    }

    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        NetLog.Log.d("ItemListDialog.APIEventHandler...", iSender, iSuccess);
        Disabler.Instance.Hide();
        // Only a SaveType 0 APIUserSave starts the effect; any other callback just hides the
        // disabler.
        if (iSender is APIUserSave && SaveType == 0)
        {
            Disabler.Instance.Show(false, false);

            ItemMaster.PLUS sumPlus = this.PlusUnits.GetSumPlus();
			// Read after the bonuses were committed, so the flags show which stats are now at
			// maximum.
			Result resultResult = this.TargetShimobeData.AddPlus(0, 0, 0, true);
            this.ResultShimobeUnit.RefreshResult(this.ShimobeDataResult, true, true);

            SceneManager.Instance.SetIsEnableBack(false);

            this.UsePlusEffect.Play();
            this.UsePlusFire.gameObject.transform.localPosition = Vector3.zero;
            // Starts at the origin, waits 0.6 s, then moves to (-262, 592) over 0.9 s before
            // OnFinishMoveFire runs.
            LeanTween.moveLocal(this.UsePlusFire.gameObject, new Vector3(-262f, 592f, 0f), 0.9f).setDelay(0.6f).setEase(LeanTweenType.easeOutQuad).setOnComplete(this.OnFinishMoveFire);

            this.PlusUnits.InitializeCounters();
            this.PlusUnits.ResetPlusMinusButton(resultResult.isMaxLifePlus, resultResult.isMaxAttackPlus, resultResult.isMaxHealingPlus);

            SetUseItemButtonEnable(false);

            SoundManager.Instance.PlaySe("SE_USEEXP");
        }
    }

    private void OnFinishMoveFire()
    {
        // Lifts the input block that was set in APIEventHandler before the tween.
        Disabler.Instance.Hide();
        SoundManager.Instance.PlaySe("SE_SKILL_SPAWN");

        this.SkipButton.gameObject.SetActive(true);
        this.ResultShimobeUnit.StartAnimation(OnCompleteAnimation);
    }

    private void OnCompleteAnimation()
    {
        SceneManager.Instance.SetIsEnableBack(true);
        this.SkipButton.gameObject.SetActive(false);

        // After the animation, counters and limits are rebuilt from the shimobe's current bonuses,
        // and the use button stays off until new amounts are chosen.
        Result resultResult = this.TargetShimobeData.AddPlus(0, 0, 0, true);
        this.PlusUnits.InitializeCounters();
        this.PlusUnits.ResetPlusMinusButton(resultResult.isMaxLifePlus, resultResult.isMaxAttackPlus, resultResult.isMaxHealingPlus);

        SetUseItemButtonEnable(false);
    }

    private void SetUseItemButtonEnable(bool iIsEnable)
    {
        UsePlusButton.SetEnabled(iIsEnable, false);
    }

    public void OnClickUseItemButton()
    {
        // Consumes the items before applying the summed bonuses and saving; the visual feedback
        // waits for the save callback.
        ItemMaster.PLUS sumPlus = this.PlusUnits.GetSumPlus();
        PlusUnit.USE_ITEM_INFO[] useItemInfos = this.PlusUnits.GetUseItemInfos();
        for (int i = 0; i < useItemInfos.Length; ++i)
        {
            MyStatus.status.UseItem(useItemInfos[i].itemId, useItemInfos[i].count);
        }

        System.Collections.Generic.List<int> useCounts = new System.Collections.Generic.List<int>();
        for (int i = 0; i < useItemInfos.Length; ++i)
        {
            useCounts.Add(useItemInfos[i].count);
        }

        // The preview paths pass true; this one passes false, and its result is kept for display.
        this.ShimobeDataResult = this.TargetShimobeData.AddPlus(sumPlus.plushp, sumPlus.plusattack, sumPlus.plushealing, false);


        IGAWorks.Retention("usePlus");

        MyStatus.status.UpdateFreeData();
        // Input stays blocked until APIEventHandler hides the disabler.
        Disabler.Instance.Show(false, true);
        this.SaveType = 0;
        APIUserSave.Exec("UsePlus", this, null, false);
    }

    public void SelectedItem(ItemListScript iItemListScript)
    {
        // Only the matching item stays selected; with no match, every item is cleared.
        for (int i = 0; i < MyStatus.status.itemDataList.Count; ++i)
        {
            if ((int)MyStatus.status.itemDataList[i].id == iItemListScript.GetItemId())
            {
                MyStatus.status.itemDataList[i].selected = true;
            }
            else
            {
                MyStatus.status.itemDataList[i].selected = false;
            }
        }
    }

    public void Skip()
    {
        this.ResultShimobeUnit.SkipGaugeAnimation();
    }

    public void OnPressPlusMinusButton()
    {
        ItemMaster.PLUS sumPlus = this.PlusUnits.GetSumPlus();
        Result result = this.TargetShimobeData.AddPlus(sumPlus.plushp, sumPlus.plusattack, sumPlus.plushealing, true);

        this.ResultShimobeUnit.RefreshResult(result, false, true);
        this.PlusUnits.ResetPlusMinusButton(result.isMaxLifePlus, result.isMaxAttackPlus, result.isMaxHealingPlus);

        // The button is enabled when the three totals add up to more than zero, so life 2, attack
        // 0 and healing 0 turns it on.
        SetUseItemButtonEnable(sumPlus.plushp + sumPlus.plusattack + sumPlus.plushealing > 0);
    }

    public void SaveAtDappi()
    {
        MyStatus.status.UpdateFreeData();
        // Makes the next save callback skip the effect branch.
        this.SaveType = 1;
    }
}
