// NumberSpriteLite
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Draws an integer with one sprite per digit slot, where TargetGameObjects[0] is the units digit,
/// [1] the tens, and so on. The per-slot arrays are indexed with those slot indices. It can draw to
/// Image or SpriteRenderer targets, aligns the number by moving this transform, and can count up or
/// down over time.
/// </summary>
public class NumberSpriteLite : MonoBehaviour
{
    // Inspectorで設定する
    [SerializeField]
    private Sprite[] NumSprites;                // 画像ナンバーのスプライト
    [SerializeField]
    private bool ShowZero;                      // ゼロも表示するかどうか
    [SerializeField]
    private bool	HideAtZero;					// 値が0の時は非表示するか
    [SerializeField]
    private EAdjustType AdjustType;             // 左詰めか右詰めか
    [SerializeField]
    private GameObject[] TargetGameObjects;     // 画像ナンバースプライトが貼り付けてあるGameObject
	[SerializeField]
	private Image[] TargetImages;				// 画像ナンバースプライトが貼り付けてあるスプライト
	[SerializeField]
	private SpriteRenderer[] TargetSprites;		// 画像ナンバースプライトが貼り付けてあるスプライト
	[SerializeField]
	private RectTransform[] TargetRectTransforms;	// Imageの場合のRectTransform
        
	// 基本情報
	private int NumberSpritesCount;				// 数字表示に使用しているスプライトの個数
	private Vector3 basePos;					// 画像の基準位置
	private Vector3 curPos;
    private float OffsetedX;                    // 基準位置から何ドット左右にずれたか
    /// <summary>
    /// MaxNum is 10 to the power of the slot count, minus 1, set in Initialize. MinNum is 0, so
    /// negative values are not drawn.
    /// </summary>
    private int MaxNum;							// 表示できる最大値
	private int MinNum;							// 表示できる最小値
    private int LastLength;

	public int Number{
		get;
		private set;
	}
	
	// Offset用
	private float OffsetXh2;					// 数字を表示するオブジェクトの配置間隔の画像ドット数÷2の値
	
	// アニメーション関係
	private bool IsAnimation;					// アニメーション中かどうか
	private int AnimationBaseNumber;			// アニメーション開始時の値
	private int AnimationTargetNumber;			// アニメーション終了時の値
	private float AnimationStartTime;			// アニメーション開始フレーム時間
	private float AnimationTargetTime;			// 何秒かけてアニメーションするか

	// アニメーションイベント
	public delegate void OnCompleteAnimation();						// アニメーションが終了した際に呼ばれるデリゲート
	private OnCompleteAnimation OnCompleteAnimationDelegate;		// アニメーションが終了した際に呼ばれるデリゲートの担当

    // 表示位置の詰め方
    public enum EAdjustType{		
        Left,		// 左詰め
        Center,     // 中央寄せ
        Right,		// 右詰めの場合
	} ;


    /* 初期化メソッド -----------------------------------------------------------------------------------------------*/
    private bool IsInitialized;

    // 初期化処理
    void Start()
    {
        Initialize();
    }
    /// <summary>
    /// Initialize runs only once. It is called from Start and from SetNumber, so SetNumber works
    /// even before Start.
    /// </summary>
    void Initialize()
    {
        if (IsInitialized)
        {
            return;
        }
        IsInitialized = true;

        IsAnimation = false;

        // ポジション初期化
        this.NumberSpritesCount = TargetGameObjects.Length;
        this.LastLength = this.NumberSpritesCount;
        // With 4 slots, MaxNum is 9999.
        this.MaxNum = (int)Mathf.Pow(10, this.NumberSpritesCount) - 1;
		this.MinNum = 0;
        this.basePos = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
        this.curPos = transform.localPosition;

        // もし複数の数字スライト画像が存在していたらその幅の半分を算出
        this.OffsetXh2 = 0;
        if (NumberSpritesCount > 1)
        {
            // Slot 0 is expected to be right of slot 1. Slots at x 60 and 20 give an OffsetXh2 of
            // 20.
            this.OffsetXh2 = (TargetGameObjects[0].transform.localPosition.x - TargetGameObjects[1].transform.localPosition.x) / 2;
        }

        // 初期値を設定する
        this.SetNumber(Number, true);

    }

    // 更新処理
    public void Update()
    {
        if (IsAnimation)
        {
            float time = Time.time - AnimationStartTime;
            float rate = time / AnimationTargetTime;

            if(rate >= 1)
            {
                rate = 1;

                EndAnimation();
            }
            else
            {
                // From 100 to 200 over 1 s, at 0.25 s the view shows 125. The value is truncated
                // and Number is not changed.
                int num = (int)(AnimationBaseNumber + (AnimationTargetNumber - AnimationBaseNumber) * rate);

                SetNumberView(num);
            }
        }
    }

    // リセット値を設定する
    public float SetNumber(int iNumber, bool iIsForth = false)
    {
		Initialize();
		
		// When the value is unchanged and not forced, nothing is redrawn and the previous offset
		// is returned.
		if( Number == iNumber && iIsForth == false)
		{
			return OffsetedX;
		}
		
        this.Number = iNumber;

        return SetNumberView(Number);
    }

    public void SetOrderInLayer(int iOrderInLayer)
    {
        for (int i = 0; i < this.TargetGameObjects.Length; ++i)
        {
            // TargetSprites is indexed up to the length of TargetGameObjects, so it needs at least
            // as many entries.
            this.TargetSprites[i].sortingOrder = iOrderInLayer;
        }
    }


	/// <summary>
	/// 現在の値を指定した値に指定した時間（秒）かけてアニメーションさせる
	/// </summary>
	/// <param name="iNumber">アニメーション終了時の値</param>
	/// <param name="iTime">何秒かけてアニメーションさせるか</param>
	/// <param name="iOnCompleteAnimationDelegate">アニメーションが終了した際に呼ばれるデリゲートの担当メソッド</param>
    public void SetNumberWithAnimation(int iNumber, float iTime, OnCompleteAnimation iOnCompleteAnimationDelegate = null)
    {
		OnCompleteAnimationDelegate = iOnCompleteAnimationDelegate;
		
		AnimationTargetNumber = iNumber;
        IsAnimation = true;
		
		// Number takes the target value at once, so GetNumber returns the end value during the
		// animation.
		if( Number != iNumber )
		{
			AnimationStartTime = Time.time;
			AnimationBaseNumber = Number;
			AnimationTargetTime = iTime;
			Number = iNumber;
		}
		else
		{
			// もし元と同じならすぐにアニメーションを終了させる
			EndAnimation();
		}
    }


	/// <summary>
	/// 現在再生しているアニメーションを強制終了させます
    //  プロパティは最終値に変更されます
	/// </summary>
	public void EndAnimation()
	{
        // EndAnimation does nothing when no animation is running. Otherwise it forces a draw of
        // the target value and then calls the completion delegate.
        if (IsAnimation)
        {
            IsAnimation = false;

            SetNumber(AnimationTargetNumber, true);

            if (OnCompleteAnimationDelegate != null)
            {
                OnCompleteAnimationDelegate();
            }
        }
	}


	/// <summary>
	/// 現在表示している値を返します。
	/// アニメーション中の場合はアニメーションで表示した最終値を返します
	/// </summary>
	/// <returns></returns>
	public int GetNumber()
	{
		return Number;
	}

    private float SetNumberView(int iNumber)
    {
		// 引数のvalueが表示できる最大値（最小値）を超えてたら表示できる最大値（最小値）をセットする
		if( iNumber > MaxNum)
		{
			iNumber = MaxNum;
		}
		else if( iNumber < MinNum )
		{
			iNumber = MinNum;
		}

        // 桁表示変更
        if (!ShowZero)
        {
            // Without ShowZero, leading slots are hidden. 42 with 4 slots keeps slots 0 and 1
            // active. With ShowZero, LastLength stays at the slot count.
            SetLength(iNumber, false);
        }
		if( HideAtZero )
		{
			// Only the units slot is toggled, so with ShowZero set a zero value can still hide that
			// one slot.
			TargetGameObjects[0].SetActive( iNumber != 0 );
		}

        // 力技だが、SetActive直後に位置がずれない場合があるため、得意計算する。
        switch(AdjustType)
		{
		case EAdjustType.Center:
			// 中央詰めの場合
            OffsetedX = (NumberSpritesCount - LastLength) * -OffsetXh2;
            curPos.x = basePos.x + OffsetedX;
            transform.localPosition = curPos;
			break;
        case EAdjustType.Left:
			// 左詰めの場合
            OffsetedX = (NumberSpritesCount - LastLength) * (-OffsetXh2 * 2);   // 0なので*2
            curPos.x = basePos.x + OffsetedX;
            transform.localPosition = curPos;
            break;
        default:
			// 右詰めの場合
            OffsetedX = 0;
            break;
        }

		for (int i = 0; i < NumberSpritesCount; i++)
		{
			// Digit at slot i: for 305, slot 1 takes 305 / 10 = 30.5, truncates it to 30, and 30 %
			// 10 gives 0. Slot 2 gives 3. Slots beyond the number's length get 0.
			int k = (int)(iNumber / Mathf.Floor(Mathf.Pow(10, i))) % 10;
			SetNumberAtOneDigit(i, k);
		}

        return OffsetedX;
    }

    private void SetLength(int iNumber, bool iIsMinus)
    {
        // The length comes from the decimal text. iIsMinus adds one slot for a sign.
        int length = iNumber.ToString().Length;
        if (iIsMinus)
            ++length;

        // 変更がなければ、抜ける
        if (length == LastLength)
            return;

        LastLength = length;

        // 桁数が増えた分、活性化
        for (int i = 0; i < length; ++i)
        {
            TargetGameObjects[i].SetActive(true);
        }

        // 桁数が既存以下になったら、非活性化
        for (int i = length; i < NumberSpritesCount; ++i)
        {
            TargetGameObjects[i].SetActive(false);
        }
    }

	/// <summary>
	/// 現在表示している値の指定した桁数の値を表示する切り替えます
	/// </summary>
	/// <param name="iDigit"></param>
	/// <param name="iNumber"></param>
	public void SetNumberAtOneDigit(int iDigit,int iNumber)
    {
		if (TargetImages.Length > 0)
		{
			// The Image path is used whenever any TargetImages are assigned. Each slot is then
			// resized to its sprite's rect.
			this.TargetImages[iDigit].sprite = NumSprites[iNumber];

			// ↑を実行するとサイズが未確定のスプライトに変更されてしまうため、
			// ↓のコードで括弧ぼにあったサイズを再設定する
			this.TargetRectTransforms[iDigit].sizeDelta = 
				new Vector2(NumSprites[iNumber].rect.width, NumSprites[iNumber].rect.height);
		}
		else
		{
	        this.TargetSprites[iDigit].sprite = NumSprites[iNumber];
		}
    }


	/// <summary>
	/// 現在表示している値の指定した桁数の値を返します
	/// </summary>
	/// <param name="iDigit">どの桁の値を取得するか</param>
	/// <returns>指定した桁数の現在の値</returns>
	public int GetNumberAtOneDigit(int iDigit)
	{
		string iNumber = this.Number.ToString() ;
		// The digit is read from the text of Number. For 305, digit 0 gives 5. iDigit must be less
		// than the text length, or Substring throws.
		return int.Parse ( iNumber.Substring ( iNumber.Length - iDigit - 1 , 1 ) );
	}
	
	public void SetColor( Color iColor )
	{
		// The color goes to the same kind of target that SetNumberAtOneDigit draws to.
		if (TargetImages.Length > 0)
		{
			for (int i = 0; i < this.TargetGameObjects.Length; ++i)
			{
				TargetImages[i].color = iColor;
			}
		}
		else
		{
			for (int i = 0; i < this.TargetGameObjects.Length; ++i)
			{
				TargetSprites[i].color = iColor;
			}
		}
	}
}
