// Stand-in for CodeStage AntiCheat (CodeStage.AntiCheat.ObscuredTypes): plain wrappers that just
// hold their values, with the conversions the game uses.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		readonly int _value;

		ObscuredInt(int value) { _value = value; }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value._value; }
		public override string ToString() { return _value.ToString(); }
	}

	public struct ObscuredFloat
	{
		readonly float _value;

		ObscuredFloat(float value) { _value = value; }

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value._value; }
		public override string ToString() { return _value.ToString(); }
	}

	public struct ObscuredBool
	{
		readonly bool _value;

		ObscuredBool(bool value) { _value = value; }

		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
		public static implicit operator bool(ObscuredBool value) { return value._value; }
		public override string ToString() { return _value.ToString(); }
	}

	// A reference type, so an unset field is null and converts to a null string.
	public sealed class ObscuredString
	{
		readonly string _value;

		ObscuredString(string value) { _value = value; }

		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString value) { return value == null ? null : value._value; }
		public override string ToString() { return _value; }
	}
}
