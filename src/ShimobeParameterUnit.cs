/*
 * Shows HP, attack and healing as text, optionally with "(+n)" bonus values and a before-to-after
 * comparison. The deck overloads read the six values from ShimobeData's Get*ByDeckData helpers and
 * hand them to the plain-value overloads. The comparison overloads draw coloured arrows and
 * after-values when any of the six values differs. Otherwise they fall back to the plain view,
 * which blanks the arrow and after fields. Optional field groups are checked through their first
 * member only, so each group is assumed to be assigned as a whole.
 */
using UnityEngine;

public class ShimobeParameterUnit : MonoBehaviour
{
	// 宣言
	[SerializeField]
	private UnityEngine.UI.Text StatusHpText;
	[SerializeField]
	private UnityEngine.UI.Text StatusAttackText;
	[SerializeField]
	private UnityEngine.UI.Text StatusHealingText;
	[SerializeField]
	private UnityEngine.UI.Text StatusHpPlusText;
	[SerializeField]
	private UnityEngine.UI.Text StatusAttackPlusText;
	[SerializeField]
	private UnityEngine.UI.Text StatusHealingPlusText;

	[SerializeField]
	private UnityEngine.UI.Text ArrowHp;
	[SerializeField]
	private UnityEngine.UI.Text ArrowAttack;
	[SerializeField]
	private UnityEngine.UI.Text ArrowHealing;
	[SerializeField]
	private UnityEngine.UI.Text AfterStatusHpText;
	[SerializeField]
	private UnityEngine.UI.Text AfterStatusAttackText;
	[SerializeField]
	private UnityEngine.UI.Text AfterStatusHealingText;
	[SerializeField]
	private UnityEngine.UI.Text AfterStatusHpPlusText;
	[SerializeField]
	private UnityEngine.UI.Text AfterStatusAttackPlusText;
	[SerializeField]
	private UnityEngine.UI.Text AfterStatusHealingPlusText;

	private static int MAX_LENGTH	= 5;
	/// <summary>
	/// Six-digit hex colours without "#"; callers add it inside rich-text color tags.
	/// </summary>
	private static string COLOR_UP = "00ffff";
	private static string COLOR_DOWN = "ff0000";
	private static string COLOR_DEF = "ffffff";

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( int iDeckIndex, MyStatus.DeckData iDeckData )
	{
		// Shows the deck's own values with their plus bonuses and no comparison.
		int HP			= ShimobeData.GetLifeByDeckData( iDeckIndex, iDeckData );
		int Attack		= ShimobeData.GetAttackByDeckData( iDeckIndex, iDeckData );
		int Healing		= ShimobeData.GetHealingByDeckData( iDeckIndex, iDeckData );
		int HPPlus		= ShimobeData.GetLifePlusByDeckData( iDeckIndex, iDeckData );
		int AttackPlus	= ShimobeData.GetAttackPlusByDeckData( iDeckIndex, iDeckData );
		int HealingPlus	= ShimobeData.GetHealingPlusByDeckData( iDeckIndex, iDeckData );

		this.InitializeWithPlus( HP, Attack, Healing,
								 HPPlus, AttackPlus, HealingPlus );
	}

	public void Initialize( int iHP, int iAttack, int iHealing, int iHPPlus, int iAttackPlus, int iHealingPlus, int iDeckIndex, MyStatus.DeckData iDeckData )
	{
		// The deck's values become the "after" side of the comparison, and the i-prefixed
		// arguments are the "before" side.
		int HP			= ShimobeData.GetLifeByDeckData( iDeckIndex, iDeckData );
		int Attack		= ShimobeData.GetAttackByDeckData( iDeckIndex, iDeckData );
		int Healing		= ShimobeData.GetHealingByDeckData( iDeckIndex, iDeckData );
		int HPPlus		= ShimobeData.GetLifePlusByDeckData( iDeckIndex, iDeckData );
		int AttackPlus	= ShimobeData.GetAttackPlusByDeckData( iDeckIndex, iDeckData );
		int HealingPlus	= ShimobeData.GetHealingPlusByDeckData( iDeckIndex, iDeckData );

		// This routes to the comparison overload that does not display plus texts.
		this.Initialize( iHP, iAttack, iHealing,
						 iHPPlus, iAttackPlus, iHealingPlus,
						 HP, Attack, Healing,
						 HPPlus, AttackPlus, HealingPlus );
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( int iHP, int iAttack, int iHealing, int iHPPlus, int iAttackPlus, int iHealingPlus )
	{
		// The six-value Initialize receives plus values but does not write the plus fields, so
		// those fields keep their previous text.
		this.StatusHpText.text			= iHP.ToString();
		this.StatusAttackText.text		= iAttack.ToString();
		this.StatusHealingText.text		= iHealing.ToString();

		// Only ArrowHp is null-checked; the attack and healing arrows are assumed to be assigned
		// along with it.
		if( this.ArrowHp != null )
		{
			this.ArrowHp.text			= string.Empty;
			this.ArrowAttack.text		= string.Empty;
			this.ArrowHealing.text		= string.Empty;
		}

		if( this.AfterStatusHpText != null )
		{
			this.AfterStatusHpText.text			= string.Empty;
			this.AfterStatusAttackText.text		= string.Empty;
			this.AfterStatusHealingText.text	= string.Empty;
		}
	}

	public void InitializeWithPlus( int iHP, int iAttack, int iHealing, int iHPPlus, int iAttackPlus, int iHealingPlus )
	{
		this.StatusHpText.text			= iHP.ToString();
		this.StatusAttackText.text		= iAttack.ToString();
		this.StatusHealingText.text		= iHealing.ToString();
		// The plus group is guarded by its HP field alone.
		if( this.StatusHpPlusText != null )
		{
			this.StatusHpPlusText.text		= GetPlusString( iHPPlus );
			this.StatusAttackPlusText.text	= GetPlusString( iAttackPlus );
			this.StatusHealingPlusText.text	= GetPlusString( iHealingPlus );
		}

		if( this.ArrowHp != null )
		{
			this.ArrowHp.text			= string.Empty;
			this.ArrowAttack.text		= string.Empty;
			this.ArrowHealing.text		= string.Empty;
		}

		if( this.AfterStatusHpText != null )
		{
			this.AfterStatusHpText.text			= string.Empty;
			this.AfterStatusAttackText.text		= string.Empty;
			this.AfterStatusHealingText.text	= string.Empty;
		}

		// After-plus fields are cleared here as well, since a previous comparison may have filled
		// them.
		if( this.AfterStatusHpPlusText != null )
		{
			this.AfterStatusHpPlusText.text		= string.Empty;
			this.AfterStatusAttackPlusText.text	= string.Empty;
			this.AfterStatusHealingPlusText.text= string.Empty;
		}
	}

	public void Initialize( int iHP, int iAttack, int iHealing, int iHPPlus, int iAttackPlus, int iHealingPlus,
	                        int iNextHP, int iNextAttack, int iNextHealing, int iNextHPPlus, int iNextAttackPlus, int iNextHealingPlus )
	{
		// Plus values count as a difference. For example, with HP 100 to 100 and HPPlus 0 to 5,
		// this branch is taken with white arrows, and the plus change is not shown in this
		// overload.
		if( iHP != iNextHP || iAttack != iNextAttack || iHealing != iNextHealing || iHPPlus != iNextHPPlus || iAttackPlus != iNextAttackPlus || iHealingPlus != iNextHealingPlus )
		{
			this.StatusHpText.text			= iHP.ToString();
			this.StatusAttackText.text		= iAttack.ToString();
			this.StatusHealingText.text		= iHealing.ToString();

			// This branch writes arrow and after fields without null checks, so they must be
			// assigned wherever a comparison is shown. For example, HP 120 to 150 is coloured
			// 00ffff and 150 to 120 is coloured ff0000.
			this.ArrowHp.text			= "<color=#" + GetColorString( iHP, iNextHP ) + ">➡</color>";
			this.ArrowAttack.text		= "<color=#" + GetColorString( iAttack, iNextAttack ) + ">➡</color>";
			this.ArrowHealing.text		= "<color=#" + GetColorString( iHealing, iNextHealing ) + ">➡</color>";
			this.AfterStatusHpText.text			= "<color=#" + GetColorString( iHP, iNextHP ) + ">" + iNextHP.ToString() + "</color>";
			this.AfterStatusAttackText.text		= "<color=#" + GetColorString( iAttack, iNextAttack ) + ">" + iNextAttack.ToString() + "</color>";
			this.AfterStatusHealingText.text	= "<color=#" + GetColorString( iHealing, iNextHealing ) + ">" + iNextHealing.ToString() + "</color>";
		}
		else
		{
			this.Initialize( iHP, iAttack, iHealing, iHPPlus, iAttackPlus, iHealingPlus );
		}
	}

	public void InitializeWithPlus( int iHP, int iAttack, int iHealing, int iHPPlus, int iAttackPlus, int iHealingPlus,
	                        int iNextHP, int iNextAttack, int iNextHealing, int iNextHPPlus, int iNextAttackPlus, int iNextHealingPlus )
	{
		// The same trigger rule as the overload above, but here both sides' plus values are also
		// displayed.
		if( iHP != iNextHP || iAttack != iNextAttack || iHealing != iNextHealing || iHPPlus != iNextHPPlus || iAttackPlus != iNextAttackPlus || iHealingPlus != iNextHealingPlus )
		{
			this.StatusHpText.text			= iHP.ToString();
			this.StatusAttackText.text		= iAttack.ToString();
			this.StatusHealingText.text		= iHealing.ToString();

			if( this.StatusHpPlusText != null )
			{
				this.StatusHpPlusText.text		= GetPlusString( iHPPlus );
				this.StatusAttackPlusText.text	= GetPlusString( iAttackPlus );
				this.StatusHealingPlusText.text	= GetPlusString( iHealingPlus );
			}

			this.ArrowHp.text			= "<color=#" + GetColorString( iHP, iNextHP ) + ">➡</color>";
			this.ArrowAttack.text		= "<color=#" + GetColorString( iAttack, iNextAttack ) + ">➡</color>";
			this.ArrowHealing.text		= "<color=#" + GetColorString( iHealing, iNextHealing ) + ">➡</color>";
			this.AfterStatusHpText.text			= "<color=#" + GetColorString( iHP, iNextHP ) + ">" + iNextHP.ToString() + "</color>";
			this.AfterStatusAttackText.text		= "<color=#" + GetColorString( iAttack, iNextAttack ) + ">" + iNextAttack.ToString() + "</color>";
			this.AfterStatusHealingText.text	= "<color=#" + GetColorString( iHealing, iNextHealing ) + ">" + iNextHealing.ToString() + "</color>";

			// After-plus texts use the same formatting as the current plus texts, so a zero next
			// bonus shows as blank.
			if( this.AfterStatusHpPlusText != null )
			{
				this.AfterStatusHpPlusText.text			= GetPlusString( iNextHPPlus );
				this.AfterStatusAttackPlusText.text		= GetPlusString( iNextAttackPlus );
				this.AfterStatusHealingPlusText.text	= GetPlusString( iNextHealingPlus );
			}
		}
		else
		{
			this.InitializeWithPlus( iHP, iAttack, iHealing, iHPPlus, iAttackPlus, iHealingPlus );
		}
	}


	private string GetPlusString( int iValue )
	{
		// Zero or negative gives an empty string. For example, 12 gives a cyan "(+12)"; the
		// literal colour matches COLOR_UP.
		return iValue <= 0 ? string.Empty : "<color=#00ffff>(+" + iValue.ToString() + ")</color>";
	}

	private string GetColorString( int iBefore, int iNext )
	{
		// An increase maps to COLOR_UP, a decrease to COLOR_DOWN, and equal values to white.
		if( iBefore < iNext )
		{
			return COLOR_UP;
		}
		else if( iNext < iBefore )
		{
			return COLOR_DOWN;
		}else{
			return COLOR_DEF;
		}
	}
}
