/*
 * Fills one bonus-creature slot in an experience-bonus banner. With both the creature and its
 * bonus data present, it shows the Exist panel with the name, the "x" bonus rate, rarity and type
 * sprites, and loads a small texture. Otherwise it shows the NoExist panel. In both branches the
 * registered callback fires once: after the texture load completes, or immediately when the slot
 * is empty.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// ExpBonusイベントのバナーに埋め込むしもべユニットを表すクラス
/// </summary>
public class ExpBonusShimobeUnit : MonoBehaviour
{
    public GameObject AttachShimobeImage;
    public GameObject NoExist;
    public GameObject Exist;
    public Text ShimobeName;
    public Text ShimobeBonusRate;
    public Image Rarity;
    public Image Type;
    public Sprite[] RaritySprites;
    public Sprite[] TypeSprites;

    private ShimobeData ShimobeData;
    private EventDataMaster.SHIMOBEBONUS_DATA ShimobeBonusData;


    public delegate void OnInitialized();
    private OnInitialized OnInitializedDelegate;	//初期化完了のコールバック登録用

    private void Awake()
    {

    }

    // 初期化
    public void Initialize(ShimobeData iShimobeData, EventDataMaster.SHIMOBEBONUS_DATA iShimobeBonusData, OnInitialized iOnInitialized)
    {
        NetLog.Log.d("ExpBonusShimobeUnit.Initialize...", iShimobeData);
        this.ShimobeData = iShimobeData;
        this.ShimobeBonusData = iShimobeBonusData;
        OnInitializedDelegate = iOnInitialized;

        if (iShimobeData != null && iShimobeBonusData != null)
        {
            this.Exist.SetActive(true);
            this.NoExist.SetActive(false);
            this.ShimobeName.text = iShimobeData.Name;
            this.ShimobeBonusRate.text = "x" + this.ShimobeBonusData.bonusRate;
            // Rarity is 1-based here, so rarity 1 uses RaritySprites[0]; the type value indexes
            // TypeSprites directly.
            this.Rarity.sprite = this.RaritySprites[this.ShimobeData.Rarity - 1];
            this.Type.sprite = this.TypeSprites[this.ShimobeData.ShimobeType];
            string iURL = URLs.GetShimobeTextureURL(this.ShimobeData.ResourceName, URLs.TEXTURE_SIZE.small);
            SGTextureLoader.LoadImage(this.AttachShimobeImage, iURL, OnLoaded);
        }
        else
        {
            this.Exist.SetActive(false);
            this.NoExist.SetActive(true);

            if (this.OnInitializedDelegate != null)
                this.OnInitializedDelegate();
        }
    }

    private void OnLoaded(bool success, UnityEngine.Object obj)
    {
        // Fires whether or not the texture loaded, so a failed image still completes the slot.
        if (this.OnInitializedDelegate != null)
            this.OnInitializedDelegate();
    }
}
