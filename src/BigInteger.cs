/*
 * Wraps System.Numerics.BigInteger behind a single serialized decimal string, which it parses
 * lazily and caches. Every operator reads its operands through Number and returns a new instance
 * built from the numeric result, so arithmetic never changes its operands.
 */
using System;
using UnityEngine;

/// <summary>
/// Whole number of any size for scores, costs and goals. It is kept as its decimal digits so that
/// JsonUtility stores it inside GameStorage; the arithmetic is done by System.Numerics.
/// </summary>
[Serializable]
public class BigInteger : IComparable<BigInteger>
{
	[SerializeField]
	string value = "0";

	[NonSerialized]
	string parsedValue;
	[NonSerialized]
	System.Numerics.BigInteger parsedNumber;

	public BigInteger() {
	}

	public BigInteger(string s) {
		// Trims and reparses the text so it is stored in canonical form: " 007 " becomes "7". Null
		// or empty text becomes zero, and text that is not an integer makes Parse throw.
		value = string.IsNullOrEmpty(s) ? "0" : System.Numerics.BigInteger.Parse(s.Trim()).ToString();
	}

	public BigInteger(long l) {
		value = l.ToString();
	}

	/// <summary>
	/// Fills the cache along with value, so the first read of Number skips parsing.
	/// </summary>
	BigInteger(System.Numerics.BigInteger n) {
		value = n.ToString();
		parsedValue = value;
		parsedNumber = n;
	}

	System.Numerics.BigInteger Number {
		get {
			// The cache fields are not serialized, so after deserialization parsedValue differs
			// from value and the digits are parsed once, on the first read.
			if (parsedValue != value) {
				parsedNumber = System.Numerics.BigInteger.Parse(value);
				parsedValue = value;
			}
			return parsedNumber;
		}
	}

	public bool IsZero {
		get { return Number.IsZero; }
	}

	public static BigInteger Pow(BigInteger b, int exponent) {
		return new BigInteger(System.Numerics.BigInteger.Pow(b.Number, exponent));
	}

	public static implicit operator BigInteger(long l) {
		return new BigInteger(l);
	}

	public static BigInteger operator +(BigInteger a, BigInteger b) {
		return new BigInteger(a.Number + b.Number);
	}

	public static BigInteger operator -(BigInteger a, BigInteger b) {
		return new BigInteger(a.Number - b.Number);
	}

	public static BigInteger operator -(BigInteger a) {
		return new BigInteger(-a.Number);
	}

	public static BigInteger operator *(BigInteger a, BigInteger b) {
		return new BigInteger(a.Number * b.Number);
	}

	public static BigInteger operator /(BigInteger a, BigInteger b) {
		return new BigInteger(a.Number / b.Number);
	}

	public static bool operator <(BigInteger a, BigInteger b) {
		return a.Number < b.Number;
	}

	public static bool operator >(BigInteger a, BigInteger b) {
		return a.Number > b.Number;
	}

	public static bool operator <=(BigInteger a, BigInteger b) {
		return a.Number <= b.Number;
	}

	public static bool operator >=(BigInteger a, BigInteger b) {
		return a.Number >= b.Number;
	}

	public static bool operator ==(BigInteger a, BigInteger b) {
		// Both null counts as equal and one null as unequal; the other operators read Number and
		// so need non-null operands.
		if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) {
			return ReferenceEquals(a, b);
		}
		return a.Number == b.Number;
	}

	public static bool operator !=(BigInteger a, BigInteger b) {
		return !(a == b);
	}

	public int CompareTo(BigInteger other) {
		return Number.CompareTo(other.Number);
	}

	public override bool Equals(object obj) {
		return obj is BigInteger && this == (BigInteger)obj;
	}

	public override int GetHashCode() {
		return Number.GetHashCode();
	}

	public override string ToString() {
		return Number.ToString();
	}
}
