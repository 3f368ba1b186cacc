/*
 * Beginner bonus popup: lists the bonus entries in rows of four through an infinite scroll, loads
 * a banner, and moves the panel to the row that holds the current pointer. Two pending loads, the
 * scroll setup and the banner, are registered, so the dialog appears only after both finish. The
 * caller's close delegate is also run from the hidden handler, and a jingle plays when Initialize
 * is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BeginnerBonusDialog : BaseDialog {

    public static BeginnerBonusDialog Instance;
    
    [SerializeField]
    private InfiniteScroll infiniteScroll;
    [SerializeField]
    private ItemControllerLimited itemController;

    [SerializeField]
    private TextureLoader bannerObj;

    [SerializeField]
    private RectTransform content;
    [SerializeField]
    private GameObject panel;

    public bool isAnimationPlay = false;

    private int itemCount = 0;

    public static GameObject Show(OnCloseDelegate onDelegate)
    {
        GameObject obj = Instantiate(Resources.Load(DIALOG_RESOURCE + "BeginnerBonusDialog")) as GameObject;
        obj.GetComponent<BeginnerBonusDialog>().OnClose = onDelegate;
        DialogManager.Instance.Show(obj, true);
        return obj;
    }

    public override void PreInitialize()
    {
        Instance = this;
        isAnimationPlay = false;
        onHiddenDelegate += OnHidden;
        // Two: one for the infinite scroll callback and one for the banner callback.
        IncWaitInitializeCount(2);

        //Itemリストセット
        itemCount = BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.beginnerBonusList.Length / 4;
        if(BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.beginnerBonusList.Length % 4 != 0) {
            itemCount++;
        }
        itemController.SetMax(itemCount);

        infiniteScroll.Clear();
        infiniteScroll.Initialize(OnInitializedInfiniteScroll);

        bannerObj.LoadImage(URLs.GetBeginnerBonusTextureURL(), onLoadBanner);

        // One row or none is shown fixed, with masking and scrolling turned off.
        if (itemCount <= 1)
        {
            content.GetComponent<Mask>().enabled = false;
            content.GetComponent<ScrollRect>().enabled = false;
            content.anchoredPosition = new Vector2(0.0f, -210.0f);
        }
        else
        {
            // Row of the pointer, rounded up (pointer 5 gives row 2); the panel y starts at 270
            // and moves 210 per row after the first, so row 2 gives 480.
            int hitCount = BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.pointer / 4;
            if(BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.pointer % 4 != 0) {
                hitCount += 1;
            }

            panel.transform.localPosition = new Vector3(0f, 270f + 210.0f * (hitCount - 1), 0f);
        }
    }

    private void onLoadBanner(bool success, UnityEngine.Object obj)
    {
        // Counts down whether or not the load succeeded, so a failed banner does not keep the
        // dialog off-screen.
        DecWaitInitializeCount();
        return;
    }

    private void OnHidden()
    {
        if (OnClose != null)
        {
            OnClose();
        }
    }

    private void OnInitializedInfiniteScroll()
    {
        DecWaitInitializeCount();
    }
    public override void Initialize()
    {
        SoundManager.Instance.PlaySe("JINGLE05");
    }
}
