/*
 * Asks the player whether to continue a failed game, offering a paid continue, a continue for
 * watching an ad, or cancelling. Show loads the prefab, stores the caller's callback, fills in the
 * message and the price, and enables the ad button only while MovieCountForContinue is zero. Each
 * choice closes the dialog and then passes a RetryLevel (gem, movie or none) to the stored
 * callback. The callback is cleared after it runs, so it fires at most once. The ad choice closes
 * and reports only once the ad reports success.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameRetryDialog : BaseDialog
{
    [SerializeField]
    protected Text messageText;
    [SerializeField]
    protected SGButtonEx OKForMovieButton;
    [SerializeField]
    protected SGButtonEx OKButton;
    [SerializeField]
    protected SGButtonEx CancelButton;
    [SerializeField]
    protected Text buttonPriceText;

    public delegate void OnCloseGameRetryDialog(GameManager.RetryLevel iRetryLevel);
    /// <summary>
    /// Receives the chosen RetryLevel; when it is null, closing notifies no one.
    /// </summary>
    OnCloseGameRetryDialog OnCloseGameRetryDialogDelegate;

    public void OnPressOK()
    {
        OnPressClose();

        if (OnCloseGameRetryDialogDelegate != null)
        {
            OnCloseGameRetryDialogDelegate(GameManager.RetryLevel.gem);
            // Clearing it means a later press on another button does not report a second result.
            OnCloseGameRetryDialogDelegate = null;
        }
    }

    public void OnPressOKForMovie()
    {

        // The dialog stays open during the ad, and OnShownUnityAds decides what happens next.
        UnityAdsManager.ShowAds(OnShownUnityAds);

    }

    private void OnShownUnityAds(bool iIsSuccess)
    {

        // A failed or skipped ad leaves the dialog open with no callback, so the player can still
        // choose another option.
        if (iIsSuccess)
        {
            OnPressClose();

            // Raising the count above zero makes the next Show disable the ad button.
            GameManager.Instance.MovieCountForContinue++;

            if (OnCloseGameRetryDialogDelegate != null)
            {
                OnCloseGameRetryDialogDelegate(GameManager.RetryLevel.movie);
                OnCloseGameRetryDialogDelegate = null;
            }

        }
    }

    public void OnPressCancel()
    {
        OnPressClose();
        if (OnCloseGameRetryDialogDelegate != null)
        {
            OnCloseGameRetryDialogDelegate(GameManager.RetryLevel.none);
            OnCloseGameRetryDialogDelegate = null;
        }
    }

    /// <summary>
    /// Overwrites any callback that Show stored.
    /// </summary>
    public void SetOnCloseGameRetryDialog(OnCloseGameRetryDialog iDelegate)
    {
        OnCloseGameRetryDialogDelegate = iDelegate;
    }

    public static GameRetryDialog Show(OnCloseGameRetryDialog iDelegate = null, bool isForce = true, bool isShowClose = true, bool isFatal = false)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/GameRetryDialog")) as GameObject;
        GameRetryDialog dialog = obj.GetComponent<GameRetryDialog>();

        // The back key is ignored, so the player has to pick one of the buttons.
        dialog.isIgnorePressBack = true;

        // A null argument leaves the field as it was, and nothing is notified.
        if (iDelegate != null)
        {
            dialog.OnCloseGameRetryDialogDelegate = iDelegate;
        }

        dialog.RefreshText();
        DialogManager.Instance.Show(obj, isForce,null, 0, false, isFatal);

        // Only the first continue can come from an ad: once MovieCountForContinue is 1 or more,
        // the button is disabled.
        dialog.OKForMovieButton.SetEnabled(GameManager.Instance.MovieCountForContinue == 0, false);

        dialog.buttonPriceText.text = SystemSettings.Parameters.RETRY_PRICE.ToString();

        return dialog;
    }

    public void RefreshText()
    {
        messageText.text = GetRetryConfirmDialogMessage();
    }

    public static string GetRetryConfirmDialogMessage()
    {
        string retryMessage = SystemSettings.Words.RETRY_MESSAGE_NEW;

        // A negative continueLimit means unlimited continues, and the plain message is returned.
        // For example, with a limit of 3 and a ContinueCount of 1, restCount is 2 and the message
        // becomes the base text, COUNTLIMIT, "2" and then COUNTLIMIT_END. With a ContinueCount of
        // 3, restCount is 0 and the over-limit text replaces the whole message.
        if (MyStatus.status.DungeonManager.GetSelectedDungeonData().continueLimit >= 0)
        {//無限じゃなければ
            int restCount = MyStatus.status.DungeonManager.GetSelectedDungeonData().continueLimit - GameManager.Instance.ContinueCount;

            if (restCount <= 0)
            {
                retryMessage = SystemSettings.Words.RETRY_MESSAGE_COUNTLIMIT_OVER;
            }
            else
            {
                retryMessage = retryMessage + SystemSettings.Words.RETRY_MESSAGE_COUNTLIMIT +
                    (restCount) + SystemSettings.Words.RETRY_MESSAGE_COUNTLIMIT_END;
            }
        }
        return retryMessage;
    }
}
