/*
 * Single scene-wide access point that forwards show, hide and animated show/hide calls to a Header
 * and a Footer, raises or lowers their shared canvas, and plays resource-consumption particles.
 * Each Play method starts its particle with the caller's stop callback and then plays the same
 * "SE_CONSUME" sound effect through SoundManager. Instance is assigned in Awake, so callers must
 * run after this object wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeaderAndFooter : MonoBehaviour
{
	[SerializeField] private Canvas headerAndFooterCanvas;
	[SerializeField] private Particle UseCoinEffect;
	[SerializeField] private Particle UseGemEffect;
	[SerializeField] private Particle UseEnergyEffect;
	[SerializeField] private Particle UseItemEffect;

	public Header Header;
	public Footer Footer;

	private static HeaderAndFooter instance_;
	public static HeaderAndFooter Instance { get { return instance_; } }

	void Awake()
	{
		// Overwritten on every Awake, so with several copies the last one to wake is what Instance
		// returns.
		instance_ = this;
	}

	/// <summary>
	/// ヘッダーとフッター表示
	/// </summary>
	public void Show()
	{
		Header.Show();
		Footer.Show();
	}

	/// <summary>
	/// ヘッダーとフッター非表示
	/// </summary>
	public void Hide()
	{
		Header.Hide();
		Footer.Hide();
	}

	/// <summary>
	/// ヘッダーとフッター非表示アニメ
	/// </summary>
	public void HideWithAnimtion()
	{
		HideHeaderWithAnimtion();
		HideFooterWithAnimtion();
	}

	/// <summary>
	/// ヘッダーとフッター表示アニメ
	/// </summary>
	public void ShowWithAnimtion()
	{
		ShowHeaderWithAnimtion();
		ShowFooterWithAnimtion();
	}

	/// <summary>
	/// ヘッダー非表示アニメ
	/// </summary>
	public void HideHeaderWithAnimtion()
	{
		Header.HideWithAnimation();
	}

	/// <summary>
	/// ヘッダー表示アニメ
	/// </summary>
	public void ShowHeaderWithAnimtion()
	{
		Header.ShowWithAnimation();
	}

	/// <summary>
	/// フッター非表示アニメ
	/// </summary>
	public void HideFooterWithAnimtion()
	{
		Footer.HideWithAnimation();
	}

	/// <summary>
	/// フッター表示アニメ
	/// </summary>
	public void ShowFooterWithAnimtion()
	{
		Footer.ShowWithAnimation();
	}

	/// <summary>
	/// 表示順を最前面にする
	/// </summary>
	public void ShowFront()
	{
		// Draws above canvases with a lower sortingOrder; ShowBack sets -1000 to put it beneath
		// them instead.
		headerAndFooterCanvas.sortingOrder = 1000;
	}

	/// <summary>
	/// 表示順を最後面にする
	/// </summary>
	public void ShowBack()
	{
		headerAndFooterCanvas.sortingOrder = -1000;
	}
	
	/// <summary>
	/// コイン消費エフェクト
	/// </summary>
	public void PlayUseCoinEffect(Particle.OnStop iOnStop)
	{
		UseCoinEffect.Play(iOnStop, true);
		SoundManager.Instance.PlaySe("SE_CONSUME");
	}

	/// <summary>
	/// ジェム消費エフェクト
	/// </summary>
	public void PlayUseGemEffect(Particle.OnStop iOnStop)
	{
		UseGemEffect.Play(iOnStop, true);
		SoundManager.Instance.PlaySe("SE_CONSUME");
	}

	/// <summary>
	/// エナジー消費エフェクト
	/// </summary>
	public void PlayUseEnergyEffect(Particle.OnStop iOnStop)
	{
		UseEnergyEffect.Play(iOnStop, true);
		SoundManager.Instance.PlaySe("SE_CONSUME");
	}
	
	/// <summary>
	/// アイテム消費エフェクト
	/// </summary>
	public void PlayUseItemEffect(Particle.OnStop iOnStop)
	{
		// Writes into the shared static click position, so later readers of
		// SGButton.LastClickButtonPos also see z as 0.
		SGButton.LastClickButtonPos.z = 0;

		// Positions within ±10 on both x and y are scaled by 128, others are used unchanged; for
		// example (0.5, -2, 5) becomes (64, -256, 0), while (300, 40, 0) stays as it is.
		if ((SGButton.LastClickButtonPos.x <= 10f && SGButton.LastClickButtonPos.x >= -10f) &&
			(SGButton.LastClickButtonPos.y <= 10f && SGButton.LastClickButtonPos.y >= -10f))
		{
			UseItemEffect.transform.localPosition = SGButton.LastClickButtonPos * 128f;
		}
		else
		{
			UseItemEffect.transform.localPosition = SGButton.LastClickButtonPos;
		}

		UseItemEffect.Play(iOnStop, true);
		SoundManager.Instance.PlaySe("SE_CONSUME");
	}

}
