/*
 * Lists shimobe master entries in an infinite scroll and offers a jump to the shimobe gacha. Show
 * stores the list on the new instance before handing it to DialogManager. PreInitialize then sizes
 * the scroll from that list and holds one initialization wait until the scroll reports back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OooShimobesDialog : BaseDialog
{
    public static OooShimobesDialog Instance;

    [SerializeField]
    private InfiniteScroll infiniteScroll;

    [SerializeField]
    private ItemControllerLimited itemController;

    private int GachaGroupId;

    public List<ShimobeMaster.ShimobeMasterData> OooShimobes { get; private set; }

    public override void PreInitialize()
    {
        Instance = this;
        IncWaitInitializeCount();
        // OooShimobes must already be assigned, which Show does, because its Count becomes the
        // item controller's maximum; a null list throws here.
        itemController.SetMax(OooShimobes.Count);

        infiniteScroll.Clear();
        // The wait taken above is released by OnInitializedInfiniteScroll once the scroll finishes
        // initializing.
        infiniteScroll.Initialize(OnInitializedInfiniteScroll);
    }

    private void OnInitializedInfiniteScroll()
    {
        DecWaitInitializeCount();
    }

    public static GameObject Show(List<ShimobeMaster.ShimobeMasterData> iOooShimobes, int iGachaGroupId)
    {
        var new_dialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/OooShimobesDialog")) as GameObject;
        new_dialog.GetComponent<OooShimobesDialog>().OooShimobes = iOooShimobes;
        new_dialog.GetComponent<OooShimobesDialog>().GachaGroupId = iGachaGroupId;
        DialogManager.Instance.Show(new_dialog, true, null, 0, false, false);

        return new_dialog;
    }

    public void OnPressGachaButton()
    {
        CloseWithAnimation();
        GachaScene.Show(GachaScene.GachaType.shimobe, false);
    }
}
