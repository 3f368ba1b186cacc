/*
 * Shows an icon for each sick id the player is shielded against, cycling through them every 0.8
 * seconds when there is more than one. InitializeShields builds the shield list and sets Instance,
 * so it must run before HasInvalidShield or ShowNext. Update cycles the icons on a real-time
 * clock. The displayed sprite goes to TargetSprite if it is set, and otherwise to TargetImage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InvalidSickShields : MonoBehaviour
{
    private const float CHANGE_TIME = 0.8f;


    public static InvalidSickShields Instance;

    [SerializeField]
    private Sprite[] ShieldSprites = null;
    [SerializeField]
    private SpriteRenderer TargetSprite = null;
    [SerializeField]
    private Image TargetImage = null;

    private bool IsShow;

    private bool IsAnimation;

    private List<int> ShieldData;

    private float NextChangeTime;
    private int ShowIndex;


    void Start()
    {
    }

    void Update()
    {
        if(IsAnimation)
        {
            // Uses realtimeSinceStartup, so cycling continues even when Time.timeScale is 0.
            if(Time.realtimeSinceStartup > NextChangeTime)
            {
                ShowNext();

                NextChangeTime = Time.realtimeSinceStartup + CHANGE_TIME;
            }
        }
    }

    void ShowNext()
    {
        int newIndex = ShowIndex + 1;
        // Wraps back to the first shield after the last one.
        if(newIndex >= ShieldData.Count)
        {
            newIndex = 0;
        }

        ShowShield(newIndex);
    }

    void ShowShield(int iIndex)
    {
        ShowIndex = iIndex;

        // TargetSprite takes precedence whenever both targets are assigned.
        if(TargetSprite != null)
        {
            TargetSprite.sprite = ShieldSprites[ShieldData[ShowIndex]];
        }
        else if(TargetImage != null)
        {
            TargetImage.sprite = ShieldSprites[ShieldData[ShowIndex]];
        }
    }

    public bool HasInvalidShield(int iSickId)
    {
        // ShieldData holds the sick ids, which are the indexes of true entries in the
        // initialization array.
        return (ShieldData.IndexOf(iSickId) != -1);
    }

    public void InitializeShields(bool iIsIcon, bool[] iData)
    {
        Instance = this;

        IsShow = false;
        IsAnimation = false;

        ShieldData = new List<int>();
        if(iData != null)
        {
            // For example, {false, true, true} gives ShieldData [1, 2], and the first sprite shown
            // is ShieldSprites[1].
            for(int i=0; i<iData.Length; i++)
            {
                if(iData[i])
                {
                    ShieldData.Add(i);
                }
            }
        }

        IsShow = ShieldData.Count > 0;

        if(IsShow)
        {
            ShowShield(0);
        }


        // When iIsIcon is false, the object's active state is left unchanged.
        if(iIsIcon)
        {
            if(IsShow)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        // A single shield stays static. Only two or more shields rotate.
        IsAnimation = (ShieldData.Count > 1);
        NextChangeTime = Time.realtimeSinceStartup + CHANGE_TIME;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        if(IsShow)
        {
            gameObject.SetActive(true);
        }
    }

    public bool GetIsExistInvalidSickShields()
    {
        return IsShow;
    }
}
