/*
 * Drives the in-game banner and character animations through a FIFO queue. ShowAnimation enqueues
 * a request and ShowNextAnimation starts it by firing an Animator trigger, or the boss warning for
 * WaveBossShow. The public end handlers and the boss warning's end delegate all funnel into
 * OnEndAnimation, which runs the finished item's callback and then starts the next one. Only an
 * item with a callback holds the queue, so callback-less items can be replaced by the next request
 * at once. The class also places the deck's character sprites, shows the skill panel and controls
 * the fever fireworks.
 */
using UnityEngine;
using System.Collections.Generic;


public class UFOAndIxsavel : MonoBehaviour
{
	public const string ANIMTYPE_IDLE					= "Idle";
	public const string ANIMTYPE_SHOW					= "Show";
	public const string ANIMTYPE_WAVENORMAL_SHOW		= "WaveNormalShow";
	public const string ANIMTYPE_WAVENORMAL_HIDE		= "WaveNormalHide";
	public const string ANIMTYPE_WAVEBOSS_SHOW			= "WaveBossShow";
	public const string ANIMTYPE_WAVEBOSS1				= "Boss1";
	public const string ANIMTYPE_WAVEBOSS2				= "Boss2";
	public const string ANIMTYPE_WAVEBOSS				= "Boss";
	public const string ANIMTYPE_FEVER					= "Fever";
	public const string ANIMTYPE_YOUWIN					= "YouWin";
	public const string ANIMTYPE_YOULOSE				= "YouLose";
	public const string ANIMTYPE_RETRY					= "Retry";

	private const string SKILLVIEWANIMTYPE_SHOW			= "Show";
	private const string SKILLVIEWANIMTYPE_HIDE			= "Hide";

	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one reachable here.
	/// </summary>
	public static UFOAndIxsavel Instance;

	[SerializeField] private Animator	MyAnimator;
	[SerializeField] private WarningAnimation BossWarningWarningAnimation;
	[SerializeField] private NumberSprite NumberSpriteWave;
	[SerializeField] private NumberSprite NumberSpriteWaveAll;
	[SerializeField] private Animator SkillViewAnimator;
	[SerializeField] private GameObject SpawnSkillBlockImage;
	[SerializeField] private GameObject SpawnSkillBlockImageLight;
	[SerializeField] private NumberSprite SpawnSkillBlockLevelNumberSprite;
	[SerializeField] private GameObject[] CharactersGameObjects;

	/// <summary>
	/// Indexed by character id, so it must hold at least GameSettings.MAX_SHIMOBE_COUNT entries.
	/// </summary>
	[SerializeField] private ShimobeSprites[] Characters;
	[System.Serializable]
	public struct ShimobeSprites
	{
		public GameObject character;
		public SpriteRenderer shadow;
		public SpriteRenderer normal;
		public SpriteRenderer happy;
		public SpriteRenderer angry;
		public SpriteRenderer sad;
	}

	private bool IsBoss = false;
	private bool IsShowSkillView = false;
	/// <summary>
	/// True from dequeuing a wave-start type until the next end handler runs.
	/// </summary>
	public bool IsWaveStartAnimation { private set; get; }

	private Particle FeverFireworks;

	public delegate void OnShownAnimation();
	
	/// <summary>
	/// Opt1 and Opt2 are read only for WaveNormalShow, where they fill NumberSpriteWave and
	/// NumberSpriteWaveAll.
	/// </summary>
	private class ANIMATION_DATA
	{
		public string Type;
		public OnShownAnimation OnShownAnimationDelegate;
		public int Opt1;
		public int Opt2;
	};
	private List<ANIMATION_DATA> AnimationDatas;
	private ANIMATION_DATA CurrentPlayData;

	private void Awake()
	{
		Instance = this;
		IsWaveStartAnimation = false;
		AnimationDatas = new List<ANIMATION_DATA>();
		CurrentPlayData = null;
		// A finished boss warning completes the current item the same way an Animator end handler
		// does.
		BossWarningWarningAnimation.OnEndDelegate = OnEndBossWarningAnimation;

		NumberSpriteWave.Initialize(SpriteResourceManager.Instance.NumbersSpriteGP0BW, false, NumberSprite.ADJUST_RIGHT, false);
		NumberSpriteWaveAll.Initialize(SpriteResourceManager.Instance.NumbersSpriteGP0BW, false, NumberSprite.ADJUST_LEFT, false);
		SpawnSkillBlockLevelNumberSprite.Initialize(SpriteResourceManager.Instance.NumbersSpriteGP0BWMini, false, NumberSprite.ADJUST_RIGHT, false);
	}
	
	/// <summary>
	/// Drops the queue and the current item without invoking any pending callbacks.
	/// </summary>
	public void InitializeGame()
	{
		BossWarningWarningAnimation.Stop();
		MyAnimator.Stop();
		IsWaveStartAnimation = false;
		IsShowSkillView = false;
		CurrentPlayData = null;
		AnimationDatas.Clear();
	}
	
	public void InitializeCharacters()
	{
		NetLog.Log.d(
			"UFOAndIxsavel.InitializeCharacters!!!!");
		int Cnt1;
		for(Cnt1 = 0; Cnt1 < GameSettings.MAX_SHIMOBE_COUNT; Cnt1++){
			Sprite spriteH0 = null;
			Sprite spriteH1 = null;
			Sprite spriteH2 = null;
			Sprite spriteH3 = null;
			// Keys h0 to h3 fill normal, happy, sad and angry in that order. A missing key leaves
			// that sprite null, because TryGetValue outputs null on a miss.
			SpriteResourceManager.Instance.CharacterSprites[Cnt1].TryGetValue("h0", out spriteH0);
			Characters[Cnt1].normal.sprite	= spriteH0;
			SpriteResourceManager.Instance.CharacterSprites[Cnt1].TryGetValue("h1", out spriteH1);
			Characters[Cnt1].happy.sprite	= spriteH1;
			SpriteResourceManager.Instance.CharacterSprites[Cnt1].TryGetValue("h2", out spriteH2);
			Characters[Cnt1].sad.sprite		= spriteH2;
			SpriteResourceManager.Instance.CharacterSprites[Cnt1].TryGetValue("h3", out spriteH3);
			Characters[Cnt1].angry.sprite	= spriteH3;
		}
        MyStatus.DeckData deck = MyStatus.status.GetDeck(-1);
        for (int i = 0; i < GameSettings.MAX_SHIMOBE_COUNT; i++)
        {
            int pos = GetCharacterPos(deck.charList, i);
            if (pos != -1)
            {
				Characters[i].character.SetActive(true);
				// Shifts each character by 140 units per slot between its deck position and its
				// id. Id 2 at deck position 0 lands at x = -280.
				int offset = pos - i;
                Characters[i].character.transform.localPosition = new Vector3(offset * 140, 0 ,0);
            }
            else
            {
                Characters[i].character.SetActive(false);
            }
        }

		// CharactersGameObjects[1] is hidden whenever GetIsClaireStage returns true.
		CharactersGameObjects[1].SetActive(!DungeonManager.Instance.GetIsClaireStage());
	}

	/// <summary>
	/// Linear search that returns the first index whose non-null entry has this charId, or -1 for a
	/// null list or no match.
	/// </summary>
	public int GetCharacterPos(List<CharacterData> iArray, int iValue)
	{
		if (iArray != null)
		{
			for (int Cnt1 = 0; Cnt1 < iArray.Count; Cnt1++)
			{
				if (iArray[Cnt1] != null &&
					iArray[Cnt1].charId == iValue)
				{
					return Cnt1;
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// The null checks let teardown run even if references were never assigned or Awake never
	/// created the list.
	/// </summary>
	public void FinalizeManager()
	{
		if(BossWarningWarningAnimation != null){
			BossWarningWarningAnimation.Stop();
		}
		if(MyAnimator != null){
			MyAnimator.Stop();
		}
		CurrentPlayData = null;
		if(AnimationDatas != null){
			AnimationDatas.Clear();
		}
		StopFeverFireworks();
	}
	
	/// <summary>
	/// Options default to 0, and the callback is optional.
	/// </summary>
	public void ShowAnimation(string iType, OnShownAnimation iOnShownAnimation = null, int iOpt1 = 0, int iOpt2 = 0)
	{
		ANIMATION_DATA animation_data = new ANIMATION_DATA();
		animation_data.Type = iType;
		animation_data.OnShownAnimationDelegate = iOnShownAnimation;
		animation_data.Opt1 = iOpt1;
		animation_data.Opt2 = iOpt2;
		AnimationDatas.Add(animation_data);
		ShowNextAnimation();
	}
	
	private void ShowNextAnimation()
	{
		if(AnimationDatas.Count == 0){
			NetLog.Log.i("===== UFOAndIxsavel.ShowNextAnimation...ForceStop NoExist");
			return;
		}
		// Only a current item with a pending callback blocks. A current item without one is
		// overwritten here, and its animation is cut short by the new trigger.
		if(CurrentPlayData != null && CurrentPlayData.OnShownAnimationDelegate != null){
			NetLog.Log.i("===== UFOAndIxsavel.ShowNextAnimation...ForceStop EndDelegate:", CurrentPlayData.Type);
			return;
		}
		CurrentPlayData = AnimationDatas[0];
		AnimationDatas.RemoveAt(0);
		if(CurrentPlayData.Type == ANIMTYPE_WAVENORMAL_SHOW ||
			CurrentPlayData.Type == ANIMTYPE_WAVEBOSS_SHOW ||
			CurrentPlayData.Type == ANIMTYPE_WAVEBOSS1 ||
			CurrentPlayData.Type == ANIMTYPE_WAVEBOSS2)
		{
			IsWaveStartAnimation = true;
		}
		if(CurrentPlayData.Type == ANIMTYPE_WAVENORMAL_SHOW){
			NumberSpriteWave.SetNumber(CurrentPlayData.Opt1, false);
			NumberSpriteWaveAll.SetNumber(CurrentPlayData.Opt2, false);
		}
		// WaveBossShow has no trigger of its own. It starts the boss warning and switches the
		// Animator to the Boss state, and the warning's end then completes it.
		if(CurrentPlayData.Type != ANIMTYPE_WAVEBOSS_SHOW){
			MyAnimator.SetTrigger(CurrentPlayData.Type);
		}
		else{
			BossWarningWarningAnimation.Show();
			MyAnimator.SetTrigger(ANIMTYPE_WAVEBOSS);
		}
		// Fireworks play at a fixed position only for Fever. Any other type stops them.
		if(CurrentPlayData.Type == ANIMTYPE_FEVER){
			FeverFireworks = ParticleManager.Instance.Play("FeverFireworks", new Vector3(300,911,0), null);
		}
		else{
			StopFeverFireworks();
		}
	}
	
	public void StopFeverFireworks()
	{
		if(FeverFireworks != null){
			FeverFireworks.Stop();
			FeverFireworks.gameObject.SetActive(false);
		}
	}
	
	private void OnEndAnimation()
	{
		IsWaveStartAnimation = false;
		// The callback runs while CurrentPlayData still holds it. A ShowAnimation call made inside
		// the callback is therefore only queued, and it starts at the ShowNextAnimation call
		// below.
		if(CurrentPlayData.OnShownAnimationDelegate != null){
			CurrentPlayData.OnShownAnimationDelegate();
		}
		CurrentPlayData.OnShownAnimationDelegate = null;
		CurrentPlayData = null;
		ShowNextAnimation();
	}

	private void OnEndBossWarningAnimation()
	{
		OnEndAnimation();
	}
	
	/// <summary>
	/// These public handlers differ only in name, and each completes the current item.
	/// </summary>
	public void OnShown()
	{
		OnEndAnimation();
	}
	public void OnShownWave()
	{
		OnEndAnimation();
	}
	public void OnHiddenWave()
	{
		OnEndAnimation();
	}
	public void OnHiddenBossWave()
	{
		OnEndAnimation();
	}
	
	public void OnEndRertyAnimation()
	{
		// After Retry completes, the looping state is restored from the wave type.
		OnEndAnimation();
		InitializeIdleAnimation();
	}
	
	public void InitializeIdleAnimation()
	{
		// Outside active play nothing is queued.
		if(GameManager.Instance.IsGamming){
			if(WaveManager.Instance.GetIsBoss()){
				ShowAnimation(ANIMTYPE_WAVEBOSS, null, 0, 0);
			}
			else{
				ShowAnimation(ANIMTYPE_IDLE, null, 0, 0);
			}
		}
	}
	
	/// <summary>
	/// The icon, its light blink and the level number update on every call. The Show trigger and
	/// sound fire only when the panel goes from hidden to shown.
	/// </summary>
	public void ShowSkillView(AttackData.SKILL_DATA iSkillData)
	{
		// SkillID indexes SkillMarks and SkillMarkLights directly, so both must have an entry for
		// it.
		SpawnSkillBlockImage.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.SkillMarks[iSkillData.SkillID];
		SpawnSkillBlockImageLight.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.SkillMarkLights[iSkillData.SkillID];
		SpawnSkillBlockImageLight.GetComponent<Animator>().SetTrigger("spawnblink");
		// The level number appears only for levels above 1.
		SpawnSkillBlockLevelNumberSprite.gameObject.SetActive(iSkillData.SkillLevel > 1);
		if (iSkillData.SkillLevel > 1)
		{
			SpawnSkillBlockLevelNumberSprite.SetNumber(iSkillData.SkillLevel);
		}

		if(IsShowSkillView == false){
			IsShowSkillView = true;
			SkillViewAnimator.SetTrigger(SKILLVIEWANIMTYPE_SHOW);
			SoundManager.Instance.PlaySe("SE_COLLECTSKILL0");
		}
	}
	
	public void HideSkillView(bool iIsPlaySE = false)
	{
		// Hiding an already hidden panel does nothing, and its sound plays only when iIsPlaySE is
		// true.
		if(IsShowSkillView == true){
			IsShowSkillView = false;
			SkillViewAnimator.SetTrigger(SKILLVIEWANIMTYPE_HIDE);
			if(iIsPlaySE){
				SoundManager.Instance.PlaySe("SE_COLLECTSKILL1");
			}
		}
	}
}
