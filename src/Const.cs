/// <summary>
/// バトル中のバフ種別のうち、BuffIcons の TYPE_* (0-5) に無いもの.
/// 値は BuffIcons.Buffs の添字として使われるので、TYPE_FIXCOLOR の次から続けて振る.
/// </summary>
public static class Const
{
	public static class BuffIcon
	{
		/// <summary>きゅうじょ: 自分のターン開始時に HP を回復する</summary>
		public const int DefKyuujo = BuffIcons.TYPE_FIXCOLOR + 1;
		/// <summary>ねむり付与</summary>
		public const int AddSleep = BuffIcons.TYPE_FIXCOLOR + 2;
		/// <summary>きりふださくれつ</summary>
		public const int AddRevelation = BuffIcons.TYPE_FIXCOLOR + 3;
	}
}
