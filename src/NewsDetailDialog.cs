/*
 * Shows one news image in a scrollable dialog. Show stores the image name on a new instance before
 * handing it to DialogManager. PreInitialize then loads the image, and a wait count holds
 * initialization until onLoaded runs.
 */
using UnityEngine;

public class NewsDetailDialog : BaseDialog
{
    
    private static NewsDetailDialog instance_;
    public static NewsDetailDialog Instance { get { return instance_; } }

    public GameObject content;
    public GameObject image;

    public string imageName;

    // 初期化
    public override void PreInitialize()
    {
        IncWaitInitializeCount(1);
        SGTextureLoader.LoadImage(image, URLs.GetNewsTextureURL(imageName), onLoaded);
    }

    public static GameObject Show(string imageName)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/NewsDetailDialog")) as GameObject;

        instance_ = obj.GetComponent<NewsDetailDialog>();
        instance_.imageName = imageName;

        DialogManager.Instance.Show(obj);

        return obj;
    }

    public void onLoaded(bool iSuccess, Object iObject)
    {
        if (iSuccess)
        {
            GameObject go = iObject as GameObject;
            // On success the image moves down by half its height and the content takes its size;
            // on failure the layout is left as it is.
            image.transform.localPosition = new Vector3(image.transform.localPosition.x, -go.GetComponent<RectTransform>().sizeDelta.y / 2f, image.transform.localPosition.z);
            content.GetComponent<RectTransform>().sizeDelta = go.GetComponent<RectTransform>().sizeDelta;
        }
        DecWaitInitializeCount(1);
    }
}
