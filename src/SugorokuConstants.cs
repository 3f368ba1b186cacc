/// <summary>
/// エナジーショップの支払い種別のうち、Types.ITEMTYPE_* に無いもの.
/// 通貨やアイテムでの支払いは Types.ITEMTYPE_* の値をそのまま使う.
/// </summary>
public static class SugorokuConstants
{
	public enum PRICES
	{
		/// <summary>動画を見て回復する (通貨の種別 1- と重ならない値)</summary>
		MOVIE = 0,
	}
}
