/*
 * Announces an urgency dungeon area and counts down its time limit, enabling the jump button while
 * time remains. Show fills the dialog through InitializeDialog and records the real-time start in
 * ShownTime before passing it to DialogManager. Update derives the remaining time from that
 * timestamp every frame. Each button reports the choice to the caller's callback, true for jump
 * and false for close, before the dialog closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpenedUrgencyDungeonDialog : BaseDialog
{
    [SerializeField]
    private Text LeftTimeText;

    [SerializeField]
    private SGButtonEx JumpButton;

    [SerializeField]
    private Text DungeonNameText;

    [SerializeField]
    private Text DescriptionText;

    [SerializeField]
    private Text AreaNameText;

    private OnClosedOpenedUrgencyDungeonDialog OnClosedOpenedUrgencyDungeonDialogDelegate;
    private DungeonData.AREA_DATA AreaData;
    /// <summary>
    /// Real time in seconds since startup at which Show ran; it stays zero until then, which keeps
    /// Update from counting down.
    /// </summary>
    private float ShownTime;

    public OpenedUrgencyDungeonDialog()
        : base()
    { }

    public override void PreInitialize()
    {

    }

    public override void Initialize()
    {
        base.Initialize();
        Scenario.Instance.PlayScenario("UrgencyDialog");
    }

    void Update()
    {
        // The countdown runs only after Show has stamped ShownTime and only for areas with a
        // positive limit; otherwise the label keeps its prefab text and the button stays as
        // InitializeDialog left it.
        if (ShownTime > 0.0f && AreaData != null && AreaData.timeLimit > 0)
        {
            float dt = UnityEngine.Time.realtimeSinceStartup - ShownTime;
            // timeLimit is treated as minutes. For a limit of 30, the total is 1800 s; with dt =
            // 75.4, the value 1724.6 truncates to 1724, shown below as 28:44.
            int left_time = (int)((AreaData.timeLimit * 60) - dt);
            // Clamped at zero, so the label stops at 00:00 and the jump button is disabled from
            // then on.
            if (left_time <= 0)
            {
                left_time = 0;
            }

            LeftTimeText.text = string.Format("{0:00}", left_time / 60) + ":" + string.Format("{0:00}", left_time % 60);

            RedrawJumpButton(left_time > 0);
        }
    }

    public void InitializeDialog(DungeonData.AREA_DATA iAreaData, OnClosedOpenedUrgencyDungeonDialog iOnClosedOpenedUrgencyDungeonDialog)
	{
        AreaData = iAreaData;

		OnClosedOpenedUrgencyDungeonDialogDelegate = iOnClosedOpenedUrgencyDungeonDialog;

        List<DungeonData.DUNGEON_DATA> dungeon_data = DungeonData.GetDungeonDatasByAreaId(iAreaData.areaId);

        // Only the first dungeon's description is used; with an empty list, the description keeps
        // its prefab text and the name label becomes empty.
        if (dungeon_data.Count > 0)
        {
            DescriptionText.text = dungeon_data[0].description;
        }

        string dungeon_name = string.Empty;
        // Names are joined with newlines, with none after the last, so dungeons A and B give
        // "A\nB".
        for (int i = 0; i < dungeon_data.Count; i++)
        {
            dungeon_name += dungeon_data[i].dungeonName;
            if (i != dungeon_data.Count - 1)
            {
                dungeon_name += "\n";
            }
        }
		DungeonNameText.text = dungeon_name;

        AreaNameText.text = iAreaData.areaName;

        // The button starts enabled; Update disables it when the countdown reaches zero.
        RedrawJumpButton(true);
    }

    private void RedrawJumpButton(bool iEnable)
    {
        if (iEnable)
        {
            JumpButton.SetEnabled(true, false);
        }
        else
        {
            JumpButton.SetEnabled(false, false);
        }
    }

    private void OnLoadedAreaImage(bool success, Object obj)
    {
        DecWaitInitializeCount(1);
    }

    public void OnClickDecide()
    {
        // Here the callback runs before OnPressClose, whereas QueryDialog closes first.
        if (OnClosedOpenedUrgencyDungeonDialogDelegate != null)
        {
            OnClosedOpenedUrgencyDungeonDialogDelegate(true);
        }

        OnPressClose();
    }
	
    public void OnClickClose()
    {
        if (OnClosedOpenedUrgencyDungeonDialogDelegate != null)
        {
            OnClosedOpenedUrgencyDungeonDialogDelegate(false);
        }

        OnPressClose();
    }

    public delegate void OnClosedOpenedUrgencyDungeonDialog(bool iIsPositive);

    public static GameObject Show(DungeonData.AREA_DATA iAreaData, OnClosedOpenedUrgencyDungeonDialog iOnClosedOpenedUrgencyDungeonDialog)
    {
        GameObject new_dialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/OpenedUrgencyDungeonDialog")) as GameObject;

        OpenedUrgencyDungeonDialog dialog_script = new_dialog.GetComponent<OpenedUrgencyDungeonDialog>();
        dialog_script.InitializeDialog(iAreaData, iOnClosedOpenedUrgencyDungeonDialog);

        NetLog.Log.d(new object[] { "OpenedUrgencyDungeonDialog.Show...", iAreaData.areaId, iAreaData.areaName, iAreaData.urgencyType });
        dialog_script.ShownTime = UnityEngine.Time.realtimeSinceStartup;

        DialogManager.Instance.Show(new_dialog, true, null, 0, false, false);

        return new_dialog;
	}
}
