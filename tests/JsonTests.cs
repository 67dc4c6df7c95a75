/*
 * Round-trips game data through AsteriskCode.EncodeJson, which yields UTF-8 bytes, and
 * AsteriskCode.DecodeJson, which takes a string with either a Type or a type argument. Big
 * integers and dates travel as quoted strings under underscore-prefixed keys. Each test checks
 * that decoding restores the typed values, including under another calendar.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Text;
using TorbeLor;
using Xunit;

public class JsonTests : WorldTest
{
    [Fact]
    public void SaveDataCarriesBigIntegerAndDateTimeMirrors()
    {
        // 10^30 + 7 is far beyond long, so only an exact string form keeps the trailing 7.
        BigInteger bigold = BigInteger.Pow(10, 30) + 7;
        DateTime dttime = new DateTime(2024, 5, 6, 7, 8, 9);
        nSaveData save = new nSaveData();
        save.playUser = new cPlayData() { playerExp = 123456789012345678, lastTime = dttime, curStage = 305 };
        save.playUser.skillPresets[2][1] = 7;
        save.playCurrency = new cGoodsData() { gold = bigold, goldUsed = 5, lastTime = dttime };

        string strjson = Encoding.UTF8.GetString(AsteriskCode.EncodeJson(save));
        // The gold is written as its full decimal digits in quotes, under the key _gold.
        Assert.Contains("\"_gold\":\"" + bigold + "\"", strjson);
        // Dates are written as year-month-day and 24-hour time to the second, with no fraction or
        // zone.
        Assert.Contains("\"_lastTime\":\"2024-05-06 07:08:09\"", strjson);

        // The non-generic overload returns object, hence the cast.
        nSaveData load = (nSaveData)AsteriskCode.DecodeJson(strjson, typeof(nSaveData));
        Assert.Equal(bigold, load.playCurrency.gold);
        Assert.Equal(5, load.playCurrency.goldUsed);
        Assert.Equal(dttime, load.playCurrency.lastTime);
        Assert.Equal(123456789012345678, load.playUser.playerExp);
        Assert.Equal(dttime, load.playUser.lastTime);
        Assert.Equal(7, load.playUser.skillPresets[2][1]);
        Assert.Equal(305, load.playUser.curStage);
    }

    [Fact]
    public void AreaCarriesBigIntegerMirrors()
    {
        // Only hp is replaced, so atk, gold and exp keep the local table's values and must survive
        // as well.
        dArea area = dArea.LocalDatas()[29];
        area.hp = BigInteger.Pow(10, 40);

        dArea load = AsteriskCode.DecodeJson<dArea>(Encoding.UTF8.GetString(AsteriskCode.EncodeJson(area)));
        Assert.Equal(area.hp, load.hp);
        Assert.Equal(area.atk, load.atk);
        Assert.Equal(area.gold, load.gold);
        Assert.Equal(area.exp, load.exp);
    }

    [Fact]
    public void DateMirrorsReadBackUnderAnotherCalendar()
    {
        DateTime dttime = new DateTime(2024, 5, 6, 7, 8, 9);
        // th-TH uses the Thai Buddhist calendar by default, where 2024 reads as 2567, so a
        // culture-bound format or parse would shift the year.
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        nSaveData save = new nSaveData() { playUser = new cPlayData() { lastTime = dttime }, playCurrency = new cGoodsData() { lastTime = dttime } };
        nSaveData load = AsteriskCode.DecodeJson<nSaveData>(Encoding.UTF8.GetString(AsteriskCode.EncodeJson(save)));
        dGame game = AsteriskCode.DecodeJson<dGame>(Encoding.UTF8.GetString(AsteriskCode.EncodeJson(new dGame() { updateStartAt = dttime })));
        // The culture is put back before asserting, so a failing assert does not leave it set.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal(dttime, load.playUser.lastTime);
        Assert.Equal(dttime, load.playCurrency.lastTime);
        Assert.Equal(dttime, game.updateStartAt);
    }

    [Fact]
    public void TableCountsCarryBigIntegerMirrors()
    {
        Assert.Equal(300, AsteriskCode.DecodeJson<dAwakenReward>(Encoding.UTF8.GetString(AsteriskCode.EncodeJson(dAwakenReward.LocalDatas()[3]))).rewardCount);
        Assert.Equal(100000, AsteriskCode.DecodeJson<dCharStat>(Encoding.UTF8.GetString(AsteriskCode.EncodeJson(dCharStat.LocalStats()[4]))).buyingCount);
    }

    [Fact]
    public void RecordRequestAndReplyCarryTheirFields()
    {
        Assert.Equal("{\"monsterKill\":12,\"playTime\":34}", Encoding.UTF8.GetString(AsteriskCode.EncodeJson(new RequestRecrod(12, 34))));
        // Each record is given one field; the rest fall back to their defaults.
        RecordReturn record = AsteriskCode.DecodeJson<RecordReturn>("{\"playRecordDaily\":{\"monsterKill\":5},\"playRecordTotal\":{\"playTime\":7}}");
        string strjson = Encoding.UTF8.GetString(AsteriskCode.EncodeJson(record));
        // The trailing comma shows another field is written after each given one.
        Assert.Contains("\"monsterKill\":5,", strjson);
        Assert.Contains("\"playTime\":7,", strjson);
    }
}
