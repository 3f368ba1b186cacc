/*
 * Shakes the stage object by jittering its local position and Z rotation. Each shake decays over
 * time, using a decay rate chosen per Shake call. Shake starts a new shake, and AddShake stacks
 * onto the current one. UpdateGameManager must be called every frame with the delta time to
 * animate and finally reset the transform.
 */
using System;
using UnityEngine;


public class GameStage : MonoBehaviour
{
    public static GameStage Instance;

    private bool IsShake;
    private float ShakeSize;
    private float ShakeRotSize;
    /// <summary>
    /// Amount subtracted from ShakeSize per second of iDeltaTime.
    /// </summary>
    private float ShakeDeleteRate;

    


    void Awake()
    {
        Instance = this;

        IsShake = false;

    }


    public void UpdateGameManager(float iDeltaTime)
    {
        if(IsShake)
        {
            // Decay is linear. For example, a size of 10 with a rate of 20 and iDeltaTime 0.1
            // leaves 8, and each axis then jitters within ±4.
            ShakeSize -= iDeltaTime * ShakeDeleteRate;

            if(ShakeSize > 0)
            {
                gameObject.transform.localPosition = new Vector2((UnityEngine.Random.value - 0.5f) * ShakeSize, (UnityEngine.Random.value - 0.5f) * ShakeSize);
                gameObject.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, (UnityEngine.Random.value - 0.5f) * ShakeRotSize * GameSettings.SHAKE_ROTATION_RATE);
            }
            else
            {
                IsShake = false;

                gameObject.transform.localPosition = Vector2.zero;
                gameObject.transform.localRotation = UnityEngine.Quaternion.identity;
            }
        }
    }

    public void Shake(float iShakeBonus = 1, float iShakeRotSize = 1, float iShakeDeleteRate = -1)
    {
        // The value -1 is a sentinel that selects the default decay rate. The decay rate is set
        // even when iShakeBonus is not positive, so it also changes a shake that is already
        // running.
        if(iShakeDeleteRate == -1)
        {
            ShakeDeleteRate = GameSettings.SHAKE_SIZE_DELETERATE;
        }
        else
        {
            ShakeDeleteRate = iShakeDeleteRate;
        }


        // A non-positive bonus does not start or restart a shake.
        if(iShakeBonus > 0)
        {
            IsShake = true;

            ShakeSize = GameSettings.GAMEUI_SHAKE_SIZE_DEFAULT + GameSettings.GAMEUI_SHAKE_SIZE_RATE * iShakeBonus;
            ShakeRotSize = GameSettings.GAMEUI_SHAKE_SIZE_RATE * iShakeRotSize;

            if(ShakeSize > GameSettings.GAMEUI_MAX_SHAKE_SIZE)
            {
                ShakeSize = GameSettings.GAMEUI_MAX_SHAKE_SIZE;
            }
            if(ShakeRotSize > GameSettings.GAMEUI_MAX_SHAKE_SIZE)
            {
                ShakeRotSize = GameSettings.GAMEUI_MAX_SHAKE_SIZE;
            }
        }
    }


    public void AddShake(float iShakeBonus = 1.0f, float iShakeRotSize = 1.0f)
    {
        if(iShakeBonus > 0)
        {
            IsShake = true;

            // Adds the raw bonus and rotation amounts without the base size or rate scaling that
            // Shake applies. Both results are then clamped to the same maximum.
            ShakeSize += iShakeBonus;
            ShakeRotSize += iShakeRotSize;

            if(ShakeSize > GameSettings.GAMEUI_MAX_SHAKE_SIZE)
            {
                ShakeSize = GameSettings.GAMEUI_MAX_SHAKE_SIZE;
            }
            if(ShakeRotSize > GameSettings.GAMEUI_MAX_SHAKE_SIZE)
            {
                ShakeRotSize = GameSettings.GAMEUI_MAX_SHAKE_SIZE;
            }
        }
    }
}
