// Part of the CodeStage Anti-Cheat Toolkit stand-in: the random masks that the obscured values
// are kept under.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	internal static class ObscuredKeys
	{
		internal static int NextInt()
		{
			return Random.Shared.Next(int.MinValue, int.MaxValue);
		}

		internal static long NextLong()
		{
			return Random.Shared.NextInt64(long.MinValue, long.MaxValue);
		}

		internal static char NextChar()
		{
			return (char)Random.Shared.Next(1, char.MaxValue);
		}
	}
}
