/*
 * Tests stage clearing and relic-driven rates on freshly loaded local data, with the buff
 * manager's relic stats reset and all stats recalculated before each test so that every case
 * starts from the base rates.
 */
using TorbeLor;
using Xunit;

// Stage clear and buff rates (over 1000000); level-ups call BattleMgr and are tested through the scene.
public class BattleRulesTests : WorldTest
{
    public BattleRulesTests()
    {
        DataHandler.InitLocalData();
        BuffMgr.Init();
        BuffMgr.Instance.RelicStatReset();
        BuffMgr.Instance.CalcAllStat();
    }

    [Theory]
    [InlineData(105, 0, true, 106, 105, 5)]
    [InlineData(110, 0, true, 201, 110, 5)]
    [InlineData(3010, 0, true, 3010, 3010, 150)]
    [InlineData(105, 300, false, 105, 300, 5)]
    public void ClearStageMovesOnAndRewards(int istage, int iclear, bool bnext, int inext, int iclearafter, int igold)
    {
        DataHandler.PlayData.playerLv = 10;
        DataHandler.PlayData.curStage = istage;
        DataHandler.PlayData.clearStage = iclear;

        DataHandler.ClearStage(bnext);
        Assert.Equal(inext, DataHandler.PlayData.curStage);
        Assert.Equal(iclearafter, DataHandler.PlayData.clearStage);
        Assert.Equal(igold, DataHandler.Goods.gold);
        Assert.True(DataHandler.IsNeedDataSave);
    }

    [Fact]
    public void RelicStatsFeedTheRates()
    {
        BuffMgr buff = BuffMgr.Instance;
        Assert.Equal(1000000, buff.GetGoldDropRate());
        Assert.Equal(1050, buff.GetCharHp());

        // Passing false leaves the HP unchanged at 1050 for now.
        buff.ChangeRelicStat(eEffectType.HpBuff, 1000000, false);
        Assert.Equal(1050, buff.GetCharHp());
        buff.ChangeRelicStat(eEffectType.GoldDropRate, 250000, true);
        // This call passes true, and the HP now also shows the pending HpBuff: 1000000 adds 100%,
        // so 1050 becomes 2100.
        Assert.Equal(2100, buff.GetCharHp());
        Assert.Equal(1250000, buff.GetGoldDropRate());

        buff.ChangeRelicStat(eEffectType.ExpDropRate, 500000, true);
        DataHandler.PlayData.curStage = 201;
        // Clearing stage 201 without moving on, with gold at 125% and exp at 150%, gives the 12
        // gold and 15 exp checked below.
        DataHandler.ClearStage(false);
        Assert.Equal(12, DataHandler.Goods.gold);
        Assert.Equal(15, DataHandler.PlayData.playerExp);

        // Both calls are needed to get back to the base gold rate of 1000000.
        buff.RelicStatReset();
        buff.CalcAllStat();
        Assert.Equal(1000000, buff.GetGoldDropRate());
    }
}
