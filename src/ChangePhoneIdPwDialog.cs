/*
 * Collects a transfer user ID and transfer code through InputCanvas and checks that each is
 * exactly 10 characters and not blank. It then sends them with APIDeviceTransfer while input is
 * blocked. On a successful transfer it stores the returned UUID and user ID in PlayerPrefs and the
 * UUID in BigPrefs, shows a success message and closes. The message's close callback hands control
 * to Title.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using UnityEngine.UI;

public class ChangePhoneIdPwDialog : BaseDialog, APIBase.IAPIBaseEventHandler {

    public Text InputIdText;
    public Text InputPwText;

    public static GameObject Show()
    {
        GameObject obj = Instantiate(Resources.Load(DIALOG_RESOURCE + "ChangePhoneIdPwDialog")) as GameObject;
        DialogManager.Instance.Show(obj, true);
        return obj;
    }


    public void OnPressEditId()
    {
        InputCanvas.Instance.Show("機種変用ユーザーIDを入力して下さい。",
                                  InputIdText.text,
                                  0,
                                  OnInputId,
                                  "決定", "キャンセル");
    }

    public void OnPressEditPw()
    {
        InputCanvas.Instance.Show("機種変コードを入力して下さい。",
                                  InputPwText.text,
                                  0,
                                  OnInputPw,
                                  "決定", "キャンセル");
    }

    private void OnInputId(string inputStr)
    {
        InputIdText.text = inputStr;
    }

    private void OnInputPw(string inputStr)
    {
        InputPwText.text = inputStr;
    }

    public void OnPressDecideButton()
    {
        // Each field needs length 10 and non-whitespace content; ten spaces pass the length check
        // but fail Trim. The ID is checked first, so only its error shows when both fields are
        // wrong.
        if (InputIdText.text.Length == 10 && InputIdText.text.Trim() != string.Empty)
        {
            if (InputPwText.text.Length == 10 && InputPwText.text.Trim() != string.Empty)
            {
                //ID、PW送信
                Disabler.Instance.Show(false, true);
                APIDeviceTransfer.Exec(this, InputIdText.text, InputPwText.text);
            }
            else
            {
                MessageReceiveDialog.Show("機種変コードが10文字ではありません。", null, true);
            }
        }
        else
        {
            MessageReceiveDialog.Show("機種変用ユーザーIDが10文字ではありません。", null, true);
        }

    }

    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        // The disabler is hidden for every response; a failure leaves the dialog open and shows no
        // message from here.
        Disabler.Instance.Hide();
        if (iSuccess && iSender is APIDeviceTransfer)
        {
            // Both stores are saved before the success message appears.
            PlayerPrefs.SetString(PlayerPrefsKey.UUID, DeviceTransferData.TransferResponse.uuid);
            PlayerPrefs.SetString(PlayerPrefsKey.FRIEND_CODE, DeviceTransferData.TransferResponse.userId);
            PlayerPrefs.Save();

            BigPrefs.SetString(PlayerPrefsKey.UUID, DeviceTransferData.TransferResponse.uuid);
            BigPrefs.Save();

            MessageReceiveDialog.Show("引き継ぎが成功しました。\n\nゲーム開始します。", OnClosedTransfer, true);
            CloseWithAnimation();
        }
    }

    private void OnClosedTransfer()
    {
        Title.Instance.TransferForIDPWDelegate();
    }


}
