/*
 * Base lifecycle for popup dialogs. Show parks the dialog off-screen and runs PreInitialize. Every
 * asynchronous load a subclass registers with IncWaitInitializeCount must be matched by
 * DecWaitInitializeCount before PreInitialized moves the dialog on-screen and fires the Show
 * animation trigger. OnShown2 then starts optional BGM and calls Initialize. Closing runs OnClose,
 * lets DialogManager make the dialog beneath current, then fires the hidden handlers, deactivates
 * the object and passes it to DialogManager.Hide. Back presses and background taps are ignored
 * until pre-initialization finishes, and isIgnorePressBack and isFatal limit them further.
 */
using UnityEngine;
using System.Collections;

public class BaseDialog : MonoBehaviour {

    public const string DIALOG_RESOURCE = "Prefabs/UI/Dialog/";

    public string PrefabName
    {
        get;
        set;
    }

    public GameObject Parent
    {
        get;
        set;
    }

    public DialogDisabler DialogDisabler
    {
        get;
        set;
    }

    public bool IsFront
    {
        get;
        set;
    }

    //ダイアログ再表示時にパネルアクティブのフラグ
    public bool isForceFront
    {
        get;
        set;
    }

    //ヘッダーを表示するかどうか
    public bool isShowHeader
    {
        get;
        set;
    }

    public bool isIgnorePressBack
    {
        get;
        set;
    }

    //アクティブになっている中で一番前に出るものかどうか
    public bool isFatal
    {
        get;
        set;
    }

    //ダイアログのDisabler
    public GameObject disabler
    {
        get;
        set;
    }

    public string BGMName;


    /// <summary>
    /// Off-screen position held while PreInitialize's loads are pending; PreInitialized moves the
    /// dialog to the origin.
    /// </summary>
    private static Vector3 HIDE_POS = new Vector3(-1280, 0, 0);
    private Animator BaseDialogAnimator;
    private int WaitInitializeCount;
    private int WaitActiveCount;
    private bool IsPreInitialized;

    public delegate void OnCloseDelegate();
    public OnCloseDelegate OnClose;

    public delegate void OnHiddenDelegate();
    private OnHiddenDelegate onHiddenHandler;
    /// <summary>
    /// Handlers added here are run once by CloseForAnimation and then cleared.
    /// </summary>
    public event OnHiddenDelegate onHiddenDelegate
    {
        add
        {
            onHiddenHandler += value;
        }
        remove
        {
            onHiddenHandler -= value;
        }
    }

    private void Awake()
    {
        IsPreInitialized = false;
        isIgnorePressBack = false;
    }

    public void InitializeDialogDisabler(DialogDisabler iDialogDisabler)
    {
        this.DialogDisabler = iDialogDisabler;
        // Routes taps on the disabler to OnClickDialogDisabler, replacing any handler set before.
        this.DialogDisabler.OnClickDelegate = new DialogDisabler.OnClick(OnClickDialogDisabler);
    }

    /// <summary>
    /// Taps do nothing until PreInitialized has run; after that they close the dialog unless back
    /// presses are ignored or the dialog is fatal.
    /// </summary>
    public virtual void OnClickDialogDisabler()
    {
        if (IsPreInitialized == false)
        {
            return;
        }

        if (isIgnorePressBack == false && isFatal == false)
        {
            SoundManager.Instance.PlaySe("SE02");
            CloseWithAnimation();
        }
    }

    public virtual void Initialize()
    {
    }

    public virtual void PreInitialize()
    {
    }

    public virtual void OnPreInitialized()
    {
    }
    
    public virtual void PreActive()
    {
    }

    public virtual void Active()
    {
    }

    public virtual void OnFront()
    {
    }

    public virtual void Show(GameObject parent)
    {
        // The Animator and its controller are created once per instance and reused on later Show
        // calls.
        if (BaseDialogAnimator == null)
        {
            BaseDialogAnimator = gameObject.AddComponent<Animator>();
            BaseDialogAnimator.runtimeAnimatorController = Instantiate(Resources.Load("Animations/BaseDialogAnimator")) as RuntimeAnimatorController;
        }

        gameObject.transform.localPosition = HIDE_POS;

        // Reset before PreInitialize so only this Show's increments count; if none are made, the
        // dialog appears without the input-blocking disabler.
        WaitInitializeCount = 0;
        PreInitialize();
        if (WaitInitializeCount > 0)
        {
            // Blocks input while waiting; PreInitialized hides it again unless isFatal.
            Disabler.Instance.Show(false, true);
        }
        else
        {
            StartCoroutine(PreInitialized());
        }
    }

    public void IncWaitInitializeCount(int iAdd = 1)
    {
        WaitInitializeCount += iAdd;
    }

    public void DecWaitInitializeCount(int iDec = 1)
    {
        // Any result of zero or below starts PreInitialized, so IncWaitInitializeCount(2) needs
        // two decrements.
        WaitInitializeCount -= iDec;
        if (WaitInitializeCount <= 0)
        {
            StartCoroutine(PreInitialized());
        }
    }

    public int GetWaitInitializeCount()
    {
        return WaitInitializeCount;
    }


    private IEnumerator PreInitialized()
    {
        if (IsPreInitialized == false)
        {
            yield return new WaitForEndOfFrame();
            // Two runs can be queued, for instance when a load callback drops the count to zero
            // inside PreInitialize and Show then also sees zero; this re-check after the frame
            // wait lets only the first one continue.
            if (IsPreInitialized)
            {
                yield break;
            }
            OnPreInitialized();

            IsPreInitialized = true;
            gameObject.transform.localPosition = Vector3.zero;
            if (isFatal == false)
            {
                Disabler.Instance.Hide();
            }
            BaseDialogAnimator.SetTrigger("Show");
        }
    }

    /// <summary>
    /// Subclass Initialize overrides run from here, after the transform is reset and BGMName, when
    /// non-empty, has started.
    /// </summary>
    public void OnShown2()
    {
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.eulerAngles = Vector3.zero;

        if (BGMName != null && BGMName != string.Empty)
        {
            SoundManager.Instance.PlayBgm(BGMName, false);
        }

        Initialize();
    }

    public virtual void Hide(Component iSender, Hashtable aData = null)
    {
        Destroy(gameObject);
    }

    public void CloseForAnimation()
    {
        // Hidden handlers fire once and are cleared, so a second close does not run them again.
        if (onHiddenHandler != null)
        {
            onHiddenHandler();
            onHiddenHandler = null;
        }
        gameObject.SetActive(false);
        DialogManager.Instance.Hide(this, null);
        DialogManager.Instance.isEndAnimation = false;
    }

    public void CloseWithAnimation()
    {
        // OnClose is cleared before the coroutine starts, so a subclass hidden handler that also
        // checks OnClose finds null on this path.
        if (OnClose != null)
        {
            OnClose();
            OnClose = null;
        }
        StartCoroutine(CoCloseAnimation());
    }

    public virtual void OnPressBack()
    {
        if (IsPreInitialized == false)
        {
            return;
        }

        if (isIgnorePressBack == false)
        {
            OnPressClose();
        }
    }

    public void OnPressClose()
    {
        if (DialogManager.Instance.isEndAnimation == false)
        {
            CloseWithAnimation();
        }
    }

    public virtual void BroadCast()
    {
    }

    public virtual void SetDialogActive(bool iActive)
    {
        bool lastActiveFlag = false;
        // Active runs only on an inactive-to-active change, not when an already active dialog is
        // set active again.
        if (iActive == true && gameObject.activeSelf == false)
        {
            lastActiveFlag = true;
        }

        gameObject.SetActive(iActive);

        if (lastActiveFlag == true)
        {
            Active();
        }
    }

    public IEnumerator CoCloseAnimation()
    {
        // With dialogs beneath, the entry at Count-2 (B in A,B,C) becomes current and gets
        // PreActive; the close then waits until DialogManager.WaitActiveCount falls back to zero.
        if (DialogManager.Instance.frontDialogList.Count > 1)
        {
            DialogManager.Instance.WaitActiveCount = 0;

            DialogManager.Instance.SetCurrent(DialogManager.Instance.frontDialogList[DialogManager.Instance.frontDialogList.Count - 2]);
            DialogManager.Instance.frontDialogList[DialogManager.Instance.frontDialogList.Count - 2].GetComponent<BaseDialog>().PreActive();

            while (DialogManager.Instance.WaitActiveCount > 0)
            {
                yield return null;
            }
        }


        DialogManager.Instance.isEndAnimation = true;
        CloseForAnimation();

        yield return null;
    }
}
