/// <summary>
/// Fits a cubic spline through a 2D polyline and samples it into a denser point array, using each
/// segment's straight-line length as its parameter span. Initialize must run before
/// GetSplineStream, because the four static scratch arrays it allocates are shared by every call
/// and overwritten each time; FinalizeManager drops them again. GetSplineStream measures the
/// segments, solves a tridiagonal system for the tangent at each point, then evaluates one Hermite
/// cubic per segment.
/// </summary>
public class SplineStream
{
	/// <summary>
	/// Initialize this instance
	/// テーブル初期化
	/// </summary>
	public static void Initialize()
	{
		// The scratch arrays hold one entry per point, so a call may pass at most MAX_BLOCK_COUNT
		// points.
		int iSize = GameSettings.MAX_BLOCK_COUNT;
		Lengths = new float[iSize];
		MatrixRows = new UnityEngine.Vector3[iSize];
		RightSides = new UnityEngine.Vector2[iSize];
		Tangents = new UnityEngine.Vector2[iSize];

		for (int nI = 0; nI < iSize; nI++)
		{
			Lengths[nI] = 0.0f;
			MatrixRows[nI] = new UnityEngine.Vector3();
			RightSides[nI] = new UnityEngine.Vector2();
			Tangents[nI] = new UnityEngine.Vector2();
		}
	}

	/// <summary>
	/// Finalize this instance
	/// 終了処理
	/// </summary>
	public static void FinalizeManager()
	{
		// After this, GetSplineStream throws NullReferenceException until Initialize runs again.
		Lengths = null;
		MatrixRows = null;
		RightSides = null;
		Tangents = null;
	}

	private static float[] Lengths;       // 要素間の長さが格納される
	private static UnityEngine.Vector3[] MatrixRows;
	private static UnityEngine.Vector2[] RightSides;
	private static UnityEngine.Vector2[] Tangents;

	/// <summary>
	/// スプライン処理を使用して補間された座標を配列で返す
	/// </summary>
	/// <param name="iPoints">座標配列</param>
	/// <param name="iInterpolate">補間数</param>
	/// <returns>スプライン処理を使用して補間された座標配列</returns>
	/// <remarks>
	/// 参考 : 「ClassicスプラインとHermiteスプライン」
	/// </remarks>
	public static UnityEngine.Vector2[] GetSplineStream(UnityEngine.Vector2[] iPoints, int iInterpolate)
	{
		// Needs at least two points; consecutive duplicate points give a zero length, and the
		// divisions below then yield infinities or NaN.
		int nCount = iPoints.Length;

		for (int nI = 0; nI < nCount - 1; nI++)
		{
			UnityEngine.Vector2 c_Point = iPoints[nI];
			UnityEngine.Vector2 n_Point = iPoints[nI + 1];
			Lengths[nI] = (float)System.Math.Sqrt((c_Point.x - n_Point.x) * (c_Point.x - n_Point.x) + (c_Point.y - n_Point.y) * (c_Point.y - n_Point.y));
		}

		// The end rows set the second derivative to zero at both ends: row 0 is m0 + 0.5·m1 =
		// 3(P1−P0)/(2·L0), and the last row is m(n−2) + 2·m(n−1) = 3(P(n−1)−P(n−2))/L(n−2).
		MatrixRows[0].Set(0, 1, 0.5f);
		RightSides[0].Set(3.0f / (2.0f * Lengths[0]) * (iPoints[1].x - iPoints[0].x), 3.0f / (2.0f * Lengths[0]) * (iPoints[1].y - iPoints[0].y));

		MatrixRows[nCount - 1].Set(1, 2, 0);
		RightSides[nCount - 1].Set(3.0f / Lengths[nCount - 2] * (iPoints[nCount - 1].x - iPoints[nCount - 2].x), 3.0f / Lengths[nCount - 2] * (iPoints[nCount - 1].y - iPoints[nCount - 2].y));

		for (int nI = 1; nI < nCount - 1; nI++)
		{
			float n_PrevLength = Lengths[nI - 1];
			float n_NextLength = Lengths[nI];
			MatrixRows[nI].Set(n_NextLength, 2.0f * (n_NextLength + n_PrevLength), n_PrevLength);
			RightSides[nI].Set((3.0f * ((n_PrevLength * n_PrevLength) * (iPoints[nI + 1].x - iPoints[nI].x)) + 3.0f * (n_NextLength * n_NextLength) * (iPoints[nI].x - iPoints[nI - 1].x)) / (n_NextLength * n_PrevLength), (3.0f * ((n_PrevLength * n_PrevLength) * (iPoints[nI + 1].y - iPoints[nI].y)) + 3.0f * (n_NextLength * n_NextLength) * (iPoints[nI].y - iPoints[nI - 1].y)) / (n_NextLength * n_PrevLength));
		}

		// This is forward elimination. The previous row already has its diagonal at 1, so nJ is 1
		// over the current row's left entry. Scaling the row by nJ and subtracting the previous
		// row zeroes that entry, and the row is then divided by its diagonal.
		for (int nI = 1; nI < nCount; nI++)
		{
			float nJ = MatrixRows[nI - 1][1] / MatrixRows[nI][0];
			MatrixRows[nI].Set(0, MatrixRows[nI][1] * nJ - MatrixRows[nI - 1][2], MatrixRows[nI][2] * nJ);
			RightSides[nI].Set(RightSides[nI].x * nJ - RightSides[nI - 1].x, RightSides[nI].y * nJ - RightSides[nI - 1].y);

			MatrixRows[nI][2] = MatrixRows[nI][2] / MatrixRows[nI][1];
			RightSides[nI].x = RightSides[nI].x / MatrixRows[nI][1];
			RightSides[nI].y = RightSides[nI].y / MatrixRows[nI][1];
			MatrixRows[nI][1] = 1.0f;
		}

		// u_に値を代入
		Tangents[nCount - 1].Set(RightSides[nCount - 1].x, RightSides[nCount - 1].y);
		// Back substitution runs from the last tangent down to the first.
		for (int nI = nCount - 1; nI > 0; nI--)
		{
			Tangents[nI - 1].Set(RightSides[nI - 1].x - MatrixRows[nI - 1][2] * Tangents[nI].x, RightSides[nI - 1].y - MatrixRows[nI - 1][2] * Tangents[nI].y);
		}

		UnityEngine.Vector2[] ret = new UnityEngine.Vector2[(nCount - 1) * iInterpolate + 1];
		int n = 0;

		for (int nI = 0; nI < nCount - 1; nI++)
		{
			// _a3X multiplies t squared and _a2X multiplies t cubed. They are chosen so the curve
			// starts at P(i) with tangent m(i) and reaches P(i+1) with tangent m(i+1) at t = L.
			float _L = Lengths[nI];
			float _a3X = (iPoints[nI + 1].x - iPoints[nI].x) * 3.0f / (_L * _L) - (Tangents[nI + 1].x + 2 * Tangents[nI].x) / _L;
			float _a2X = (iPoints[nI + 1].x - iPoints[nI].x) * (-2.0f / (_L * _L * _L)) + (Tangents[nI + 1].x + Tangents[nI].x) * (1.0f / (_L * _L));

			float _a3Y = (iPoints[nI + 1].y - iPoints[nI].y) * 3.0f / (_L * _L) - (Tangents[nI + 1].y + 2 * Tangents[nI].y) / _L;
			float _a2Y = (iPoints[nI + 1].y - iPoints[nI].y) * (-2.0f / (_L * _L * _L)) + (Tangents[nI + 1].y + Tangents[nI].y) * (1.0f / (_L * _L));

			float _X = iPoints[nI].x;
			float _YC = Tangents[nI].x;
			float _YD = iPoints[nI].y;
			float _Yc = Tangents[nI].y;
			float _T = 0.0f;

			// t steps from 0 by L/iInterpolate and stops short of L, which the next segment's
			// first sample covers. For example, 3 points with iInterpolate 4 give 2·4 + 1 = 9
			// points, with the last one appended exactly below.
			for (int nJ = 0; nJ < iInterpolate; nJ++)
			{
				ret[n] = new UnityEngine.Vector2(((_a2X * _T + _a3X) * _T + _YC) * _T + _X, ((_a2Y * _T + _a3Y) * _T + _Yc) * _T + _YD);
				n++;
				_T = _T + _L / iInterpolate;
			}
		}

		ret[n] = new UnityEngine.Vector2(iPoints[nCount - 1].x, iPoints[nCount - 1].y);

		return ret;
	}
}
