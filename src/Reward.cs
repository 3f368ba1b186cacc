/// <summary>
/// A reward as type, id and count. Each constructor copies these three from its source record. Type
/// 8 is a shimobe, 10 an accessory, 3 an item.
/// </summary>
public class Reward
{
	/// <summary>
	/// シモベのレアリティステップ
	/// </summary>
	public enum RARITY_STEP : int
	{
		/// <summary>
		/// 通常
		/// </summary>
		normal = 0,
		/// <summary>
		/// 上位種
		/// </summary>
		elite = 1,
		/// <summary>
		/// 上上位種
		/// </summary>
		superelite = 2,
		/// <summary>
		/// 絶種
		/// </summary>
		superexelite = 3,
	}

	/// <summary>
	/// 一括受け取りから外すメッセージ種別。Types の種別には無く MessageList も残さないので、
	/// どの種別とも重ならない値にしてある。
	/// </summary>
	public enum Type
	{
		BOX_KEY_PHY = -101,
		BOX_KEY_MAG = -102,
		GACHA_PHY = -103,
		GACHA_MAG = -104,
	}

	public Reward() { }
	public Reward(int iType, int iId, int iValue)
	{
		this.type = iType;
		this.id = iId;
		this.value = iValue;
	}
	public Reward (MessageList.Message iMessage)
	{
		this.type = iMessage.messageType;
		this.id = iMessage.itemId;
		this.value = iMessage.num;
	}
	public Reward (GachaResultData.GachaItem iGachaItem)
	{
		this.type = iGachaItem.messageType;
		this.id = iGachaItem.itemId;
		this.value = iGachaItem.num;
	}
	public Reward (GachaList.BonusItem iBonusItem)
	{
		this.type = iBonusItem.messageType;
		this.id = iBonusItem.itemId;
		this.value = iBonusItem.num;
	}
	public Reward (SystemSettings.REVIEWITEM iReviewItem)
	{
		this.type = iReviewItem.type;
		this.id = iReviewItem.id;
		this.value = iReviewItem.price;
	}
	public Reward (ItemExchangeMaster.ITEM_EXCHANGE_DATA iItemData)
	{
		this.type = iItemData.itemType;
		this.id = iItemData.itemId;
		this.value = iItemData.itemCount;
	}
	public Reward (DungeonData.FIRSTREWARD iFirstReward)
	{
		this.type = iFirstReward.type;
		this.id = iFirstReward.id;
		this.value = iFirstReward.value;
	}
	public Reward (EnemyData.ENEMY_CHEST iEnemyChest)
	{
		this.type = iEnemyChest.type;
		this.id = iEnemyChest.id;
		this.value = iEnemyChest.value;
	}
	public Reward (PointRewardMaster.REWARD iPointReward)
	{
		this.type = iPointReward.itemType;
		this.id = iPointReward.itemId;
		this.value = iPointReward.itemCount;
	}

	/// <summary>
	/// Gets or sets the type.
	/// </summary>
	/// <value>The type.</value>
	public int type { get; set; }
	/// <summary>
	/// Gets or sets the identifier.
	/// </summary>
	/// <value>The identifier.</value>
	public int id { get; set; }
	/// <summary>
	/// Gets or sets the value.
	/// </summary>
	/// <value>The value.</value>
	public int value { get; set; }

	/// <summary>
	/// 現在のレアリティを返却する.
	/// </summary>
	/// <returns>レアリティ.</returns>
	public int GetRarity()
	{
		// Unknown types get 0. Accessories with no master data also get 0, and items whose master
		// itemId is 0 get 0 too. The shimobe branch does not check for null.
		var rarity = 0;

		// 報酬はシモベか？
		if (this.type == 8)
		{
			// シモベのレアリティを返却する
			var master = ShimobeMaster.GetShimobeDataById(id);
			rarity = master.rarity;
		}
		// 報酬はアクセサリか
		else if (this.type == 10)
		{
			// アクセサリのレアリティを返却する
			var master = AccessoryMaster.GetAccessoryDataById(id);
			if (master != null) rarity = master.rarity;
		}
		// 報酬はアイテムか
		else if(this.type == 3)
		{
			// アイテムのレアリティを返却する
			var master = ItemMaster.GetItemMasterDataById(id);
			if (master.itemId != 0) rarity = master.rarity;
		}

		return rarity;
	}
	/// <summary>
	/// 現在の抽選された報酬のレアリティステップを返す.
	/// </summary>
	/// <returns>レアリティ.</returns>
	public int GetRarityStep()
	{
		// 現在獲得したレアリティ
		var rarity = GetRarity();

		// レアリティステップを返却する
		var STEPS = SystemSettings.Parameters.RARITY_STEPS;
		// Scans from the highest threshold down and returns the first one the rarity meets.
		// Example: with steps {0,3,5,6}, rarity 5 gives step 2. RARITY_STEPS needs to be in
		// ascending order.
		for (int i = STEPS.Length - 1; i >= 0; --i)
		{
			if (rarity >= STEPS[i]) return i;
		}

		// 通常を返却
		return (int)Reward.RARITY_STEP.normal;
	}

	/// <summary>
	/// 最大レアリティステップに達したか取得する.
	/// </summary>
	/// <returns><c>true</c> 最大レアリティステップに達した場合. <c>false</c> otherwise.</returns>
	public bool GetIsMaxRarityStep()
	{
		// True when the step is the last index of RARITY_STEPS, so this depends on the array
		// length and not on the enum.
		return this.GetRarityStep() >= SystemSettings.Parameters.RARITY_STEPS.Length - 1;
	}
}
