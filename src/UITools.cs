using UnityEngine;

/// <summary>
/// Short texts of big numbers and times for spots, scores, costs, multipliers and boosters.
/// </summary>
public static class UITools {
	static readonly string[] suffixes = { "", "K", "M", "B", "T" };

	// Spots, scores and rewards: up to three significant digits past a thousand, e.g. 1.23K,
	// 12.3K, 123K, 4.56M.
	public static string NumberToText(BigInteger number) {
		return ShortText(number, 3);
	}

	// Costs and multipliers on the narrow ball panels: up to two significant digits past a
	// thousand, e.g. 1.2K, 12K, 123K.
	public static string NumberToText2(BigInteger number) {
		return ShortText(number, 2);
	}

	static string ShortText(BigInteger number, int digits) {
		if (number < 0) {
			return "-" + ShortText(-number, digits);
		}
		string s = number.ToString();
		if (s.Length <= 3) {
			return s;
		}
		int group = (s.Length - 1) / 3;
		int whole = s.Length - group * 3;
		string fraction = s.Substring(whole, Mathf.Max(0, digits - whole)).TrimEnd('0');
		return s.Substring(0, whole) + (fraction.Length > 0 ? "." + fraction : "") + Suffix(group);
	}

	// After T the groups are named by two letters: aa, ab, ... az, ba, ...
	static string Suffix(int group) {
		if (group < suffixes.Length) {
			return suffixes[group];
		}
		int n = group - suffixes.Length;
		return "" + (char)('a' + n / 26 % 26) + (char)('a' + n % 26);
	}

	// Booster countdown: m:ss below an hour, h:mm:ss from an hour on.
	public static string SecondsToText(int seconds) {
		seconds = Mathf.Max(0, seconds);
		int h = seconds / 3600;
		int m = seconds / 60 % 60;
		int s = seconds % 60;
		if (h > 0) {
			return string.Format("{0}:{1:00}:{2:00}", h, m, s);
		}
		return string.Format("{0}:{1:00}", m, s);
	}
}
