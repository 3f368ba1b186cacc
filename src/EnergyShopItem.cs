using LitJson;

/// <summary>
/// エネルギーのショップアイテム.
/// </summary>
public class EnergyShopItem
{
    /// <summary>
    /// エネルギーのショップアイテム.
    /// </summary>
    public static Item[] energyShopItem;

    /// <summary>
    /// エネルギーのショップアイテムを設定.
    /// </summary>
    /// <param name="json">json文字列.</param>
    public static void Initialize(string json)
    {
        // The object returned by the mapper is not kept. The static energyShopItem array is what
        // callers read.
        JsonMapper.ToObject<EnergyShopItem>(json);
    }

    /// <summary>
    /// エネルギーのショップアイテム.
    /// </summary>
    public struct Item
    {
        /// <summary>
        /// エナジー量.
        /// </summary>
        public int energy;

        /// <summary>
        /// 名前.
        /// </summary>
        public string itemName;

        /// <summary>
        /// 値段.
        /// </summary>
        public int price;

        /// <summary>
        /// 値段のタイプ.
        /// </summary>
        public int priceType;

        /// <summary>
        /// アイテムID.
        /// </summary>
        public int itemId;

        /// <summary>
        /// 説明.
        /// </summary>
        public string description;

        /// <summary>
        /// セール中かどうか.
        /// </summary>
        public bool sale;
    }
}
