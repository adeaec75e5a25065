using System.Globalization;

/// <summary>
/// Number formats: thousands separators; L is the long form, K shows thousands with a K suffix,
/// S adds the dollar sign.
/// </summary>
public static class Currency
{
    public static string currency(long value)
    {
        return value.ToString("N0", CultureInfo.InvariantCulture);
    }

    public static string currencyS(long value)
    {
        return value < 0 ? "-$" + currency(-value) : "$" + currency(value);
    }

    public static string currencyL(long value)
    {
        return currency(value);
    }

    public static string currencyLS(long value)
    {
        return currencyS(value);
    }

    public static string currencyLK(long value)
    {
        if (value >= 1000 || value <= -1000)
            return currency(value / 1000) + "K";
        return currency(value);
    }

    public static string currencyLKS(long value)
    {
        return value < 0 ? "-$" + currencyLK(-value) : "$" + currencyLK(value);
    }
}
