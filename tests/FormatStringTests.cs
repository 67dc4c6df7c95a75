/*
 * Tests the text formatters against fixed inputs, with English texts and invariant numbers.
 * Covered are big numbers with unit letters, rates on a scale where 10000 is 1% in percent texts,
 * effect values whose layout depends on the effect type and three flags, times and countdowns,
 * conditions, goods and chat names, allowed name characters, and file sizes. The countdown cases
 * are built from TimeUtils.Now, so they are measured on the game clock. One test moves that clock
 * away from the system clock to show this.
 */
using System;
using System.Numerics;
using TorbeLor;
using Xunit;

public class FormatStringTests : WorldTest
{
    [Theory]
    [InlineData("999", "999")]
    [InlineData("1234", "1.2A")]
    [InlineData("12345", "12.3A")]
    [InlineData("1234567", "1.2B")]
    [InlineData("-500", "-500")]
    [InlineData("-1234567", "-1.2B")]
    [InlineData("1000000000000000000000000000000000000000000000000000000000000000000000000000000000", "1.0AA")]
    public void BigNumbersGetUnitLetters(string strvalue, string strexpected)
    {
        Assert.Equal(strexpected, FormatString.BigIntString1(BigInteger.Parse(strvalue)));
    }

    [Theory]
    [InlineData(50000, "5%")]
    [InlineData(55000, "5.5%")]
    [InlineData(55500, "5.55%")]
    [InlineData(55550, "5.555%")]
    [InlineData(55555, "5.5555%")]
    public void PercentsDropTrailingZeros(int iper, string strexpected)
    {
        Assert.Equal(strexpected, FormatString.TextIntPer(iper));
    }

    [Theory]
    [InlineData(eEffectType.AtkBuff, 250000L, false, true, false, "25%")]
    [InlineData(eEffectType.GoldDropRate, 125000L, false, true, false, "12.5%")]
    [InlineData(eEffectType.Damage, 12345L, false, true, false, "12,345")]
    [InlineData(eEffectType.CrtRate, 123456L, false, true, false, "12.34%")]
    [InlineData(eEffectType.AtkBase, 1234567L, false, false, false, "1,234,567")]
    [InlineData(eEffectType.AtkBase, 1234567L, true, true, true, "123%")]
    [InlineData(eEffectType.AtkBase, 1234567L, true, true, false, "123.456%")]
    [InlineData(eEffectType.AtkBase, 1234567L, false, true, false, "1234.567%")]
    [InlineData(eEffectType.EnemyAtk, 5L, false, true, false, "5")]
    [InlineData(eEffectType.None, 5L, false, true, false, "")]
    public void EffectValuesByType(eEffectType type, long value, bool bint, bool bper, bool bown, string strexpected)
    {
        Assert.Equal(strexpected, FormatString.TextEffectValue(type, value, bint, bper, bown));
    }

    [Fact]
    public void EffectTitles()
    {
        Assert.Equal("ATK", FormatString.TextEffectTitle(eEffectType.AtkBase));
        // 12345678 on the 10000-per-percent scale is 1234.5678, shown as 1,234%.
        Assert.Equal("HP Bonus 1,234%", FormatString.TextEffectTitleValue(eEffectType.HpBuff, 12345678));
    }

    [Fact]
    public void TimesAndDates()
    {
        Assert.Equal("30s", FormatString.TextTimeSec(30));
        // 3725 seconds is 1 h 2 m 5 s. Hours are not wrapped into days, so 4500000 seconds is
        // 1,250 hours.
        Assert.Equal("01:02:05", FormatString.TextTime(3725));
        Assert.Equal("1,250:00:00", FormatString.TextTime(4500000));
        // Nine hours are added, which rolls the input to the next day and year; the year is shown
        // with two digits.
        Assert.Equal("25-01-01 05:30\n(UTC+9)", FormatString.TextDateTimeUtc9Line2(new DateTime(2024, 12, 31, 20, 30, 0)));
    }

    [Theory]
    [InlineData(-5, "-")]
    [InlineData(30, "1m left")]
    [InlineData(1500, "25m left")]
    [InlineData(11070, "3h 4m left")]
    [InlineData(190830, "2d 5h")]
    [InlineData(518400000, "No time limit")]
    public void TimeLeft(double fsec, string strexpected)
    {
        Assert.Equal(strexpected, FormatString.TextLeftTimeDH(TimeUtils.Now().AddSeconds(fsec)));
    }

    [Fact]
    public void TimeLeftIsCountedOnTheGameClock()
    {
        // Sets the game clock 600 seconds behind the system clock.
        TimeUtils.AddNowSec((int)(DateTime.Now - TimeUtils.Now()).TotalSeconds - 600);
        // Measured from the game clock, 11070 seconds is still 3h 4m. Measured from the system
        // clock it would be 10470 seconds, that is 2h 54m.
        Assert.Equal("3h 4m", FormatString.TextLeftTimeDH_NoLeft(TimeUtils.Now().AddSeconds(11070)));
    }

    [Fact]
    public void Conditions()
    {
        Assert.Equal("", FormatString.TextCondition(eCondition.None, 5));
        // Stage numbers are area times 100 plus stage, so 305 is 3-5 and 1203 is 12-3.
        Assert.Equal("Clear stage 3-5", FormatString.TextCondition(eCondition.StageClear, 305));
        Assert.Equal("Defeat 1,500 monsters", FormatString.TextCondition(eCondition.MonsterCnt, 1500));
        Assert.Equal("Stage 12-3 opened", FormatString.TextOpenStageClear(1203));
    }

    [Theory]
    [InlineData(3, 0, "Remove Ads")]
    [InlineData(100, 11, "Gold")]
    [InlineData(302, 9, "Awaken Stone")]
    [InlineData(600, 401, "Gear Box D2")]
    [InlineData(999, 1, "")]
    public void GoodsNames(int itype, int icode, string strexpected)
    {
        Assert.Equal(strexpected, FormatString.GetGoodsName(itype, icode));
    }

    [Fact]
    public void ChatNamesAreFilteredAndTitled()
    {
        // Underscore, space and "!" are removed from the name, and title -1 gives "[No title]".
        Assert.Equal("<color=#B0A0FFFF>Jelly12ab</color> [No title]", FormatString.GetChatName(1, -1, "Jelly_12 ab!"));
        // Title 57 is read from the text table, so the test builds the expected text the same way.
        Assert.Equal("<color=#B0A0FFFF>젤리</color> [" + LocalizationText.GetText("profile_title_name57") + "]", FormatString.GetChatName(1, 57, "젤리"));
    }

    [Theory]
    [InlineData("Jelly09", true)]
    [InlineData("Привет", true)]
    [InlineData("Ä", true)]
    [InlineData("젤리", true)]
    [InlineData("ゼリー", true)]
    [InlineData("漢字", true)]
    [InlineData("Jelly!", false)]
    public void NameCheck(string strname, bool bexpected)
    {
        Assert.Equal(bexpected, FormatString.IsAvailName(strname));
    }

    [Fact]
    public void FileSizes()
    {
        // FileSize gives whole units, 2048 giving 2KB.
        Assert.Equal("2KB", FormatString.FileSize(2048));
        Assert.Equal("5MB", FormatString.FileSize(5L << 20));
        Assert.Equal("3GB", FormatString.FileSize(3L << 30));
        // FileSizeF1 keeps one decimal: 1000 is under 1024 and is shown as grouped bytes, and 1536
        // is 1.5 x 1024, so 1.5KB.
        Assert.Equal("1,000bytes", FormatString.FileSizeF1(1000));
        Assert.Equal("1.5KB", FormatString.FileSizeF1(1536));
        Assert.Equal("1.5MB", FormatString.FileSizeF1(1572864));
        Assert.Equal("2.5GB", FormatString.FileSizeF1(2684354560));
    }
}
