/// <summary>
/// Saves a user name via user/username/save. The name is sent through CreateParams and also kept in
/// a static field. When SimpleResponse.success is true, process copies the name into UserStatusData
/// and re-initializes the header.
/// </summary>
public class APIUserNameSave : APIBase
{
	private static string UserName;
	public static bool APIUserNameSuccess;

	public APIUserNameSave() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("user/username/save");
	}

	public static APIUserNameSave Exec(IAPIBaseEventHandler iHandler, string userName)
	{
		UserName = userName;
		return Create<APIUserNameSave>(iHandler, CreateParams("value", userName));
	}

	protected override void process()
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		APIUserNameSuccess = bool.Parse(jsonData["response"]["parts"]["SimpleResponse"]["success"].ToString());

		// On false, no local state changes apart from APIUserNameSuccess.
		if (APIUserNameSuccess)
		{ 
			UserStatusData.UserStatusResponse.userName = UserName;
			// 名前が変わったのでHeader下部の名前も合わせて変更する
			HeaderAndFooter.Instance.Header.Initialize();
		}
	}
}
