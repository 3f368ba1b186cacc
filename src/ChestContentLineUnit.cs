/*
 * Fills one row of the challenge chest's content scroll with item icons, hides slots past the end
 * of the item list, and counts the icons still initializing so the row can report back through the
 * parent's DecWaitInitializeCount.
 */
using UnityEngine;

public class ChestContentLineUnit : InfiniteScrollBaseItem
{
    [SerializeField] private IconUnit[] IconUnits;

	public static int LINE_COUNT  = 4;

    public override void UpdateItem(InfiniteScroll parent, int count) {
        this.OnInitializedDelegate = parent.DecWaitInitializeCount;

        GachaList.GachaContent[] items = ChallengeChestUnit.Instance.GetGachaContentItems();

        for (int i = 0; i < this.IconUnits.Length; ++i) {
            // Rows are as wide as IconUnits, so with 4 icons row 3, slot 1 shows item 13; the
            // items array is fetched afresh on each update.
            int index = count * this.IconUnits.Length + i;
            if (index < items.Length) {
                this.IncWaitInitializeCount();
                this.IconUnits[i].gameObject.SetActive(true);
                this.IconUnits[i].Initialize(items[index].messageType,
                                                items[index].itemId,
                                                items[index].num, OnInitializedIcon, false);
            } else {
                this.IconUnits[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnInitializedIcon() {
        this.DecWaitInitializeCount();
    }
}
