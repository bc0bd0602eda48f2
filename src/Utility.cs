/*
 * Shortens counts for display by cutting, not rounding, to one decimal: 1,999 gives 1.9K, 2,000
 * gives 2K, 1,250,000 gives 1.2M.
 */
using System.Globalization;

public static class Utility
{
    public static string FormatNumber(int number)
    {
        if (number >= 1000000)
        {
            return (number / 100000 / 10f).ToString("0.#", CultureInfo.InvariantCulture) + "M";
        }
        if (number >= 1000)
        {
            return (number / 100 / 10f).ToString("0.#", CultureInfo.InvariantCulture) + "K";
        }
        return number.ToString();
    }
}
