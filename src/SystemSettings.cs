/*
 * Holds the game's text and tuning data in two static objects, Words and Parameters, which
 * Initialize fills by mapping a JSON document, and offers lookups over them. Text properties of
 * WORDS store the raw string and return it expanded by GetReplacedWords on every read, which swaps
 * bracketed tokens for other WORDS properties or for live player counts from MyStatus.status. The
 * remaining static methods scan Parameters arrays for an entry by id, type, area or scene name, or
 * index the difficulty tables by the dungeon manager's selected difficulty. Initialize has to run
 * before any lookup, and before any text containing a word token is read.
 */
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using UnityEngine;

/// <summary>
/// The nested types are public so the JSON mapper can build them, and their public member names are
/// the JSON keys. An instance of SystemSettings itself carries no data; everything it maps lands in
/// the two static properties further down.
/// </summary>
public class SystemSettings {

	public class WORDS
	{
        /// <summary>
        /// Longer dialog and screen texts, reached through Descriptions. Being a value type,
        /// reading Words.Descriptions yields a copy, so changing one text means copying the struct,
        /// setting the property and assigning the whole struct back to Descriptions; assigning a
        /// property directly on the Descriptions result does not compile.
        /// </summary>
        public struct DESCRIPTIONS
        {
            /// <summary>
            /// These fields are private, and the mapper writes public members only, so a field with
            /// a matching property below gets its value through that property; the JSON key is
            /// therefore the property name, for example DUNGEON_MAP for DungeonMap.
            /// </summary>
            string DungeonMap;
            string DungeonMenu;
            string DungeonSelect;
            string EnergyShop;
            string GemShop;
            string ShimobeMenu;
            string ShimobeSelect;
            string NewsTop;
            string MessageTop;
            string MessageReceiveDescription;
            string RankingTop;
            string GachaDetail;
            string RankTop;
            string EnergyShopConfirm;
            string EnergyIsFull;
            string EnergyShopComplete;
            string EnergyVideoHeal;
            string ChallengeKeyAddedByMovie;
            string DailyKeyAddedByMovie;
            string NoMessage;
            string MessageAllRecieve;
            string MessageCombinedRecieve1;
            string MessageCombinedRecieve2;
            string EnergyEmpty;
            string CoinEmpty;
            string GemEmpty;
            string PaidGemEmpty;
            string ItemEmpty;
            string LoginRetryMessage;
            string ServerErrorRetryMessage;
            string ReturnTitleMessage;
            string PurchaseFailed;
            string PurchaseCancelled;
            string PurchaseSuccessful;
            string PrepareFaild;
            string ConfirmBoosterItemMessage;
            string EditSelfIntro;
            string AssociateSuccess;
            string AssociateReward;
            string EditDeckName;
            string DailyLoginBonus;
            string PushEnergyMax;
            string PushTimeDungeonOK;
            string DappiSelect;
            string ItemReceive;
            string MessageDelete;
            string NotView;
            string FacebookLinkAnotherDevice;
            string FacebookLinkConfirm;
            string TransferCancelConfirm;
            string CacheClear;
            string CachaClearComp;
            string DungeonFriend;
            string CloudFriend;
            string AppUpdateIos;
            string AppUpdateAndroid;
            string ArbitaryAppUpdateIos;
            string ArbitaryAppUpdateAndroid;
            string ArbitaryAppUpdateGemShop;
            string NoneSelectShimobe;
            string EditUserName;
            string ReviewPrevMessage;
            string ReviewMessage;
            string ReviewComplete;
            string NameEntryComplete;
            string RankingReward;
            string NotExistRanking;
            string InputError;
            string UnityAdError;
            string GachaRate;
            string DappiInfo;
            string DappiInfoItemWarning;
            string DappiInfoAttention;
            string DappiInfoAlready;
            string DappiInfoNotYet;
            string DappiGemConfirm;
            string DappiItemConfirm;
            string ItemList;
            string GachaConflict1;
            string GachaConflict2;
            string AgeVerification;
            string ItemListEmpty;
            string GemLimit;
            string GemShopTimeLimit;
            string DeckEditCancelConfirm;
            string NoTreasure;
            string OverrankWarning1;
            string OverrankWarning2;
            string CopyRight;
            string GemBreakdown;
            string ReplayBonus1;
            string ReplayBonus2;
            string InputName;
            string InputSelfInfo;
            string RankingRewardNone;
            string RankingRewardWarning;
            string RankingResultWarning;
            string GachaBonus;
            /// <summary>
            /// OooMessageHP, OooMessageAttack and OooMessageHealing are filled through
            /// OOO_STATUSUP_MESSAGE_HP, OOO_STATUSUP_MESSAGE_ATTACK and
            /// OOO_STATUSUP_MESSAGE_HEALING, whose names do not follow the field names, so a JSON
            /// key has to be matched against the property list, not derived from the field.
            /// </summary>
            string OooMessageW0;
            string OooMessageHP;
            string OooMessageAttack;
            string OooMessageHealing;
            string OooMessageW1;
            string OooMessageA0;
            string OooMessageA1;
            string OooMessageA2;
            string OooStatusUpMessageW0;
            string OooStatusUpMessageW1;
            string OooChestUpMessageW0;
            string OooChestUpMessageW1;
            string ItemExchangeResetMessage;
            string ItemExchangeConfirmMes0;
            string ItemExchangeConfirmMes1;
            string ItemExchangeConfirmMes2;
            string ItemExchangeConfirmMes3;
            string ItemExchangeConfirmMes4;
            string ItemExchangeConfirmMes5;
            string UseExpStoneDialogMessage;
            string SelectShimobeForExpStone;
            string ForceReturnTitle;
            string GemShopProcessQueue;
            string RankingMsg0_0d;
            string RankingMsg0_0;
            string RankingMsg0_1;
            string RankingMsg1_0;
            string RankingMsg1_1;
            string RankingMsg2_0;
            string RankingMsg2_1;
            string RankingMsg2_2;
            string PushTreasureMax;
            string IOSPushTreasureMax;
            string RankRelease;
            string EPRewardDescG;
            string EPRewardDesc0;
            string EPRewardDesc1;
            string NotRankingEvent;
            string DungeonMapRanking0;
            string DungeonMapRanking1;
            string DungeonMapEP0;
            string DungeonMapEP1;
            string DungeonMapRankingNoName;
            string DungeonMapEPNoName;
            string DungeonMapBoosterMessage;
            string BoosterDoubleError;
            string BoosterDoubleErrorOther;
            string BoosterUnlock;
            string BoosterQuery;
            string ChangePhoneConfirm;
            string ChangePhoneIssued;
            string ExpBonusEventInfo;
            string TotalDamageRankingInfo;
            string TodayDamageRankingInfo;

            /// <summary>
            /// Every property in this struct repeats one shape: get passes the raw field through
            /// GetReplacedWords, set stores the value unchanged. A field the JSON never filled is
            /// null, and reads back as an empty string because GetReplacedWords turns null into
            /// empty before scanning.
            /// </summary>
            public string DUNGEON_MAP { get { return SystemSettings.GetReplacedWords(this.DungeonMap); } set { this.DungeonMap = value; } }
            public string ENERGY_SHOP { get { return SystemSettings.GetReplacedWords(this.EnergyShop); } set { this.EnergyShop = value; } }
            public string GEM_SHOP { get { return SystemSettings.GetReplacedWords(this.GemShop); } set { this.GemShop = value; } }
            public string SHIMOBE_MENU { get { return SystemSettings.GetReplacedWords(this.ShimobeMenu); } set { this.ShimobeMenu = value; } }
            public string SHIMOBE_SELECT { get { return SystemSettings.GetReplacedWords(this.ShimobeSelect); } set { this.ShimobeSelect = value; } }
            public string NEWS_TOP { get { return SystemSettings.GetReplacedWords(this.NewsTop); } set { this.NewsTop = value; } }
            public string MESSAGE_TOP { get { return SystemSettings.GetReplacedWords(this.MessageTop); } set { this.MessageTop = value; } }
            public string MESSAGE_RECEIVE_DESCRIPTION { get { return SystemSettings.GetReplacedWords(this.MessageReceiveDescription); } set { this.MessageReceiveDescription = value; } }
            public string RANKING_TOP { get { return SystemSettings.GetReplacedWords(this.RankingTop); } set { this.RankingTop = value; } }
            public string GACHA_DETAIL { get { return SystemSettings.GetReplacedWords(this.GachaDetail); } set { this.GachaDetail = value; } }
            public string RANK_TOP { get { return SystemSettings.GetReplacedWords(this.RankTop); } set { this.RankTop = value; } }
            public string ENERGY_SHOP_CONFIRM { get { return SystemSettings.GetReplacedWords(this.EnergyShopConfirm); } set { this.EnergyShopConfirm = value; } }
            public string ENERGY_IS_FULL { get { return SystemSettings.GetReplacedWords(this.EnergyIsFull); } set { this.EnergyIsFull = value; } }
            public string ENERGY_SHOP_COMPLETE { get { return SystemSettings.GetReplacedWords(this.EnergyShopComplete); } set { this.EnergyShopComplete = value; } }
            public string ENERGY_VIDEO_HEAL { get { return SystemSettings.GetReplacedWords(this.EnergyVideoHeal); } set { this.EnergyVideoHeal = value; } }
            public string CHALLENGEKEY_ADDED_BYMOVIE { get { return SystemSettings.GetReplacedWords(this.ChallengeKeyAddedByMovie); } set { this.ChallengeKeyAddedByMovie = value; } }
            public string DAILYKEY_ADDED_BYMOVIE { get { return SystemSettings.GetReplacedWords(this.DailyKeyAddedByMovie); } set { this.DailyKeyAddedByMovie = value; } }
            public string NO_MESSAGE { get { return SystemSettings.GetReplacedWords(this.NoMessage); } set { this.NoMessage = value; } }
            public string MESSAGE_ALL_RECEIVE { get { return SystemSettings.GetReplacedWords(this.MessageAllRecieve); } set { this.MessageAllRecieve = value; } }
            public string MESSAGE_COMBINED_RECEIVE1 { get { return SystemSettings.GetReplacedWords(this.MessageCombinedRecieve1); } set { this.MessageCombinedRecieve1 = value; } }
            public string MESSAGE_COMBINED_RECEIVE2 { get { return SystemSettings.GetReplacedWords(this.MessageCombinedRecieve2); } set { this.MessageCombinedRecieve2 = value; } }
            public string ENERGY_EMPTY { get { return SystemSettings.GetReplacedWords(this.EnergyEmpty); } set { this.EnergyEmpty = value; } }
            public string COIN_EMPTY { get { return SystemSettings.GetReplacedWords(this.CoinEmpty); } set { this.CoinEmpty = value; } }
            public string GEM_EMPTY { get { return SystemSettings.GetReplacedWords(this.GemEmpty); } set { this.GemEmpty = value; } }
            public string PAIDGEM_EMPTY { get { return SystemSettings.GetReplacedWords(this.PaidGemEmpty); } set { this.PaidGemEmpty = value; } }
            public string ITEM_EMPTY { get { return SystemSettings.GetReplacedWords(this.ItemEmpty); } set { this.ItemEmpty = value; } }
            public string LOGIN_RETRY_MESSAGE { get { return SystemSettings.GetReplacedWords(this.LoginRetryMessage); } set { this.LoginRetryMessage = value; } }
            public string SERVER_ERROR_RETRY_MESSAGE { get { return SystemSettings.GetReplacedWords(this.ServerErrorRetryMessage); } set { this.ServerErrorRetryMessage = value; } }
            public string RETURN_TITLE_MESSAGE { get { return SystemSettings.GetReplacedWords(this.ReturnTitleMessage); } set { this.ReturnTitleMessage = value; } }
            public string PURCHASE_FAILED { get { return SystemSettings.GetReplacedWords(this.PurchaseFailed); } set { this.PurchaseFailed = value; } }
            public string PURCHASE_CANCELLED { get { return SystemSettings.GetReplacedWords(this.PurchaseCancelled); } set { this.PurchaseCancelled = value; } }
            public string PURCHASE_SUCCESSFUL { get { return SystemSettings.GetReplacedWords(this.PurchaseSuccessful); } set { this.PurchaseSuccessful = value; } }
            public string PREPARED_FAILD { get { return SystemSettings.GetReplacedWords(this.PrepareFaild); } set { this.PrepareFaild = value; } }
            public string CONFIRM_BOOSTER_ITEM_MESSAGE { get { return SystemSettings.GetReplacedWords(this.ConfirmBoosterItemMessage); } set { this.ConfirmBoosterItemMessage = value; } }
            public string EDIT_SELF_INTRO { get { return SystemSettings.GetReplacedWords(this.EditSelfIntro); } set { this.EditSelfIntro = value; } }
            public string ASSOCIATE_SUCCESS { get { return SystemSettings.GetReplacedWords(this.AssociateSuccess); } set { this.AssociateSuccess = value; } }
            public string ASSOCIATE_REWARD { get { return SystemSettings.GetReplacedWords(this.AssociateReward); } set { this.AssociateReward = value; } }
            public string EDIT_DECK_NAME { get { return SystemSettings.GetReplacedWords(this.EditDeckName); } set { this.EditDeckName = value; } }
            public string DAILY_LOGIN_BONUS { get { return SystemSettings.GetReplacedWords(this.DailyLoginBonus); } set { this.DailyLoginBonus = value; } }
            public string PUSH_ENERGY_MAX { get { return SystemSettings.GetReplacedWords(this.PushEnergyMax); } set { this.PushEnergyMax = value; } }
            public string PUSH_TIMEDUNGEON_OK { get { return SystemSettings.GetReplacedWords(this.PushTimeDungeonOK); } set { this.PushTimeDungeonOK = value; } }
            public string DAPPI_SELECT { get { return SystemSettings.GetReplacedWords(this.DappiSelect); } set { this.DappiSelect = value; } }
            public string ITEM_RECEIVE { get { return SystemSettings.GetReplacedWords(this.ItemReceive); } set { this.ItemReceive = value; } }
            public string MESSAGE_DELETE { get { return SystemSettings.GetReplacedWords(this.MessageDelete); } set { this.MessageDelete = value; } }
            public string NOT_VIEW { get { return SystemSettings.GetReplacedWords(this.NotView); } set { this.NotView = value; } }
            public string FACEBOOK_LINK_ANOTHER_DEVICE { get { return SystemSettings.GetReplacedWords(this.FacebookLinkAnotherDevice); } set { this.FacebookLinkAnotherDevice = value; } }
            public string FACEBOOK_LINK_CONFIRM { get { return SystemSettings.GetReplacedWords(this.FacebookLinkConfirm); } set { this.FacebookLinkConfirm = value; } }
            public string TRANSFER_CANCEL_CONFIRM { get { return SystemSettings.GetReplacedWords(this.TransferCancelConfirm); } set { this.TransferCancelConfirm = value; } }
            public string CACHE_CLEAR { get { return SystemSettings.GetReplacedWords(this.CacheClear); } set { this.CacheClear = value; } }
            public string CACHE_CLEAR_COMP { get { return SystemSettings.GetReplacedWords(this.CachaClearComp); } set { this.CachaClearComp = value; } }
            public string DUNGEON_FRIEND { get { return SystemSettings.GetReplacedWords(this.DungeonFriend); } set { this.DungeonFriend = value; } }
            public string CLOUD_FRIEND { get { return SystemSettings.GetReplacedWords(this.CloudFriend); } set { this.CloudFriend = value; } }
            public string APP_UPDATE_IOS { get { return SystemSettings.GetReplacedWords(this.AppUpdateIos); } set { this.AppUpdateIos = value; } }
            public string APP_UPDATE_ANDROID { get { return SystemSettings.GetReplacedWords(this.AppUpdateAndroid); } set { this.AppUpdateAndroid = value; } }
            public string ARBITARY_APP_UPDATE_IOS { get { return SystemSettings.GetReplacedWords(this.ArbitaryAppUpdateIos); } set { this.ArbitaryAppUpdateIos = value; } }
            public string ARBITARY_APP_UPDATE_ANDROID { get { return SystemSettings.GetReplacedWords(this.ArbitaryAppUpdateAndroid); } set { this.ArbitaryAppUpdateAndroid = value; } }
            public string ARBITARY_APP_UPDATE_GEM_SHOP { get { return SystemSettings.GetReplacedWords(this.ArbitaryAppUpdateGemShop); } set { this.ArbitaryAppUpdateGemShop = value; } }
            public string NONE_SELECT_SHIMOBE { get { return SystemSettings.GetReplacedWords(this.NoneSelectShimobe); } set { this.NoneSelectShimobe = value; } }
            public string EDIT_USER_NAME { get { return SystemSettings.GetReplacedWords(this.EditUserName); } set { this.EditUserName = value; } }
            /// <summary>
            /// REVIEW_PREVMESSAGE fills ReviewPrevMessage even though it is declared after the
            /// other two review properties; mapping goes by name, so declaration order has no
            /// effect.
            /// </summary>
            public string REVIEW_MESSAGE { get { return SystemSettings.GetReplacedWords(this.ReviewMessage); } set { this.ReviewMessage = value; } }
            public string REVIEW_COMPLETE { get { return SystemSettings.GetReplacedWords(this.ReviewComplete); } set { this.ReviewComplete = value; } }
            public string REVIEW_PREVMESSAGE { get { return SystemSettings.GetReplacedWords(this.ReviewPrevMessage); } set { this.ReviewPrevMessage = value; } }
            public string NAME_ENTRY_COMPLETE { get { return SystemSettings.GetReplacedWords(this.NameEntryComplete); } set { this.NameEntryComplete = value; } }
            public string RANKING_REWARD { get { return SystemSettings.GetReplacedWords(this.RankingReward); } set { this.RankingReward = value; } }
            public string NOT_EXIST_RANKING { get { return SystemSettings.GetReplacedWords(this.NotExistRanking); } set { this.NotExistRanking = value; } }
            public string INPUT_ERROR { get { return SystemSettings.GetReplacedWords(this.InputError); } set { this.InputError = value; } }
            public string UNITYAD_ERROR { get { return SystemSettings.GetReplacedWords(this.UnityAdError); } set { this.UnityAdError = value; } }
            public string GACHA_RATE { get { return SystemSettings.GetReplacedWords(this.GachaRate); } set { this.GachaRate = value; } }
            public string DAPPI_INFO { get { return SystemSettings.GetReplacedWords(this.DappiInfo); } set { this.DappiInfo = value; } }
            public string DAPPI_INFO_ITEM_WARNING { get { return SystemSettings.GetReplacedWords(this.DappiInfoItemWarning); } set { this.DappiInfoItemWarning = value; } }
            public string DAPPI_INFO_ATTENTION { get { return SystemSettings.GetReplacedWords(this.DappiInfoAttention); } set { this.DappiInfoAttention = value; } }
            public string DAPPI_INFO_ALREADY { get { return SystemSettings.GetReplacedWords(this.DappiInfoAlready); } set { this.DappiInfoAlready = value; } }
            public string DAPPI_INFO_NOTYET { get { return SystemSettings.GetReplacedWords(this.DappiInfoNotYet); } set { this.DappiInfoNotYet = value; } }
            public string DAPPI_GEM_CONFIRM { get { return SystemSettings.GetReplacedWords(this.DappiGemConfirm); } set { this.DappiGemConfirm = value; } }
            public string DAPPI_ITEM_CONFIRM { get { return SystemSettings.GetReplacedWords(this.DappiItemConfirm); } set { this.DappiItemConfirm = value; } }
            public string ITEM_LIST { get { return SystemSettings.GetReplacedWords(this.ItemList); } set { this.ItemList = value; } }
            public string GACHA_CONFLICT1 { get { return SystemSettings.GetReplacedWords(this.GachaConflict1); } set { this.GachaConflict1 = value; } }
            public string GACHA_CONFLICT2 { get { return SystemSettings.GetReplacedWords(this.GachaConflict2); } set { this.GachaConflict2 = value; } }
            public string AGE_VERIFICATION { get { return SystemSettings.GetReplacedWords(this.AgeVerification); } set { this.AgeVerification = value; } }
            public string ITEM_LIST_EMPTY { get { return SystemSettings.GetReplacedWords(this.ItemListEmpty); } set { this.ItemListEmpty = value; } }
            public string GEM_LIMIT { get { return SystemSettings.GetReplacedWords(this.GemLimit); } set { this.GemLimit = value; } }
            public string GEM_SHOP_TIME_LIMIT { get { return SystemSettings.GetReplacedWords(this.GemShopTimeLimit); } set { this.GemShopTimeLimit = value; } }
            public string DECK_EDIT_CANCEL_CONFIRM { get { return SystemSettings.GetReplacedWords(this.DeckEditCancelConfirm); } set { this.DeckEditCancelConfirm = value; } }
            public string NO_TREASURE { get { return SystemSettings.GetReplacedWords(this.NoTreasure); } set { this.NoTreasure = value; } }
            public string OVERRANKWARNING1 { get { return SystemSettings.GetReplacedWords(this.OverrankWarning1); } set { this.OverrankWarning1 = value; } }
            public string OVERRANKWARNING2 { get { return SystemSettings.GetReplacedWords(this.OverrankWarning2); } set { this.OverrankWarning2 = value; } }
            public string COPY_RIGHT { get { return SystemSettings.GetReplacedWords(this.CopyRight); } set { this.CopyRight = value; } }
            public string GEM_BREAKDOWN { get { return SystemSettings.GetReplacedWords(this.GemBreakdown); } set { this.GemBreakdown = value; } }
            public string REPLAY_BONUS_1 { get { return SystemSettings.GetReplacedWords(this.ReplayBonus1); } set { this.ReplayBonus1 = value; } }
            public string REPLAY_BONUS_2 { get { return SystemSettings.GetReplacedWords(this.ReplayBonus2); } set { this.ReplayBonus2 = value; } }
            public string INPUT_NAME { get { return SystemSettings.GetReplacedWords(this.InputName); } set { this.InputName = value; } }
            public string INPUT_SELFINFO { get { return SystemSettings.GetReplacedWords(this.InputSelfInfo); } set { this.InputSelfInfo = value; } }
            public string RANKING_REWARD_NONE { get { return SystemSettings.GetReplacedWords(this.RankingRewardNone); } set { this.RankingRewardNone = value; } }
            public string RANKING_REWARD_WARNING { get { return SystemSettings.GetReplacedWords(this.RankingRewardWarning); } set { this.RankingRewardWarning = value; } }
            public string RANKING_RESULT_WARNING { get { return SystemSettings.GetReplacedWords(this.RankingResultWarning); } set { this.RankingResultWarning = value; } }
            public string GACHA_BONUS { get { return SystemSettings.GetReplacedWords(this.GachaBonus); } set { this.GachaBonus = value; } }
            public string OOO_MESSAGE_W0 { get { return SystemSettings.GetReplacedWords(this.OooMessageW0); } set { this.OooMessageW0 = value; } }
            /// <summary>
            /// The key OOO_STATUSUP_MESSAGE_HP lands in OooMessageHP, while OOO_STATUSUP_MESSAGE_W0
            /// two lines further on lands in OooStatusUpMessageW0; each property is tied to its
            /// field only by the name written inside its accessors.
            /// </summary>
            public string OOO_STATUSUP_MESSAGE_HP { get { return SystemSettings.GetReplacedWords(this.OooMessageHP); } set { this.OooMessageHP = value; } }
            public string OOO_STATUSUP_MESSAGE_ATTACK { get { return SystemSettings.GetReplacedWords(this.OooMessageAttack); } set { this.OooMessageAttack = value; } }
            public string OOO_STATUSUP_MESSAGE_HEALING { get { return SystemSettings.GetReplacedWords(this.OooMessageHealing); } set { this.OooMessageHealing = value; } }
            public string OOO_MESSAGE_W1 { get { return SystemSettings.GetReplacedWords(this.OooMessageW1); } set { this.OooMessageW1 = value; } }
            public string OOO_MESSAGE_A0 { get { return SystemSettings.GetReplacedWords(this.OooMessageA0); } set { this.OooMessageA0 = value; } }
            public string OOO_MESSAGE_A1 { get { return SystemSettings.GetReplacedWords(this.OooMessageA1); } set { this.OooMessageA1 = value; } }
            public string OOO_MESSAGE_A2 { get { return SystemSettings.GetReplacedWords(this.OooMessageA2); } set { this.OooMessageA2 = value; } }
            public string OOO_STATUSUP_MESSAGE_W0 { get { return SystemSettings.GetReplacedWords(this.OooStatusUpMessageW0); } set { this.OooStatusUpMessageW0 = value; } }
            public string OOO_STATUSUP_MESSAGE_W1 { get { return SystemSettings.GetReplacedWords(this.OooStatusUpMessageW1); } set { this.OooStatusUpMessageW1 = value; } }
            public string OOO_CHESTUP_MESSAGE_W0 { get { return SystemSettings.GetReplacedWords(this.OooChestUpMessageW0); } set { this.OooChestUpMessageW0 = value; } }
            public string OOO_CHESTUP_MESSAGE_W1 { get { return SystemSettings.GetReplacedWords(this.OooChestUpMessageW1); } set { this.OooChestUpMessageW1 = value; } }
            public string ITEMEXCHANGE_RESET_MESSAGE { get { return SystemSettings.GetReplacedWords(this.ItemExchangeResetMessage); } set { this.ItemExchangeResetMessage = value; } }
            public string ITEMEXCHANGE_CONFIRM_MES0 { get { return SystemSettings.GetReplacedWords(this.ItemExchangeConfirmMes0); } set { this.ItemExchangeConfirmMes0 = value; } }
            public string ITEMEXCHANGE_CONFIRM_MES1 { get { return SystemSettings.GetReplacedWords(this.ItemExchangeConfirmMes1); } set { this.ItemExchangeConfirmMes1 = value; } }
            public string ITEMEXCHANGE_CONFIRM_MES2 { get { return SystemSettings.GetReplacedWords(this.ItemExchangeConfirmMes2); } set { this.ItemExchangeConfirmMes2 = value; } }
            public string ITEMEXCHANGE_CONFIRM_MES3 { get { return SystemSettings.GetReplacedWords(this.ItemExchangeConfirmMes3); } set { this.ItemExchangeConfirmMes3 = value; } }
            public string ITEMEXCHANGE_CONFIRM_MES4 { get { return SystemSettings.GetReplacedWords(this.ItemExchangeConfirmMes4); } set { this.ItemExchangeConfirmMes4 = value; } }
            public string ITEMEXCHANGE_CONFIRM_MES5 { get { return SystemSettings.GetReplacedWords(this.ItemExchangeConfirmMes5); } set { this.ItemExchangeConfirmMes5 = value; } }
            public string USE_EXPSTONE_DIAOG_MESSAGE { get { return SystemSettings.GetReplacedWords(this.UseExpStoneDialogMessage); } set { this.UseExpStoneDialogMessage = value; } }
            public string SELECT_SHIMOBE_FOR_EXPSTONE { get { return SystemSettings.GetReplacedWords(this.SelectShimobeForExpStone); } set { this.SelectShimobeForExpStone = value; } }
            public string FORCE_RETURN_TITLE { get { return SystemSettings.GetReplacedWords(this.ForceReturnTitle); } set { this.ForceReturnTitle = value; } }
            public string GEM_SHOP_PROCESS_QUEUE { get { return SystemSettings.GetReplacedWords(this.GemShopProcessQueue); } set { this.GemShopProcessQueue = value; } }
            public string RANKINGMSG_0_0D { get { return SystemSettings.GetReplacedWords(this.RankingMsg0_0d); } set { this.RankingMsg0_0d = value; } }
            public string RANKINGMSG_0_0 { get { return SystemSettings.GetReplacedWords(this.RankingMsg0_0); } set { this.RankingMsg0_0 = value; } }
            public string RANKINGMSG_0_1 { get { return SystemSettings.GetReplacedWords(this.RankingMsg0_1); } set { this.RankingMsg0_1 = value; } }
            public string RANKINGMSG_1_0 { get { return SystemSettings.GetReplacedWords(this.RankingMsg1_0); } set { this.RankingMsg1_0 = value; } }
            public string RANKINGMSG_1_1 { get { return SystemSettings.GetReplacedWords(this.RankingMsg1_1); } set { this.RankingMsg1_1 = value; } }
            public string RANKINGMSG_2_0 { get { return SystemSettings.GetReplacedWords(this.RankingMsg2_0); } set { this.RankingMsg2_0 = value; } }
            public string RANKINGMSG_2_1 { get { return SystemSettings.GetReplacedWords(this.RankingMsg2_1); } set { this.RankingMsg2_1 = value; } }
            public string RANKINGMSG_2_2 { get { return SystemSettings.GetReplacedWords(this.RankingMsg2_2); } set { this.RankingMsg2_2 = value; } }
            public string EPREWARD_DESC_G { get { return SystemSettings.GetReplacedWords(this.EPRewardDescG); } set { this.EPRewardDescG = value; } }
            public string EPREWARD_DESC_0 { get { return SystemSettings.GetReplacedWords(this.EPRewardDesc0); } set { this.EPRewardDesc0 = value; } }
            public string EPREWARD_DESC_1 { get { return SystemSettings.GetReplacedWords(this.EPRewardDesc1); } set { this.EPRewardDesc1 = value; } }
            public string NOT_RANKING_EVENT { get { return SystemSettings.GetReplacedWords(this.NotRankingEvent); } set { this.NotRankingEvent = value; } }
            public string DUNGEONMAP_RANKING_0 { get { return SystemSettings.GetReplacedWords(this.DungeonMapRanking0); } set { this.DungeonMapRanking0 = value; } }
            public string DUNGEONMAP_RANKING_1 { get { return SystemSettings.GetReplacedWords(this.DungeonMapRanking1); } set { this.DungeonMapRanking1 = value; } }
            public string DUNGEONMAP_EP_0 { get { return SystemSettings.GetReplacedWords(this.DungeonMapEP0); } set { this.DungeonMapEP0 = value; } }
            public string DUNGEONMAP_EP_1 { get { return SystemSettings.GetReplacedWords(this.DungeonMapEP1); } set { this.DungeonMapEP1 = value; } }
            public string DUNGEONMAP_RANKING_NONAME { get { return SystemSettings.GetReplacedWords(this.DungeonMapRankingNoName); } set { this.DungeonMapRankingNoName = value; } }
            public string DUNGEONMAP_EP_NONAME { get { return SystemSettings.GetReplacedWords(this.DungeonMapEPNoName); } set { this.DungeonMapEPNoName = value; } }
            public string DUNGEONMAP_BOOSTERMESSAGE { get { return SystemSettings.GetReplacedWords(this.DungeonMapBoosterMessage); } set { this.DungeonMapBoosterMessage = value; } }
            public string BOOSTER_DOUBLE_ERROR { get { return SystemSettings.GetReplacedWords(this.BoosterDoubleError); } set { this.BoosterDoubleError = value; } }
            public string BOOSTER_DOUBLE_ERROR_OTHER { get { return SystemSettings.GetReplacedWords(this.BoosterDoubleErrorOther); } set { this.BoosterDoubleErrorOther = value; } }
            public string BOOSTER_UNLOCK { get { return SystemSettings.GetReplacedWords(this.BoosterUnlock); } set { this.BoosterUnlock = value; } }
            public string BOOSTER_QUERY { get { return SystemSettings.GetReplacedWords(this.BoosterQuery); } set { this.BoosterQuery = value; } }
            public string CHANGEPHONE_CONFIRM { get { return SystemSettings.GetReplacedWords(this.ChangePhoneConfirm); } set { this.ChangePhoneConfirm = value; } }
            public string CHANGEPHONE_ISSUED { get { return SystemSettings.GetReplacedWords(this.ChangePhoneIssued); } set { this.ChangePhoneIssued = value; } }
            public string EXPBONUSEVENT_INFO { get { return SystemSettings.GetReplacedWords(this.ExpBonusEventInfo); } set { this.ExpBonusEventInfo = value; } }
            public string TOTALDAMAGERANKING_INFO { get { return SystemSettings.GetReplacedWords(this.TotalDamageRankingInfo); } set { this.TotalDamageRankingInfo = value; } }
            public string TODAYDAMAGERANKING_INFO { get { return SystemSettings.GetReplacedWords(this.TodayDamageRankingInfo); } set { this.TodayDamageRankingInfo = value; } }
            /// <summary>
            /// These three properties sit at the end although their fields are declared earlier;
            /// the pairing is by the field named inside each accessor, not by position.
            /// </summary>
            public string PUSH_TREASURE_MAX { get { return SystemSettings.GetReplacedWords(this.PushTreasureMax); } set { this.PushTreasureMax = value; } }
            public string IOS_PUSH_TREASURE_MAX { get { return SystemSettings.GetReplacedWords(this.IOSPushTreasureMax); } set { this.IOSPushTreasureMax = value; } }
            public string RANK_RELEASE { get { return SystemSettings.GetReplacedWords(this.RankRelease); } set { this.RankRelease = value; } }
        }
        /// <summary>
        /// Struct-typed auto-property: the mapper builds a DESCRIPTIONS and assigns it whole, and
        /// each read returns a fresh copy of all its strings' references.
        /// </summary>
        public DESCRIPTIONS Descriptions { get; set; }

        /// <summary>
        /// Error texts in the same field-plus-property shape as DESCRIPTIONS. A bracket token
        /// naming ERROR503 is not resolved by GetReplacedWords, because that method looks names up
        /// only among properties declared on WORDS itself.
        /// </summary>
        public struct ERRORS
        {
            /// <summary>
            /// Private like the description fields, so the JSON key for this text is ERROR503.
            /// </summary>
            string Error503;
            public string ERROR503 { get { return SystemSettings.GetReplacedWords(this.Error503); } set { this.Error503 = value; } }
        }
        /// <summary>
        /// Struct-typed like Descriptions: read it, change the copy, and assign it back to change a
        /// stored error text.
        /// </summary>
        public ERRORS Errors { get; set; }

        /// <summary>
        /// Short words and labels that any WORDS text can embed by name: a token [GEM] is replaced
        /// by the expanded value of this property, since GetReplacedWords looks properties up on
        /// WORDS by exact, case-sensitive name. If Gem holds "Gems", the text "Spend [GEM]" reads
        /// back as "Spend Gems".
        /// </summary>
        public string GEM { get { return SystemSettings.GetReplacedWords(this.Gem); } set { this.Gem = value; } }
        string Gem;
        public string PAIDGEM { get { return SystemSettings.GetReplacedWords(this.PaidGem); } set { this.PaidGem = value; } }
        string PaidGem;
        public string GEMUNIT { get { return SystemSettings.GetReplacedWords(this.Gemunit); } set { this.Gemunit = value; } }
        string Gemunit;
        public string COIN { get { return SystemSettings.GetReplacedWords(this.Coin); } set { this.Coin = value; } }
        string Coin;
        public string EMPTY_SHELL { get { return SystemSettings.GetReplacedWords(this.EmptyShell); } set { this.EmptyShell = value; } }
        string EmptyShell;
        public string FRIENDPOINT { get { return SystemSettings.GetReplacedWords(this.FriendPoint); } set { this.FriendPoint = value; } }
        string FriendPoint;
        public string COINUNIT { get { return SystemSettings.GetReplacedWords(this.Coinunit); } set { this.Coinunit = value; } }
        string Coinunit;
        public string DUNGEON { get { return SystemSettings.GetReplacedWords(this.Dungeon); } set { this.Dungeon = value; } }
        string Dungeon;
        /// <summary>
        /// SP and SPTURN are reachable as tokens [SP] and [SPTURN] like every other string property
        /// on WORDS.
        /// </summary>
        public string SP { get { return SystemSettings.GetReplacedWords(this.Sp); } set { this.Sp = value; } }
        string Sp;
        public string SPTURN { get { return SystemSettings.GetReplacedWords(this.SpTurn); } set { this.SpTurn = value; } }
        string SpTurn;
        public string ENERGY { get { return SystemSettings.GetReplacedWords(this.Energy); } set { this.Energy = value; } }
        string Energy;
        public string RAID { get { return SystemSettings.GetReplacedWords(this.Raid); } set { this.Raid = value; } }
        string Raid;
        public string SHIMOBE { get { return SystemSettings.GetReplacedWords(this.Shimobe); } set { this.Shimobe = value; } }
        string Shimobe;
        public string NEWS { get { return SystemSettings.GetReplacedWords(this.News); } set { this.News = value; } }
        string News;
        public string MESSAGE { get { return SystemSettings.GetReplacedWords(this.Message); } set { this.Message = value; } }
        string Message;
        public string RANKING { get { return SystemSettings.GetReplacedWords(this.Ranking); } set { this.Ranking = value; } }
        string Ranking;
        public string GACHA { get { return SystemSettings.GetReplacedWords(this.Gacha); } set { this.Gacha = value; } }
        string Gacha;
        public string RANK { get { return SystemSettings.GetReplacedWords(this.Rank); } set { this.Rank = value; } }
        string Rank;
        public string CHEST { get { return SystemSettings.GetReplacedWords(this.Chest); } set { this.Chest = value; } }
        string Chest;
        public string ITEM { get { return SystemSettings.GetReplacedWords(this.Item); } set { this.Item = value; } }
        string Item;
        public string HOME { get { return SystemSettings.GetReplacedWords(this.Home); } set { this.Home = value; } }
        string Home;
        public string EXP { get { return SystemSettings.GetReplacedWords(this.Exp); } set { this.Exp = value; } }
        string Exp;
        public string LEVEL { get { return SystemSettings.GetReplacedWords(this.Level); } set { this.Level = value; } }
        string Level;
        public string SHORT_LEVEL { get { return SystemSettings.GetReplacedWords(this.ShortLevel); } set { this.ShortLevel = value; } }
        string ShortLevel;
        public string DAPPI { get { return SystemSettings.GetReplacedWords(this.Dappi); } set { this.Dappi = value; } }
        string Dappi;
        public string DAPPI_COUNT { get { return SystemSettings.GetReplacedWords(this.DappiCount); } set { this.DappiCount = value; } }
        string DappiCount;
        public string NO_SKILL { get { return SystemSettings.GetReplacedWords(this.NoSkill); } set { this.NoSkill = value; } }
        string NoSkill;
        public string NO_FEATURE { get { return SystemSettings.GetReplacedWords(this.Nofeature); } set { this.Nofeature = value; } }
        string Nofeature;
        public string RETRY_MESSAGE { get { return SystemSettings.GetReplacedWords(this.RetryMessage); } set { this.RetryMessage = value; } }
        string RetryMessage;
        public string RETRY_MESSAGE_NEW { get { return SystemSettings.GetReplacedWords(this.RetryMessageNew); } set { this.RetryMessageNew = value; } }
        string RetryMessageNew;
        public string RETRY_MESSAGE_COUNTLIMIT { get { return SystemSettings.GetReplacedWords(this.RetryMessageCountLimit); } set { this.RetryMessageCountLimit = value; } }
        string RetryMessageCountLimit;
        public string RETRY_MESSAGE_COUNTLIMIT_END { get { return SystemSettings.GetReplacedWords(this.RetryMessageCountLimitEnd); } set { this.RetryMessageCountLimitEnd = value; } }
        string RetryMessageCountLimitEnd;
        public string RETRY_MESSAGE_COUNTLIMIT_OVER { get { return SystemSettings.GetReplacedWords(this.RetryMessageCountLimitOver); } set { this.RetryMessageCountLimitOver = value; } }
        string RetryMessageCountLimitOver;
        public string GIVEUP_MESSAGE { get { return SystemSettings.GetReplacedWords(this.GiveupMessage); } set { this.GiveupMessage = value; } }
        string GiveupMessage;
        public string CONFIRM_CONTINUE { get { return SystemSettings.GetReplacedWords(this.ConfirmContinue); } set { this.ConfirmContinue = value; } }
        string ConfirmContinue;
        public string INITIALIZE_MESSAGE1 { get { return SystemSettings.GetReplacedWords(this.InitializeMessage1); } set { this.InitializeMessage1 = value; } }
        string InitializeMessage1;
        public string INITIALIZE_MESSAGE2 { get { return SystemSettings.GetReplacedWords(this.InitializeMessage2); } set { this.InitializeMessage2 = value; } }
        string InitializeMessage2;
        public string EXIT_IXSAVEL_MESSAGE { get { return SystemSettings.GetReplacedWords(this.ExitIxsavelMessage); } set { this.ExitIxsavelMessage = value; } }
        string ExitIxsavelMessage;
        public string ENERGY_MAX_WORD { get { return SystemSettings.GetReplacedWords(this.EnergyMaxWord); } set { this.EnergyMaxWord = value; } }
        string EnergyMaxWord;
        public string KING { get { return SystemSettings.GetReplacedWords(this.King); } set { this.King = value; } }
        string King;
        public string FULL { get { return SystemSettings.GetReplacedWords(this.Full); } set { this.Full = value; } }
        string Full;
        public string DECK { get { return SystemSettings.GetReplacedWords(this.Deck); } set { this.Deck = value; } }
        string Deck;
        public string YOU { get { return SystemSettings.GetReplacedWords(this.You); } set { this.You = value; } }
        string You;
        public string HEAL { get { return SystemSettings.GetReplacedWords(this.Heal); } set { this.Heal = value; } }
        string Heal;
        public string MAX { get { return SystemSettings.GetReplacedWords(this.Max); } set { this.Max = value; } }
        string Max;
        public string ENERGY_SHOP_BUTTON_MESSAGE1 { get { return SystemSettings.GetReplacedWords(this.EnergyShopMessage1); } set { this.EnergyShopMessage1 = value; } }
        string EnergyShopMessage1;
        public string DEFAULT_BOOST_ITEM_DESCRIPTION { get { return SystemSettings.GetReplacedWords(this.DefaultBoostItemDescription); } set { this.DefaultBoostItemDescription = value; } }
        string DefaultBoostItemDescription;
        public string DEFAULT_ITEMLIST_ITEM_DESCRIPTION { get { return SystemSettings.GetReplacedWords(this.DefaultItemListItemDescription); } set { this.DefaultItemListItemDescription = value; } }
        string DefaultItemListItemDescription;
        public string DEFAULT_ITEMLIST_ITEM_OBTAINING { get { return SystemSettings.GetReplacedWords(this.DefaultItemListItemObtaining); } set { this.DefaultItemListItemObtaining = value; } }
        string DefaultItemListItemObtaining;
        public string DEFAULT_ITEMLIST_ITEMNAME { get { return SystemSettings.GetReplacedWords(this.DefaultItemListItemName); } set { this.DefaultItemListItemName = value; } }
        string DefaultItemListItemName;
        public string NOEXIST_USEABLESHIMOBE { get { return SystemSettings.GetReplacedWords(this.NoExistUseableShimobe); } set { this.NoExistUseableShimobe = value; } }
        string NoExistUseableShimobe;
        public string RANKUP_AND_ENERGY_MAX1 { get { return SystemSettings.GetReplacedWords(this.RankUpAndEnergyMax1); } set { this.RankUpAndEnergyMax1 = value; } }
        string RankUpAndEnergyMax1;
        public string RANKUP_AND_ENERGY_MAX2 { get { return SystemSettings.GetReplacedWords(this.RankUpAndEnergyMax2); } set { this.RankUpAndEnergyMax2 = value; } }
        string RankUpAndEnergyMax2;
        public string RANKUP_AND_CAPACITY_UP { get { return SystemSettings.GetReplacedWords(this.RankUpAndCapacityUp); } set { this.RankUpAndCapacityUp = value; } }
        string RankUpAndCapacityUp;
        public string RANKUP_AND_MAXENERGY_UP { get { return SystemSettings.GetReplacedWords(this.RankUpAndMaxEnergyUp); } set { this.RankUpAndMaxEnergyUp = value; } }
        string RankUpAndMaxEnergyUp;
        public string NO_EVENT { get { return SystemSettings.GetReplacedWords(this.NoEvent); } set { this.NoEvent = value; } }
        string NoEvent;
        public string NO_SPECIAL { get { return SystemSettings.GetReplacedWords(this.NoSpecial); } set { this.NoSpecial = value; } }
        string NoSpecial;
        public string END_DUNGEON1 { get { return SystemSettings.GetReplacedWords(this.EndDungeon1); } set { this.EndDungeon1 = value; } }
        string EndDungeon1;
        public string END_DUNGEON2 { get { return SystemSettings.GetReplacedWords(this.EndDungeon2); } set { this.EndDungeon2 = value; } }
        string EndDungeon2;
        public string END_DUNGEON3 { get { return SystemSettings.GetReplacedWords(this.EndDungeon3); } set { this.EndDungeon3 = value; } }
        string EndDungeon3;
        public string OPENED_KEYDUNGEON_MESSAGE { get { return SystemSettings.GetReplacedWords(this.OpenedKeyDungeonMessage); } set { this.OpenedKeyDungeonMessage = value; } }
        string OpenedKeyDungeonMessage;
        public string DEFALT_DECK_NAME { get { return SystemSettings.GetReplacedWords(this.DefaltDeckName); } set { this.DefaltDeckName = value; } }
        string DefaltDeckName;
        public string NO_EXIST_RANKING_NAME { get { return SystemSettings.GetReplacedWords(this.NoExistRankingName); } set { this.NoExistRankingName = value; } }
        string NoExistRankingName;
        public string MESSAGE_WARNING { get { return SystemSettings.GetReplacedWords(this.MessageWarning); } set { this.MessageWarning = value; } }
        string MessageWarning;
        public string RANKING_COUNTING { get { return SystemSettings.GetReplacedWords(this.RankingCounting); } set { this.RankingCounting = value; } }
        string RankingCounting;
        public string ATTACK { get { return SystemSettings.GetReplacedWords(this.Attack); } set { this.Attack = value; } }
        string Attack;
        public string HEALING { get { return SystemSettings.GetReplacedWords(this.Healing); } set { this.Healing = value; } }
        string Healing;
        public string LIFE { get { return SystemSettings.GetReplacedWords(this.Life); } set { this.Life = value; } }
        string Life;
        public string TIME_LEFT { get { return SystemSettings.GetReplacedWords(this.TimeLeft); } set { this.TimeLeft = value; } }
        string TimeLeft;
        public string END { get { return SystemSettings.GetReplacedWords(this.End); } set { this.End = value; } }
        string End;
        public string LOCKEDPLANE_WORNING { get { return SystemSettings.GetReplacedWords(this.LockedPlanetWorning); } set { this.LockedPlanetWorning = value; } }
        string LockedPlanetWorning;
        public string TREASURE_NAME { get { return SystemSettings.GetReplacedWords(this.TreasureName); } set { this.TreasureName = value; } }
        string TreasureName;
        public string TREASURE_CONTENTS { get { return SystemSettings.GetReplacedWords(this.TreasureContents); } set { this.TreasureContents = value; } }
        string TreasureContents;
        public string TREASURE_LOCK { get { return SystemSettings.GetReplacedWords(this.TreasureLock); } set { this.TreasureLock = value; } }
        string TreasureLock;

        /// <summary>
        /// Arrays are returned as stored, with no token expansion, so brackets inside their entries
        /// stay literal. The getter hands out the stored array itself, so writing into an element
        /// changes it for every later reader. A token naming DIFFICULTY or CHARACTER_NAME resolves
        /// to this array, not to a string.
        /// </summary>
        public string[] DIFFICULTY { get { return this.Difficulty; } set { this.Difficulty = value; } }
        string[] Difficulty;

        public string[] CHARACTER_NAME { get { return this.CharacterName; } set { this.CharacterName = value; } }
        string[] CharacterName;
    }

    /// <summary>
    /// Tuning values as plain auto-properties with no logic of their own. The lookup methods below
    /// read from the instance in SystemSettings.Parameters; an array they scan that the JSON left
    /// null makes that lookup throw a NullReferenceException when it reads Length.
    /// </summary>
    public class PARAMETERS
	{
		/// <summary>
		/// UnityEngine Color, Vector2 and Vector3 values are stored here as mapped; nothing in this
		/// class converts or clamps them.
		/// </summary>
		public Color DISABLER_COLOR { get; set; }
        public int RETRY_PRICE { get; set; }
        public Color ICON_DISABLED_COLOR { get; set; }
        public Vector2 SHIMOBE_ICON_SIZE { get; set; }
        public Color ICON_NOT_SELECT_COLOR { get; set; }
        public int ENERGY_MAX { get; set; }
        public int ENERGY_TIME_M_SEC { get; set; }
        public Color ENERGY_LIMIT_OVER_COLOR { get; set; }
        public Color ENERGY_OVER_COLOR { get; set; }
        public Color ENERGY_NORMAL_COLOR { get; set; }
        public int ENERGY_HEAL_PRICE { get; set; }
        public int PURCHASE_ENERGY_HEAL { get; set; }

        public int RANKING_MAX { get; set; }
        public int[] FORCE_OPEN_CHEST_PRICE { get; set; }
        public int[] SHIMOBE_GROWTH_COEFFICIENT { get; set; }
        public float LONG_TAP_ACTION_TIME { get; set; }
        public int BANNER_ANIMATION_TIME { get; set; }
        public float UFOTRANSITION_SHOWTIME { get; set; }
        public float UFOTRANSITION_HIDETIME { get; set; }
        public float UFOTRANSITION_ROTATION { get; set; }
        public int ENERGY_VIDEO_HEAL { get; set; }
        /// <summary>
        /// Searched by GetEnegyKeyDataByType on each entry's type field; if two entries share a
        /// type, only the first in array order is ever returned.
        /// </summary>
        public ENERGY_KEY_DATA[] ENERGY_KEY_DATAS { get; set; }
        public long REFRESH_INTERVAL { get; set; }
        public int TREASURE_INTERVAL { get; set; }
        /// <summary>
        /// A single object of five float weights; this class only stores it.
        /// </summary>
        public OMAKASE_SORTCALC_PARAMS OmakaseSortCalcParams { get; set; }
        public int[] RARITY_STEPS { get; set; }
        public float EGG_ANIMATION1_INTERVAL_SPEED { get; set; }
        public float EGG_ANIMATION1_CHANGE_SPEED { get; set; }
        public float EGG_ANIMATION1_MAX_SPEED { get; set; }
        public float EGG_ANIMATION2_INTERVAL_SPEED { get; set; }
        public float EGG_ANIMATION2_CHANGE_SPEED { get; set; }
        public float EGG_ANIMATION2_MAX_SPEED { get; set; }
        /// <summary>
        /// Element type ITEM, holding a type, id, price type and price per booster.
        /// </summary>
        public ITEM[] BOOSTER_ITEMS { get; set; }
        public Color DUNGEON_REWARDICON_UNGETCOLOR { get; set; }
        public int REVIEW_COUNT { get; set; }
        public int DECK_MAX { get; set; }
        public REVIEWITEM REVIEW_ITEM { get; set; }
        public float RANK_ATTACK_RATE { get; set; }
        public float RANK_HEALING_RATE { get; set; }
        public float RANK_LIFE_RATE { get; set; }
        public int COIN_MAX { get; set; }
        public int GEM_MAX { get; set; }
        public Color COIN_OVER_COLOR { get; set; }
        public Color COIN_NORMAL_COLOR { get; set; }
        public Color GEM_OVER_COLOR { get; set; }
        public Color GEM_NORMAL_COLOR { get; set; }
        /// <summary>
        /// Stored as a plain string; this class does not compile or apply it.
        /// </summary>
        public string INPUT_REGEX { get; set; }
        public string[] SHIMOBE_TYPES { get; set; }
        public string USABLE_ITEMNAME_COLOR { get; set; }
        public int[] GEM_GACHA_CONFICT_ITEM_NUM_LIST { get; set; }
        public int GEM_GACHA_CONFICT_ITEM_ID { get; set; }
        public int[] COIN_GACHA_CONFICT_ITEM_NUM_LIST { get; set; }
        public int COIN_GACHA_CONFICT_ITEM_ID { get; set; }
        public int[] FRIENDPOINT_GACHA_CONFICT_ITEM_NUM_LIST { get; set; }
        public int FRIENDPOINT_GACHA_CONFICT_ITEM_ID { get; set; }
        public int[] TICKET_GACHA_CONFICT_ITEM_NUM_LIST { get; set; }
        public int TICKET_GACHA_CONFICT_ITEM_ID { get; set; }
        public int AGE_LIMIT_PRICE1 { get; set; }
        public int AGE_LIMIT_PRICE2 { get; set; }
        public bool ENABLE_GEMDAPPI { get; set; }
        public float[] DAPPI_INITIAL_PARAM_RATE { get; set; }
        public float[] DAPPI_ADD_PARAM_RATE { get; set; }
        public int[] COHORT_RANK { get; set; }
        public int[] COHORT_AREA { get; set; }
        public int[] COHORT_PAYMENT { get; set; }
        public float TIME_OUT_SEC { get; set; }
        public long RANKING_RESULT_WARNING_TIME { get; set; }
        public int KEY_ENEMY_ID { get; set; }
        public Vector3 SCENARIO_CHAR_SCALE { get; set; }
        public Vector3 SCENARIO_CHAR_SCALE_SMALL { get; set; }
        public Vector3 SCENARIO_SHIMOBE_SCALE { get; set; }
        public Vector3 SCENARIO_SHIMOBE_SCALE_SMALL { get; set; }
        public Vector3 SCENARIO_CHAR_POS_L { get; set; }
        public Vector3 SCENARIO_CHAR_POS_R { get; set; }
        public Vector3 SCENARIO_SHIMOBE_POS_L { get; set; }
        public Vector3 SCENARIO_SHIMOBE_POS_R { get; set; }
        public float RESOURCE_TIME_OUT_SEC { get; set; }
        public int RESOURCE_TIME_OUT_COUNT { get; set; }
        public string URL_SUPPORT { get; set; }
        public string URL_GAMEHELP { get; set; }
        public string URL_HELP { get; set; }
        public string URL_LOSERHELP { get; set; }
        public string IAP_CONFIGOFF_ERROR { get; set; }
        public float IAB_TIMEOUT { get; set; }
        public string IAB_PRODUCTERROR { get; set; }
        public int RANKING_PAGE_SIZE { get; set; }
        public int URGENCYDUNGEON_MINRANK { get; set; }
        /// <summary>
        /// Booster prompt texts together with the list of RPBOOSTER entries.
        /// </summary>
        public RPBOOSTER_DATA RPBOOSTERDATA { get; set; }
        public int BEGINNER_DAY { get; set; }
        public int[] CHARACTER_ACCESSORY_RANK { get; set; }
        public int[] SHIMOBE_ACCESSORY_COUNT { get; set; }
        public int[] REINFORCE_PRICE_RATE { get; set; }
        public int[] ACCESSORY_SAFETYEJECT_PRICE { get; set; }
        public string LIMITEDBUY_ITEMS_MES0_0 { get; set; }
        public string LIMITEDBUY_ITEMS_MES0_1 { get; set; }
        public string LIMITEDBUY_ITEMS_MES1 { get; set; }
        /// <summary>
        /// Searched by GetLimitedBuyItemsById; when ids repeat, a later entry with the same id is
        /// never found.
        /// </summary>
        public LIMITEDBUY_ITEM[] LIMITEDBUY_ITEMS { get; set; }
        public int FORTUNESLIP_AREAID { get; set; }
        public string UNEQUIPACCESSORY_MESSAGE { get; set; }
        public string CHANGEACCESSORY_ERROR { get; set; }
        public string BREAKACCESSORY_MESSAGE { get; set; }
        /// <summary>
        /// Array of structs, so an element read from it is a copy and edits to that copy do not
        /// reach Parameters.
        /// </summary>
        public ACCESSORY_EXTENSION[] ACCESSORY_EXTENSIONS { get; set; }
        /// <summary>
        /// CHALLENGE_AREA_IDS, CHALLENGE_AREA_BGS, CHALLENGE_INFO and the SPCHARGE, SPCHARGENEXT
        /// and CLEARCOUNT settings each split one setting into a TEMPLE array and a TOWER array.
        /// </summary>
        public CHALLENGE_AREA_DATA CHALLENGE_AREA_IDS { get; set; }
        public CHALLENGE_AREA_BG_DATA CHALLENGE_AREA_BGS { get; set; }
        public CHALLENGE_AREA_INFO_DATA CHALLENGE_INFO { get; set; }
        /// <summary>
        /// Several entries may share one area ID, one per floor band. GetChallengeAreaReward picks
        /// among them by array order and MAXFLOOR alone, so the entries of an area need to be
        /// listed with MAXFLOOR rising for each floor to land in its own band.
        /// </summary>
        public CHALLENGE_AREA_REWARD[] CHALLENGE_AREA_REWARDS { get; set; }
        public CHALLENGE_AREA_SPCHARGE CHALLENGE_AREA_SPCHARGE { get; set; }
        public CHALLENGE_AREA_SPCHARGENEXT CHALLENGE_AREA_SPCHARGENEXT { get; set; }
        public CHALLENGE_AREA_CLEARCOUNT CHALLENGE_AREA_CLEARCOUNT { get; set; }
        public List<List<Reward>> CHALLENGE_MEDAL_REWARDS { get; set; }
        public float CHALLENGE_DUNGEON_PARAM_BUFF_N { get; set; }
        public float CHALLENGE_DUNGEON_PARAM_BUFF_S { get; set; }
        /// <summary>
        /// Thresholds read by GetMedalByDungeonIndex, which returns the index of the highest entry
        /// that a one-based dungeon position reaches; with ascending values the returned index
        /// grows with progress.
        /// </summary>
        public int[] CHALLENGE_MEDAL_TERMS { get; set; }
        public int[] CHALLENGE_DUNGEON_FLOORS { get; set; }
        /// <summary>
        /// Scene-keyed table read by GetSceneBySceneName; a scene name listed twice only ever
        /// yields its first entry.
        /// </summary>
        public SCENE_BG[] SCENE_BG { get; set; }
        /// <summary>
        /// Scene-keyed table read by GetBottomMsgBySceneName, with the same first-match rule as
        /// SCENE_BG.
        /// </summary>
        public BOTTOM_MSG[] BOTTOM_MSG { get; set; }
        public GREATSUCCESS_DATA[] ACCESSORY_REINFORCE_GREATSUCCESS { get; set; }
        /// <summary>
        /// A struct of arrays indexed by difficulty. The five difficulty getters below index these
        /// arrays directly, so each array needs an entry for every difficulty value that can be
        /// selected or passed in.
        /// </summary>
        public DIFFICULTY_BONUS DIFFICULTY_BONUS { get; set; }
        public int MAX_ACCESSORY { get; set; }
        public int CHALLENGE_LOCKLV { get; set; }
        public int[] TASU_EFFECT { get; set; }
        public int MAX_TASU { get; set; }
        public int DUNGEON_START_WEEK_NUMBER { get; set; }
        /// <summary>
        /// Array of LOOP_MISSION structs, each a group id with an interval type.
        /// </summary>
        public LOOP_MISSION[] LOOP_MISSIONS { get; set; }
    }

    /// <summary>
    /// Public fields rather than properties; the mapper writes public fields too, so the JSON keys
    /// here are the lower-case names type, max and healingmsec. type is the key
    /// GetEnegyKeyDataByType matches on.
    /// </summary>
    public class ENERGY_KEY_DATA
    {
        public int type;
        public int max;
        public long healingmsec;
    }

    /// <summary>
    /// One floor band of an area's challenge reward. ID is the area id and is not unique across
    /// entries; MINFLOOR is the floor the base VALUE applies to, VALUEADD is added per floor above
    /// it, and MAXFLOOR ends the band.
    /// </summary>
    public class CHALLENGE_AREA_REWARD
    {
        public int ID;
        /// <summary>
        /// The Reward object handed out by GetChallengeAreaReward; its value field is overwritten
        /// on each such call, and its id is what GetChallengeAreaRewardIds collects.
        /// </summary>
        public Reward REWARD;
        public int VALUE;
        public int VALUEADD;
        public int ENERGY;
        public int MINFLOOR;
        public int MAXFLOOR;
    }

    /// <summary>
    /// Float weights named after rarity, attack, healing, life and feature count; this class only
    /// stores them.
    /// </summary>
    public class OMAKASE_SORTCALC_PARAMS
    {
        public float RARITY_RATE { get; set; }
        public float ATTACK_RATE { get; set; }
        public float HEALING_RATE { get; set; }
        public float LIFE_RATE { get; set; }
        public float FEATURECOUNT_RATE { get; set; }
    }

    /// <summary>
    /// Element type of BOOSTER_ITEMS; fields are public so the mapper can fill them by their
    /// lower-case names.
    /// </summary>
    public class ITEM
    {
        public int type;
        public int id;
        public int priceType;
        public int price;
    }

    /// <summary>
    /// Element type of REVIEW_ITEM: like ITEM but with no price type.
    /// </summary>
    public class REVIEWITEM
    {
        public int type;
        public int id;
        public int price;
    }

    /// <summary>
    /// Holds one message, three separately named button texts and the BOOSTERS array; the texts are
    /// plain strings and are not passed through GetReplacedWords.
    /// </summary>
    public class RPBOOSTER_DATA
    {
        public string MESSAGE;
        public string BOOSTBUTTON_TEXT0;
        public string BOOSTBUTTON_TEXT1;
        public string BOOSTBUTTON_TEXT2;
        public RPBOOSTER[] BOOSTERS;
    }
    /// <summary>
    /// One booster entry with an id, a float rate, an integer time and an unlock price, stored as
    /// mapped.
    /// </summary>
    public class RPBOOSTER
    {
        public int ID;
        public float RATE;
        public int TIME;
        public int UNLOCKPRICE;
    }

    /// <summary>
    /// A purchasable bundle identified by id, with display name, info text and the items it
    /// contains. GetLimitedBuyItemsById returns this object itself, so changes made through the
    /// result change Parameters for every later caller.
    /// </summary>
    public class LIMITEDBUY_ITEM
    {
        public int id;
        public int rank;
        public int price;
        public string name;
        public string info;
        public LIMITEDBUYITEM[] items;
    }
    /// <summary>
    /// One line of a bundle's contents: item type, item id and count.
    /// </summary>
    public class LIMITEDBUYITEM
    {
        public int type;
        public int id;
        public int count;
    }

    /// <summary>
    /// Value type: reading an element out of ACCESSORY_EXTENSIONS copies it.
    /// </summary>
    public struct ACCESSORY_EXTENSION
    {
        public int PRICE;
        public int COUNT;
    }

    /// <summary>
    /// Pairs a scene name with its message text; GetBottomMsgBySceneName compares scene with
    /// ordinal string equality and returns only msg.
    /// </summary>
    public struct BOTTOM_MSG
    {
        public string scene;
        public string msg;
    }

    /// <summary>
    /// The TEMPLE and TOWER arrays in this and the next five structs carry no logic; any index
    /// correspondence between them is up to the code that reads them.
    /// </summary>
    public struct CHALLENGE_AREA_BG_DATA
    {
        public string[] TEMPLE;
        public string[] TOWER;
    }

    public struct CHALLENGE_AREA_CLEARCOUNT
    {
        public int[] TEMPLE;
        public int[] TOWER;
    }

    public struct CHALLENGE_AREA_DATA
    {
        public int[] TEMPLE;
        public int[] TOWER;
    }

    public struct CHALLENGE_AREA_INFO_DATA
    {
        public string[] TEMPLE;
        public string[] TOWER;
    }

    public struct CHALLENGE_AREA_SPCHARGE
    {
        public float[] TEMPLE;
        public float[] TOWER;
    }

    public struct CHALLENGE_AREA_SPCHARGENEXT
    {
        public float[] TEMPLE;
        public float[] TOWER;
    }

    /// <summary>
    /// Each array is indexed by difficulty. FirstReward is read with a caller-supplied index, the
    /// four ratio arrays with the dungeon manager's current selection.
    /// </summary>
    public struct DIFFICULTY_BONUS
    {
        public DungeonData.FIRSTREWARD[] FirstReward;
        public float[] ChestBonusRatio;
        public float[] UserRankExpRatio;
        public float[] ShimobeExpRatio;
        public float[] CoinRatio;
    }

    /// <summary>
    /// A rate and bonus pair per entry of ACCESSORY_REINFORCE_GREATSUCCESS, stored as mapped.
    /// </summary>
    public struct GREATSUCCESS_DATA
    {
        public float rate;
        public float bonus;
    }

    /// <summary>
    /// Ties a mission group id to how often it repeats.
    /// </summary>
    public struct LOOP_MISSION
    {
        public int GroupId;
        public LOOP_MISSION_INTERVALTYPE IntervalType;
    }
    /// <summary>
    /// Implicit values are week 0, month 1 and none 2; inserting a member before none would shift
    /// the numbers of the later ones.
    /// </summary>
    public enum LOOP_MISSION_INTERVALTYPE
    {
        week,
        month,
        none
    }

    /// <summary>
    /// Pairs a scene name with a background name; GetSceneBySceneName returns the bg of the first
    /// match.
    /// </summary>
    public struct SCENE_BG
    {
        public string scene;
        public string bg;
    }

    /// <summary>
    /// Static, so one set of texts serves the whole process. It is null until mapping assigns it,
    /// and GetReplacedWords passes it as the target of PropertyInfo.GetValue, which throws a
    /// TargetException on a null target as soon as a bracketed WORDS name is expanded.
    /// </summary>
    public static WORDS Words { get; set; }
	/// <summary>
	/// Static and null until mapping assigns it; every lookup method below dereferences it without
	/// a null check.
	/// </summary>
	public static PARAMETERS Parameters { get; set; }
	
	/// <summary>
	/// Public parameterless constructor through which the JSON mapper can create the object it maps
	/// into.
	/// </summary>
	public SystemSettings()
	{
	}
	
	/// <summary>
	/// Maps the JSON text onto SystemSettings. The returned object is dropped; Words and Parameters
	/// are static properties, so what gets written through their setters during mapping stays on
	/// the class after this call returns.
	/// </summary>
	public static void Initialize(string iJson)
	{
		NetLog.Log.d("SystemSettings.Initialize");
		// Malformed JSON or a value that cannot be converted to its property type makes this call
		// throw, and nothing here catches it.
		JsonMapper.ToObject<SystemSettings>(iJson);
	}

    public static string GetReplacedWords(string iSource)
    {
        // Null becomes empty here, so every WORDS getter returns a string even for a text the JSON
        // never supplied.
        if (iSource == null) iSource = string.Empty;

        while (true)
        {
            // Both bracket searches run on the current, already partly replaced string, so the
            // scan restarts from its beginning on each pass.
            int left = iSource.IndexOf('[');
            if (left == -1)
            {
                break;
            }
            // The search for ']' starts at index 0, not at left; in text such as "A [GEM] B
            // [COIN]" the first ']' is the one closing the first '[', and the substring below
            // relies on that pairing.
            int next = iSource.IndexOf(']');
            if (next == -1)
            {
                break;
            }

            // A token whose first character after '[' is '@' names a live player value instead of
            // a word.
            bool isLocal = iSource.Substring(left + 1, 1) == "@";

            // Takes the characters strictly between the brackets. For "Pay [@GEM]" left is 4 and
            // next is 9, so target is the four characters "@GEM".
            string target = iSource.Substring(left + 1, next - left - 1);
            // Any name that is not resolved leaves this empty, so the token is removed rather than
            // kept, and the next pass moves on to the following bracket.
            string replace = string.Empty;

            if (!isLocal)
            {
                // GetProperty with a name only finds public properties declared on WORDS, matching
                // case-sensitively, so the token must match the upper-case property name exactly;
                // names of DESCRIPTIONS or ERRORS properties are not found and yield empty.
                System.Type t = typeof(WORDS);
                PropertyInfo property = t.GetProperty(target);
                // GetValue runs the property's getter, which calls GetReplacedWords on the stored
                // word, so tokens inside the referenced word are expanded before it is inserted
                // here.
                if (property != null)
                    replace = (string)property.GetValue(Words, null);
            }
            else
            {
                // Only these four names are recognised; any other @ token becomes empty. Each
                // value is read from MyStatus.status at the time of the call, so MyStatus.status
                // has to be set before a text with such a token is read.
                switch (target)
                {
                case "@GEM":
                    replace = MyStatus.status.totalGem.ToString();
                    break;
                case "@PAIDGEM":
                    replace = MyStatus.status.paidGem.ToString();
                    break;
                case "@COIN":
                    replace = MyStatus.status.coin.ToString();
                    break;
                case "@ENERGY":
                    replace = MyStatus.status.energy.ToString();
                    break;
                }
            }

            // Replace swaps every occurrence of the same token in one pass, so "[COIN] and [COIN]"
            // takes a single iteration; the loop then searches the updated string again from its
            // start.
            iSource = iSource.Replace("[" + target + "]", replace);
        }
        return iSource;
    }

    /// <summary>
    /// Linear search over LIMITEDBUY_ITEMS returning the first entry whose id matches, or null when
    /// none does; callers need to handle the null.
    /// </summary>
    public static LIMITEDBUY_ITEM GetLimitedBuyItemsById(int iId)
    {
        for (int i = 0; i < Parameters.LIMITEDBUY_ITEMS.Length; i++)
        {
            if (Parameters.LIMITEDBUY_ITEMS[i].id == iId) return Parameters.LIMITEDBUY_ITEMS[i];
        }
        return null;
    }

    /// <summary>
    /// Linear search over ENERGY_KEY_DATAS returning the first entry with the given type, or null
    /// when no entry has it.
    /// </summary>
    public static ENERGY_KEY_DATA GetEnegyKeyDataByType(int iType)
    {
        for (int i = 0; i < Parameters.ENERGY_KEY_DATAS.Length; i++)
        {
            if (Parameters.ENERGY_KEY_DATAS[i].type == iType) return Parameters.ENERGY_KEY_DATAS[i];
        }
        return null;
    }

    /// <summary>
    /// Returns the bg of the first SCENE_BG entry whose scene equals the name, or an empty string
    /// when there is none, so a caller can test for a match with string.IsNullOrEmpty.
    /// </summary>
    public static string GetSceneBySceneName(string iSceneName)
    {
        for (int i = 0; i < Parameters.SCENE_BG.Length; ++i)
        {
            if (Parameters.SCENE_BG[i].scene == iSceneName) return Parameters.SCENE_BG[i].bg;
        }
        return string.Empty;
    }

    /// <summary>
    /// Same scan as GetSceneBySceneName over BOTTOM_MSG, returning the msg of the first match or an
    /// empty string.
    /// </summary>
    public static string GetBottomMsgBySceneName(string iSceneName)
    {
        for (int i = 0; i < Parameters.BOTTOM_MSG.Length; ++i)
        {
            if (Parameters.BOTTOM_MSG[i].scene == iSceneName) return Parameters.BOTTOM_MSG[i].msg;
        }
        return string.Empty;
    }

    /// <summary>
    /// Unlike the four getters below, the difficulty index is supplied by the caller. An index
    /// outside FirstReward throws an IndexOutOfRangeException; for difficulty 1 it returns
    /// FirstReward[1].
    /// </summary>
    public static DungeonData.FIRSTREWARD GetFirstRewardByDificulty(int iDifficulty)
    {
        return Parameters.DIFFICULTY_BONUS.FirstReward[iDifficulty];
    }

    /// <summary>
    /// The index comes from the dungeon manager's current selection, so the ratio follows whatever
    /// difficulty is selected at the moment of the call; with difficulty 2 selected this returns
    /// ChestBonusRatio[2].
    /// </summary>
    public static float GetChestBonusRatioByDificulty()
    {
        return Parameters.DIFFICULTY_BONUS.ChestBonusRatio[MyStatus.status.DungeonManager.GetSelectedDifficulty()];
    }

    /// <summary>
    /// Same selection-based indexing as the chest ratio, applied to UserRankExpRatio.
    /// </summary>
    public static float GetUserRankExpRatioByDificulty()
    {
        return Parameters.DIFFICULTY_BONUS.UserRankExpRatio[MyStatus.status.DungeonManager.GetSelectedDifficulty()];
    }

    /// <summary>
    /// Same selection-based indexing, applied to ShimobeExpRatio.
    /// </summary>
    public static float GetShimobeExpRatioByDificulty()
    {
        return Parameters.DIFFICULTY_BONUS.ShimobeExpRatio[MyStatus.status.DungeonManager.GetSelectedDifficulty()];
    }

    /// <summary>
    /// Same selection-based indexing, applied to CoinRatio; all four ratio arrays need to cover the
    /// same range of difficulties.
    /// </summary>
    public static float GetCoinRatioByDificulty()
    {
        return Parameters.DIFFICULTY_BONUS.CoinRatio[MyStatus.status.DungeonManager.GetSelectedDifficulty()];
    }

    /// <summary>
    /// Returns the first entry whose ID matches, whatever its floor band, or null when the area has
    /// no entry. Its REWARD.value holds whatever the last GetChallengeAreaReward call on that entry
    /// wrote.
    /// </summary>
    public static CHALLENGE_AREA_REWARD GetChallengeAreaRewardData(int iAreaId)
    {
        for (int i = 0; i < Parameters.CHALLENGE_AREA_REWARDS.Length; ++i)
        {
            if (Parameters.CHALLENGE_AREA_REWARDS[i].ID == iAreaId) return Parameters.CHALLENGE_AREA_REWARDS[i];
        }
        return null;
    }

    /// <summary>
    /// Finds the floor band of an area that contains a floor and returns its reward with the value
    /// scaled to that floor, or null when the area id is absent or the floor lies above every band
    /// of the area.
    /// </summary>
    public static Reward GetChallengeAreaReward(int iAreaId, int iFloor)
    {
        for (int i = 0; i < Parameters.CHALLENGE_AREA_REWARDS.Length; ++i)
        {
            // Only MAXFLOOR is compared, so the first entry of the area in array order whose band
            // ends at or above the floor is taken; the ascending MAXFLOOR order in the data is
            // what turns this into a band lookup.
            if (Parameters.CHALLENGE_AREA_REWARDS[i].ID == iAreaId && iFloor <= Parameters.CHALLENGE_AREA_REWARDS[i].MAXFLOOR)
            {
                // Worked example: with VALUE 100, VALUEADD 10, MINFLOOR 11 and MAXFLOOR 20, floor
                // 15 gives gap 4 and value 100 + 10 * 4 = 140; floor 11 gives the base 100.
                var gap = iFloor - Parameters.CHALLENGE_AREA_REWARDS[i].MINFLOOR;
                var value= Parameters.CHALLENGE_AREA_REWARDS[i].VALUE + Parameters.CHALLENGE_AREA_REWARDS[i].VALUEADD * gap;
                // Reward is a reference type (this method can return null for it), so this writes
                // into the one object stored in Parameters; a reward obtained earlier for another
                // floor of the same band now shows the new value too.
                Parameters.CHALLENGE_AREA_REWARDS[i].REWARD.value = value;
                return Parameters.CHALLENGE_AREA_REWARDS[i].REWARD;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects the distinct REWARD ids of an area's entries in array order; an area with no
    /// entries gives an empty list, never null.
    /// </summary>
    public static List<int> GetChallengeAreaRewardIds(int iAreaId)
    {
        var ids = new List<int>();
        for (int i = 0; i < SystemSettings.Parameters.CHALLENGE_AREA_REWARDS.Length; ++i)
        {
            // The Contains check drops repeats, so three bands sharing one reward id add it only
            // once.
            if (Parameters.CHALLENGE_AREA_REWARDS[i].ID == iAreaId && !ids.Contains(Parameters.CHALLENGE_AREA_REWARDS[i].REWARD.id))
            {
                ids.Add(Parameters.CHALLENGE_AREA_REWARDS[i].REWARD.id);
            }
        }
        return ids;
    }

    /// <summary>
    /// Scans the medal thresholds from the last down and returns the first index whose threshold
    /// the one-based position iIndex + 1 reaches, which is the highest index reached.
    /// </summary>
    public static int GetMedalByDungeonIndex(int iIndex)
    {
        for (int i = Parameters.CHALLENGE_MEDAL_TERMS.Length - 1; i >= 0; --i)
        {
            // Worked example: with terms 1, 5 and 10, index 6 gives position 7; 7 is below 10,
            // then 7 is at least 5, so the result is 1. Index 9 gives position 10 and result 2.
            if (iIndex + 1 >= Parameters.CHALLENGE_MEDAL_TERMS[i]) return i;
        }
        // Reached when no threshold is met or the array is empty; the caller then receives 0, the
        // same value returned when only the first threshold is met.
        return 0;
    }
}
