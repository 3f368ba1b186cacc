/*
 * Fills one row of an infinite scroll with accessory icons from GachaContentScene's content list,
 * hides slots that have no entry, and counts the icons still initializing until each one reports
 * back.
 */
using UnityEngine;

public class AccessoryGachaContentLineUnit : InfiniteScrollBaseItem
{

    public AccessoryUnitForGachaContent[] item;

    public override void UpdateItem(InfiniteScroll parent, int count) {

        OnInitializedDelegate = parent.DecWaitInitializeCount;

        for (int i = 0; i < item.Length; i++) {
            //人どれだけの要素があるか見る
            if (count * 5 + i < GachaContentScene.Instance.AccessoryContentList.Count) {
                this.IncWaitInitializeCount();
                item[i].gameObject.SetActive(true);
                AccessoryMaster.ACCESSORY_DATA data = 
                    AccessoryMaster.GetAccessoryDataById(GachaContentScene.Instance.AccessoryContentList[count * 5 + i].Id);

                item[i].InitializeForListIcon(i, data, OnInitializedIcon);
            } else {
                item[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnInitializedIcon() {
        this.DecWaitInitializeCount();
    }

}
