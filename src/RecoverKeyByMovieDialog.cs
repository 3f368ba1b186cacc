/*
 * Lets the player watch an ad movie to get one extra dungeon key, at most once per server day for
 * each of two key kinds. Show disables any button whose stored last-recovery date already equals
 * today's server date. A button press records the chosen kind in KeyIsChallenge and starts the ad.
 * OnShownMovie then grants the key, stores the date and saves to the server, and OnSavedRecoverKey
 * reports which key was added and closes the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RecoverKeyByMovieDialog : BaseDialog
{
	[SerializeField]
	protected Text		messageText;
	[SerializeField]
	protected SGButtonEx	RecoverChallengeKeyButton;
	[SerializeField]
	protected SGButtonEx	RecoverDailyKeyButton;
	/// <summary>
	/// Both callbacks read this flag after the ad ends: OnShownMovie to pick which key to grant and
	/// which date to store, and OnSavedRecoverKey to pick the message.
	/// </summary>
	private bool KeyIsChallenge = false;

	public void OnPressRecoverChallengeKey()
	{
		this.KeyIsChallenge = true;
		UnityAdsManager.ShowAds(this.OnShownMovie);
	}

	public void OnPressRecoverDailyKey()
	{
		this.KeyIsChallenge = false;
		UnityAdsManager.ShowAds(this.OnShownMovie);
	}

	private void OnShownMovie(bool iIsSuccess)
	{
		if (iIsSuccess)
		{
			// This string is compared for equality with the same call in Show, which is what
			// limits each kind to one recovery per server day.
			string date = SGUtils.GetDateStringByServerTime();
			if (this.KeyIsChallenge)
			{
				UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Tower, 1, false);
				BigPrefs.SetString(PlayerPrefsKey.LAST_RECOVER_DAY_CHALLENGE, date);
			}
			else
			{
				UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Daily, 1, false);
				BigPrefs.SetString(PlayerPrefsKey.LAST_RECOVER_DAY_DAILY, date);
			}
			BigPrefs.Save();

			if (DungeonMenuScene.Instance != null)
			{
				DungeonMenuScene.Instance.RedrawKeys();
			}

			// Blocks input while the user data is pushed to the server; OnSavedRecoverKey hides it
			// again.
			Disabler.Instance.Show(false, true);
			MyStatus.status.UpdateFreeData();
			APIUserSave.Exec("RecoverKeyByMovieDialog.OnShownMovie", null, this.OnSavedRecoverKey, false);
		}
		// Runs whether or not the ad finished, so the footer count is refreshed on both paths.
		HeaderAndFooter.Instance.Footer.UpdateDungeonKeyCount();
	}

	private void OnSavedRecoverKey(bool iSuccess)
	{
		// Runs the same way whether the save succeeded or not; the key was already granted locally
		// before the save.
		Disabler.Instance.Hide();
		if (DungeonMenuScene.Instance != null)
		{
			DungeonMenuScene.Instance.RedrawMovieButton();
		}
		if (this.KeyIsChallenge)
		{
			MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.CHALLENGEKEY_ADDED_BYMOVIE, null, true, false, false);
		}
		else
		{
			MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.DAILYKEY_ADDED_BYMOVIE, null, true, false, false);
		}
		this.OnPressClose();
	}

	public static new RecoverKeyByMovieDialog Show()
	{
		GameObject prefab = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Dialog/RecoverKeyByMovieDialog")) as GameObject;

		RecoverKeyByMovieDialog recoverKeyByMovieDialog = prefab.GetComponent<RecoverKeyByMovieDialog>();
		// Each button is enabled only when its stored last-recovery date differs from today's
		// server date.
		string nowDate = SGUtils.GetDateStringByServerTime();
		string strLastRecoverDaily = BigPrefs.GetString(PlayerPrefsKey.LAST_RECOVER_DAY_DAILY, string.Empty);
		recoverKeyByMovieDialog.RecoverDailyKeyButton.SetEnabled(strLastRecoverDaily != nowDate, false);
		string strLastRecoverChallenge = BigPrefs.GetString(PlayerPrefsKey.LAST_RECOVER_DAY_CHALLENGE, string.Empty);
		recoverKeyByMovieDialog.RecoverChallengeKeyButton.SetEnabled(strLastRecoverChallenge != nowDate, false);

		DialogManager.Instance.Show(prefab, true, null, 0);

		return recoverKeyByMovieDialog;
	}
}
