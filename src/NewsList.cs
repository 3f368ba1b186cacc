using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class NewsList
{
    public static NewsList.News[] newsList;
    public static List<NewsList.News> newsDataList = new List<NewsList.News>();

    public struct News
    {
        public int	newsId;
        public string	title;
        public string	description;
        public string	detailMessage;
        public string	imageName;
        public long	newLimit;
        public int[]	tags;
        public long	startDate;
        public bool hideAtIOS;
        public bool hideAtAndroid;
    }


    /// <summary>
    /// The mapped instance is discarded; the JSON is expected to fill the static newsList, which
    /// must be set before any lookup below.
    /// </summary>
    public static void Initialize(string json)
    {
        NewsList newsdata = JsonMapper.ToObject<NewsList>(json);
    }


	public static bool	GetIsExistShowableNews{ get{ InitializeNewsDataList();  return MyStatus.status.GetIsExistNewNews(); }}


	/// <summary>
	/// Rebuilt on every query so the start-time filter reflects the current clock; throws if
	/// newsList was never loaded.
	/// </summary>
	private static void InitializeNewsDataList()
	{
		newsDataList.Clear();
		
		for (var i = 0; i < newsList.Length; i++) 
		{
			if (IsOKStart(newsList[i]) && IsOKOS(newsList[i]))
			{
				newsDataList.Add( newsList[i] );
			}
		}		
	}

	public static int GetCurrentNewsId()
	{
		InitializeNewsDataList();
		
		if (newsDataList.Count > 0)
		{
			// The first visible entry in server order counts as current; 0 means nothing is
			// visible.
			return newsDataList[0].newsId;
		}
		
		return 0;
	}
	
    private static bool IsOKStart(NewsList.News iNewsData)
	{
        // A startDate of 0 means no start restriction.
        if ( iNewsData.startDate == 0 )
            return true;
        
		if ( iNewsData.startDate <= APIBase.GetEpochMills() )
			return true;
		
		return false;
	}

	
	private static bool IsOKOS(NewsList.News iNewsData)
	{
        // The iOS build checks hideAtIOS; every other build checks hideAtAndroid.
#if UNITY_IOS || UNITY_IPHONE
        return ! iNewsData.hideAtIOS;
#else
        return ! iNewsData.hideAtAndroid;
#endif
	}
}
