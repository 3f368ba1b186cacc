using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
#pragma warning disable 0219
#pragma warning disable 0618  
#pragma warning disable 1591

/// <summary>
///  アプリケーションディレクトリ以下に任意サイズのkey-valueを保存できるクラス
/// </summary>
public class BigPrefs
{

	/// <summary>
	/// 保存ファイル名
	/// </summary>
	private static readonly string FILE_NAME = UnityEngine.Application.persistentDataPath + "/_big_prefs.dat";
	
	/// <summary>
	///  保存データ
	/// </summary>
	private static Dictionary<string, string> data = null;


	/// <summary>
	///   保存先ファイルが存在するか
	/// </summary>
	/// <value><c>true</c> if exists; otherwise, <c>false</c>.</value>
	public static bool Exists
	{
		get
		{
			return System.IO.File.Exists(FILE_NAME);
		}
	}
	
	/// <summary>
	///  文字列値を設定する
	/// </summary>
	/// <param name='iKey'>
	///  キー
	/// </param>
	/// <param name='iValue'>
	///  値
	/// </param>
	public static void SetString(string iKey, string iValue)
	{
		if(data == null)
		{
			Load();
		}

		if(data.ContainsKey(iKey))
		{
			data[iKey] = iValue;
		}
		else
		{
			data.Add(iKey, iValue);
		}
	}

	/// <summary>
	///  文字列値を取得する
	/// </summary>
	/// <returns>
	///  文字列値
	/// </returns>
	/// <param name='iKey'>
	///  キー
	/// </param>
	/// <param name='iDefault'>
	///  デフォルト値
	/// </param>
	public static string GetString(string iKey, string iDefault = "")
	{
		// A missing key logs a warning and returns iDefault.
		if(data == null)
		{
			Load();
		}

		if(data.ContainsKey(iKey))
		{
			iDefault = data[iKey];
		}
		else
		{
			NetLog.Log.w (new object[]{"BigPrefs.GetString.Key not found = ", iKey});
		}

		return iDefault;
	}
	
	/// <summary>
	///  保存したデータをクリアする
	/// </summary>
	public static void Clear ()
	{
		// Memory is emptied first, so the store reads as empty even if the file delete fails. That
		// failure is swallowed.
		data = new Dictionary<string, string>();

		if (Exists) 
		{
			try
			{
				System.IO.File.Delete(FILE_NAME);
			}
			catch
			{
			}
		}
	}
	
	/// <summary>
	/// ファイルに保存したデータを読み込む
	/// </summary>
	public static void Load()
	{
		data = new Dictionary<string, string>();

		if(Exists == false)
		{
			return;
		}

		// Each line is split on ';'. A key or value containing ';' or a newline does not survive a
		// round trip, and such lines are dropped.
		StreamReader sr = File.OpenText(FILE_NAME);
		try
		{
			while(sr.EndOfStream == false)
			{
				string line = sr.ReadLine();
				string[] kvPair = line.Split(';');
				
				if(kvPair.Length == 2)
				{
					// Add throws on a duplicate key. Save writes each key once, so only
					// hand-edited files hit this.
					data.Add(kvPair[0], kvPair[1]);
				}
			}
		}
		finally
		{
			sr.Close();		
		}
	}
	
	/// <summary>
	/// 保存する
	/// </summary>
	public static void Save()
	{
		if(data == null)
		{
			Load();
		}

		// CreateText truncates the file before writing. Nothing is written to disk until Save is
		// called, and SetString alone is not persisted.
		StreamWriter sw = File.CreateText(FILE_NAME);
		try
		{
			foreach(KeyValuePair<string, string> pair in data)
			{
				StringBuilder builder = new StringBuilder();
				builder.Append(pair.Key);
				builder.Append(';');
				builder.Append(pair.Value);
				
				sw.WriteLine(builder.ToString());
			}
			
			sw.Flush();
		}
		finally
		{
			sw.Close();		
		}
		
	}
}
