/*
 * Draws one planet on the area map: its name, or "？？？" when locked, a star bar sized to the area's
 * dungeon and clear counts, a new badge, rainbow and lock overlays, and a planet texture with a
 * default image shown until the texture arrives. Initialize only rebuilds the visuals when the
 * area data differs from the last area drawn, but it still stores the position, the data and the
 * callback, and always reports once. ShowUnlockEffect spawns an explosion effect that destroys
 * itself through its stop callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 惑星ユニット
/// </summary>
public class PlanetUnit : MonoBehaviour
{
    public delegate void OnInitialized(bool iSuccess);
    private OnInitialized OnInitializedDelegate;        // 初期化完了のコールバック登録用

    const int STARBASE_BASEWIDTH = 80;  //下地の初期サイズ
    const int STARBASE_ADDWIDTH = 40;   //下地一個追加するごとにサイズを伸ばす

    #region Serialize Field
    public UnityEngine.Sprite[] ShimobeTypeSprites;
    public GameObject AttachPlanet;
    public Text AreaName;
    public Image StarBase;
    public Image StarsOn;
    public Image StarsOn2;
    public Image StarsOff;
    public Image StarsOffSecret;
    public GameObject DefaultPlanet;
    public GameObject NewIcon;
    public GameObject ShimobeTypeIcon;
    public GameObject friend;
    public GameObject RainbowU;
    public GameObject RainbowB;
    public GameObject Lock;
    #endregion
    #region Public Property
    public int PosIndex { get; private set; }
    public DungeonData.AREA_DATA AreaData { get; private set; }
    #endregion
    #region Private Field
    /// <summary>
    /// Remembers the last area drawn so that repeated Initialize calls with the same data skip the
    /// rebuild.
    /// </summary>
    private DungeonData.AREA_DATA LastInitializedAreaData = null;
    /// <summary>
    /// Only updated when the area changes, so OnClickPlanet reflects the lock state of the last
    /// rebuilt area.
    /// </summary>
    private bool IsLock = false;


    private GameObject LockExplosion = null;
    #endregion

    // Use this for initialization
    void Awake()
    {
        this.LastInitializedAreaData = null;
        this.AreaName.text = string.Empty;
    }
    // Update is called once per frame
    void Update()
    {
    }



    // 初期化
    public void Initialize(int iPosIndex, DungeonData.AREA_DATA iAreaData, bool iIsShowLock, bool iIsShowRainbow, OnInitialized iOnInitialized)
    {
        this.PosIndex = iPosIndex;
        this.AreaData = iAreaData;
        this.OnInitializedDelegate = iOnInitialized;
        // When the same area is passed again, the visuals are left as they are and only the
        // callback below runs.
        if (this.LastInitializedAreaData != iAreaData)
        {
            if (iAreaData != null)
            {
                this.IsLock = iIsShowLock;

                // Reactivated here because a null area hides the whole object.
                this.gameObject.SetActive(true);

                int iOldAreaId = -1;
                if (this.LastInitializedAreaData != null)
                {
                    iOldAreaId = this.LastInitializedAreaData.areaId;
                }

                this.LastInitializedAreaData = iAreaData;

                this.NewIcon.SetActive(false);

                // ロックがかかっているとき
                if (!this.IsLock)
                {
                    this.AreaName.text = iAreaData.areaName;
                }
                else
                {
                    this.AreaName.text = "？？？";
                }

                //全体のクリア数を表示（クリアしていない場合も表示）
                this.StarBase.gameObject.SetActive(!IsLock);
                if (!IsLock)
                {
                    //ダンジョンの総数
                    int iDungeonCount = DungeonData.GetDungeonCountByAreaId(iAreaData.areaId, true, 0, false);
                    //ダンジョンの総数（ボスダンジョン以外）
                    int iDungeonCount_nokey = DungeonData.GetDungeonCountByAreaIdWithKeyDungeonId(iAreaData.areaId, true, 0, false, true);

                    //クリア数
                    int iClearCount = MyStatus.status.GetClearedCountByAreaId(iAreaData.areaId, true, 0, false, false);
                    //クリア数（ボスダンジョン以外）
                    int iClearCount_nokey = MyStatus.status.GetClearedCountByAreaId(iAreaData.areaId, true, 0, false, true);


                    // 新着IconのActive値を設定
                    bool isExistNewIcon = DungeonData.GetIsExistNewIconByAreaId(iAreaData.areaId);

                    //下地の最大サイズ
                    float _size2 = STARBASE_ADDWIDTH * iDungeonCount;
                    //下地の最大サイズ（冒険以外）
                    float _size_nokey2 = STARBASE_ADDWIDTH * (iDungeonCount - iDungeonCount_nokey);

                    //クリア数
                    float _size0 = STARBASE_ADDWIDTH * iClearCount;
                    //クリア数（冒険以外）
                    float _size_nokey0 = STARBASE_ADDWIDTH * (iClearCount_nokey - iClearCount);

                    //最大サイズ
                    this.StarBase.rectTransform.sizeDelta = new Vector2(STARBASE_BASEWIDTH + STARBASE_ADDWIDTH * (iDungeonCount - 1), this.StarBase.rectTransform.sizeDelta.y);

                    this.StarsOffSecret.rectTransform.sizeDelta = new Vector2(_size2, this.StarsOffSecret.rectTransform.sizeDelta.y);
                    this.StarsOff.rectTransform.sizeDelta = new Vector2(_size_nokey2, this.StarsOff.rectTransform.sizeDelta.y);
                    this.StarsOn.rectTransform.sizeDelta = new Vector2(_size0, this.StarsOn.rectTransform.sizeDelta.y);
                    this.StarsOn2.rectTransform.sizeDelta = new Vector2(_size_nokey0, this.StarsOn2.rectTransform.sizeDelta.y);

                    //中央揃え分ずらす
                    this.StarsOffSecret.rectTransform.localPosition = new Vector3(-_size2 * 0.5f, 0.0f, 0.0f);
                    this.StarsOff.rectTransform.localPosition = new Vector3(-_size2 * 0.5f, 0.0f, 0.0f);
                    this.StarsOn.rectTransform.localPosition = new Vector3(-_size2 * 0.5f, 0.0f, 0.0f);
                    this.StarsOn2.rectTransform.localPosition = new Vector3(-_size2 * 0.5f, 0.0f, 0.0f);


                    this.NewIcon.SetActive(isExistNewIcon);
                }


                // 惑星画像読み込み
                SGUtils.DestroyChildren(this.AttachPlanet);
                string iPlanetURL = URLs.GetDungeonPlanetTextureURL(iAreaData.areaId);

                SGTextureLoader.LoadImage(this.AttachPlanet, iPlanetURL, OnLoadedPlanetImage);
                // The default planet stays visible until OnLoadedPlanetImage hides it, and that
                // callback hides it whether or not the load succeeded.
                this.DefaultPlanet.SetActive(true);

                // レインボーUの表示
                this.RainbowU.SetActive(false);
                // RainbowU is always hidden here; only RainbowB follows the flag.
                this.RainbowB.SetActive(iIsShowRainbow);

                // ロック画像表示
                this.Lock.SetActive(iIsShowLock);

            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        // Fires on every call, including unchanged or null area data, so the caller always gets
        // exactly one callback: false only when there is no area to show.
        if (this.OnInitializedDelegate != null)
        {
            this.OnInitializedDelegate(iAreaData != null);
        }
    }

    private void OnLoadedPlanetImage(bool success, UnityEngine.Object obj)
    {
        this.DefaultPlanet.SetActive(false);
    }

    public void OnClickPlanet()
    {
        // ロック中の場合、警告
        if (this.IsLock)
        {
            // Clicking does nothing for an unlocked planet.
            MessageReceiveDialog.Show(SystemSettings.Words.LOCKEDPLANE_WORNING);
        }
    }

    private void OnSetIcon(bool iSuccess, UnityEngine.Object iObj)
    {
        // On success it hides the default planet, resizes the image to its native size and resets
        // its rotation; the result is passed on to the callback either way.
        if (iSuccess)
        {
            this.DefaultPlanet.SetActive(false);
            GameObject lObj = iObj as GameObject;
            lObj.GetComponent<Image>().SetNativeSize();
            lObj.GetComponent<RectTransform>().localRotation = new Quaternion(0f, 0f, 0f, 0f);
        }

        if (this.OnInitializedDelegate != null)
        {
            this.OnInitializedDelegate(iSuccess);
        }
    }
    public void OnSetFriendUnit()
    {
    }

    public void HideFriendUnit()
    {
    }

    /// <summary>
    /// ロックIconを見せる
    /// </summary>
    public void ShowLockIcon()
    {
        this.Lock.SetActive(true);
    }

    /// <summary>
    /// ロック解除演出
    /// </summary>
    public void ShowUnlockEffect()
    {
        // 惑星にロック解除演出をアタッチして開始する
        GameObject attach = this.transform.FindChild("Planet").gameObject;
        this.LockExplosion = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Dialog/LockExplosion")) as GameObject;
        this.LockExplosion.transform.SetParent(attach.transform);
        this.LockExplosion.transform.localScale = UnityEngine.Vector3.one;
        this.LockExplosion.transform.localPosition = UnityEngine.Vector3.zero;
        StopAnimationObserver FireworksStopAnimationObserver = this.LockExplosion.GetComponent<StopAnimationObserver>();
        // The effect's stop callback destroys it, so the unit does not need to track the
        // animation's length.
        FireworksStopAnimationObserver.OnStop = this.OnStopLockExplosion;

        this.Lock.SetActive(false);
    }

    private void OnStopLockExplosion()
    {
        // The reference is cleared after destroying, so a later ShowUnlockEffect starts from a
        // fresh instance.
        UnityEngine.Object.Destroy(this.LockExplosion);
        this.LockExplosion = null;
    }
}
