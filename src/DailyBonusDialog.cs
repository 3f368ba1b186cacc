/*
 * Daily bonus popup: fills an infinite scroll with the sheet's bonus items in rows of
 * DailyBonusLineUnit.LINE_COUNT and appears once the scroll is initialized. When Initialize runs,
 * each row object the scroll holds starts its get animation and a jingle plays. Back presses are
 * ignored, and the close delegate passed to Show also runs from the hidden handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusDialog : BaseDialog {

    public static DailyBonusDialog Instance;
    
    [SerializeField]
    private InfiniteScroll infiniteScroll;
    [SerializeField]
    private ItemControllerLimited itemController;

    [SerializeField]
    private RectTransform content;
    [SerializeField]
    private GameObject panel;

    public bool isAnimationPlay = false;

    private int itemCount = 0;

    public static GameObject Show(OnCloseDelegate OnDelegate)
    {
        NetLog.Log.d("DailyBonusDialo.Show");
        GameObject obj = Instantiate(Resources.Load(DIALOG_RESOURCE + "DailyBonusDialog")) as GameObject;
        obj.GetComponent<DailyBonusDialog>().OnClose = OnDelegate;
        // Set after Instantiate, so Awake's reset to false has already run and this value is kept.
        obj.GetComponent<DailyBonusDialog>().isIgnorePressBack = true;
        DialogManager.Instance.Show(obj, true);
        return obj;
    }

    public override void PreInitialize()
    {
        Instance = this;
        isAnimationPlay = false;
        onHiddenDelegate += OnHidden;
        IncWaitInitializeCount();

        //Itemリストセット
        itemCount = DailyBonusData.sheet.bonusItems.Length / DailyBonusLineUnit.LINE_COUNT;
        if(DailyBonusData.sheet.bonusItems.Length % DailyBonusLineUnit.LINE_COUNT != 0) {
            itemCount++;
        }
        itemController.SetMax(itemCount);

        infiniteScroll.Clear();
        infiniteScroll.Initialize(OnInitializedInfiniteScroll);
    }

    private void OnInitializedInfiniteScroll()
    {
        DecWaitInitializeCount();
    }

    private void OnHidden()
    {
        if (OnClose != null)
        {
            OnClose();
        }
    }
    public override void Initialize()
    {
        // Covers only the row objects the scroll currently holds in m_itemList.
        for (int i = 0; i < infiniteScroll.m_itemList.Count; i++)
        {
            infiniteScroll.m_itemList[i].GetComponent<DailyBonusLineUnit>().StartGetAnimation();
        }

        SoundManager.Instance.PlaySe("JINGLE05");
    }
}
