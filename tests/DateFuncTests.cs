/*
 * Checks DateFunc's arithmetic on two packed integer forms: ten digits of yyyymmdd followed by a
 * two-digit part of the day that runs 00 to 99 and rolls into the next day at 100, and fourteen
 * digits of yyyymmddhhmmss. Each fact compares a call with a hand-computed value across day,
 * month, year and leap-year boundaries.
 */
using Xunit;

public class DateFuncTests
{
    [Fact]
    public void AddSecToDateRollsOverDayMonthAndYear()
    {
        Assert.Equal(2031071601L, DateFunc.addSecToDate(2031071599L, 2));
        Assert.Equal(2031080100L, DateFunc.addSecToDate(2031073150L, 50));
        Assert.Equal(2032010105L, DateFunc.addSecToDate(2031123190L, 15));
        Assert.Equal(2031063099L, DateFunc.addSecToDate(2031070100L, -1));
    }

    [Fact]
    public void AddMonthAndYearToDateCrossYearEnds()
    {
        Assert.Equal(2032020312L, DateFunc.addMonthToDate(2031110312L, 3));
        // 2031123100 plus two months lands in February, so the day is cut to that month's length,
        // which is 29 in the leap year 2032.
        Assert.Equal(2032022900L, DateFunc.addMonthToDate(2031123100L, 2));
        Assert.Equal(2033030150L, DateFunc.addYearToDate(2031030150L, 2));
    }

    [Fact]
    public void GetDayForMonthKnowsLeapYears()
    {
        Assert.Equal(29, DateFunc.getDayForMonth(2, 2032));
        Assert.Equal(28, DateFunc.getDayForMonth(2, 2031));
        Assert.Equal(29, DateFunc.getDayForMonth(2, 2000));
        Assert.Equal(28, DateFunc.getDayForMonth(2, 2100));
        Assert.Equal(31, DateFunc.getDayForMonth(12, 2031));
    }

    [Fact]
    public void GetDayIntervalAndDateSinceCountDays()
    {
        // In 2031, 2031022850 to 2031030150 is one day, and 50 more hundredths reach 2031030200,
        // giving 1.5.
        Assert.Equal(1.5f, DateFunc.getDayInterval(2031022850L, 2031030200L), 3);
        Assert.Equal(-0.25f, DateFunc.getDayInterval(2031123125L, 2031123100L), 3);
        Assert.Equal(2.0f, DateFunc.getDayInterval(2032022800L, 2032030100L), 3);
        // January to June of 2031 hold 181 days, so 183 days after 2031010100 is 2031070300.
        Assert.Equal(2031070300L, DateFunc.getDateSince(2031010100L, 183));
    }

    [Fact]
    public void ServerTimeSecondsRollOver()
    {
        Assert.Equal(20320101000000L, DateFunc.getTimeSince(20311231235959L, 1));
        Assert.Equal(86400L * 30, DateFunc.getTimeInterval(20310201120000L, 20310303120000L));
        Assert.Equal(-180L, DateFunc.getTimeInterval(20310101000300L, 20310101000000L));
    }
}
