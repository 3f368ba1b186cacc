/*
 * Runs the enemy side of a turn as a numbered sequence of phases held in one shared status value.
 * StartEnemyTurn enters phase 0, and each phase either advances at once or hands a callback to a
 * manager that advances by one when it reports completion. Before each phase, a game-over or
 * game-clear state redirects to the end-turn phase, which does not advance further.
 */
using UnityEngine;

/// <summary>
/// 敵のターン制御クラス
/// </summary>
public class EnemyTurnController
{
    public static readonly EnemyTurnController Instance = new EnemyTurnController();

    /// <summary>
    /// NextStatus adds one to the current value, so these must stay consecutive and in execution
    /// order; inserting or reordering a value changes which phase follows which.
    /// </summary>
    public const int STATUS_NONE = -1;                  // ステータス：なし
    public const int STATUS_NEXTTURN_BOMBANDENEMY = 0;  // ステータス：次ターンの状態を更新
    public const int STATUS_BOBM = 1;                   // ステータス：爆弾処理
    public const int STATUS_SPLIT = 2;                  // ステータス：分割処理
    public const int STATUS_BLOCK = 3;                  // ステータス：ブロック制限処理
    public const int STATUS_ENEMYATTACK = 4;            // ステータス：敵の攻撃処理
    public const int STATUS_ENDTURN = 5;                // ステータス：敵側ターン終了

    private int Status;             // ステータス
    /// <summary>
    /// Stored by StartEnemyTurn and passed to the next-turn updates for bombs and enemies in phase
    /// 0.
    /// </summary>
    private bool IsStepTurn;         // ステップターン？

    /// <summary>
    /// ゲームモードを初期化する
    /// </summary>
    public void InitializeGame()
    {
        Status = STATUS_NONE;
    }

    /// <summary>
    /// メインの終了処理
    /// </summary>
    public void FinalizeManager()
    {
    }

    /// <summary>
    /// 戦闘を開始する
    /// </summary>
    public void StartGame()
    {
        NetLog.Log.d( "EnemyTurnController.StartGame" );
    }

    /// <summary>
    /// 敵ターンの開始
    /// </summary>
    /// <param name="iIsStepTurn">ステップターン？</param>
    public void StartEnemyTurn(bool iIsStepTurn)
    {
        NetLog.Log.d( "EnemyTurnController.StartEnemyTurn" );

        IsStepTurn = iIsStepTurn;

        SetStatus(STATUS_NEXTTURN_BOMBANDENEMY);
    }

    /// <summary>
    /// 強制的に敵ターン終了
    /// </summary>
    public void ForceEndEnemyTurn()
    {
        NetLog.Log.d( "EnemyTurnController.ForceEndEnemyTurn" );

        SetStatus(STATUS_ENDTURN);
    }

    /// <summary>
    /// ステータスを設定
    /// </summary>
    private void SetStatus(int iStatus)
    {
        Status = iStatus;

        // Checked on every transition, so a game ending mid-sequence, for example during the bomb
        // phase, turns the next requested phase into the end-turn phase instead.
        if (GameManager.Instance.GetIsGameOver() ||
            GameManager.Instance.GetIsGameClear())
        {
            Status = STATUS_ENDTURN;
        }

        switch (Status)
        {
            case STATUS_NEXTTURN_BOMBANDENEMY:
                {
                    LayerObjectManager.Instance.NextTurnBomb(IsStepTurn);
                    LayerObjectManager.Instance.NextTurnEnemy(IsStepTurn);
                    // Phases that advance immediately call NextStatus from inside SetStatus, so
                    // consecutive immediate phases run as nested calls within the same call chain.
                    NextStatus();
                } break;

            case STATUS_BOBM:
                {
                    // The status stays at 1 until the bomb manager calls OnEndBombTurn, which
                    // moves on to phase 2.
                    LayerObjectManager.Instance.StartTurnBomb(OnEndBombTurn);
                } break;

            case STATUS_SPLIT:
                {
                    ColorBlockManager.Instance.StartSplit(OnEndSplitTurn);
                } break;

            case STATUS_BLOCK:
                {
                    NextStatus();
                } break;

            case STATUS_ENEMYATTACK:
                {
                    LayerObjectManager.Instance.StartTurnEnemy(OnEndEnemyTurn);
                } break;
            case STATUS_ENDTURN:
                {
                    // ターン終了時にウェーブに通知を上げる
                    if (LayerObjectManager.Instance.GetIsExisAliveEnemy())
                    {
                        // The wave is notified only while at least one enemy is still alive;
                        // otherwise the turn ends without the call.
                        WaveManager.Instance.EndEnemyTurn();
                    }
                } break;
        }
    }

    /// <summary>
    /// ターン終了時に呼ばれるメソッド(爆弾)
    /// </summary>
    private void OnEndBombTurn()
    {
        NextStatus();
    }

    /// <summary>
    /// ターン終了時に呼ばれるメソッド(分割)
    /// </summary>
    private void OnEndSplitTurn()
    {
        NextStatus();
    }

    /// <summary>
    /// ターン終了時に呼ばれるメソッド(敵)
    /// </summary>
    private void OnEndEnemyTurn()
    {
        NextStatus();
    }

    /// <summary>
    /// 次のステータスへ行く
    /// </summary>
    private void NextStatus()
    {
        SetStatus(Status + 1);
    }
}
