/*
 * Sends analytics events through Fabric Answers. Buy logs a purchase with a price and product
 * name, and Retention logs a named custom event with optional attributes; Initialize only writes a
 * log line.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Fabric;
using Fabric.Answers;
using LitJson;

public class FabricManager : MonoBehaviour
{
    #region 変数
    static bool IsInitialized = false;

    #endregion

    #region UnityEngine

    void Start()
    {
    }


    #endregion

    /// <summary>
    /// 初期化
    /// </summary>
    public static void Initialize()
    {
		NetLog.Log.d ("FabricManager.Initialize");
	}

    /// <summary>
    /// 課金情報の送信
    /// </summary>
    public static void Buy(int price, string productName)
    {
		// The currency is fixed to "JPY", so the price must be in yen. The other purchase fields
		// are sent as null.
		Answers.LogPurchase (price, "JPY", null, productName
			, null, null, null);
    }

    /// <summary>
    /// リテンション情報の送信
    /// </summary>
    public static void Retention(string name, Dictionary<string, object> opt = null)
    {
		Answers.LogCustom (name, opt);
    }
}
