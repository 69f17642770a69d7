/*
 * Parses server dates into DateTime, either from a JSON node with separate year, month, day, hour
 * and minute fields or from milliseconds since 1970-01-01 converted to local time.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Globalization;

public class DateTimeUtils  {

	#region JSON PARSER
	public static DateTime ParseJsonDateTime (JSONNode dateNode, bool ignoreTimeZone) {
		string str = (string)dateNode["year"] + "-"
			+ (string)dateNode["monthValue"] + "-"
			+ (string)dateNode["dayOfMonth"] + " "
			+ (string)dateNode["hour"] + ":"
			+ (string)dateNode["minute"]
			+ (ignoreTimeZone ? string.Empty : " Z");
		// Single-letter M, d, H and m accept unpadded fields, so year 2017, monthValue 3,
		// dayOfMonth 5, hour 9 and minute 7 give "2017-3-5 9:7".
		return DateTime.ParseExact (str, "yyyy-M-d H:m" + (ignoreTimeZone ? string.Empty : " Z"), CultureInfo.InvariantCulture);
	}

	public static DateTime ParseJsonLegacyDateTime (double dateMillis) {
		return new DateTime (1970,1,1).AddMilliseconds (dateMillis).ToLocalTime ();
	}
	#endregion

}
