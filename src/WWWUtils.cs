using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Text;

public partial class WWWUtils
{
    /// <summary>
    /// WaitLoad compares processing with this value and waits only while processing is above it.
    /// </summary>
    private const int MAX_PROCESSING = 16;          // URLの最大同時ロード数
    /// <summary>
    /// In milliseconds; WaitLoad converts it to ticks, so a download gets 60 s before it counts as
    /// a timeout.
    /// </summary>
    private const long MAX_WAIT_TIME = 60000;       // ロードの最大待ち時間(これを超えたらタイムアウト)
    private static string cacheDir;
    private static string facebookIconCacheDir;

    public delegate void OnCached(string url, bool success, string error);
    public static List<string> LoadingUrlList = new List<string>();
    /// <summary>
    /// Splits a cache name into its entry part and its expiry; UrlToFilename leaves this character
    /// unchanged.
    /// </summary>
    private static string EXP_SEP = "@";
    /// <summary>
    /// Shared by all WaitLoad coroutines in arrival order; a caller proceeds only while its URL is
    /// at the head.
    /// </summary>
    private static List<string> waitUrls = new List<string>();
    /// <summary>
    /// Result per wait id. Written from the download thread, so every access takes its lock.
    /// </summary>
    private static Dictionary<string, bool> successes = new Dictionary<string, bool>();
    private static int processing = 0;

    // ファイル削除
    private static void RemoveFile(string iPath)
    {
        File.Delete(iPath);
    }

    // ロードするURL。GetFiledWWWは渡されたURLからファイル名を作るので、同じファイル名になるよう変えずに返す
    private static string CreateUrl(string iUrl)
    {
        return iUrl;
    }

    // 書き込み中などで他から排他的に開けない間はtrue
    private static bool IsFileLocked(FileInfo iFile)
    {
        // A missing file also raises an IOException here and counts as locked, which is why
        // WaitLoad checks Exists first. Other exception types propagate to the caller.
        try
        {
            using (FileStream stream = iFile.Open(FileMode.Open, FileAccess.Read, FileShare.None))
            {
            }
        }
        catch (IOException)
        {
            return true;
        }
        return false;
    }

    // 初期化
    public static void Initialize()
    {
        // キャッシュディレクトリ名。フルパスにしないと絶対ダメ
        cacheDir = Application.persistentDataPath + "/cache/";

        // キャッシュディレクトリがなかったら作る
        if (!Directory.Exists(cacheDir))
        {
            Directory.CreateDirectory(cacheDir);
        }


        // /fb/ キャッシュディレクトリ名。フルパスにしないと絶対ダメ
        facebookIconCacheDir = Application.persistentDataPath + "/cache/fb/";

        // キャッシュディレクトリがなかったら作る
        if (!Directory.Exists(facebookIconCacheDir))
        {
            Directory.CreateDirectory(facebookIconCacheDir);
        }
    }

    // キャッシュフォルダを返す
    public static string GetCacheDir()
    {
        return cacheDir;
    }

    // Facebookのキャッシュフォルダを返す
    public static string GetFacebookIconCacheDir()
    {
        return facebookIconCacheDir;
    }

    // URLからファイル名に変換する
    public static string UrlToFilename(string iUrl)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(iUrl);
        // スキームはファイル名に使えないので跳ねる
        sb = sb.Replace("http://", string.Empty)
            .Replace("https://", string.Empty)
                .Replace(':', '_')
                .Replace('/', '_')
                .Replace('\\', '_')
                .Replace('.', '_')
                .Replace('?', '_')
                .Replace('=', '_')
                .Replace('%', '_')
                .Replace('&', '_');
        sb.Insert(0, GetCacheDir());
        return sb.ToString();
    }

    // urlからどの期限切れバージョンか分かる直近のバージョンまでのフルパス一覧を返す
    public static List<string> UrlToPrevFilenameList(string iUrl)
    {
        // Reads the third-from-last underscore-separated segment as a version number, so int.Parse
        // throws for names not shaped that way. For each version from 1 up to one below it, that
        // segment is replaced and the name is rebuilt with underscores.
        string filename = UrlToFilename(iUrl);
        List<string> ret = new List<string>();
        string[] strs = filename.Split(new char[] { '_' });
        int ver = int.Parse(strs[strs.Length - 3]) - 1;
        for (int i = 1; i <= ver; ++i)
        {
            strs[strs.Length - 3] = i.ToString();
            string s = string.Empty;
            for (int j = 0; j < strs.Length; j++)
            {
                s += strs[j];
                if (j != strs.Length - 1)
                {
                    s += "_";
                }
                ret.Add(s);
            }
        }
        return ret;
    }

    /// <summary>
    /// Cuts the cache name at the first "@"; a name ending img_png@500 comes back ending img_png.
    /// </summary>
    public static string UrlToFilenameWithoutExpire(string iUrl)
    {
        string filename = UrlToFilename(iUrl);
        int index = filename.IndexOf(EXP_SEP);
        if (index > -1)
        {
            filename = filename.Substring(0, index);
        }
        return filename;
    }

    /// <summary>
    /// Prefers the exact cache name. When that file is missing and the name carries an expiry, any
    /// cached version with the same entry part is used instead. If none exists, the WWW still
    /// points at the computed path.
    /// </summary>
    public static WWW GetFiledWWW(string iUrl)
    {
        string filename = WWWUtils.UrlToFilename(iUrl);
        if (File.Exists(filename))
        {
            return new WWW("file://" + filename);
        }
        // コードが汚くて申し訳ない、、

        int index = filename.IndexOf(WWWUtils.EXP_SEP);
        if (index > -1)
        {
            filename = GetFileFromDirectory(filename, index);
        }
        return new WWW("file://" + filename);
    }

    public static string GetWaitId()
    {
        return System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Returns false for an unknown id. By default the entry is removed, so a second call for the
    /// same id also returns false.
    /// </summary>
    public static bool GetSuccess(string iId, bool iNeedRemove = true)
    {
        bool success = false;
        lock (successes)
        {
            if (successes.TryGetValue(iId, out success))
            {
                if (iNeedRemove)
                {
                    successes.Remove(iId);
                }
            }
        }

        return success;
    }

    /// <summary>
    /// 指定したURLのデータがロードできるチェックし、ロード完了するまで待機する。
    /// 同時にロードできる数には制限があるので、上限を超えたら使用できる状態になるまで待機する。
    /// WWWのコンストラクタはメインスレッドからと決まっているようなので、yieldを使用してる
    /// </summary>
    /// <param name="iUrl">URL.</param>
    public static IEnumerator WaitLoad(string iUrl, string iId)
    {
        string url = CreateUrl(iUrl);
        // Every call joins the queue, and the finally block below removes the first matching entry
        // when the coroutine completes, including after an early yield break.
        waitUrls.Add(url);

        try
        {
            // 前のが終わるのを待つ
            while (waitUrls.IndexOf(url) > 0)
            {
                // IndexOf finds the first entry for this URL, so callers go in call order. A
                // second caller for a URL already at the head is not held back.
                yield return null;
            }

            // 最大同時処理数を超えたら使用できる空きができるまで待機
            FileInfo file;
            int filesSize = 0;
            for (filesSize = 0; processing > MAX_PROCESSING; ++filesSize)
            {
                // Each round waits longer: 3000000 / 30 is 100000 ticks, or 10 ms, times the round
                // number. Round 0 checks once and round 3 waits up to 30 ms, until processing
                // drops to MAX_PROCESSING or below.
                long limit = DateTime.Now.Ticks + 3000000 / 30 * filesSize;
                while (DateTime.Now.Ticks < limit && processing > MAX_PROCESSING)
                {
                    // インクリメントし終わるまで待機
                    yield return null;
                }
            }

            // Decremented again just before CreateCache, or just before an early yield break.
            processing++;

            // ファイルがあるかチェック
            string filename = UrlToFilename(url);

            // ファイル名に有効期限が付いているか判定
            // ファイルがない場合はDL処理。期限切れの場合は期限切れのファイル群を削除してDLし直す。
            bool isExpired = false;
            // The suffix after "@" must parse as a long; otherwise the name is used as is. The
            // cached version is found by prefix. If its expiry has passed and differs from the
            // requested one, all versions of the entry are deleted. If it is still valid, its name
            // replaces the computed one.
            int index = filename.IndexOf(EXP_SEP);
            if (index > -1)
            {
                string exp = filename.Substring(index + 1);
                long expires;
                if (long.TryParse(exp, out expires))
                {
                    // 期限取得
                    // 有効期限が無い場合は0とする
                    long limitTime = 0;
                    // Endpointで期限切れファイルがワイルドカードで残っていて、直近にダウンロードしたファイルが直接必要とは限らない。
                    // 有効期限を現在の物と合わせるためファイルディレクトリから探索する。
                    string newFilename = GetFileFromDirectory(filename, index);
                    index = newFilename.IndexOf(EXP_SEP);
                    if (index > -1)
                    {
                        exp = newFilename.Substring(index + 1);
                        long.TryParse(exp, out limitTime);
                    }
                    if (limitTime < APIBase.GetEpochMills())
                    {
                        isExpired = true;
                        if (expires != limitTime)
                        {
                            DeleteFilesByFilename(filename);
                        }
                    }
                    else
                    {
                        filename = newFilename;
                    }
                }
            }
            // An unexpired file is a cache hit and ends the coroutine without downloading. An
            // expired one is deleted so it is fetched again.
            if (File.Exists(filename))
            {
                if (isExpired)
                {
                    RemoveFile(filename);
                }
                else
                {
                    processing--;
                    yield break;
                }
            }

            // ファイルの書き込み処理(ロック)は終わっていても、ファイルハンドルがまだ残っていることがあるので、
            // 使用できるまで待機
            for (; ; )
            {
                // Yields at least one frame, then loops until the file is absent, empty or can be
                // opened exclusively.
                yield return null;

                file = new FileInfo(filename);
                if (file == null || !file.Exists || file.Length == 0 || IsFileLocked(file) == false)
                {
                    break;
                }
            }

            Debug.Log("WWWUtils.WaitLoad(), create file, url = " + iUrl);
            bool success = false;
            string result = "timeout";

            // Released before the download starts, so the throttle counts only the checks above,
            // not downloads in flight.
            processing--;
            // URLをキャッシュする
            bool res = CreateCache(url, delegate(string __, bool __success, string __error)
            {
                lock (successes)
                {
                    success = __success;
                    successes[iId] = __success;
                    if (__error != null)
                    {
                        result = __error;
                    }
                }
            });
            // false means a download was started; true means CreateCache found the file already
            // cached, and no callback will come.
            if (res == false)
            {
                // キャッシュ処理が終わるまで待つ
                long limit = DateTime.Now.Ticks + MAX_WAIT_TIME * TimeSpan.TicksPerMillisecond;
                while (!success && result == "timeout")
                {
                    if (DateTime.Now.Ticks > limit)
                    {
                        break;
                    }
                    yield return null;
                }
            }

            Debug.Log("WWWUtils.WaitLoad(), successed. url = " + iUrl);
            lock (successes)
            {
                if (!success)
                {
                    Debug.LogError("WWWUtils.WaitLoad(), cache failed... url = " + iUrl + ", error = " + result);
                }
                else
                {
                    successes[iId] = true;
                }
            }
        }
        finally
        {
            // 待機中URLリストから削除
            if (waitUrls.IndexOf(url) > -1)
            {
                waitUrls.Remove(url);
            }
        }
    }

    // URLのファイル削除
    public static void DeleteFiles(string iUrl)
    {
        string filename = UrlToFilename(iUrl);
        DeleteFilesByFilename(filename);
    }

    // キャッシュファイルを1ファイルだけ削除
    public static void DeleteFilesByFilename(string filename)
    {
        // キャッシュファイル化してるURL内に文字列で"="やそれに類するものが含まれていたら切れてしまうので、
        // "@"が最初に表れるとこで切る
        string file = filename.Substring(filename.LastIndexOf("/") + 1);
        // With an "@", the search pattern becomes the entry part plus "*", so every expiry version
        // matches; without it, only the exact name matches. Failures on single files are ignored,
        // and the exact path is removed last if it still exists.
        int index = file.IndexOf(EXP_SEP);
        if (index > -1)
        {
            file = file.Substring(0, index) + "*";
        }

        string[] files = Directory.GetFiles(GetCacheDir(), file);

        foreach (string _file in files)
        {
            try
            {
                WWWUtils.RemoveFile(_file);
            }
            catch { }
        }

        if (File.Exists(filename))
        {
            WWWUtils.RemoveFile(filename);
        }
    }

    /// <summary>
    /// 指定したURLのデータをロードして、キャッシュファイルを作る
    /// </summary>
    /// <returns>キャッシュファイルが既にあればtrue</returns>
    /// <param name="iUrl">URL.</param>
    public static bool CreateCache(string iUrl, OnCached onCached)
    {
        // Unlike WaitLoad, a found version whose expiry equals the requested one also counts as
        // expired. That file is deleted and downloaded again.
        string url = iUrl;
        string filename = UrlToFilename(iUrl);
        // Computed from the URL before filename may be replaced. The completion handler uses it to
        // delete older versions after a successful download.
        List<string> prevFilenameList = UrlToPrevFilenameList(iUrl);
        bool isExpired = false;
        // 期限切れの場合ファイル名は拡張子部分しか変わらないため、DL開始前に同一ディレクトリに期限切れのファイルが残っていることを防ぐ
        int index = filename.IndexOf(EXP_SEP);
        if (index > -1)
        {
            string exp = filename.Substring(index + 1);
            long expires;
            if (long.TryParse(exp, out expires))
            {
                // 期限取得
                // 有効期限が無い場合は0とする
                long limitTime = 0;
                // Endpointで期限切れファイルがワイルドカードで残っていて、直近にダウンロードしたファイルが直接必要とは限らない。
                // 有効期限を現在の物と合わせるためファイルディレクトリから探索する。
                string newFilename = GetFileFromDirectory(filename, index);
                index = newFilename.IndexOf(EXP_SEP);
                if (index > -1)
                {
                    exp = newFilename.Substring(index + 1);
                    long.TryParse(exp, out limitTime);
                }
                if (expires == limitTime || limitTime < APIBase.GetEpochMills())
                {
                    isExpired = true;
                    if (expires != limitTime)
                    {
                        // 拡張子で期間切れを判断していたがファイル名に署名化でき可読性を損ねないように修正
                        DeleteFilesByFilename(filename);
                    }
                }
                else
                {
                    // 次のキャッシュファイル用にファイル名変更
                    filename = newFilename;
                }
            }
        }
        if (File.Exists(filename))
        {
            if (isExpired)
            {
                RemoveFile(filename);
            }
            else
            {
                return true;
            }
        }

        // The handler runs when the async download ends. On error or cancel, the partial file is
        // deleted and onCached gets false. On success, older versions other than the new file are
        // deleted and onCached gets true, with any delete errors appended to the message.
        WebClient webClient = new WebClient();
        webClient.DownloadFileCompleted += delegate(object sender, AsyncCompletedEventArgs e)
        {
            bool remove = false;
            string result = string.Empty;
            if (e.Error != null)
            {
                result = "error: " + e.Error.Message;
                if (e.Error.StackTrace != null)
                {
                    result += ", stacktrace = " + e.Error.StackTrace.ToString();
                }
            }
            else if (e.Cancelled == true)
            {
                result = "canceled";
            }
            else
            {
                result = "success";
                for (int i = 0; i < prevFilenameList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(prevFilenameList[i]) && prevFilenameList[i] != filename && File.Exists(prevFilenameList[i]))
                    {
                        try
                        {
                            RemoveFile(prevFilenameList[i]);
                        }
                        catch (Exception ex)
                        {
                            result += ", previous file delete error. " + ex.Message;
                        }
                    }
                }
                remove = true;
            }
            if (!remove)
            {
                if (File.Exists(filename))
                {
                    RemoveFile(filename);
                    result += ", File deleted. filename = " + filename;
                }
            }

            onCached(iUrl, remove, result);
        };
        webClient.DownloadFileAsync(new Uri(url), filename);
        return false;
    }

    /// <summary>
    /// Returns the full path of the first file Directory.GetFiles lists for the part before index
    /// plus "*", or filename unchanged when nothing matches.
    /// </summary>
    public static string GetFileFromDirectory(string filename, int index)
    {
        string[] files = Directory.GetFiles(GetCacheDir(), filename.Substring(0, index) + "*");
        if (files.Length > 0)
        {
            filename = files[0];
        }
        return filename;
    }

    /// <summary>
    /// キャッシュフォルダ内の不要ファイルを全て削除する
    /// </summary>
    public static void ClearCache()
    {
        // GetFiles lists only files, so the fb subfolder and its icons survive; ClearFbCache
        // empties that folder.
        string[] files = Directory.GetFiles(GetCacheDir());
        foreach (string file in files)
        {
            RemoveFile(file);
        }
    }

    /// <summary>
    /// キャッシュフォルダ内の不要ファイルを全て削除する
    /// </summary>
    public static void ClearFbCache()
    {
        string[] files = Directory.GetFiles(GetFacebookIconCacheDir());
        foreach (string file in files)
        {
            RemoveFile(file);
        }
    }
}
