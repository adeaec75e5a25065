using System;

/// <summary>
/// Date arithmetic on the game's packed clocks. Game dates are yyyyMMdd plus two digits of
/// hundredths of a day (a "second" of game time); server times are yyyyMMddHHmmss.
/// </summary>
public static class DateFunc
{
    static DateTime GameDateToDay(long date)
    {
        return new DateTime((int)(date / 1000000), (int)(date % 1000000 / 10000), (int)(date % 10000 / 100));
    }

    static long DayToGameDate(DateTime day, long sec)
    {
        return day.Year * 1000000L + day.Month * 10000L + day.Day * 100L + sec;
    }

    static long DateTimeToLong(DateTime time)
    {
        return long.Parse(time.ToString("yyyyMMddHHmmss"));
    }

    public static long addSecToDate(long date, int sec)
    {
        long total = date % 100 + sec;
        long days = total >= 0 ? total / 100 : (total - 99) / 100;
        return DayToGameDate(GameDateToDay(date).AddDays(days), total - days * 100);
    }

    public static long addMonthToDate(long date, int month)
    {
        return DayToGameDate(GameDateToDay(date).AddMonths(month), date % 100);
    }

    public static long addYearToDate(long date, int year)
    {
        return DayToGameDate(GameDateToDay(date).AddYears(year), date % 100);
    }

    /// <summary>
    /// The game date day days after date; fractions of a day move the hundredths.
    /// </summary>
    public static long getDateSince(long date, float day)
    {
        return addSecToDate(date, (int)Math.Round(day * 100));
    }

    /// <summary>
    /// Days from date_from to date_to on the game clock, negative when date_to is earlier.
    /// </summary>
    public static float getDayInterval(long date_from, long date_to)
    {
        double days = (GameDateToDay(date_to) - GameDateToDay(date_from)).TotalDays;
        return (float)(days + (date_to % 100 - date_from % 100) * 0.01);
    }

    public static int getDayForMonth(int month, int year)
    {
        return DateTime.DaysInMonth(year, month);
    }

    /// <summary>
    /// The server time sec seconds after time.
    /// </summary>
    public static long getTimeSince(long time, int sec)
    {
        return DateTimeToLong(LongToDateTime(time).AddSeconds(sec));
    }

    /// <summary>
    /// Seconds from time_from to time_to on the server clock, negative when time_to is earlier.
    /// </summary>
    public static long getTimeInterval(long time_from, long time_to)
    {
        return (long)(LongToDateTime(time_to) - LongToDateTime(time_from)).TotalSeconds;
    }

    public static DateTime LongToDateTime(long time)
    {
        // A time of 0 (no contract, no end time) is the earliest time rather than an error.
        if (time == 0)
            return DateTime.MinValue;
        return DateTime.ParseExact(time.ToString(), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// How long before now the time then was, in the largest whole unit.
    /// </summary>
    public static string TimeToMessage(DateTime now, DateTime then)
    {
        TimeSpan span = now - then;
        if (span.TotalDays >= 1)
            return string.Format("{0}{1} ago", (int)span.TotalDays, g.sub_lang.getString("day2"));
        if (span.TotalHours >= 1)
            return string.Format("{0}{1} ago", (int)span.TotalHours, g.sub_lang.getString("hour"));
        return string.Format("{0}{1} ago", Math.Max(0, (int)span.TotalMinutes), g.sub_lang.getString("minute"));
    }
}
