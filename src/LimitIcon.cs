/*
 * Shows a single restriction icon: it activates the child object whose array index matches the
 * enum value, places it in a horizontal row, and writes the option value into that icon's number
 * text or type image.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitIcon : MonoBehaviour
{
    public enum Type : int
    {
        continuelimit,
        shimobesumrare,
        shimoberare,
        nosupporter,
        shimobetype,
    }

    [SerializeField]
    private GameObject[] TargetObjects;

    const int OFFSET_X = 62;
    const int POS_Y = -118;

    public void Initialize(Type iType, int iOpt, int iPosIndex)
    {
        int typeValue = (int)iType;
        for (int i = 0; i < TargetObjects.Length; i++)
        {
            // TargetObjects must be ordered like the Type enum, because the enum's integer value
            // is used as the index.
            TargetObjects[i].SetActive(typeValue == i);
        }

        //表示位置を調節
        this.transform.localPosition = new Vector3(OFFSET_X * iPosIndex, POS_Y, 0f);

        switch (iType)
        {
            case Type.continuelimit:
            case Type.shimobesumrare:
            case Type.shimoberare:
                TargetObjects[typeValue].transform.Find("Num").GetComponent<Text>().text = iOpt.ToString();
                break;
            case Type.shimobetype:
                // The type icon image index is iOpt + 1; nosupporter uses no option value.
                TargetObjects[typeValue].transform.Find("TypeIcon").GetComponent<ImageSwitcher>().ChangeImage(iOpt + 1);
                break;
        }
    }
}
