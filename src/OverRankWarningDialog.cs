/*
 * Query dialog that warns when the selected dungeon is above the player's rank and carries a check
 * mark whose state is kept in PlayerPrefs. It reuses QueryDialog's OK and Cancel buttons and its
 * close callback. PreInitialize builds the message from the selected dungeon's guide rank and
 * restores the check state.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverRankWarningDialog : QueryDialog
{
    public GameObject hideOverRankWarningCheck;
    private bool isHardMode;

    public OverRankWarningDialog() : base()
    { }

    public static GameObject ShowOverRankWariningDialog(bool iIsHardMode, OnCloseQueryDialog iDelegate = null, bool isForce = true, bool isShowClose = true, bool isFatal = false, bool positiveIsRed = false, bool negativeIsRed = false)
    {
        var new_dialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/OverRankWarningDialog")) as GameObject;

        OverRankWarningDialog dialog_script = new_dialog.GetComponent<OverRankWarningDialog>();
        dialog_script.isHardMode = iIsHardMode;
        dialog_script.isIgnorePressBack = true;
        // Each button is enabled unless its matching red flag is set, so both are enabled by
        // default.
        dialog_script.OKButton.SetEnabled(!positiveIsRed, true);
        dialog_script.CancelButton.SetEnabled(!negativeIsRed, true);
        if (iDelegate != null) dialog_script.SetOnCloseQueryDialog(iDelegate);

        // 「ダンジョンを選んでください」ダイアログのSetAsLastSibling を防止するために、強制表示
        DialogManager.Instance.Show(new_dialog, true, null, 0, false, false);

        return new_dialog;
    }

    public override void PreInitialize()
    {
        int guideOfUserRank = MyStatus.status.DungeonManager.GetSelectedDungeonData().GuideOfUserRank;
        messageText.text = SystemSettings.Words.Descriptions.OVERRANKWARNING1 + guideOfUserRank + SystemSettings.Words.Descriptions.OVERRANKWARNING2;
        // Any stored value above zero shows the check; when the key is absent, the default 0
        // leaves it hidden.
        hideOverRankWarningCheck.SetActive(PlayerPrefs.GetInt(PlayerPrefsKey.HIDE_OVERRANKWARNING, 0) > 0);
    }

    public void OnPressHideOverRankWarning()
    {
        hideOverRankWarningCheck.SetActive(!hideOverRankWarningCheck.activeSelf);
        // Stores 1 when the check is now visible and 0 otherwise, saving at once rather than
        // waiting for a later save.
        PlayerPrefs.SetInt(PlayerPrefsKey.HIDE_OVERRANKWARNING, hideOverRankWarningCheck.activeSelf == false ? 0 : 1);
        PlayerPrefs.Save();
    }
}
