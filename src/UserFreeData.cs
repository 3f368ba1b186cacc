/*
 * Holds the player's free-form save data in the static freeData, which LitJson fills from JSON in
 * Initialize. Other code reads it directly, as TipsData does with losecount and Treasure with
 * treasureBoxes. After mapping, Initialize replaces missing members with empty defaults, repairs
 * deck character lists and beast arrays, and creates or refills energy keys. Energy entries are
 * looked up by EnergyKeyType, and a lookup that finds none appends a new zero entry, so reads as
 * well as updates can grow energyKeys. Each key is refilled to its SystemSettings maximum whenever
 * the server date string differs from the one stored in lastDate.
 */
using System;
using System.Collections.Generic;
using LitJson;
using NetLog;

//freeDataはcsvに入れずにとったままを記載
public class UserFreeData
{
    /// <summary>
    /// Mapped field by field from the save JSON. Members absent from it stay null or zero until
    /// Initialize fills the ones it checks.
    /// </summary>
    public class FreeData
    {
        /// <summary>
        /// 現在使用しているデッキのid。とりあえず0~3で囲っておく
        /// </summary>
        public int deckId;
        public int pushFlag;
        public int totalDappiCount;
        /// <summary>
        /// ビースト ソート
        /// </summary>
        public SHIMOBE_SORT_DATA sortData;
        /// <summary>
        /// アクセサリー ソート
        /// </summary>
        public ACCESSORY_SORT_DATA aSortData;
        /// <summary>
        /// 構築で使用するデッキデータ
        /// </summary>
        public Deck[] deckArray;
        /// <summary>
        /// アクセサリーデータ
        /// </summary>
        public List<List<long>> accessories;
        /// <summary>
        /// ビーストデータ
        /// </summary>
        public Shimobe[] shimobe;
        /// <summary>
        /// クリアしたダンジョン
        /// </summary>
        public int[][] clearedDungeon;
        /// <summary>
        /// 遊んだダンジョン
        /// </summary>
        public int[] playedDungeon;	//未使用
        /// <summary>
        /// プレイしたダンジョン日時
        /// </summary>
        public PLAYEDDUNGEONTIME_DATA[] playedDungeonTimes; //未使用
        /// <summary>
        /// かくにんしたダンジョン日時
        /// </summary>
        public CHECKEDDUNGEONTIME_DATA[] checkedDungeonTimes;
        /// <summary>
        /// クリアしたエリア日時
        /// </summary>
        public CLEAREDAREATIME_DATA[] clearedAreaTimes;
        /// <summary>
        /// 見た敵
        /// </summary>
        public int[] shownEnemyId;
        /// <summary>
        /// クリアしたシナリオ
        /// </summary>
        public List<int> clearedScenario;
        /// <summary>
        /// のべ戦果
        /// </summary>
        public int reviewCount;	//未使用
        /// <summary>
        /// アクセサリー拡張回数
        /// </summary>
        public int accessoryExtensionCount;
        /// <summary>
        /// レビュー促進バナーを表示するかどうか
        /// </summary>
        public bool reviewShow; //未使用
        public int opendNormalAreaCount;
        /// <summary>
        /// 年齢確認をしたかどうか(AgeType の値)
        /// </summary>
        public int ageType;
        /// <summary>
        /// 年齢確認ダイアログをクリックした日付(spも?)
        /// </summary>
        public long ageDialogCloseDate;//アップデート前クライアントにGetの記載がある
        /// <summary>
        /// 交換アイテムのリミット更新で続ける時の日付
        /// </summary>
        public long itemExchangeResetDate;
        /// <summary>
        /// 交換アイテムの制限付きアイテムデータ
        /// </summary>
        public int[][] itemExchangeCount;//基本８つ
        /// <summary>
        /// 今行っているぶら下がりタイム
        /// </summary>
        public long[][] urgencyTimes;
        public int[] shownAutoPickup;
        /// <summary>
        /// 見たアイテム
        /// </summary>
        public int[] shownItemIds; //可変長
        /// <summary>
        /// （自己新記録）勝利数
        /// </summary>
        public int wincount;
        /// <summary>
        /// （自己新記録）敗北総数
        /// </summary>
        public int losecount;
        /// <summary>
        /// ガチャの単発か１０を引いたかどうか
        /// </summary>
        public bool gachaDraw;
        /// <summary>
        /// ユーザーが所属しているランキング
        /// </summary>
        public string rankingId;
        /// <summary>
        /// Like rankingId, Initialize turns this from null into an empty string.
        /// </summary>
        public string eventId;
        /// <summary>
        /// 初めておみくじを見たかどうか
        /// </summary>
        public bool visitedOmikuji;
        /// <summary>
        /// そのユーザーが起動した時間から計算されたRPbufを乗算する時間。
        /// </summary>
        public List<long> rpBoostTimes;
        /// <summary>
        /// リアル時間でのみ計算される時間。クライアント側でローカル時間をチートしてしまえばResetできてしまう。
        /// リアル時間はWWWからのみ算出する程度にする
        /// ※メンテ出来ない環境の場合はメンテ挟むしかない。
        /// </summary>
        public List<long> rpBoostRealTimes;
        /// <summary>
        /// 制限付きアイテム
        /// （たぶんヒドゥンニュースでの表示に使ってるやつ）
        /// </summary>
        public int[][] limitedItems;
        /// <summary>
        /// ニュースの確認状況
        /// </summary>
        public int newsId;
        /// <summary>
        /// テーマ(カラーコード)
        /// （ネームホルダーやホーム画面で表示するフレームに使ってたやつ）
        /// </summary>
        public int dressCode;
        /// <summary>
        /// 各宝箱のユーザーデータ
        /// </summary>
        public List<TREASURE_BOX> treasureBoxes;

        /// <summary>
        /// フリー石のデータ
        /// </summary>
        public List<ENERGY_KEY> energyKeys;

        public bool v2initialized;

        public bool twitter;

        public List<USER_PACKAGE_DATA> packages;

        public List<int> medal;

        public string gotMedalDate;

        public string playedMedalDate;
    }


    public class USER_PACKAGE_DATA
    {
        public int id;

        public int count;

        public string lastDate;
    }

    /// <summary>
    /// keyType holds an EnergyKeyType as an int, and AddEnergyByType never stores an energy below
    /// 0.
    /// </summary>
    public class ENERGY_KEY
    {
        public int keyType;
        public int energy;
        /// <summary>
        /// Server date string at the last daily refill. A new entry starts as null, so its first
        /// date check always refills it.
        /// </summary>
        public string lastDate;
    }

    /// <summary>
    /// ソートに使用する情報を管理する
    /// </summary>
    public class SHIMOBE_SORT_DATA
    {
        /// <summary>
        /// 0:false 1:true
        /// </summary>
        public int showall = 0;
        /// <summary>
        /// どの順番でソートするか
        /// getdate0 exp1 rarity2 num3 Level4
        /// </summary>
        public int sort = 0;
        /// <summary>
        /// 大小
        /// |＋|　より大きい  0
        /// |−|  より小さい  1
        /// </summary>
        public int sortorder = 0;
        /// <summary>
        /// 絞り込みフラグ
        /// p a-0 a-1 a-2 r-r1 r-r2 r-r3
        /// </summary>
        public bool[] filter = new bool[] { true, false, false, false, false, false, false };
    }

    /// <summary>
    /// アクセサリーのソートに使用する情報を管理する
    /// </summary>
    public class ACCESSORY_SORT_DATA
    {
        /// <summary>
        /// どの順番でソートするか
        /// getdate0 nameSort1 rarity2
        /// </summary>
        public int sort = 0;
        /// <summary>
        /// 大小
        /// |＋|　より大きい  0
        /// |−|  より小さい  1
        /// </summary>
        public int sortorder = 0;
        /// <summary>
        /// 絞り込みフラグ
        /// 選択/非選択
        /// 攻/回/体
        /// </summary>
        public bool[] filter = new bool[] { true, false, false }; 
    }

    /// <summary>
    /// 宝箱の種類の数だけ増える
    /// </summary>
    public class TREASURE_BOX
    {
        /// <summary>
        /// 宝箱の種類、通常・レア・EXレア
        /// </summary>
        public int type;
        /// <summary>
        /// 現在の経験値
        /// </summary>
        public int exp;
        /// <summary>
        /// 回復経過時間
        /// </summary>
        public long healingTime;
    }

    public struct CHECKEDDUNGEONTIME_DATA
    {
        //id:ダンジョンID
        public int id;
        //checkedTime:解放通知など既読フラグ
        public long checkedTime;
    }

    public struct CLEAREDAREATIME_DATA
    {
        //id:ダンジョンID
        public int id;
        //clearedTime:エリアをクリアした日時
        public string clearedTime;
    }

    /// <summary>
    /// Initialize keeps chars as exactly the four indices 0 to 3 in some order, resetting any other
    /// content to {0, 1, 2, 3}.
    /// </summary>
    public struct Deck
    {
        //name:デッキ名
        public string name;
        //chars:ビーストのid 0-3   codeに対応したユーザーの中でのインデックス　先頭から順に並んでいる.
        public int[] chars;
        //decks:アクセサリー
        public int[] decks;
    }
    /// <summary>
    /// The member values 0, 1 and 2 are what ENERGY_KEY.keyType stores and what is passed to
    /// SystemSettings to look up the maximum.
    /// </summary>
    public enum EnergyKeyType
    {
        Daily,
        Tower,
        Dungeon
    }
    /// <summary>
    /// ageType の値。NONE=未確認、AGE_1・AGE_2=月の上限額あり（年少者）、AGE_3=上限なし
    /// </summary>
    public enum AgeType
    {
        NONE = 0,
        AGE_1 = 1,
        AGE_2 = 2,
        AGE_3 = 3,
    }

    public struct PLAYEDDUNGEONTIME_DATA
    {
        //id:ダンジョンID
        public int id;
        //playedTime:ダンジョンの日時文字列
        public long playedTime;
    }

    /// <summary>
    /// Shimobe is a struct, so writing through freeData.shimobe[i] changes the stored element,
    /// while changing a copy returned by GetShimobeByID does not.
    /// </summary>
    public struct Shimobe
    {
        // ビーストの基底ID
        public int id;
        // ビーストの経験値
        public long exp;
        public int plus;
        //hurdle:会話イベントをスキップしたかどうか
        public int hurdle;
        //dappi:脱皮したかどうか
        public int dappi;
        //getDate:取得日時
        public long getDate;
        /// <summary>
        /// Never null after Initialize.
        /// </summary>
        public List<long> acce;
        /// <summary>
        /// Initialize guarantees at least three entries, replacing a null or shorter array with
        /// three zeros.
        /// </summary>
        public int[] tasu;
    }

    /// <summary>
    /// Assigned by the mapper in Initialize; every method below assumes it is set.
    /// </summary>
    public static FreeData freeData { get; set; }

    /// <summary>
    /// ユーザーデータの初期化
    /// </summary>
    public static void Initialize(string json)
    {
        // On a mapping failure the dialog is shown, and the checks below still run on whatever
        // freeData holds.
        try
        {
            // LitJson's mapper also assigns public static members, so this call sets freeData even
            // though the returned instance is discarded.
            JsonMapper.ToObject<UserFreeData>(json);
        }
        catch (Exception e)
        {
            Log.d(e.ToString());
            MessageReceiveDialog.Show("ユーザデータの形式が変更されました。\n初期化してプレイし直して下さい\n(デバッグ用メッセージ)", null, true, false, false);
        }
        // String members come back null when missing and are normalized to empty strings here.
        if (String.IsNullOrEmpty(freeData.rankingId))
        {
            freeData.rankingId = String.Empty;
        }
        if (String.IsNullOrEmpty(freeData.eventId))
        {
            freeData.eventId = String.Empty;
        }
        if (freeData.rpBoostTimes == null)
        {
            freeData.rpBoostTimes = new List<long>();
        }
        if (freeData.rpBoostRealTimes == null)
        {
            freeData.rpBoostRealTimes = new List<long>();
        }
        //制限付きアイテムデータ
        if (freeData.limitedItems == null)
        {
            // Uses an empty jagged array rather than null.
            freeData.limitedItems = new int[0][];
        }
        if (freeData.sortData == null)
        {
            freeData.sortData = new SHIMOBE_SORT_DATA();
        }
        if (freeData.aSortData == null)
        {
            freeData.aSortData = new ACCESSORY_SORT_DATA();
        }
        if (freeData.treasureBoxes == null)
        {
            freeData.treasureBoxes = new List<TREASURE_BOX>();
        }
        if (freeData.energyKeys == null)
        {
            freeData.energyKeys = new List<ENERGY_KEY>();
        }

        // With no keys yet, each type is created and filled to its maximum. With exactly two keys,
        // only the Dungeon key is created or refilled here. Any other count is left alone.
        if (freeData.energyKeys.Count == 0)
        {
            FullRecoverEnergyByTypeIfChangeDay(EnergyKeyType.Daily);
            FullRecoverEnergyByTypeIfChangeDay(EnergyKeyType.Tower);
            FullRecoverEnergyByTypeIfChangeDay(EnergyKeyType.Dungeon);
        }
        else if (freeData.energyKeys.Count == 2)
        {
            FullRecoverEnergyByTypeIfChangeDay(EnergyKeyType.Dungeon);
        }

        // Each deck's chars must hold 0, 1, 2 and 3 once each; {0, 1, 1, 3} fails on 2 and is
        // reset. Assigning through deckArray[i] edits the array element itself, since array
        // indexing gives the struct variable rather than a copy.
        for (int i = 0; i < freeData.deckArray.Length; i++)
        {
            if (freeData.deckArray[i].chars == null)
            {
                // A null list becomes the default order, which then passes the check below.
                freeData.deckArray[i].chars = new int[] { 0, 1, 2, 3 };
            }
            bool aValid = true;
            if (freeData.deckArray[i].chars.Length != 4)
            {
                aValid = false;
            }
            if (aValid)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (!IsExistInArray(freeData.deckArray[i].chars, j))
                    {
                        aValid = false;
                        break;
                    }
                }
            }

            if (!aValid)
            {
                Log.e("UserFreeData.Initialize DeckDataのCharsが壊れていたので修復しました。" + i);
                freeData.deckArray[i].chars = new int[] { 0, 1, 2, 3 };
            }
        }

        if (freeData.accessories == null)
        {
            freeData.accessories = new List<List<long>>();
        }
        // An empty accessories list becomes one empty inner list per beast slot,
        // GameSettings.MAX_SHIMOBE_COUNT in all.
        if (freeData.accessories.Count == 0)
        {
            freeData.accessories = new List<List<long>>();
            for (int i = 0; i < GameSettings.MAX_SHIMOBE_COUNT; i++)
            {
                freeData.accessories.Add(new List<long>());
            }
        }
        for (int i = 0; i < freeData.shimobe.Length; i++)
        {
            if (freeData.shimobe[i].acce == null)
            {
                freeData.shimobe[i].acce = new List<long>();
            }
            if (freeData.shimobe[i].tasu == null)
            {
                freeData.shimobe[i].tasu = new int[3];
            }
            else if (freeData.shimobe[i].tasu.Length < 3)
            {
                freeData.shimobe[i].tasu = new int[3];
            }
        }

        if (freeData.packages == null)
        {
            freeData.packages = new List<USER_PACKAGE_DATA>();
        }

        if (freeData.medal == null)
        {
            freeData.medal = new List<int>();
        }
    }

    private static bool IsExistInArray(int[] iArray, int iValue)
    {
        for (int i = 0; i < iArray.Length; i++)
        {
            if (iArray[i] == iValue)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary> selected(id)からFreeDataのShimobe配列を検索し、該当するする要素のデータを返却する.</summary>
    public static Shimobe GetShimobeByID(int iId)
    {

        // The first match wins. With no match, the default value has id 0 and null acce and tasu.
        for (int i = 0; i < freeData.shimobe.Length; i++)
        {
            if (freeData.shimobe[i].id == iId)
            {
                return freeData.shimobe[i];
            }
        }

        return default(Shimobe);
    }

    public static int GetEnergyByType(EnergyKeyType iKeyType)
    {
        // Reading a missing type appends a zero entry through GetEnergyKeyByType and then returns
        // 0.
        ENERGY_KEY aECData = GetEnergyKeyByType(iKeyType);
        if (aECData != null)
        {
            return aECData.energy;
        }
        return 0;
    }

    public static ENERGY_KEY GetEnergyKeyByType(EnergyKeyType iKeyType)
    {
        for (int i = 0; i < freeData.energyKeys.Count; i++)
        {
            if (freeData.energyKeys[i].keyType == (int)iKeyType)
            {
                return freeData.energyKeys[i];
            }
        }

        // A missing type is appended with energy 0 and a null lastDate, so the next date check
        // refills it.
        ENERGY_KEY aNewData = new ENERGY_KEY();
        aNewData.keyType = (int)iKeyType;
        freeData.energyKeys.Add(aNewData);

        return aNewData;
    }

    public static int GetMaxEnergyByType(EnergyKeyType iKeyType)
    {
        // Returns 0 when SystemSettings has no entry for the type, which stops capped adds from
        // raising that type's energy.
        SystemSettings.ENERGY_KEY_DATA aECData = SystemSettings.GetEnegyKeyDataByType((int)iKeyType);
        if (aECData != null)
        {
            return aECData.max;
        }
        return 0;
    }

    public static bool FullRecoverEnergyAllIfChangeDay()
    {
        bool isChange = false;

        Log.d("UserFreeData.FullRecoverEnergyAllIfChangeDay...", freeData.energyKeys.Count);

        // Covers only keys already present. The call comes before the combination, so every key is
        // checked even after one has changed.
        for (int i = 0; i < freeData.energyKeys.Count; i++)
        {
            bool isChangeInternal = FullRecoverEnergyByTypeIfChangeDay((UserFreeData.EnergyKeyType)freeData.energyKeys[i].keyType);
            isChange = (isChange) ? true : isChangeInternal;
        }

        return isChange;
    }

    public static bool FullRecoverEnergyByTypeIfChangeDay(EnergyKeyType iKeyType)
    {
        ENERGY_KEY aECData = GetEnergyKeyByType(iKeyType);

        string aTimeStr = SGUtils.GetDateStringByServerTime();
        Log.d("UserFreeData.FullRecoverEnergyByTypeIfChangeDay...", aTimeStr, aECData.lastDate);

        // Any difference from the stored string counts as a new day. The date is stored and 99999,
        // capped at the maximum, fills the key; for example, 3 of 5 becomes 5. The method returns
        // true even when the energy was already full.
        if (aECData.lastDate != aTimeStr)
        {
            aECData.lastDate = aTimeStr;
            AddEnergyByType(iKeyType, 99999, true);
            return true;
        }
        return false;
    }

    public static bool AddEnergyByType(EnergyKeyType iKeyType, int iAdd, bool iThinkMax = false)
    {
        int aCurrentEnegy = GetEnergyByType(iKeyType);
        int aNewEnergy = aCurrentEnegy;

        int aMax = GetMaxEnergyByType(iKeyType);

        Log.d("UserFreeData.AddEnergyByType...", iKeyType, iAdd, iThinkMax);

        // With iThinkMax, energy at or above the maximum is left alone, and otherwise the sum
        // stops at the maximum: 4 of 5 plus 3 gives 5. Without it the sum may pass the maximum.
        if (iThinkMax)
        {
            if (aCurrentEnegy < aMax)
            {
                aNewEnergy += iAdd;
                if (aNewEnergy > aMax)
                {
                    aNewEnergy = aMax;
                }
            }
        }
        else
        {
            aNewEnergy += iAdd;
        }

        // Either way the result is floored at 0, so 2 minus 5 stores 0.
        if (aNewEnergy < 0)
        {
            aNewEnergy = 0;
        }

        // Reports true only when the stored value actually changes, so a capped add on a full key
        // returns false.
        if (aCurrentEnegy != aNewEnergy)
        {
            UpdateEnergy(iKeyType, aNewEnergy);
            return true;
        }
        return false;
    }

    public static void UpdateEnergy(EnergyKeyType iKeyType, int iEnergy)
    {
        // Creates the entry if it is absent, so an update is never lost for a missing type.
        ENERGY_KEY aECData = GetEnergyKeyByType(iKeyType);
        if (aECData != null)
        {
            aECData.energy = iEnergy;
        }
    }
}
