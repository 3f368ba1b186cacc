/*
 * Displays one special-effect creature in a scrolling list: it loads the creature's icon and
 * writes the final-evolution stats multiplied by the creature's special rates. Data comes from the
 * open dialog's list at the scroll index, and the icon load releases this row's pending count.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 特効しもべの最終進化ステータスを表示するユニット
/// </summary>
public class OooShimobeUnit : InfiniteScrollBaseItem
{
    [SerializeField] private IconUnit IconUnit;
    [SerializeField] private Text InfoText;

    public override void UpdateItem(InfiniteScroll parent, int count)
    {
        OnInitializedDelegate = parent.DecWaitInitializeCount;

        // The scroll count indexes the dialog's list directly, so the list must hold at least as
        // many entries as there are rows.
        ShimobeMaster.ShimobeMasterData lMasterData = OooShimobesDialog.Instance.OooShimobes[count];
        this.IconUnit.Initialize(8, lMasterData.shimobeId, 1, OnInitializedIcon, true);

        // 最終進化時のステータス
        ShimobeData lShimobeData = new ShimobeData();
        // Stats come from the creature at its maximum state rather than from any owned instance.
        lShimobeData.InitMax(lMasterData.shimobeId);

        // 倍率未設定なら等倍
        float lLifeRate = (lMasterData.OooHP != 0f) ? lMasterData.OooHP : 1f;
        float lAttackRate = (lMasterData.OooStatusUpValue != 0f) ? lMasterData.OooStatusUpValue : 1f;
        float lHealingRate = (lMasterData.OooHealing != 0f) ? lMasterData.OooHealing : 1f;

        string lInfo = string.Empty;
        lInfo += "<color=#00ff00>※最終進化LV50【特効】</color>\n";
        lInfo += "体力：<color=#00ffff>" + (int)(lShimobeData.Life * lLifeRate) + "</color>\n";
        lInfo += "攻撃：<color=#00ffff>" + (int)(lShimobeData.Attack * lAttackRate) + "</color>\n";
        lInfo += "回復：<color=#00ffff>" + (int)(lShimobeData.Healing * lHealingRate) + "</color>\n";
        // The EP boost line appears only for a rate above 1.
        if (lMasterData.OooTreatureUpValue > 1f)
        {
            lInfo += "EPブースト倍率：<color=#ffff00>" + lMasterData.OooTreatureUpValue + "倍</color>\n";
        }
        this.InfoText.text = lInfo;
    }

    private void OnInitializedIcon()
    {
        DecWaitInitializeCount(1);
    }
}
