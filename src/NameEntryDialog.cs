/*
 * Lets the player enter a user name, save it to the server and then open the event ranking.
 * PreInitialize loads a banner image while the base dialog waits on a counter, and the edit button
 * sends InputCanvas text through inputDelegate. OnDecide starts a chain: a successful name save
 * triggers a ranking request, and the ranking reply shows a completion notice. Closing that notice
 * marks the player as named.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using static SystemSettings;

public class NameEntryDialog : BaseDialog, APIBase.IAPIBaseEventHandler
{
    public GameObject imageObj;
    public RectTransform content;
    public Text nameText;

    // 初期化
    public override void PreInitialize()
    {
        // The wait count is raised before the load starts and lowered in onLoaded, so
        // initialization waits for the image.
        IncWaitInitializeCount(1);
        SGTextureLoader.LoadImage(imageObj, URLs.GetNameEntryTextureURL(), onLoaded);
    }

    private void onLoaded(bool success, UnityEngine.Object obj)
    {
        if (success)
        {
            GameObject go = obj as GameObject;
            // The image moves down by half its loaded height and the content takes the loaded
            // size, so a 400-unit image sits at y = -200 in a 400-unit content area.
            imageObj.transform.localPosition = new Vector3(imageObj.transform.localPosition.x, -go.GetComponent<RectTransform>().sizeDelta.y / 2f, imageObj.transform.localPosition.z);
            content.sizeDelta = go.GetComponent<RectTransform>().sizeDelta;
        }
        // The count is lowered even when the load fails, so the dialog still finishes
        // initializing.
        DecWaitInitializeCount(1);
    }

    // 初期化終了
    public override void Initialize()
    {
        Scenario.Instance.PlayScenario("GlobalRanking", null);
    }

    public void OnEditName()
    {
        InputCanvas.Instance.Show(Words.Descriptions.EDIT_USER_NAME, nameText.text, 0, inputDelegate);
    }

    /// <summary>
    /// 入力された名前を20文字に切り詰めて表示する。 
    /// </summary>
    private void inputDelegate(string inputStr)
    {
        inputStr = SGUtils.GetTrimmingText(inputStr, 20);

        // サロゲートペアに対応していない場合
        StringInfo stringInfo = new StringInfo(inputStr);
        // Fewer text elements than UTF-16 chars means the input holds surrogate pairs or combined
        // characters, and such input is rejected.
        if (stringInfo.LengthInTextElements < inputStr.Length)
        {
            WORDS.DESCRIPTIONS d = Words.Descriptions;
            MessageReceiveDialog.Show(d.INPUT_ERROR);
            return;
        }

        // A match against the input pattern counts as invalid input, and the shown name stays as
        // it was.
        if (Regex.IsMatch(inputStr, Parameters.INPUT_REGEX))
        {
            MessageReceiveDialog.Show(Words.Descriptions.INPUT_ERROR);
        }
        else
        {
            nameText.text = inputStr;
        }
    }

    /// <summary>
    /// ウィンドウ決定ボタン押下
    /// </summary>
    public void OnDecide()
    {
        // Names made only of whitespace are refused, as well as empty ones.
        if (nameText.text.Length > 0 && nameText.text.Trim() != "")
        {
            Disabler.Instance.Show(false, true);
            // ユーザー名保存
            APIUserNameSave.Exec(this, nameText.text);
        }
        else
        {
            MessageReceiveDialog.Show(Words.Descriptions.INPUT_NAME);
        }
    }

    // API発行完了通知
    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        if (iSuccess)
        {
            if (iSender is APIUserNameSave)
            {
                // If APIUserNameSuccess is false, the chain stops here without showing a message.
                if (APIUserNameSave.APIUserNameSuccess)
                {
                    APIEventRanking.Exec(this, 0, 0);
                }
            }
            else if (iSender is APIEventRanking)
            {
                // Back-press is ignored for this notice, so the player must close it before
                // OnSuccessClose runs.
                MessageReceiveDialog.Show(Words.Descriptions.NAME_ENTRY_COMPLETE, OnSuccessClose, true, false, true);
            }
        }
    }

    private void OnSuccessClose()
    {
        APIInfo.Named = true;
        MainScene.Instance.UpdateUI();
        CloseWithAnimation();
        EventRankingScene.Show(0, false, 0);
    }
}
