// Stand-in for Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): an int kept XOR-ed with a random key
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		private static readonly Random _keys = new Random();
		private int _currentCryptoKey;
		private int _hiddenValue;

		private ObscuredInt(int value)
		{
			_currentCryptoKey = _keys.Next();
			_hiddenValue = value ^ _currentCryptoKey;
		}

		/// <summary>
		/// No fake plain copy is kept or checked here, so unlike the toolkit's type, a changed
		/// value is never reported to a cheating detector.
		/// </summary>
		private int Value { get { return _hiddenValue ^ _currentCryptoKey; } }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Value; }
		public static bool operator ==(ObscuredInt a, ObscuredInt b) { return a.Value == b.Value; }
		public static bool operator !=(ObscuredInt a, ObscuredInt b) { return a.Value != b.Value; }

		public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
		public bool Equals(ObscuredInt other) { return Value == other.Value; }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}
}
