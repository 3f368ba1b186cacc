/*
 * Counts reasons the player cannot act and allows play only while the count is zero. Blocks turn
 * dark when the count leaves zero and light when it reaches zero. InitializeGame starts at one, so
 * the game begins locked until a matching DecDisturb.
 */
using UnityEngine;

public class MyTurnController{

	public static readonly MyTurnController Instance = new MyTurnController();

	// ターン階層、0時のみプレイ可能。見た目上OFF、ON宣言する。あくまで見た目の色を変える。
	private int DisturbCount;

	public void InitializeGame()
	{
		DisturbCount = 0;
		IncDisturb ();
	}

	public void FinalizeManager()
	{
		DisturbCount = 0;
	}

	public void IncDisturb()
	{
		// 操作できる状態なら、操作できない色に変更する
		if(IsPlayable())
		{
			ColorBlockManager.Instance.ToDarkAllBlocks();
		}
		DisturbCount++;
		NetLog.Log.d ("MyTurnController + ", DisturbCount);
	}

	public void DecDisturb()
	{
		DisturbCount--;
		// Extra calls are clamped, and the blocks still turn light.
		if(DisturbCount < 0)
		{
			NetLog.Log.w("MyTurnController - マイナスになっている");
			DisturbCount = 0;
		}

		// 操作できる状態になったら、明るい色に変更する
		if(IsPlayable())
		{
			ColorBlockManager.Instance.ToLightAllBlocks();
		}
		NetLog.Log.d ("MyTurnController - ", DisturbCount);
	}

	// 操作できるかどうかを判定する
	public bool IsPlayable()
	{
		return DisturbCount == 0;
	}
}
