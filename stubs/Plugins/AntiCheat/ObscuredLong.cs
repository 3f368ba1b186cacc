// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredLong: a long kept masked in memory (XOR with
// a random key of its own), with the conversions and operators that the game uses.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredLong : IEquatable<ObscuredLong>
	{
		private long currentCryptoKey;
		private long hiddenValue;

		private ObscuredLong(long value)
		{
			currentCryptoKey = ObscuredKeys.NextLong();
			hiddenValue = value ^ currentCryptoKey;
		}

		private long Value
		{
			get { return hiddenValue ^ currentCryptoKey; }
		}

		public static implicit operator ObscuredLong(long value)
		{
			return new ObscuredLong(value);
		}

		public static implicit operator long(ObscuredLong value)
		{
			return value.Value;
		}

		public static bool operator ==(ObscuredLong a, ObscuredLong b)
		{
			return a.Value == b.Value;
		}

		public static bool operator !=(ObscuredLong a, ObscuredLong b)
		{
			return a.Value != b.Value;
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredLong)
			{
				return Equals((ObscuredLong)obj);
			}
			return false;
		}

		public bool Equals(ObscuredLong obj)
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
