/*
 * Displays another user's deck, name, rank and medal in a dialog. Show instantiates the prefab,
 * stores the deck entries and user details on it, and hands it to DialogManager as a front dialog
 * with the header shown. PreInitialize converts the entries into a deck that DeckUnit can render
 * and fills the name and rank. It then holds initialization open with a wait count until the medal
 * API answers in OnGotMedal, which fills the medal display and releases the count.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

// -------------------------------------------------------------------------
// class DeckInfoDialog
// -------------------------------------------------------------------------
public class DeckInfoDialog : BaseDialog
{
    private static DeckInfoDialog instance_;
    public static DeckInfoDialog Instance { get { return instance_; } }


    [SerializeField]
    private DeckUnit ShimobeDeckUnit;

    [SerializeField]
    private Text UserNameText;
    [SerializeField]
    private Text UserRankText;

    [SerializeField]
    private ImageSwitcher MedalIcon;
    [SerializeField]
    private Text MedalCount;
    private EventDeckData.ShimobeData[] DeckData;
    private long UserId;
    private string UserName;
    private int UserRank;

    void Awake()
    {
        // Instance is set on Awake, so it refers to the most recently created dialog.
        instance_ = this;
    }

    public static void Show( long iUserId, EventDeckData.ShimobeData[] iDeck, string iUserName, int iUserRank )
    {
        NetLog.Log.d( "DeckInfoDialog.Show", iDeck );
        GameObject obj = Resources.Load( "Prefabs/UI/Dialog/DeckInfoDialog" ) as GameObject;
        obj = Instantiate( obj ) as GameObject;
        DeckInfoDialog dlg = obj.GetComponent<DeckInfoDialog>();
        dlg.DeckData = iDeck;
        dlg.UserId = iUserId;
        dlg.UserName = iUserName;
        dlg.UserRank = iUserRank;
        // The arguments after the callback are priority 0 and a header flag of true.
        DialogManager.Instance.Show( obj, true, null, 0, true );
    }


    public override void PreInitialize()
    {
        Disabler.Instance.Show( false, true );

        // ShimobeDeck build
        List<ShimobeData> list = new List<ShimobeData>();
        // Each entry becomes a full ShimobeData so DeckUnit can render it like the player's own
        // deck; an empty slot (id 0) stays null, as in the player's own decks.
        for (int i = 0; i < this.DeckData.Length; ++i)
        {
            ShimobeData d = new ShimobeData();            
            d.Init( DeckData[i].id, DeckData[i].exp, DeckData[i].plus, DeckData[i].dappi, DeckData[i].tasu );
            list.Add( DeckData[i].id != 0 ? d : null );
        }

        MyStatus.DeckData deckData = new MyStatus.DeckData();
        deckData.shimobeList = list;
        deckData.charList = new List<CharacterData>();
        // One CharacterData per slot, indexed by slot position, so charList is always the same
        // length as shimobeList.
        for (int i = 0; i < list.Count; ++i)
        {
            deckData.charList.Add( new CharacterData( i ) );
        }

        this.ShimobeDeckUnit.Initialize( string.Empty, deckData, null );

        this.UserNameText.text = this.UserName;
        this.UserRankText.text = SystemSettings.Words.RANK + " " + this.UserRank.ToString();

        // Must be raised before the request so the decrement in OnGotMedal is always paired with
        // it.
        this.IncWaitInitializeCount( 1 );
        APIUserMedal.Exec( null, this.UserId, OnGotMedal );
    }

    private void OnGotMedal( int iMedalIndex, int iMedalCount )
    {
        // The icon and count are hidden when the count is 0 or less, although the image and text
        // are still updated.
        this.MedalIcon.gameObject.SetActive( 0 < iMedalCount );
        this.MedalCount.gameObject.SetActive( 0 < iMedalCount );
        this.MedalIcon.ChangeImage( iMedalIndex );
        this.MedalCount.text = iMedalCount.ToString();
        this.DecWaitInitializeCount( 1 );
    }

    //毎回実行
    public override void Initialize()
    {
    }
}
