/*
 * Models one owned or unowned shimobe, combining a master-table entry with per-user progress (exp,
 * plus count, dappi count, tasu values, accessories), and derives its level and stats from them.
 * One of the Init overloads or InitMax must run first: each looks the id up in
 * ShimobeMaster.shimobeMaster and sets the master data and counters that CalcLevel, Rarity and
 * every stat getter read. Level is stored state refreshed by CalcLevel, while Attack, Life and
 * Healing are recomputed on each read from growth rates, tasu bonuses and accessories. AddExp and
 * AddPlus fill a Result describing before and after values and write back to this instance unless
 * iIsCalcOnly is set. Static helpers total stats over a deck's shimobe list.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class ShimobeData
{
    /// <summary>
    /// Master row for this id; it stays null until an Init overload runs, and Init(int) replaces it
    /// with an empty row when the id is not in the master table.
    /// </summary>
    private ShimobeMaster.ShimobeMasterData shimobeMaseterData;
    /// <summary>
    /// Raw accumulated experience; Level is derived from it by comparing it against the rarity and
    /// dappi threshold table in CalcLevel.
    /// </summary>
    public ObscuredLong exp;
    /// <summary>
    /// Gates CalcLevel: while false, Level is forced to 0 whatever exp holds.
    /// </summary>
    public bool isUserData = false; // 所持してなくても経験値がある場合

    /// <summary>
    /// Acquisition time in epoch milliseconds, taken from APIBase.GetEpochMills when no stored
    /// value exists.
    /// </summary>
    public long getDate = 0;
    /// <summary>
    /// Plus count; it raises the level cap through ShimobeRankMasterData.GetMaxLevel and is clamped
    /// to GetMaxPlus(Rarity) when loaded.
    /// </summary>
    private ObscuredInt plus;
    /// <summary>
    /// Dappi count; it selects the exp table, the growth-rate slot and the rebirth entry that
    /// supplies name and skill data.
    /// </summary>
    private ObscuredInt dappi;
    /// <summary>
    /// Set when Init(int) cannot find the id in the master table.
    /// </summary>
    public bool isNull = false;

    public ObscuredInt shimobeId;
    /// <summary>
    /// Index of the matching row in ShimobeMaster.shimobeMaster, set only by Init(int).
    /// </summary>
    public int orderId;
    public int sortIndex = 0;   // ソートのキーに使うもの

    // アクセサリー情報
    private List<long> acce = null;
    // 珠追加情報
    private int[] tasu = null; // index : tasuType

    // 助っ人シモベフラグ
    private bool IsSupporter = false;

    // リザルト用
    public int Level = 0;
    /// <summary>
    /// Snapshots of the stats taken by InitializeParameters, so later reads see fixed values even
    /// if level or tasu change.
    /// </summary>
    public int InitializedLife = 0;
    public int InitializedAttack = 0;
    public int InitializedHealing = 0;
    /// <summary>
    /// Same snapshots with the current-deck character's accessories applied; supporters skip that
    /// step and copy the plain stats.
    /// </summary>
    public int InitializedLifeWithCharAcce = 0;
    public int InitializedAttackWithCharAcce = 0;
    public int InitializedHealingWithCharAcce = 0;

    /// <summary>
    /// Read-only view of the master row for callers outside this class.
    /// </summary>
    public ShimobeMaster.ShimobeMasterData MasterData { get { return this.shimobeMaseterData; } }

    // 未所持でも初期化できる関数
    public void Init(int iShimobeId)
    {
        // Starts from "not found"; the master scan below clears isNull when it finds the id.
        this.isUserData = false;
        this.isNull = true;
        bool IsNew = true;
        this.IsSupporter = false;
        this.shimobeId = iShimobeId;


        // Linear scan of the master table; when the id is also found in UserFreeData, the user's
        // saved progress is loaded and the method returns at once.
        for (int i = 0; i < ShimobeMaster.shimobeMaster.Length; ++i)
        {
            if (iShimobeId == ShimobeMaster.shimobeMaster[i].shimobeId)
            {
                this.isNull = false;
                this.shimobeMaseterData = ShimobeMaster.shimobeMaster[i];
                this.orderId = i;

                // User data is searched only after the master row is set, because
                // InitializeUserShimobe reads Rarity from that row.
                for (int j = 0; j < UserFreeData.freeData.shimobe.Length; ++j)
                {
                    if (iShimobeId == UserFreeData.freeData.shimobe[j].id)
                    {
                        IsNew = false;
                        InitializeUserShimobe(j);
                        return;
                    }
                }
            }
        }
        // 未所持の場合
        if (this.isNull == true)
        {
            // The id is missing from the master table, so an empty master row is used and
            // isUserData stays false, which keeps Level at 0 on any later CalcLevel call.
            this.shimobeMaseterData = new ShimobeMaster.ShimobeMasterData();

            if (IsNew)
            {
                this.exp = 0;
                Level = 1;
                getDate = APIBase.GetEpochMills();
                plus = 0;
                dappi = 0;
            }
            else
            {
                for (int l = 0; l < UserFreeData.freeData.shimobe.Length; ++l)
                {
                    if (iShimobeId == UserFreeData.freeData.shimobe[l].id)
                    {
                        getDate = UserFreeData.freeData.shimobe[l].getDate;
                        plus = UserFreeData.freeData.shimobe[l].plus;
                        dappi = UserFreeData.freeData.shimobe[l].dappi;
                    }
                }
            }

            return;
        }
        else
        {
            // The master row exists but the user does not own it: it gets fresh progress with
            // isUserData true and Level 1 set directly, without CalcLevel.
            if (IsNew)
            {
                this.exp = 0;
                Level = 1;
                this.isUserData = true;
                getDate = APIBase.GetEpochMills();
                plus = 0;
                dappi = 0;
            }
        }
    }

    /// <summary>
    /// Copies the saved progress at index iIndex of UserFreeData.freeData.shimobe into this
    /// instance, clamps plus and dappi to the rank limits for its rarity, and then recomputes
    /// Level.
    /// </summary>
    private void InitializeUserShimobe(int iIndex)
    {
        this.isUserData = true;

        // EXP
        this.exp = UserFreeData.freeData.shimobe[iIndex].exp;

        // アクセサリーデータ
        if (UserFreeData.freeData.shimobe[iIndex].acce != null)
        {
            // A new list is built so that later changes through Acce do not change the saved list.
            this.acce = new List<long>(UserFreeData.freeData.shimobe[iIndex].acce);
        }

        // 取得日時
        getDate = UserFreeData.freeData.shimobe[iIndex].getDate;
        // A zero or negative stored date is replaced with the current time.
        if(getDate <= 0)
        {
            getDate = APIBase.GetEpochMills();
        }

        // 珠
        if (UserFreeData.freeData.shimobe[iIndex].tasu != null)
        {
            // When no tasu array is saved, a three-slot array of zeros is used, so the LifePlus,
            // AttackPlus and HealingPlus setters always have a slot to write into.
            tasu = UserFreeData.freeData.shimobe[iIndex].tasu;
        }
        else
        {
            tasu = new int[3];
        }

        // 合成数
        this.plus = UserFreeData.freeData.shimobe[iIndex].plus;

        //合成数が不正であれば調整　
        if (ShimobeRankMasterData.GetMaxPlus(Rarity) < plus)
        {
            // A stored plus above the rarity's maximum is clamped, e.g. a saved 7 against a
            // maximum of 5 becomes 5.
            this.plus = ShimobeRankMasterData.GetMaxPlus(Rarity);
        }

        // 進化数
        this.dappi = UserFreeData.freeData.shimobe[iIndex].dappi;

        //進化数が不正であれば調整
        if (ShimobeRankMasterData.GetDappiArray(Rarity).Length < dappi)
        {
            // Dappi is clamped to the length of the rarity's dappi array, the same bound used by
            // MaxDappiCount.
            this.dappi = ShimobeRankMasterData.GetDappiArray(Rarity).Length;
        }

        // Runs last, because Level depends on exp, dappi and plus, which were all just set.
        CalcLevel();
    }

    // Userで所持している場合はIsUserDataのフラグを立てる
    // 経験値、＋の数、進化の回数が渡される
    // 助っ人の場合はユーザじゃないけど存在で読み込む場合があるので
    public void Init(int iShimobeId, long iExp, int iPlus, int iDappi, int[] iTasu = null)
    {
        // isUserData becomes true only when the id exists in the master table; otherwise CalcLevel
        // later sets Level to 0.
        this.isUserData = false;
        this.shimobeId = iShimobeId;
        this.exp = iExp;
        this.plus = iPlus;
        this.dappi = iDappi;
        // A null tasu is allowed here; the plus getters then return 0, but the setters need an
        // array.
        this.tasu = iTasu;

        for(int i = 0; i < ShimobeMaster.shimobeMaster.Length; ++i)
        {
            if (iShimobeId == ShimobeMaster.shimobeMaster[i].shimobeId)
            {
                this.isNull = false;
                this.isUserData = true;
                this.shimobeMaseterData = ShimobeMaster.shimobeMaster[i];
                // 合成数
                if (ShimobeRankMasterData.GetMaxPlus(Rarity) < iPlus)
                {
                    // Only plus is clamped in this overload; dappi is taken as given.
                    this.plus = ShimobeRankMasterData.GetMaxPlus(Rarity);
                }
            }
        }

        CalcLevel();
    }

    // テスト コイン　宝石　でLv2になっても終わらないのでMAX値を入れてみる
    public void InitMax(int iShimobeId)
    {
        this.isUserData = false;
        this.shimobeId = iShimobeId;
        // Exp is set to the largest int value so that CalcLevel reaches the top threshold and the
        // rank cap limits the level.
        this.exp = 2147483647;
        this.plus = 0;
        this.dappi = 0;

        for (int i = 0; i < ShimobeMaster.shimobeMaster.Length; ++i)
        {
            if (iShimobeId == ShimobeMaster.shimobeMaster[i].shimobeId)
            {
                this.isNull = false;
                this.isUserData = true;
                this.shimobeMaseterData = ShimobeMaster.shimobeMaster[i];
                // Uses the last rebirth entry of the master row, so the dappi count matches the
                // final form's data.
                this.dappi = (ShimobeMaster.shimobeMaster[i].rebirth.Length - 1);
            }
        }
        CalcLevel();
    }

    // ステータス加算処理
    public Result AddExp(int iAddExp, bool iIsCalcOnly = false)
    {
        // Fills before and after levels, exp thresholds and stats for adding iAddExp, taking the
        // starting point from the matching entry in MyStatus.status.userShimobeData rather than
        // from this instance.
        Result result = new Result();

        // ステータス不正チェック用
        long checkExp = 0;
        int checkRarity = 0;
        int checkMaxLevel = 0;

        // 経験値加算処理
        // パーティ情報であるMyStatusから同一シモベを検索します
        for (int j = 0; j < MyStatus.status.userShimobeData.Count; ++j)
        {
            // Matched by master id; if no entry matches, the level fields are left unset by the
            // loop and the stats below are computed from whatever levels Result starts with.
            if (MyStatus.status.userShimobeData[j].shimobeId == shimobeMaseterData.shimobeId)
            {
                // 加算前のレベルを計算
                checkExp = MyStatus.status.userShimobeData[j].exp;
                checkRarity = MyStatus.status.userShimobeData[j].Rarity;
                checkMaxLevel = MyStatus.status.userShimobeData[j].TrueMaxLevel;
                // The table must hold at least TrueMaxLevel thresholds, because both loops read
                // indexes up to checkMaxLevel - 1.
                long[] iShimobeDataExpArray = ShimobeRankMasterData.GetExpArray(MyStatus.status.userShimobeData[j].Rarity, MyStatus.status.userShimobeData[j].dappi);
                // Keeps the last threshold not above the current exp: with thresholds [0, 100,
                // 300, 600] and exp 350, the level is 3, the base is 300 and the next threshold is
                // 600.
                for (int k = 0; k < checkMaxLevel; ++k)
                {
                    if (iShimobeDataExpArray[k] <= checkExp)
                    {
                        result.beforeBaseExp = iShimobeDataExpArray[k];
                        result.beforeLevel = k + 1;

                        // 限界突破中の時は次の経験値の必要値をカレントの最大値に設定
                        if (k >= checkMaxLevel - 1)
                        {
                            // At the level cap there is no next threshold, so the current one is
                            // reported as next.
                            result.beforeNextExp = iShimobeDataExpArray[k];

                        }
                        // 通常時
                        else
                        {
                            result.beforeNextExp = iShimobeDataExpArray[k + 1];
                        }
                    }
                }

                // 変更前パラメータセット
                result.beforeExp = checkExp;

                // The same scan runs on the summed exp; reaching the cap clamps exp down to that
                // level's threshold.
                long tempExp = checkExp + iAddExp;
                result.isMaxLevel = false;
                for (int l = 0; l < checkMaxLevel; ++l)
                {
                    if (iShimobeDataExpArray[l] <= tempExp)
                    {
                        result.afterBaseExp = iShimobeDataExpArray[l];
                        result.afterLevel = l + 1;

                        // レベルMAX
                        if (l >= checkMaxLevel - 1)
                        {
                            result.afterNextExp = iShimobeDataExpArray[l];
                            // Example with thresholds [0, 100, 300, 600] and a cap of 3: exp 350
                            // plus 400 gives 750, which stops at level 3 and is stored as 300, so
                            // surplus exp is discarded.
                            tempExp = iShimobeDataExpArray[l];
                            result.isMaxLevel = true;
                        }
                        // 通常時
                        else
                        {
                            result.afterNextExp = iShimobeDataExpArray[l + 1];
                        }
                    }
                }
                result.afterExp = tempExp;

                // In calc-only mode exp is left unchanged, but CalcLevel still runs on the current
                // exp.
                if (iIsCalcOnly == false)
                {
                    // 経験値変更
                    this.exp = tempExp;
                }
                CalcLevel();
                break;
            }
        }
  

        // 変更前パラメータセット
        result.beforeAttack = CalcGrowthParam(shimobeMaseterData.initialAttack, shimobeMaseterData.addAttack, result.beforeLevel) + AttackPlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.attack];
        // Before and after stats both use this instance's tasu values, since adding exp does not
        // change them; only the level argument differs. Accessories are not applied here.
        result.beforeLife = CalcGrowthParam(shimobeMaseterData.initialLife, shimobeMaseterData.addLife, result.beforeLevel) + LifePlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.life];
        result.beforeHealing = CalcGrowthParam(shimobeMaseterData.initialHealing, shimobeMaseterData.addHealing, result.beforeLevel) + HealingPlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.healing];

        // 変更後パラメータセット
        result.afterAttack = CalcGrowthParam(shimobeMaseterData.initialAttack, shimobeMaseterData.addAttack, result.afterLevel) + AttackPlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.attack];
        result.afterLife = CalcGrowthParam(shimobeMaseterData.initialLife, shimobeMaseterData.addLife, result.afterLevel) + LifePlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.life];
        result.afterHealing = CalcGrowthParam(shimobeMaseterData.initialHealing, shimobeMaseterData.addHealing, result.afterLevel) + HealingPlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.healing];

        // 変更前
        result.beforeLifePlus = LifePlus;
        // Tasu counts are reported as equal before and after, because AddExp never changes them.
        result.beforeAttackPlus = AttackPlus;
        result.beforeHealingPlus = HealingPlus;

        // 変更後
        result.afterLifePlus = LifePlus;
        result.afterAttackPlus = AttackPlus;
        result.afterHealingPlus = HealingPlus;

        return result;
    }


    /// <summary>
    /// Calls AddExp(0) for the level and base values, then raises each tasu count by its amount up
    /// to SystemSettings.Parameters.MAX_TASU. The AddExp(0) call also writes exp back, so a stored
    /// exp above the cap threshold is clamped. After-stats for raised tasu use the before level; a
    /// stat that is not raised keeps the after values AddExp filled in.
    /// </summary>
    public Result AddPlus(int iAddLife, int iAddAttack, int iAddHealing, bool iIsCalcOnly = false)
    {
        // 加算前処理で結果を取得
        Result result = AddExp(0);

        // staticなシモベのキャラクタ情報を元にそれぞれのステータスを加算後の数値で計算する
        // 変更前
        result.beforeAttack = CalcGrowthParam(shimobeMaseterData.initialAttack, shimobeMaseterData.addAttack, result.beforeLevel) + AttackPlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.attack];
        // These repeat AddExp's before values; they are recomputed here so they pair with the tasu
        // counts read on the next lines.
        result.beforeLife = CalcGrowthParam(shimobeMaseterData.initialLife, shimobeMaseterData.addLife, result.beforeLevel) + LifePlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.life];
        result.beforeHealing = CalcGrowthParam(shimobeMaseterData.initialHealing, shimobeMaseterData.addHealing, result.beforeLevel) + HealingPlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.healing];
        result.beforeLifePlus = LifePlus;
        result.beforeAttackPlus = AttackPlus;
        result.beforeHealingPlus = HealingPlus;

        // Working copies, so that calc-only mode can report results without writing through the
        // setters.
        int lifeTemp = LifePlus;
        int attackTemp = AttackPlus;
        int healingTemp = HealingPlus;

        //ライフ
        if (iAddLife > 0 && lifeTemp < SystemSettings.Parameters.MAX_TASU)
        {
            lifeTemp += iAddLife;
            // Overshoot is clamped: with a cap of 99, a count of 95 plus 10 becomes 99.
            if (lifeTemp > SystemSettings.Parameters.MAX_TASU)
            {
                lifeTemp = SystemSettings.Parameters.MAX_TASU;
            }
            result.afterLifePlus = lifeTemp;
            // The after value changes only through the tasu bonus; the level stays at beforeLevel.
            result.afterLife = CalcGrowthParam(shimobeMaseterData.initialLife, shimobeMaseterData.addLife, result.beforeLevel) + lifeTemp * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.life];

            if (iIsCalcOnly == false)
            {
                LifePlus = lifeTemp;
            }
        }
        // The flag is set even when nothing was added, so a count already at the cap is still
        // reported as maxed.
        if (lifeTemp >= SystemSettings.Parameters.MAX_TASU)
        {
            result.isMaxLifePlus = true;
        }

        //攻撃
        if (iAddAttack > 0 && attackTemp < SystemSettings.Parameters.MAX_TASU)
        {
            attackTemp += iAddAttack;
            if (attackTemp > SystemSettings.Parameters.MAX_TASU)
            {
                attackTemp = SystemSettings.Parameters.MAX_TASU;
            }
            result.afterAttackPlus = attackTemp;
            result.afterAttack = CalcGrowthParam(shimobeMaseterData.initialAttack, shimobeMaseterData.addAttack, result.beforeLevel) + attackTemp * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.attack];

            if (iIsCalcOnly == false)
            {
                AttackPlus = attackTemp;
            }
        }
        if (attackTemp >= SystemSettings.Parameters.MAX_TASU)
        {
            result.isMaxAttackPlus = true;
        }

        //回復
        if (iAddHealing > 0 && healingTemp < SystemSettings.Parameters.MAX_TASU)
        {
            healingTemp += iAddHealing;
            if (healingTemp > SystemSettings.Parameters.MAX_TASU)
            {
                healingTemp = SystemSettings.Parameters.MAX_TASU;
            }
            result.afterHealingPlus = healingTemp;
            result.afterHealing = CalcGrowthParam(shimobeMaseterData.initialHealing, shimobeMaseterData.addHealing, result.beforeLevel) + healingTemp * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.healing];

            if (iIsCalcOnly == false)
            {
                HealingPlus = healingTemp;
            }
        }
        if (healingTemp >= SystemSettings.Parameters.MAX_TASU)
        {
            result.isMaxHealingPlus = true;
        }

        return result;
    }

    /// <summary>
    /// 珠がすべてMAXかどうか
    /// </summary>
    public bool GetIsAllMaxTasu()
    {
        // True only when all three tasu counts are at or above MAX_TASU; a null tasu array reads
        // as 0 for each.
        return LifePlus >= SystemSettings.Parameters.MAX_TASU && AttackPlus >= SystemSettings.Parameters.MAX_TASU && HealingPlus >= SystemSettings.Parameters.MAX_TASU;
    }

    /// <summary>
    /// Returns the rebirth entry for the current dappi count, or the last entry when the count is
    /// past the end of the array.
    /// </summary>
    private ShimobeMaster.Rebirth GetRebirthData()
    {
        if (shimobeMaseterData.rebirth.Length > DappiCount)
        {
            return shimobeMaseterData.rebirth[DappiCount];
        }
        else
        {
            return shimobeMaseterData.rebirth[shimobeMaseterData.rebirth.Length - 1];
        }
    }

    public void SetPlus(int iPlus)
    {
        // Unlike AddPlusLevel, this recomputes Level at once, so a lower plus can lower the cap
        // and the level with it.
        this.plus = iPlus;

        CalcLevel();
    }

    /// <summary>
    /// レア度
    /// </summary>
    public int Rarity
    {
        get { return this.shimobeMaseterData.rarity; }
    }


    /// <summary>
    /// レベル計算
    /// </summary>
    private void CalcLevel()
    {
        // Level is the 1-based index of the last exp threshold not above exp, then capped by rank;
        // rarity 0, as with the empty master row, leaves it at 1.
        Level = 1;

        if (this.Rarity > 0)
        {
            // The exp table depends on dappi as well as rarity, so Level must be recomputed
            // whenever dappi changes.
            long[] iShimobeDataExpArray = ShimobeRankMasterData.GetExpArray(Rarity, dappi);
            // All thresholds are scanned without a break, so the last one met sets Level; e.g.
            // thresholds [0, 100, 300] with exp 150 give Level 2.
            for (int i = 0; i < iShimobeDataExpArray.Length; ++i)
            {
                if (this.exp >= iShimobeDataExpArray[i])
                {
                    Level = i + 1;
                }
            }

            // The cap includes the level bonus from plus, the same value TrueMaxLevel returns.
            int maxLevel = ShimobeRankMasterData.GetMaxLevel(Rarity, DappiCount, plus); 

            // 最大レベルを超えないように調整
            if (this.Level > maxLevel)
            {
                this.Level = maxLevel;
            }
        }

        // Runs last, so entries that are not user data always end with Level 0 even when
        // thresholds matched.
        if (!this.isUserData)
        {
            Level = 0;
        }
    }

    /// <summary>
    /// レベルの文字配列
    /// </summary>
    public string LevelStr
    {
        get { return "Lv " + Level; }
    }

    /// <summary>
    /// MAXレベル
    /// </summary>
    public int MaxLevel
    {
        // Cap with plus taken as 0, i.e. without the plus bonus; TrueMaxLevel includes it.
        get { return ShimobeRankMasterData.GetMaxLevel(this.Rarity, this.DappiCount, 0); }
    }

    /// <summary>
    /// MAXレベルならtrue
    /// </summary>
    public bool IsMaxLevel
    {
        // CheckDappi uses this check as its level requirement for dappi.
        get { return this.MaxLevel <= this.Level; }
    }

    /// <summary>
    /// 目覚めの回数
    /// </summary>
    public int Plus
    {
        get { return this.plus; }
    }

    /// <summary>
    /// 目覚めの回数
    /// </summary>
    public string PlusStr
    {
        get
        {
            int p = Plus;
            if (p > 0)
            {
                // Returns an empty string for a plus of 0, so callers can append the result
                // directly.
                return "<color=#00ffff>+" + p.ToString() + "</color>";
            }

            return string.Empty;
        }
    }

    public string PlusStrWithBracket
    {
        get
        {
            int p = Plus;
            if (p > 0)
            {
                return "<color=#00ffff> (+" + p.ToString() + ")</color>";
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// +がMAXならtrue
    /// </summary>
    public bool IsMaxPlus
    {
        // True once plus reaches the rarity's maximum, the same limit InitializeUserShimobe clamps
        // to.
        get { return ShimobeRankMasterData.GetMaxPlus(Rarity) <= plus; }
    }

    /// <summary>
    /// Maxレベルから何レベル追加されるのか
    /// </summary>
    public int PlusMaxLevel
    {
        // Extra levels granted by the current plus on top of MaxLevel.
        get { return ShimobeRankMasterData.GetPlusToAddLevel(Plus); }
    }

    /// <summary>
    /// 真のMAXレベル
    /// バトルレベル限界突破による増加値を含む
    /// </summary>
    public int TrueMaxLevel
    {
        // AddExp caps its level scan here and reads thresholds up to this index.
        get { return ShimobeRankMasterData.GetMaxLevel(Rarity, DappiCount, plus); }
    }

    public bool IsTrueMaxLevel
    {
        get { return TrueMaxLevel <= Level; }
    }

    /// <summary>
    /// 名前
    /// </summary>
    public string Name
    {
        get { return GetRebirthData().name; }
    }

    /// <summary>
    /// 支援者のシモベフラグをセット
    /// </summary>
    public void SetIsSupprter(bool iIsSupporter)
    {
        // The Initialized snapshots depend on this flag, so they are rebuilt at once.
        this.IsSupporter = iIsSupporter;
        InitializeParameters();
    }

    // 各種パラメータの初期化
    // 助っ人に参加する際に行った方がよいと思います
    public void InitializeParameters()
    {
        // The snapshots use the current Level and tasu; a later change to either is not reflected
        // until this runs again.
        this.InitializedLife = this.Life;
        this.InitializedAttack = this.Attack;
        this.InitializedHealing = this.Healing;
        // Non-supporters also apply the accessories of the character holding them in the current
        // deck (deck index -1).
        if (!this.IsSupporter)
        {
            this.InitializedLifeWithCharAcce = this.GetLifeWithCharAcce(-1);
            this.InitializedAttackWithCharAcce = this.GetAttackWithCharAcce(-1);
            this.InitializedHealingWithCharAcce = this.GetHealingWithCharAcce(-1);
        }
        else
        {
            this.InitializedLifeWithCharAcce = this.Life;
            this.InitializedAttackWithCharAcce = this.Attack;
            this.InitializedHealingWithCharAcce = this.Healing;
        }        
    }

    
    /// <summary>
    /// 攻撃力
    /// </summary>
    public int Attack
    {
        get
        {
            // Growth stat at the current Level, plus tasu count times its per-count effect, then
            // passed through the shimobe's own accessories.
            int result = CalcGrowthParam(shimobeMaseterData.initialAttack, shimobeMaseterData.addAttack, Level);
            result += AttackPlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.attack];
            result = AccessoryMaster.GetAccessoryEffectedParam(acce, AccessoryMaster.ACCESSORY_PARAM_TYPE.attack, result, AccessoryMaster.CharacterType.Shimobe, this.shimobeId);
            return result;
        }
    }

    /// <summary>
    /// 攻撃＋
    /// </summary>
    public int AttackPlus
    {
        get
        {
            // The length check covers index 1, the attack slot, so a short or null array reads as
            // 0.
            if (tasu != null && tasu.Length > 1)
            {
                return tasu[(int)TasuType.attack];
            }

            return 0;
        }
        // Writes straight into the array, so tasu must already hold the attack slot.
        set { tasu[(int)TasuType.attack] = value; }
    }

    /// <summary>
    /// 攻撃＋文字配列
    /// </summary>
    public string AttackPlusStr
    {
        get
        {
            int p = AttackPlus;
            if (p > 0)
            {
                return "<color=#00ffff>(+" + p + ")</color>";
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// 体力
    /// </summary>
    public int Life
    {
        get
        {
            int result = CalcGrowthParam(shimobeMaseterData.initialLife, shimobeMaseterData.addLife, Level);
            result += LifePlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.life];

            result = AccessoryMaster.GetAccessoryEffectedParam(acce, AccessoryMaster.ACCESSORY_PARAM_TYPE.life, result, AccessoryMaster.CharacterType.Shimobe, this.shimobeId);

            return result;
        }
    }

    /// <summary>
    /// 体力＋
    /// </summary>
    public int LifePlus
    {
        get
        {
            // Life is slot 0 of tasu, so any non-empty array has it.
            if (tasu != null && tasu.Length > 0)
            {
                return tasu[(int)TasuType.life];
            }

            return 0;
        }
        set { tasu[(int)TasuType.life] = value; }
    }

    /// <summary>
    /// 体力＋文字配列
    /// </summary>
    public string LifePlusStr
    {
        get
        {
            int p = LifePlus;
            if (p > 0)
            {
                return "<color=#00ffff>(+" + p + ")</color>";
            }

            return string.Empty;
        }
    }

    public int Healing
    {
        get
        {
            int result = CalcGrowthParam(shimobeMaseterData.initialHealing, shimobeMaseterData.addHealing, Level);
            result += HealingPlus * SystemSettings.Parameters.TASU_EFFECT[(int)TasuType.healing];

            result = AccessoryMaster.GetAccessoryEffectedParam(acce, AccessoryMaster.ACCESSORY_PARAM_TYPE.healing, result, AccessoryMaster.CharacterType.Shimobe, this.shimobeId);

            return result;
        }
    }

    public int HealingPlus
    {
        get
        {
            // Healing is slot 2, so the array needs at least three elements.
            if (tasu != null && tasu.Length > 2)
            {
                return tasu[(int)TasuType.healing];
            }

            return 0;
        }
        set { tasu[(int)TasuType.healing] = value; }
    }

    public string HealingPlusStr
    {
        get
        {
            int p = HealingPlus;
            if (p > 0)
            {
                return "<color=#00ffff>(+" + p + ")</color>";
            }

            return string.Empty;
        }
    }

    public int GetAttackWithCharAcce(int iDeckIndex = -1)
    {
        int result = Attack;
        // A deck index of -1 means the current deck; otherwise that deck is searched for the
        // character holding this shimobe.
        int userCharacterIndex = iDeckIndex == -1 ?
            MyStatus.status.GetCharacterIdInCurrentDeck((int)this.shimobeId) :
            MyStatus.status.GetCharacterIdInDeck(iDeckIndex, (int)this.shimobeId);
        // -1 means no character in that deck holds this shimobe, so only the shimobe's own
        // accessories apply.
        if (userCharacterIndex != -1)
        {
            // The returned character id also indexes UserFreeData.freeData.accessories to find
            // that character's accessory list.
            result = AccessoryMaster.GetAccessoryEffectedParam(UserFreeData.freeData.accessories[userCharacterIndex], AccessoryMaster.ACCESSORY_PARAM_TYPE.attack, result, AccessoryMaster.CharacterType.Character, userCharacterIndex);
        }
        return result;
    }
    public int GetLifeWithCharAcce(int iDeckIndex = -1)
    {
        int result = Life;
        int userCharacterIndex = iDeckIndex == -1 ?
            MyStatus.status.GetCharacterIdInCurrentDeck((int)this.shimobeId) :
            MyStatus.status.GetCharacterIdInDeck(iDeckIndex, (int)this.shimobeId);
        if (userCharacterIndex != -1)
        {
            result = AccessoryMaster.GetAccessoryEffectedParam(UserFreeData.freeData.accessories[userCharacterIndex], AccessoryMaster.ACCESSORY_PARAM_TYPE.life, result, AccessoryMaster.CharacterType.Character, userCharacterIndex);
        }
        return result;
    }
    public int GetHealingWithCharAcce(int iDeckIndex = -1)
    {
        int result = Healing;
        int userCharacterIndex = iDeckIndex == -1 ?
            MyStatus.status.GetCharacterIdInCurrentDeck((int)this.shimobeId) :
            MyStatus.status.GetCharacterIdInDeck(iDeckIndex, (int)this.shimobeId);
        if (userCharacterIndex != -1)
        {
            result = AccessoryMaster.GetAccessoryEffectedParam(UserFreeData.freeData.accessories[userCharacterIndex], AccessoryMaster.ACCESSORY_PARAM_TYPE.healing, result, AccessoryMaster.CharacterType.Character, userCharacterIndex);
        }
        return result;
    }

    /// <summary>
    /// 持ってるスキルID
    /// </summary>
    public int SpId
    {
        get { return GetRebirthData().spId; }
    }

    public int[] FeatureIds
    {
        get { return GetRebirthData().feature; }
    }

    /// <summary>
    /// 持ってるスキルのターン
    /// </summary>
    public int SpTurn
    {
        get { return GetRebirthData().spTurn; }
    }

    /// <summary>
    /// Base経験値(現在のレベルの現在値
    /// </summary>
    public long BaseExp
    {
        get
        {
            long result = 0;

            // Returns the last threshold not above exp, i.e. the start of the current level's
            // range, or 0 if none is met.
            long[] iShimobeDataExpArray = ShimobeRankMasterData.GetExpArray(this.Rarity, dappi);
            for (int i = 0; i < iShimobeDataExpArray.Length; ++i)
            {
                if (this.exp >= iShimobeDataExpArray[i])
                {
                    result = iShimobeDataExpArray[i];
                }
            }

            return result;
        }
    }

    /// <summary>
    /// 次の経験値
    /// </summary>
    public long NextExp
    {
        get
        {
            // Defaults to 1 when no threshold is met. At or past the last threshold, the last
            // threshold itself is returned: with [0, 100, 300] and exp 500, the result is 300.
            long result = 1;

            long[] iShimobeDataExpArray = ShimobeRankMasterData.GetExpArray(this.Rarity, dappi);
            for (int i = 0; i < iShimobeDataExpArray.Length; ++i)
            {
                // The length check stops i + 1 from running past the end of the table.
                if (this.exp >= iShimobeDataExpArray[i] && iShimobeDataExpArray.Length - 1 > i)
                {
                    result = iShimobeDataExpArray[i + 1];
                }
            }

            return result;
        }
    }

    /// <summary>
    /// 次の経験値(1)
    /// </summary>
    public long InitialNextExp
    {
        get
        {
            long result = 0;

            long[] iShimobeDataExpArray = ShimobeRankMasterData.GetExpArray(this.Rarity, this.dappi);
            // Returns the level-2 threshold, or 0 when the table has fewer than two entries.
            if (iShimobeDataExpArray.Length - 1 > 0)
            {
                result = iShimobeDataExpArray[1];
            }

            return result;
        }
    }

    /// <summary>
    /// 次の経験値(最大)
    /// </summary>
    public long LastNextExp
    {
        get
        {
            long result = 0;

            long[] iShimobeDataExpArray = ShimobeRankMasterData.GetExpArray(this.Rarity, this.dappi);
            // Returns the final threshold, or 0 when the table has fewer than two entries.
            int lastIndex = iShimobeDataExpArray.Length - 1;
            if (lastIndex > 0)
            {
                result = iShimobeDataExpArray[lastIndex];
            }

            return result;
        }
    }

    public bool IsDappiMax { get { return DappiCount >= MaxDappiCount; } }

    /// <summary>
    /// 秘密の値
    /// </summary>
    public int SecretType
    {
        get { return this.shimobeMaseterData.secretType; }
    }

    /// <summary>
    /// シモベの型
    /// </summary>
    public int ShimobeType
    {
        get { return this.shimobeMaseterData.shimobeType; }
    }

    /// <summary>
    /// シモベインデックスの進化MAX
    /// </summary>
    public int MaxDappiCount
    {
        // Number of dappi steps for this rarity; once DappiCount reaches it, CalcGrowthParam skips
        // the rate scaling.
        get { return ShimobeRankMasterData.GetDappiArray(this.Rarity).Length; }
    }

    public string GetResourceNameByDappiCount(int dappiCnt)
    {
        // Builds the resource key from id and 1-based dappi step, e.g. id 1203 with dappiCnt 0
        // gives "1203-1".
        return shimobeMaseterData.shimobeId + "-" + (dappiCnt + 1);
    }
    public string ResourceName
    {
        get { return shimobeMaseterData.shimobeId + "-" + (DappiCount + 1); }
    }

    /// <summary>
    /// 指定したレベルの時の能力計算
    /// </summary>
    public int CalcGrowthParam(int iInit, float iAdd, int iLevel)
    {
        //現在のシモべは未進化
        if (DappiCount < MaxDappiCount)
        {
            // Both rate tables are indexed by dappi, so they need an entry for each count below
            // MaxDappiCount.
            float fInit = SystemSettings.Parameters.DAPPI_INITIAL_PARAM_RATE[dappi];
            float fAdd = SystemSettings.Parameters.DAPPI_ADD_PARAM_RATE[dappi];
            //基礎ステ * 未進化Rate + シモベごとの上昇ステータス * (レベル -1 ) * 未進化補正
            return (int)((iInit * fInit) + (iAdd * (iLevel - 1) * fAdd));
        }

        // すでに進化済みならそのままの値を返す
        return (int)(iInit + (iAdd * (iLevel - 1)));
    }

    /// <summary>
    /// ＋をセット
    /// </summary>
    public void AddPlusLevel()
    {
        this.plus++;
    }

    /// <summary>
    /// 進化の回数をセット
    /// </summary>
    public void AddDappiCount()
    {
        // Exp resets to 0 because the next dappi step uses a different exp table; Level is then
        // recomputed from it.
        this.dappi++;
        this.exp = 0;
        CalcLevel();
    }

    public int DappiCount { get { return this.dappi; } }

    /// <summary>
    /// アクセサリーリストの取得
    /// </summary>
    public List<long> Acce
    {
      get { return this.acce; }
      set { this.acce = value;  }
    }

    public int[] Tasu
    {
      get { return this.tasu; }
      set { this.tasu = value; }
    }

    // 【進化素材確認用】
    public enum DappiStatus 
    {
        Success = 0,    // 進化可能
        Error_Level,    // レベル足りてない
        Error_Item,     // アイテム足りてない  
        Error_Already,  // 進化済み
        Error_NotYet,   // 進化していない(探索上の判定用)

    }

    /// <summary>
    /// Maps a dappi status to its display text; Success, and any value not listed, gives an empty
    /// string.
    /// </summary>
    public string GetErrorMessage(DappiStatus iStatus)
    {
        switch (iStatus)
        {
            case DappiStatus.Error_Level:
                return SystemSettings.Words.Descriptions.DAPPI_INFO_ATTENTION; //現在のバトルレベルに到達していません。
            case DappiStatus.Error_Item:
                return SystemSettings.Words.Descriptions.DAPPI_INFO_ITEM_WARNING; //必要なアイテムが足りません。
            case DappiStatus.Error_Already:
                return SystemSettings.Words.Descriptions.DAPPI_INFO_ALREADY; //すでに進化済みです。
            case DappiStatus.Error_NotYet:
                return SystemSettings.Words.Descriptions.DAPPI_INFO_NOTYET; //こちらの進化内容がまだ解放されていません。
        }

        return string.Empty;
    }

    public string GetDappiButtonText(DappiStatus iStatus)
    {

        switch (iStatus) {
            case DappiStatus.Error_Already:
                return "進化済";
        }

        return "進化する";
    }

    /// <summary>
    /// 進化可能かどうかを判定
    /// </summary>
    public DappiStatus CheckDappi(int iDappiCount = -1, bool iThinkHaveItems = false)
    {
        // 指定がなければ現在の進化数
        if (iDappiCount == -1)
        {
            // After the two checks below, only a request equal to the current dappi count goes on
            // to the level and item checks.
            iDappiCount = this.DappiCount;
        }

        // 指定された進化より進化済みの場合
        if (iDappiCount < this.DappiCount)
        {
            // A step below the current count has already been done.
            return DappiStatus.Error_Already;
        }
        else if (this.dappi < iDappiCount)
        {
            // A step above the current count is not yet available.
            return DappiStatus.Error_NotYet;
        }

        // The level requirement compares against MaxLevel, which leaves out the plus bonus.
        if (this.MaxLevel <= this.Level)
        {
            // The dappi array length bounds the steps; at or past it there is no further step,
            // which is reported as Error_Already.
            if (iDappiCount < ShimobeRankMasterData.GetDappiArray(this.Rarity).Length)
            {
                // Without iThinkHaveItems, items are not checked and the level check alone
                // decides.
                if (iThinkHaveItems == false)
                {
                    return DappiStatus.Success;
                }

                // Every listed item must pass SGUtils.GetIsEnoughPrice; the first one that fails
                // returns Error_Item.
                List<DappiLockItemMaster.DAPPI_LOCK_ITEM> myLockItems = DappiLockItemMaster.GetDappiLockItems(shimobeId, iDappiCount); //進化必要リストを取得

                for (int i = 0; i < myLockItems.Count; i++)
                {
                    DappiLockItemMaster.DAPPI_LOCK_ITEM myLockItem = myLockItems[i];

                    // 持ってない場合は進化できない
                    if (SGUtils.GetIsEnoughPrice(3, myLockItem.Value, myLockItem.Id) == false)
                    {
                        return DappiStatus.Error_Item;
                    }
                }

                return DappiStatus.Success;
            }
            else
            {
                return DappiStatus.Error_Already;
            }
        }
        else
        {
            // The log records cap, level and exp to show why the level check failed.
            NetLog.Log.d("ShimobeData.CheckDappi Error Level...", MaxLevel, Level, exp);
            return DappiStatus.Error_Level;
        }
    }

    /// <summary>
    /// 数値ステータスセットから攻撃力を集計
    /// </summary>
    public static int GetAttackByDeckData(int iDeckIndex, MyStatus.DeckData iDeckData)
    {
        // Sums each non-null shimobe's attack with its character's accessories in deck iDeckIndex;
        // an empty list gives 0.
        int result = 0;
        for (int i = 0; i < iDeckData.shimobeList.Count; ++i)
        {
            // Null entries in the deck are skipped rather than counted as 0-stat shimobe.
            if (iDeckData.shimobeList[i] != null)
            {
                result += iDeckData.shimobeList[i].GetAttackWithCharAcce(iDeckIndex);
            }
        }
        return result;
    }
    /// <summary>
    /// 数値ステータスセットから体力を集計
    /// </summary>
    public static int GetLifeByDeckData(int iDeckIndex, MyStatus.DeckData iDeckData)
    {
        int result = 0;
        for (int i = 0; i < iDeckData.shimobeList.Count; ++i)
        {
            if (iDeckData.shimobeList[i] != null)
            {
                result += iDeckData.shimobeList[i].GetLifeWithCharAcce(iDeckIndex);
            }
        }
        return result;
    }
    /// <summary>
    /// 数値ステータスセットから回復力を集計
    /// </summary>
    public static int GetHealingByDeckData(int iDeckIndex, MyStatus.DeckData iDeckData)
    {
        int result = 0;
        for (int i = 0; i < iDeckData.shimobeList.Count; ++i)
        {
            if (iDeckData.shimobeList[i] != null)
            {
                result += iDeckData.shimobeList[i].GetHealingWithCharAcce(iDeckIndex);
            }
        }
        return result;
    }
    /// <summary>
    /// 数値ステータスセットから攻撃＋を集計
    /// </summary>
    public static int GetAttackPlusByDeckData(int iDeckIndex, MyStatus.DeckData iDeckData)
    {
        // Sums the raw attack tasu counts, without per-count effects or accessories.
        int result = 0;
        for (int i = 0; i < iDeckData.shimobeList.Count; ++i)
        {
            if (iDeckData.shimobeList[i] != null)
            {
                result += iDeckData.shimobeList[i].AttackPlus;
            }
        }
        return result;
    }
    /// <summary>
    /// 数値ステータスセットから体力＋を集計
    /// </summary>
    public static int GetLifePlusByDeckData(int iDeckIndex, MyStatus.DeckData iDeckData)
    {
        int result = 0;
        for (int i = 0; i < iDeckData.shimobeList.Count; ++i)
        {
            if (iDeckData.shimobeList[i] != null)
            {
                result += iDeckData.shimobeList[i].LifePlus;
            }
        }
        return result;
    }
    /// <summary>
    /// 数値ステータスセットから回復力＋を集計
    /// </summary>
    public static int GetHealingPlusByDeckData(int iDeckIndex, MyStatus.DeckData iDeckData)
    {
        int result = 0;
        for (int i = 0; i < iDeckData.shimobeList.Count; ++i)
        {
            if (iDeckData.shimobeList[i] != null)
            {
                result += iDeckData.shimobeList[i].HealingPlus;
            }
        }
        return result;
    }

    /// <summary>
    /// 珠の種別
    /// </summary>
    public enum TasuType
    {
        /// <summary>
        /// The enum values are the indexes into the tasu array: life 0, attack 1, healing 2,
        /// matching the length checks in the plus getters.
        /// </summary>
        life,       // 体力
        attack,     // 攻撃力
        healing,    // 回復力
    }
}
