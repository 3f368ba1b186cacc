/*
 * In-game pause dialog. The static Show loads and instantiates the prefab, hands it to
 * DialogManager, then fills in the dungeon name, wave text, sound toggles and difficulty icon.
 * Resume, give-up and the back button each close the dialog before calling into GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOptionDialog : BaseDialog
{
    [SerializeField]
    GameObject bgmCheck;
    [SerializeField]
    GameObject seCheck;
	[SerializeField]
	ImageSwitcher hardIcon;
	[SerializeField]
	Text DungeonNameText;
	[SerializeField]
	Text WaveCountText;

	public override void PreInitialize()
    {
    }

    public void OnClickGiveupButton()
    {
        OnPressClose();
        GameManager.Instance.ShowGiveupConfirmDialog();
    }

    public void OnClickResume()
    {
        OnPressClose();
        GameManager.Instance.Resume();
    }

    public static void Show()
    {
        GameObject gameOptionDialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/GameOptionDialog")) as GameObject;
        DialogManager.Instance.Show(gameOptionDialog);

        GameOptionDialog goptDialog = gameOptionDialog.GetComponent<GameOptionDialog>();
		goptDialog.DungeonNameText.text = MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonName;
		goptDialog.WaveCountText.text = WaveManager.Instance.GetWaveString();
		// Missing keys default to 1, so sound counts as on until switched off; any stored value
		// above zero means on.
		goptDialog.bgmCheck.SetActive(PlayerPrefs.GetInt(PlayerPrefsKey.BGM, 1) > 0);
        goptDialog.seCheck.SetActive(PlayerPrefs.GetInt(PlayerPrefsKey.SE, 1) > 0);
		goptDialog.hardIcon.ChangeImage(MyStatus.status.DungeonManager.GetSelectedDifficulty());
        

        goptDialog.isIgnorePressBack = true;
    }

	public override void Initialize()
    {
    }

    /// <summary>
    /// Back acts as resume.
    /// </summary>
    public override void OnPressBack()
    {
        OnClickResume();
    }

    public void OnPressBgm()
    {
        // The check object's active state is the toggle's state: it is flipped first, then applied
        // and written to PlayerPrefs as 1 or 0 and saved at once.
        bgmCheck.SetActive(!bgmCheck.activeSelf);
        SoundManager.Instance.EnableBgm(bgmCheck.activeSelf);

		PlayerPrefs.SetInt(PlayerPrefsKey.BGM, bgmCheck.activeSelf?1:0);
        PlayerPrefs.Save();
    }

    public void OnPressSe()
    {
        // Same toggle-and-persist order as OnPressBgm, using the SE key.
        seCheck.SetActive(!seCheck.activeSelf);

        PlayerPrefs.SetInt(PlayerPrefsKey.SE, seCheck.activeSelf?1:0);
        PlayerPrefs.Save();
    }
}
