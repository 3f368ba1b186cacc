/*
 * Keeps the resource index as a raw JsonData tree and compares its version with the one stored in
 * PlayerPrefs. A differing version can open the resource loader on the title screen.
 * SaveLoadedResourceVersion records the version afterwards, and GetURL and GetVersion read entries
 * by key.
 */
using UnityEngine;
using LitJson;

public class ResourceJsonData 
{
	public static JsonData LitJsonDic;

    public static void Initialize(string json)
    {
		// JsonMapperでは自由な添え字の形の読み込みができないためLitJsonを使う
		LitJsonDic = JsonMapper.ToObject(json);
        
		// 保存されているバージョンと読み込んだバージョンを比較する
		int savedVersion = PlayerPrefs.GetInt("resver",-1);
        int loadedVersion = Loader.Instance.jsonLoader.GetComponent<JsonLoader>().GetVersion();

		// 同じでなければ更新
        if (loadedVersion != savedVersion)
        {
        	NetLog.Log.d("Resver...", savedVersion, loadedVersion, APIVersion.DownloadMode);
			if (Title.Instance != null)
			{
  		        // The loader opens only while a title screen exists and the download mode is 1 or
  		        // forced. The force flag is reset, so forcing applies only once.
  		        if (APIVersion.DownloadMode == 1 || APIVersion.ForceDownloadMode)
		        {
		            APIVersion.ForceDownloadMode = false;
                    // タイトルで更新を行う
                    Title.Instance.ShowResourceLoader();
                }
            	
            }

            Disabler.Instance.Hide();
        }
    }
    
	public static void SaveLoadedResourceVersion()
	{
		int loadedVersion = Loader.Instance.jsonLoader.GetComponent<JsonLoader>().GetVersion();
    	NetLog.Log.d("SaveResver...", loadedVersion);
   		PlayerPrefs.SetInt("resver",loadedVersion);		
   		PlayerPrefs.Save();
	}

	public static string GetURL(string key)
	{
		if (LitJsonDic.Keys.Contains(key))
		{
			return LitJsonDic[key]["path"].ToString();
		}
		else
		{
			NetLog.Log.w(key + "は存在しません");
			// An unknown key falls back to the ui_none texture entry, so that entry must exist in
			// the index.
			return LitJsonDic[URLs.TEXTURE_URL + "ui_none"]["path"].ToString();
		}
	}

	public static int GetVersion(string key)
	{
        if (LitJsonDic != null && LitJsonDic.Keys.Contains(key))
		{
			return int.Parse(LitJsonDic[key]["ver"].ToString());
		}
		else
		{
			return 0; //バージョンが0だとリソースのダウンロードが入らない
		}
	}
}
