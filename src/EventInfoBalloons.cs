/*
 * Lays out event balloons, one for each playable event area, up to the number of balloon objects.
 * It starts an image load for each balloon and scales the container so up to three balloons fit a
 * target width. A countdown of pending loads calls the initialized callback when the last load
 * reports back, or at once when there are no areas.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(RectTransform))]
public class EventInfoBalloons : MonoBehaviour
{
    public static EventInfoBalloons Instance;

    [SerializeField]
    private GameObject[] Balloons;
    [SerializeField]
    private TextureLoader[] AttachImages;

    private static float MAX_WIDTH = 800.0f,    // これは変更しない（ReplayPage用])
                        DEST_WIDTH = 280.0f;
    private static float ONE_WIDTH = 130.0f;     // １つ当たりの幅
	
	public delegate void OnInitializedBalloons();
	
	private OnInitializedBalloons	OnInitializedBalloonsDelegate;
	
	// ロード待ちリスト
	private int	WaitInitializeCount;

    void Awake()
    {
        Instance = this;
    }

    public void InitializeBalloons(OnInitializedBalloons iOnInitializedBalloons)
    {
		OnInitializedBalloonsDelegate = iOnInitializedBalloons;
		
        // バルーンの数 : イベントの数だけ取ってくる
        List<DungeonData.AREA_DATA> Areas = DungeonData.GetPlayableAreasByType("event", 0);

        // The area count is capped at the number of balloon objects, and the extra balloons are
        // deactivated below.
        int iCount = Areas.Count;
        if( iCount > Balloons.Length )
        {
            iCount = Balloons.Length;
        }
		
		// Balloonの総数の表示と表示しない場合の処理を行う
		int i;
        for( i = 0; i < Balloons.Length ; i++ )
        {
            Balloons[i].SetActive(i < iCount);
        }

		// ロード待ちの数を設定する
		WaitInitializeCount	= iCount;
		
        int areaId;
        for (i = 0; i < iCount; i++)
        {
			// 指定したファイル名の画像があるなら読み込み
			areaId = Areas[Areas.Count - i - 1].areaId;

			// ファイルを読み込み、指定したオブジェクトに貼り付け、表示させる
            AttachImages[i].LoadImage(URLs.GetDungeonEventInfoBalloonTextureURL(areaId), OnLoadedEventInfoBalloon);
        }

        // 複数行の場合はスケール圧縮して収める
        int iLimitLines = 3;
        int iLines = iCount;
        if (iLines > iLimitLines)
        {
            iLines = iLimitLines;
        }
        // Worked examples: 1 balloon gives 130 width and a scale of 280/130, which is capped at 1.
        // 3 balloons give 390 width and a scale of about 0.72. 5 balloons are counted as 3.
        float destWidth = ONE_WIDTH * iLines;
        float scale = DEST_WIDTH / destWidth;
        if (scale > 1.0f)
        {
            scale = 1.0f;
        }
        this.gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);

		// ロード対象が無い場合はすぐに初期化のコールバックを呼ぶ
		if( iCount <= 0 && OnInitializedBalloonsDelegate != null )
		{
			OnInitializedBalloonsDelegate();
		}
	}

	// 画像のロードが終わった時に呼ばれる
	void OnLoadedEventInfoBalloon(
        bool success,
        Object obj)
    {
		// The count drops on both success and failure, so a failed load still lets initialization
		// finish.
		WaitInitializeCount--;
		
		// 全部ロードが終わったら初期化のコールバックを呼ぶ
		if( WaitInitializeCount <= 0 && OnInitializedBalloonsDelegate != null )
		{
			OnInitializedBalloonsDelegate();
		}
    }
}
