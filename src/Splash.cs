/*
 * Shows the splash for at least three seconds while the Facebook SDK initializes, then loads the
 * Title scene once, either automatically or on a press.
 */
using UnityEngine;
using Facebook.Unity;

public class Splash : MonoBehaviour {

	float time;

	bool pressFlag;

	bool fbLogin;

	void Awake(){

		time = Time.time + 3f;
		FB.Init(fbInitComp, this.onHideUnity, null);
	}

	private void fbInitComp(){
		fbLogin = true;
	}

	void LoginCallback (ILoginResult result)
	{
		fbLogin = true;
	}

	void Update(){
		if (fbLogin && !pressFlag && time < Time.time) {			
			pressFlag = true;
			Loader.Instance.SceneLoad ("Title", 0.5f, 0.5f);
		}
	}

	public void OnPressSplash(){

		if (!fbLogin)
			return;

		// pressFlag ensures the scene load starts only once.
		if (pressFlag)        
        {
			return;
		}

		pressFlag = true;
		Loader.Instance.SceneLoad ("Title", 0.5f, 0.5f);
	}

	private void onHideUnity(bool isUnityShown)
	{
	} 
}
