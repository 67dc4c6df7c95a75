/*
 * Checks the Load and Save pair of each persisted player record: a first Load builds defaults that
 * later loads keep, and Save followed by Load returns the changed values. Saved times come back
 * cut to whole seconds. Costume data goes through DataHandler, where InitLocalData reloads what
 * SaveData wrote.
 */
using System;
using System.Linq;
using System.Numerics;
using TorbeLor;
using Xunit;

public class SaveTests : WorldTest
{
    const int I_Server = SingleMgr.I_Server;

    [Fact]
    public void FirstLoadCreatesDefaultsThatStay()
    {
        // With nothing saved yet, Load gives level 1, stage 101, no weapon (-1) and every skill
        // preset slot empty (-1).
        cPlayData play = cPlayData.Load(I_Server);
        Assert.Equal(1, play.playerLv);
        Assert.Equal(101, play.curStage);
        Assert.Equal(-1, play.weapon);
        Assert.All(play.skillPresets, x => Assert.Equal(new[] { -1, -1, -1, -1 }, x));
        Assert.Equal(DateTime.MinValue, play.lastTime);
        // A second load returns the same userCode, so the code made on first load is kept, not
        // made anew.
        Assert.Equal(play.userCode, cPlayData.Load(I_Server).userCode);

        Assert.Equal(0, cGoodsData.Load(I_Server).gold);
        Assert.Empty(cBoxData.Load(I_Server).dicBoxCount);
        // These records and the awakening data load with null instead of a server.
        Assert.Equal(0, cDailyRecord.Load(null).monsterKill);
        Assert.Equal(0, cTotalRecord.Load(null).renameCnt);
        cAwakenData awaken = cAwakenData.Load(null);
        Assert.Equal(6, awaken.awaken);
        Assert.Equal(-1, awaken.extras[2][5]);
    }

    [Fact]
    public void SaveThenLoadKeepsValuesAndMirrors()
    {
        cPlayData play = cPlayData.Load(I_Server);
        // This Save takes no server argument, unlike goods.Save below, so the server is set on the
        // object first.
        play.server = I_Server;
        play.playerExp = BigInteger.Pow(10, 25);
        play.curStage = 512;
        play.skillPresets[5][3] = 9;
        play.petPresets[1][0] = 4;
        play.Save();
        cPlayData playload = cPlayData.Load(I_Server);
        Assert.Equal(play.playerExp, playload.playerExp);
        Assert.Equal(512, playload.curStage);
        Assert.Equal(9, playload.skillPresets[5][3]);
        Assert.Equal(4, playload.petPresets[1][0]);
        // Only whole seconds survive: a lastTime of 07:08:09.4567 loses Ticks % TicksPerSecond and
        // is expected back as 07:08:09.
        Assert.Equal(play.lastTime.AddTicks(-(play.lastTime.Ticks % TimeSpan.TicksPerSecond)), playload.lastTime);

        cGoodsData goods = cGoodsData.Load(I_Server);
        goods.gold = BigInteger.Pow(10, 30);
        goods.goldUsed = 3;
        goods.diaFree = 7;
        goods.Save(I_Server);
        cGoodsData goodsload = cGoodsData.Load(I_Server);
        Assert.Equal(goods.gold, goodsload.gold);
        Assert.Equal(3, goodsload.goldUsed);
        Assert.Equal(7, goodsload.diaFree);
        Assert.Equal(goods.lastTime.AddTicks(-(goods.lastTime.Ticks % TimeSpan.TicksPerSecond)), goodsload.lastTime);

        cBoxData box = cBoxData.Load(I_Server);
        box.dicBoxCount[400] = 2;
        box.dicBoxCount[1] = 5;
        box.Save(I_Server);
        cBoxData boxload = cBoxData.Load(I_Server);
        // Keys inserted as 400 then 1 load in ascending order, and each value stays with its key.
        Assert.Equal(new[] { 1, 400 }, boxload.dicBoxCount.Keys.ToArray());
        Assert.Equal(new[] { 5, 2 }, boxload.dicBoxCount.Values.ToArray());

        cDailyRecord daily = cDailyRecord.Load(null);
        daily.monsterKill = 9;
        daily.Save();
        cTotalRecord total = cTotalRecord.Load(null);
        total.renameCnt = 2;
        total.Save();
        Assert.Equal(9, cDailyRecord.Load(null).monsterKill);
        Assert.Equal(2, cTotalRecord.Load(null).renameCnt);

        cAwakenData awaken = cAwakenData.Load(null);
        awaken.awaken = 8;
        awaken.extras[2][5] = 11;
        awaken.Save();
        cAwakenData awakenload = cAwakenData.Load(null);
        Assert.Equal(8, awakenload.awaken);
        Assert.Equal(11, awakenload.extras[2][5]);
    }

    [Fact]
    public void CostumeRoundTripThroughDataHandler()
    {
        DataHandler.InitLocalData();
        // The default palette of slot 1, before any change.
        Assert.Equal(new[] { 2, 0, 0, 0, 0, 0 }, DataHandler.PlayCostume.paletteSlots[1]);

        DataHandler.PlayCostume.outfitId = 4;
        DataHandler.PlayCostume.paletteSlots[1][2] = 9;
        DataHandler.PlayCostume.paletteOpens[0] = 5;
        DataHandler.SaveData();
        // The second InitLocalData shows the changes were written by SaveData, not only held in
        // memory.
        DataHandler.InitLocalData();

        Assert.Equal(4, DataHandler.PlayCostume.outfitId);
        Assert.Equal(9, DataHandler.PlayCostume.paletteSlots[1][2]);
        Assert.Equal(5, DataHandler.PlayCostume.paletteOpens[0]);
    }
}
