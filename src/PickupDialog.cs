/*
 * Shows one or more pickup images stacked vertically in a scroll view and makes an image tappable
 * when its entry carries a URL or scene name. The entries live in a static array that ShowImages
 * fills before Show creates the dialog, so the latest call's entries are the ones loaded.
 * PreInitialize takes one initialization wait and loads images one at a time. Each successful
 * OnLoaded places its image below the previous ones, adds a button if needed and requests the next
 * image, releasing the wait after the last. Hide strips button listeners and destroys the images.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickupDialog : BaseDialog
{
    [SerializeField]
    private GameObject imageObj;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private RectTransform content;

    [SerializeField]
    private LayoutElement ScrollPanelSpacer;

    [SerializeField]
    private RectTransform ScrollPanelRectTransform;

    /// <summary>
    /// Shared by every instance and overwritten on each ShowImages call; OnLoaded, Hide and
    /// OnClickImage all index it in load order.
    /// </summary>
    private static BannerData.Pickup[] pickups;

    /// <summary>
    /// Index of the image now loading; it is also the array index bound to that image's button.
    /// </summary>
    private int loadPickupImageIndex;
    /// <summary>
    /// Running total of placed image heights, used as the next image's downward offset and as the
    /// content height.
    /// </summary>
    private float sumImageHeight;
    private GameObject dialogGO;

    public static GameObject ShowPickups(BannerData.Pickup[] iPickups, OnHiddenDelegate iOnClose, string iTitle = "")
    {
        return ShowImages(iPickups, iOnClose, iTitle);
    }

    public static GameObject ShowImages(BannerData.Pickup[] iPickups, OnHiddenDelegate iOnClose, string iTitle = "")
    {
        pickups = new BannerData.Pickup[iPickups.Length];
        for (int i = 0; i < pickups.Length; i++)
        {
            // Pickup image names are turned into full URLs here, while the string overload below
            // uses its URLs as given.
            pickups[i].image = URLs.GetPickupURL(iPickups[i].image);
            pickups[i].dialog = iPickups[i].dialog;
            pickups[i].dialogopt = iPickups[i].dialogopt;
            pickups[i].url = iPickups[i].url;
        }
        return Show(iOnClose, iTitle);
    }

    public static GameObject ShowImages(string[] iImageUrls, OnHiddenDelegate iOnClose, string iTitle = "")
    {
        pickups = new BannerData.Pickup[iImageUrls.Length];
        for (int i = 0; i < pickups.Length; i++)
        {
            // Only the image is set; url, dialog and dialogopt keep their default values.
            pickups[i] = new BannerData.Pickup
            {
                image = iImageUrls[i],
            };
        }
        return Show(iOnClose, iTitle);
    }

    private static GameObject Show(OnHiddenDelegate iOnClose, string iTitle = "")
    {
        var new_dialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/PickupDialog")) as GameObject;

        new_dialog.GetComponent<BaseDialog>().onHiddenDelegate += iOnClose;
        new_dialog.GetComponent<PickupDialog>().titleText.text = iTitle;
        new_dialog.GetComponent<PickupDialog>().dialogGO = new_dialog;

        DialogManager.Instance.Show(new_dialog, true, null, 0, false, false);
        return new_dialog;
    }

    public override void PreInitialize()
    {
        loadPickupImageIndex = 0;
        sumImageHeight = 0;

        // Removes images left from an earlier showing, so offsets start from zero again.
        SGUtils.DestroyChildren(imageObj);

        // This single wait covers the whole chain of loads and is released in OnLoaded after the
        // last image.
        IncWaitInitializeCount();
        loadOnePickupImage();
    }

    /// <summary> ダイアログ終了時、ボタンに登録されている物を全削除 </summary>
    public override void Hide(Component iSender, System.Collections.Hashtable aData)
    {
        // Children were created in load order, so child i matches pickups[i]; the length check
        // skips any child without a matching entry.
        for (int i = 0; i < imageObj.transform.childCount; i++)
        {
            Transform t = imageObj.transform.GetChild(i);
            if (t.childCount > 0)
            {
                Transform button = t.transform.GetChild(0);

                if (button != null)
                {
                    if (pickups.Length > i)
                    {
                        if (pickups[i].url != string.Empty || pickups[i].dialog != string.Empty)
                        {
                            SGButton spn = button.GetComponent<SGButton>();
                            if (spn != null) spn.onClick.RemoveAllListeners();
                        }
                    }
                }
            }
        }

        SGUtils.DestroyChildren(imageObj);

        base.Hide(iSender, aData);
    }

    private void loadOnePickupImage()
    {
        // Each image gets its own holder under imageObj, at unit scale and zero position, before
        // its texture loads.
        GameObject image = new GameObject();
        image.transform.SetParent(imageObj.transform);
        image.transform.localScale = Vector3.one;
        image.transform.localPosition = Vector3.zero;

        SGTextureLoader.LoadImage(image, pickups[loadPickupImageIndex].image, OnLoaded);
    }

    private void OnLoaded(bool success, Object obj)
    {
        // Only a successful load advances to the next image and, after the last one, releases the
        // wait.
        if (success)
        {
            GameObject go = obj as GameObject;
            // A top-centre pivot makes each image hang down from its offset. Heights of 400, 300
            // and 350 are placed at 0, -400 and -700, leaving sumImageHeight at 1050.
            go.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
            go.transform.localPosition = new Vector3(0, -sumImageHeight, 0);

            float w = go.GetComponent<RectTransform>().sizeDelta.x;
            float h = go.GetComponent<RectTransform>().sizeDelta.y;
            sumImageHeight += h;
            // The width follows the latest image, and the height covers every placed image so the
            // scroll can reach the bottom.
            content.sizeDelta = new Vector2(w, sumImageHeight);

            if (pickups[loadPickupImageIndex].url != string.Empty || pickups[loadPickupImageIndex].dialog != string.Empty)
            {
                SGButton button = go.AddComponent<SGButton>();
                button.ScaleAnimationEnable = false;
                button.IsPlaySE = true;
                AddButtonEvent(button, loadPickupImageIndex);
                button.Data = loadPickupImageIndex;
            }

            loadPickupImageIndex += 1;
            if (loadPickupImageIndex < pickups.Length)
            {
                loadOnePickupImage();
            }
            else
            {
                DecWaitInitializeCount();
            }

            float displayHeight = sumImageHeight;
            // The visible area is capped at 900. With 1050 in total, 900 is shown, the panel
            // becomes 636 by 904, and the rest is scrolled.
            if (displayHeight > 900)
            {
                displayHeight = 900;
            }
            ScrollPanelSpacer.minHeight = displayHeight;
            ScrollPanelRectTransform.sizeDelta = new Vector2(636, displayHeight + 4);
        }
    }

    private void AddButtonEvent(SGButton iButton, int iOpt)
    {
        // Passing the index as a parameter gives each listener its own copy; a lambda reading
        // loadPickupImageIndex would see the field's later value.
        iButton.onClick.AddListener(() => { OnClickImage(iOpt); });
    }

    public void OnClickImage(int iIndex)
    {
        BannerData.Pickup pickup = pickups[iIndex];
        // The dialog closes before either target opens. A URL takes precedence over a scene name,
        // and the scene jump is skipped until the first tutorial reports as cleared.
        OnPressClose();
        if (!string.IsNullOrEmpty(pickup.url))
        {
            Application.OpenURL(pickup.url);
        }
        else if (!string.IsNullOrEmpty(pickup.dialog) && Scenario.Instance.GetIsClearedFirstTutorial(true))
        {
            SGUtils.ShowSceneBySceneName(pickup.dialog, pickup.dialogopt);
        }
    }
}
