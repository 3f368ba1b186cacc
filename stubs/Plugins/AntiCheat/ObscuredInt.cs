// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt: an int kept masked in memory (XOR with
// a random key of its own), with the conversions and operators that the game uses.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		private int currentCryptoKey;
		private int hiddenValue;

		private ObscuredInt(int value)
		{
			currentCryptoKey = ObscuredKeys.NextInt();
			hiddenValue = value ^ currentCryptoKey;
		}

		private int Value
		{
			get { return hiddenValue ^ currentCryptoKey; }
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.Value;
		}

		public static ObscuredInt operator ++(ObscuredInt input)
		{
			return new ObscuredInt(input.Value + 1);
		}

		public static bool operator ==(ObscuredInt a, ObscuredInt b)
		{
			return a.Value == b.Value;
		}

		public static bool operator !=(ObscuredInt a, ObscuredInt b)
		{
			return a.Value != b.Value;
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredInt)
			{
				return Equals((ObscuredInt)obj);
			}
			return false;
		}

		public bool Equals(ObscuredInt obj)
		{
			return Value == obj.Value;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}
}
