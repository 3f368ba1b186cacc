/*
 * Keeps the player's accessories in two forms: the saved Accessories record, and a static list of
 * UserAccessory wrappers. The wrappers add level, stats and sell price computed from
 * AccessoryMaster and AccessoryRankMasterData. Initialize must run first; it unwraps the server's
 * quoted JSON string, builds the wrapper list and makes sure both saved lists exist. Adding,
 * deleting and AddExp change only the wrappers until SaveAccessoryData copies their saved fields
 * back, serializes the record and sends it through APIAccessorySave, with the singleton Instance
 * as handler. APIEventHandler then hides the Disabler and runs the callback stored for that save.
 */
using System;
using System.Collections.Generic;
using LitJson;
using NetLog;
using UnityEngine;

public class UserAccessoryData : APIBase.IAPIBaseEventHandler
{
    /// <summary>
    /// Shape of the saved record: accessories holds each owned item, and gotAccessories holds the
    /// master ids obtained at least once, which GotAccessory keeps free of repeats.
    /// </summary>
    public class Accessories
    {
        public List<Accessory> accessories;
        public List<int> gotAccessories;
    }

    /// <summary>
    /// アクセサリーデータ 
    /// </summary>
    public class Accessory
    {
        /// <summary>
        /// インスタンスのid
        /// </summary>
        public long insId;
        /// <summary>
        /// マスターID
        /// </summary>
        public int id;
        /// <summary>
        /// 経験値
        /// </summary>
        public long exp;
        /// <summary>
        /// プラスゲージ
        /// </summary>
        public int plus;
        /// <summary>
        /// アクセサリーの入手日時
        /// </summary>
        public long getDate;
    }

    /// <summary>
    /// UI表示等する時に使うアクセサリーデータ
    /// </summary>
    public class UserAccessory
    {
        //セーブするデータ

        /// <summary>
        /// インスタンスのid
        /// </summary>
        public long insId;
        /// <summary>
        /// マスターID
        /// </summary>
        public int id;
        /// <summary>
        /// 経験値
        /// </summary>
        public long exp;
        /// <summary>
        /// プラスゲージ
        /// </summary>
        public int plus;
        /// <summary>
        /// アクセサリーの入手日時
        /// </summary>
        public long getDate;

        /// <summary>
        /// 元になっているアクセサリー
        /// </summary>
        public Accessory org;

        //Initializeされる

        /// <summary>
        /// 初期データから計算されたレベル
        /// </summary>
        public int level;
        /// <summary>
        /// 売る価格
        /// </summary>
        public int sellPrice;
        /// <summary>
        /// 1経験値のxp
        /// </summary>
        public int reinforceExp;
        /// <summary>
        /// レア毎に決まっている最大レベル
        /// </summary>
        public int maxLevel;
        /// <summary>
        /// プラスゲージから決定される追加レベル
        /// </summary>
        public int plusLevel;

        //計算値

        /// <summary>
        /// アタック
        /// </summary>
        public int attack;
        /// <summary>
        /// ライフ
        /// </summary>
        public int life;
        /// <summary>
        /// ヒーリング
        /// </summary>
        public int healing;

        /// <summary>
        /// アタック寄与値
        /// </summary>
        public int attackScore;
        /// <summary>
        /// ライフ寄与値
        /// </summary>
        public int lifeScore;
        /// <summary>
        /// ヒーリング寄与値
        /// </summary>
        public int healingScore;

        /// <summary>
        /// Null when id has no master entry; Initialize then leaves every derived field as it was,
        /// and AddExp needs it to be set.
        /// </summary>
        public AccessoryMaster.ACCESSORY_DATA masterData;

        public long sortIndex;

        /// <summary>
        /// Per-item UI flag that ResetSelectAll clears on every wrapper; it is not part of the
        /// saved record.
        /// </summary>
        public bool isSelected;

        /// <summary>
        /// Copies the saved fields, keeps org pointing at the source record, and derives everything
        /// else at once. The shown code never updates org afterwards; SaveAccessoryData builds
        /// fresh records from the wrapper fields instead.
        /// </summary>
        public UserAccessory(Accessory iAccessory)
        {
            org = iAccessory;
            insId = iAccessory.insId;
            id = iAccessory.id;
            exp = iAccessory.exp;
            plus = iAccessory.plus;
            getDate = iAccessory.getDate;

            Initialize();
        }

        /// <summary>
        /// Recomputes every derived field from id, exp and plus; AddExp calls it again after
        /// committing new values.
        /// </summary>
        public void Initialize()
        {
            masterData = AccessoryMaster.GetAccessoryDataById(id);
            if (masterData != null)
            {
                maxLevel = AccessoryRankMasterData.GetMaxLevel(masterData.rarity);
                plusLevel = AccessoryRankMasterData.GetPlusToAddLevel(plus);

                // Level must be known before the stats below, since each of them grows with it.
                CalcLevel();

                life = CalcGrowthParam(masterData.initialLife, masterData.addLife, level);
                attack = CalcGrowthParam(masterData.initialAttack, masterData.addAttack, level);
                healing = CalcGrowthParam(masterData.initialHealing, masterData.addHealing, level);
                sellPrice = CalcGrowthParam(masterData.initialPrice, masterData.addPrice, level);
                reinforceExp = CalcGrowthParam(masterData.initialExp, masterData.addExp, level);

                // parameterType 0 uses each stat as its own score. Any other type scores ten times
                // the stat's distance from 100, so life 120 gives 200 and life 95 gives -50.
                if (masterData.parameterType == 0)
                {
                    lifeScore = life;
                    attackScore = attack;
                    healingScore = healing;
                }
                else
                {
                    lifeScore = (life - 100) * 10;
                    attackScore = (attack - 100) * 10;
                    healingScore = (healing - 100) * 10;
                }
            }
        }

        /// <summary>
        /// プラスゲージによるレベルを加味したうえでレベルMAXかどうか
        /// </summary>
        public bool IsMaxLevel()
        {
            // The cap is the rarity maximum plus the plus-derived bonus; maxLevel 20 with
            // plusLevel 3 makes level 23 the top.
            return level >= maxLevel + plusLevel;
        }

        /// <summary>
        /// 現在のプラスが強化素材で増やせるMAXかどうか
        /// </summary>
        public bool IsMaxPlus()
        {
            // The highest plus equals the length of plusToLevel, the same limit AddExp clamps to.
            return plus >= AccessoryRankMasterData.plusToLevel.Length;
        }

        /// <summary>
        /// level : アクセサリーのレベル(必要経験値から計算で求まる 必要経験値は基本経験量+ゲージ量で決まる)
        /// </summary>
        private void CalcLevel()
        {
            plusLevel = AccessoryRankMasterData.GetPlusToAddLevel(plus);
            level = AccessoryRankMasterData.GetLevelByRareAndExp(this);
        }

        private int CalcGrowthParam(int min, float add, int level)
        {
            // Grows linearly from min at level 1 by add per level, and the cast truncates toward
            // zero. For example, min 50, add 2.5 and level 4 give 57.5, stored as 57.
            return (int)(min + add * (level - 1));
        }

        /// <summary>
        /// Works out a before/after snapshot for gaining iAddExp experience and iAddPlus plus. With
        /// iIsCalcOnly the wrapper is left unchanged, so the result can serve as a preview.
        /// Otherwise the new exp and plus are committed and the derived fields refreshed.
        /// </summary>
        public Result AddExp(int iAddExp, int iAddPlus, bool iIsCalcOnly = false)
        {
            Result aResult = new Result();

            long[] aExpArray = AccessoryRankMasterData.GetExpArray(masterData.rarity);

            // The cap before the gain uses the current plus. The cap after it uses plus after the
            // gain, limited to the plusToLevel length, so adding plus can raise the reachable
            // level.
            int aMaxLevel = maxLevel + plusLevel;
            int aAfterMaxLevel = maxLevel + AccessoryRankMasterData.GetPlusToAddLevel(Math.Min(plus + iAddPlus, AccessoryRankMasterData.plusToLevel.Length));

            // These defaults describe a capped item: the level equals the cap, and both base and
            // next experience are the last table entry. The loop overrides them when a higher
            // threshold remains below the cap.
            aResult.beforeExp = exp;
            aResult.beforeBaseExp = aExpArray[aExpArray.Length - 1];
            aResult.beforeLevel = aMaxLevel;
            aResult.beforeNextExp = aExpArray[aExpArray.Length - 1];

            // The first threshold above exp sets level i, with the previous threshold as base.
            // Example: table {0, 10, 30, 60}, cap 4 and exp 15. Index 1 holds 10, which is not
            // above 15; index 2 holds 30, giving level 2, base 10 and next 30.
            for (int i = 1; i < aMaxLevel; i++)
            {
                if (aExpArray[i] > exp)
                {
                    aResult.beforeBaseExp = aExpArray[i - 1];
                    aResult.beforeLevel = i;
                    aResult.beforeNextExp = aExpArray[i];
                    break;
                }
            }

            long add_exp = exp + iAddExp;

            // Experience never passes the last threshold, so any surplus gain is dropped; in the
            // example, 15 plus 50 is held at 60.
            if (add_exp > aExpArray[aExpArray.Length - 1])
            {
                add_exp = aExpArray[aExpArray.Length - 1];
            }

            aResult.afterExp = add_exp;
            aResult.afterBaseExp = aExpArray[aExpArray.Length - 1];
            aResult.afterLevel = aAfterMaxLevel;
            aResult.afterNextExp = aExpArray[aExpArray.Length - 1];

            // Same search for the new total: 15 plus 20 is 35, which gives level 3, base 30 and
            // next 60.
            for (int i = 1; i < aAfterMaxLevel; i++)
            {
                if (aExpArray[i] > add_exp)
                {
                    aResult.afterBaseExp = aExpArray[i - 1];
                    aResult.afterLevel = i;
                    aResult.afterNextExp = aExpArray[i];
                    break;
                }
            }

            aResult.beforePlus = plus;
            aResult.afterPlus = plus + iAddPlus;

            if (aResult.afterPlus > AccessoryRankMasterData.plusToLevel.Length)
            {
                aResult.afterPlus = AccessoryRankMasterData.plusToLevel.Length;
            }

            // The commit happens before the stat lines below, but those use the levels found
            // above, so the snapshot is the same with or without the commit.
            if (!iIsCalcOnly)
            {
                plus = aResult.afterPlus;
                exp = add_exp;
                Initialize();
            }

            aResult.beforeAttack = CalcGrowthParam(masterData.initialAttack, masterData.addAttack, aResult.beforeLevel);
            aResult.beforeLife = CalcGrowthParam(masterData.initialLife, masterData.addLife, aResult.beforeLevel);
            aResult.beforeHealing = CalcGrowthParam(masterData.initialHealing, masterData.addHealing, aResult.beforeLevel);

            aResult.afterAttack = CalcGrowthParam(masterData.initialAttack, masterData.addAttack, aResult.afterLevel);
            aResult.afterLife = CalcGrowthParam(masterData.initialLife, masterData.addLife, aResult.afterLevel);
            aResult.afterHealing = CalcGrowthParam(masterData.initialHealing, masterData.addHealing, aResult.afterLevel);

            return aResult;
        }

    }

    /// <summary>
    /// Single shared object that receives API responses and holds the pending save callback; the
    /// accessory data itself lives in static members.
    /// </summary>
    public static readonly UserAccessoryData Instance = new UserAccessoryData();

    /// <summary>
    /// UI表示等する時に使うアクセサリーリストデータ
    /// </summary>
    public static List<UserAccessory> userAccessories { get; set; }



    public static bool IsReinforced { get; set; }

    public delegate void OnSaveComplete();

    /// <summary>
    /// Saved form of the data. Between saves its item list can lag behind userAccessories until
    /// UserAccessoryToAccessory rebuilds it.
    /// </summary>
    private static Accessories accessories;

    /// <summary>
    /// Holds one pending callback; starting another save before the response arrives replaces it.
    /// </summary>
    private OnSaveComplete OnSaveCompleteDelegate = null;

    public void Initialize(string json)
    {
        // The wrapper list is cleared first, so calling Initialize again reloads the data rather
        // than appending to it.
        userAccessories = new List<UserAccessory>();

        // The payload arrives as a JSON string literal, and two quote characters alone mean
        // nothing has been saved yet.
        if (json == "\"\"")
        {
            accessories = new Accessories();
            accessories.accessories = new List<Accessory>();
            accessories.gotAccessories = new List<int>();
        }
        else
        {
            try
            {
                // Strips the outer quote characters and turns each \" into ", so a payload like
                // "{\"gotAccessories\":[1]}" becomes {"gotAccessories":[1]} before mapping.
                json = json.Substring(1, json.Length - 2);
                json = json.Replace("\\\"", "\"");
                accessories = JsonMapper.ToObject<Accessories>(json);
                if (accessories.accessories == null)
                {
                    accessories.accessories = new List<Accessory>();
                }

                for (int i = 0; i < accessories.accessories.Count; i++)
                {
                     userAccessories.Add(new UserAccessory(accessories.accessories[i]));
                }
            }
            catch (Exception e)
            {
                // Any parse failure discards the stored items and starts over with empty lists.
                Log.d(e.ToString());
                Log.e("アクセサリーデータの形式が変更されました。\n初期化してプレイし直して下さい\n(デバッグ用メッセージ)");
                accessories = new Accessories();
                accessories.accessories = new List<Accessory>();
                accessories.gotAccessories = new List<int>();
            }
        }
        // The mapper leaves absent members null, so both lists are filled in here on every path.
        if (accessories.accessories == null)
        {
            accessories.accessories = new List<Accessory>();
        }
        if (accessories.gotAccessories == null)
        {
            accessories.gotAccessories = new List<int>();
        }
    }


    /// <summary>
    /// アクセサリ追加!!!
    /// </summary>
    /// <param name="iId">マスターに対応したアクセサリーのid</param>
    /// <param name="iCount">追加する個数</param>
    /// <param name="iExp">初期経験値</param>
    /// <param name="iPlus">初期プラスメーター</param>
    public void AddAccessory(int iId, int iCount = 1, long iExp = 0, int iPlus = 0, bool iIsSave = false)
    {
        // Each copy gets its own instance id and timestamp, and each is reported to
        // UserMissionData separately with the same save flag.
        for (int i = 0; i < iCount; i++)
        {
            long nextInsId = GetNextInsId();
            //ここで取得日時が決定される!!
            Accessory accessory = new Accessory();
            accessory.insId = nextInsId;
            accessory.id = iId;
            accessory.exp = iExp;
            accessory.plus = iPlus;
            accessory.getDate = APIBase.GetEpochMills();

            UserAccessory userAccessory = new UserAccessory(accessory);
            userAccessories.Add(userAccessory);

            List<UserAccessory> userAccessoryList = new List<UserAccessory>();
            userAccessoryList.Add(userAccessory);
            UserMissionData.Instance.GotAccessory(userAccessoryList, iIsSave);
        }
    }

    /// <summary>
    /// Builds a wrapper with exp and plus at zero and instance id 0, without adding it to
    /// userAccessories, so it is neither counted nor saved.
    /// </summary>
    public UserAccessory GetInitialUserAccessory(int iId)
    {
        Accessory accessory = new Accessory();
        accessory.insId = 0;
        accessory.id = iId;
        accessory.exp = 0;
        accessory.plus = 0;
        accessory.getDate = APIBase.GetEpochMills();

        return new UserAccessory(accessory);
    }

    public void ResetSelectAll()
    {
        for (int i = 0; i < userAccessories.Count; i++)
        {
            userAccessories[i].isSelected = false;
        }
    }

    public void DeleteAccessories(long[] iInstanceIds, bool iIsSaveAccessoryData, OnSaveComplete iOnSaveComplete)
    {
        // Only the last deletion carries the save flag, so the batch is saved with one request and
        // the callback is registered once.
        for (int i = 0; i < iInstanceIds.Length; i++)
        {
            DeleteAccessory(iInstanceIds[i], (iIsSaveAccessoryData && i == iInstanceIds.Length - 1), iOnSaveComplete);
        }
    }

    /// <summary>
    /// アクセサリ減らす
    /// </summary>
    /// <param name="iInstanceId">減らすアクセサリーのインスタンスid</param>
    public void DeleteAccessory(long iInstanceId, bool iIsSaveAccessoryData, OnSaveComplete iOnSaveComplete)
    {
        bool hit = false;
        // Removes the first wrapper with the id. An unknown id leaves the list alone and requests
        // no save.
        for (int i = 0; i < userAccessories.Count; i++)
        {
            if (userAccessories[i].insId == iInstanceId)
            {
                userAccessories.RemoveAt(i);
                hit = true;
                break;
            }
        }

        if (hit)
        {
            if (iIsSaveAccessoryData)
            {
                SaveAccessoryData(iOnSaveComplete);
            }
        }
    }

    private long GetNextInsId()
    {
        // Returns one above the highest id in use, or 0 for an empty list; for example, ids {0, 3,
        // 5} give 6.
        long aMaxId = -1;
        for (int i = 0; i < userAccessories.Count; i++)
        {
            if (userAccessories[i].insId > aMaxId)
            {
                aMaxId = userAccessories[i].insId;
            }
        }
        return aMaxId + 1;
    }

    /// <summary>
    /// アクセサリー保有数、及び取得状況をセーブ
    /// </summary>
    public void SaveAccessoryData(OnSaveComplete iOnSaveComplete)
    {
        // The Disabler stays shown until APIEventHandler hides it. The callback is stored and the
        // record rebuilt before Exec sends the serialized data.
        Disabler.Instance.Show(false, true);
        OnSaveCompleteDelegate = iOnSaveComplete;
        UserAccessoryToAccessory();
        string json = JsonMapper.ToJson(accessories);
        APIAccessorySave.Exec(this, json);
    }

    /// <summary>
    /// Rebuilds the saved item list from the wrapper fields only. Derived values, isSelected and
    /// sortIndex are not saved, and gotAccessories is kept as it is.
    /// </summary>
    private void UserAccessoryToAccessory()
    {
        if (accessories == null)
        {
            accessories = new Accessories();
            accessories.accessories = new List<Accessory>();
            accessories.gotAccessories = new List<int>();
        }
        accessories.accessories.Clear();
        for (int i = 0; i < userAccessories.Count; i++)
        {
            Accessory accessory = new Accessory();
            accessory.insId = userAccessories[i].insId;
            accessory.id = userAccessories[i].id;
            accessory.exp = userAccessories[i].exp;
            accessory.plus = userAccessories[i].plus;
            accessory.getDate = userAccessories[i].getDate;
            accessories.accessories.Add(accessory);
        }
    }

    public string GetHaveCountString()
    {
        // For example, 12 items with maxAccessory 50 give "12/50".
        return string.Format("{0}/{1}", userAccessories.Count, MyStatus.status.maxAccessory);
    }

    public bool GetIsMaxAccessoryBox()
    {
        return userAccessories.Count >= MyStatus.status.maxAccessory;
    }

    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        // Hides the Disabler for every response, success or not; only a successful
        // APIAccessorySave runs the callback.
        Disabler.Instance.Hide();

        if (iSuccess && iSender is APIAccessorySave)
        {
            if (OnSaveCompleteDelegate != null)
            {
                // The field is cleared before the call so that a callback which starts another
                // save can register its own callback without it being wiped.
                OnSaveComplete aOnSaveComplete = OnSaveCompleteDelegate;
                OnSaveCompleteDelegate = null;
                aOnSaveComplete();
            }
        }
    }

    public void GotAccessory(int iAccessoryId, bool iIsSave = false, OnSaveComplete iOnSaveComplete = null)
    {
        // Records a master id once and ignores repeats. Saving is optional, so several ids can be
        // recorded before a single save.
        if (accessories.gotAccessories != null && accessories.gotAccessories.IndexOf(iAccessoryId) == -1)
        {
            accessories.gotAccessories.Add(iAccessoryId);
        }

        if (iIsSave)
        {
            SaveAccessoryData(iOnSaveComplete);
        }
    }

    public bool GetIsGotAccessory(int iAccessoryId)
    {
        return accessories.gotAccessories != null && !(accessories.gotAccessories.IndexOf(iAccessoryId) == -1);
    }

    public UserAccessory GetUserAccessoryByInstanceId(long iInsId)
    {
        // Linear search that returns null when no wrapper has the id.
        for (int i = 0; i < userAccessories.Count; i++)
        {
            if (userAccessories[i].insId == iInsId)
            {
                return userAccessories[i];
            }
        }
        return null;
    }

}
