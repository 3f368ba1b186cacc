/*
 * Shows a wave-result dialog. It fills its texts from the last wave's damage data, slides in from
 * the right, and on a tap slides out to the left, then calls the close callback and deactivates.
 * IsShow tracks whether the root is active. IsShown becomes true only when the slide-in completes,
 * so taps during the enter animation are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageRankingWaveResult : MonoBehaviour
{
    public static DamageRankingWaveResult Instance;
	 
    // 表示/非表示切り替え用
    public GameObject	RootObject;

	// 表示する文字列
	public Text	Title;
	public Text DamageText;
	public Text	TurnBonusText;
    public Text MyDamageText;
	public Text RetryText;
	public Text ClearBonusText;
	public Text	TotalText;
	public Text TotalAllText;

	// 表示状態
	bool		IsShow;
    bool        IsShown;                

    public delegate void OnClosedDamageRankingWaveResult();     // 結果画面を閉じたときのデリゲート
    OnClosedDamageRankingWaveResult OnClosedDamageRankingWaveResultDelegate;

    // Use this for initialization
    void Awake()
	{
		Instance = this;

		// IsShow is set to true first so that Hide passes its guard and deactivates the root at
		// startup.
		IsShow = true;
        IsShown = false;

		Hide();
    }

    /// <summary>
    /// ウェーブ結果画面に表示する内容を設定するコード
    /// </summary>
    public void ShowDialog(OnClosedDamageRankingWaveResult iOnClosedDamageRankingWaveResult)
    {
        OnClosedDamageRankingWaveResultDelegate = iOnClosedDamageRankingWaveResult;

		Title.text = WaveManager.Instance.GetWaveString();
        // Every per-wave value is read at the same last index. The clear bonus and the overall
        // total are read without an index.
        int lastIndex = GameManager.Instance.MyWaveDamageData.GetLastIndex();

		DamageText.text = GameManager.Instance.MyWaveDamageData.GetDamageScore(lastIndex).ToString();
		MyDamageText.text = GameManager.Instance.MyWaveDamageData.GetMyDamageScore(lastIndex).ToString();
		TurnBonusText.text = GameManager.Instance.MyWaveDamageData.GetTurnBonusScore(lastIndex).ToString();
		RetryText.text = GameManager.Instance.MyWaveDamageData.GetRebirthScore(lastIndex).ToString();
		TotalText.text = GameManager.Instance.MyWaveDamageData.GetScore(lastIndex).ToString();
		ClearBonusText.text = GameManager.Instance.MyWaveDamageData.GetClearBonusScore().ToString();

		TotalAllText.text = GameManager.Instance.MyWaveDamageData.GetTotalScore().ToString();
		
        Show();
    }

    // タップした時のコード
	public void OnClickDialog()
	{
        // IsShown is false during both slides, so repeated taps start only one exit.
        if (IsShown)
        {
            IsShown = false;

            // The exit slide always starts from the center position.
            RootObject.transform.localPosition = Vector3.zero;
            LeanTween.moveLocal(RootObject, LEFT_POS, 0.3f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnCompleteHide);
        }
    }

    /// <summary>
    /// The dialog enters from 1280 units right of center and leaves to 1280 units left of center.
    /// </summary>
    private static Vector3 RIGHT_POS = new Vector3(1280.0f, 0.0f, 0.0f);
    private static Vector3 LEFT_POS = new Vector3(-1280.0f, 0.0f, 0.0f);

    private void Show()
    {
        if (!IsShow)
        {
            IsShow = true;
            IsShown = false;
            RootObject.SetActive(true);
            RootObject.transform.localPosition = RIGHT_POS;
            LeanTween.moveLocal(RootObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnCompleteShow);
        }
    }

    private void OnCompleteShow()
    {
        IsShown = true;
    }

    private void OnCompleteHide()
    {
        // The close callback runs before Hide deactivates the root. ShowDialog must have been
        // given one, because it is called directly.
        OnClosedDamageRankingWaveResultDelegate();
        Hide();	// 非活性化
    }


    private void Hide()
	{
		if( IsShow )
		{
			IsShow = false;
            IsShown = false;

			RootObject.SetActive(false);
		}
	}

}
