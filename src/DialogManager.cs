/*
 * Keeps the stacks of open dialogs and decides which one is shown, in front and interactive. Show
 * parents each dialog and a fresh backdrop blocker to a canvas and files it in one of three lists.
 * Fatal dialogs go to their own canvas, and forced-front dialogs stack in frontDialogList. The
 * rest queue in dialogList and stay inactive while any front dialog exists. Hide removes a dialog,
 * restores the header state and, once the front stack is empty, activates the head of the queue.
 * After each change InitializeIsFront and HideBackDialogs refresh the front flags and visibility
 * of the stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogManager : MonoBehaviour
{
	//Delegate
	public delegate void DialogManagerDelegate(Component aSender, System.Collections.Hashtable aData);

	private const int SHOW_DIALOG_COUNT = 2;
	private const int FRAMEIN_DIALOG_COUNT = 2;

	private static DialogManager instance_;
	public static DialogManager Instance
	{
		get {
			// Created on first access if no scene object has registered itself in Awake.
			if (instance_ == null) {
				GameObject obj = new GameObject("DialogManager");
				instance_ = obj.AddComponent<DialogManager>();
			}
			return instance_;
		}
	}

	private GameObject parent_;
	private GameObject current_;
	private List<GameObject> dialogList = new List<GameObject>();
	public List<GameObject> frontDialogList = new List<GameObject>();
	public List<GameObject> fatalDialogList = new List<GameObject>();

	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	private static readonly Vector3 HIDE_POSITION = new Vector3(-10000, 0, 0);

	public GameObject dialogDisabler;
	public GameObject dialogCanvas;

	public GameObject attachDialog;

	public GameObject fatalDialogCanvas;

	public bool isShow { get; private set; }
	public bool isEndAnimation { get; set; }

    public int WaitActiveCount;

	void Awake()
	{
		if (instance_ == null)
		{
			instance_ = this;
		}

		isShow = false;
		isEndAnimation = false;
	}

    void Start()
    {
        this.WaitActiveCount = 0;
    }

	public int DialogCount
	{
		get { return dialogList.Count + frontDialogList.Count; }
	}

	/// <summary>
	/// Exceptions are swallowed so the lists are always cleared. Apart from the current dialog,
	/// dialogList and isShow are left as they are.
	/// </summary>
	public void Clear()
	{
		try
		{
			// Each dialog is hidden before it and its blocker are destroyed.
			foreach (GameObject go in frontDialogList)
			{
				BaseDialog dialog = go.GetComponent<BaseDialog>();
				dialog.Hide(this);
				if (dialog.disabler != null)
				{
					GameObject.Destroy(dialog.disabler);
				}

				GameObject.Destroy(go);
			}

			foreach (GameObject go in fatalDialogList)
			{
				BaseDialog dialog = go.GetComponent<BaseDialog>();
				dialog.Hide(this);
				if (dialog.disabler != null)
				{
					GameObject.Destroy(dialog.disabler);
				}

				GameObject.Destroy(go);
			}

			if (current_ != null)
			{
				// The current dialog is removed from the queue as well as destroyed, so ShowNext
				// will not return to it.
				dialogList.Remove(current_);
				GameObject.Destroy(current_);
				current_ = null;
			}
		}
		catch
		{
		}

		frontDialogList.Clear();
		fatalDialogList.Clear();
	}

	public GameObject CreateDialog(string prefabName)
	{
		GameObject obj = Instantiate(Resources.Load(prefabName)) as GameObject;
		obj.GetComponent<BaseDialog>().PrefabName = prefabName;

		return obj;
	}

	public GameObject Parent
	{
		get { return parent_; }
		set { parent_ = value; }
	}

	public GameObject Current
	{
		get { return current_; }
	}

	public GameObject Show(GameObject gameObj, bool isForceFront = true, DialogManagerDelegate onHiddenCallback = null, int priority = 0, bool isShowHeader = false, bool isFatal = false)
	{
		isShow = true;

		BaseDialog dialog = gameObj.GetComponent<BaseDialog>();
		// An instantiated object's name normally ends in "(Clone)", which is why GetDialogByName
		// matches with Contains.
		dialog.PrefabName = gameObj.transform.name;

		// Each dialog gets its own blocker instance, placed behind it at the same parent and
		// destroyed with it in Hide.
		GameObject disabler = Instantiate(dialogDisabler);
		if (isFatal)
		{
			disabler.transform.SetParent(fatalDialogCanvas.transform);
			dialog.transform.SetParent(fatalDialogCanvas.transform);
		}
		else
		{
			disabler.transform.SetParent(attachDialog.transform);
			dialog.transform.SetParent(attachDialog.transform);
		}
		disabler.transform.localPosition = Vector3.zero;
		disabler.transform.localScale = Vector3.one;

		dialog.disabler = disabler;
		dialog.InitializeDialogDisabler(disabler.GetComponent<DialogDisabler>());

		dialog.transform.localScale = Vector3.one;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localScale = Vector3.one;

		dialog.isForceFront = isForceFront;
		dialog.isShowHeader = isShowHeader;
		dialog.isFatal = isFatal;

		if (isFatal)
		{
			// A fatal dialog's blocker button is disabled, so taps on its backdrop go nowhere.
			dialog.DialogDisabler.disabler.GetComponent<UnityEngine.UI.Button>().enabled = false;
			fatalDialogList.Add(gameObj);
		}
		else
		{
			if (isForceFront)
			{
				frontDialogList.Add(gameObj);
			}
			else 
			{
				dialogList.Add(gameObj);
			}
		}

		// A queued dialog opened while front dialogs exist is kept inactive until ShowNext revives
		// it.
		if (frontDialogList.Count > 0 && !isForceFront)
		{
			disabler.SetActive(false);
			gameObj.SetActive(false);
		}
		else
		{
			dialog.Show(gameObject);

			// Fatal dialogs never become current, so current_ tracks only ordinary dialogs.
			if (!isFatal)
			{
				current_ = gameObj;
			}
		}

		InitializeIsFront();
		HideBackDialogs();

		return gameObj;
	}

	public void Hide(Component iSender, System.Collections.Hashtable aData = null)
	{
		GameObject gameObj = iSender.gameObject;
		BaseDialog dialog = gameObj.GetComponent<BaseDialog>();
		dialog.Hide(iSender, aData);

		// The canvas-level disabler is switched off on every hide.
		dialogCanvas.GetComponent<DialogCanvas>().SetDisabler(false);

		if (dialog.isForceFront)
		{
			frontDialogList.Remove(gameObj);

			if (frontDialogList.Count > 0)
			{
				// The new top front dialog decides whether the header is shown in front or behind.
				if (frontDialogList[frontDialogList.Count - 1].GetComponent<BaseDialog>().isShowHeader)
				{
					HeaderAndFooter.Instance.ShowFront();
				}
				else
				{
					HeaderAndFooter.Instance.ShowBack();
				}
			}
		}
		else
		{
			dialogList.Remove(gameObj);
		}

		InitializeIsFront();
		HideBackDialogs();

		if (dialog.disabler != null)
		{
			GameObject.Destroy(dialog.disabler);
		}

		// Unity's Destroy is deferred to the end of the frame, so the object still exists for the
		// calls that follow.
		Destroy(gameObj);

		// Queued dialogs resume only after every front dialog is gone.
		if (frontDialogList.Count == 0 && dialogList.Count > 0)
		{
			current_ = null;
			ShowNext();
		}

	}

	private void ShowNext()
	{
		if (dialogList.Count > 0)
		{
			GameObject gameObj = dialogList[0];
			current_ = gameObj;

			// A dialog that is already active was shown by Show and is only made current again.
			if (!gameObj.activeSelf)
			{
				gameObj.SetActive(true);

				BaseDialog dialog = dialogList[0].GetComponent<BaseDialog>();

				if (dialog != null)
				{
					dialog.disabler.SetActive(true);
					dialog.Show(dialog.gameObject);

					if (dialog.isShowHeader)
					{
						HeaderAndFooter.Instance.ShowFront();
					}
					else
					{
						HeaderAndFooter.Instance.ShowBack();
					}
				}
			}
		}
		else
		{
			isShow = false;
		}
	}

	private void InitializeIsFront()
	{
		for (int i = 0; i < dialogList.Count; ++i)
		{
			// The last entry of each list is the front one; with three entries only index 2 gets
			// true.
			dialogList[i].GetComponent<BaseDialog>().IsFront = (i == dialogList.Count - 1);
		}

		for (int i = 0; i < frontDialogList.Count; ++i)
		{
			frontDialogList[i].GetComponent<BaseDialog>().IsFront = (i == frontDialogList.Count - 1);
		}
	}

	private void HideBackDialogs()
	{
		//一番手前のDialogのみ表示して他は非表示
		for (int i = 0; i < frontDialogList.Count; ++i)
		{
			BaseDialog dialog = frontDialogList[i].GetComponent<BaseDialog>();

			if (dialog != null)
			{
				// Only the top two front dialogs stay active; with four, indices 2 and 3 are
				// active and 0 and 1 are not.
				dialog.SetDialogActive(i >= frontDialogList.Count - SHOW_DIALOG_COUNT);

				// Dialogs below the top two are moved to y = -2000; the top two sit at y = 0, and
				// x is kept.
				if (i < frontDialogList.Count - FRAMEIN_DIALOG_COUNT)
				{
					dialog.transform.localPosition = new Vector3(dialog.transform.localPosition.x, -2000, 0);
				}
				else
				{
					dialog.transform.localPosition = new Vector3(dialog.transform.localPosition.x, 0, 0);
				}
				
			}
		}

		if (frontDialogList.Count > 0) 
		{
			// The top front dialog is told it is in front after every Show and Hide.
			frontDialogList[frontDialogList.Count - 1].GetComponent<BaseDialog>().OnFront();
		}
	}

	public void OnPressBack()
	{
		if (frontDialogList.Count > 0)
		{
			SoundManager.Instance.PlaySe("SE02");
			// Front dialogs take the back press first; otherwise the most recently queued dialog
			// receives it by SendMessage.
			frontDialogList[frontDialogList.Count - 1].SendMessage("OnPressBack");
		}
		else if (dialogList.Count > 0)
		{
			SoundManager.Instance.PlaySe("SE02");
			dialogList[dialogList.Count - 1].SendMessage("OnPressBack");
		}
	}

	public BaseDialog GetDialogByName(string iDialogName)
	{
		// Searches front dialogs from the bottom up and returns the first whose prefab name
		// contains the text.
		for (int i = 0; i < frontDialogList.Count; ++i)
		{
			BaseDialog dialog = frontDialogList[i].GetComponent<BaseDialog>();

			if (dialog.PrefabName.Contains(iDialogName))
			{
				return dialog;
			}
		}

		return null;
	}

	public string GetCurrentDialogName()
	{
		if (frontDialogList.Count > 0)
		{
			return frontDialogList[frontDialogList.Count - 1].GetComponent<BaseDialog>().PrefabName;
		}

		return string.Empty;
	}

	public BaseDialog GetCurrentDialog()
	{
		if (frontDialogList.Count > 0)
			return frontDialogList[frontDialogList.Count - 1].GetComponent<BaseDialog>();
		
		return null;
	}


	public void DialogBroadCast()
	{
		for (int i = 0; i < frontDialogList.Count; ++i)
		{
			BaseDialog dialog = frontDialogList[i].GetComponent<BaseDialog>();
			dialog.BroadCast();
		}
	}

    /// <summary>
    /// A plain counter with no bounds; callers must pair increments and decrements.
    /// </summary>
    public void IncWaitActiveCount( int iCount = 1 )
    {
        this.WaitActiveCount += iCount;
    }
    public void DecWaitActiveCount( int iDec = 1 )
    {
        this.WaitActiveCount -= iDec;
    }

	public void SetCurrent(GameObject go)
	{
		this.current_ = go;
	}
}
