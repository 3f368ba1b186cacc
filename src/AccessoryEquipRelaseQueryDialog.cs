/*
 * Query dialog variant that adds a paid safe-release button priced in currency type 2. Show builds
 * it from the prefab, wires the close callback and the optional safety callback, sets the price
 * text and icon, then hands it to DialogManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccessoryEquipRelaseQueryDialog : QueryDialog 
{
    public delegate void OnPushAccessoryEquipRelaseSafety(int iPrice);

    [SerializeField]
    private SGButtonEx SafetyEquipReleaseButton;
    [SerializeField]
    private TextureLoader SafetyEquipReleasePriceIcon;
    [SerializeField]
    private Text SafetyEquipReleasePrice;

    private OnPushAccessoryEquipRelaseSafety	OnPushAccessoryEquipRelaseSafetyDelegate = null;
	private int price;

    public static AccessoryEquipRelaseQueryDialog Show(string message, int iPrice, OnCloseQueryDialog iOnCloseDelegate, OnPushAccessoryEquipRelaseSafety iDelegate = null)
    {
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Dialog/AccessoryEquipRelaseQueryDialog"));
        AccessoryEquipRelaseQueryDialog dialog = go.GetComponent<AccessoryEquipRelaseQueryDialog>();
        dialog.messageText.text = message;
        dialog.SetOnCloseQueryDialog(iOnCloseDelegate);

        if(iDelegate != null)
        {
			dialog.OnPushAccessoryEquipRelaseSafetyDelegate = iDelegate;
        }

        SGUtils.LoadPriceSmallIcon(dialog.SafetyEquipReleasePriceIcon, 2, null);
		dialog.price = iPrice; 
        dialog.SafetyEquipReleasePrice.text = SGUtils.GetPriceString(2, iPrice);

        DialogManager.Instance.Show(go);

        return dialog;
    }

    /// <summary>
    /// Without a safety callback the press does nothing and the dialog stays open. The delegate is
    /// cleared before closing so it fires at most once with the stored price.
    /// </summary>
    public void OnPushAccessoryEquipRelaseSafetyButton()
    {
		if(OnPushAccessoryEquipRelaseSafetyDelegate != null) 
		{
			OnPushAccessoryEquipRelaseSafetyDelegate(price);
			OnPushAccessoryEquipRelaseSafetyDelegate = null;

			OnPressClose();
		}
    }
}
