/*
 * Two-button menu: each button runs the delegate passed to Show, if one was given, and then closes
 * the dialog with animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangePhoneMenuDialog : BaseDialog
{
    public delegate void OnPressFacebook();
    public delegate void OnPressOther();

    private static ChangePhoneMenuDialog instance_;
    public static ChangePhoneMenuDialog Instance
    {
        get
        {
            return instance_;
        }
    }

    private OnPressFacebook OnPressFacebookDelegate;
    private OnPressOther OnPressOtherDelegate;

    public static GameObject Show(OnPressFacebook iOnPressFacebook, OnPressOther iOnPressOther)
    {
        GameObject obj = Instantiate(Resources.Load(DIALOG_RESOURCE + "ChangePhoneMenuDialog")) as GameObject;
        // Instance refers to the last menu created by Show.
        instance_ = obj.GetComponent<ChangePhoneMenuDialog>();
        instance_.OnPressFacebookDelegate = iOnPressFacebook;
        instance_.OnPressOtherDelegate = iOnPressOther;

        DialogManager.Instance.Show(obj, true);
        return obj;
    }

    public void OnPressFacebookButton()
    {
        // The callback runs before CloseWithAnimation, so anything it shows is created while this
        // menu is still open.
        if (OnPressFacebookDelegate != null)
        {
            OnPressFacebookDelegate();
        }
        CloseWithAnimation();
    }

    public void OnPressOtherButton()
    {
        if (OnPressOtherDelegate != null)
        {
            OnPressOtherDelegate();
        }
        CloseWithAnimation();
    }
}
