/*
 * Holds the enemy attack master table and collects its entries for a given enemy's attack list.
 */
using UnityEngine;

public class EnemyAttackData
{

	static public ENEMYATTACK_DATA[] EnemyAttackDatas { get; set; }

	public class ENEMYATTACK_DATA
	{
		public string info;
		public string attackId;
		public string attackType;
		public int attackSubType;
		public string opt;
	}

	// ファイルから情報を取得して、セットしてあるリストを初期化する
	static public void Initialize(string iJson)
	{
		NetLog.Log.d(new object[]{"EnemyAttackData.Initialize"});
		JsonMapper.ToObject<EnemyAttackData>(iJson);
	}

	// 指定した攻撃IDに対応した、情報を返す
	static public ENEMYATTACK_DATA[] GetEnemyAttackDataByAttackId(EnemyData.ATTACK_DATA[] iAttackData)
	{
		// The same nested loops run twice: the first pass counts matches to size the array and the
		// second fills it, so both passes must keep the same match test.
		int cnt = 0;
		for (int i = 0; i < iAttackData.Length; ++i) {
			for (int j = 0; j < EnemyAttackDatas.Length; ++j) {
				if (EnemyAttackDatas[j].attackId == iAttackData[i].attackId) {
					++cnt;
				}
			}
		}
		if (cnt > 0) {
			// Results follow input order first, then table order, and repeats are kept: ids [A, A]
			// against one A entry give [A, A].
			ENEMYATTACK_DATA[] tEnemyAttackData = new ENEMYATTACK_DATA[cnt];
			int index = 0;
			for (int i = 0; i < iAttackData.Length; ++i) {
				for (int j = 0; j < EnemyAttackDatas.Length; ++j) {
					if (EnemyAttackDatas[j].attackId == iAttackData[i].attackId) {
						tEnemyAttackData[index++] = EnemyAttackDatas[j];
					}
				}
			}
			return tEnemyAttackData;
		}
		// Returns null, not an empty array, when nothing matches or the input is empty.
		return null;
	}
}
