/*
 * Builds a replay-bonus notice from the reward kind, item id and count held statically in
 * APIReplayBonus, and shows it in a message dialog.
 */
using UnityEngine;

public class ReplayBonusReceiveDialog
{
	public static void Show(bool isFront = true, BaseDialog.OnCloseDelegate onClose = null)
	{
		string message = GetMessage();
		MessageReceiveDialog.Show(message, onClose, true);
	}

	private static string GetMessage()
	{
		string itemName = SGUtils.GetName(APIReplayBonus.messageType, APIReplayBonus.itemId);
		return SystemSettings.Words.Descriptions.REPLAY_BONUS_1 +
				itemName + " x " + APIReplayBonus.num +
				SystemSettings.Words.Descriptions.REPLAY_BONUS_2;
	}
}
