/*
 * Recomputes progress and clear flags for the player's missions from current counters. Judge
 * fetches daily, normal and special missions from MissionMaster, and each list is narrowed by
 * GetFilteringMissionsForList. JudgeMission then writes a progress value into the matching
 * UserMissionData entry and marks it clear once that value reaches the mission's target. Special
 * missions whose group is not playable are passed over. CheckMissionEndDate is a separate check
 * that tells the player when a mission has already ended.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ミッション判定を監理するクラス
/// </summary>
public class MissionManager : MonoBehaviour {

    /// <summary>
    /// Set in Start; null until this component's Start has run.
    /// </summary>
    public static MissionManager Instance;

    void Start()
    {
        Instance = this;   
    }

    /// <summary>
    /// ミッションの達成判定を行う
    /// </summary>
    public void Judge() {

        // Daily, normal and special missions are judged in that order, and each list goes through
        // the master's filter before any mission in it is judged.
        List<MissionMaster.Mission> diaryMissions = MissionMaster.GetMissionsByType(MissionMaster.MissionType.daily);
        JudgeDailyMissions(diaryMissions);

        List<MissionMaster.Mission> normalMissions = MissionMaster.GetMissionsByType(MissionMaster.MissionType.normal);
        JudgeNormalMissions(normalMissions);

        List<MissionMaster.Mission> specialMissions = MissionMaster.GetMissionsByType(MissionMaster.MissionType.special);
        JudgeSpecialMissions(specialMissions);
    }
    
    /// <summary>
    /// デイリーミッションの判定を行う
    /// </summary>
    /// <param name="iMissions">マスターから抽出したデイリーミッション</param>
    public void JudgeDailyMissions(List<MissionMaster.Mission> iMissions)
    {
        List<MissionMaster.Mission> filteringMissions = MissionMaster.GetFilteringMissionsForList(iMissions);
        for (int i = 0; i < filteringMissions.Count; i++)
        {
            JudgeMission(filteringMissions[i], true);
        }
    }
    /// <summary>
    /// ノーマルミッションの判定を行う
    /// </summary>
    /// <param name="iMissions">マスターから抽出したノーマルミッション</param>
    public void JudgeNormalMissions(List<MissionMaster.Mission> iMissions)
    {
        List<MissionMaster.Mission> filteringMissions = MissionMaster.GetFilteringMissionsForList(iMissions);
        for (int i = 0; i < filteringMissions.Count; i++)
        {
            JudgeMission(filteringMissions[i], false);
        }
    }

    /// <summary>
    /// スペシャルミッションの判定を行う
    /// </summary>
    /// <param name="iMissions">マスターから抽出したスペシャルミッション</param>
    public void JudgeSpecialMissions(List<MissionMaster.Mission> iMissions)
    {
        List<MissionMaster.Mission> filteringMissions = MissionMaster.GetFilteringMissionsForList(iMissions);
        for (int i = 0; i < filteringMissions.Count; i++)
        {
            // グループが解禁されてなかったらさようならー
            if (UserMissionData.Instance.GetIsPlayableByGroupId(filteringMissions[i].groupId) == false)
            {
                continue;
            }
            JudgeMission(filteringMissions[i], false);
        }
    }

    /// <summary>
    /// ミッションの判定を行う
    /// </summary>
    /// <param name="iMission">対象のミッション</param>
    /// <param name="iIsDaily">デイリーミッション？</param>
    public void JudgeMission(MissionMaster.Mission iMission, bool iIsDaily)
    {
        // A mission that is already cleared is left as it is, so its value and flag are not
        // recomputed.
        UserMissionData.UserMission userMission = UserMissionData.Instance.AddUserMissionById(iMission);
        if (userMission != null && userMission.clear)
        {
            return;
        }
        if (userMission == null)
        {
            userMission = UserMissionData.Instance.AddUserMissionById(iMission);
        }

        // Each value type reads a different counter into val. A value type with no case here
        // leaves val unchanged, and the comparison at the end still runs.
        switch ((MissionMaster.MissionValueType)iMission.valueType)
        {
            // ログイン日数
            case MissionMaster.MissionValueType.loginDate:
            {
                userMission.val = UserMissionData.Instance.GetUserMissionData().sumLoginDay;
                break;
            }

            // ユーザーのランク
            case MissionMaster.MissionValueType.userRank:
            {
                userMission.val = MyStatus.status.userRank;
                break;
            }

            // 友達数
            case MissionMaster.MissionValueType.friendSumCount:
            {
                userMission.val = FriendList.GetFriendCountByFriendListType(FriendScene.FriendListType.game, false);
                break;
            }

            // ガチャ回数
            case MissionMaster.MissionValueType.gachaSumCount:
            {
                // For this and the other cumulative counters below, only normal missions are
                // updated; daily and special missions keep whatever val held before this call.
                if (iMission.missionType == MissionMaster.MissionType.normal)
                {
                    userMission.val = UserMissionData.Instance.GetSumGachaCount();
                }
                break;
            }

            // シモベの所有数、Lvが〜以上の個数
            case MissionMaster.MissionValueType.shimobeSumCount:
            {
                // A dataId of 0 in the looked-up data means the mission has no specific shimobe
                // list, so the count falls back to every owned shimobe.
                MissionMaster.BaseMissionData data = MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)iMission.dataType, iMission.dataId);
                MissionMaster.ShimobeMissionData shimobeData = null;
                if (data.dataId != 0)
                {
                    shimobeData = (MissionMaster.ShimobeMissionData)data;
                }

                List<ShimobeData> shimobeDatas = MyStatus.status.userShimobeData;
                int resultCount = 0;
                // With an id list, the count comes from those shimobe passed to
                // GetShimobeCountOverParams with shimobeLevel, shimobeRare, shimobePlus and
                // shimobeDappi. With no list it is the total owned, so 25 owned gives val 25.
                if (shimobeData != null && shimobeData.shimobeId.Count > 0)
                {
                    shimobeDatas = MyStatus.status.GetShimobeListByShimobeIDs(shimobeData.shimobeId);
                    resultCount = MyStatus.status.GetShimobeCountOverParams(shimobeDatas, shimobeData.shimobeLevel, shimobeData.shimobeRare, shimobeData.shimobePlus, shimobeData.shimobeDappi);
                }
                else
                {
                    shimobeDatas = MyStatus.status.userShimobeData;
                    resultCount = shimobeDatas.Count;
                }
                userMission.val = resultCount;
                break;
            }

            // シモベ合成の回数
            case MissionMaster.MissionValueType.shimobeSynthesisCount:
            {
                if (iMission.missionType == MissionMaster.MissionType.normal)
                {
                    userMission.val = UserMissionData.Instance.GetSumUsedExpStoneCount();
                }
                break;
            }

            // フレンドに送った数
            case MissionMaster.MissionValueType.friendSendEnergy:
            {
                if (iMission.missionType == MissionMaster.MissionType.normal)
                {
                    userMission.val = UserMissionData.Instance.GetUserMissionData().friendSendEnergy;
                }
                break;
            }

            // 指定したダンジョンをクリアした数
            case MissionMaster.MissionValueType.dungeonClear:
            {
                MissionMaster.BaseMissionData data = MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)iMission.dataType, iMission.dataId);
                MissionMaster.DungeonMissionData dungeonData  = null;

                // With specific data, special missions set nothing. Otherwise the first set id
                // wins: an areaId other than -1 gives 1 when GetIsClearedBossByDifficulty returns
                // true and 0 when it does not, then a dungeonId other than -1 gives that dungeon's
                // clear count, and with both at -1 the total clear count is used.
                if (data.dataId != 0)
                {
                    if (iMission.missionType == MissionMaster.MissionType.special)
                    {
                    }
                    else
                    {
                        dungeonData = (MissionMaster.DungeonMissionData)data;

                        if (dungeonData.areaId != -1)
                        {
                            bool isClearDungeon = MyStatus.status.GetIsClearedBossByDifficulty(dungeonData.areaId, dungeonData.difficulty);
                            userMission.val = isClearDungeon ? 1 : 0;
                        }
                        else if (dungeonData.dungeonId != -1)
                        {
                            userMission.val = MyStatus.status.GetClearCountByDungeonId(dungeonData.dungeonId);
                        }
                        else
                        {
                            userMission.val = UserMissionData.Instance.GetSumDungeonClearCount();
                        }
                    }
                }
                else
                {
                    // Without specific data, only normal missions take the total clear count.
                    if (iMission.missionType == MissionMaster.MissionType.normal)
                    {
                        userMission.val = UserMissionData.Instance.GetSumDungeonClearCount();
                    }
                }
                break;
            }

            // アクセサリーの所持数
            case MissionMaster.MissionValueType.accessorySumValue:
            {
                if (iMission.missionType == MissionMaster.MissionType.normal)
                {
                    userMission.val = UserMissionData.Instance.GetUserMissionData().accessoryCount;
                }
                break;
            }

            // アクセサリーの合成回数
            case MissionMaster.MissionValueType.accessorySynthesisCount:
            {
                if (iMission.missionType == MissionMaster.MissionType.normal)
                {
                    userMission.val = UserMissionData.Instance.GetUserMissionData().accessoryReinforceCount;
                }
                break;
            }

            // アクセサリーの売却回数
            case MissionMaster.MissionValueType.accessorySaleCount:
            {
                if (iMission.missionType == MissionMaster.MissionType.normal)
                {
                    userMission.val = UserMissionData.Instance.GetUserMissionData().accessorySoldCount;
                }
                break;
            }
        }
        // Clears once progress reaches the target, so target 10 with val 10 or 12 sets clear. The
        // flag is never reset here.
        if (userMission.val >= iMission.value)
        {
            userMission.clear = true;
        }
    }

    /// <summary>
    /// ミッションの終了日時を判定
    /// </summary>
    /// <returns>対象の日時を過ぎているか</returns>
    /// <param name="iEndDate">終了日時</param>
    public bool CheckMissionEndDate(long iEndDate)
    {
        // 終了してたらさようなら
        if (iEndDate != 0 && APIBase.GetEpochMills() / 1000 > iEndDate)
        {
            // iEndDate is in seconds and 0 means no end date. With iEndDate 1000 and a clock of
            // 1001000 ms, 1001 > 1000, so this dialog shows and false is returned; at exactly
            // 1000000 ms the mission still counts as open.
            MessageReceiveDialog.Show("そのミッションはすでに終了しています。", null);
            return false;
        }
        return true;
    }
}
