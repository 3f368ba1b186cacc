/*
 * Builds one banner in a horizontal row and reacts to a tap on it. The static Initialize
 * instantiates the prefab under a parent, places it by index, stores a completion callback, and
 * loads the image for BannerData.bannerDataList at that index. The callback fires once the image
 * load returns, whether or not it succeeded. PushBanner chooses one action by priority: open the
 * URL, else open a named scene, else show pickups. Opening one specific follow link grants a
 * one-time item reward after a timed wait and a save.
 */
using System;
using UnityEngine;
using NetLog;

public class BannerUnit : MonoBehaviour
{
    public delegate void OnInitialized();

    /// <summary>
    /// Horizontal spacing between banners; SetPosByPosIndex places index 2 at x = 860.
    /// </summary>
    public const int OFFSET = 430;

    [SerializeField]
    private TextureLoader TargetTexture;

    [SerializeField]
    private GameObject Frame;

    private BannerData.Banner bannerData;
    private OnInitialized OnInitializedDelegate;
    private int Index;

    private static Vector3 SMALL_SIZE = new Vector3(0.85f, 0.85f, 1f);

    public static BannerUnit Initialize(GameObject iTarget, int iIndex, OnInitialized iOnInitialized)
    {
        GameObject widget =
                (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/BannerUnit"));
        BannerUnit obj = widget.GetComponent<BannerUnit>();
        obj.Index = iIndex;

        widget.transform.SetParent(iTarget.transform);
        // Scale is reset after reparenting, so the banner keeps unit scale under its new parent.
        widget.transform.localScale = Vector3.one;

        obj.SetPosByPosIndex(iIndex);

        obj.OnInitializedDelegate = iOnInitialized;

        return obj.Initialize(iIndex);
    }

    public BannerUnit Initialize(int iIndex)
    {
        bannerData = BannerData.bannerDataList[iIndex];

        loadBannerImage();

        return this;
    }

    public void SetTextureSize(bool iIsLarge)
    {
        if (iIsLarge)
        {
            TargetTexture.transform.localScale = Vector3.one;
            Frame.transform.localScale = Vector3.one;
        }
        else
        {
            TargetTexture.transform.localScale = SMALL_SIZE;
            Frame.transform.localScale = SMALL_SIZE;
        }
    }

    private void loadBannerImage()
    {
        TargetTexture.LoadImage(URLs.GetBannerURL(bannerData.id), OnLoaded);
    }

    private void OnLoaded(bool success, UnityEngine.Object obj)
    {
        // Success is ignored, so the callback fires whether or not the image loaded.
        if (OnInitializedDelegate != null)
        {
            OnInitializedDelegate();
        }
    }

    public void PushBanner()
    {
        if (!String.IsNullOrEmpty(bannerData.url))
        {
            Application.OpenURL(bannerData.url);

            // The reward path runs only while the freeData.twitter flag is unset and the URL
            // contains that follow link. Input is blocked, and OnWaitedForTwitter runs 3 seconds
            // later.
            if (!UserFreeData.freeData.twitter && bannerData.url.Contains("https://twitter.com/intent/follow?screen_name=example_account"))
            {
                Disabler.Instance.Show(false, false);
                UITimerController.Instance.AddTimer(3.0f, OnWaitedForTwitter, this.gameObject);
            }
        }
        else
        {
            if (!String.IsNullOrEmpty(bannerData.dialog))
            {
                SGUtils.ShowSceneBySceneName(bannerData.dialog, bannerData.dialogOpt);
            }
            else
            {
                if (bannerData.pickups.Length > 0)
                {
                    PickupDialog.ShowPickups(bannerData.pickups, null, "注目!!");
                }
            }
        }
    }

    /// <summary>
    /// Sets the flag first so the reward is granted once, then builds a reward of 100 of the first
    /// item of type 2, saves, and leaves input blocked until OnSavedTwitter. If the lookup returns
    /// null, it only unblocks input.
    /// </summary>
    private void OnWaitedForTwitter(UITimerController.TIMER iTimer)
    {
        ItemMaster.ItemData[] itemDatas
                = ItemMaster.GetItemsByType(2);
        if (itemDatas != null)
        {
            UserFreeData.freeData.twitter = true;
            twitterReward = new Reward();
            twitterReward.type = 2;
            twitterReward.id = itemDatas[0].itemId;
            twitterReward.value = 100;
            MyStatus.status.AddItem(twitterReward, false, null);
            MyStatus.status.UpdateFreeData();

            APIUserSave.Exec("PickupDialog.OnWaitedForTwitter", null, OnSavedTwitter, false);
        }
        else
        {
            Disabler.Instance.Hide();
        }
    }
    
    /// <summary>
    /// Kept as a field because OnSavedTwitter shows this same reward after the save returns.
    /// </summary>
    private Reward twitterReward;

    private void OnSavedTwitter(bool iSuccess)
    {
        Disabler.Instance.Hide();
        GotItemDialog.Show(twitterReward, null);
    }

    public void SetPosByPosIndex(int iIndex)
    {
        transform.localPosition = new Vector3(OFFSET * iIndex, 0, 0);
    }
}
