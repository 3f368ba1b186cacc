/*
 * Announces that a key dungeon has opened, showing the dungeon's info unit, a message led by its
 * name in red, and its area's name and planet image. DialogManager shows the dialog first, and
 * InitializeDialog fills it afterwards. PreInitialize reserves two initialization waits. One is
 * released when the info unit finishes; the other is released when the area image loads, or at
 * once when the area is unknown. The caller's callback runs from OnHidden once the dialog is
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenedKeyDungeonInfoDialog : BaseDialog
{
	public OpenedKeyDungeonInfoDialog()
	{
	}

	public OnClosedKeyDungeonInfoDialog OnClosedKeyDungeonInfoDialogDelegate { get; private set; }

	public override void PreInitialize()
	{
		// One wait belongs to the DungeonInfoUnit callback and one to the area image; the
		// callbacks below each release one.
		IncWaitInitializeCount(2);

		onHiddenDelegate += OnHidden;
	}

	public override void Initialize()
	{
		base.Initialize();
		Scenario.Instance.PlayScenario("CleardKeyDungeon");
	}

	public void InitializeDialog(DungeonData.DUNGEON_DATA iDungeonData, OnClosedKeyDungeonInfoDialog iOnClosedKeyDungeonInfoDialog)
	{
		OnClosedKeyDungeonInfoDialogDelegate = iOnClosedKeyDungeonInfoDialog;

		DungeonInfoUnit dungeon_info_unit = gameObject.transform.FindChild("OpenedKeyDungeonInfoUnit").GetComponent<DungeonInfoUnit>();
		dungeon_info_unit.Initialze("Sprites/UI/UI/dungeon_confirm", iDungeonData, OnInitializedDungeonInfoUnit);

		Text key_dungeon_name_text = gameObject.transform.FindChild("Message").GetComponent<Text>();
		// The dungeon name is wrapped in corner brackets inside a red rich-text color tag and
		// followed by the fixed opened-dungeon message.
		key_dungeon_name_text.text = "<color=#cc0000>「" + iDungeonData.dungeonName + "」</color>" + SystemSettings.Words.OPENED_KEYDUNGEON_MESSAGE;

		// Stays empty when the area lookup fails, so the AreaName label is cleared rather than
		// keeping its prefab text.
		string area_name = string.Empty;
		DungeonData.AREA_DATA area_data = DungeonData.GetAreaDataByAreaId(iDungeonData.areaId);
		// Without area data the area image is never requested, so its wait set in
		// PreInitialize is released directly.
		if (area_data != null)
		{
			area_name = area_data.areaName;
			GameObject attach_area_image = gameObject.transform.FindChild("AttachAreaImage").gameObject;
			SGTextureLoader.LoadImage(attach_area_image, URLs.GetDungeonPlanetTextureURL(area_data.areaId), OnLoadedAreaImage);
		}
		else
		{
			DecWaitInitializeCount(1);
		}

		Text attach_area_text = gameObject.transform.FindChild("AreaName").GetComponent<Text>();
		attach_area_text.text = area_name;
	}

	private void OnInitializedDungeonInfoUnit()
	{
		DecWaitInitializeCount(1);
	}

	private void OnLoadedAreaImage(bool success, Object obj)
	{
		DecWaitInitializeCount(1);
	}

	/// <summary>
	/// Subscribed to onHiddenDelegate in PreInitialize; it forwards the hide to the caller's
	/// callback when one was supplied.
	/// </summary>
	public void OnHidden()
	{
		if (OnClosedKeyDungeonInfoDialogDelegate != null)
		{
			OnClosedKeyDungeonInfoDialogDelegate();
		}
	}

	public delegate void OnClosedKeyDungeonInfoDialog();

	public static GameObject Show(DungeonData.DUNGEON_DATA iDungeonData, OnClosedKeyDungeonInfoDialog iOnClosedKeyDungeonInfoDialog)
	{
		GameObject new_dialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/OpenedKeyDungeonInfoDialog")) as GameObject;
		// The dialog is registered with DialogManager before InitializeDialog runs, so its content
		// and close callback are assigned after that call.
		DialogManager.Instance.Show(new_dialog, true, null, 0, false, false);

		OpenedKeyDungeonInfoDialog dialog_script = new_dialog.GetComponent<OpenedKeyDungeonInfoDialog>();
		dialog_script.InitializeDialog(iDungeonData, iOnClosedKeyDungeonInfoDialog);

		return new_dialog;
	}
}
