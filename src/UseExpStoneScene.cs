/*
 * Lets the player spend experience stones on one shimobe and previews the outcome before
 * committing. Show instantiates the prefab, stores the shimobe id and hands the object to
 * BaseShow. PreInitialize and Active read the shimobe from MyStatus and show its current state.
 * Each counter change reruns AddExp with the stone total to refresh the preview and the button
 * limits. Using the stones consumes the items, applies the experience and saves; when the save
 * callback arrives, an effect, a moving fire tween and a gauge animation play while back
 * navigation is turned off.
 */
using UnityEngine;

public class UseExpStoneScene : BaseScene, APIBase.IAPIBaseEventHandler
{
    public static UseExpStoneScene Instance;

    [SerializeField]
    private ShimobeLabelUnit ShimobeLabelUnit;

    [SerializeField]
    private ResultShimobeUnit ResultShimobeUnit;

    [SerializeField]
    private ExpStoneUnits ExpStoneUnits;

    [SerializeField]
    private SGButtonEx UseExpStoneButton;

    [SerializeField]
    private SGButton SkipButton;

    [SerializeField]
    private ParticleSystem UseExpStoneEffect;

    [SerializeField]
    private ParticleSystem UseExpStoneFire;

    /// <summary>
    /// Read again from MyStatus on every InitializeShimobeState, so it reflects changes made while
    /// the scene was hidden.
    /// </summary>
    private ShimobeData TargetShimobeData;

    /// <summary>
    /// Result of the committed AddExp in OnClickUseItemButton, held until the save callback
    /// displays it.
    /// </summary>
    private Result ShimobeDataResult;

    private int MyShimobeId;

    /// <summary>
    /// 0 marks a save started by OnClickUseItemButton; SaveAtDappi sets 1 so that APIEventHandler
    /// skips the effect.
    /// </summary>
    private int SaveType;

    void Awake()
    {
        Instance = this;
    }

    public static void Show(bool iIsDeleteAllScene = false, int iShimobeId = 0)
    {
        string sceneName = "UseExpStoneScene";

        GameObject tran = Instantiate(Resources.Load("Prefabs/UI/Scene/" + sceneName)) as GameObject;
        UseExpStoneScene tranScene = tran.GetComponent<UseExpStoneScene>();
        // Set before BaseShow so that PreInitialize reads the right id; if none is passed it stays
        // 0.
        tranScene.MyShimobeId = iShimobeId;

        tran.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
    }

    public override void PreInitialize()
    {
        NetLog.Log.d(this.SceneName + ".PreInitialize");
        // This count is released in OnInitializedExpStoneUnits; InitializeShimobeState adds a
        // second one for the label unit.
        this.IncWaitInitializeCount();

        this.ExpStoneUnits.Initialize(this, OnInitializedExpStoneUnits);

        this.InitializeShimobeState(this.MyShimobeId);

        // The skip button appears only while the gauge animation runs, and the use button stays
        // off until a positive total is chosen.
        this.SkipButton.gameObject.SetActive(false);

        SetUseItemButtonEnable(false);
    }

    private void OnInitializedExpStoneUnits()
    {
        this.DecWaitInitializeCount();
    }

    public override void Initialize()
    {
        Scenario.Instance.PlayScenario("UseExpStone");
    }

    private void OnDestroy()
    {
        LeanTween.cancel(UseExpStoneFire.gameObject);
    }

    public override void OnHidden()
    {
        base.OnHidden();
    }

    public override void Active()
    {
        NetLog.Log.d("UseExpStoneScene.Active");

        // Reloads the shimobe and the preview whenever the scene becomes active again.
        this.InitializeShimobeState(this.MyShimobeId);
    }

    private void InitializeShimobeState(int iShimobeId)
    {
        this.TargetShimobeData = MyStatus.status.GetUserShimobeData(iShimobeId);

        this.IncWaitInitializeCount();
        this.ShimobeLabelUnit.Initialize(this.TargetShimobeData, this.OnInitializedShimobeLabelUnit);

        // Adding 0 gives the current state as the preview baseline and tells whether the counters
        // must stop at max level.
        Result result = this.TargetShimobeData.AddExp(0, false);
        this.ResultShimobeUnit.Initialize(null, -1, this.OnFinishDappi);
        ShimobeMaster.ShimobeMasterData shimobeData = ShimobeMaster.GetShimobeDataById((int)this.TargetShimobeData.shimobeId);
        this.ResultShimobeUnit.SetResult(this.TargetShimobeData, result, true, false);
        this.ExpStoneUnits.ResetPlusMinusButton(result.isMaxLevel);
    }

    private void OnInitializedShimobeLabelUnit()
    {
        this.DecWaitInitializeCount();
    }

    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        NetLog.Log.d("ItemListDialog.APIEventHandler...", iSender, iSuccess);
        Disabler.Instance.Hide();
        // Only a SaveType 0 save plays the effect; other senders and SaveType 1 saves only hide
        // the disabler.
        if (iSender is APIUserSave && SaveType == 0)
        {
            // Input stays blocked until the fire tween ends in OnFinishMoveFire.
            Disabler.Instance.Show(false, false);

            int sumExp = this.ExpStoneUnits.GetSumExp();
            this.ResultShimobeUnit.RefreshResult(this.ShimobeDataResult, true, false);

            // Back navigation stays off until OnCompleteAnimation.
            SceneManager.Instance.SetIsEnableBack(false);

            this.UseExpStoneEffect.Play();
            this.UseExpStoneFire.gameObject.transform.localPosition = Vector3.zero;
            // The fire starts at the origin, waits 0.6 s, then moves to (-262, 592) over 0.9 s, so
            // it lands 1.5 s after the save.
            LeanTween.moveLocal(this.UseExpStoneFire.gameObject, new Vector3(-262f, 592f, 0f), 0.9f).setDelay(0.6f).setEase(LeanTweenType.easeOutQuad).setOnComplete(this.OnFinishMoveFire);

            // The stones are used up, so counters go back to zero and the limits come from the
            // committed result.
            this.ExpStoneUnits.InitializeCounters();
            this.ExpStoneUnits.ResetPlusMinusButton(this.ShimobeDataResult.isMaxLevel);

            SetUseItemButtonEnable(false);

            SoundManager.Instance.PlaySe("SE_USEEXP");
        }

    }

    private void OnFinishMoveFire()
    {
        Disabler.Instance.Hide();
        SoundManager.Instance.PlaySe("SE_SKILL_SPAWN");
        this.ResultShimobeUnit.StartAnimation(OnCompleteAnimation);

        this.SkipButton.gameObject.SetActive(true);
    }

    private void OnCompleteAnimation()
    {
        SceneManager.Instance.SetIsEnableBack(true);
        this.SkipButton.gameObject.SetActive(false);
    }

    private void SetUseItemButtonEnable(bool iIsEnable)
    {
        UseExpStoneButton.SetEnabled(iIsEnable, false);
    }

    public void OnClickUseItemButton()
    {
        // Items are consumed, the counts go to mission data and the experience is applied before
        // saving, and the visual feedback waits for the save callback.
        int sumExp = this.ExpStoneUnits.GetSumExp();
        ExpStoneUnit.USE_ITEM_INFO[] useItemInfos = this.ExpStoneUnits.GetUseItemInfos();
        for (int i = 0; i < useItemInfos.Length; ++i)
        {
            MyStatus.status.UseItem(useItemInfos[i].itemId, useItemInfos[i].count);
        }

        System.Collections.Generic.List<int> useCounts = new System.Collections.Generic.List<int>();
        for(int i=0;i<useItemInfos.Length;++i) {
            useCounts.Add(useItemInfos[i].count);
        }

        UserMissionData.Instance.UsedExpStone(useCounts, true);

        // The preview paths pass true; this call passes false, and its result is kept for display
        // once the save returns.
        this.ShimobeDataResult = this.TargetShimobeData.AddExp(sumExp, false);

        IGAWorks.Retention("useexpstone");

        MyStatus.status.UpdateFreeData();
        // Blocks input during the save; APIEventHandler hides it first.
        Disabler.Instance.Show(false, true);
        this.SaveType = 0;
        APIUserSave.Exec("UseExpStone", this, null, false);
    }

    public void SelectedItem(ItemListScript iItemListScript)
    {
        // Marks the one matching item and clears all others; if nothing matches, every item ends
        // up deselected.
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
        // A total of 0 leaves the use button off; any positive total turns it on.
        int sumExp = this.ExpStoneUnits.GetSumExp();
        Result result = this.TargetShimobeData.AddExp(sumExp, true);
        this.ResultShimobeUnit.RefreshResult(result, false, false);
        this.ExpStoneUnits.ResetPlusMinusButton(result.isMaxLevel);

        SetUseItemButtonEnable(sumExp > 0);
    }

    public bool GetIsMaxLevel()
    {
        // Recomputed from the current counters on each call.
        return TargetShimobeData.AddExp(this.ExpStoneUnits.GetSumExp(), true).isMaxLevel;
    }

    public void OnPressMaxButton()
    {
        // Counters are cleared first so the automatic maximum is counted from zero, and the
        // preview is then refreshed.
        this.ExpStoneUnits.InitializeCounters();
        this.ExpStoneUnits.SetAutoMaxCounter();
        this.OnPressPlusMinusButton();

    }

    private void OnFinishDappi() {
        // Recomputes the counter limits from the shimobe's current data.
        Result result = this.TargetShimobeData.AddExp(0, false);
        this.ExpStoneUnits.ResetPlusMinusButton(result.isMaxLevel);
    }

    public void SaveAtDappi()
    {
        MyStatus.status.UpdateFreeData();
        // The next save callback will skip the effect branch.
        this.SaveType = 1;
    }
}
