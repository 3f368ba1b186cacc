using CodeStage.AntiCheat.ObscuredTypes;

public partial class ShimobeData
{
    /// <summary>
    /// 追加結果
    /// </summary>
    public class AddShimobeResult
    {  
        /// <summary>
        /// Snapshot for the acquisition result screen; the before fields are taken ahead of the
        /// change.
        /// </summary>
        public int shimobeId;

        /// <summary>
        /// 新規入手したか
        /// </summary>
        public bool isNew = false;
        /// <summary>
        /// +が最大に達したか
        /// </summary>
        public bool isPlusLevelOver = false;
        /// <summary>
        /// 最大レベルに達したか
        /// </summary>
        public bool isLevelMax = false;
        /// <summary>
        /// 追加前の最大レベル
        /// </summary>
        public int maxLevel;
        /// <summary>
        /// 追加前のレベル
        /// </summary>
        public int beforeLevel;
        /// <summary>
        /// 以下ステータスはGameData上のやり取りをリザルトを含め、参照しないUIの表示のみに使用するのでここに持つことにしました。
        /// </summary>
        public int beforePlus;
        public int beforeAttack;
        public int beforeLife;
        public int beforeHealing;

        /// <summary>
        /// 追加後のレベル
        /// </summary>
        public int afterLevel;
        /// <summary>
        /// The exp fields are int while unit exp is long, so large values must be narrowed.
        /// </summary>
        public int afterBaseExp;
        public int afterNextExp;

        public int afterPlus;
        public int afterAttack;
        public int afterLife;
        public int afterHealing;
    }
}
