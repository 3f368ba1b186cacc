/// <summary>
/// Stats before and after a level-up or enhancement, used for showing the result. The Exp fields
/// are long, the stats are int.
/// </summary>
public class Result {
	public int beforeLevel;		// 現在の素体レベル
	public long beforeBaseExp;	// 現在の今のレベルの経験値初期値
	public long beforeNextExp;	// 現在の次のレベルに上がるまでの残り経験値
	public long beforeExp;		// 現在の最大経験値
	public int beforeAttack;	// 現在の最大アタック
	public int beforeLife;		// 現在の最大ライフ
	public int beforeHealing;	// 現在の最大回復
	public int beforePlus;		// 現在のプラスの値
	public int afterLevel;		// 実行後の素体レベル
	public long afterBaseExp;	// 実行後の今のレベルの経験値初期値
	public long afterNextExp;	// 実行後の次のレベルに上がるまでの残り経験値
	public long afterExp;		// 実行後の最大経験値
	public int afterAttack;		// 実行後の最大アタック
	public int afterLife;		// 実行後の最大ライフ
	public int afterHealing;	// 実行後の最大回復
	public int afterPlus;		// 実行後のプラスの値
	public bool isMaxLevel;		// 経験値上限に達したか
	public int beforeAttackPlus; //　以前のデックボーナス攻撃力
	public int beforeLifePlus; // 以前のデックボーナスライフ
	public int beforeHealingPlus; // 以前のデックボーナス回復
	public int afterAttackPlus; // 以降のデックボーナス攻撃力
	public int afterLifePlus; // 以降のデックボーナスライフ
	public int afterHealingPlus; // 以降のデックボーナス回復
	public bool isMaxAttackPlus; // デックボーナス攻撃力が上限に達したか
	public bool isMaxLifePlus;  // デックボーナスライフが上限に達したか
	public bool isMaxHealingPlus; // デックボーナス回復が上限に達したか
}
