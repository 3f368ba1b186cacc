/*
 * Animates a treasure chest's experience gauge from the value before a draw to the value after it,
 * using one tween per level crossed. Show stores the chest's master data in a static field that
 * PreInitialize reads, so Show must run first. PreInitialize derives the before and after levels
 * and sets the starting fill, and Initialize starts the animation when experience was gained. Each
 * tween drives UpdateExpUnit, and its completion either advances the shown level or, on the last
 * tween, calls Complete, which acts only once.
 */
using UnityEngine;
using UnityEngine.UI;
using static SystemSettings;

public class OmikujiExpDialog : BaseDialog
{

    /// <summary>
    /// Passed to each tween's completion: IsLevelUp tells whether any level was gained overall, and
    /// IsLast marks the final tween.
    /// </summary>
    public struct COMPLETE_PARAMS
    {
        public bool IsLevelUp;
        public bool IsLast;

        public COMPLETE_PARAMS(bool iIsLevelUp, bool iIsLast)
        {
            this.IsLevelUp = iIsLevelUp;
            this.IsLast = iIsLast;
        }
    }

    [SerializeField]
    private NumberGauge ExpGauge = null;

    [SerializeField]
    private GameObject Completebar = null;
    
    [SerializeField]
    private Text CompleatePer = null;
    
    [SerializeField]
    private Text TreasureText;

    [SerializeField]
    private Text TreasureLevel;

    public delegate void OnCompleteAnimation();
    private OnCompleteAnimation OnCompleteAnimationDelegate = null;

    private bool IsComplete = false;
    private int LevelUpCount = 0;

    // 宝箱のレベルアップ演出用パラメータ
    private int beforeLevel = 0;
    /// <summary>
    /// Base and next are the thresholds on either side of the level. With thresholds {0, 100, 300}
    /// and 150 exp, base is 100 and next is 300.
    /// </summary>
    private int beforeExp = 0;
    private int beforeBaseExp = 0;
    private int beforeNextExp = 0;

    private int afterLevel = 0;
    private int afterExp = 0;
    private int afterBaseExp = 0;
    private int afterNextExp = 0;

    private int stockCount = 0;

    private int ViewLevel = 0;

    private int MaxLevel = 0;
    private bool IsFirstUpdate = false;
    private bool IsShowLevelUp = false;

    private int[] expArray;

    /// <summary>
    /// The field is static so that PreInitialize, which runs on the instance, can read the chest
    /// chosen in Show.
    /// </summary>
    private static OmikujiMaster.CHEST_DATA MyChestData = null;

    public static void Show()
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/OmikujiExpDialog")) as GameObject;

        MyChestData = OmikujiMaster.GetChestData(OmikujiScene.GetChestType());

        DialogManager.Instance.Show(obj);
    }

    // 初期化
    public override void PreInitialize()
    {
        //今何の宝箱のExpをアニメーションさせているのかを表示する
        TreasureText.text = MyChestData.name + Words.TREASURE_NAME;

        //結果を受け取る前の経験値
        beforeExp = OmikujiScene.GetBeforeExp(MyChestData.type);

        if (GetTreasureBeforeLevel() < OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray.Length)
        {
            //結果を受け取る前のレベル
            TreasureLevel.text = Words.LEVEL + GetTreasureBeforeLevel().ToString();
        }

        expArray = OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray;

        //最大レベルに達していない場合は通常に経験値の表示をする
        if (UserFreeData.freeData.treasureBoxes[GetTreasureNumber(MyChestData.type)].exp < expArray[expArray.Length - 1])
        {
            //結果を受け取った後の入手した経験値
            stockCount = TreasureManager.GetBeforeTreasureStockCount(MyChestData.type);
            NetLog.Log.d("GetTreasureStockCount",stockCount);

            //Before計算

            beforeLevel = GetTreasureBeforeLevel() ;

            //前のレベルまで必要なEXP
            beforeBaseExp = OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray[beforeLevel - 1];

            //配列のサイズが揃っている間のみ
            if (OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray.Length >= beforeLevel)
            {
                //次のレベルまでに必要なEXP
                beforeNextExp = OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray[beforeLevel];
            }
            

            //After計算

            //経験値
            afterExp = beforeExp + stockCount;

            //レベルを調べる
            afterLevel = GetTreasureAfterLevel();

            //前のレベルまで必要なEXP
            afterBaseExp = OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray[afterLevel - 1];

            //配列のサイズが揃っている間のみ
            if (OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray.Length >= afterLevel)
            {
                //次のレベルまでに必要なEXP
                afterNextExp = OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray[afterLevel];
            }

            ViewLevel = GetTreasureBeforeLevel();
            MaxLevel = OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray.Length;
            //設定開始
            int leftExp = beforeNextExp - beforeExp;
            int rightExp = beforeNextExp - beforeBaseExp;
            float per = (float)(rightExp - leftExp) / (float)rightExp;

            ExpGauge.InitializeByPer(per, leftExp);
            RefreshLevelText(beforeExp - beforeBaseExp, rightExp);
        }
        else
        {
            CompleatePer.text = Words.SHORT_LEVEL + Words.MAX;
        }
    }

    // 初期化終了
    public override void Initialize()
    {
        // Nothing is animated when no exp was gained.
        if (stockCount > 0)
        {
            StartAnimation();
        }
    }

    /// <summary>
    /// 実際とは関係ない経験値獲得エフェクトをかけるボタン
    /// </summary>
    public void GetTreasureExp()
    {
        // Unlike Initialize, this runs even when stockCount is 0.
        StartAnimation();
    }

    /// <summary>
    /// 現在のレベル取得
    /// </summary>
    /// <returns></returns>
    private int GetTreasureBeforeLevel()
    {
        // Counts the thresholds at or below beforeExp and stops at the last index. With {0, 100,
        // 300}, exp 150 gives 2, the index of the next threshold, and exp 500 also gives 2.
        int level = 0;
        while (OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray[level] <= beforeExp)
        {
            if (OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray.Length > level + 1)
            {
                level++;
            }
            else
            {
                return level;
            }
        }
        return level;
    }

    /// <summary>
    /// アニメーション終了後の現在のレベル取得
    /// </summary>
    /// <returns></returns>
    private int GetTreasureAfterLevel()
    {
        int level = 0;
        // This is the same scan as for the before level, but it checks the exp stored for the
        // chest's box in UserFreeData instead of beforeExp plus stock.
        while (OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray[level] <= UserFreeData.freeData.treasureBoxes[GetTreasureNumber(MyChestData.type)].exp)
        {
            if (OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray.Length > level + 1)
            {
                level++;
            }
            else
            {
                return level;
            }
        }
        return level;
    }

    /// <summary>
    /// 経験値をゲージにセットし，初期化を行う
    /// </summary>
    public void StartAnimation(OmikujiExpDialog.OnCompleteAnimation iOnCompleteAnimation = null)
    {
        if (MyChestData == null) return;

        OnCompleteAnimationDelegate = iOnCompleteAnimation;

        //EXP計算
        int countLevelUp = afterLevel - beforeLevel;

        bool left_isLevelUp = countLevelUp > 0;

        float left_leftBorder = (float)(beforeNextExp - beforeBaseExp);
        // A zero-width level counts as full, which keeps the division from dividing by zero.
        float left_rate = (left_leftBorder == 0) ? 1 : (float)(beforeExp - beforeBaseExp) / left_leftBorder;

        float right_leftBorder = (float)(afterNextExp - afterBaseExp);
        float right_rate = (right_leftBorder == 0) ? 1 : (float)(afterExp - afterBaseExp) / right_leftBorder;

        //時間調整
        float left_delay = 0;

        // Makes UpdateExpUnit skip its first call, so the gauge keeps the fill PreInitialize set.
        IsFirstUpdate = true;

        this.RefreshLevelMax(false);

        // The first tween starts at the before fill and the last ends at the after fill; any in
        // between run from 0 to 1. Each tween takes three seconds per full bar, the last one
        // stretched by 1.5 with an ease-out, and the delays add up so the tweens play back to
        // back. For example, fills 0.25 and 0.5 with one level up give 2.25 s from 0.25 to 1, then
        // 2.25 s from 0 to 0.5 starting at 2.25 s.
        for (int i = 0; i <= countLevelUp; i++)
        {
            float left_always_ChangeValue = 0.0f;
            float left_after_ChangeValue = 1.0f;

            if (i == 0)
            {
                left_always_ChangeValue = left_rate;
            }

            if (i == countLevelUp)
            {
                left_after_ChangeValue = right_rate;
            }

            COMPLETE_PARAMS param = new COMPLETE_PARAMS(left_isLevelUp, i == countLevelUp);

            float time = (left_after_ChangeValue - left_always_ChangeValue) * 3f;
            LeanTweenType easeType = LeanTweenType.linear;

            if (i == countLevelUp)
            {
                time = time * 1.5f;
                easeType = LeanTweenType.easeOutCubic;
            }

            LeanTween.value(Completebar, left_always_ChangeValue, left_after_ChangeValue, time).setDelay(left_delay).setEase(easeType).setOnUpdate(this.UpdateExpUnit).setOnComplete(this.OnCompleteResultExpUnitAnimation, param);

            left_delay += time;
        }
    }

    private void OnDestroy()
    {
        LeanTween.cancel(base.gameObject);
    }

    private void RefreshLevelMax(bool iIsMaxLevel)
    {
        Completebar.gameObject.SetActive(!iIsMaxLevel);
    }

    private void RefreshLevelText(int iBeforeExp, int iRightExp)
    {
        CompleatePer.text = iBeforeExp + " / " + iRightExp;
    }

    public void UpdateExpUnit(float iValue)
    {
        int leftExp = 0;
        // The span of the shown level, or 0 when ViewLevel is past the end of the array.
        if (expArray.Length > ViewLevel)
        {
            int beforeLevelExp = expArray[ViewLevel - 1];
            int levelExp = expArray[ViewLevel];
            leftExp = levelExp - beforeLevelExp;
        }

        if (!IsFirstUpdate)
        {

            ExpGauge.InitializeByPer(iValue, leftExp);


            // The shown value is the tween fraction of the span, truncated, so a span of 200 at
            // 0.57 reads "114 / 200".
            float total = float.Parse((leftExp * iValue).ToString());
            int currentValue = (int)total;
            RefreshLevelText(currentValue, leftExp);
        }
        else
        {
            IsFirstUpdate = false;
        }
    }

    public void OnCompleteResultExpUnitAnimation(object iValue)
    {
        COMPLETE_PARAMS param = (COMPLETE_PARAMS)iValue;

        // Each non-last tween ends on a level boundary. The voice plays, the shown level rises,
        // and the gauge restarts empty with the next level's span.
        if (param.IsLevelUp && !param.IsLast)
        {
            IsShowLevelUp = true;
            SoundManager.Instance.PlayLevelUpVoice();
        }

        if (param.IsLevelUp && !param.IsLast)
        {
            ViewLevel++;

            TreasureLevel.text = Words.LEVEL + ViewLevel;
            ExpGauge.Initialize(0, OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray[ViewLevel] - OmikujiMaster.ChestMaster.levelMaster[MyChestData.type].expArray[ViewLevel - 1]);
        }
        if (param.IsLast)
        {
            this.Complete(true);
        }
    }

    public void Complete(bool iIsShowScenario)
    {
        // IsComplete makes later calls return at once, so the voice, the ResultScreen decrement
        // and the callback happen at most once.
        if (IsComplete) return;

        IsComplete = true;

        if (MyChestData == null) return;

        // Plays the level-up voice if it has not played yet, for example when Complete runs before
        // any tween reaches a boundary.
        if (afterLevel > beforeLevel && !IsShowLevelUp)
        {
            IsShowLevelUp = true;
            SoundManager.Instance.PlayLevelUpVoice();
        }

        LeanTween.cancel(base.gameObject);

        if (ResultScreen.Instance != null)
        {
            ResultScreen.Instance.DecWaitAnimationCount();
        }

        if (OnCompleteAnimationDelegate != null)
        {
            OnCompleteAnimationDelegate();
        }
    }

    private int GetTreasureNumber(int iType)
    {
        // Returns the index of the last box whose type matches, or 0 when none matches.
        int number = 0;
        for (int i = 0; i < UserFreeData.freeData.treasureBoxes.Count; i++)
        {
            if (UserFreeData.freeData.treasureBoxes[i].type == iType)
            {
                number = i;
            }
        }
        return number;
    }

}
