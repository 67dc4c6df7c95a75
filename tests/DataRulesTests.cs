/*
 * Tests the rules of the local save: offline time and day change on load, the day change while
 * playing, which changes ask for a save, how far quests can be claimed, and the relic enhance
 * rate. Each test starts from freshly loaded local data. Loads are repeated by calling
 * InitLocalData again after SaveData and after the stored save date has been moved back. Daily
 * records and daily quest state reset on a new day, while total records carry over.
 */
using System;
using TorbeLor;
using UnityEngine;
using Xunit;

public class DataRulesTests : WorldTest
{
    public DataRulesTests()
    {
        DataHandler.InitLocalData();
    }

    [Fact]
    public void LoadGivesOfflineTimeAndStartsANewDay()
    {
        // A fresh start has no offline time.
        Assert.Equal(0, SingleMgr.I_OfflineTime);

        // Seeds a daily and a total record, a weapon gacha count and a completed daily quest. The
        // save then keeps them for the reloads below.
        DataHandler.AddRecord(eCondition.MonsterCnt, 7);
        DataHandler.GetDailyRecord().gachaWeaponCnt = 2;
        DataHandler.GetDailyQuestPlay(2).cond = (int)eAchvCond.COMP;
        DataHandler.SaveData();
        DateTime dtnow = TimeUtils.Now();
        // The backdate is capped at one hour and at the seconds since midnight, so the stored date
        // stays on today. For example, at 00:20 it is 1200 seconds.
        int isec = Math.Min(3600, (int)dtnow.TimeOfDay.TotalSeconds);
        DataHandler.PlayData.SaveDate(dtnow.AddSeconds(-isec));
        DataHandler.InitLocalData();
        Assert.Equal(isec, SingleMgr.I_OfflineTime);
        Assert.Equal(7, DataHandler.GetDailyRecord().monsterKill);
        Assert.Equal((int)eAchvCond.COMP, DataHandler.GetDailyQuestPlay(2).cond);
        // A reload on the same day keeps the daily state and does not ask for a save.
        Assert.False(DataHandler.IsNeedDataSave);

        // A save date one day back counts as 86400 seconds offline. It resets the daily record and
        // the daily quest, keeps the total kills, and asks for a save.
        DataHandler.PlayData.SaveDate(dtnow.AddDays(-1));
        DataHandler.InitLocalData();
        Assert.Equal(86400, SingleMgr.I_OfflineTime);
        Assert.Equal(0, DataHandler.GetDailyRecord().monsterKill);
        Assert.Equal(0, DataHandler.GetDailyRecord().gachaWeaponCnt);
        Assert.Equal(0, DataHandler.GetDailyQuestPlay(2).cond);
        Assert.Equal(7, DataHandler.GetTotalRecord().monsterKill);
        Assert.True(DataHandler.IsNeedDataSave);
    }

    [Fact]
    public void CrossingMidnightStartsANewDay()
    {
        new GameObject("QuestMgr").AddComponent<QuestMgr>();
        SingleMgr.Instance.ResetAll();
        DataHandler.AddRecord(eCondition.MonsterCnt, 3);

        // These are the seconds to the next midnight, rounded up. Moving the clock by one second
        // less leaves it under a second short: for example, 100.3 rounds to 101, and moving 100
        // seconds leaves 0.3 seconds.
        int isec = (int)Math.Ceiling((TimeUtils.Now().Date.AddDays(1) - TimeUtils.Now()).TotalSeconds);
        TimeUtils.AddNowSec(isec - 1);
        Assert.False(SingleMgr.B_NewDay);
        Assert.Equal(3, DataHandler.GetDailyRecord().monsterKill);

        // The last second crosses midnight, which resets the daily kills while the total keeps 3.
        TimeUtils.AddNowSec1();
        Assert.True(SingleMgr.B_NewDay);
        Assert.Equal(0, DataHandler.GetDailyRecord().monsterKill);
        Assert.Equal(3, DataHandler.GetTotalRecord().monsterKill);
    }

    [Fact]
    public void ChangesAskForASave()
    {
        DataHandler.AddRecord(eCondition.SkillEquip, 1);
        // A SkillEquip record does not ask for a save.
        Assert.False(DataHandler.IsNeedDataSave);

        // PlayTimeM adds its amount as minutes to the daily playTime and does ask for a save.
        DataHandler.AddRecord(eCondition.PlayTimeM, 2);
        Assert.True(DataHandler.IsNeedDataSave);
        Assert.Equal(2, DataHandler.GetDailyRecord().playTime);

        // A server save clears the flag.
        DataHandler.OnSaveDataServer();
        Assert.False(DataHandler.IsNeedDataSave);
        // Negative gold is counted as spent: -5 adds 5 to goldUsed.
        DataHandler.AddGold(eGoodsGetUse.None, -5);
        Assert.True(DataHandler.IsNeedDataSave);
        Assert.Equal(5, DataHandler.Goods.goldUsed);
    }

    [Fact]
    public void QuestsClaimableByProgress()
    {
        nAchivement daily = new nAchivement(DataHandler.GetDailyQuest(3), eContentType.DailyQuest);
        nAchivement repeat = new nAchivement(DataHandler.GetRepeatQuest(1), eContentType.RepeatQuest);
        // A quest built from an empty dQuest gives 0 even with the second argument at 1.
        Assert.Equal(0, DataHandler.isClearAchievements(new nAchivement(new dQuest(), eContentType.DailyQuest), 1));

        DataHandler.AddRecord(eCondition.MonsterCnt, 9);
        // With 9 kills, daily quest 3 gives 0 when the second argument is 0 and 1 when it is 1.
        Assert.Equal(0, DataHandler.isClearAchievements(daily, 0));
        Assert.Equal(1, DataHandler.isClearAchievements(daily, 1));

        // At 45 kills in total, the daily gives 1 and repeat quest 1 gives 2.
        DataHandler.AddRecord(eCondition.MonsterCnt, 36);
        Assert.Equal(1, DataHandler.isClearAchievements(daily, 0));
        Assert.Equal(2, DataHandler.isClearAchievements(repeat, 0));

        DataHandler.AddPassProgress(eCondition.MonsterCnt, 1);
        // Only the first ResetPass call reports a reset. After it, the daily gives 0 while the
        // repeat quest still gives 2.
        Assert.True(DataHandler.ResetPass());
        Assert.False(DataHandler.ResetPass());
        Assert.Equal(0, DataHandler.isClearAchievements(daily, 0));
        Assert.Equal(2, DataHandler.isClearAchievements(repeat, 0));

        // Recording a count of 2 for repeat quest 1 leaves nothing to claim, and the achievement
        // value reads 5.
        DataHandler.SetRepeatQuestPlay(new cQuestRepeat() { id = 1, cnt = 2 });
        Assert.Equal(0, DataHandler.isClearAchievements(repeat, 0));
        Assert.Equal(5, DataHandler.GetAchievementValue(repeat));
    }

    [Fact]
    public void RelicEnhanceRate()
    {
        // 0 gives 1000000 (100% on the million scale), 3 gives 900000 and 15 gives 550000.
        Assert.Equal(900000, DataHandler.GetRelicEnhanceProp(3));
        Assert.Equal(1000000, DataHandler.GetRelicEnhanceProp(0));
        Assert.Equal(550000, DataHandler.GetRelicEnhanceProp(15));
    }
}
