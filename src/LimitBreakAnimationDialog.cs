/*
 * Plays the limit-break animation for a shimobe and then shows how its limit-break count and level
 * cap changed. Show finds the player's copy of the shimobe to get the resource name for its
 * current DappiCount. PreInitialize loads that texture twice, into the base and result slots,
 * holding two initialize waits. The Animator stays disabled until Initialize turns it on and plays
 * the effect and sound. EndAnimation, reached either from the StopAnimationObserver or from a
 * skip, writes the result text and shows the close button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LimitBreakAnimationDialog : BaseDialog
{
	private static LimitBreakAnimationDialog instance_ = null;
	public static LimitBreakAnimationDialog Instance 
	{
		get
		{
			return instance_;
		}
	}

	[SerializeField] private GameObject attachShimobeBase;
	[SerializeField] private GameObject attachShimobeResult;
	[SerializeField] private GameObject dappiAnimeObj;
	[SerializeField] private ParticleSystem dappiEffect;
	[SerializeField] private Text ResultMessage;
	[SerializeField] private SGButton CloseButton;

	private string baseUrl;
	private ShimobeData shimobeData;
	private ShimobeData.AddShimobeResult addShimobeResult;

	private void OnDestroy()
	{
		// Stops any LeanTween tweens still running on this object once it is destroyed.
		LeanTween.cancel(this.gameObject);
	}

	public static GameObject Show(ShimobeData iShimobeData, ShimobeData.AddShimobeResult iAddShimobeResult, BaseDialog.OnCloseDelegate iOnClose)
	{
		NetLog.Log.d("LimitBreakAnimationDialog.Show");

		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/LimitBreakAnimationDialog")) as GameObject;
		obj.GetComponent<BaseDialog>().OnClose = iOnClose;
		LimitBreakAnimationDialog limitBreakAnimationDialog = obj.GetComponent<LimitBreakAnimationDialog>();
		// Uses the first owned shimobe with a matching id. If there is none, baseUrl remains
		// unset.
		for (int j = 0; j < MyStatus.status.userShimobeData.Count; j++)
		{
			if ((int)MyStatus.status.userShimobeData[j].shimobeId == (int)iShimobeData.shimobeId)
			{
				limitBreakAnimationDialog.baseUrl = MyStatus.status.userShimobeData[j].GetResourceNameByDappiCount(iShimobeData.DappiCount);
				break;
			}
		}
		limitBreakAnimationDialog.shimobeData = iShimobeData;
		limitBreakAnimationDialog.addShimobeResult = iAddShimobeResult;
		limitBreakAnimationDialog.ResultMessage.text = string.Empty;
		// The close button stays hidden until EndAnimation has written the result.
		limitBreakAnimationDialog.CloseButton.gameObject.SetActive(false);
		DialogManager.Instance.Show(obj);

		return obj;
	}

	public override void PreInitialize()
	{
		// The back key is ignored, so the dialog can only end through skip or close.
		this.isIgnorePressBack = true;

		// One wait for each of the two texture loads below.
		this.IncWaitInitializeCount(2);

		SGTextureLoader.LoadImage(this.attachShimobeBase, URLs.GetShimobeTextureURL(this.baseUrl, URLs.TEXTURE_SIZE.large), OnLoadedShimobe, true);

		SGTextureLoader.LoadImage(this.attachShimobeResult, URLs.GetShimobeTextureURL(this.baseUrl, URLs.TEXTURE_SIZE.large), OnLoadedShimobeResult, true);

		onHiddenDelegate += OnHidden;
		// The Animator is turned off here so the animation cannot start before Initialize runs.
		this.dappiAnimeObj.GetComponent<Animator>().enabled = false;
		this.dappiAnimeObj.GetComponent<StopAnimationObserver>().OnStop = EndAnimation;
	}

	private void OnLoadedShimobeResult(bool success, UnityEngine.Object obj)
	{
		DecWaitInitializeCount(1);
	}


	public override void Initialize()
	{
		this.dappiAnimeObj.GetComponent<Animator>().enabled = true;
		this.dappiEffect.Play();
		SoundManager.Instance.PlaySe("SE_DAPPI");
	}

	private void OnLoadedShimobe(bool success, UnityEngine.Object obj)
	{
		DecWaitInitializeCount(1);
	}

	public void EndAnimation()
	{
		// The old cap uses the bonus for Plus-1 and the new cap uses the bonus for Plus. For
		// example, with MaxLevel 50 and Plus 2, the message shows a count of 1 ➡ 2 and the cap
		// goes from 50 plus the bonus for 1 to 50 plus the bonus for 2.
		var oldMaxLevel = this.shimobeData.MaxLevel;
		var oldMaxLevelLimit = oldMaxLevel + ShimobeRankMasterData.GetPlusToAddLevel(this.shimobeData.Plus - 1);
		var newMaxLevelLimit = oldMaxLevel + ShimobeRankMasterData.GetPlusToAddLevel(this.shimobeData.Plus);
		this.ResultMessage.text = "限界突破回数: <size=40>" + (this.shimobeData.Plus -1) + "<color=#00ffff> ➡ " + this.shimobeData.Plus + "</color></size>"
			+ "\nレベル上限: <size=40>" + oldMaxLevelLimit + "<color=#00ffff> ➡ " + newMaxLevelLimit + "</color></size>";
		this.CloseButton.gameObject.SetActive(true);
	}

	public void OnHidden()
	{
		// Calls the caller's close callback first, then redraws DappiInfoScene if that scene
		// exists.
		if (this.OnClose != null) this.OnClose();

		if (DappiInfoScene.Instance != null)
		{
			DappiInfoScene.Instance.RedrawScene();
		}
	}

	public void OnPressSkip()
	{
		// A normalizedTime of 1 or more means the animation has finished. In that case the "Dappi"
		// scenario is tried, and the dialog closes only when no scenario starts.
		if(this.dappiAnimeObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			LeanTween.cancel(this.gameObject);
			bool isScenario = Scenario.Instance.PlayScenario("Dappi", null);
			if(! isScenario)
			{
				OnPressClose();
			}
		}
		else
		{
			//アニメーションがまだ終わってなかったら最後にとばしてアニメーションをそのまま実行
			this.dappiAnimeObj.GetComponent<Animator>().Play(0, 0, 7.0f * 30.0f);
			// The result is written right away, so the text and the close button appear without
			// waiting for the observer.
			EndAnimation();
		}
	}
}
