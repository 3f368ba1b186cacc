using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ChallengeUsersData
{
    public struct UserData
    {
        public long uid;
        public int areaId;
        public int floor;
        public string weekId;
        public string name;
        public int rank;
        public EventDeckData.ShimobeData[] deck;
    }
    public struct ChallengeUsers
    {
        public UserData[] challengeUsers;
    }
    public struct Parts
    {
        public ChallengeUsers ChallengeUsers;
    }
    public struct Response
    {
        public Parts parts;
    }

    public static Response response;

    public static void Initialize(string json)
    {
        JsonMapper.ToObject<ChallengeUsersData>(json);
    }

    /// <summary>
    /// Returns the users on the given area and floor. The default weekId "n" skips the weekly
    /// filter.
    /// </summary>
    public static List<UserData> GetUsersByAreaAndFloor(int iAreaId, int iFloor, string iWeekId = "n")
    {
        List<UserData> users = new List<UserData>();

        //毎週変わる場合
        if (iWeekId != "n" && response.parts.ChallengeUsers.challengeUsers != null)
        {
            for (int i = 0; i < response.parts.ChallengeUsers.challengeUsers.Length; i++)
            {
                // Users from other weeks have floor set to 0 in the shared static response. They
                // then match only floor 0, and this stays the case for later calls too.
                if (response.parts.ChallengeUsers.challengeUsers[i].weekId != iWeekId)
                {
                    response.parts.ChallengeUsers.challengeUsers[i].floor = 0;
                }
            }
        }

        if (response.parts.ChallengeUsers.challengeUsers != null)
        {
            for (int i = 0; i < response.parts.ChallengeUsers.challengeUsers.Length; i++)
            {
                if (response.parts.ChallengeUsers.challengeUsers[i].areaId == iAreaId
                    && response.parts.ChallengeUsers.challengeUsers[i].floor == iFloor)
                {
                    users.Add(response.parts.ChallengeUsers.challengeUsers[i]);
                }
            }
        }

        return users;
    }
}
