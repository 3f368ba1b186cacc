/*
 * Sends the self-introduction text as "value" and keeps a copy in InputValue, with the completion
 * callback held in a static field. process reads the SimpleResponse success flag into a static
 * field, then invokes the callback.
 */
using UnityEngine;
using MiniJSON;
using LitJson;
public class APIUserSelfIntroSave : APIBase
{

	public static bool APIUserSelfInfoSaveSuccess;
	public static string InputValue;
	
	static OnSavecComplete onSavecComplete = null;

	protected override string GetUrl()
	{ 
		return URLs.GetAPIURL ("user/selfintro/save"); 
	}

	public static APIUserSelfIntroSave Exec( IAPIBaseEventHandler iHandler , 
	                                      string selfIntro,
	                                      OnSavecComplete Ondelegate = null ) 
	{
		onSavecComplete = Ondelegate;
		InputValue = selfIntro;
		return Create<APIUserSelfIntroSave>( iHandler, CreateParams( "value", selfIntro));
	}

	protected override void process()
	{
		JsonData responseJsonData = JsonMapper.ToObject( responseJson );
		
		APIUserSelfInfoSaveSuccess = bool.Parse( responseJsonData["response"]["parts"]["SimpleResponse"]["success"].ToString() );
		
		// The callback runs whether the parsed flag is true or false, so callers must check
		// APIUserSelfInfoSaveSuccess themselves.
		if(onSavecComplete!=null)onSavecComplete();
		
	}
	public delegate void OnSavecComplete();
}
