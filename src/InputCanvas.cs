/*
 * Modal text-input dialog: Show fills the title, limit and starting text, enables a blocking
 * overlay and plays the field's pop-in animation, whose completion focuses the field and reveals
 * the buttons. OK or Cancel hide everything, clear the field and call the matching delegate.
 */
using UnityEngine;
using UnityEngine.UI;


using System.Globalization;

public class InputCanvas : MonoBehaviour
{
	public delegate void InputDelegate(string inputStr);
	public delegate void CancelDelegate();

	public static InputCanvas Instance;
	
	[SerializeField] private Text titleText;
	[SerializeField] private GameObject inputObj;
	[SerializeField] private InputField inputField;
	[SerializeField] private GameObject disabler;
	[SerializeField] private SGButtonEx OKButton;
	[SerializeField] private SGButtonEx CancelButton;

	public bool isShow;

	private InputDelegate OnInputDelegate;
	private CancelDelegate OnCancelDelegate;

	private string OKString;
	private string CancelString;
	
	void Start()
	{
		// Assigned in Start, so Instance is null for any code that runs before this component's
		// Start.
		Instance = this;
	}
	
	public void Show(string title, string inputString, int charaLimit, InputDelegate inputDelegate, string iOKString = "", string iCancelString = "", CancelDelegate iCancelDelegate = null)
	{
		isShow = true;
		titleText.text = title;
		OnInputDelegate = inputDelegate;
		OnCancelDelegate = iCancelDelegate;
		disabler.SetActive(true);
		inputField.gameObject.SetActive(true);
		inputField.characterLimit = charaLimit;
		inputField.text = inputString;
		inputField.gameObject.GetComponent<InputAnimation>().Initialize(OnShown);

		OKString = iOKString;
		CancelString = iCancelString;
	}

	public void OnShown()
	{
		inputField.ActivateInputField();
		inputObj.SetActive(true);
		
		// An empty label keeps the button's current text, which is what happens when Show is
		// called without labels.
		if (OKString != string.Empty)
		{
			OKButton.SetButtonText(OKString);
		}
		
		if (CancelString != string.Empty)
		{
			CancelButton.SetButtonText(CancelString);
		}
	}
	
	public void OnOK()
	{
			isShow = false;
			inputField.gameObject.SetActive(false);
			disabler.SetActive(false);
			inputObj.SetActive(false);
			// Called before the field is cleared, so the delegate receives the typed text.
			OnInputDelegate(inputField.text);
			inputField.text = string.Empty;
	}
	
	public void OnCancel()
	{
			isShow = false;
			inputField.text = string.Empty;
			inputField.gameObject.SetActive(false);
			disabler.SetActive(false);
			inputObj.SetActive(false);
			if (OnCancelDelegate != null)
			{
				OnCancelDelegate();
			}
	}

	/// <summary>
	/// 値が変更された時
	/// </summary>
	public void OnValueChange()
	{
		// InputFieldの長さはstring.Lengthを利用しているので、絵文字などの特殊文字の文字数がやばいことになる。
		// そのためstring.Lengthに対してStringInfo.LengthInTextElementsを使いlimitでカットされなかった文字を削る

		StringInfo worksoInfo = new StringInfo( inputField.text );

		// 元の文字数より文字数が多ければカット後の物を入れる
		if (worksoInfo.LengthInTextElements < inputField.text.Length)
		{
			// Keeps all but the last text element; for example "ab" plus one emoji stored as a
			// surrogate pair has length 4 but 3 elements, so the field becomes "ab" and an error
			// dialog is shown.
			inputField.text = worksoInfo.SubstringByTextElements(0, worksoInfo.LengthInTextElements - 1);

			MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.INPUT_ERROR, null, true, true, true);
		}
	}
}
