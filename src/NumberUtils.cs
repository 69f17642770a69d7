/*
 * Formats numbers for display with the invariant culture, so separators do not follow the device
 * locale: 1234.5 gives "1,234.5".
 */
using System.Globalization;

public class NumberUtils
{
    public static string FormatNumber(double value)
    {
        return value.ToString("#,0.##", CultureInfo.InvariantCulture);
    }

    public static string FormatOdd(double odd)
    {
        return odd.ToString("0.00", CultureInfo.InvariantCulture);
    }

    public static string FormatAsRank(int rank)
    {
        // Ranks ending in 11 to 13 take "th": 112 gives "112th", not "112nd", while 22 gives
        // "22nd".
        if (rank % 100 >= 11 && rank % 100 <= 13)
        {
            return rank + "th";
        }

        switch (rank % 10)
        {
            case 1:
                return rank + "st";
            case 2:
                return rank + "nd";
            case 3:
                return rank + "rd";
            default:
                return rank + "th";
        }
    }
}
