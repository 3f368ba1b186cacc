/*
 * Shrinks a sprite between 0 and 1 of its starting size while holding one chosen edge or corner in
 * place, by moving the object as it scales. SetPivot records the pivot, the sprite's texture size
 * in pixels, and the current local position and scale, on its first call only. SetScale derives
 * the position and scale from those values, so SetPivot must be called first.
 */
using UnityEngine;

public class SpriteEx : MonoBehaviour
{
	public const int PIVOT_C = 0;
	public const int PIVOT_L = 1;
	public const int PIVOT_R = 2;
	public const int PIVOT_T = 3;
	public const int PIVOT_B = 4;
	public const int PIVOT_LT = 5;
	public const int PIVOT_RT = 6;
	public const int PIVOT_LB = 7;
	public const int PIVOT_RB = 8;

	private Sprite TargetSprite;
	private float Scale;
	private bool IsInitializedSize;
	private float TextureW;
	private float TextureH;

	private Vector3 DefaultScale;
	private Vector3 PivotPos;
	private float PivotScaleRateX;
	private float PivotScaleRateY;

	public int Pivot
	{
		get;
		private set;
	}

	public void SetPivot(int iPivot)
	{
		if (!IsInitializedSize)
		{
			// Initialize
			Pivot = iPivot;

			TargetSprite = gameObject.GetComponent<SpriteRenderer>().sprite;
			Scale = 0.0f;
			IsInitializedSize = true;

			TextureW = TargetSprite.textureRect.width;
			TextureH = TargetSprite.textureRect.height;

			DefaultScale = gameObject.transform.localScale;
			PivotPos = gameObject.transform.localPosition;
			PivotScaleRateX = 0.0f;
			PivotScaleRateY = 0.0f;

			// Example: a texture 100 wide at local x 0 with PIVOT_L gives PivotPos.x −50 and rate
			// 0.5, so SetScale(0.5) puts x at −25 and SetScale(1) puts it back at 0. The centre
			// pivot and the untouched axis keep rate 0.
			switch (Pivot)
			{
				case PIVOT_L:
				case PIVOT_LT:
				case PIVOT_LB:
					PivotPos.x -= TextureW * 0.5f;
					PivotScaleRateX = 0.5f;
					break;
				case PIVOT_R:
				case PIVOT_RT:
				case PIVOT_RB:
					PivotPos.x += TextureW * 0.5f;
					PivotScaleRateX = -0.5f;
					break;
			}

			switch (Pivot)
			{
				case PIVOT_T:
				case PIVOT_LT:
				case PIVOT_RT:
					PivotPos.y += TextureH * 0.5f;
					PivotScaleRateY = -0.5f;
					break;
				case PIVOT_B:
				case PIVOT_LB:
				case PIVOT_RB:
					PivotPos.y -= TextureH * 0.5f;
					PivotScaleRateY = 0.5f;
					break;
			}
		}
	}

	public void SetScale(float iScale)
	{
		// Out-of-range values are clamped to 0..1, and the clamped value is what GetScale returns.
		if(iScale > 1.0f)
		{
			iScale = 1.0f;
		}
		else if(iScale < 0.0f)
		{
			iScale = 0.0f;
		}

		gameObject.transform.localPosition = PivotPos + new Vector3(TextureW * iScale * PivotScaleRateX, TextureH * iScale * PivotScaleRateY, 0.0f);
		Scale = iScale;

		// Side pivots shrink only their own axis; centre and corner pivots shrink both axes.
		switch (Pivot)
		{
			case PIVOT_L:
			case PIVOT_R:
				gameObject.transform.localScale = new Vector3(DefaultScale.x * iScale, 1.0f);
				break;
			case PIVOT_T:
			case PIVOT_B:
				gameObject.transform.localScale = new Vector3(1.0f, DefaultScale.y * iScale);
				break;
			default:
				gameObject.transform.localScale = new Vector3(DefaultScale.x * iScale, DefaultScale.y * iScale);
				break;
		}
	}

	public float GetScale()
	{
		return Scale;
	}
}
