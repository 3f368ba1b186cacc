/*
 * Fills one scroll row for a friend in the challenge list. The friend comes from
 * ChallengeInfoUnit's friend list at the row index. The row shows the friend's name and, when the
 * friend has a deck, the first deck member's icon, level, plus value and rarity badge. One
 * pending-initialization count is held until the icon finishes loading, or is released at once
 * when there is no deck to show.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class ChallengeFriendUnit : ShimobeUnitSimple
{
	[SerializeField] GameObject BossIcon;
	[SerializeField] Text UserName;
	[SerializeField] Text Level;
	[SerializeField] Text Plus;
	[SerializeField] UnityEngine.UI.Image Rare;

	ChallengeUsersData.UserData MyFriendData;

	public override void UpdateItem(InfiniteScroll parent, int count)
	{
		index = count;
		
		OnInitializedDelegate = parent.DecWaitInitializeCount;

		// The row index doubles as the index into the friend list, so the list must have at least
		// count + 1 entries.
		MyFriendData = ChallengeInfoUnit.Instance.GetFriends()[count];

		// This is paired with the decrement in OnLoadedShimobeIcon or in the no-deck branch, so
		// the parent scroll sees exactly one completion per row.
		IncWaitInitializeCount(1);
		//shimobei icon.
		if(MyFriendData.deck != null && MyFriendData.deck.Length > 0)
		{
			ShimobeData data = new ShimobeData();
			data.Init(MyFriendData.deck[0].id, MyFriendData.deck[0].exp, MyFriendData.deck[0].plus, MyFriendData.deck[0].dappi);
			iconObj.LoadImage(URLs.GetShimobeTextureURL(data.ResourceName, URLs.TEXTURE_SIZE.small), OnLoadedShimobeIcon);
			
			Level.text = data.LevelStr;
			Plus.text = data.PlusStr;
			
			// The badge is picked by rarity row and dappi column; for example, rarity 3 with dappi
			// 1 uses RareSprites[2].Sprites[1]. Indices outside the table fall back to the first
			// sprite.
			if(data.Rarity - 1 < SpriteResourceManager.Instance.RareSprites.Length &&
			   data.DappiCount < SpriteResourceManager.Instance.RareSprites[data.Rarity - 1].Sprites.Length)
			{
				Rare.sprite = SpriteResourceManager.Instance.RareSprites[data.Rarity - 1].Sprites[data.DappiCount];
			}
			else
			{
				Rare.sprite = SpriteResourceManager.Instance.RareSprites[0].Sprites[0];
			}
			Rare.SetNativeSize();

		}
		else
		{
			DecWaitInitializeCount(1);
		}
		//<user name.
		UserName.text = MyFriendData.name;
	}

	void OnLoadedShimobeIcon(bool success, UnityEngine.Object obj)
	{
		// This fires whether or not the load succeeded, so a failed image still lets the parent
		// finish waiting.
		DecWaitInitializeCount(1);
	}

	public void OnPressFriendUnit()
	{
		// Only a null deck is blocked here; an empty deck array still opens the dialog.
		if(MyFriendData.deck != null)
		{
			DeckInfoDialog.Show(MyFriendData.uid, MyFriendData.deck, MyFriendData.name, MyFriendData.rank);
		}
	}
}
