// SYSTEM
public class APIPing : APIBase
{

	public APIPing() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("system/ping");
	}

	public static APIPing Exec(IAPIBaseEventHandler iHandler)
	{
		return Create<APIPing>(iHandler);
	}

	/// <summary>
	/// Empty: no response data is read or stored.
	/// </summary>
	protected override void process()
	{
	}

}
