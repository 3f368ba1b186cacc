/*
 * Shop dialog that, in PreInitialize, publishes itself as Instance, sets its description, sizes
 * the item controller to the energy shop item count and builds the scroll list. Initialize then
 * starts the EnergyShop scenario.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyShopDialog : BaseDialog {
    public static EnergyShopDialog Instance;

	public Text description;

	public InfiniteScroll infiniteScroll;
	public ItemControllerLimited itemController;

    public override void PreInitialize() {
		Instance = this;
		description.text = SystemSettings.Words.Descriptions.ENERGY_SHOP;
		itemController.SetMax(EnergyShopItem.energyShopItem.Length);
		infiniteScroll.Initialize();
    }

	public override void Initialize()
	{
		Scenario.Instance.PlayScenario("EnergyShop");
	}

	public void UpdateUnit() {
		// Refreshes each currently instantiated scroll item; every one must carry an
		// EnergyShopUnit.
		for (int i = 0; i < infiniteScroll.m_itemList.Count; i++) {
			infiniteScroll.m_itemList[i].gameObject.GetComponent<EnergyShopUnit>().UpdateUnit();
		}
	}
}
