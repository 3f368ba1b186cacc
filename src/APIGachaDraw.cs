/// <summary>
/// ガチャを引く
/// </summary>
public class APIGachaDraw : APIBase
{
	/// <summary>
	/// Keeps the gacha and the fever flag passed to the latest static Exec; the instance Exec reads
	/// the gacha from here.
	/// </summary>
	public static GachaList.Gacha DrawedGacha;
	public static int RetryCount;
	public static bool IsFeverGacha;

	public APIGachaDraw() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("gacha/draw");
	}

	public static APIGachaDraw Exec(IAPIBaseEventHandler iHandler, GachaList.Gacha iGacha, bool iIsFever)
	{
		DrawedGacha = iGacha;
		IsFeverGacha = iIsFever;
		return Create<APIGachaDraw>(iHandler);
	}

	public override System.Collections.IEnumerator Exec()
	{
		// Only the gacha's ID is posted; IsFeverGacha is stored but not sent.
		postData["gachaId"] = DrawedGacha.gachaId;
		return base.Exec();
	}

	protected override void process()
	{
		// Results are parsed from the response parts by GachaResultData.
		GachaResultData.Initialize(responseJsonParts);
	}
}
