/*
 * Singleton blocking overlay. Show turns the disabler object on and tints its Image with the
 * configured color, or makes it fully transparent. It also turns the indicator on or off. Hide
 * turns both off and clears IsShow.
 */
using UnityEngine;

using UnityEngine.UI;

public class APIDisabler : MonoBehaviour
{
	public GameObject disabler;
	public GameObject indicator;
	
	public bool IsShow { get; private set; }
	
	private static APIDisabler instance_;
	public static APIDisabler Instance { get{ return instance_; } }
	
	// Use this for initialization
	void Start () 
	{
		// Instance stays null until this Start has run.
		instance_ = this;
		IsShow = false;
	}
	
	public void Show( bool disablerShow = true, bool indicatorShow = true )
	{
		IsShow = true;
		
		disabler.SetActive( true );
		if( disablerShow )
		{
			disabler.GetComponent<Image>().color = SystemSettings.Parameters.DISABLER_COLOR;
		}
		else
		{
			disabler.GetComponent<Image>().color = Color.clear;
		}
		indicator.SetActive( indicatorShow );
	}
	
	public void Hide()
	{
		IsShow = false;
		disabler.SetActive( false );
		indicator.SetActive( false );
	}
}
