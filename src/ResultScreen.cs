/*
 * Runs the result sequence after a battle as a chain of steps driven by ShowNextPage and tracked
 * in CurrentResultID. Steps 0 to 2 are sliding pages for chests, for earned coin, exp and points,
 * and for rank and team experience. Later steps record the clear, offer an urgency area, offer a
 * friend request and finally hand control back to GameManager. Each page is built by
 * InitializePage, slides in with LeanTween, and then OnMovedResultPage starts its animations; a
 * tap or the end of those animations either completes the page through CompletePageView or shows
 * its NextButton. Dialogs shown before page 2 pause the chain by stepping CurrentResultID back and
 * returning, so the next ShowNextPage call re-enters the same step, while flags and cursors keep
 * each dialog from repeating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements APIBase.IAPIBaseEventHandler so that the friend request sent from step 6 reports back
/// through APIEventHandler.
/// </summary>
public class ResultScreen : MonoBehaviour, APIBase.IAPIBaseEventHandler
{
    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static ResultScreen Instance = null;

    /// <summary>
    /// Number of sliding pages. CurrentResultID values at or above it are non-page steps: 3 records
    /// the clear, 4 passes through, 5 handles the urgency area, 6 handles the friend request, and
    /// anything higher ends the result.
    /// </summary>
    private const int RESULT_COUNT = 3;

    /// <summary>
    /// Holds one unit per team slot, indexed like the list from SGUtils.GetUseableShimobeList; page
    /// 2 hides the units whose slot entry is null.
    /// </summary>
    [SerializeField] private ResultShimobeUnit[] ResultShimobeUnits = null;
    [SerializeField] private GameObject AttachResultShimobeUnits = null;
    [SerializeField] private GameObject ResultMyRankUnit = null;
    [SerializeField] private NumberGauge ResultMyRankUnitNumberGauge = null;
    [SerializeField] private Text ResultMyRankUnitText = null;

	[SerializeField] private GameObject ResultScreenGO = null;
	[SerializeField] private Text DungeonName = null;
	[SerializeField] private GameObject[] ResultPages = null;

	[SerializeField] private GameObject NoTreasure = null ;
	[SerializeField] private GameObject ChestsTarget = null;
	[SerializeField] private ScrollRect ChestScrollRect = null ;

	[SerializeField] private GameObject CoinGO = null;
	[SerializeField] private Text CoinNum = null;
	[SerializeField] private Text ExpNum = null;
	[SerializeField] private Text ClearPointNum = null;
	[SerializeField] private Text RewardNum = null;
	[SerializeField] private TextureLoader AttachCoinIcon = null;
	[SerializeField] private GameObject ExpGO = null;
	[SerializeField] private TextureLoader AttachExpIcon = null;
	[SerializeField] private TextureLoader AttachBoostExpIcon = null;
	[SerializeField] private GameObject ClearPointGO = null;
	[SerializeField] private Text ClearPointLabel = null ;
	[SerializeField] private GameObject ClearPointBonusGO = null;
	[SerializeField] private GameObject[] ClearPointBaseImages = null;
	[SerializeField] private Text BonusLabel = null;
	[SerializeField] private TextureLoader AttachClearPointIcon = null;
	[SerializeField] private GameObject TowerStoneGO = null;
	[SerializeField] private TextureLoader AttachTowerStoneIcon = null;
	[SerializeField] private Text TowerStoneLabel = null;
	[SerializeField] private Text TowerStoneNum = null;
	[SerializeField] private Text EventPointMessage = null;
	[SerializeField] private GameObject Reward = null;
	[SerializeField] private ImageSwitcher HardIcon = null ;
	[SerializeField] private GameObject RewardItemUnit = null ;
	[SerializeField] private TextureLoader AttachReward = null ;
	[SerializeField] private Image Rare = null ;
	[SerializeField] private Text RewardItemName = null ;


	[SerializeField] private Tips MyTips = null ;

	[SerializeField] private Animator RankingUpAnimation = null;
	[SerializeField] private Animator RankingDownAnimation = null;

	[SerializeField] private Animator MyRankUpAnimator = null;

	/// <summary>
	/// Computed once in StartUserRankExpAnimation. It is reused for both gauge runs and for the
	/// before and after levels shown in the rank-up dialog.
	/// </summary>
	private Result MyRankAddExpResult = null ;
	/// <summary>
	/// Sized to MAX_SHIMOBE_COUNT and filled only at the indexes of filled team slots;
	/// FinalizeManager sets it back to null.
	/// </summary>
	private Result[] ShimobeAddExpResults = null ;
	private bool IsShow = false ;
	/// <summary>
	/// True while a page slide tween is running; OnTapScreen ignores taps until OnMovedResultPage
	/// clears it.
	/// </summary>
	private bool IsMove = false ;
	/// <summary>
	/// Ensures CompletePageView does its work once per page; ShowNextPage resets it.
	/// </summary>
	private bool IsCompletedPageView = false ;
	/// <summary>
	/// Ensures the NextButton and its scenario appear once per page; ShowNextPage resets it.
	/// </summary>
	private bool IsShownNextPageButton = false ;
	/// <summary>
	/// Ranges from -1 (a clear, before the first page) up past RESULT_COUNT through the non-page
	/// steps.
	/// </summary>
	private int CurrentResultID = 0 ;
	/// <summary>
	/// Counts the team units still animating on page 2; the page completes when
	/// DecWaitAnimationCount brings it to zero.
	/// </summary>
	private int WaitAnimationCount = 0 ;
	/// <summary>
	/// Current step of the page 1 count-up sequence, 0 to 3. CompletePageView sets it to 99 so that
	/// a pending step matches no case.
	/// </summary>
	private int GotAnimationIndex = 0 ;
	private bool IsExistFirstReward = false ;
	private int LastDappiAnimationIndex = 0 ;
	private int OpenedKeyDungeonInfoDialogIndex = 0 ;
	/// <summary>
	/// Cursor into GotData.Chests for the chest detail dialogs shown before page 1, so each chest
	/// is shown at most once.
	/// </summary>
	private int OpendResultChestIndexForShimobeResult = 0 ;
	private bool IsShownFirstRewardShimobeDetailDialog = false ;
	private bool IsShownForceGotShimobeDetailDialog = false ;
	private bool IsShownPointRewardDialog = false ;
	/// <summary>
	/// Cursor into ShimobeManager.Instance.Shimobes for the forced-acquisition dialogs; it resets
	/// to 0 when another pass is needed.
	/// </summary>
	private int ForceGotShimobeIndex = 0;
	/// <summary>
	/// Set in ShowResult when a clear opens an urgency area, and consumed in step 5 and in the
	/// urgency dialog's callback.
	/// </summary>
	private DungeonData.AREA_DATA NewUrgencyArea = null ;
	/// <summary>
	/// Keeps rank experience from being added twice when page 2 is initialized again in the same
	/// result.
	/// </summary>
	private bool IsInitializeUserRankAnimation = false;

	private bool IsShowRankUpEffect = false;

	/// <summary>
	/// Queue of shimobe results from point rewards; its head is shown and removed until the queue
	/// is empty.
	/// </summary>
	private List<ShimobeData.AddShimobeResult> addShimobeResults = null;
	private PointRewardMaster.REWARD[] gotRewards = null;

	void Awake()
	{
		Instance = this ;
	}

	public void UpdateGameManager(float iDeltaTime)
	{

	}

	/// <summary>
	/// Clears per-run flags and force-hides the screen whatever IsShow currently holds.
	/// </summary>
	public void InitializeGame()
	{
		IsShow = false ;
		IsMove = false ;
		IsCompletedPageView = false ;
		IsShownNextPageButton = false ;
		OpendResultChestIndexForShimobeResult = 0 ;
		IsShowRankUpEffect = false;

		DungeonName.text = string.Empty ;

		Hide(true);
	}

	/// <summary>
	/// Deactivates the first RESULT_COUNT pages and drops the per-page state. Unlike
	/// InitializeGame, it leaves ResultScreenGO active or inactive as it is.
	/// </summary>
	public void FinalizeManager()
	{
		if(ResultPages != null)
		{
			for(int ii = 0; ii < RESULT_COUNT; ii++)
			{
				if(ResultPages[ii] != null)
				{
					ResultPages[ii].SetActive(false);
				}
			}
		}
		IsShow = false ;
		IsMove = false ;
		IsCompletedPageView = false ;
		IsShownNextPageButton = false ;

		ShimobeAddExpResults = null ;
	}

	public bool GetIsShow()
	{
		return IsShow ;
	}

	public void ShowResult()
	{
		NetLog.Log.d("ResultScreen.ShowResult...", GameManager.Instance.GetIsGameClear()) ;

		// These flags gate the one-time dialogs before page 2. They are cleared here because
		// ShowNextPage re-enters that step once for each dialog.
		IsShownFirstRewardShimobeDetailDialog = false ;
		IsShownForceGotShimobeDetailDialog = false ;
		IsShownPointRewardDialog = false ;
		ForceGotShimobeIndex = 0 ;
		IsInitializeUserRankAnimation = false ;

		if(GameManager.Instance.GetIsGameClear())
		{
			BGMManager.Instance.Play("BGM17") ;
		}else{
			BGMManager.Instance.Play("BGM18") ;
		}
		// Starting at -1 makes the first ShowNextPage land on chest page 0. A failed run starts at
		// 0, so it lands on page 1 and never shows chests.
		if(GameManager.Instance.GetIsGameClear())
		{
			CurrentResultID = -1;
		}else{
			CurrentResultID = 0;
		}

		NewUrgencyArea = null ;
		// An urgency area is considered only on a clear at or above the minimum user rank, only
		// for dungeons whose area type is event, and only when no event urgency area exists yet.
		if(GameManager.Instance.GetIsGameClear())
		{
			NetLog.Log.d("ResultScreen.ShowResult GameClearCount:", GameManager.Instance.GameClearCount, " UserRank/MinRank:", MyStatus.status.userRank, SystemSettings.Parameters.URGENCYDUNGEON_MINRANK);
			if(MyStatus.status.userRank >= SystemSettings.Parameters.URGENCYDUNGEON_MINRANK)
			{
				if(MyStatus.status.DungeonManager.GetSelectedDungeonData().GetAreaType() != "event") {
				} else if(!DungeonData.GetIsExistUrgencyAreaByType("event")) {
					NewUrgencyArea = DungeonData.GetUrgencyAreaByDungeonData(MyStatus.status.DungeonManager.GetSelectedDungeonData());  
				}
				// Finding a new urgency area also resets GameManager's clear counter.
				if(NewUrgencyArea != null)
				{
					GameManager.Instance.ResetGameClearCount() ;
				}
			}
		}
		DungeonName.gameObject.SetActive(true);
		DungeonName.text = MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonName ;
		// The page chain starts only when GameManager.SimulateEevntResult calls back into
		// OnSimulatedEventResult.
		GameManager.Instance.SimulateEevntResult(OnSimulatedEventResult);
	}

	private void OnSimulatedEventResult()
	{
		ShowNextPage();
	}

	public void HideResult()
	{
		Hide(true);
	}

	/// <summary>
	/// Advances to the next step. On pages 0 to 2 it first runs any pending dialogs for that step,
	/// then builds and slides in the page. On later steps it runs that step's action or recurses
	/// straight on.
	/// </summary>
	public void ShowNextPage()
	{
		NetLog.Log.d("ResultScreen.ShowNextPage CurrentResultID:", CurrentResultID + 1);

        // Show does nothing when the screen is already visible, so calling it on every step is
        // harmless.
        Show() ;

		CurrentResultID ++ ;
		IsCompletedPageView = false ;
		IsShownNextPageButton = false ;

		// Steps that have nothing to show call ShowNextPage again at once, so one call can pass
		// several steps. For example, a failed run with no supporter runs through 3, 4, 5 and 6
		// and ends at 7 with OnEndResult.
		if(CurrentResultID >= RESULT_COUNT)
		{
			if(CurrentResultID == RESULT_COUNT)
			{
				if(GameManager.Instance.GetIsGameClear())
				{
					// The cleared dungeon is recorded only on a clear, once, as the chain passes
					// step 3.
					MyStatus.status.AddClearedDungeon(MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId);
				}
				ShowNextPage();
			}else if(CurrentResultID == RESULT_COUNT + 1)
			{
				List<DungeonData.DUNGEON_DATA> OpendDungeons = DungeonData.GetOpendDungeonsByKeyDungeon(MyStatus.status.DungeonManager.GetSelectedDungeonData());
				// IsExistGotShimobe is false at this point, so this step always moves on to the
				// next.
				bool IsExistGotShimobe = false ;
				if(!IsExistGotShimobe)
				{
					ShowNextPage();
				}
			}else if(CurrentResultID == RESULT_COUNT + 2)
			{
				if(GameManager.Instance.GetIsGameClear())
				{
		        	// Recording the urgency time and showing the dialog pauses the chain;
		        	// OnClosedOpenedUgencyDungeonDialog resumes it.
		        	if(NewUrgencyArea != null)
					{
						IGAWorks.Retention("urgency_" + NewUrgencyArea.areaId) ;

						MyStatus.status.AddUrgencyTime(NewUrgencyArea.areaId) ;

						OpenedUrgencyDungeonDialog.Show(
							NewUrgencyArea,
							OnClosedOpenedUgencyDungeonDialog);
					}else{
						ShowNextPage() ;
					}
				}else{
					ShowNextPage() ;
				}
			}
			else if (CurrentResultID == RESULT_COUNT + 3)
			{
				// フレンド申請「する」ならフレンド申請
				if(DungeonManager.Instance.SelectedSupporter != null && DungeonManager.Instance.SelectedSupporter.friendStatus == 0)
				{
					// フレンドリスト制限してないなら
					if (!FriendList.GetIsMaxGameFriend())
					{
						// Only a supporter with friendStatus 0, and only while the friend list is
						// below its limit, gets this query. A positive answer shows the Disabler
						// and leaves resuming to APIEventHandler, which calls ShowNextPage on
						// success and on failure alike.
						QueryDialog.Show(DungeonManager.Instance.SelectedSupporter.userName + "\n\nさんにフレンド申請しますか？", (bool iPositive) => {
                            // APIに投げて、成功するならメッセージ。失敗に関わらずResult処理へ戻る
                            if (iPositive) {
                                Disabler.Instance.Show (false, true);
                                APIFriendRequest.Exec (this, DungeonManager.Instance.SelectedSupporter.uid);
                            }
                            // リザルト処理へ戻る
                            else {
                                ShowNextPage ();
                            }
                        }, true, false, false, false, false, "申請する", "キャンセル");
                    }
                    else {
                        ShowNextPage();
                    }
                }
                else {
                    ShowNextPage();
                }
            }
            else
            {
                // Past the last step, the result is handed back to GameManager.
                GameManager.Instance.OnEndResult() ;
            }
		}else{

			// On a clear, a series of dialogs runs one at a time before page 2 is built. Each one
			// steps CurrentResultID back and returns, so the next ShowNextPage call increments it
			// to 2 again and resumes the checks where their flags and cursors left off.
			if(CurrentResultID == 2)
			{
				if(GameManager.Instance.GetIsGameClear())
				{
					if(!IsShownFirstRewardShimobeDetailDialog)
					{
						// Only clear counts 1 and 2 carry a first reward. A type 8 reward gets one
						// detail dialog built from the reward's addShimobeResult.
						if(GameManager.Instance.GotData.ClearCount == 1)
						{
							DungeonData.FIRSTREWARD FirstReward = MyStatus.status.DungeonManager.GetSelectedDungeonData().firstReward ;
							if(FirstReward.type == 8)
							{
								CurrentResultID -- ;
								IsShownFirstRewardShimobeDetailDialog = true ;
								ShowGotShimobeDetailDialog(FirstReward.id, FirstReward.addShimobeResult);
								return ;
							}
						}else if(GameManager.Instance.GotData.ClearCount == 2)
						{
							// On the second clear, the reward comes from the difficulty
							// table, indexed by ClearCount - 1; for example ClearCount 2 reads the
							// entry at 1.
							DungeonData.FIRSTREWARD FirstReward = SystemSettings.GetFirstRewardByDificulty(GameManager.Instance.GotData.ClearCount-1) ;
							if(FirstReward.type == 8)
							{
								CurrentResultID -- ;
								IsShownFirstRewardShimobeDetailDialog = true ;
								ShowGotShimobeDetailDialog(FirstReward.id, FirstReward.addShimobeResult);
								return ;
							}
						}
					}

					// Walks the non-blank shimobes one dialog per call while KilledHermitCount is
					// above zero. Example with non-blank entries at 0 and 3 and a count of 1: the
					// first call shows 0 and moves the cursor to 1, and since 3 remains it
					// returns; the second call shows 3, moves the cursor to 4, finds none left and
					// lowers the count, and at zero the flag ends the loop.
					if(!IsShownForceGotShimobeDetailDialog)
					{
						if(GameManager.Instance.KilledHermitCount > 0)
						{
							for(int ii = ForceGotShimobeIndex ; ii < ShimobeManager.Instance.Shimobes.Length ; ii ++)
							{
								if(!ShimobeManager.Instance.Shimobes[ii].GetIsBlank())
								{
									ForceGotShimobeIndex = ii + 1 ;
									ShimobeData.AddShimobeResult AddShimobeResult = MyStatus.status.AddItem(new Reward(8, (int)(ShimobeManager.Instance.Shimobes[ii].ShimobeData.shimobeId), 1), false, null) ;
									ShowGotShimobeDetailDialog((int)(ShimobeManager.Instance.Shimobes[ii].ShimobeData.shimobeId), AddShimobeResult);
									break ;
								}
							}
							// Looks ahead for any further non-blank entry to decide whether this
							// pass is finished.
							bool IsExistShimobe = false ;
							for(int ii = ForceGotShimobeIndex ; ii < ShimobeManager.Instance.Shimobes.Length ; ii ++)
							{
								if(!ShimobeManager.Instance.Shimobes[ii].GetIsBlank())
								{
									IsExistShimobe = true ;
								}
							}
							// At the end of a pass, DeleteKilledHermitCount runs. While the count
							// stays above zero, another pass starts again from index 0.
							if(!IsExistShimobe)
							{
								GameManager.Instance.DeleteKilledHermitCount() ;
								if(GameManager.Instance.KilledHermitCount <= 0)
								{
									IsShownForceGotShimobeDetailDialog = true ;
								}else{
									ForceGotShimobeIndex = 0 ;
								}
							}
							CurrentResultID -- ;
							return ;
						}
					}

					RankingDownAnimation.gameObject.SetActive(false) ;
					RankingUpAnimation.gameObject.SetActive(false) ;
					NetLog.Log.d("ResultScreen.ShowNextPage...イベント報酬ダイアログ判定>>>", IsShownPointRewardDialog, MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, GetIsEventPointRankingAreaAndNamed(false, false)) ;
					// Runs once per result, only in an event point ranking area and only when the
					// simulated points changed. If the area is missing or the points are equal,
					// the flag is still set and the step falls through.
					if(!IsShownPointRewardDialog && GetIsEventPointRankingAreaAndNamed(false, false))
					{
						IsShownPointRewardDialog = true;
						DungeonData.AREA_DATA targetArea =DungeonData.GetAreaDataByAreaId(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
						if(targetArea != null)
						{
							long afterPoint = EventSimulateData.EventSimulateResponse.afterPoint;
							long beforePoint = EventSimulateData.EventSimulateResponse.beforePoint;
							if(beforePoint != afterPoint)
							{
								// OnHiddenPointRewardDialog resumes the chain after granting
								// rewards, so the step is paused here.
								PointRewardDialog.Show(targetArea.GetAreaOrParentAreaId(), OnHiddenPointRewardDialog);
								CurrentResultID -- ;
								return ;
							}
						}
					}

					// Gold, gems and items are collected only after every dialog above has been
					// passed.
					GameManager.Instance.GetAllGoldAndGemAndItems() ;
				}
				// Damage points are added for cleared and failed runs alike; the challenge is
				// saved only on a clear.
				GameManager.Instance.AddDamagePoint() ;
				if(GameManager.Instance.GetIsGameClear())
				{
					GameManager.Instance.SaveChallenge();
				}
			}else if(CurrentResultID == 0)
			{
				if(GameManager.Instance.GetIsGameClear())
				{
					// Type 8 chests are added to the status before page 0 shows. Each AddItem
					// result is kept on its chest for the dialogs shown before page 1.
					for(int ii = 0 ; ii < GameManager.Instance.GotData.Chests.Count ; ii ++)
					{
						if(GameManager.Instance.GotData.Chests[ii].type == 8)
						{
							GameManager.Instance.GotData.Chests[ii].addShimobeResult = MyStatus.status.AddItem(new Reward(8, GameManager.Instance.GotData.Chests[ii].id, 1), false, null) ;
						}
					}
				}
			}else if(CurrentResultID == 1)
			{
				if(GameManager.Instance.GetIsGameClear())
				{
					// Shows one dialog per call, only for type 8 chests whose plus value changed,
					// resuming from the cursor. For chests [8 changed, 3, 8 unchanged, 8 changed],
					// dialogs appear for index 0 and then index 3.
					for(int ii = OpendResultChestIndexForShimobeResult ; ii < GameManager.Instance.GotData.Chests.Count ; ii ++)
					{
						if(GameManager.Instance.GotData.Chests[ii].type == 8 && GameManager.Instance.GotData.Chests[ii].addShimobeResult.beforePlus != GameManager.Instance.GotData.Chests[ii].addShimobeResult.afterPlus)
						{
							OpendResultChestIndexForShimobeResult = ii + 1 ;

							CurrentResultID -- ;
							ShowGotShimobeDetailDialog(GameManager.Instance.GotData.Chests[ii].id, GameManager.Instance.GotData.Chests[ii].addShimobeResult);
							return ;
						}
					}
				}
			}

				// Keeps only the current page active and builds its contents.
				for(int ii = 0 ; ii < RESULT_COUNT ; ii ++)
				{
					if(ResultPages[ii] != null)
					{
						ResultPages[ii].SetActive(ii == CurrentResultID);
						if(ii == CurrentResultID) {
							InitializePage(ii);
						}
					}
				}

				IsMove = true ;

				// The new page starts SCREEN_HEIGHT to the right and eases to 0. OnMovedResultPage
				// runs when the slide ends and clears IsMove.
				ResultPages[CurrentResultID].transform.localPosition = new Vector3(GameSettings.SCREEN_HEIGHT, 0.0f, 0.0f);
				LeanTween.moveLocalX(ResultPages[CurrentResultID], 0.0f, GameSettings.RESULT_PAGE_ANIMATIONTIME).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnMovedResultPage);

				// The previous page slides out to the left only when there is one. A clear starts
				// at page 0 and a failed run at page 1, so neither of those first pages has a
				// predecessor.
				if((GameManager.Instance.GetIsGameClear() && CurrentResultID > 0) || (GameManager.Instance.GetIsGameOver() && CurrentResultID > 1))
				{
					ResultPages[CurrentResultID - 1].SetActive(true);
					ResultPages[CurrentResultID - 1].transform.localPosition = Vector3.zero;
					LeanTween.moveLocalX(ResultPages[CurrentResultID - 1], -GameSettings.SCREEN_HEIGHT, GameSettings.RESULT_PAGE_ANIMATIONTIME).setEase(LeanTweenType.easeOutQuad);
				}
		}
    }

    /// <summary>
    /// Grants every point reward crossed between the simulation's before and after points. Non-null
    /// AddItem results are queued for detail dialogs, and a reward of type 10 also marks an
    /// accessory as obtained in GameManager.
    /// </summary>
    private void OnHiddenPointRewardDialog()
    {
        // 報酬を受け取る処理
        long getPoint = EventSimulateData.EventSimulateResponse.afterPoint;
        long lastPoint = EventSimulateData.EventSimulateResponse.beforePoint;
        int areaID = MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId;

        addShimobeResults = new List<ShimobeData.AddShimobeResult>();
        gotRewards = PointRewardMaster.GetPointRewadByGotPoint(areaID, lastPoint, getPoint);

        if(gotRewards != null) {
            for(int ii = 0; ii < gotRewards.Length; ii++)
            {
                Reward reward = new Reward(gotRewards[ii]);
                ShimobeData.AddShimobeResult addShimobeResult1 = MyStatus.status.AddItem(reward, false, null);
                if(addShimobeResult1 != null) {
                    addShimobeResults.Add(addShimobeResult1);
                }
                
                if(reward.type == 10) {
                    GameManager.Instance.SetIsGotAccessory();
                }
            }
            ShowNextGotShimobeResult();
        }else{
            // With no rewards found, the chain resumes straight away.
            ShowNextPage();
        }
    }
    
    /// <summary>
    /// Shows the head of the queue and removes it; closing that dialog calls back here. When the
    /// queue is empty or null, the chain resumes through ShowNextPage.
    /// </summary>
    private void ShowNextGotShimobeResult() {
        if(addShimobeResults != null && addShimobeResults.Count > 0) {
            ShimobeData addShimobeData = new ShimobeData();
            addShimobeData.Init(addShimobeResults[0].shimobeId);
            
            ShimobeDetailDialog.Show(
                addShimobeData,
                OnCloseGotShimobeResult,
                ShimobeDetailDialog.ShowType.MyShimobe);
            
            addShimobeResults.RemoveAt(0);
        }else{
            ShowNextPage();
        }
    }
    
    private void OnCloseGotShimobeResult() {
        ShowNextGotShimobeResult();
    }

    /// <summary>
    /// Always hides the Disabler that was shown when the request was sent. A successful request
    /// with a supporter still selected shows a confirmation whose close resumes the chain; any
    /// other outcome resumes it at once.
    /// </summary>
    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        // とにかくdisableは外す
        Disabler.Instance.Hide();

        // フレンド送信API
        if (iSender is APIFriendRequest)
        {
            // 成功なら
            if (iSuccess && DungeonManager.Instance.SelectedSupporter != null) {
                // 送信しましたダイアログ
                MessageReceiveDialog.Show (DungeonManager.Instance.SelectedSupporter.userName + "\n\nさんに申請を送りました。", OnCloseSuccessFriendRequest);
                // フレンド申請可能に
		    	FriendList.ResetTargetDisableState(APIFriendRequest.GetTargetUId());
            }
            // 失敗してもリザルト処理へ
            else {
                ShowNextPage ();
            }
        }
    }

    private void OnCloseSuccessFriendRequest () {
        ShowNextPage ();
    }

	// フレンド申請送信ダイアログ
	private void OnCloseSendFriendDialog(bool iPositive)
	{
		if(iPositive)
		{
            // リザルト処理しない
		}else{
            ShowNextPage();
		}
	}

	// ポイント報酬受け取り
	private void OnClosedPointRewardDialog()
	{
		ShowNextPage();
	}

    public void ShowLoserHelp()
    {
        Application.OpenURL(URLs.URL_LOSERHELP);

    }

	/// <summary>
	/// Accepting flags the urgency state and sets the new area's first dungeon as the back target.
	/// Declining clears the flag, and either answer resumes the chain.
	/// </summary>
	private void OnClosedOpenedUgencyDungeonDialog(bool iIsPositive)
	{
		if(iIsPositive)
		{
			DungeonManager.Instance.IsUrgencyArea = true ;
			DungeonData.DUNGEON_DATA dungeonData = DungeonData.GetFirstDungeonDataByAreaId(NewUrgencyArea.areaId , 0, true);
			MyStatus.status.DungeonManager.SetSelectedDungeonDataForBack(dungeonData) ;
		}else{
			DungeonManager.Instance.IsUrgencyArea = false ;
		}
		ShowNextPage() ;
	}

	/// <summary>
	/// Builds a fresh ShimobeData for display only, with the plus value after the addition. It
	/// opens the dialog with no close callback.
	/// </summary>
	private void ShowGotShimobeDetailDialog(int iShimobeId, ShimobeData.AddShimobeResult iAddShimobeResult)
	{
		ShimobeData addShimobeData = new ShimobeData() ;
		addShimobeData.Init(iShimobeId);
		addShimobeData.SetPlus(iAddShimobeResult.afterPlus);

		ShimobeDetailDialog.Show(
			addShimobeData,
			null,
			ShimobeDetailDialog.ShowType.PickupShimobe) ;
	}

	private void OnCloseShimobeDetailDialog()
	{
		ShowNextPage() ;
	}

	private void OnClosedOpendDungeonDialog()
	{
		ShowNextPage();
	}

	private void OnCloseGotStarDialog()
	{
		ShowNextPage();
	}

	private void OnCloseGotMedalDialog()
	{
		ShowNextPage();
	}

	/// <summary>
	/// Fills the page about to slide in and hides its NextButton, which appears only after the
	/// page's animations or a tap.
	/// </summary>
	private void InitializePage(int iPageIndex)
	{
		GameObject ResultPage = ResultPages[iPageIndex] ;
		// The area id of the selected dungeon, despite the variable name; it is passed on as an
		// area id below.
		OpenedKeyDungeonInfoDialogIndex = 0 ;

		int DungeonId = MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId;

		switch(iPageIndex)
		{
		case 0:
			// The no-treasure text shows only when there are no chests. One ResultChestUnit is
			// created per chest, in chest order, which StartChestAnimation and
			// ForceCompleteChestAnimation rely on when they read children by index.
			NoTreasure.SetActive(GameManager.Instance.GotData.Chests.Count == 0);
			NoTreasure.GetComponent<Text>().text = SystemSettings.Words.Descriptions.NO_TREASURE ;

			SGUtils.DestroyChildren(ChestsTarget);
			for(int ii = 0 ; ii < GameManager.Instance.GotData.Chests.Count ; ii ++)
			{
				EnemyData.ENEMY_CHEST enemyChest = GameManager.Instance.GotData.Chests[ii] ;
				ResultChestUnit.Initialize(ChestsTarget, ii);
			}
			if(GameManager.Instance.GotData.Chests.Count > 0)
			{
				// Rows are the chest count divided by the per-row count, rounded up, times the row
				// offset. With 7 chests, 5 per row and an offset of -150, that gives (6 / 5 + 1) ×
				// 150 = 300.
				int viewHeight = (int)(((GameManager.Instance.GotData.Chests.Count - 1) / GameSettings.RESULTCHEST_VIEWCOUNT_X + 1) * -GameSettings.RESULTCHEST_OFFSET.y) ;
				ChestScrollRect.content.sizeDelta = new Vector2(680.0f, (float)viewHeight)  ;
				ChestsTarget.transform.localPosition = new Vector3(0.0f, -10000.0f, 0.0f) ;
			}

			break;
		case 1:
			// Coin and exp numbers stay hidden here and are revealed by the count-up steps in
			// StartNextGotAnimation.
			CoinNum.gameObject.SetActive(false);
			AttachCoinIcon.LoadImage(URLs.GetItemSmallURL(ItemMaster.GetCoinItem().itemId)) ;
			ExpNum.gameObject.SetActive(false);
			AttachExpIcon.LoadImage(URLs.GetItemSmallURL(ItemMaster.GetExpItem().itemId)) ;

			// The exp boost icon shows only when the selected boost in category 121 has a
			// multiplier other than 1.
			if(GameManager.Instance.GetSelectedBoostItemByItemCategoryValue(121) != 1f)
			{
				AttachBoostExpIcon.gameObject.SetActive(true);
				int boostItemId = GameManager.Instance.GetBoostItemIdByItemCategory(121);
				AttachBoostExpIcon.LoadImage(URLs.GetItemSmallURL(boostItemId));
			}else{
				AttachBoostExpIcon.gameObject.SetActive(false);
			}

			// The point row shows event points only on a clear in an event point ranking area;
			// otherwise it shows damage points in the current damage ranking area when the player
			// is named. The count itself stays hidden until the got animation.
			ClearPointGO.SetActive(false) ;
            if (GetIsEventPointRankingAreaAndNamed(false, false)) {
                if(GameManager.Instance.GetIsGameClear())
                {
                    ClearPointGO.SetActive(true) ;
                    ClearPointLabel.text = "イベントポイント";
                    // The first base image marks the current ranking area with a named player, and
                    // the second covers every other case.
                    bool isCurrentArea = GetIsEventPointRankingAreaAndNamed(true, true);
                    ClearPointBaseImages[0].SetActive(isCurrentArea);
                    ClearPointBaseImages[1].SetActive(!isCurrentArea);
                    ClearPointNum.gameObject.SetActive(false);
                    ClearPointBonusGO.SetActive(false);
                    AttachClearPointIcon.LoadImage(URLs.GetItemSmallURL(ItemMaster.GetClearPointItem().itemId)) ;
                    EventPointMessage.text = string.Empty;
                }
            }else if (GetIsDamageRankingAreaAndNamed(true, true)) {
                ClearPointGO.SetActive(true) ;
                ClearPointLabel.text = "ダメージポイント";
                ClearPointBaseImages[0].SetActive(true);
                ClearPointBaseImages[1].SetActive(false);
                ClearPointNum.gameObject.SetActive(false);
                ClearPointBonusGO.SetActive(false);
                AttachClearPointIcon.LoadImage(URLs.GetItemSmallURL(ItemMaster.GetDamagePointItem().itemId)) ;
                EventPointMessage.text = string.Empty;
            }

            // Shown only on a clear of a floor above 0 that has a configured tower stone reward.
            // The count text is filled here but stays hidden until the count-up.
            TowerStoneGO.SetActive(false) ;
            if(GameManager.Instance.GetIsGameClear())
            {
                int floor = DungeonManager.Instance.GetFloorByDungeonData(MyStatus.status.DungeonManager.GetSelectedDungeonData()) ;
                if(floor > 0)
                {
                    Reward towerStone = SystemSettings.GetChallengeAreaReward(DungeonId, floor);
                    if(towerStone != null)
                    {
                        TowerStoneGO.SetActive(true);
                        AttachTowerStoneIcon.LoadImage(URLs.GetItemSmallURL(towerStone.id)) ;
                        TowerStoneNum.gameObject.SetActive(false);
                        TowerStoneNum.text = towerStone.value.ToString();
                        TowerStoneLabel.text = SGUtils.GetName(towerStone.type, towerStone.id) ;
                    }
                }
            }

            RankingDownAnimation.gameObject.SetActive(false) ;
			RankingUpAnimation.gameObject.SetActive(false) ;

            if(GameManager.Instance.GetIsGameClear())
            {
                // The reward panel shows only for clear counts 1 and 2. A count of 2 or more reads
                // the difficulty table at ClearCount - 1, while count 1 reads the dungeon's own
                // first reward.
                bool IsShowReward = GameManager.Instance.GotData.ClearCount == 1 || GameManager.Instance.GotData.ClearCount == 2 ;
                this.Reward.SetActive(IsShowReward);
                HardIcon.ChangeImage(MyStatus.status.DungeonManager.GetSelectedDifficulty()) ;
                IsExistFirstReward = false ;

				DungeonData.FIRSTREWARD FirstReward = null ;

				if(GameManager.Instance.GotData.ClearCount == 1)
				{
					FirstReward = MyStatus.status.DungeonManager.GetSelectedDungeonData().firstReward ;
				}else if(GameManager.Instance.GotData.ClearCount >= 2)
				{
					FirstReward = SystemSettings.GetFirstRewardByDificulty(GameManager.Instance.GotData.ClearCount-1) ;
				}

                if(IsShowReward && FirstReward != null)
                {
                    RewardNum.gameObject.SetActive(IsShowReward);
                    RewardNum.text = FirstReward.value.ToString() ;
                    SGUtils.LoadIcon(AttachReward, FirstReward.type, FirstReward.id) ;
                    string rewardName = SGUtils.GetName(FirstReward.type, FirstReward.id) ;
                    RewardItemName.text = rewardName ;

                    IsExistFirstReward = true ;
                    // The reward unit starts at scale zero and pops to full size in the last got
                    // step or when the page completes.
                    this.RewardItemUnit.transform.localScale = Vector3.zero ;

                    SGUtils.SetRaritySprite(FirstReward.type, FirstReward.id, Rare) ;

                    if(FirstReward.type == 8)
					{
						// A type 8 first reward is added to the status while the page is built,
						// and the result is kept on the reward object.
						FirstReward.addShimobeResult = MyStatus.status.AddItem(new Reward(8, FirstReward.id, 1), false, null) ;
					}
				}
			}else{
				this.Reward.SetActive(false);
			}

			MyTips.ShowRandomTips(
				MyStatus.status.DungeonManager.GetSelectedDungeonData(),
				GameManager.Instance.GetIsGameClear());

			break;
		case 2:
			// Rank experience is added and its gauge started here, before the page slides in; the
			// rank unit waits off to the right until OnMovedResultPage brings it in.
			RedrawUserRankRankText(MyStatus.status.userRank) ;
			StartUserRankExpAnimation() ;
			ResultMyRankUnit.transform.localPosition = new Vector3(GameSettings.SCREEN_HEIGHT,
			                                                       ResultMyRankUnit.transform.localPosition.y,
			                                                       0.0f);

			List<ShimobeData> TeamShimobes = SGUtils.GetUseableShimobeList();
			int getExp = GameManager.Instance.GotData.GetSumExp(GameManager.Instance.GetIsGameClear(), GameManager.Instance.GetIsGameClear(), GameManager.Instance.GotData.ClearCount) ;

			ShimobeAddExpResults = new Result[GameSettings.MAX_SHIMOBE_COUNT];

			int ShimobeListIndex = 0 ;
			WaitAnimationCount = 0 ;
			// Slots are indexed by team position. The ShimobeManager lookup uses its own counter
			// that advances only for filled slots, so with slots 0 and 2 filled and slot 1 empty,
			// the lookups read indexes 0 and 1.
			for(int ii = 0 ; ii < TeamShimobes.Count ; ii++)
			{
				if(TeamShimobes[ii] != null)
				{
					WaitAnimationCount ++ ;
					ResultShimobeUnits[ii].gameObject.SetActive(true) ;
					ResultShimobeUnits[ii].Initialize(AttachResultShimobeUnits, ii, null);
					// Each shimobe gets the page's total exp times the event bonus for this area
					// and shimobe, truncated. For example, 250 × 1.5 gives 375, and 101 × 1.5
					// gives 151.
					int addExpForShimobe = (int)(getExp * EventDataMaster.GetExpBonus(DungeonId, (int)(TeamShimobes[ii].shimobeId)));
					ShimobeAddExpResults[ii] = TeamShimobes[ii].AddExp(addExpForShimobe, false);
					ResultShimobeUnits[ii].SetResult(ShimobeManager.Instance.GetShimobeByIndex(ShimobeListIndex, true).ShimobeData, ShimobeAddExpResults[ii], true, true) ;
					ShimobeListIndex ++ ;
				}else{
					ResultShimobeUnits[ii].gameObject.SetActive(false) ;
				}
			}
			break;
		}
		HideResultNextPageButton();
	}

	/// <summary>
	/// Runs once per result. A cleared run adds the dungeon's user exp scaled by the difficulty
	/// ratio, while a failed run adds 0 so that the gauge still plays.
	/// </summary>
	private void StartUserRankExpAnimation()
	{
		NetLog.Log.d("ResultScreen.StartUserRankExpAnimation", IsInitializeUserRankAnimation);
		if(IsInitializeUserRankAnimation == false) {
			IsInitializeUserRankAnimation = true;

			int getMyRankExp = MyStatus.status.DungeonManager.GetSelectedDungeonData().reward.userExp;
			float ratio= SystemSettings.GetUserRankExpRatioByDificulty ();
			// The value is truncated after scaling: 100 × 1.25 gives 125, and 99 × 1.25 gives 123.
			getMyRankExp = (int)(getMyRankExp * ratio);
			if (!GameManager.Instance.GetIsGameClear ()) {
				getMyRankExp = 0;
			}

			// The experience is applied to the status right away; the gauge only plays back the
			// stored result.
			MyRankAddExpResult = MyStatus.status.AddExp (getMyRankExp, false);
			
			long[] exps = UserRankMaster.userRankMaster.exp;
			ResultMyRankUnitNumberGauge.StartGaugeAnimation (MyRankAddExpResult, exps, OnCompleteMyRankExpAnimation, true, false);
			NetLog.Log.d("ResultScreen.StartUserRankExpAnimation MyRankAddExpResult", MyRankAddExpResult);
		}
	}

	private void RedrawUserRankRankText(int iRank)
	{
		ResultMyRankUnitText.text = "ユーザーランク" + " <size=50>" + iRank + "</size>";
	}

	/// <summary>
	/// Runs when the slide ends. It hides every page but the current one, which also hides the page
	/// that slid out, and starts that page's animations.
	/// </summary>
	public void OnMovedResultPage()
	{
		NetLog.Log.d("ResultScreen.OnMovedResultPage", CurrentResultID);
		IsMove = false ;
		for(int ii = 0 ; ii < RESULT_COUNT ; ii ++)
		{
			if(ResultPages[ii] != null)
			{
				ResultPages[ii].SetActive(ii == CurrentResultID);
			}
		}
		switch(CurrentResultID)
		{
		case 0:
			StartChestAnimation() ;
			break;
		case 1:
			StartGotAnimation() ;
			break;
		case 2:
			LeanTween.moveLocalX(ResultMyRankUnit, 0.0f, GameSettings.RESULT_PAGE_ANIMATIONTIME);

			// Finds the last filled slot, so that only its slide-in completion restarts the rank
			// gauge.
			int LastUseableIndex = 0 ;
			List<ShimobeData> TeamShimobes = SGUtils.GetUseableShimobeList();
			for(int ii = 0 ; ii < TeamShimobes.Count ; ii++)
			{
				if(TeamShimobes[ii] != null)
				{
					LastUseableIndex = ii ;
				}
			}

			for(int ii = 0 ; ii < TeamShimobes.Count ; ii++)
			{
				if(TeamShimobes[ii] != null)
				{
					bool IsLastUseableIndex = (ii == LastUseableIndex) ;
					// Slot ii starts after (ii + 1) times the delay, so slot 0 waits one delay and
					// slot 2 waits three.
					LeanTween.moveLocalX(ResultShimobeUnits[ii].gameObject,
					                     GameSettings.RESULT_SHIMOBEUNIT_BASEPOS.x,
					                     GameSettings.RESULT_PAGE_ANIMATIONTIME).
								setDelay((ii + 1)  * GameSettings.RESULT_SHIMOBEICON_MOVETIMEDELAY).setEase(LeanTweenType.easeOutSine)
								.setOnComplete(OnCompleteResultShimobeUnitAnimation, IsLastUseableIndex);
				}
			}
			break;
		}
	}

	public void OnCompleteResultShimobeUnitAnimation(object iValue)
	{
		NetLog.Log.d("ResultScreen.OnCompleteResultShimobeUnitAnimation", iValue);
		// Only the last filled slot passes true, which restarts the rank gauge with the stored
		// result.
		bool isLast = (bool)iValue;
		if(isLast)
		{
			long[] exps = UserRankMaster.userRankMaster.exp;
			ResultMyRankUnitNumberGauge.StartGaugeAnimation (MyRankAddExpResult, exps, OnCompleteMyRankExpAnimation, false, true);
		}
	}

	private void StartGotAnimation()
	{
		GotAnimationIndex = 0 ;
		StartNextGotAnimation() ;
	}

	/// <summary>
	/// Counts up one value per step. Each tween's completion waits
	/// RESULT_GOTNUM_ANIMATION_OFFSETTIME and then moves to the next step: 0 is coin, 1 is exp, 2
	/// is event points, damage points or tower stones, and 3 draws the ranking message and
	/// completes the page.
	/// </summary>
	private void StartNextGotAnimation()
	{
		NetLog.Log.d("ResultScreen.StartNextGotAnimation", GotAnimationIndex);
		switch(GotAnimationIndex)
		{
		case 0:
			int coin = GameManager.Instance.GotData.GetSumCoin(GameManager.Instance.GetIsGameClear(), GameManager.Instance.GetIsGameClear(), 0) ;
            NetLog.Log.i("ResultScreen.StartNextGotAnimation...coin:", coin);
            CoinNum.gameObject.SetActive(true);
			LeanTween.value(CoinNum.gameObject, 0.0f, (float)coin, GameSettings.RESULT_GOTNUM_ANIMATIONTIME).setOnUpdate(OnUpdateCoin).setOnComplete(OnCompleteResultGotAnimation);
			break;
		case 1:
			int exp = GameManager.Instance.GotData.GetSumExp(GameManager.Instance.GetIsGameClear(), GameManager.Instance.GetIsGameClear(), 0) ;
            NetLog.Log.i("ResultScreen.StartNextGotAnimation...exp:", exp);
            ExpNum.gameObject.SetActive(true);
			LeanTween.value(ExpNum.gameObject, 0.0f, (float)exp, GameSettings.RESULT_GOTNUM_ANIMATIONTIME).setOnUpdate(OnUpdateExp).setOnComplete(OnCompleteResultGotAnimation);
			break;
		case 2:
			if(GetIsEventPointRankingAreaAndNamed(false, false) && GameManager.Instance.GetIsGameClear() == true)
			{
				int clearPoint = GameManager.Instance.GotData.GetSumEventPoint(GameManager.Instance.GetIsGameClear(), GameManager.Instance.GetIsGameClear(), 0) ;
                NetLog.Log.i("ResultScreen.StartNextGotAnimation...eventPoint:", clearPoint);
                ClearPointNum.gameObject.SetActive(true);
				LeanTween.value(ClearPointNum.gameObject, 0.0f, (float)clearPoint, GameSettings.RESULT_GOTNUM_ANIMATIONTIME).setOnUpdate(OnUpdateClearPoint).setOnComplete(OnCompleteResultGotAnimation);

                // The bonus badge shows only when RPBoost is above 1, and the label shows it with
                // one decimal, for example 1.5.
                ClearPointBonusGO.SetActive((MyStatus.status.DungeonManager.RPBoost > 1f));
                BonusLabel.text = MyStatus.status.DungeonManager.RPBoost.ToString("f1") + "倍";

            }
            else if (GetIsDamageRankingAreaAndNamed(true, true))
            {
                Int64 damageScore = GameManager.Instance.MyWaveDamageData.GetTotalScore();
                NetLog.Log.i("ResultScreen.StartNextGotAnimation...damagePoint:", damageScore);
                ClearPointNum.gameObject.SetActive(true);
                // Clamps the score so it fits an int: a total of 3,000,000,000 is shown as
                // 2,147,483,647.
                int score = (damageScore <= int.MaxValue) ? (int)damageScore : int.MaxValue;
                LeanTween.value(ClearPointNum.gameObject, 0.0f, (float)score, GameSettings.RESULT_GOTNUM_ANIMATIONTIME).setOnUpdate(OnUpdateClearPoint).setOnComplete(OnCompleteResultGotAnimation);
            }
            else {
                bool isOpenTowerStone = false ;
                if(GameManager.Instance.GetIsGameClear())
                {
                    int floor = DungeonManager.Instance.GetFloorByDungeonData(MyStatus.status.DungeonManager.GetSelectedDungeonData()) ;
                    if(floor > 0)
                    {
                        Reward towerStone = SystemSettings.GetChallengeAreaReward(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, floor);
                        if(towerStone != null)
                        {
                            NetLog.Log.i("ResultScreen.StartNextGotAnimation...towerStone:", towerStone.id, towerStone.value);
                            isOpenTowerStone = true ;
                            TowerStoneNum.text = "0";
                            TowerStoneNum.gameObject.SetActive(true);
                            LeanTween.value(TowerStoneNum.gameObject, 0.0f, (float)towerStone.value, GameSettings.RESULT_GOTNUM_ANIMATIONTIME).setOnUpdate(OnUpdateTowerStone).setOnComplete(OnCompleteResultGotAnimation);

                        }
                    }
                }
                // With nothing to count in step 2, the page completes here and step 3 is never
                // reached.
                if(!isOpenTowerStone)
                {
                    NetLog.Log.i("ResultScreen.StartNextGotAnimation...no event");
                    CompletePageView() ;
                }
            }
			break;
		case 3:
			NetLog.Log.i("DrawEventPointMessage");
			DrawEventPointMessage();
			if(IsExistFirstReward)
			{
				this.RewardItemUnit.transform.localScale = Vector3.one ;
			}
			CompletePageView() ;
			break;
		}
	}

	/// <summary>
	/// Tween values are truncated, so 41.7 is shown as 41.
	/// </summary>
	private void OnUpdateCoin(float obj)
	{
		CoinNum.text = ((int)obj).ToString();
	}

	private void OnUpdateExp(float obj)
	{
		ExpNum.text = ((int)obj).ToString();
	}

	private void OnUpdateClearPoint(float obj)
	{
		ClearPointNum.text = ((int)obj).ToString();
	}

	private void OnUpdateTowerStone(float obj)
	{
		TowerStoneNum.text = ((int)obj).ToString();
	}

	/// <summary>
	/// Adds a pause between count-ups before the next step starts.
	/// </summary>
	private void OnCompleteResultGotAnimation()
	{
		TimerController.Instance.AddTimer(GameSettings.RESULT_GOTNUM_ANIMATION_OFFSETTIME, OnWaitResultGotAnimationOffset, null, null) ;
	}

	private void OnWaitResultGotAnimationOffset(TimerController.TIMER iTimer)
	{
		GotAnimationIndex ++;
		StartNextGotAnimation() ;
	}

	/// <summary>
	/// Builds the ranking text from EventSimulateData. The event point version needs a clear and a
	/// named player in the current ranking area; the damage version needs only the current damage
	/// ranking area and a named player.
	/// </summary>
	private void DrawEventPointMessage()
	{
		NetLog.Log.i("ResultScreen.DrawEventPointMessage");
		if(GetIsEventPointRankingAreaAndNamed(true, true))
		{
			if(GameManager.Instance.GetIsGameClear())
			{
				string rankChangeMsg = string.Empty ;
				// A larger rank number is a drop. Before 100 and after 120 gives +20, shown as a
				// down arrow with 20 and the down animation; before 120 and after 100 gives -20,
				// shown as an up arrow with 20.
				int diffRank = EventSimulateData.EventSimulateResponse.afterRank - EventSimulateData.EventSimulateResponse.beforeRank ;
				if(diffRank != 0)
				{
					rankChangeMsg = "(" ;
					if(diffRank > 0)
					{
						rankChangeMsg += "<color=#ff5000>↓" + diffRank + "</color>)" ;
						RankingDownAnimation.gameObject.SetActive(true) ;
						RankingDownAnimation.Play(0, 0) ;
					}else{
						rankChangeMsg += "<color=#00ffff>↑" + (-diffRank) + "</color>)" ;
						RankingUpAnimation.gameObject.SetActive(true) ;
						RankingUpAnimation.Play(0, 0) ;
					}
				}

				rankChangeMsg += "\n" ;
				int nextRank = EventSimulateData.EventSimulateResponse.nextRank ;
				EventPointMessage.text = SystemSettings.Words.Descriptions.RANKINGMSG_0_0
					+ EventSimulateData.EventSimulateResponse.afterRank
						+ SystemSettings.Words.Descriptions.RANKINGMSG_0_1 + rankChangeMsg  ;
				// The next target is shown only while nextRank is better than the current rank;
				// otherwise both lines show dashes.
				if(nextRank < EventSimulateData.EventSimulateResponse.afterRank)
				{
					EventPointMessage.text += SystemSettings.Words.Descriptions.RANKINGMSG_1_0 + nextRank.ToString() + SystemSettings.Words.Descriptions.RANKINGMSG_1_1 ;
					EventPointMessage.text += SystemSettings.Words.Descriptions.RANKINGMSG_2_0 + EventSimulateData.EventSimulateResponse.nextPoint.ToString() + SystemSettings.Words.Descriptions.RANKINGMSG_2_1;

				}else{
					EventPointMessage.text += SystemSettings.Words.Descriptions.RANKINGMSG_1_0 + "---" + SystemSettings.Words.Descriptions.RANKINGMSG_1_1 ;
					EventPointMessage.text += SystemSettings.Words.Descriptions.RANKINGMSG_2_0 + "---" + SystemSettings.Words.Descriptions.RANKINGMSG_2_1;
				}
			}
		}
		else if (GetIsDamageRankingAreaAndNamed(true, true)) {
			NetLog.Log.i("ResultScreen.DrawEventPointMessage...DamageRanking");
			string rankChangeMsg = string.Empty ;
			int diffRank = EventSimulateData.EventSimulateResponse.afterRank - EventSimulateData.EventSimulateResponse.beforeRank ;
			if(diffRank != 0)
			{
				rankChangeMsg = "(" ;
				if(diffRank > 0)
				{
					rankChangeMsg += "<color=#ff0000>↓" + diffRank + "</color>)" ;
					RankingDownAnimation.gameObject.SetActive(true) ;
					RankingDownAnimation.Play(0, 0) ;
				}else{
					rankChangeMsg += "<color=#0000ff>↑" + (-diffRank) + "</color>)" ;
					RankingUpAnimation.gameObject.SetActive(true) ;
					RankingUpAnimation.Play(0, 0) ;
				}
			}
			
			rankChangeMsg += "\n" ;
			int nextRank = EventSimulateData.EventSimulateResponse.nextRank ;
			EventPointMessage.text = SystemSettings.Words.Descriptions.RANKINGMSG_0_0D
				+ EventSimulateData.EventSimulateResponse.afterRank
					+ SystemSettings.Words.Descriptions.RANKINGMSG_0_1 + rankChangeMsg  ;
			if(nextRank < EventSimulateData.EventSimulateResponse.afterRank)
			{
				EventPointMessage.text += SystemSettings.Words.Descriptions.RANKINGMSG_1_0 + nextRank.ToString() + SystemSettings.Words.Descriptions.RANKINGMSG_1_1 ;
				EventPointMessage.text += SystemSettings.Words.Descriptions.RANKINGMSG_2_0 + EventSimulateData.EventSimulateResponse.nextPoint.ToString() + SystemSettings.Words.Descriptions.RANKINGMSG_2_2;
				
			}else{
				EventPointMessage.text += SystemSettings.Words.Descriptions.RANKINGMSG_1_0 + "---" + SystemSettings.Words.Descriptions.RANKINGMSG_1_1 ;
				EventPointMessage.text += SystemSettings.Words.Descriptions.RANKINGMSG_2_0 + "---" + SystemSettings.Words.Descriptions.RANKINGMSG_2_2;
			}
		}
	}

    /// <summary>
    /// Returns true only when the selected dungeon's area, or its parent, has the event point
    /// ranking type. With iIsCheckCurrent that area must also be the current ranking area, and with
    /// iIsCheckNamed APIInfo.Named must be set. A missing area gives false.
    /// </summary>
    private bool GetIsEventPointRankingAreaAndNamed(bool iIsCheckCurrent, bool iIsCheckNamed) {
        DungeonData.AREA_DATA areaData = DungeonData.GetAreaDataByAreaId(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
        bool isRankingArea = false;
        bool isNamed = false;
        if (areaData != null) {
            if (iIsCheckCurrent) {
                DungeonData.AREA_DATA currentRankingArea = DungeonData.GetCurrentRankingArea();
                if (currentRankingArea != null && areaData.GetAreaOrParentAreaId () == currentRankingArea.areaId) {
                    isRankingArea = DungeonData.GetEventType (areaData.GetAreaOrParentAreaId ()) == DungeonData.EVENTTYPE_EPRANKING;
                }
            } else {
                isRankingArea = DungeonData.GetEventType (areaData.GetAreaOrParentAreaId ()) == DungeonData.EVENTTYPE_EPRANKING;
            }
            
            if (iIsCheckNamed) {
                isNamed = APIInfo.Named;
            } else {
                isNamed = true;
            }
        }
        
        if (!isRankingArea) {
            return false;
        }
        if (!isNamed) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Works like the event point check, but with iIsCheckCurrent it compares and reads the type of
    /// the area itself rather than of its parent area.
    /// </summary>
    private bool GetIsDamageRankingAreaAndNamed(bool iIsCheckCurrent, bool iIsCheckNamed) {
        DungeonData.AREA_DATA areaData = DungeonData.GetAreaDataByAreaId(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
        bool isRankingArea = false;
        bool isNamed = false;
        if (areaData != null) {
            if (iIsCheckCurrent) {
                DungeonData.AREA_DATA currentRankingArea = DungeonData.GetCurrentRankingArea();
                if (currentRankingArea != null && areaData.areaId == currentRankingArea.areaId) {
                    isRankingArea = DungeonData.GetEventType (areaData.areaId) == DungeonData.EVENTTYPE_DAMAGERANKING;
                }
            } else {
                isRankingArea = DungeonData.GetEventType (areaData.GetAreaOrParentAreaId()) == DungeonData.EVENTTYPE_DAMAGERANKING;
            }
            
            if (iIsCheckNamed) {
                isNamed = APIInfo.Named;
            } else {
                isNamed = true;
            }
        }
        
        if (!isRankingArea) {
            return false;
        }
        if (!isNamed) {
            return false;
        }
        return true;
    }

	/// <summary>
	/// Starts every chest unit, passing the callback only to the last one so the NextButton appears
	/// once. With no chests, the button appears at once.
	/// </summary>
	private void StartChestAnimation()
	{
		if(GameManager.Instance.GotData.Chests.Count > 0)
		{
			for(int ii = 0 ; ii < GameManager.Instance.GotData.Chests.Count ; ii ++)
			{
				if(ii == GameManager.Instance.GotData.Chests.Count - 1)
				{
					ChestsTarget.transform.GetChild(ii).GetComponent<ResultChestUnit>().Show(ShowResultNextPageButton);
				}else{
					ChestsTarget.transform.GetChild(ii).GetComponent<ResultChestUnit>().Show(null);
				}
			}
		}else{
			ShowResultNextPageButton() ;
		}
	}

	/// <summary>
	/// Skips each chest unit to its shown state; it reads children by index in chest order.
	/// </summary>
	private void ForceCompleteChestAnimation()
	{
		if(GameManager.Instance.GotData.Chests.Count > 0)
		{
			for(int ii = 0 ; ii < GameManager.Instance.GotData.Chests.Count ; ii ++)
			{
				ChestsTarget.transform.GetChild(ii).GetComponent<ResultChestUnit>().Shown();
			}
		}
	}

	private void HideResultNextPageButton()
	{
		ResultPages[CurrentResultID].transform.FindChild("NextButton").gameObject.SetActive(false);
	}

	/// <summary>
	/// Plays the page's scenario only on a clear, and only the first time the button appears on
	/// that page.
	/// </summary>
	private void ShowResultNextPageButton()
	{
		if(!IsShownNextPageButton)
		{
			IsShownNextPageButton = true;
			ResultPages[CurrentResultID].transform.FindChild("NextButton").gameObject.SetActive(true);
			if(GameManager.Instance.GetIsGameClear())
			{
				switch(CurrentResultID)
				{
				case 0:
					Scenario.Instance.PlayScenario("GameGotChest");
					break;
				case 1:
					Scenario.Instance.PlayScenario("GameGotReward");
					break;
				case 2:
					Scenario.Instance.PlayScenario("GameGotExp");
					break;
				}
			}
		}
	}

	/// <summary>
	/// When the gauge finishes, a level-up opens the rank-up dialog and refills energy, and the
	/// team unit animation waits for that dialog to close; without a level-up it starts at once.
	/// </summary>
	private void OnCompleteMyRankExpAnimation(bool iIsLast, bool iIsLevelUp, int iLevel) {
		if (iIsLast) {
			if(iIsLevelUp) {
				UserRankUpInfoDialog.ShowUserRankUpInfoDialog(MyRankAddExpResult.beforeLevel, MyRankAddExpResult.afterLevel, OnCloseUserRankUpDialog);
				MyStatus.status.FullRecoverEnergy();
			}else{
                StartShimobeUnitAnimation();
			}
		}
        // ユーザーランクエフェクト表示、数値反映、注意：1度のみ実行するようにする
        if (!IsShowRankUpEffect || !iIsLast) {
            // Intermediate calls may trigger the effect each time, while the final call triggers
            // it only if no earlier call already did. That way a level-up reported on the last
            // call alone still plays exactly once.
            if (iIsLevelUp) {
                IsShowRankUpEffect = true;
                RedrawUserRankRankText(iLevel);
                SoundManager.Instance.PlayTopCharacterVoice("voice-rankup");
                MyRankUpAnimator.SetTrigger("levelup");
            }
        }
	}

	private void OnCloseUserRankUpDialog()
	{
		StartShimobeUnitAnimation();
	}

	/// <summary>
	/// Snaps the current page to its final state once. Page 0 skips the chest animations, page 1
	/// sets every count to its total and grants the tower stone, and page 2 finishes the gauges and
	/// shows the button.
	/// </summary>
	private void CompletePageView()
	{
		if(!IsCompletedPageView)
		{
			IsCompletedPageView = true ;
			// Guards against a CurrentResultID beyond the pages array.
			if(CurrentResultID >= this.ResultPages.Length)
			{
				return ;
			}
			switch(CurrentResultID)
			{
			case 0:
				ForceCompleteChestAnimation() ;
				break;
			case 1:
				// Setting 99 means a timer still pending from a count-up raises the index to 100,
				// which matches no case, so the sequence stops.
				GotAnimationIndex = 99 ;
				int coin = GameManager.Instance.GotData.GetSumCoin(GameManager.Instance.GetIsGameClear(), GameManager.Instance.GetIsGameClear(), 0) ;
				int exp = GameManager.Instance.GotData.GetSumExp(GameManager.Instance.GetIsGameClear(), GameManager.Instance.GetIsGameClear(), 0) ;

				CoinNum.gameObject.SetActive(true);
				LeanTween.cancel(CoinNum.gameObject);
				CoinNum.text = coin.ToString();
				ExpNum.gameObject.SetActive(true);
				LeanTween.cancel(ExpNum.gameObject);
				ExpNum.text = exp.ToString();

                if (GetIsEventPointRankingAreaAndNamed(false, false)) {
                    if (GameManager.Instance.GetIsGameClear ()) {
                        int clearPoint = GameManager.Instance.GotData.GetSumEventPoint (GameManager.Instance.GetIsGameClear (), GameManager.Instance.GetIsGameClear (), 0);
                        ClearPointNum.gameObject.SetActive (true);
                        LeanTween.cancel (ClearPointNum.gameObject);
                        ClearPointNum.text = clearPoint.ToString ();

                        ClearPointBonusGO.SetActive ((MyStatus.status.DungeonManager.RPBoost > 1f));
                        BonusLabel.text = MyStatus.status.DungeonManager.RPBoost.ToString ("f1") + "倍";
                        if (GetIsEventPointRankingAreaAndNamed (true, true)) {
                            DrawEventPointMessage ();
                        }
                        // ClearPoint 終わり
                    }
                } else if (GetIsDamageRankingAreaAndNamed(true, true)) {
                    Int64 damageScore = GameManager.Instance.MyWaveDamageData.GetTotalScore();
                    NetLog.Log.i("ResultScreen.StartNextGotAnimation...damagePoint:", damageScore);
                    ClearPointNum.gameObject.SetActive(true);
                    int score = (damageScore <= int.MaxValue) ? (int)damageScore : int.MaxValue;
                    LeanTween.cancel(ClearPointNum.gameObject);
                    ClearPointNum.text = score.ToString();
                    DrawEventPointMessage();
                }

                if(IsExistFirstReward)
				{
					this.RewardItemUnit.transform.localScale = Vector3.one ;
				}

                if(GameManager.Instance.GetIsGameClear())
                {
                    int floor = DungeonManager.Instance.GetFloorByDungeonData(MyStatus.status.DungeonManager.GetSelectedDungeonData()) ;
                    if(floor > 0)
                    {
                        Reward towerStone = SystemSettings.GetChallengeAreaReward(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, floor);
                        if(towerStone != null)
                        {
                            NetLog.Log.i("ResultScreen.StartNextGotAnimation...towerStone:", towerStone.id, towerStone.value);
                            TowerStoneNum.gameObject.SetActive(true);
                            TowerStoneNum.text = towerStone.value.ToString();

                            // The tower stone is granted here, and the IsCompletedPageView guard
                            // limits the grant to once per page.
                            MyStatus.status.AddItem(towerStone, false, null) ;
                        }
                    }
                }

				// On page 1, the NextButton appears only after the tips animation ends.
				MyTips.StartAnimation(OnEndTipsAnimation) ;

				break;
			case 2:
				// Cancels the slides of the rank unit and team units and places them at their
				// resting positions, so a tap during the slide-in does not leave them halfway.
				LeanTween.cancel(ResultMyRankUnit);
				ResultMyRankUnit.transform.localPosition = new Vector3(0.0f, ResultMyRankUnit.transform.localPosition.y, 0.0f);
				ResultMyRankUnitNumberGauge.CompleteGaugeAnimation();

				StartShimobeUnitAnimation();

				for(int ii = 0 ; ii < ResultShimobeUnits.Length ; ii ++)
				{
					if(ResultShimobeUnits[ii] != null)
					{
						LeanTween.cancel(ResultShimobeUnits[ii].gameObject) ;
						ResultShimobeUnits[ii].transform.localPosition = new Vector3(GameSettings.RESULT_SHIMOBEUNIT_BASEPOS.x, ResultShimobeUnits[ii].transform.localPosition.y, ResultShimobeUnits[ii].transform.localPosition.z);
						ResultShimobeUnits[ii].SkipGaugeAnimation() ;
					}
				}

				ShowResultNextPageButton();

				break;
			}
		}
	}

	private void OnEndTipsAnimation()
	{
		ShowResultNextPageButton();
	}

	public GameObject GetCurrentPage()
	{
		return ResultPages[CurrentResultID];
	}

	/// <summary>
	/// Called once per team unit as it finishes. With 3 filled slots, the third call reaches zero
	/// and completes the page; calls made at zero are ignored.
	/// </summary>
	public void DecWaitAnimationCount()
	{
		if(WaitAnimationCount <= 0) {
			return;
		}

		WaitAnimationCount -- ;
		if(WaitAnimationCount == 0)
		{
			WaitAnimationCount = 0 ;
			LastDappiAnimationIndex = 0 ;
			CompletePageView();
		}
	}

	private void OnCloseDappiAnimationDialog()
	{
	}

	/// <summary>
	/// A tap completes the current page, but only while the screen is shown and no slide is
	/// running.
	/// </summary>
	public void OnTapScreen()
	{
		NetLog.Log.d("ResultScreen.OnTapScreen", IsShow, IsMove);
		if(IsShow && !IsMove)
		{
            if(!IsCompletedPageView)
            {
                CompletePageView() ;
            }
		}
	}

	public void OnMouseDownButton(GameObject iButton)
	{
        NetLog.Log.d("ResultScreen.OnMouseDownButton...", iButton.name);
		if(iButton.GetComponent<ButtonAnimator>() != null)
		{
            iButton.GetComponent<ButtonAnimator>().ShowButtonAnimation();
		}
	}

	public ResultShimobeUnit GetResultShimobeUnit(int iIndex)
	{
		return ResultShimobeUnits[iIndex] ;
	}

	private void StartShimobeUnitAnimation()
    {
        NetLog.Log.d("ResultScreen.StartShimobeUnitAnimation:", ResultShimobeUnits.Length);
		for(int ii = 0 ; ii < ResultShimobeUnits.Length ; ii ++)
		{
			if(ResultShimobeUnits[ii] != null)
			{
				ResultShimobeUnits[ii].StartAnimation();
			}
		}
	}

	/// <summary>
	/// Activates the screen object only on the first call after it was hidden.
	/// </summary>
	private void Show()
	{
        NetLog.Log.d("ResultScreen.Show IsShow:", IsShow);
		if(!IsShow)
		{
			IsShow = true ;
			ResultScreenGO.SetActive(true);
		}
	}

	/// <summary>
	/// Without iIsForce, it hides only a screen marked as shown; with iIsForce, it deactivates the
	/// object regardless.
	/// </summary>
	private void Hide(bool iIsForce)
	{
		if(IsShow || iIsForce)
		{
			IsShow = false ;
			ResultScreenGO.SetActive(false);
		}
	}
}
