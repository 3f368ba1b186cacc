/*
 * Builds and shows a rank-up message listing each rank-dependent limit that changed between the
 * old and new rank, then plays fireworks. When both ranks are equal, it shows nothing and calls
 * the close callback at once.
 */
using UnityEngine;

public class UserRankUpInfoDialog : MessageReceiveDialog
{
	public static void ShowUserRankUpInfoDialog(int iFromRank, int iToRank, BaseDialog.OnCloseDelegate iOnClose)
	{
		if(iFromRank == iToRank){
			if(iOnClose != null){
				iOnClose();
			}
			return;
		}

		// The header, the rank change and the energy-refill line always appear; each block below
		// is added only when its before and after values differ.
		string message = "<size=32><color=#ffff00>ユーザーランクがあがりました！！</color></size>\n" + 
			"<size=32>" + iFromRank + "<color=#00ffff> ➡ " + iToRank + "</color></size>\n" + 
				"<color=#ffaa00>エナジーが満タンまで回復しました！</color>\n";

		int beforeAccessoryBox = MyStatus.status.GetMaxAccessoryByRank(iFromRank);
		int afterAccessoryBox = MyStatus.status.GetMaxAccessoryByRank(iToRank);
		if(beforeAccessoryBox != afterAccessoryBox){
			message += "\nアクセサリーボックス\n" + beforeAccessoryBox + "<color=#00ffff> ➡ " +
				afterAccessoryBox + "</color>";
		}

		int beforeMaxEnergy = MyStatus.status.GetMaxEnergyByRank(iFromRank);
		int afterMaxEnergy = MyStatus.status.GetMaxEnergyByRank(iToRank);
		if(beforeMaxEnergy != afterMaxEnergy){
			message += "\n最大エナジー\n" + beforeMaxEnergy + "<color=#00ffff> ➡ " +
				afterMaxEnergy + "</color>";
		}

		int beforeMaxFriend = MyStatus.status.GetMaxFriendByRank(iFromRank);
		int afterMaxFriend = MyStatus.status.GetMaxFriendByRank(iToRank);
		if(beforeMaxFriend != afterMaxFriend){
			message += "\nフレンド上限数\n" + beforeMaxFriend + "<color=#00ffff> ➡ " +
				afterMaxFriend + "</color>";
		}

		int beforeCharacterAccessoryCount = GetCharacterAccessoryCountByRank(iFromRank);
		int afterCharacterAccessoryCount = GetCharacterAccessoryCountByRank(iToRank);
		if(beforeCharacterAccessoryCount != afterCharacterAccessoryCount){
			message += "\nキャラクターアクセサリー装備可能数\n" + beforeCharacterAccessoryCount + "<color=#00ffff> ➡ " +
				afterCharacterAccessoryCount + "</color>";
		}

		// Only a change in the useable count is reported, as a generic unlock line with no
		// numbers.
		int beforeOmikujiCount = OmikujiMaster.GetUseableCountByUserRank(iFromRank);
		int afterOmikujiCount = OmikujiMaster.GetUseableCountByUserRank(iToRank);
		if(beforeOmikujiCount != afterOmikujiCount){
			message += "\n新しい<color=#00ffff>宝箱</color>が解放されました。";
		}

		MessageReceiveDialog.Show(message, iOnClose);
		DialogFireworks.Instance.Show();
	}

	static int GetCharacterAccessoryCountByRank(int iRank)
	{
		// Scanning from the end returns one more than the highest index whose threshold the rank
		// meets. For example, thresholds {1, 10, 30} with rank 15 give 2, and a rank below every
		// threshold gives 0.
		for(int i = SystemSettings.Parameters.CHARACTER_ACCESSORY_RANK.Length - 1; i >= 0 ; i--)
		{
			if(iRank >= SystemSettings.Parameters.CHARACTER_ACCESSORY_RANK[i])
			{
				return i + 1;
			}
		}
		return 0;
	}
}
