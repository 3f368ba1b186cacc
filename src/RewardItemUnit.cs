/*
 * One reward icon with optional name and count labels; Initialize stores the type and id so that
 * tapping the icon opens item info through ItemInfoUnit.ShowItemInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItemUnit : MonoBehaviour
{
    #region Serialize

    [SerializeField]
    protected Text ItemName;

    [SerializeField]
    protected Text ItemCount;

    [SerializeField]
    protected TextureLoader AttachImage;

    #endregion

    protected int ItemType;
    protected int ItemId;

    public virtual void Initialize(int iType, int iItemId, int iCount, TextureLoader.OnTextrueLoadedDelegate iOnInitialized)
    {
        // Null labels are skipped, so prefabs without a name or count label still work.
        if (ItemCount != null)
            ItemCount.text = iCount.ToString();

        if (ItemName != null)
            ItemName.text = SGUtils.GetName(iType, iItemId);

        ItemType = iType;
        ItemId = iItemId;

        string url = SGUtils.GetIconResourceURL(iType, iItemId, 0);
        // The caller's callback runs when the icon loads; RankingRewardUnit uses it to release its
        // pending count.
        AttachImage.LoadImage(url, iOnInitialized);


    }

    public void OnPressIcon()
    {
        ItemInfoUnit.ShowItemInfo(ItemType, ItemId);
    }
}
