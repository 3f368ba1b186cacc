/*
 * Loads clips from Resources into one shared dictionary keyed by name. It plays them through a
 * looping BGM source, a rotating set of SE sources and a rotating pair of voice sources. Awake
 * sets the static Instance, creates the sources and preloads the title clips. Initialize then
 * starts a coroutine that loads the rest over many frames, reports progress to Title and finally
 * hands control to GameManager. A per-character voice becomes a "name-character" key looked up in
 * the same dictionary, so it plays only once loaded. Player preferences set BGM volume and gate SE
 * and voice playback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// The load coroutine calls Title.Instance.AddStep(1) twenty times, the same count as this
    /// value.
    /// </summary>
    public const int INITIALIZE_COUNT = 20;

    /// <summary>
    /// Minimum gap, in seconds of scaled game time, between two voices played by PlayLevelUpVoice.
    /// </summary>
    private const float LEVELUP_VOICE_MININTERVAL = 0.2f;

    #region BGM ファイル名

    /// <summary>
    /// BGM.
    /// </summary>
    public const string BGM_MAIN = "BGM22"; //ゲーム中

	public const string BGM_TITLE = "BGM21"; //タイトル
	public const string BATTLE_BGMHEAD = "BGM-BATTLE-";
	public const string BOSS_BGMHEAD = "BGM-BOSS-";
    public const int BGM_BATTLE_NORMAL_DEFAULT = 1;
    public const int BGM_BATTLE_EVENT_DEFAULT = 2;
    public const int BGM_BATTLE_SPECIAL_DEFAULT = 3;
    public const int BGM_BATTLE_CHALLENGE_DEFAULT = 3;
    public const int BGM_BOSS_NORMAL_DEFAULT = 1;
    public const int BGM_BOSS_EVENT_DEFAULT = 2;
    public const int BGM_BOSS_SPECIAL_DEFAULT = 3;
    public const int BGM_BOSS_CHALLENGE_DEFAULT = 3;
    public const string BGM_SCENARIO_COMMON = "COMMON";
    public const string BGM_SCENARIO_SCHOOL = "SCHOOL";
    public const string BGM_SCENARIO_ALGOL = "ALGOL";
    public const string BGM_FEVER = "FEVER";
    public const string BGM_RESULT_WIN = "BGM17";
    public const string BGM_RESULT_LOSE = "BGM18";
    /// <summary>
    /// ジングル.
    /// </summary>
    public const string JINGLE_TITLE1 = "JINGLE01_1";
    public const string JINGLE_TITLE2 = "JINGLE01_2";
    public const string JINGLE_TITLE3 = "JINGLE01_3";
    public const string JINGLE_BOSSWARNING = "JINGLE02"; //ボス来る
    public const string JINGLE_GAMECLEAR = "JINGLE03";
    public const string JINGLE_GAMEOVER = "JINGLE04";
    public const string JINGLE_GOTPRESENT = "JINGLE05"; //アイテムゲット
    public const string JINGLE_GACHA1 = "JINGLE06_1"; //ガチャ☆☆
    public const string JINGLE_GACHA2 = "JINGLE06_2"; //ガチャ☆☆☆
    public const string JINGLE_GACHA3 = "JINGLE06_3"; //ガチャ☆☆☆☆
    public const string JINGLE_GACHA4 = "JINGLE06_4"; //ガチャ☆☆☆☆
    public const string JINGLE_GACHA5 = "JINGLE06_5"; //ガチャ☆☆☆☆☆
    public const string JINGLE_GACHA6 = "JINGLE06_6"; //ガチャ☆☆☆☆☆
    /// <summary>
    /// SE（共通）.
    /// </summary>
    public const string SE_BUTTON_OK = "SE01";
    public const string SE_BUTTON_NG = "SE02";
    public const string SE_BUTTON_SELECT = "SE03"; //ターゲット選択
    public const string SE_HEALSTAMINA = "SE04"; //回復
    public const string SE_SELECTBLOCK = "SE05"; //ブロック接続
    public const string SE_UNSELECTBLOCK = "SE06"; //ブロック切断
    /// <summary>
    /// Prefix only: the coroutine loads SE07_1 through SE07_16 by appending 1 to 16, not this bare
    /// name.
    /// </summary>
    public const string SE_REMOVEBLOCK = "SE07_"; //削除
    public const string SE_DAMAGE = "SE08"; //敵被ダメ
    public const string SE_HEALHP = "SE09"; //与回復
    public const string SE_GETDOWN = "SE_GETDOWN"; //防御力ダウン
    public const string SE_GETDOWNG = "SE_GETDOWNG"; //ステータスダウン（防御力以外）
    public const string SE_AROUNDGAS = "SE10"; //四隅ブロック変換
    public const string SE_USESP = "SE11";
    public const string SE_DESTROY_WOOD = "SE17"; //木盾削除
    public const string SE_DESTROY_ICE = "SE18"; //氷盾削除
    public const string SE_DESTROY_SPLIT = "SE19"; //分身削除
    public const string SE_RESIST_SHIELD = "SE20"; //腹パン
    public const string SE_BROKEN_SHIELD = "SE21"; //盾削除
    public const string SE_BUFFED = "SE22"; //強化成功(状態異常でuseCurse用)
    public const string SE_RESIST_BUFF = "SE23"; //強化防御
    public const string SE_SHICK_POISON = "SE24"; //毒沼柵
    public const string SE_SHICK_PALALYZE = "SE25"; //麻痺沼柵
    public const string SE_SHICK_SLEEP = "SE26"; //睡眠沼柵
    public const string SE_SHICK_FORGOT = "SE27"; //混乱沼柵(幻惑？)
    public const string SE_DESTROY_CHAIN = "SE28"; //沼柵削除
    public const string SE_CALL = "SE29"; //援軍召喚
    public const string SE_SCREAM = "SE30"; //援軍包囲
    public const string SE_ENEMYATTACK = "SE32"; //敵攻撃予告
    public const string SE_WINDOWCLOSE = "SE33"; //敵出現
    public const string SE_RESCUEUFO = "SE37"; //人質UFO
    public const string SE_CHANGECOLOR = "SE39"; //スーパーガス着弾
    public const string SE_SUPERGAS = "SE40"; //スーパーガス覚醒
    public const string SE_BREAKER = "SE41"; //ブレイカー
    public const string SE_ATTACKONE = "SE42"; //単体攻撃
    public const string SE_ATTACKALL = "SE43"; //必ず当たる攻撃

    public const string SE_PIRON = "SE_PIRON"; //シモベゲットピロリーン
    public const string SE_SWING = "SE_SWING"; //テトリミノ切り替え
    public const string SE_COLLECTSKILL0 = "SE_COLLECTSKILL0"; //業ブロック（パーツ発見）
    public const string SE_COLLECTSKILL1 = "SE_COLLECTSKILL1"; //業ブロック解除（アイテム発見）
    public const string SE_SKILL_SPAWN = "SE_SKILL_SPAWN"; //能力宝箱出現
    public const string SE_SKILL_USE = "SE_SKILL_USE"; //能力解放
    public const string SE_TIPS_SHOW = "SE_TIPS_SHOW"; //TIPS表示
    public const string SE_TIPS_HIDE = "SE_TIPS_HIDE"; //TIPS消去
    public const string SE_SPCHARGED = "SE_SPCHARGED"; //SPフル充電
    public const string SE_BOUND3 = "SE_BOUND3"; //超ジャンプ
    public const string SE_CONSUME = "SE_CONSUME"; //アイテム消費
    public const string SE_GOTCHEST = "SE_GOTCHEST"; //宝箱ゲット
    public const string SE_KILL = "SE_KILL"; //シモベ消滅
    public const string SE_OPENCHEST = "SE_OPENCHEST"; //宝箱オープン
    public const string SE_GOTFEVER = "SE_GOTFEVER"; //フィーバー突入

    public const string SE_BIGBOMB = "SE_BIGBOMB"; //アイテム爆弾 big
    public const string SE_DARKBOMB = "SE_DARKBOMB"; //アイテム爆弾 闇 灰
    public const string SE_BOMB = "SE_BOMB"; //アイテム爆弾
    public const string SE_LASER = "SE_LASER"; //アイテムレーザー

    public const string SE_DAPPI = "SE_DAPPI";
    public const string SE_GACHA0 = "SE_GACHA0";
    public const string SE_GACHA1 = "SE_GACHA1";
    public const string SE_GACHA2_0 = "SE_GACHA2_0";
    public const string SE_GACHA2_1 = "SE_GACHA2_1";
    public const string SE_GACHA2_2 = "SE_GACHA2_2";
    public const string SE_GACHA2_3 = "SE_GACHA2_3";
    public const string SE_REINFORCE = "SE_REINFORCE"; 
    public const string SE_USEEXP = "SE_USEEXP";
    public const string SE_GOTITEM1 = "SE_GOTITEM1"; //アイテムゲット
    public const string SE_GOTITEM2 = "SE_GOTITEM2"; //まとめてアイテムゲット

    /// <summary>
    /// Voice.
    /// </summary>
    public const string VOICE_BOSS1 = "voice-boss1";
    public const string VOICE_BOSS2 = "voice-boss2";
    public const string VOICE_FEVER = "voice-fever"; //フィーバー世界救うよ
    public const string VOICE_GAMESTART = "voice-gamestart";
    public const string VOICE_GAMECLEAR = "voice-gameclear";
    public const string VOICE_GAMEOVER = "voice-gameover";
    public const string VOICE_YOKOKU = "voice-yokoku-yz";
    #endregion

    #region Voice 4人版

    /// <summary>
    /// One voice line shared by several characters. Name is the line's base key, and each
    /// character's clip is stored under Name + "-" + the enum name, such as voice-title-em.
    /// </summary>
    public class VOICE4CHARACTER
    {
        public string Name;
        public static Dictionary<string, AudioClip> AudioClips;

        /// <summary>
        /// Loads each listed character's clip from Resources/Sounds into the outer audioClips
        /// dictionary, so it must run after Awake has created that dictionary. Characters with no
        /// clip file are skipped.
        /// </summary>
        public VOICE4CHARACTER(string iName, List<CHARACTER> iCharacters)
        {
            Name = iName;
            AudioClips = new Dictionary<string, AudioClip>();
            for (int i = 0; i < iCharacters.Count; i++)
            {
                string key = Name + "-" + iCharacters[i].ToString();
                // Dictionary.Add throws on a duplicate key, so keys already cached are skipped.
                if (!audioClips.ContainsKey(key))
                {
                    AudioClip obj = Resources.Load("Sounds/" + key, typeof(AudioClip)) as AudioClip;
                    if (obj != null)
                    {
                        audioClips.Add(key, obj);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same key as the constructor and sends it to the shared PlayVoice at default
        /// volume. A character whose clip was not loaded plays nothing there.
        /// </summary>
        public void PlayVoice(string iName, CHARACTER iCharacter)
        {
            string key = Name + "-" + iCharacter.ToString();
            Instance.PlayVoice(key, DEFAULT_VOICE_VOLUME);
        }
    }

    /// <summary>
    /// Members are used through int casts. Deck charId values map onto them by position, and
    /// PlaySounds picks the first four with Random.Range(0, 4), so reordering members changes which
    /// voice plays.
    /// </summary>
    public enum CHARACTER
    {
        em, //エマ
        cr, //ちえり
        er, //えりか
        mr, //まりな
        rl, //りあら
        yz, //ヤズン
        rv, //ルヴァー
        fi, //フィオ
        al, //アラシ
    }

    public const string VOICE4_CLEARMISSION = "voice-clearmission"; //単体
    public const string VOICE4_COMBO0 = "voice-combo0"; //複数
    public const string VOICE4_COMBO1 = "voice-combo1";
    public const string VOICE4_COMBO2 = "voice-combo2";
    public const string VOICE4_COMBO3 = "voice-combo3";
    public const string VOICE4_COMBO4 = "voice-combo4";
    public const string VOICE4_DAPPI = "voice-dappi"; //単体
    public const string VOICE4_GET0 = "voice-get0"; //単体
    public const string VOICE4_GET1 = "voice-get1";
    public const string VOICE4_GET2 = "voice-get2";
    public const string VOICE4_GET3 = "voice-get3";
    public const string VOICE4_SGET0 = "voice-sget0"; //複数
    public const string VOICE4_SGET1 = "voice-sget1";
    public const string VOICE4_SGET2 = "voice-sget2";
    public const string VOICE4_SGET3 = "voice-sget3";
    public const string VOICE4_GO = "voice-go"; //複数 「GOの！」とかがあるので
    public const string VOICE4_LEVELUP = "voice-levelup";
    public const string VOICE4_RANKUP = "voice-rankup";
    public const string VOICE4_REINFORCE0 = "voice-reinforce0";
    public const string VOICE4_REINFORCE1 = "voice-reinforce1";
    public const string VOICE4_REINFORCE2 = "voice-reinforce2";
    public const string VOICE4_RETRY = "voice-retry";
    public const string VOICE4_SP = "voice-sp"; //単体（ブロックヤズンでないので）
    public const string VOICE4_TITLE = "voice-title";
    public const string VOICE4_YATTA = "voice-yatta";

    /// <summary>
    /// Registry searched by Name in GetVoice4CharacterByName. Awake recreates it with the title
    /// entry, and the coroutine appends 24 more, so those voices stay silent until the coroutine
    /// reaches them.
    /// </summary>
    public static List<VOICE4CHARACTER> VOICE_4_CHARACTERS;
    #endregion

    private static SoundManager instance_;

    //現在再生中のもの
    private string CurrentBGM;
    private AudioClip CurrentAudioClip;
    /// <summary>
    /// Last requested voice name, set even when nothing plays; read back by GetCurrentVoice.
    /// </summary>
    private string CurrentVoice;

    /// <summary>
    /// Shared cache of every loaded clip, keyed by the name used to play it: BGM, SE, plain voice
    /// and name-character keys. Being static, it is replaced whenever a SoundManager wakes.
    /// </summary>
    private static Dictionary<string, AudioClip> audioClips;

    public AudioSource bgm;
    public List<AudioSource> seList;
    public List<AudioSource> voiceList;

    /// <summary>
    /// Round-robin cursors into seList and voiceList.
    /// </summary>
    int audioSEIndex = 0;
    int audioVoiceIndex = 0;

    //最後に再生完了したSE名
    private string lastPlayedSeName;
    //最後に再生完了したSEの開始時間
    private float lastPlayedSeTime = 0;

    public static SoundManager Instance
    {
        get { return instance_; }
    }

    /// <summary>
    /// Scaled-time stamp of the last level-up voice; set back to 0 by Initialize.
    /// </summary>
    private float LastPlayedLevelupVoiceTime;

    public void Enable()
    {
        // A missing preference key counts as 1, so music is on by default.
        EnableBgm(PlayerPrefs.GetInt(PlayerPrefsKey.BGM, 1) > 0 ? true : false);
    }

    /// <summary>
    /// Call after Awake and while Title.Instance exists, since the coroutine reports each step to
    /// it. Resetting the level-up stamp lets the first level-up voice play at once.
    /// </summary>
    public void Initialize()
    {
        LastPlayedLevelupVoiceTime = 0f;
        lastPlayedSeTime = Time.realtimeSinceStartup;

        StartCoroutine(loadAudioCoroutine());
    }


    void Awake()
    {
        // The most recently woken SoundManager replaces the static Instance.
        instance_ = this;

        // Four SE sources and two voice sources let that many sounds of each kind overlap. A new
        // sound cuts off whatever is still playing on the source it lands on.
        bgm = gameObject.AddComponent<AudioSource>();
        seList.Add(gameObject.AddComponent<AudioSource>());
        seList.Add(gameObject.AddComponent<AudioSource>());
        seList.Add(gameObject.AddComponent<AudioSource>());
        seList.Add(gameObject.AddComponent<AudioSource>());

        voiceList.Add(gameObject.AddComponent<AudioSource>());
        voiceList.Add(gameObject.AddComponent<AudioSource>());

        VOICE_4_CHARACTERS = new List<VOICE4CHARACTER>();

        // Only the BGM source loops; SE and voice sources play once.
        bgm.loop = true;
        audioClips = new Dictionary<string, AudioClip>();
        // 無効     
        EnableBgm(PlayerPrefs.GetInt(PlayerPrefsKey.BGM, 1) > 0 ? true : false);

        //先に必要なものだけ読み込む
        //BGM:1
        loadAudioClip(BGM_TITLE);
        //JINGLE:3
        loadAudioClip(JINGLE_TITLE1);
        loadAudioClip(JINGLE_TITLE2);
        loadAudioClip(JINGLE_TITLE3);
        //SE:3
        loadAudioClip(SE_BUTTON_OK);
        loadAudioClip(SE_BUTTON_NG);
        loadAudioClip(SE_PIRON);

        List<CHARACTER> charList;

        // The title line is registered here, not in the coroutine, so the title voice can play
        // before loading finishes. It covers all nine characters that PlaySounds.PlayTitleVoice
        // can pick.
        charList = new List<CHARACTER>() {
            CHARACTER.em, CHARACTER.cr, CHARACTER.er, 
            CHARACTER.mr, CHARACTER.yz, CHARACTER.fi,
            CHARACTER.rl, CHARACTER.rv, CHARACTER.al
        };
        //VOICE:1
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_TITLE, charList));
    }

	/// <summary>
	/// Plays only a clip already in audioClips. Null, empty or not-yet-loaded names are ignored
	/// without error.
	/// </summary>
	public void PlayBgm(string iBgm,bool iIsForce = false){
		if( string.IsNullOrEmpty(iBgm) ) {
			return;
		}
	
		if( audioClips.ContainsKey(iBgm) ){
			PlayBgm(audioClips[iBgm], iBgm, iIsForce);
		}
	}

    public void PlayBgm(AudioClip iAudioClip, string iBGMName, bool iIsForce = false)
    {
        // Requesting the current BGM again does not restart it unless iIsForce is set. StopBgm
        // clears CurrentBGM, so the same track can start again after it.
        if (CurrentBGM == iBGMName && !iIsForce)
        {
            return;
        }

        // The clip is kept so SaveBGM can restore exactly this track later.
        CurrentAudioClip = iAudioClip;
        CurrentBGM = iBGMName;
        bgm.clip = iAudioClip;
        bgm.Play();
    }

    public void StopBgm()
    {
        bgm.Stop();
        bgm.clip = null;
        CurrentBGM = string.Empty;
        CurrentAudioClip = null;
    }

    private AudioClip SavedAudioClip = null;
    private string SavedBGM;

    /// <summary>
    /// Overwrites any earlier snapshot. Saving while nothing plays stores null, which makes
    /// PlaySavedBGM do nothing.
    /// </summary>
    public void SaveBGM()
    {
        SavedAudioClip = CurrentAudioClip;
        SavedBGM = CurrentBGM;
    }

    public void PlaySavedBGM()
    {
        // The saved track restarts from the beginning, not from its old position. It is played
        // without force, so it does not restart if it is still current. Clearing the snapshot
        // makes a second call do nothing.
        if (SavedAudioClip != null)
        {
            PlayBgm(SavedAudioClip, SavedBGM);
            SavedAudioClip = null;
            SavedBGM = string.Empty;
        }
    }

    public string GetCurrentBGM()
    {
        return CurrentBGM;
    }

    /// <summary>
    /// Plays a loaded SE at volume 0.5 unless the SE preference is 0 or below. Unknown names, and
    /// calls made before Awake creates audioClips, play nothing.
    /// </summary>
    public void PlaySe(string iSe)
    {
        // 無効
        if (PlayerPrefs.GetInt(PlayerPrefsKey.SE, 1) <= 0)
        {
            return;
        }

        AudioSource se = null;
        if (null != audioClips)
        {
            // When the same SE repeats within 0.1 s, the cursor stays put. The clip is then
            // replayed on the same source, restarting it instead of stacking another copy.
            if (audioClips.ContainsKey(iSe))
            {
                // seが被っているのと、前回から0.1秒以内に再生していた場合は再生をスキップする
                if (iSe == lastPlayedSeName
                    && Time.realtimeSinceStartup - lastPlayedSeTime < 0.1f)
                {
                    // ここで再生しない処理をしてしまうとBGMとボイスもまきぞえにされる
                }
                else
                {
                    // The cursor starts at 0 and advances before use, so four sources are used in
                    // the order 1, 2, 3, 0, 1 and so on.
                    audioSEIndex++;
                }

                if (audioSEIndex >= seList.Count)
                {
                    audioSEIndex = 0;
                }

                se = seList[audioSEIndex];
                // Name and time are recorded on every play, repeats included. A run of the same SE
                // spaced under 0.1 s apart therefore stays on one source throughout.
                lastPlayedSeName = iSe;
                //開始時間を記録する（同じSEが鳴ったとき、前回がかぶらないように直ちに鳴らす）
                //だがやっぱりこの処理はSE再生をスキップしてない気がする。
                lastPlayedSeTime = Time.realtimeSinceStartup;
                // Setting volume on each play also undoes StopSe's muting for this source.
                se.volume = 0.5f;
                se.clip = audioClips[iSe];
                se.Play();
            }
        }
    }

    private const float DEFAULT_VOICE_VOLUME = 1.2f;

    /// <summary>
    /// Voices use the SE preference as their on/off switch. CurrentVoice is recorded even when the
    /// clip is not loaded and nothing plays.
    /// </summary>
    public void PlayVoice(string iVoice, float volume = DEFAULT_VOICE_VOLUME)
    {
        // 無効
        if (PlayerPrefs.GetInt(PlayerPrefsKey.SE, 1) <= 0)
        {
            return;
        }

        AudioSource voice = null;
        CurrentVoice = iVoice;
        if (null != audioClips)
        {
            if (audioClips.ContainsKey(iVoice))
            {
                // Unlike PlaySe, the cursor is read before it advances. The two sources are used
                // in the order 0, 1, 0, and a third voice cuts off the first if it is still
                // playing.
                voice = voiceList[audioVoiceIndex];
                audioVoiceIndex++;

                if (audioVoiceIndex >= voiceList.Count)
                {
                    audioVoiceIndex = 0;
                }

                voice.volume = volume;
                voice.clip = audioClips[iVoice];

                voice.Play();
            }
        }
    }

    /// <summary>
    /// Plays iVoice for the character at ShimobeManager's current index in the default deck. Does
    /// nothing when ShimobeManager.Instance is null.
    /// </summary>
    public void PlayCurrentCharacterVoice(string iVoice)
    {
        if (ShimobeManager.Instance != null)
        {
            int currentIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
            MyStatus.DeckData deck = MyStatus.status.GetDeck(); //デフォルトデッキ。
            CHARACTER iCharacter = (CHARACTER)deck.charList[currentIndex].charId;
            PlayVoice(iVoice, iCharacter);
        }
    }

    /// <summary>
    /// Uses the first deck character; an empty deck plays nothing. charId is cast straight to
    /// CHARACTER, so id 0 means em and id 4 means rl.
    /// </summary>
    public void PlayTopCharacterVoice(string iVoice)
    {
        MyStatus.DeckData deck = MyStatus.status.GetDeck(); //デフォルトデッキ。
        if (deck.charList.Count > 0)
        {
            int cid = deck.charList[0].charId;
            PlayVoice(iVoice, (CHARACTER)cid);
        }
    }

    /// <summary>
    /// Resolves a base voice name to its registry entry, which then builds the name-character key.
    /// Names not yet registered are ignored.
    /// </summary>
    public void PlayVoice( string iVoice, CHARACTER iCharacter )
    {
        VOICE4CHARACTER v4c = GetVoice4CharacterByName(iVoice);
        if (v4c != null)
        {
            v4c.PlayVoice(iVoice, iCharacter);
        }
    }

    /// <summary>
    /// Linear search that returns the first entry with that Name, or null.
    /// </summary>
    private VOICE4CHARACTER GetVoice4CharacterByName( string iName )
    {
        for (int i = 0; i < VOICE_4_CHARACTERS.Count; i++)
        {
            if (VOICE_4_CHARACTERS[i].Name == iName)
            {
                return VOICE_4_CHARACTERS[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Loads "Sounds/" plus the name once and caches it. A missing resource is not cached, so a
    /// later call tries the load again.
    /// </summary>
    public void loadAudioClip(string iBGM)
    {
        if (!audioClips.ContainsKey(iBGM))
        {
            AudioClip obj = Resources.Load("Sounds/" + iBGM, typeof(AudioClip)) as AudioClip;
            if (obj != null)
            {
                audioClips.Add(iBGM, obj);
            }
        }
    }

    // BGM Enabed/Disable Set.
    public void EnableBgm(bool flag)
    {
        // Mutes by volume only: the track keeps playing and CurrentBGM is unchanged, so turning
        // music back on resumes mid-track.
        if (bgm != null)
        {
            if (flag)
            {
                //前は1だったけど、安定化のため
                bgm.volume = 0.5f;
            }
            else
            {
                bgm.volume = 0.0f;
            }
        }
    }


    public string GetCurrentVoice()
    {
        return CurrentVoice;
    }

    public void StopSe()
    {
        // Silences every SE source without stopping it. The next PlaySe on a source sets its
        // volume back to 0.5.
        for (int i = 0; i < seList.Count; i++)
        {
            seList[i].volume = 0f;
        }
    }

    public void PlayLevelUpVoice()
    {
        // Time.time follows the time scale, so it does not advance while the scale is 0. With the
        // 0.2 s gap, calls at 1.0, 1.1 and 1.25 play only at 1.0 and 1.25.
        if (Time.time - LastPlayedLevelupVoiceTime > LEVELUP_VOICE_MININTERVAL)
        {
            LastPlayedLevelupVoiceTime = Time.time;
            PlayTopCharacterVoice(VOICE4_LEVELUP);
        }
    }

    public void PlayRandomMainVoice()
    {
        // Fifteen names, six for fi and nine for yz, chosen uniformly, so fi plays 6 times in 15.
        string[] clipVoices = new string[] {
            "voice-main0-fi","voice-main1-fi","voice-main2-fi","voice-main3-fi","voice-main4-fi","voice-main5-fi",
            "voice-main0-yz","voice-main1-yz","voice-main2-yz","voice-main3-yz","voice-main4-yz","voice-main5-yz","voice-main6-yz","voice-main7-yz","voice-main8-yz"
        };
        int randomClip = UnityEngine.Random.Range(0, clipVoices.Length);
        // The pick is loaded on first use, then cached under its name.
        if (!audioClips.ContainsKey(clipVoices[randomClip]))
        {
            AudioClip obj = Resources.Load("Sounds/" + clipVoices[randomClip], typeof(AudioClip)) as AudioClip;
            audioClips.Add(clipVoices[randomClip], obj);
        }
        Instance.PlayVoice(clipVoices[randomClip]);
    }

    /// <summary>
    /// Loads the remaining clips in batches, yielding a frame after most batches so the loading is
    /// spread over frames. It calls Title.Instance.AddStep(1) twenty times for progress. It ends by
    /// calling GameManager.Instance.DoNextInitializeStep, so the next phase starts only after every
    /// clip and voice entry is in place.
    /// </summary>
    public IEnumerator loadAudioCoroutine()
    {
        // 16
        for (int i = 1; i <= 16; ++i)
        {
            // SE_REMOVEBLOCK + i gives SE07_1 through SE07_16.
            loadAudioClip(SE_REMOVEBLOCK + i);
        }

        Title.Instance.AddStep(1);
        // yield return 0 resumes the coroutine on the next frame.
        yield return 0;

        //JINGLE:4
        loadAudioClip(JINGLE_BOSSWARNING);
        loadAudioClip(JINGLE_GAMECLEAR);
        loadAudioClip(JINGLE_GAMEOVER);
        loadAudioClip(JINGLE_GOTPRESENT);

        Title.Instance.AddStep(1);
        yield return 0;

        //JINGLE:6
        loadAudioClip(JINGLE_GACHA1);
        loadAudioClip(JINGLE_GACHA2);
        loadAudioClip(JINGLE_GACHA3);
        loadAudioClip(JINGLE_GACHA4);
        loadAudioClip(JINGLE_GACHA5);
        loadAudioClip(JINGLE_GACHA6);

        Title.Instance.AddStep(1);
        yield return 0;

        //VOICE:5
        loadAudioClip(VOICE_FEVER);
        loadAudioClip(VOICE_GAMESTART);
        loadAudioClip(VOICE_GAMECLEAR);
        loadAudioClip(VOICE_GAMEOVER);
        loadAudioClip(VOICE_YOKOKU);

        Title.Instance.AddStep(1);
        yield return 0;

        //VOICE:2
        loadAudioClip(VOICE_BOSS1);
        loadAudioClip(VOICE_BOSS2);

        //SE:2
        loadAudioClip(SE_BUTTON_SELECT);
        loadAudioClip(SE_HEALSTAMINA);

        Title.Instance.AddStep(1);
        yield return 0;

        //SE:4
        loadAudioClip(SE_SELECTBLOCK);
        loadAudioClip(SE_UNSELECTBLOCK);
        loadAudioClip(SE_DAMAGE);
        loadAudioClip(SE_HEALHP);

        Title.Instance.AddStep(1);
        yield return 0;

        //SE:10
        loadAudioClip(SE_USESP);
        loadAudioClip(SE_SWING);
        loadAudioClip(SE_AROUNDGAS);
        loadAudioClip(SE_GETDOWN);
        loadAudioClip(SE_GETDOWNG);
        loadAudioClip(SE_COLLECTSKILL0);
        loadAudioClip(SE_COLLECTSKILL1);
        loadAudioClip(SE_SKILL_SPAWN);
        loadAudioClip(SE_SKILL_USE);
        loadAudioClip(SE_TIPS_SHOW);

        Title.Instance.AddStep(1);
        yield return 0;

        //SE:12
        loadAudioClip(SE_TIPS_HIDE);
        loadAudioClip(SE_SPCHARGED);
        loadAudioClip(SE_BOUND3);
        loadAudioClip(SE_CONSUME);
        loadAudioClip(SE_GOTCHEST);
        loadAudioClip(SE_KILL);
        loadAudioClip(SE_OPENCHEST);
        loadAudioClip(SE_GOTFEVER);
        loadAudioClip(SE_BIGBOMB);
        loadAudioClip(SE_DARKBOMB);
        loadAudioClip(SE_BOMB);
        loadAudioClip(SE_LASER);

        Title.Instance.AddStep(1);
        yield return 0;

        //SE:11
        loadAudioClip(SE_DAPPI);
        loadAudioClip(SE_GACHA0);
        loadAudioClip(SE_GACHA1);
        loadAudioClip(SE_GACHA2_0);
        loadAudioClip(SE_GACHA2_1);
        loadAudioClip(SE_GACHA2_2);
        loadAudioClip(SE_GACHA2_3);
        loadAudioClip(SE_REINFORCE);
        loadAudioClip(SE_USEEXP);
        loadAudioClip(SE_GOTITEM1);
        loadAudioClip(SE_GOTITEM2);

        Title.Instance.AddStep(1);
        yield return 0;

        //SE:6
        loadAudioClip(SE_DESTROY_WOOD);
        loadAudioClip(SE_DESTROY_ICE);
        loadAudioClip(SE_DESTROY_SPLIT);
        loadAudioClip(SE_RESIST_SHIELD);
        loadAudioClip(SE_BROKEN_SHIELD);
        loadAudioClip(SE_BUFFED);

        Title.Instance.AddStep(1);
        yield return 0;

        //SE:9
        loadAudioClip(SE_RESIST_BUFF);
        loadAudioClip(SE_SHICK_POISON);
        loadAudioClip(SE_SHICK_PALALYZE);
        loadAudioClip(SE_SHICK_SLEEP);
        loadAudioClip(SE_SHICK_FORGOT);
        loadAudioClip(SE_DESTROY_CHAIN);
        loadAudioClip(SE_CALL);
        loadAudioClip(SE_SCREAM);
        loadAudioClip(SE_RESCUEUFO);

        Title.Instance.AddStep(1);
        //SE:7
        loadAudioClip(SE_CHANGECOLOR);
        loadAudioClip(SE_SUPERGAS);
        loadAudioClip(SE_BREAKER);
        loadAudioClip(SE_ATTACKONE);
        loadAudioClip(SE_ATTACKALL);
        loadAudioClip(SE_ENEMYATTACK);
        loadAudioClip(SE_WINDOWCLOSE);

        Title.Instance.AddStep(1);
        yield return 0;

        List<CHARACTER> charList;
        List<CHARACTER> charListNoYz;

        // charList holds em, cr, er and mr. charListNoYz holds those four plus yz, so lines built
        // from it also load a yz clip.
        charList = new List<CHARACTER>() { CHARACTER.em, CHARACTER.cr, CHARACTER.er , CHARACTER.mr };
        charListNoYz = new List<CHARACTER>() { 
            CHARACTER.em, CHARACTER.cr, CHARACTER.er, 
            CHARACTER.mr, CHARACTER.yz
        };

        //voice4 * 24
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_CLEARMISSION, charListNoYz));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_COMBO0, charList));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_COMBO1, charList));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_COMBO2, charList));
        yield return 0;
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_COMBO3, charList));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_COMBO4, charList));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_DAPPI, charListNoYz));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_GET0, charListNoYz));
        yield return 0;
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_GET1, charListNoYz));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_GET2, charListNoYz));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_GET3, charListNoYz));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_SGET0, charListNoYz));
        yield return 0;
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_SGET1, charListNoYz));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_SGET2, charListNoYz));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_SGET3, charListNoYz));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_GO, charList));
        yield return 0;
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_LEVELUP, charList));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_RANKUP, charList));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_REINFORCE0, charListNoYz));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_REINFORCE1, charListNoYz));
        yield return 0;
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_REINFORCE2, charListNoYz));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_RETRY, charList));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_SP, charList));
        VOICE_4_CHARACTERS.Add(new VOICE4CHARACTER(VOICE4_YATTA, charList));

        // These remaining AddStep calls load nothing. They bring the total to twenty, matching
        // INITIALIZE_COUNT, with a frame between each.
        Title.Instance.AddStep(1);
        yield return 0;

        Title.Instance.AddStep(1);
        yield return 0;

        Title.Instance.AddStep(1);
        yield return 0;

        Title.Instance.AddStep(1);
        yield return 0;

        Title.Instance.AddStep(1);

        yield return 0;

        Title.Instance.AddStep(1);
        yield return 0;

        Title.Instance.AddStep(1);
        yield return 0;

        Title.Instance.AddStep(1);
        yield return 0;

        // Reached only after every step above has run.
        GameManager.Instance.DoNextInitializeStep();
    }

}
