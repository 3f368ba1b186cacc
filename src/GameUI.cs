/*
 * Shakes the UI object's local position, with a strength that decays at a fixed rate while
 * UpdateGameManager is called each frame. Once the strength reaches zero, the position is reset to
 * the origin.
 */
using System;
using UnityEngine;


public class GameUI : MonoBehaviour
{
    public static GameUI Instance;

    private bool IsShake;
    private float ShakeSize;

    


    void Awake()
    {
        Instance = this;

        IsShake = false;

    }


    public void UpdateGameManager(float iDeltaTime)
    {
        if(IsShake)
        {
            // Each axis offset falls within ±ShakeSize/2, and the range shrinks linearly over
            // time.
            ShakeSize -= iDeltaTime * GameSettings.SHAKE_SIZE_DELETERATE;

            if(ShakeSize > 0)
            {
                gameObject.transform.localPosition = new Vector2((UnityEngine.Random.value - 0.5f) * ShakeSize, (UnityEngine.Random.value - 0.5f) * ShakeSize);
            }
            else
            {
                gameObject.transform.localPosition = Vector2.zero;

                IsShake = false;
            }
        }
    }

    public void Shake(float iShakeBonus = 1.0f)
    {
        // iShakeBonus is not checked. If the resulting size is zero or less, the next update only
        // resets the position.
        IsShake = true;

        ShakeSize = GameSettings.GAMEUI_SHAKE_SIZE_DEFAULT + GameSettings.GAMEUI_SHAKE_SIZE_RATE * iShakeBonus;

        if(ShakeSize > GameSettings.GAMEUI_MAX_SHAKE_SIZE)
        {
            ShakeSize = GameSettings.GAMEUI_MAX_SHAKE_SIZE;
        }
    }
}
