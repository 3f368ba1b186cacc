/*
 * Sends the player's friend uid list, loads the weekly friend ranking from the reply, then copies
 * the player's own rank into MyStatus.status.
 */
using System.Collections;
using MiniJSON;

public class APIWeeklyFriendRanking : APIBase
{
	protected override string GetUrl() { return URLs.GetAPIURL( "ranking/friend/wclearpoint" ); }
	
	public static APIWeeklyFriendRanking Exec( IAPIBaseEventHandler iHandler )
	{
		return Create<APIWeeklyFriendRanking>( iHandler );
	}

	public override IEnumerator Exec()
	{
		// Serialized with LitJson and parsed back with MiniJSON, so postData holds a plain list.
		string fuidList = LitJson.JsonMapper.ToJson( MyStatus.status.facebookIdList );
		postData["fuidList"] = Json.Deserialize( fuidList );
		return base.Exec();
	}

	protected override void process()
	{
		FriendRankingData.Initialize(responseJsonParts);

		// The first entry whose fuid matches the player wins. If none matches, friendWeeklyRank
		// keeps its previous value.
		for( int i = 0 ; i < FriendRankingData.WeeklyRankingResponse.rankers.content.Length; i++ )
		{
			if( MyStatus.status.fuid == FriendRankingData.WeeklyRankingResponse.rankers.content[i].fuid )
			{
				MyStatus.status.friendWeeklyRank = FriendRankingData.WeeklyRankingResponse.rankers.content[i].rank ;
				break;
			}
		}
	}
}
