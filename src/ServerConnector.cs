/*
 * Runs API requests one at a time from a FIFO queue, on a component created on first access. Each
 * Update first checks the current request for a timeout, and dequeues and calls the next only when
 * none is busy. Retry reissues the current request.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using NetLog;

public class ServerConnector : MonoBehaviour
{
	
	public delegate void Runnnable();
	
	public static ServerConnector Instance{

		get {
			// AddComponent runs Awake immediately, which also assigns instance_ and registers this
			// connector with APIBase.
			if(instance_ == null){
				var obj = new GameObject("Server Connector");
				instance_ = obj.AddComponent<ServerConnector>();
			}
			return instance_;
		}
	}
	
	static private ServerConnector instance_;
	
	
	private Queue apiQueue;
	private APIBase CurrentApi = null;
	
	
	void Awake()
	{
		instance_ = this;
		APIBase.SetServerConnector(this);
		apiQueue = new Queue();
	}

	// 状態を初期化する
	public void Initialize() 
	{
		apiQueue = new Queue();
		CurrentApi = null;
	}

	// アプリケーションがバックグラウンドにいていたのを復活した時の処理
	public void ResetForApplicationResume()
	{
		// APIが作動しているか確認
		if ( CurrentApi != null && CurrentApi.Busy && !CurrentApi.isTimeOut )
		{
			if ( CurrentApi.endTime < Time.realtimeSinceStartup )
			{
				// A deadline that passed while suspended is moved TIME_OUT_SEC ahead, so
				// background time alone does not trip the timeout in Update.
				CurrentApi.endTime = Time.realtimeSinceStartup + SystemSettings.Parameters.TIME_OUT_SEC;
			}
		}
	}
	
	void Update () {

		if (CurrentApi != null && CurrentApi.Busy && !CurrentApi.isTimeOut) {
			// A timeout needs zero download progress and a passed deadline. The early return keeps
			// the next request from starting this frame.
			if( CurrentApi.GetWWWProgress() == 0 &&  CurrentApi.endTime < Time.realtimeSinceStartup)
			{
				CurrentApi.isTimeOut = true;
				CurrentApi.Busy = false;
				APIRetryDialog.Show(11);
				return;
			}
		}

		if (apiQueue == null || apiQueue.Count < 1 || (CurrentApi!=null && CurrentApi.Busy)) {
			return;	
		}

		CurrentApi = (APIBase)apiQueue.Dequeue();
		if (CurrentApi == null) {
			return;	
		}
		CurrentApi.Call();
	}

	// 現在のAPIがスタートかどうかを返します
	public bool GetCurrentApiIsAPIStart()
	{
		return (CurrentApi is APIStart);
	}

	//ブロッキングして良いか
	public bool GetEnableCurrentApi()
	{
		if( CurrentApi.Busy ) return true;
		return false;
	}
	
	public void Push(object iApi)
	{
		apiQueue.Enqueue(iApi);
	}

	public void Retry()
	{
		if ( CurrentApi != null ) {
			Log.d( "RetryURL:" + CurrentApi.url );
			CurrentApi.Retry();
		}
	}
}
