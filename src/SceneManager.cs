/*
 * Keeps an ordered stack of BaseScene objects parented under AttachScene, where the last entry is
 * the scene on screen and earlier entries are scenes that can be returned to. AddScene pushes a
 * scene and blocks further adds until AddedScene is called. StartShowAnimation animates the top
 * scene and, when it ends, either hides the scene below or deletes every older scene.
 * StartHideAnimationAndDeleteScene re-shows the scene below first, then animates the top one out
 * and destroys it. Each callback is kept in a field until its animation ends, so a new call
 * replaces a pending one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour
{
    /// <summary>
    /// Resource folder for scene prefabs; the scene classes build the same path from a literal plus
    /// their scene name.
    /// </summary>
    public const string SCENE_RESOURCE = "Prefabs/UI/Scene/";

    private static string[] CORE_SCENES = { 
            "MainMenuScene",
            "DungeonMenuScene",
            "ShimobeMenuScene",
            "GachaMenuScene",
            "ShopMenuScene",
            "OtherMenuScene"};

    /// <summary>
    /// Starts true in Awake, goes false in AddScene and returns to true only through AddedScene.
    /// </summary>
    public bool IsAddable { get; private set; }

    public GameObject MainCamera;

    public GameObject AttachScene;

    public static SceneManager Instance;

    /// <summary>
    /// Ordered oldest to newest: index 0 is the bottom scene and Count - 1 is the current one.
    /// </summary>
    private List<BaseScene> Scenes;

    /// <summary>
    /// Taken from the latest AddScene and read only when that scene's show animation ends.
    /// </summary>
    private bool IsDeleteAllScene;

    private OnFinishedShowAnimation OnFinishedShowAnimationDelegate;
    private OnFinishedHideAnimation OnFinishedHideAnimationDelegate;

    private bool IsEnableBack;

    void Awake()
    {
        Instance = this;
        this.IsAddable = true;
        // Created in Awake because Unity runs every Awake before any Start, so the list exists
        // before scenes are added from Start.
        this.Scenes = new List<BaseScene>();
    }

    void Start()
    {
        MainScene.Show(true);
        HeaderAndFooter.Instance.Show();
        this.SetIsEnableBack(true);
    }

    public void AddScene(BaseScene iScene, bool iIsDeleteAllScene = false)
    {
        this.IsAddable = false;
        // Reparenting and resetting scale and position place the prefab at the container origin at
        // unit scale, whatever its prefab transform held.
        iScene.transform.SetParent(this.AttachScene.transform);
        iScene.transform.localScale = new Vector3(1f, 1f, 1f);
        iScene.transform.localPosition = Vector3.zero;

        this.Scenes.Add(iScene);

        ItemInfoUnit.HideItemInfo();

        this.IsDeleteAllScene = iIsDeleteAllScene;
    }

    public void StartShowAnimation(OnFinishedShowAnimation iOnFinishedAnimation)
    {
        this.OnFinishedShowAnimationDelegate = iOnFinishedAnimation;

        // With no scenes there is nothing to animate, so the callback runs at once.
        if (0 < this.Scenes.Count)
        {
            this.Scenes[this.Scenes.Count - 1].StartShowAnimation(this.OnEndShowAnimation);
        }
        else
        {
            if (this.OnFinishedShowAnimationDelegate != null)
            {
                this.OnFinishedShowAnimationDelegate();
            }
        }
    }

    public void StartHideAnimationAndDeleteScene(OnFinishedHideAnimation iOnFinishedHideAnimation)
    {
        this.OnFinishedHideAnimationDelegate = iOnFinishedHideAnimation;

        // With two or more scenes the one below is re-shown first and the top hides in
        // OnInitializedForActive; otherwise nothing is deleted, the footer selects home and the
        // stored hide callback is not called.
        if (2 <= this.Scenes.Count)
        {
            this.Scenes[this.Scenes.Count - 2].SetAsSecondSiblingAndShow(this.OnInitializedForActive);
        }
        else
        {
            HeaderAndFooter.Instance.Footer.SelectHome();
        }
    }

    private void OnInitializedForActive()
    {
        // The scene being hidden is still the last entry, because re-showing the scene below does
        // not change the list order.
        this.Scenes[this.Scenes.Count - 1].StartHideAnimation(this.OnEndHideAnimation);
    }

    private void OnEndShowAnimation()
    {
        // For scenes [Main, Shop, Gacha], the flag reduces the list to [Gacha]; without it, Shop
        // is hidden but stays in the list so it can be returned to.
        if (this.IsDeleteAllScene)
        {
            this.DeleteAllBeforeScene();
        }
        else
        {
            if (2 <= this.Scenes.Count)
            {
                this.Scenes[this.Scenes.Count - 2].Hide();
            }
        }

        if (this.OnFinishedShowAnimationDelegate != null)
        {
            this.OnFinishedShowAnimationDelegate();
        }
    }

    private void OnEndHideAnimation()
    {
        // The scene is removed before the callback runs, so the callback sees the shorter stack.
        this.DeleteLastScene();

        if (this.OnFinishedHideAnimationDelegate != null)
        {
            this.OnFinishedHideAnimationDelegate();
        }
    }

    public void DeleteFirstScene()
    {
        this.DeleteSceneAt(0);
    }

    public void DeleteSceneAt(int iAt)
    {

        // Indexes at or past Count are ignored; callers must pass a non-negative index.
        if (this.Scenes.Count > iAt)
        {
            Destroy(this.Scenes[iAt].gameObject);
            this.Scenes.RemoveAt(iAt);

            ItemInfoUnit.HideItemInfo();
        }
    }

    public string GetLastSceneName()
    {
        if (0 < this.Scenes.Count)
        {
            return this.Scenes[this.Scenes.Count - 1].SceneName;
        }

        return string.Empty;
    }

    public void DeleteBySceneName(string iSceneName)
    {
        // Walking backwards keeps the indexes not yet visited valid after RemoveAt shifts later
        // entries down.
        for (int i = this.Scenes.Count - 1; i >= 0; i--)
        {
            if (this.Scenes[i].SceneName == iSceneName)
            {
                this.DeleteSceneAt(i);
            }
        }
    }

    public void DeleteLastScene(bool iIsShowNextScene = false)
    {
        if (0 < this.Scenes.Count)
        {
            this.DeleteSceneAt(this.Scenes.Count - 1);
        }

        // The newly exposed scene refreshes the header and footer and is shown only on request and
        // only if any scene remains.
        if (iIsShowNextScene && 0 < this.Scenes.Count)
        {
            this.Scenes[this.Scenes.Count - 1].UpdateHeaderAndFooter();
            this.Scenes[this.Scenes.Count - 1].Show();
        }
    }

    public void DeleteAllBeforeScene()
    {
        // Removes the oldest entry until one is left; four scenes take three deletions.
        while (1 < this.Scenes.Count)
        {
            this.DeleteFirstScene();
        }
    }

    public int GetScenesCount()
    {
        return this.Scenes.Count;
    }

    public bool GetIsExistMainSceneOnly()
    {
        // [MainScene, Shop] with MainScene active gives true; three scenes, an inactive MainScene
        // or an empty list gives false.
        if (this.Scenes.Count <= 2 && 0 < this.Scenes.Count && this.Scenes[0].SceneName == "MainScene" && this.Scenes[0].gameObject.activeSelf)
        {
            return true;
        }

        return false;
    }

    public void AddedScene()
    {
        this.IsAddable = true;
    }

    public void ShowScene()
    {
        this.MainCamera.SetActive(true);
        // Expects at least one scene; Active lets the top scene reload its state.
        this.Scenes[this.Scenes.Count - 1].Active();
    }

    public void HideScene()
    {
        this.MainCamera.SetActive(false);
    }

    public int GetSceneCountBySceneName(string iSceneName)
    {
        int count = 0;
        for (int i = 0; i < this.Scenes.Count; ++i)
        {
            if (this.Scenes[i].SceneName == iSceneName)
            {
                ++count;
            }
        }

        return count;
    }

    public string GetCurrentSceneName()
    {
        if (0 < this.Scenes.Count)
        {
            return Scenes[Scenes.Count - 1].SceneName;
        }

        return string.Empty;
    }

    public void DeleteCenterSceneAndShowFirst()
    {
        // [A, B, C, D] loses index 1 twice to become [A, D], then D hides and is deleted while A
        // is shown, with no callback.
        while (2 < this.Scenes.Count)
        {
            this.DeleteSceneAt(1);
        }

        if (2 <= this.Scenes.Count)
        {
            this.StartHideAnimationAndDeleteScene(null);
        }
    }

    public bool GetIsEnableBack()
    {
        return this.IsEnableBack;
    }

    public void SetIsEnableBack(bool iIsEnable)
    {
        this.IsEnableBack = iIsEnable;
    }

    public delegate void OnFinishedShowAnimation();
    public delegate void OnFinishedHideAnimation();
}
