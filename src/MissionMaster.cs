/*
 * Holds mission master data (missions, mission groups and per-type detail records) in static
 * properties and answers lookups and list filters over it. Initialize parses the JSON and then
 * runs analyze, which drops hidden entries, links each key mission to its follower through
 * nextMissionId, stamps each mission's missionType, turns literal backslash-n sequences in
 * descriptions into line breaks, and copies loop interval types onto special-group missions. The
 * filter methods combine this master data with the player's progress from UserMissionData: groups
 * are screened by period and prerequisite group, missions by chain position or clear state, and
 * runs of same-subgroup missions are cut to one randomly chosen entry. All lookups are linear
 * scans over the lists.
 */
using System.Collections.Generic;
using LitJson;

public class MissionMaster
{
    /// <summary>
    /// Three mission lists by kind; GetMissionsByType maps normal to basicMission, daily to
    /// dailyMission and special to specialMission.
    /// </summary>
    public class MissionData {
        public List<Mission> basicMission { get; set; }
        public List<Mission> specialMission { get; set; }
        public List<Mission> dailyMission { get; set; }
    }
    
    /// <summary>
    /// Group lists in the same three kinds; GetMissionGroupsByType maps normal to groupBasic, daily
    /// to groupDaily and special to groupSpecial.
    /// </summary>
    public class MissionGroups {
        public List<MissionGroup> groupBasic;
        public List<MissionGroup> groupSpecial;
        public List<MissionGroup> groupDaily;
    }

    /// <summary>
    /// Detail records that GetVariousMissionDataByDataId looks up by DataType and dataId.
    /// </summary>
    public class VariousMissionData {
        public List<BasicMissionData> basicMissionData { get; set; }
        public List<DungeonMissionData> dungeonMissionData { get; set; }
        public List<ShimobeMissionData> shimobeMissionData { get; set; }
        public List<ItemMissionData> itemMissionData { get; set; }
        public List<AccessoryMissionData> accessoryMissionData { get; set; }
        public List<InsideDungeonMissionData> insideDungeonMissionData { get; set; }
    }

    public class Mission {
        public int id { get; set; }
        public long value { get; set; }
        public int valueType { get; set; }
        public int groupId { get; set; }
        /// <summary>
        /// Values above 0 mark missions that form a rotating set: adjacent missions with the same
        /// groupId and subGroupId are reduced to one pick in
        /// GetFilteringMissionsForListWithRandomLoopMission.
        /// </summary>
        public int subGroupId { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public int dataId { get; set; }
        public int dataType { get; set; }
        public int keydungeonId { get; set; }
        public int keyItems { get; set; }
        /// <summary>
        /// Id of the mission that must be cleared and rewarded before this one is shown by
        /// GetFilteringMissionsForList; 0 means none. analyze looks it up in the same kind of list
        /// as this mission.
        /// </summary>
        public int keyMissionId { get; set; }
        public Reward reward { get; set; }
        public bool hide { get; set; }
        /// <summary>
        /// Set by analyze to the id of the mission that names this one as its key; if several do,
        /// the last one in list order wins.
        /// </summary>
        public int nextMissionId { get; set; }
        /// <summary>
        /// Stamped by analyze from the list the mission sits in; GetFilteringMissionsForSave
        /// branches on it.
        /// </summary>
        public MissionType missionType { get; set; }
        public int subGroupCount { get; set; }
        /// <summary>
        /// Copied by analyze from SystemSettings for missions of special groups; missions in other
        /// groups keep their deserialized value.
        /// </summary>
        public SystemSettings.LOOP_MISSION_INTERVALTYPE loopMissionIntervalType { get; set; }
    }
    
    public class MissionGroup {
        public int groupId { get; set; }
        public string groupName { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Only when startDate is above 0 is the group limited to the startDate to endDate window,
        /// checked against the current epoch milliseconds.
        /// </summary>
        public long startDate { get; set; }
        public long endDate { get; set; }
        public int price { get; set; }
        public int priceType { get; set; }
        public int priceItemId { get; set; }
        /// <summary>
        /// Non-zero means the group is listed only after that group is cleared and rewarded.
        /// </summary>
        public int keyGroupId { get; set; }
        public Reward reward { get; set; }
        public int missionRankPoint { get; set; }
        public List<SubGroupData> subGroupDatas { get; set; }
        public bool hide { get; set; }
    }

    public class SubGroupData {
        public int SubGroupId;
        public int Count;
        public int SelectedRandomIndex;
        public int IndexCounterForSelect;
    }
    /// <summary>
    /// Common base for the detail records; GetVariousMissionDataByDataId returns a bare instance of
    /// it when nothing matches.
    /// </summary>
    public class BaseMissionData {
        public int dataId { get; set; }
    }

    public class BasicMissionData : BaseMissionData {
        public int priceType { get; set; }
        public int gachaId { get; set; }
        public int gachaType { get; set; }
    }

    public class DungeonMissionData : BaseMissionData {
        public int dungeonId { get; set; }
        public int areaId { get; set; }
        public List<int> shimobeId { get; set; }
        public int shimobeType { get; set; }
        public int shimobeCountLimit { get; set; }
        public int shimobeRareLimit { get; set; }
        public int shimobeSumRareLimit { get; set; }
        public int continueLimit { get; set; }
        public bool nosupporter { get; set; }
        public int difficulty { get; set; }
        public bool useEnergy { get; set; }
        public bool notUseSp { get; set; }
        public bool notHeal { get; set; }
    }

    public class ShimobeMissionData : BaseMissionData {
        public List<int> shimobeId { get; set; }
        public int shimobeType { get; set; }
        public int shimobeRare { get; set; }
        public int shimobeLevel { get; set; }
        public int shimobePlus { get; set; }
        public int shimobeDappi { get; set; }
    }

    public class ItemMissionData : BaseMissionData {
        public int itemId { get; set; }
    }

    public class AccessoryMissionData : BaseMissionData {
        public int accessoryId { get; set; }
        public int accessoryRare { get; set; }
    }
    
    public class InsideDungeonMissionData : BaseMissionData {
        public List<int> enemyId { get; set; }
        public int shimobeType { get; set; }
        public bool BossType { get; set; }
        public int blockType { get; set; }
    }
    
    /// <summary>
    /// Static master state shared by every method here; analyze and all lookups assume these are
    /// set and that their lists are non-null.
    /// </summary>
    public static MissionData missionData {
        get;
        set;
    }

    public static MissionGroups missionGroups {
        get;
        set;
    }

    public static VariousMissionData variousMissionData {
        get;
        set;
    }

    /// <summary>
    /// Parses the mission master JSON and then post-processes it with analyze; the result of
    /// ToObject is not kept, so analyze works on whatever the static properties hold at that point.
    /// Call it before any lookup, because the lookups depend on the links and types analyze sets.
    /// </summary>
    public static void Initialize( string iJson ) {
        JsonMapper.ToObject<MissionMaster>( iJson ); 
        analyze();
    }

    /// <summary>
    /// Post-processes the master lists in place. The steps run in a fixed order: hidden entries are
    /// removed first so that none of them is linked, typed or returned by any lookup afterwards.
    /// </summary>
    private static void analyze() {
        // Loops run from the end so RemoveAt does not shift entries that are still to be checked.
        for (int i = missionData.dailyMission.Count - 1; i >= 0; i--) {
            if (missionData.dailyMission[i].hide)
                missionData.dailyMission.RemoveAt(i);
        }
        for (int i = missionData.basicMission.Count - 1; i >= 0; i--) {
            if (missionData.basicMission[i].hide)
                missionData.basicMission.RemoveAt(i);
        }
        for (int i = missionData.specialMission.Count - 1; i >= 0; i--) {
            if (missionData.specialMission[i].hide)
                missionData.specialMission.RemoveAt(i);
        }
        for (int i = missionGroups.groupDaily.Count - 1; i >= 0; i--) {
            if (missionGroups.groupDaily[i].hide)
                missionGroups.groupDaily.RemoveAt(i);
        }
        for (int i = missionGroups.groupBasic.Count - 1; i >= 0; i--) {
            if (missionGroups.groupBasic[i].hide)
                missionGroups.groupBasic.RemoveAt(i);
        }
        for (int i = missionGroups.groupSpecial.Count - 1; i >= 0; i--) {
            if (missionGroups.groupSpecial[i].hide)
                missionGroups.groupSpecial.RemoveAt(i);
        }
        
        // Links each chain step backwards: a mission whose keyMissionId is K writes its own id
        // into mission K's nextMissionId. With B keyed on A and C keyed on B, A gets next B and B
        // gets next C, which GetFilteringMissionsForList uses to tell head, middle and tail apart.
        // A key that was hidden or sits in another list is not found, and nothing is set.
        for (int i = 0; i < missionData.basicMission.Count; i++) {
            if (missionData.basicMission[i].keyMissionId != 0) {
                var data = GetMissionByTypeAndId(MissionType.normal, missionData.basicMission[i].keyMissionId);
                if (data != null) {
                    data.nextMissionId = missionData.basicMission[i].id;
                }
            }
        }

        for (int i = 0; i < missionData.dailyMission.Count; i++) {
            if (missionData.dailyMission[i].keyMissionId != 0) {
                var data = GetMissionByTypeAndId(MissionType.daily, missionData.dailyMission[i].keyMissionId);
                if (data != null) {
                    data.nextMissionId = missionData.dailyMission[i].id;
                }
            }
        }

        for (int i = 0; i < missionData.specialMission.Count; i++) {
            if (missionData.specialMission[i].keyMissionId != 0) {
                var data = GetMissionByTypeAndId(MissionType.special, missionData.specialMission[i].keyMissionId);
                if (data != null) {
                    data.nextMissionId = missionData.specialMission[i].id;
                }
            }
        }

        // Stamps missionType by the list each mission came from; the lookup by id returns the
        // first match in that list.
        for (int i = 0; i < missionData.basicMission.Count; i++) {
            var data = GetMissionByTypeAndId(MissionType.normal, missionData.basicMission[i].id);
            if (data !=null) {
                data.missionType = MissionType.normal;
            }
        }

        for (int i = 0; i < missionData.dailyMission.Count; i++) {
            var data = GetMissionByTypeAndId(MissionType.daily, missionData.dailyMission[i].id);
            if (data != null) {
                data.missionType = MissionType.daily;
            }
        }

        for (int i = 0; i < missionData.specialMission.Count; i++) {
            var data = GetMissionByTypeAndId(MissionType.special, missionData.specialMission[i].id);
            if (data != null) {
                data.missionType = MissionType.special;
            }
        }        
        
        // Turns the two-character sequence backslash and n into a real line break; every
        // description must be non-null here, since Replace is called on it.
        for (int i = missionData.dailyMission.Count - 1; i >= 0; i--) {
            missionData.dailyMission[i].description = missionData.dailyMission[i].description.Replace("\\n", "\n");
        }
        for (int i = missionData.basicMission.Count - 1; i >= 0; i--) {
            missionData.basicMission[i].description = missionData.basicMission[i].description.Replace("\\n", "\n");
        }
        for (int i = missionData.specialMission.Count - 1; i >= 0; i--) {
            missionData.specialMission[i].description = missionData.specialMission[i].description.Replace("\\n", "\n");
        }
        for (int i = missionGroups.groupDaily.Count - 1; i >= 0; i--) {
            missionGroups.groupDaily[i].description = missionGroups.groupDaily[i].description.Replace("\\n", "\n");
        }
        for (int i = missionGroups.groupBasic.Count - 1; i >= 0; i--) {
            missionGroups.groupBasic[i].description = missionGroups.groupBasic[i].description.Replace("\\n", "\n");
        }
        for (int i = missionGroups.groupSpecial.Count - 1; i >= 0; i--) {
            missionGroups.groupSpecial[i].description = missionGroups.groupSpecial[i].description.Replace("\\n", "\n");
        }

        // Each mission of a special group gets the group's interval type from SystemSettings, or
        // none when the group is not listed there.
        for (int i = missionGroups.groupSpecial.Count - 1; i >= 0; i--) {
            var loopType = GetLoopMissionIntervalType(missionGroups.groupSpecial[i].groupId);
            var missions = GetMissionsByGroupId(missionGroups.groupSpecial[i].groupId);
            for (int j = 0; j < missions.Count; j++) {
                missions[j].loopMissionIntervalType = loopType;
            }
        }
    }

    /// <summary>
    /// Compares by groupId, so any group object carrying a daily group's id counts.
    /// </summary>
    public static bool GetIsDailyMissionByMissionGroup(MissionGroup iGroup) {
        for (int i = 0; i < missionGroups.groupDaily.Count; i++) {
            if (missionGroups.groupDaily[i].groupId == iGroup.groupId) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Searches basic, then daily, then special groups; an id found in none also yields normal, so
    /// the result cannot tell an unknown id apart from a basic one.
    /// </summary>
    public static MissionType GetMissionTypeByMissionGroupId(int iMissionGroupId) {
        for (int i = 0; i < missionGroups.groupBasic.Count; i++) {
            if (missionGroups.groupBasic[i].groupId == iMissionGroupId) {
                return MissionType.normal;
            }
        }
        for(int i = 0; i < missionGroups.groupDaily.Count; i++) {
            if (missionGroups.groupDaily[i].groupId == iMissionGroupId) {
                return MissionType.daily;
            }
        }
        for(int i = 0; i < missionGroups.groupSpecial.Count; i++) {
            if (missionGroups.groupSpecial[i].groupId == iMissionGroupId) {
                return MissionType.special;
            }
        }

        return MissionType.normal;
    }

    /// <summary>
    /// Same search order and same fallback to normal as GetMissionTypeByMissionGroupId, applied to
    /// mission ids.
    /// </summary>
    public static MissionType GetMissionTypeByMissionId(int iMissionId) {
        for (int i = 0; i < missionData.basicMission.Count; i++) {
            if (missionData.basicMission[i].id == iMissionId) {
                return MissionType.normal;
            }
        }
        for (int i = 0; i < missionData.dailyMission.Count; i++) {
            if (missionData.dailyMission[i].id == iMissionId) {
                return MissionType.daily;
            }
        }
        for (int i = 0; i < missionData.specialMission.Count; i++) {
            if (missionData.specialMission[i].id == iMissionId) {
                return MissionType.special;
            }
        }

        return MissionType.normal;
    }

    public enum MissionType {
        daily,
        normal,
        special
    }

    public static MissionGroup GetMissionGroupByMission(Mission iMissionData) {
        return GetMissionGroupById(iMissionData.groupId);
    }

    /// <summary>
    /// Searches daily, then normal, then special groups and returns the first group with the id, or
    /// null when none has it.
    /// </summary>
    public static MissionGroup GetMissionGroupById(int iMissionGroupId) {
        List<MissionGroup> datas = null;
        datas = GetMissionGroupsByType(MissionType.daily);
        if (datas != null) {
            for (int i = 0; i < datas.Count; i++) {
                if (datas[i].groupId == iMissionGroupId)
                    return datas[i];
            }
        }
        datas = GetMissionGroupsByType(MissionType.normal);
        if (datas != null) {
            for (int i = 0; i < datas.Count; i++) {
                if (datas[i].groupId == iMissionGroupId)
                    return datas[i];
            }
        }
        datas = GetMissionGroupsByType(MissionType.special);
        if (datas != null) {
            for (int i = 0; i < datas.Count; i++) {
                if (datas[i].groupId == iMissionGroupId)
                    return datas[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the live master list, so changes made by the caller alter the master data; a value
    /// outside the three kinds gives null.
    /// </summary>
    public static List<MissionGroup> GetMissionGroupsByType(MissionType iMissionType) {
        switch (iMissionType) {
            case MissionType.normal:
                return missionGroups.groupBasic;
            case MissionType.daily:
                return missionGroups.groupDaily;
            case MissionType.special:
                return missionGroups.groupSpecial;
        }
        return null;
    }

    /// <summary>
    /// Builds the list shown for one kind: groups are first screened by period and prerequisite
    /// group, then only groups whose user record is playable contribute their missions, and finally
    /// the chain and random-loop filters run over the combined list. The local missionGroups hides
    /// the static property of the same name.
    /// </summary>
    public static List<Mission> GetPlayableMissionsByType(MissionType iMissionType) {
        List<Mission> datas = new List<Mission>();
        var missionGroups = GetMissionGroupsByType(iMissionType);
        missionGroups = GetFilteringMissionGroupsForList(missionGroups);

        for (int i = 0; i < missionGroups.Count; i++) {
            var userGroup = UserMissionData.Instance.AddUserMissionGroupById(missionGroups[i].groupId);
            if (userGroup != null && userGroup.playable) {
                // GetMissionsByGroupId keeps master order, which the random-loop filter needs
                // because it only joins adjacent missions.
                var missions = GetMissionsByGroupId(userGroup.groupId);
                datas.AddRange(missions);
            }
        }

        datas = GetFilteringMissionsForList(datas);
        return datas;
    }

    /// <summary>
    /// Returns the live master list, not a copy.
    /// </summary>
    public static List<Mission> GetMissionsByType(MissionType iMissionType) {
        switch (iMissionType) {
            case MissionType.normal:
                return missionData.basicMission;
            case MissionType.daily:
                return missionData.dailyMission;
            case MissionType.special:
                return missionData.specialMission;
        }
        return null;
    }

    /// <summary>
    /// Linear search for the first mission with the id; null when absent, which analyze relies on
    /// for key ids removed as hidden.
    /// </summary>
    public static Mission GetMissionByTypeAndId(MissionType iMissionType, int iMissionId) {
        var datas = GetMissionsByType(iMissionType);
        for (int i = 0; i < datas.Count; i++) {
            if (datas[i].id == iMissionId)
                return datas[i];
        }
        return null;
    }

    /// <summary>
    /// Collects the group's missions from all three lists, basic first, then daily, then special,
    /// each in master order.
    /// </summary>
    public static List<Mission> GetMissionsByGroupId(int iGroupId) {
        List<Mission> datas = new List<Mission>();
        for (int i = 0; i < missionData.basicMission.Count; i++) {
            if (missionData.basicMission[i].groupId == iGroupId) {
                datas.Add(missionData.basicMission[i]);
            }
        }

        for (int i = 0; i < missionData.dailyMission.Count; i++) {
            if (missionData.dailyMission[i].groupId == iGroupId) {
                datas.Add(missionData.dailyMission[i]);
            }            
        }

        for (int i = 0; i < missionData.specialMission.Count; i++) {
            if (missionData.specialMission[i].groupId == iGroupId) {
                datas.Add(missionData.specialMission[i]);
            }
        }

        return datas;
    }

    /// <summary>
    /// iMissionTypeごとに振り分ける必要がない場合はこのメソッドを使用する。
    /// </summary>
    public static List<Mission> GetAllPlayableMissions() {
        // Takes every mission of all kinds, daily first, and filters by clear state rather than by
        // chain position.
        List<Mission> datas = new List<Mission>();
        datas.AddRange(GetMissionsByType(MissionType.daily));
        datas.AddRange(GetMissionsByType(MissionType.normal));
        datas.AddRange(GetMissionsByType(MissionType.special));
        datas = GetFilteringMissionsForSave(datas);
        return datas;
    }

    /// <summary>
    /// 引数のMissionリストを、引数の任意MissionValueTypeでフィルタリングして返す。
    /// </summary>
    public static List<Mission> GetMissionsByFilteringValueType(List<Mission> iMissions, MissionValueType iValueType) {
        // valueType is stored as an int and compared with the enum's ordinal, so 0 matches
        // loginDate, 1 userRank and so on.
        List<Mission> datas = new List<Mission>();
        for (int i = 0; i < iMissions.Count; i++) {
            if (iMissions[i].valueType == (int)iValueType) {
                datas.Add(iMissions[i]);
            }
        }

        return datas;
    }

    /// <summary>
    /// Keeps missions that UserMissionData does not report as both cleared and rewarded.
    /// </summary>
    public static List<Mission> GetUnClearedMissions(List<Mission> iData) {
        List<Mission> datas = new List<Mission>();
        for (int i = 0; i < iData.Count; i++) {
            if (!UserMissionData.Instance.GetIsCleardAndGotRewardById(iData[i].groupId, iData[i].id)) {
                datas.Add(iData[i]);
            }
        }
        return datas;
    }

    /// <summary>
    /// Keeps groups that UserMissionData does not report as cleared and rewarded, passing true as
    /// the second argument.
    /// </summary>
    public static List<MissionGroup> GetUnClearedMissionGroups(List<MissionGroup> iData) {
        List<MissionGroup> datas = new List<MissionGroup>();
        for (int i = 0; i < iData.Count; i++) {
            if (!UserMissionData.Instance.GetIsCleardAndGotRewardByGroupId(iData[i].groupId, true)) {
                datas.Add(iData[i]);
            }
        }
        return datas;
    }

    /// <summary>
    /// Filters by clear state per kind: special missions need a playable group record and must not
    /// be cleared, normal missions must not be cleared, and any other type, which here means daily,
    /// is always kept. The random-loop filter then runs on the result.
    /// </summary>
    public static List<Mission> GetFilteringMissionsForSave(List<Mission> iData) {
        List<Mission> datas = new List<Mission>();
        for (int i = 0; i < iData.Count; i++) {
            // specialはグループの解放状態とクリア状態で制御
            if (iData[i].missionType == MissionType.special) {
                var userMissionGroup = UserMissionData.Instance.AddUserMissionGroupById(iData[i].groupId);
                if (userMissionGroup != null && userMissionGroup.playable &&
                    !UserMissionData.Instance.GetIsCleardById(iData[i].groupId, iData[i].id)) {
                    datas.Add(iData[i]);
                }
            }
            // normalはクリアで制御
            else if (iData[i].missionType == MissionType.normal) {
                if (!UserMissionData.Instance.GetIsCleardById(iData[i].groupId, iData[i].id)) {
                    datas.Add(iData[i]);
                }
            }
            else {
                datas.Add(iData[i]);
            }
        }

        datas = GetFilteringMissionsForListWithRandomLoopMission(datas);
        return datas;
    }

    /// <summary>
    /// Shows one step of each mission chain at a time; a mission with neither key nor follower
    /// always passes, and the random-loop filter runs last.
    /// </summary>
    public static List<Mission> GetFilteringMissionsForList(List<Mission> iData) {
        List<Mission> datas = new List<Mission>();
        for (int i = 0; i < iData.Count; i++) {
            bool isGrouped = (iData[i].nextMissionId != 0 || iData[i].keyMissionId != 0);
            if (isGrouped) {
                // Head of a chain: shown until it is cleared and rewarded.
                if (iData[i].keyMissionId == 0) {
                    if (UserMissionData.Instance.GetIsCleardAndGotRewardById(iData[i].groupId, iData[i].id))
                        continue;
                }
                else if (iData[i].nextMissionId == 0) {
                    if (!UserMissionData.Instance.GetIsCleardAndGotRewardById(iData[i].groupId, iData[i].keyMissionId))
                        continue;
                }
                else {
                    if (UserMissionData.Instance.GetIsCleardAndGotRewardById(iData[i].groupId, iData[i].id) ||
                        !UserMissionData.Instance.GetIsCleardAndGotRewardById(iData[i].groupId, iData[i].keyMissionId))
                        continue;
                }
            }

            datas.Add(iData[i]);
        }

        datas = GetFilteringMissionsForListWithRandomLoopMission(datas);
        return datas;
    }

    /// <summary>
    /// Keeps a group only if it passes both checks: the period window when startDate is above 0,
    /// and the prerequisite group when keyGroupId is non-zero.
    /// </summary>
    public static List<MissionGroup> GetFilteringMissionGroupsForList(List<MissionGroup> iData) {
        List<MissionGroup> datas = new List<MissionGroup>();
        for (int i = 0; i < iData.Count; i++) {
            bool isAccepted = true;
            if (iData[i].startDate > 0) {
                if (!SGUtils.GetIsWithinTimePeriod(APIBase.GetEpochMills(), iData[i].startDate, iData[i].endDate)) {
                    isAccepted = false;
                }
            }

            // 前提となるグループがあれば
            if (iData[i].keyGroupId != 0) {
                // The prerequisite is checked with false as the second argument, unlike
                // GetUnClearedMissionGroups.
                if (!UserMissionData.Instance.GetIsCleardAndGotRewardByGroupId(iData[i].keyGroupId, false)) {
                    isAccepted = false;
                }
            }

            if (isAccepted) {
                datas.Add(iData[i]);
            }
        }

        return datas;
    }

    /// <summary>
    /// SubGroupIdが1以上で連続する同じグループ・サブグループのミッションの中から、ランダムに1つだけを選り抜き、返却する。
    /// </summary>
    public static List<Mission> GetFilteringMissionsForListWithRandomLoopMission(List<Mission> iData) {
        List<Mission> datas = new List<Mission>();

        var weekSeed = SGUtils.GetCurrentWeekSeed();
        var monthSeed = SGUtils.GetCurrentMonthSeed();

        // Counts, per group, the runs already drawn in this call; the count is passed with the
        // seed so that different runs of one group use different offsets.
        Dictionary<int, int> seedOffsetTable = new Dictionary<int, int>();

        for (int i = 0; i < iData.Count; i++) {
            // The last entry cannot start a run and is copied unchanged.
            if (i < iData.Count - 1) {
                // A run needs a first mission with subGroupId above 0 and at least one adjacent
                // match; a lone mission is copied unchanged.
                if (iData[i].subGroupId > 0 && iData[i].groupId == iData[i + 1].groupId && iData[i].subGroupId == iData[i + 1].subGroupId) {
                    int arrayCount = 2;
                    // Extends the run while each next pair keeps the same groupId and subGroupId.
                    // Example: entries 0 to 2 are group 5, subgroup 1 and entry 3 differs; the
                    // pair check at 0 gives 2, k = 1 adds one for 3, k = 2 breaks, so arrayCount
                    // is 3.
                    for (var k = i + 1; k < iData.Count - 1; k++) {
                        if (iData[k].groupId == iData[k + 1].groupId && iData[k].subGroupId == iData[k + 1].subGroupId) {
                            arrayCount++;
                        }
                        else {
                            break;
                        }
                    }

                    SystemSettings.LOOP_MISSION_INTERVALTYPE intervalType = GetLoopMissionIntervalType(iData[i].groupId);

                    if (!seedOffsetTable.ContainsKey(iData[i].groupId)) {
                        seedOffsetTable.Add(iData[i].groupId, 0);
                    }

                    // Week groups seed from the current week seed plus the group id; all others,
                    // including none, use the month seed plus the group id, so the draw depends on
                    // the period and the group.
                    if (intervalType is SystemSettings.LOOP_MISSION_INTERVALTYPE.week) {
                        RandomManager.SetTempSeed(weekSeed + iData[i].groupId, seedOffsetTable[iData[i].groupId]);
                    }
                    else {
                        RandomManager.SetTempSeed(monthSeed + iData[i].groupId, seedOffsetTable[iData[i].groupId]);
                    }

                    // selectIndex is added to i to pick one member of the run.
                    int selectIndex = RandomManager.Range(0, arrayCount);

                    // Returns RandomManager from the temporary seed before anything else draws.
                    RandomManager.BackToTrueSeed();

                    datas.Add(iData[i + selectIndex]);
                    // Moves i to the last member of the run; the loop's i++ then continues after
                    // it, for example from 0 to 2 and on to 3.
                    i += arrayCount - 1;
                    seedOffsetTable[iData[i].groupId]++;
                } else {
                    datas.Add(iData[i]);
                }
            } else {
                datas.Add(iData[i]);
            }
        }

        return datas;
    }

    /// <summary>
    /// Takes the first LOOP_MISSIONS entry with the group id; none when the group is not listed.
    /// </summary>
    public static SystemSettings.LOOP_MISSION_INTERVALTYPE GetLoopMissionIntervalType(int iGroupId) {
        for (int i = 0; i < SystemSettings.Parameters.LOOP_MISSIONS.Length; i++) {
            if (SystemSettings.Parameters.LOOP_MISSIONS[i].GroupId == iGroupId) {
                return SystemSettings.Parameters.LOOP_MISSIONS[i].IntervalType;
            }
        }

        return SystemSettings.LOOP_MISSION_INTERVALTYPE.none;
    }

    /// <summary>
    /// True for any listed group, whatever its interval type.
    /// </summary>
    public static bool GetIsLoopMissionByGroupId(int iGroupId) {
        for (int i = 0; i < SystemSettings.Parameters.LOOP_MISSIONS.Length; i++) {
            if (SystemSettings.Parameters.LOOP_MISSIONS[i].GroupId == iGroupId) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only special groups that pass the period and prerequisite filter are asked whether they are
    /// new.
    /// </summary>
    public static bool GetIsExistSpecialNewMission() {
        var groups = GetMissionGroupsByType(MissionType.special);
        groups = GetFilteringMissionGroupsForList(groups);
        for (int i = 0; i < groups.Count; i++) {
            if (UserMissionData.Instance.GetIsNewSpecialMissionGroup(groups[i].groupId))
                return true;
        }
        return false;
    }

    public enum MissionValueType {
        loginDate,
        userRank,
        friendSumCount,
        gachaSumCount,
        friendSendEnergy,
        dungeonClear,
        shimobeSumCount,
        shimobeSynthesisCount,
        itemSumValue,
        accessorySumValue,
        accessorySynthesisCount,
        accessorySaleCount,
        combo,
        totalCombo,
        enemyKillCount,
        skillBlockGenerate,
        blockCrushCount,
        spUseCount,
        feverCount,
        useEnergy
    }

    /// <summary>
    /// Explicit values fix the int of each kind; GetVariousMissionDataByDataId switches on it.
    /// </summary>
    public enum DataType {
        basic = 0,
        dungeon = 1,
        shimobe = 2,
        item = 3,
        accessory = 4,
        insideDungeon = 5,
    }

    /// <summary>
    /// Finds the detail record with the dataId in the list for the given kind. When none matches,
    /// or the kind is not one of the six, it returns a new bare BaseMissionData with dataId 0
    /// instead of null, so callers must check the runtime type before treating it as a subclass.
    /// </summary>
    public static BaseMissionData GetVariousMissionDataByDataId(DataType iDataType, int iDataId) {
        switch (iDataType) {
            case DataType.basic:
                for (int i = 0; i < variousMissionData.basicMissionData.Count; i++) {
                    if (variousMissionData.basicMissionData[i].dataId == iDataId)
                        return variousMissionData.basicMissionData[i];
                }
                break;
            case DataType.dungeon:
                for (int i = 0; i < variousMissionData.dungeonMissionData.Count; i++) {
                    if (variousMissionData.dungeonMissionData[i].dataId == iDataId)
                        return variousMissionData.dungeonMissionData[i];
                }
                break;
            case DataType.shimobe:
                for (int i = 0; i < variousMissionData.shimobeMissionData.Count; i++) {
                    if (variousMissionData.shimobeMissionData[i].dataId == iDataId)
                        return variousMissionData.shimobeMissionData[i];
                }
                break;
            case DataType.item:
                for (int i = 0; i < variousMissionData.itemMissionData.Count; i++) {
                    if (variousMissionData.itemMissionData[i].dataId == iDataId)
                        return variousMissionData.itemMissionData[i];
                }
                break;
            case DataType.accessory:
                for (int i = 0; i < variousMissionData.accessoryMissionData.Count; i++) {
                    if (variousMissionData.accessoryMissionData[i].dataId == iDataId)
                        return variousMissionData.accessoryMissionData[i];
                }
                break;
            case DataType.insideDungeon:
                for (int i = 0; i < variousMissionData.insideDungeonMissionData.Count; i++) {
                    if (variousMissionData.insideDungeonMissionData[i].dataId == iDataId)
                        return variousMissionData.insideDungeonMissionData[i];
                }
                break;
        }

        return new BaseMissionData();
    }
}
