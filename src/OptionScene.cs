/*
 * Option screen whose four check-mark objects serve as the on-screen state of each setting.
 * PreInitialize sets each mark from PlayerPrefs or the user's free data. Each press handler flips
 * a mark; for BGM, SE and the over-rank warning it also writes the new 0/1 to PlayerPrefs at once.
 * The push mark is only read when the screen is hidden: OnHidden copies it into the free data and
 * runs any queued user save, blocking input with the Disabler until SaveComplete.
 */
using UnityEngine;

public class OptionScene : BaseScene
{
    public GameObject bgmCheck;
    public GameObject seCheck;
    public GameObject pushCheck;
    public GameObject overRankWarningCheck;

    #region static method

    /// <summary>
    /// シーン生成
    /// </summary>
    /// <param name="iIsDeleteAllScene"></param>
    public static void Show(bool iIsDeleteAllScene = false)
    {

        const string TARGET_SCENE = "OptionScene";
        GameObject prefab;
        GameObject obj;
        OptionScene target;

        // The prefab path is built from the scene name, and the same name is passed to BaseShow.
        prefab = Resources.Load("Prefabs/UI/Scene/" + TARGET_SCENE) as GameObject;
        obj = GameObject.Instantiate(prefab) as GameObject;
        target = obj.GetComponent<OptionScene>();
        target.BaseShow(TARGET_SCENE, iIsDeleteAllScene);
    }


    #endregion

    /// <summary>
    /// 初期化準備
    /// </summary>
    public override void PreInitialize()
    {
        // Missing BGM and SE keys default to 1, so both start on; the hide-warning key defaults to
        // 0, so it starts off.
        bgmCheck.SetActive(PlayerPrefs.GetInt(PlayerPrefsKey.BGM, 1) > 0);
        seCheck.SetActive(PlayerPrefs.GetInt(PlayerPrefsKey.SE, 1) > 0);
        pushCheck.SetActive(UserFreeData.freeData.pushFlag > 0);
        overRankWarningCheck.SetActive(PlayerPrefs.GetInt(PlayerPrefsKey.HIDE_OVERRANKWARNING, 0) > 0);
    }

    public override void OnHidden()
    {
        UserFreeData.freeData.pushFlag = (pushCheck.activeSelf) ? 1 : 0;
        MyStatus.status.UpdateFreeData();

        // The save runs only when something is queued, and SaveComplete hides the Disabler whether
        // or not the save succeeded.
        if (APIUserSave.saveQueue.Count > 0)
        {
            Disabler.Instance.Show();
            APIUserSave.Exec("OptionScene.OnHidden", null, SaveComplete);
        }

    }

    private void SaveComplete(bool iSuccess)
    {
        Disabler.Instance.Hide();
    }

    public void OnPressBgm()
    {
        // The mark is flipped first, so activeSelf afterwards is the new setting, used both for
        // the sound manager and for the stored 0/1.
        bgmCheck.SetActive(!bgmCheck.activeSelf);
        SoundManager.Instance.EnableBgm(bgmCheck.activeSelf);
        PlayerPrefs.SetInt(PlayerPrefsKey.BGM, (bgmCheck.activeSelf) ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void OnPressSe()
    {
        seCheck.SetActive(!seCheck.activeSelf);
        PlayerPrefs.SetInt(PlayerPrefsKey.SE, (seCheck.activeSelf) ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void OnPressPush()
    {
        pushCheck.SetActive(!pushCheck.activeSelf);
    }

    public void OnPressHideOverRankWarning()
    {
        overRankWarningCheck.SetActive(!overRankWarningCheck.activeSelf);
        PlayerPrefs.SetInt(PlayerPrefsKey.HIDE_OVERRANKWARNING, (overRankWarningCheck.activeSelf) ? 1 : 0);
        PlayerPrefs.Save();
    }

}
