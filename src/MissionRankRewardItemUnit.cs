/*
 * Shows one mission rank reward with a claim button. Initialize lets the base reward unit draw the
 * item and turns the zero-based index into a rank label. Redraw enables the button only for a rank
 * the user has reached and not yet claimed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class MissionRankRewardItemUnit : RewardItemUnit 
{
	[SerializeField]
	private Text Ranking = null;

	[SerializeField]
	private SGButtonEx GetRewardButton = null;

	[SerializeField]
	private GameObject CheckMark  = null;

	[SerializeField]
	private Image Rare  = null;

	private int Rank;

	private Reward MyReward;

	public void Initialize(int iIndex , Reward iReward , TextureLoader.OnTextrueLoadedDelegate iOnInitialized)
	{
		base.Initialize( iReward.type , iReward.id , iReward.value , iOnInitialized );

		MyReward = iReward;

		Rank = iIndex + 1;
		Ranking.text = "ランク" + Rank;

        SGUtils.SetRaritySprite(iReward.type, iReward.id, Rare);

		Redraw();
	}

	private void Redraw()
	{
		// Example: with UserMissionData.Level 3, ranks 1 to 3 pass (0, 1 and 2 are below 3) and
		// rank 4 does not.
		bool bReceiveable = Rank-1 < UserMissionData.Level;
		bool bReceived = UserMissionData.Instance.GetIsGotMissionRankReward( Rank );

		GetRewardButton.SetEnabled( bReceiveable && !bReceived , false );
		CheckMark.SetActive( bReceived );

		// Footerの選択メニューバッチを再計算する
		HeaderAndFooter.Instance.Footer.UpdateGachaBadge();
	}

	public void OnPressGotReward(){
		UserMissionData.Instance.AddGotMissionRankReward( Rank , OnComplete );
	}

	private void OnComplete()
	{
		Redraw();
	}

	public void OnPressItemIcon()
	{
		ItemInfoUnit.ShowItemInfo(this.MyReward.type, this.MyReward.id);
	}
}
