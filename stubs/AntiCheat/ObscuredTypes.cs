// Stand-in for CodeStage Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes):
// ObscuredInt, ObscuredLong, ObscuredBool and ObscuredVector3 keep their value in memory XOR-ed
// with a random key of their own, convert to and from the plain type implicitly, compare and hash
// by value, and print the value.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	static class ObscuredKeys
	{
		// Its own generator, so the game's UnityEngine.Random sequence is left untouched.
		static readonly System.Random rng = new System.Random(20140901);

		internal static int NextInt() { lock (rng) return rng.Next(1, int.MaxValue); }
		internal static long NextLong() { lock (rng) return ((long)rng.Next(1, int.MaxValue) << 32) | (uint)rng.Next(); }
	}

	/// <summary>
	/// Unlike the Anti-Cheat Toolkit's obscured types, the structs here keep no fake value, report
	/// nothing to a cheating detector and are not marked Serializable. They only hide the value in
	/// memory.
	/// </summary>
	public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
	{
		readonly int key, hidden;

		ObscuredInt(int value)
		{
			key = ObscuredKeys.NextInt();
			hidden = value ^ key;
		}

		int Value { get { return hidden ^ key; } }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Value; }
		public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt(value.Value + 1); }
		public static bool operator ==(ObscuredInt a, ObscuredInt b) { return a.Value == b.Value; }
		public static bool operator !=(ObscuredInt a, ObscuredInt b) { return a.Value != b.Value; }

		public bool Equals(ObscuredInt other) { return Value == other.Value; }
		public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
		public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
	}

	public struct ObscuredLong : IEquatable<ObscuredLong>, IFormattable
	{
		readonly long key, hidden;

		ObscuredLong(long value)
		{
			key = ObscuredKeys.NextLong();
			hidden = value ^ key;
		}

		long Value { get { return hidden ^ key; } }

		public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
		public static implicit operator long(ObscuredLong value) { return value.Value; }
		public static bool operator ==(ObscuredLong a, ObscuredLong b) { return a.Value == b.Value; }
		public static bool operator !=(ObscuredLong a, ObscuredLong b) { return a.Value != b.Value; }

		public bool Equals(ObscuredLong other) { return Value == other.Value; }
		public override bool Equals(object obj) { return obj is ObscuredLong && Equals((ObscuredLong)obj); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
		public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
	}

	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		readonly int key, hidden;

		ObscuredBool(bool value)
		{
			key = ObscuredKeys.NextInt();
			hidden = (value ? 1 : 0) ^ key;
		}

		bool Value { get { return (hidden ^ key) != 0; } }

		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
		public static implicit operator bool(ObscuredBool value) { return value.Value; }
		public static bool operator ==(ObscuredBool a, ObscuredBool b) { return a.Value == b.Value; }
		public static bool operator !=(ObscuredBool a, ObscuredBool b) { return a.Value != b.Value; }

		public bool Equals(ObscuredBool other) { return Value == other.Value; }
		public override bool Equals(object obj) { return obj is ObscuredBool && Equals((ObscuredBool)obj); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}

	public struct ObscuredVector3 : IEquatable<ObscuredVector3>
	{
		readonly int key, hiddenX, hiddenY, hiddenZ;

		ObscuredVector3(Vector3 value)
		{
			key = ObscuredKeys.NextInt();
			hiddenX = BitConverter.SingleToInt32Bits(value.x) ^ key;
			hiddenY = BitConverter.SingleToInt32Bits(value.y) ^ key;
			hiddenZ = BitConverter.SingleToInt32Bits(value.z) ^ key;
		}

		Vector3 Value
		{
			get
			{
				return new Vector3(BitConverter.Int32BitsToSingle(hiddenX ^ key), BitConverter.Int32BitsToSingle(hiddenY ^ key), BitConverter.Int32BitsToSingle(hiddenZ ^ key));
			}
		}

		public static implicit operator ObscuredVector3(Vector3 value) { return new ObscuredVector3(value); }
		public static implicit operator Vector3(ObscuredVector3 value) { return value.Value; }
		public static bool operator ==(ObscuredVector3 a, ObscuredVector3 b) { return a.Value == b.Value; }
		public static bool operator !=(ObscuredVector3 a, ObscuredVector3 b) { return a.Value != b.Value; }

		public bool Equals(ObscuredVector3 other)
		{
			Vector3 a = Value, b = other.Value;
			return a.x.Equals(b.x) && a.y.Equals(b.y) && a.z.Equals(b.z);
		}
		public override bool Equals(object obj) { return obj is ObscuredVector3 && Equals((ObscuredVector3)obj); }
		public override int GetHashCode()
		{
			Vector3 v = Value;
			return HashCode.Combine(v.x, v.y, v.z);
		}
		public override string ToString() { return Value.ToString(); }
	}
}
