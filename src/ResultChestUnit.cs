/*
 * Manages one reward chest on the result screen. The static Initialize creates it off-screen from
 * GameManager's chest data at a given index. Show slides the chest into its grid slot with a
 * per-index delay, and after 0.8 seconds it opens itself. Opening works out whether the reward is
 * new, then loads the reward icon. When the load succeeds, the chest shrinks, the icon grows, and
 * OnOpened invokes the callback passed to Show. ChestData always reads the current entry at Index,
 * so replacing that entry changes what every later step sees.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ResultChestUnit : MonoBehaviour
{
    [SerializeField]
    private GameObject NewIcon = default(GameObject);
    [SerializeField]
    private Text ItemCount = default(Text);
    [SerializeField]
    private TextureLoader AttachGotTreasure = default(TextureLoader);
    [SerializeField]
    private Image Treasure = default(Image);
    [SerializeField]
    private Image Rare = default(Image);
    [SerializeField]
    private Sprite[] TreasureImages = default(Sprite[]);

    private Vector3 TargetPos;

    /// <summary>
    /// Starting offset that places the chest 1280 units to the right of its slot before it slides
    /// in.
    /// </summary>
    private static Vector3 HIDE_OFFSET = new Vector3(1280, 0, 0);

    public int Index { get; set; }

    public delegate void OnShown();

    private OnShown OnShownDelegate;

    private bool IsNew;
    private bool IsOpened;
    private bool IsShown;
    private int Rarity;

    void Awake()
    {
    }

    public static void Initialize(GameObject iTarget, int iIndex)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/Game/ResultChest")) as GameObject;
        ResultChestUnit unit = obj.GetComponent<ResultChestUnit>();

        unit.Index = iIndex;
        unit.IsOpened = false;
        unit.IsShown = false;
        unit.Treasure.sprite = unit.TreasureImages[GameManager.Instance.GotData.Chests[iIndex].ctype];
        unit.ItemCount.text = string.Empty;

        obj.transform.SetParent(iTarget.transform);

        // Lays chests out row by row. With 4 chests per row, index 5 goes to column 1, row 1.
        int viewX = iIndex % GameSettings.RESULTCHEST_VIEWCOUNT_X;
        int viewY = iIndex / GameSettings.RESULTCHEST_VIEWCOUNT_X;

        unit.TargetPos = GameSettings.RESULTCHEST_BASEPOS + new Vector3(GameSettings.RESULTCHEST_OFFSET.x * viewX, GameSettings.RESULTCHEST_OFFSET.y * viewY, 0f);

        obj.transform.localPosition = unit.TargetPos + HIDE_OFFSET;

        unit.NewIcon.SetActive(false);
        unit.AttachGotTreasure.transform.localScale = Vector3.zero;

        unit.Rarity = SGUtils.GetRarity(GameManager.Instance.GotData.Chests[iIndex].type, GameManager.Instance.GotData.Chests[iIndex].id);
        SGUtils.SetRaritySprite(GameManager.Instance.GotData.Chests[iIndex].type, GameManager.Instance.GotData.Chests[iIndex].id, unit.Rare, -1);

        unit.Rare.gameObject.SetActive(false);

        unit.Initialize2();
    }

    public void Initialize2()
    {
        gameObject.transform.localScale = Vector3.one;

        // Clears existing listeners first so that only one click handler is ever registered.
        GetComponent<SGButton>().onClick.RemoveAllListeners();
        GetComponent<SGButton>().onClick.AddListener(OnClickResultChest);
        GetComponent<SGButton>().IsForceEnableClickTime = true;
    }

    private EnemyData.ENEMY_CHEST ChestData()
    {
        return GameManager.Instance.GotData.Chests[Index];
    }

    public void Show(OnShown iOnShown)
    {
        OnShownDelegate = iOnShown;


        // Staggers entry so that chest n starts moving 0.3·n seconds after the Show call.
        LeanTween.moveLocal(gameObject, TargetPos, 0.5f).setDelay(Index * 0.3f).setEase(LeanTweenType.easeOutQuad).setOnComplete(Shown);
    }

    public void Shown()
    {
        // Guards against a second call, so the opening sequence starts only once.
        if (!IsShown)
        {
            IsShown = true;

            LeanTween.cancel(gameObject);

            gameObject.transform.localPosition = TargetPos;

            StartCoroutine(OnMoved());
        }
    }

    private IEnumerator OnMoved()
    {
        yield return new WaitForSeconds(0.8f);
        Open();
    }

    public void CheckOpen()
    {
        // The force-open price is looked up by the chest's ctype.
        int price = SystemSettings.Parameters.FORCE_OPEN_CHEST_PRICE[ChestData().ctype];

        var paySuccess = SGUtils.GetIsEnoughPrice(2, price, 0, 0);

        if (paySuccess)
        {
            Open();
        }
        else
        {
            //お金が足りない
            MessageReceiveDialog.Show("宝石が足りません(仮)\n\n本来は一箇所で管理でショップへと導く。");
        }
    }

    private void OnClickResultChest()
    {
        // Clicks do nothing until the chest has finished opening.
        if (IsOpened)
        {
            ItemInfoUnit.ShowItemInfo(ChestData().type, ChestData().id);
        }
    }

    private void Open()
    {
        IsNew = false;

        if (ChestData().type == 8)
        {
            IsNew = ChestData().addShimobeResult.isNew;

            // For type 8, if the result is neither new nor changed, the entry at Index is replaced
            // with the substitute data. The icon load below then reads the substitute entry.
            if (ChestData().addShimobeResult.beforePlus == ChestData().addShimobeResult.afterPlus && !IsNew)
            {
                GameManager.Instance.GotData.Chests[Index] = GameSettings.SUBSTITUTE_CHEST_DATA;
            }

            SGUtils.LoadIcon(AttachGotTreasure, ChestData().type, ChestData().id, OnGotItemImage);
        }
        else if (ChestData().type == 10)
        {
            // Newness is checked before GotAccessory records the accessory, because recording it
            // first would make it never appear new.
            IsNew = !UserAccessoryData.Instance.GetIsGotAccessory(ChestData().id);

            UserAccessoryData.Instance.GotAccessory(ChestData().id, false);
            AttachGotTreasure.LoadImage(SGUtils.GetIconResourceURL(ChestData().type, ChestData().id, 0), OnGotItemImage);
        }
        else
        {
            if (ChestData().type == 3)
            {
                IsNew = !MyStatus.status.IsGotItem(ChestData().id);
            }
            else
            {
                IsNew = false;
            }

            AttachGotTreasure.LoadImage(SGUtils.GetIconResourceURL(ChestData().type, ChestData().id, 0), OnGotItemImage);
        }

        NewIcon.SetActive(IsNew);

        SoundManager.Instance.PlaySe("SE_OPENCHEST");
    }

    private void OnGotItemImage(bool success, UnityEngine.Object obj)
    {
        // On a failed load nothing here runs, so OnOpened and the Show callback are not reached
        // from this path.
        if (success)
        {
            // The chest sprite shrinks over 0.2 seconds while the icon grows from 0.01 to full
            // size after a 0.1 second delay, and the two overlap.
            LeanTween.scale(Treasure.gameObject, new Vector3(0.01f, 0.01f, 1.0f), 0.2f).setOnComplete(OnOpened);

            AttachGotTreasure.transform.localScale = new Vector3(0.01f, 0.01f, 1.0f);
            LeanTween.scale(AttachGotTreasure.gameObject, Vector3.one, 0.1f).setDelay(0.1f).setEase(LeanTweenType.easeOutBack);

            // Converts the chest position into particle space by subtracting BLOCK_POS and adding
            // its parent's and grandparent's Y offsets.
            ParticleManager.Instance.Play("OpenChest", new Vector3(gameObject.transform.localPosition.x - GameManager.BLOCK_POS.x,
                gameObject.transform.localPosition.y - GameManager.BLOCK_POS.y + transform.parent.localPosition.y + transform.parent.parent.localPosition.y, 0));

            ItemCount.text = ChestData().value.ToString();
        }
    }

    private void OnOpened()
    {
        Treasure.gameObject.SetActive(false);

        // The rarity badge is shown only for rarity values above 0.
        if (Rarity > 0)
        {
            Rare.gameObject.SetActive(true);
        }

        IsOpened = true;

        if (OnShownDelegate != null)
        {
            OnShownDelegate.Invoke();
        }
    }
}
