// Stand-in for Anti-Cheat Toolkit's ObscuredUInt (CodeStage.AntiCheat.ObscuredTypes): a uint kept XOR-ed with a random key
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredUInt : IEquatable<ObscuredUInt>
	{
		private static readonly Random _keys = new Random();
		private uint _currentCryptoKey;
		private uint _hiddenValue;

		private ObscuredUInt(uint value)
		{
			_currentCryptoKey = (uint)_keys.Next();
			_hiddenValue = value ^ _currentCryptoKey;
		}

		/// <summary>
		/// No fake plain copy is kept or checked here, so unlike the toolkit's type, a changed
		/// value is never reported to a cheating detector.
		/// </summary>
		private uint Value { get { return _hiddenValue ^ _currentCryptoKey; } }

		public static implicit operator ObscuredUInt(uint value) { return new ObscuredUInt(value); }
		public static implicit operator uint(ObscuredUInt value) { return value.Value; }
		public static bool operator ==(ObscuredUInt a, ObscuredUInt b) { return a.Value == b.Value; }
		public static bool operator !=(ObscuredUInt a, ObscuredUInt b) { return a.Value != b.Value; }

		public override bool Equals(object obj) { return obj is ObscuredUInt && Equals((ObscuredUInt)obj); }
		public bool Equals(ObscuredUInt other) { return Value == other.Value; }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}
}
