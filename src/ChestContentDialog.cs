/*
 * Lists the gacha contents of the current challenge chest in rows of
 * ChestContentLineUnit.LINE_COUNT. The dialog is held back until the infinite scroll reports that
 * it is initialized.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestContentDialog : BaseDialog {

    public static ChestContentDialog Instance;
    
    [SerializeField]
    private InfiniteScroll infiniteScroll;
    [SerializeField]
    private ItemControllerLimited itemController;

    private int itemCount = 0;

    public static GameObject Show()
    {
        GameObject obj = Instantiate(Resources.Load(DIALOG_RESOURCE + "ChestContentDialog")) as GameObject;
        DialogManager.Instance.Show(obj, true);
        return obj;
    }

    public override void PreInitialize()
    {
        // The static Instance is set in PreInitialize, not in Show.
        Instance = this;
        IncWaitInitializeCount();

        GachaList.GachaContent[] contents = ChallengeChestUnit.Instance.GetGachaContentItems();

        //Itemリストセット
        itemCount = contents.Length / ChestContentLineUnit.LINE_COUNT;
        if(contents.Length % ChestContentLineUnit.LINE_COUNT != 0) {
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

}
