/*
 * Keeps the accessory master table and turns equipped accessories into stats and display text.
 * Initialize must run first, because every lookup walks the static accessoryData array. Callers
 * pass lists of accessory instance ids. GetSumParams resolves each id through UserAccessoryData,
 * grows its base stat by level, adds a type bonus when the accessory's match rule fits the given
 * character or shimobe, and folds percentages together with AddPer. GetAccessoryEffectedParam
 * applies that total to a base stat, the message builders format the same totals and FeatureMaster
 * descriptions as Japanese text, and the equipment lookups scan the character and shimobe slots in
 * UserFreeData.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class AccessoryMaster
{
    #region 独自定義データ構造
    /// <summary>
    /// Searched linearly by every lookup in this class, so it must be loaded before any of them;
    /// reading Length on a null array throws.
    /// </summary>
    public static ACCESSORY_DATA[] accessoryData { get; set; }

    public class ACCESSORY_DATA
    {
        public int Id;
        public string name;
        public int rarity;
        public int initialExp;
        public float addExp;
        public int initialPrice;
        public float addPrice;
        public int category;
        public int initialAttack;
        public float addAttack;
        public int initialLife;
        public float addLife;
        public int initialHealing;
        public float addHealing;
        /// <summary>
        /// Holds a PARAMETERTYPE as int and applies to all three initial stats and their growth at
        /// once.
        /// </summary>
        public int parameterType;
        public bool isDevOnly;
        public int limitType;
        public bool[] invalidSicks;
        /// <summary>
        /// FeatureMaster ids shown under the [特徴] heading; an empty array means no features, and
        /// null would throw at the Length checks.
        /// </summary>
        public int[] feature;
        /// <summary>
        /// Its meaning depends on matchType: a character id for charactor, a shimobe id for
        /// shimobe, and a shimobe type for shimobetype.
        /// </summary>
        public int matchId;
        public int matchType;
        public int matchLife;
        public int matchAttack;
        public int matchHealing;
        public int matchParameterType;
        /// <summary>
        /// FeatureMaster id of the type-bonus feature; any negative value means there is none.
        /// </summary>
        public int matchFeature;
        public string discription;
        /// <summary>
        /// Set by Initialize to the entry's position in accessoryData, so the third entry gets 2.
        /// </summary>
        public int orderId;
    }

    public enum CATEGORY
    {
        normal  = 0,
        exp     = 1,
        cell    = 2,
    }

    public enum LIMITTYPE
    {
        all     = 0,
        character   = 1,
        shimobe     = 2,
    }

    /// <summary>
    /// Stored as int in matchType; it decides what matchId is compared against.
    /// </summary>
    public enum MATCHTYPE
    {
        none                = 0,	//効果なし
        shimobe             = 1,	//同じシモベ
        shimobetype         = 2,	//同系統シモベ
        charactor		    = 3,	//同キャラバフ
    }

    /// <summary>
    /// With per, a stat is a percentage multiplier on the base, where 100 leaves it unchanged.
    /// </summary>
    public enum PARAMETERTYPE
    {
        value   = 0,
        per     = 1,
    }

    /// <summary>
    /// Selects which stat GetSumParams totals.
    /// </summary>
    public enum ACCESSORY_PARAM_TYPE
    {
        life = 0,
        attack = 1,
        healing = 2,
    }

    /// <summary>
    /// Result of a match check; matchGroup comes only from the shimobetype rule.
    /// </summary>
    public enum MatchType
    {
        none = 0,
        match = 1,
        matchGroup = 2,
    }

    /// <summary>
    /// Where an accessory instance is equipped, as built by GetEquipedData.
    /// </summary>
    public class EQUIPED_DATA
    {
        public bool IsCharacter;
        /// <summary>
        /// Character index for a character, shimobe id for a shimobe.
        /// </summary>
        public int Id;
        /// <summary>
        /// Slot index inside that owner's accessory list.
        /// </summary>
        public int PosIndex;
        public string CharacterName;

        public EQUIPED_DATA(bool iIsCharacter, int iId, int iPosIndex, string iCharacterName)
        {
            this.IsCharacter = iIsCharacter;
            this.Id = iId;
            this.PosIndex = iPosIndex;
            this.CharacterName = iCharacterName;
        }
    }

    /// <summary>
    /// One stat's totals: value is added flat, per is a combined percentage multiplier, and per 0
    /// means no multiplier at all.
    /// </summary>
    public struct ACCESSORY_PARAM
    {
        public int value;
        public int per;
    }

    /// <summary>
    /// Picks which match rule applies to the owner id passed alongside it.
    /// </summary>
    public enum CharacterType
    {
        Character,
        Shimobe,
    }
    #endregion

    #region Public
    /// <summary>
    /// The loop reads accessoryData right after the mapping call and throws if it is still null;
    /// each entry's orderId becomes its index.
    /// </summary>
    public static void Initialize(string json)
    {
        AccessoryMaster tmp = JsonMapper.ToObject<AccessoryMaster>(json);
        for(int i = 0; i < accessoryData.Length; i++)
        {
            accessoryData[i].orderId = i;
        }
    }
    /// <summary>
    /// Returns the first entry whose Id matches, or null; callers must check for null.
    /// </summary>
    public static ACCESSORY_DATA GetAccessoryDataById(int iId)
    {
        for(int i = 0; i < accessoryData.Length; ++i)
        {
            if(iId == accessoryData[i].Id)
            {
                return accessoryData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same search as GetAccessoryDataById, answering only whether an entry exists.
    /// </summary>
    public static bool GetIsExistAccessory(int iId)
    {
        for(int i = 0; i < accessoryData.Length; ++i)
        {
            if(iId == accessoryData[i].Id)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Only MATCHTYPE.charactor with matchId equal to the character id gives match; characters
    /// never get matchGroup.
    /// </summary>
    public static MatchType GetCharacterMatchType(int iId, UserAccessoryData.UserAccessory iData)
    {
        return iData.masterData.matchType == (int)MATCHTYPE.charactor && iId == iData.masterData.matchId ? MatchType.match : MatchType.none;
    }

    public static MatchType GetShimobeMatchType(int iId, UserAccessoryData.UserAccessory iData)
    {
        // An exact shimobe id gives match; with matchType shimobe and a different id, the
        // shimobetype branch is skipped and the result is none.
        if(iData.masterData.matchType == (int)MATCHTYPE.shimobe && iId == iData.masterData.matchId)
        {
            return MatchType.match;
        }else if(iData.masterData.matchType == (int)MATCHTYPE.shimobetype)
        {
            // The looked-up shimobe is dereferenced directly, so an unknown id would throw here.
            ShimobeMaster.ShimobeMasterData shimobeData = ShimobeMaster.GetShimobeDataById(iId);
            if(shimobeData.shimobeType == iData.masterData.matchId)
            {
                return MatchType.matchGroup;
            }else
            {
                return MatchType.none;
            }
        }else
        {
            return MatchType.none;
        }
    }

    //アクセサリ共通のメッセージ(プラス考慮のパラメータ効果と特性)
    public static string GetAccessoryCommonMessageWithMatchBonus(List<long> iAccessoryInstances, CharacterType iCharacterType, int iId)
    {
        // Totals come from GetSumParams, so growth and type bonuses are included; each stat prints
        // its percent line before its flat line, e.g. life per 130 and value 20 give
        // "体力:130%\n体力:+20\n". A null list gives an empty string.
        string str = string.Empty;

        if (iAccessoryInstances != null)
        {
            ACCESSORY_PARAM lifeBonus = GetSumParams(iAccessoryInstances, ACCESSORY_PARAM_TYPE.life, iCharacterType, iId);
            if (lifeBonus.per != 0)
            {
                str += "体力:" + GetAccessoryParamStr(PARAMETERTYPE.per, lifeBonus.per) + "\n";
            }
            if (lifeBonus.value != 0)
            {
                str += "体力:" + GetAccessoryParamStr(PARAMETERTYPE.value, lifeBonus.value) + "\n";
            }

            ACCESSORY_PARAM attackBonus = GetSumParams(iAccessoryInstances, ACCESSORY_PARAM_TYPE.attack, iCharacterType, iId);
            if (attackBonus.per != 0)
            {
                str += "攻撃力:" + GetAccessoryParamStr(PARAMETERTYPE.per, attackBonus.per) + "\n";
            }
            if (attackBonus.value != 0)
            {
                str += "攻撃力:" + GetAccessoryParamStr(PARAMETERTYPE.value, attackBonus.value) + "\n";
            }

            ACCESSORY_PARAM healingBonus = GetSumParams(iAccessoryInstances, ACCESSORY_PARAM_TYPE.healing, iCharacterType, iId);
            if (healingBonus.per != 0)
            {
                str += "回復力:" + GetAccessoryParamStr(PARAMETERTYPE.per, healingBonus.per) + "\n";
            }
            if (healingBonus.value != 0)
            {
                str += "回復力:" + GetAccessoryParamStr(PARAMETERTYPE.value, healingBonus.value) + "\n";
            }

            // This first pass only decides whether the [特徴] heading is needed and stops at the
            // first accessory that has a feature or a matching type bonus.
            bool featureFlag = false;
            bool matchFeatureFlag = false;
            for (int i = 0; i < iAccessoryInstances.Count; ++i)
            {
                UserAccessoryData.UserAccessory userAccessory = UserAccessoryData.Instance.GetUserAccessoryByInstanceId(iAccessoryInstances[i]);
                if (userAccessory != null)
                {
                    //通常特性
                    if (userAccessory.masterData.feature.Length > 0)
                    {
                        featureFlag = true;
                        break;
                    }

                    //タイプボーナス
                    if (userAccessory.masterData.matchFeature >= 0)
                    {
                        MatchType matchType = GetAccessoryMatchType(iCharacterType, iId, userAccessory);
                        if (matchType != MatchType.none)
                        {
                            matchFeatureFlag = true;
                            break;
                        }
                    }
                }
            }

            if (featureFlag || matchFeatureFlag)
            {
                str += "\n[特徴]\n";

                // For each accessory, its normal features are listed before its type-bonus
                // feature, and the type bonus appears only when it matches this owner; unknown
                // feature ids are skipped.
                for (int i = 0; i < iAccessoryInstances.Count; ++i)
                {
                    UserAccessoryData.UserAccessory userAccessory = UserAccessoryData.Instance.GetUserAccessoryByInstanceId(iAccessoryInstances[i]);
                    if (userAccessory != null)
                    {
                        //通常特性
                        if (userAccessory.masterData.feature.Length > 0)
                        {
                            for (int j = 0; j < userAccessory.masterData.feature.Length; j++)
                            {
                                FeatureMaster.FEATURE_DATA featureData = FeatureMaster.GetFeatureDataByFeatureId(userAccessory.masterData.feature[j]);
                                if (featureData != null)
                                {
                                    str += featureData.descript + "\n";
                                }
                            }
                        }

                        //タイプボーナス
                        if (userAccessory.masterData.matchFeature >= 0)
                        {
                            MatchType matchType = GetAccessoryMatchType(iCharacterType, iId, userAccessory);
                            if (matchType != MatchType.none)
                            {
                                FeatureMaster.FEATURE_DATA featureData = FeatureMaster.GetFeatureDataByFeatureId(userAccessory.masterData.matchFeature);
                                if (featureData != null)
                                {
                                    str += featureData.descript + "\n";
                                }
                            }
                        }
                    }
                }
            }
        }
        return str;
    }

    //アクセサリ共通のメッセージ(マスターのパラメータ効果と特性)
    public static string GetAccessoryCommonMessage(ACCESSORY_DATA iAccessoryData, int iLevel, bool iIsShowEquipedUser = false, long iInsId = 0)
    {
        // Shows one master entry's stats at iLevel through CalcGrowthParam without type bonuses. A
        // stat whose initial value is 0 is omitted even if it grows, and all three stats use the
        // same parameterType.
        string str = string.Empty;

        if (iAccessoryData.initialLife != 0)
        {
            str += "体力:" + GetAccessoryParamStr((PARAMETERTYPE)iAccessoryData.parameterType, CalcGrowthParam(iAccessoryData.initialLife, iAccessoryData.addLife, iLevel)) + "\n";
        }
        if (iAccessoryData.initialAttack != 0)
        {
            str += "攻撃力:" + GetAccessoryParamStr((PARAMETERTYPE)iAccessoryData.parameterType, CalcGrowthParam(iAccessoryData.initialAttack, iAccessoryData.addAttack, iLevel)) + "\n";
        }
        if (iAccessoryData.initialHealing != 0)
        {
            str += "回復力:" + GetAccessoryParamStr((PARAMETERTYPE)iAccessoryData.parameterType, CalcGrowthParam(iAccessoryData.initialHealing, iAccessoryData.addHealing, iLevel)) + "\n";
        }

        if (iAccessoryData.feature.Length > 0)
        {
            str += "\n[特徴]\n";
            // Descriptions are joined by newlines, with none after the last feature.
            for (int i = 0; i < iAccessoryData.feature.Length; i++)
            {
                FeatureMaster.FEATURE_DATA featureData = FeatureMaster.GetFeatureDataByFeatureId(iAccessoryData.feature[i]);
                if (featureData != null)
                {
                    str += featureData.descript;
                    if (i < iAccessoryData.feature.Length - 1)
                    {
                        str += "\n";
                    }
                }
            }
        }

        if(iIsShowEquipedUser)
        {
            // Runs only when requested; an unequipped instance adds nothing.
            EQUIPED_DATA equipData = GetEquipedData(iInsId);

            string characterName = string.Empty;
            string typeText = string.Empty;
            if (equipData != null)
            {
                characterName = GetEquipedData(iInsId).CharacterName;
                // The rich-text colour tag opened here is closed after the name.
                typeText = equipData.IsCharacter ? "キャラクター:<color=#ffff00>" : "シモベ:<color=#ffff00>";
            }

            if (!string.IsNullOrEmpty(characterName))
            {
                str += "\n\n装備している" + typeText + characterName + "</color>";
            }
        }

        return str;
    }

    //装備しているキャラやシモベがいるかどうか
    public static EQUIPED_DATA GetEquipedData(long iInsId)
    {
        //キャラクターに付けているかチェック
        if (UserFreeData.freeData.accessories != null)
        {
            // Characters are checked before shimobe, and the first slot holding the instance wins.
            // The outer index is both the returned Id and the index into CHARACTER_NAME.
            for (int i = 0; i < UserFreeData.freeData.accessories.Count; ++i)
            {
                if (UserFreeData.freeData.accessories[i] != null)
                {
                    for (int j = 0; j < UserFreeData.freeData.accessories[i].Count; ++j)
                    {
                        if (UserFreeData.freeData.accessories[i][j] == iInsId)
                        {
                            return new EQUIPED_DATA(true, i, j, SystemSettings.Words.CHARACTER_NAME[i]);
                        }
                    }
                }
            }
        }

        //シモベに付けているかチェック
        for (int i = 0; i < UserFreeData.freeData.shimobe.Length; ++i)
        {
            // Shimobe slots are checked next; the name comes from a ShimobeData built from the
            // shimobe's id. Null is returned when no slot holds the instance.
            if (UserFreeData.freeData.shimobe[i].acce != null)
            {
                for (int j = 0; j < UserFreeData.freeData.shimobe[i].acce.Count; ++j)
                {
                    if (UserFreeData.freeData.shimobe[i].acce[j] == iInsId)
                    {
                        ShimobeData shimobeData = new ShimobeData();
                        shimobeData.Init(UserFreeData.freeData.shimobe[i].id);
                        return new EQUIPED_DATA(false, UserFreeData.freeData.shimobe[i].id, j, shimobeData.Name);
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same two-stage slot search as GetEquipedData, returning only whether the instance is found.
    /// </summary>
    public static bool GetIsEquiped(long iInsId)
    {
        //キャラクターに付けているかチェック
        if (UserFreeData.freeData.accessories != null)
        {
            for (int i = 0; i < UserFreeData.freeData.accessories.Count; ++i)
            {
                if (UserFreeData.freeData.accessories[i] != null)
                {
                    for (int j = 0; j < UserFreeData.freeData.accessories[i].Count; ++j)
                    {
                        if (UserFreeData.freeData.accessories[i][j] == iInsId)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        //シモベに付けているかチェック
        for (int i = 0; i < UserFreeData.freeData.shimobe.Length; ++i)
        {
            if (UserFreeData.freeData.shimobe[i].acce != null)
            {
                for (int j = 0; j < UserFreeData.freeData.shimobe[i].acce.Count; ++j)
                {
                    if (UserFreeData.freeData.shimobe[i].acce[j] == iInsId)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    //アクセサリタイプボーナスのパラメータの表示
    public static string GetAccessoryTypebonusParameterMessage(ACCESSORY_DATA iAccessoryData)
    {
        // Lists the fixed type-bonus stats, which do not scale with level, formatted by
        // matchParameterType; the result is empty when matchType is none.
        string str = string.Empty;

        if (iAccessoryData.matchType != (int)MATCHTYPE.none)
        {
            if (iAccessoryData.matchLife != 0)
            {
                str += "体力:" + GetAccessoryParamStr((PARAMETERTYPE)iAccessoryData.matchParameterType, iAccessoryData.matchLife) + "\n";
            }
            if (iAccessoryData.matchAttack != 0)
            {
                str += "攻撃力:" + GetAccessoryParamStr((PARAMETERTYPE)iAccessoryData.matchParameterType, iAccessoryData.matchAttack) + "\n";
            }
            if (iAccessoryData.matchHealing != 0)
            {
                str += "回復力:" + GetAccessoryParamStr((PARAMETERTYPE)iAccessoryData.matchParameterType, iAccessoryData.matchHealing) + "\n";
            }
        }

        return str;
    }

    //アクセサリ共通の特徴
    public static string GetAccessoryTypebonusFeatureMessage(ACCESSORY_DATA iAccessoryData)
    {
        // The heading is written whenever matchFeature is 0 or more, even if the feature lookup
        // returns null.
        string str = string.Empty;

        if (iAccessoryData.matchFeature >= 0)
        {
            str += "[特徴]\n";
            FeatureMaster.FEATURE_DATA featureData = FeatureMaster.GetFeatureDataByFeatureId(iAccessoryData.matchFeature);
            if(featureData != null)
            {
                str += featureData.descript;
            }
        }
        return str;
    }
    #endregion

    #region Private
    /// <summary>
    /// Flat values get a sign, e.g. 5 gives "+5" and -5 gives "-5"; percents print as "120%". Zero,
    /// or a type outside the enum, gives an empty string, which callers avoid by checking for zero
    /// first.
    /// </summary>
    private static string GetAccessoryParamStr(PARAMETERTYPE iParamType, int iParam)
    {
        string str = string.Empty;
        switch (iParamType)
        {
            case PARAMETERTYPE.value:
                if (iParam > 0)
                {
                    str = "+" + iParam;
                }
                else if (iParam < 0)
                {
                    str = "-" + (iParam * -1);
                }
                break;
            case PARAMETERTYPE.per:
                if (iParam != 0)
                {
                    str = iParam + "%";
                }
                break;
        }
        return str;
    }

    /// <summary>
    /// Percent is applied before the flat add: base 200 with per 150 becomes roughly 300 (the float
    /// product is truncated by the int cast), then value 20 is added. When per is 0, the base is
    /// left unscaled.
    /// </summary>
    public static int GetAccessoryEffectedParam(List<long> iAccesoryInstances, ACCESSORY_PARAM_TYPE iParamType, int iBaseValue, AccessoryMaster.CharacterType iCharacterType, int iId)
    {
        ACCESSORY_PARAM param = GetSumParams(iAccesoryInstances, iParamType, iCharacterType, iId);

        if (param.per != 0)
        {
            iBaseValue = (int)(iBaseValue * param.per * 0.01f);
        }
        if (param.value != 0)
        {
            iBaseValue += param.value;
        }
        return iBaseValue;
    }

    /// <summary>
    /// Sums one stat over the listed instances. Ids that UserAccessoryData cannot resolve are
    /// skipped, and a null list gives all zeros.
    /// </summary>
    public static ACCESSORY_PARAM GetSumParams(List<long> iAccesoryInstances, ACCESSORY_PARAM_TYPE iParamType, AccessoryMaster.CharacterType iCharacterType, int iId)
    {
        ACCESSORY_PARAM param = new ACCESSORY_PARAM();
        if(iAccesoryInstances != null)
        {
            for (int i = 0; i < iAccesoryInstances.Count; ++i)
            {
                UserAccessoryData.UserAccessory userAccessory = UserAccessoryData.Instance.GetUserAccessoryByInstanceId(iAccesoryInstances[i]);

                if (userAccessory != null)
                {
                    // The match rule is tested once per accessory and gates the match* bonus for
                    // whichever stat is summed.
                    bool isTypeBonus = false;

                    if (iCharacterType == CharacterType.Character)
                    {
                        if (GetCharacterMatchType(iId, userAccessory) != MatchType.none)
                        {
                            isTypeBonus = true;
                        }
                    }
                    else if (iCharacterType == CharacterType.Shimobe)
                    {
                        if (GetShimobeMatchType(iId, userAccessory) != MatchType.none)
                        {
                            isTypeBonus = true;
                        }
                    }

                    switch (iParamType)
                    {
                        case ACCESSORY_PARAM_TYPE.life:
                            if (userAccessory.masterData.parameterType == (int)PARAMETERTYPE.value)
                            {
                                // Each accessory's growth uses its own instance level.
                                param.value += CalcGrowthParam(userAccessory.masterData.initialLife, userAccessory.masterData.addLife, userAccessory.level);
                            }
                            else
                            {
                                // Percent entries go through AddPer, so several of them combine
                                // around 100 instead of adding raw.
                                param = AddPer(param, CalcGrowthParam(userAccessory.masterData.initialLife, userAccessory.masterData.addLife, userAccessory.level));
                            }

                            if (isTypeBonus)
                            {
                                if (userAccessory.masterData.matchParameterType == (int)PARAMETERTYPE.value)
                                {
                                    param.value += userAccessory.masterData.matchLife;
                                }
                                else
                                {
                                    param = AddPer(param, userAccessory.masterData.matchLife);
                                }
                            }
                            break;
                        case ACCESSORY_PARAM_TYPE.attack:
                            if (userAccessory.masterData.parameterType == (int)PARAMETERTYPE.value)
                            {
                                param.value += CalcGrowthParam(userAccessory.masterData.initialAttack, userAccessory.masterData.addAttack, userAccessory.level);
                            }
                            else
                            {
                                param = AddPer(param, CalcGrowthParam(userAccessory.masterData.initialAttack, userAccessory.masterData.addAttack, userAccessory.level));
                            }

                            if (isTypeBonus)
                            {
                                if (userAccessory.masterData.matchParameterType == (int)PARAMETERTYPE.value)
                                {
                                    param.value += userAccessory.masterData.matchAttack;
                                }
                                else
                                {
                                    param = AddPer(param, userAccessory.masterData.matchAttack);
                                }
                            }
                            break;
                        case ACCESSORY_PARAM_TYPE.healing:
                            if (userAccessory.masterData.parameterType == (int)PARAMETERTYPE.value)
                            {
                                param.value += CalcGrowthParam(userAccessory.masterData.initialHealing, userAccessory.masterData.addHealing, userAccessory.level);
                            }
                            else
                            {
                                param = AddPer(param, CalcGrowthParam(userAccessory.masterData.initialHealing, userAccessory.masterData.addHealing, userAccessory.level));
                            }

                            if (isTypeBonus)
                            {
                                if (userAccessory.masterData.matchParameterType == (int)PARAMETERTYPE.value)
                                {
                                    param.value += userAccessory.masterData.matchHealing;
                                }
                                else
                                {
                                    param = AddPer(param, userAccessory.masterData.matchHealing);
                                }
                            }
                            break;
                    }
                }
            }
        }
        return param;
    }

    /// <summary>
    /// Any type other than Character uses the shimobe rule.
    /// </summary>
    public static MatchType GetAccessoryMatchType(CharacterType iCharacterType, int iId, UserAccessoryData.UserAccessory iData)
    {
        if (iCharacterType == CharacterType.Character)
        {
            return GetCharacterMatchType(iId, iData);
        }
        else
        {
            return GetShimobeMatchType(iId, iData);
        }
    }

    /// <summary>
    /// Combines percentages additively around 100: starting from 0, adding 120 gives 120, then
    /// adding 110 gives 120 + 110 - 100 = 130. Adding 0 changes nothing, and per 0 counts as no
    /// multiplier yet.
    /// </summary>
    private static ACCESSORY_PARAM AddPer(ACCESSORY_PARAM iBase, int iAddPer)
    {
        if (iAddPer == 0)
        {
            return iBase;
        }

        if (iBase.per != 0)
        {
            iBase.per += iAddPer - 100;
        }
        else
        {
            iBase.per = iAddPer;
        }

        return iBase;
    }

    /// <summary>
    /// Linear growth truncated toward zero: min 10, add 2.5 at level 4 gives 10 + 7.5 = 17.5, which
    /// becomes 17. Level 1 returns min.
    /// </summary>
    private static int CalcGrowthParam(int min, float add, int level)
    {
        return (int)(min + add * (level - 1));
    }

    #endregion

    /// <summary>
    /// Price types 1 to 4 play the coin, gem, item and energy effects; any other value plays
    /// nothing.
    /// </summary>
    public static void PlayConsumeItemEffect(int iPriceType, Particle.OnStop iOnStop)
    {
        switch (iPriceType)
        {
            case 1: HeaderAndFooter.Instance.PlayUseCoinEffect(iOnStop); break;
            case 2: HeaderAndFooter.Instance.PlayUseGemEffect(iOnStop); break;
            case 3: HeaderAndFooter.Instance.PlayUseItemEffect(iOnStop); break;
            case 4: HeaderAndFooter.Instance.PlayUseEnergyEffect(iOnStop); break;
        }
    }
}
