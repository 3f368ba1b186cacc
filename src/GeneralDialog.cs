/*
 * Shows an image loaded from a URL, with an optional title sprite above it. Show stores its
 * arguments in static fields, and the new instance reads them in PreInitialize after DialogManager
 * shows it. PreInitialize holds initialization until OnLoaded runs. OnLoaded pins the loaded image
 * to the top and sizes the content area to the image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GeneralDialog : BaseDialog
{
    public GameObject imageObj;
    private static string urlStr;
    public Image titleImage;
    private static string fileNameStr;
    private static string titleStr;
    public RectTransform content;

    public static GameObject Show(String url, String fileName="", String title="")
    {
        urlStr = url;
        fileNameStr = fileName;
        titleStr = title;

        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/GeneralDialog")) as GameObject;
        DialogManager.Instance.Show(obj, true);


        return obj;
    }

    public override void PreInitialize()
    {
        IncWaitInitializeCount();

        SGTextureLoader.LoadImage(imageObj, urlStr, OnLoaded);

        // With an empty title no sprite is loaded, and the title image keeps its prefab state.
        if (!string.IsNullOrEmpty(titleStr))
        {
            titleImage.sprite = GetSprite(fileNameStr, titleStr);
            titleImage.SetNativeSize();
        }
    }

    void OnLoaded(bool success, UnityEngine.Object obj)
    {
        DecWaitInitializeCount();

        if (success)
        {
            GameObject nextObj = obj as GameObject;

            // A top-centre pivot makes the image grow downward from the top of the content area.
            nextObj.GetComponent<RectTransform>().pivot =
                new Vector2(0.5f, 1.0f);

            // The content gets the image's size, so the area around it matches the picture.
            content.sizeDelta = new Vector2(
                nextObj.GetComponent<RectTransform>().sizeDelta.x,
                nextObj.GetComponent<RectTransform>().sizeDelta.y);

        }
    }

    /// <summary>
    /// Loads every sprite in the resource file and returns the first one whose name matches
    /// exactly, or null if none does.
    /// </summary>
    private Sprite GetSprite(string iFileName, string iSpriteName)
    {
        Sprite[] items = Resources.LoadAll<Sprite>(iFileName);
        return Array.Find<Sprite>(items, sprite => sprite.name.Equals(iSpriteName));
    }

}
