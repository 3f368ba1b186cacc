/// <summary>
/// Requests a user's medal from user/medal and reports its index and count to the callback given to
/// the static Exec. The user ID and the callback travel through static fields.
/// </summary>
public class APIUserMedal : APIBase
{
	public delegate void OnGotMedal(int iMedalIndex, int iMedalCount);
	
	public static long UserId;
	
	private static OnGotMedal OnGotMedalDelegate;
	
	public APIUserMedal() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("user/medal");
	}

	public static APIUserMedal Exec(IAPIBaseEventHandler iHandler, long iUserId, OnGotMedal iOnGotMedal)
	{
		UserId = iUserId;
		OnGotMedalDelegate = iOnGotMedal;
		return Create<APIUserMedal>(iHandler);
	}

	public override System.Collections.IEnumerator Exec()
	{
		postData["targetUid"] = UserId;
		return base.Exec();
	}

	protected override void process()
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		// Index and value are read as text and parsed with int.Parse, which throws FormatException
		// on non-numeric content.
		int medalIndex = int.Parse(jsonData["response"]["parts"]["MedalResponse"]["medal"]["index"].ToString());
		int medalCount = int.Parse(jsonData["response"]["parts"]["MedalResponse"]["medal"]["value"].ToString());

		// With no callback, the parsed values are discarded.
		if (OnGotMedalDelegate != null)
		{
			OnGotMedalDelegate(medalIndex, medalCount);
		}
	}
}
