/*
 * Holds the feature master table, which is filled from JSON, together with string constants naming
 * effect types, target types and value types. Initialize must run before any lookup; it loads
 * FeatureMasterData and prepares each description for display.
 */
using UnityEngine;
using System;

public class FeatureMaster
{
	public const string TYPE_ATTACKBUFF = "attackbuff";
	public const string TYPE_HITCOUNTBONUS = "hitcountbonus";
	public const string TYPE_ADDSICK = "addsick";
	public const string TYPE_ADDCOMBOBONUS = "addcombobonus";
	public const string TYPE_ADDCHAINBONUS = "addchainbonus";
	public const string TYPE_MATCHCOLORRECOVER = "matchcolorrecover";
	public const string TYPE_LONGCHAINRECOVER = "longchainrecover";
	public const string TYPE_SKILLRECOVER = "skillrecover";
	public const string TYPE_METEOPLUS = "meteoplus";
	public const string TYPE_WAVESKILLPLUS = "waveskillplus";
	public const string TYPE_WAVECOLLECTFEVER = "wavecollectfever";
	public const string TYPE_FEVERTIMEPLUS = "fevertimeplus";
	public const string TYPE_COINPLUS = "coinplus";
	public const string TYPE_EXPPLUS = "expplus";
	public const string TYPE_HEALBLOCKRATIOPLUS = "healblockratioplus";
	public const string TYPE_FEVERBLOCKRATIOPLUS = "feverblockratioplus";
	public const string TYPE_DAMAGECUT = "damagecut";
	public const string TYPE_SKILLBLOCKPLUS = "skillblockplus";
	
	public enum TARGET_TYPE
	{
		all = 0,
		self = 1,
	}
	
	public const string TARGETTYPE_RANDOM = "random";
	public const string TARGETTYPE_ALL = "all";
	public const string TARGETTYPE_SELF = "self";
	public const string TARGETTYPE_OTHER = "other";
	
	public const string VALUETYPE_VALUE = "value";
	public const string VALUETYPE_PER = "per";
	
	static public FEATURE_DATA[] FeatureMasterData { get; set; }
	
	// ファイルから情報を取得して、セットしてあるリストを初期化する
	static public void Initialize(string iJson)
	{
		JsonMapper.ToObject<FeatureMaster>(iJson);
		for (int i = 0;i < FeatureMasterData.Length;++i)
		{
			// The JSON stores line breaks as the two characters backslash and n, and this turns
			// each pair into a real newline. Every entry therefore needs a non-null descript, or
			// Replace throws.
			FeatureMasterData[i].descript = FeatureMasterData[i].descript.Replace("\\n", "\n");
		}
	}
	
	// 条件IDから情報を返す
	static public FEATURE_DATA GetFeatureDataByFeatureId(int iId)
	{
		// Linear search that returns the first entry with the id, or null when no id matches.
		for (int i = 0; i < FeatureMasterData.Length; ++i) {
			if (FeatureMasterData[i].featureId == iId) {
				return FeatureMasterData[i];
			}
		}
		return null;
	}
	
	// 条件１つ分の情報
	public class FEATURE_DATA
	{
		public int featureId;
		public string name;
		public string descript;
		public int target;
		public FEATURE_EFFECT[] effects;
		public bool isShimobeFeature;
	}
	
	public class FEATURE_EFFECT
	{
		public string type;
		public string subtype;
		public string target;
		public string terms;
		public int count;
		public float value;
		public string valuetype;
	}
}
