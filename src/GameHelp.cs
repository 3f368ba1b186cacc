/*
 * Shows a help overlay whose image is loaded on demand. While the image loads, the Disabler is
 * shown and GameManager's wait count is raised, and the load callback undoes both.
 */
using System;
using UnityEngine;


public class GameHelp : MonoBehaviour
{
    public static GameHelp Instance;

    private bool IsShow;

    private GameObject AttachHelp;

    private GameObject HelpUnit;


    void Start()
    {
        Instance = this;

        IsShow = false;

        HelpUnit = transform.FindChild("HelpUnit").gameObject;

        AttachHelp = HelpUnit.transform.FindChild("AttachHelp").gameObject;

        SGUtils.DestroyChildren(AttachHelp);
    }

    public void InitializeGame()
    {
        HideHelp();
        IsShow = false;
    }

    public bool GetIsExistHelp()
    {
        return IsShow;
    }

    public void ShowHelp()
    {
        if (!IsShow)
        {
            Disabler.Instance.Show();
            GameManager.Instance.IncWaitFreeCount();

            // IsShow is still false while the load is in flight. It becomes true only in the
            // callback.
            SGTextureLoader.LoadImage(AttachHelp, URLs.GetGameHelpImageURL(), OnGotHelpImage);
        }
    }

    /// <summary>
    /// Runs whether or not the load succeeded, and activates the help panel in either case.
    /// </summary>
    private void OnGotHelpImage(bool success, UnityEngine.Object obj)
    {
        Disabler.Instance.Hide();
        GameManager.Instance.DecWaitFreeCount();

        IsShow = true;

        HelpUnit.SetActive(true);
    }

    /// <summary>
    /// Always deactivates the panel and clears IsShow, even when no help was showing.
    /// </summary>
    public void HideHelp()
    {
        if (IsShow)
        {
        }

        IsShow = false;

        HelpUnit.SetActive(false);
    }



    public void OnPushCloseHelp()
    {
        HideHelp();
    }
}
