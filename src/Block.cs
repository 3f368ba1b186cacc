/*
 * Maps a block's column and row ids onto a fixed 100 by 100 grid slot under its parent, shifted by
 * OffsetPos. It also derives a row-major index and a sorting order from those ids. Subclasses
 * place themselves with InitializeCommon, and ResetPosByID moves the transform back to its slot
 * after the ids or OffsetPos change.
 */
using UnityEngine;

public class Block : MonoBehaviour
{
    public int IdX { get; protected set; }
    public int IdY { get; protected set; }
    public Vector2 OffsetPos { get ; set; }
    /// <summary>
    /// Half a block height (BH, 50) above the block, used as the spawn point for effects.
    /// </summary>
    private static Vector3 EFFECT_OFFSET = new Vector3(0, BH, 0);
    public const int BLOCK_W = 100;
    public const int BLOCK_H = 100;
    protected const float BH = 50.0f;

    protected bool IsHide;

    void Awake()
    {
        OffsetPos = Vector2.zero;
    }

    public void ResetId(int iIdX, int iIdY)
    {
        IdX = iIdX;
        IdY = iIdY;
    }

    public int GetIndex()
    {
        // Row-major: IdX 2 and IdY 1 give BLOCKCOUNT_X + 2.
        return IdY * GameSettings.BLOCKCOUNT_X + IdX;
    }

    public float GetFixedX(int iIdX)
    {
        // Column 3 with OffsetPos.x 10 gives 3 * 100 + 10 = 310.
        return iIdX * BLOCK_W + OffsetPos.x;
    }

    public float GetFixedY(int iIdY)
    {
        return iIdY * BLOCK_H + OffsetPos.y;
    }

    public float GetFixedX()
    {
        return IdX * BLOCK_W + OffsetPos.x;
    }

    public float GetFixedY()
    {
        return IdY * BLOCK_H + OffsetPos.y;
    }

    public float GetX()
    {
        return transform.localPosition.x;
    }

    public float GetY()
    {
        return transform.localPosition.y;
    }

    public Vector3 GetPos()
    {
        return transform.localPosition;
    }

    public Vector3 GetEffectPos()
    {
        return transform.localPosition + EFFECT_OFFSET;
    }

    public void SetX(float iX)
    {
        // The Vector2 converts to a Vector3 with z 0, so these setters reset z.
        transform.localPosition = new Vector2(iX, transform.localPosition.y);
    }

    public void SetY(float iY)
    {
        transform.localPosition = new Vector2(transform.localPosition.x, iY);
    }

    public void SetPos(float iX, float iY)
    {
        transform.localPosition = new Vector2(iX, iY);
    }

    public void SetPos(Vector3 iPos)
    {
        transform.localPosition = iPos;
    }

    public void ResetPosByID()
    {
        SetPos(GetFixedX(), GetFixedY());
    }

    public int GetSortingOrder()
    {
        // Rows with a smaller IdY get a larger order and draw over rows with a larger IdY; within
        // a row, higher columns draw later.
        return (GameSettings.BLOCKCOUNT_Y - IdY) * GameSettings.BLOCKCOUNT_X + IdX;
    }

    protected void InitializeCommon(Transform iTarget, int iIdX, int iIdY)
    {
        IdX = iIdX;
        IdY = iIdY;

        IsHide = false;

        // The parent is set before the local position, so the slot is measured from iTarget.
        transform.parent = iTarget;
        SetPos(GetFixedX(), GetFixedY());
    }
}
