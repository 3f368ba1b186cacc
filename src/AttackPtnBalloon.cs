/*
 * Shows a balloon that cycles through attack-pattern sprites. InitializeAttackPtns stores a list
 * of indices into AttackPtnSprites, shows the first one, and activates or deactivates the object
 * depending on whether the list has entries. It turns on cycling when there are two or more
 * entries, and Update then advances one entry every 0.8 seconds of real time, wrapping to the
 * start. The static Instance is set only inside InitializeAttackPtns. SetEnemyAttackCountDownDigit
 * moves the balloon left by 17 local units when the countdown needs more than one digit.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackPtnBalloon : MonoBehaviour
{
	// Inspectorで設定する
	[SerializeField]
    private Sprite[] AttackPtnSprites;      // 攻撃内容のスプライト
	[SerializeField]
	private SpriteRenderer TargetSprite;	// 攻撃内容スプライトが貼り付けてあるスプライト

    /// <summary>
    /// CHANGE_TIME is the number of seconds between pattern switches. The X offset is subtracted
    /// from the start position to make room for a wider countdown.
    /// </summary>
    private const float CHANGE_TIME = 0.8f,
                        ENEMY_ATTACK_COUNTDOWN_OFFSET_X = 17;

    public static AttackPtnBalloon Instance;

	private bool IsShow,
				IsAnimation;
	private List<int> AttackPtns;

    private float NextChangeTime;
    private int ShowIndex;

    private Vector3 DefaultPos,
                    Over10Pos;


    void Awake()
    {
        // Both positions are taken from the inspector position at wake, so they share one starting
        // point. For example, x = 100 gives Over10Pos.x = 83.
        DefaultPos = this.transform.localPosition;
        Over10Pos = new Vector3(this.transform.localPosition.x - ENEMY_ATTACK_COUNTDOWN_OFFSET_X, this.transform.localPosition.y, this.transform.localPosition.z);
    }

	// Use this for initialization
	void Start()
	{

	}

    // Update is called once per frame
    void Update()
    {
        // realtimeSinceStartup ignores Time.timeScale, so cycling keeps going even when game time
        // is paused.
        if (IsAnimation && Time.realtimeSinceStartup > NextChangeTime)
        {
            this.ShowNext();
            NextChangeTime = Time.realtimeSinceStartup + CHANGE_TIME;
        }
    }

    /// <summary>
    /// 攻撃内容を交代表示させます。
    /// </summary>
    void ShowNext()
    {
        int nextIndex = ShowIndex + 1;
        // With 3 patterns, index 2 wraps back to 0.
        if (nextIndex >= AttackPtns.Count)
        {
            nextIndex = 0;
        }

        ShowAttackPtn(nextIndex);
    }

    /// <summary>
    /// 指定した攻撃内容の画像を表示させます。
    /// </summary>
    /// <param name="iIndex"></param>
    void ShowAttackPtn(int iIndex)
    {
        ShowIndex = iIndex;
        if (this.TargetSprite != null)
        {
            // AttackPtns holds indices into AttackPtnSprites, not sprites. For example, [4, 1]
            // shows sprite 4 and then sprite 1.
            this.TargetSprite.sprite = AttackPtnSprites[AttackPtns[this.ShowIndex]];
        }
    }

	/// <summary>
	/// 出現している攻撃パターンを表示させます。
	/// </summary>
	/// <param name="iData"></param>
	public void InitializeAttackPtns(List<int> iData)
    {
        Instance = this;
        IsShow = false;
		IsAnimation = false;

        this.AttackPtns = iData;
        // An empty list leaves IsShow false, so Show does nothing and the balloon stays hidden.
        IsShow = (AttackPtns.Count > 0);
        if (IsShow)
        {
            ShowAttackPtn(0);
        }
		
		if( IsShow ) {
			Show();
		} else {
			Hide();
		}

        // A single pattern stays still. The timer starts now, so the first switch comes 0.8 s
        // after this call.
        IsAnimation = (AttackPtns.Count > 1);
        NextChangeTime = Time.realtimeSinceStartup + CHANGE_TIME;
	}


    /// <summary>
    /// 攻撃内容表示タイプのバルーンを隠します
    /// </summary>
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }


    /// <summary>
    /// 攻撃内容表示タイプのバルーンを表示します
    /// </summary>
    public void Show()
    {
        if (IsShow)
        {
            this.gameObject.SetActive(true);
        }
    }

    public void SetEnemyAttackCountDownDigit(int iDigit)
    {
        // A digit count of 0 or 1 uses the inspector position. A count of 2 or more uses the
        // position shifted left.
        if (iDigit <= 1)
        {
            this.transform.localPosition = DefaultPos;
        }
        else
        {
            this.transform.localPosition = Over10Pos;
        }
    }
}
