/*
 * Nested structs mirror a response of the form parts.ChallengeUsers.challengeUsers, kept in the
 * static response field. GetUsersByAreaAndFloor filters these users by area and floor. When a week
 * id other than the default "n" is given, users from other weeks are treated as floor 0.
 */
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
    /// Returns a new list in server order, and an absent user array gives an empty list. With week
    /// id "w2", a floor-3 user tagged "w1" matches only a query for floor 0.
    /// </summary>
    public static List<UserData> GetUsersByAreaAndFloor(int iAreaId, int iFloor, string iWeekId = "n")
    {
        List<UserData> users = new List<UserData>();
        UserData[] challengeUsers = response.parts.ChallengeUsers.challengeUsers;

        //毎週変わる場合
        if (iWeekId != "n" && challengeUsers != null)
        {
            // Users from other weeks count as floor 0 in this lookup. They are set so on a copy:
            // the shared response stays as the server sent it for later lookups.
            challengeUsers = (UserData[])challengeUsers.Clone();
            for (int i = 0; i < challengeUsers.Length; i++)
            {
                if (challengeUsers[i].weekId != iWeekId)
                {
                    challengeUsers[i].floor = 0;
                }
            }
        }

        if (challengeUsers != null)
        {
            for (int i = 0; i < challengeUsers.Length; i++)
            {
                if (challengeUsers[i].areaId == iAreaId
                    && challengeUsers[i].floor == iFloor)
                {
                    users.Add(challengeUsers[i]);
                }
            }
        }

        return users;
    }
}
