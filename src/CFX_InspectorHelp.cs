using UnityEngine;

//Comment to text assets and help
public class CFX_InspectorHelp : MonoBehaviour 
{
	/// <summary>
	/// Only the Unlock context menu below changes Locked; nothing in this class sets it to true.
	/// </summary>
	public bool Locked;
	public string Title;
	
	public string HelpText;

	public int MsgType;

	[ContextMenu ("Unlock editing")]
	void Unlock () 
	{
		Locked = false;
	}
}
