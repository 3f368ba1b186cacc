/*
 * Holds two small data types: a quadratic Bezier curve evaluated in 2D, and a record of an
 * effect's ids, attack effect data, combo and skill level.
 */
using UnityEngine;

public class Bezier
{
	private float StartX;
	private float StartY;
	private float ControlX;
	private float ControlY;
	private float GoalX;
	private float GoalY;
	private Vector2 Result;

	public Bezier()
	{
		Result = default(Vector2);
	}

	public void Initialize(float iStartX, float iStartY, float iControlX, float iControlY, float iGoalX, float iGoalY)
	{
		StartX = iStartX;
		StartY = iStartY;
		ControlX = iControlX;
		ControlY = iControlY;
		GoalX = iGoalX;
		GoalY = iGoalY;
	}

	/// <summary>
	/// Evaluates (1-t)²·start + 2(1-t)t·control + t²·goal on each axis. A t of 0 gives the start, 1
	/// gives the goal, and 0.5 weights the three points 0.25, 0.5 and 0.25. The Result struct is
	/// returned by value.
	/// </summary>
	public Vector2 GetPointByPer(float iPer)
	{
		float rest = 1f - iPer;
		Result.x = rest * rest * StartX + 2f * rest * iPer * ControlX + iPer * iPer * GoalX;
		Result.y = rest * rest * StartY + 2f * rest * iPer * ControlY + iPer * iPer * GoalY;
		return Result;
	}
}


public class EffectActionData
{
	public int EffectIDX;
	public int EffectIDY;
	public AttackData.EFFECT_DATA EffectData;
	public int Combo;
	public int SkillLevel;

    public EffectActionData(int iEffectIDX, int iEffectIDY, AttackData.EFFECT_DATA iEffectData, int iCombo, int iSkillLevel)
	{
		EffectIDX = iEffectIDX;
		EffectIDY = iEffectIDY;
		EffectData = iEffectData;
		Combo = iCombo;
		SkillLevel = iSkillLevel;
	}
}
