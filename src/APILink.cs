//===========================================================================================
// System
//===========================================================================================
public class APILink : APIBase
{

	public APILink() : base() { }

	protected override string GetUrl()
	{
		// The endpoint is friend/associate.
		return URLs.GetAPIURL("friend/associate");
	}

	public static APILink Exec(IAPIBaseEventHandler iHandler, string fuid, bool restore)
	{
		// Sends its parameters through CreateParams rather than an instance Exec override.
		// bool.ToString sends "True" or "False".
		return Create<APILink>(iHandler, CreateParams("fuid", fuid, "restore", restore.ToString()));
	}

	protected override void process()
	{
		// 通信内容をもとにデータを初期化、実際はHandlerから呼ばれる
		LinkData.Initialize(responseJsonParts);
	}
}
