// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredString: a string kept masked in memory (each
// character XOR with a random key of its own), with the conversions and comparison that the game
// uses. A null string converts to a null ObscuredString and back.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		private char[] cryptoKey;
		private char[] hiddenValue;

		private ObscuredString(string value)
		{
			cryptoKey = new char[value.Length];
			hiddenValue = new char[value.Length];
			for (int i = 0; i < value.Length; i++)
			{
				cryptoKey[i] = ObscuredKeys.NextChar();
				hiddenValue[i] = (char)(value[i] ^ cryptoKey[i]);
			}
		}

		private string Value
		{
			get
			{
				char[] plain = new char[hiddenValue.Length];
				for (int i = 0; i < plain.Length; i++)
				{
					plain[i] = (char)(hiddenValue[i] ^ cryptoKey[i]);
				}
				return new string(plain);
			}
		}

		public static implicit operator ObscuredString(string value)
		{
			if (value == null)
			{
				return null;
			}
			return new ObscuredString(value);
		}

		public static implicit operator string(ObscuredString value)
		{
			if (ReferenceEquals(value, null))
			{
				return null;
			}
			return value.Value;
		}

		public static bool operator ==(ObscuredString a, ObscuredString b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return false;
			}
			return a.Value == b.Value;
		}

		public static bool operator !=(ObscuredString a, ObscuredString b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			ObscuredString other = obj as ObscuredString;
			if (other == null && obj is string)
			{
				other = (string)obj;
			}
			return Equals(other);
		}

		public bool Equals(ObscuredString value)
		{
			if (ReferenceEquals(value, null))
			{
				return false;
			}
			return Value == value.Value;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value;
		}
	}
}
