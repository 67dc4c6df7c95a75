/*
 * Plays the game scene the way a player does, one test for each feature, through the SceneTest
 * helpers. StartGame launches the scene, and SavePlay writes a starting save before it. Do runs
 * click, wait and mouse commands. Until steps frames until a condition holds, and texts and
 * objects are read by hierarchy path. Tests check what the screen shows, the local data in
 * DataHandler, and the server's copy read back through ServerSave. A relaunch is PlayerLoop.Reset
 * followed by StartGame. Where the next start must see the latest state, SingleMgr.CheckSaveData
 * true and a short wait come first, so the save reaches the server before the reset.
 */
using System;
using System.Linq;
using System.Numerics;
using TorbeLor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a feature of the game, each through the game scene as example/ plays it.
public class GameJobTests : SceneTest
{
    /// <summary>
    /// Paths read by several tests: the stage label and timer, the stage-clear window, the goods
    /// popup whose goods/g/txtCount shows the amount, and the point enhance text.
    /// </summary>
    const string StrStage = "BattleMgr/Battle/StageInfo/txtStage";
    const string StrTime = "BattleMgr/Battle/StageInfo/txtTime";
    const string StrSuccess = "BattleMgr/Windows/stageSuccess";
    const string StrGoods = "GameUIMgr/Popup/popupGoods";
    const string StrPoint = "EnhanceMgr/UI/panels/point/txtPoint";

    [Fact]
    public void GameStartShowsTheHudAndTheOfflineReward()
    {
        DataHandler.InitLocalData();
        // Moving the stored save date two hours back before the start brings up the offline popup
        // with 02:00:00.
        DataHandler.PlayData.SaveDate(TimeUtils.Now().AddHours(-2));
        StartGame();

        Assert.Equal(DataHandler.PlayData.playerName, Text("GameUIMgr/Main/txtPlayerName"));
        Assert.Equal("Lv.1", Text("GameUIMgr/Main/txtPlayerLv"));
        Assert.Equal("1", Obj("GameUIMgr/Main/imgPlayerIcon").GetComponent<Image>().sprite?.name);
        Assert.Equal("Quest", Text("GameUIMgr/Main/bottom/btnQuest/txt"));
        Assert.Equal("1-1", Text(StrStage));
        Assert.True(Active("GameUIMgr/Popup/popupOffline"));
        Assert.Equal("Away for 02:00:00", Text("GameUIMgr/Popup/popupOffline/txtTime"));
        // Two hours are 120 minutes, so the offline gold is area 0's gold times 120.
        BigInteger igold = DataHandler.GetArea(0).gold * 120;
        Assert.Equal(igold, DataHandler.Goods.gold);
        // The counts of the offline goods read in order: the gold in letter form, then 0, 60, 12
        // and 12.
        Assert.Equal(new[] { FormatString.BigIntString1(igold), "0", "60", "12", "12" },
            Obj("GameUIMgr/Popup/popupOffline/goods").GetComponentsInChildren<GoodsItem>().Select(x => x.transform.Find("txtCount").GetComponent<TMPro.TextMeshProUGUI>().text));
        // The event trade item matches the 60 shown in the popup.
        Assert.Equal(60, DataHandler.GetPlayEventTrade().item);
    }

    [Fact]
    public void StageIsFoughtClearedAndRewarded()
    {
        StartGame();
        // Waiting for "55s" makes sure the stage timer has been running before the clear is
        // awaited.
        Assert.True(Until(() => Text(StrTime) == "55s", 10));
        Assert.True(Until(() => Active(StrSuccess)));

        // Clearing stage 101 moves the current stage to 102, records 101, and shows area 101's
        // gold in the clear window.
        Assert.Equal(102, DataHandler.PlayData.curStage);
        Assert.Equal(101, DataHandler.PlayData.clearStage);
        Assert.Equal(DataHandler.GetArea(101).gold.ToString(), Text(StrSuccess + "/g/txtCount"));
        Assert.True(DataHandler.GetDailyRecord().monsterKill >= 5);
        // The window closes once the next stage starts and the label reads 1-2.
        Assert.True(Until(() => Text(StrStage) == "1-2", 10));
        Assert.False(Active(StrSuccess));

        // an area's last stage (the game started anew from a save there): the window shows the cleared area's gold and exp,
        // what is added, then the next area
        PlayerLoop.Reset();
        SavePlay(() => { DataHandler.PlayData.curStage = 110; DataHandler.PlayData.clearStage = 109; });
        StartGame();
        Assert.True(Until(() => Active(StrSuccess)));
        // Clearing 110, the last stage of area 1, moves on to 201.
        Assert.Equal(201, DataHandler.PlayData.curStage);
        // The first two goods in the window hold area 110's gold and exp.
        Assert.Equal(new[] { DataHandler.GetArea(110).gold.ToString(), DataHandler.GetArea(110).exp.ToString() },
            Obj(StrSuccess).GetComponentsInChildren<GoodsItem>().Take(2).Select(x => x.transform.Find("txtCount").GetComponent<TMPro.TextMeshProUGUI>().text));
        Assert.True(Until(() => Text(StrStage) == "2-1", 10));
    }

    [Fact]
    public void DungeonIsFoughtAndItsRewardAdded()
    {
        SavePlay(() => DataHandler.PlayData.playerLv = 30);
        StartGame();
        // Content is moved only once the battle no longer blocks interruption.
        Assert.True(Until(() => !BattleMgr.doNotInterupt));
        SingleMgr.MoveContent(eEventMoveType.DgGold);
        // The dungeon window shows the gold dungeon's time, waves and levels.
        Assert.Equal("Time 60s / Waves 3 / Levels 3", Text("DungeonMgr/UI/txtInfo"));
        BigInteger igold = DataHandler.Goods.gold;
        // Level 1 has not been cleared yet, so its skip adds nothing; the whole 2000 gold checked
        // below comes from the entered run.
        Do("click DungeonMgr.OnClickSkip 1", "click DungeonMgr.OnClickEnter 1");

        Assert.Equal(BattleMgr.BattleType.GoldDungeon, BattleMgr.GetBattleType());
        Assert.True(Until(() => Active("DungeonMgr/btnOut"), 5));
        Assert.Equal("Gold Dungeon 1", Text(StrStage));
        Assert.True(Until(() => Active(StrSuccess)));
        Assert.Equal(igold + 2000, DataHandler.Goods.gold);
        // After the clear, the battle goes back to the stage and the label returns to 1-1.
        Assert.True(Until(() => BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage, 10));
        Assert.True(Until(() => Text(StrStage) == "1-1", 5));

        // the cleared level skipped: its reward by the skip bonus (x2); a level not cleared adds nothing
        igold = DataHandler.Goods.gold;
        Do("click DungeonMgr.OnClickSkip 1", "click DungeonMgr.OnClickSkip 2");
        // The cleared level 1 skipped gives 2000 x 2 = 4000. Level 2 is not cleared, so it adds 0,
        // and the total rises by 4000.
        Assert.Equal(igold + 4000, DataHandler.Goods.gold);

        // after a relaunch on the save, the level cleared before is still skipped
        Do("click SingleMgr.CheckSaveData true", "wait 0.2");
        PlayerLoop.Reset();
        StartGame();
        Assert.True(Until(() => !BattleMgr.doNotInterupt));
        SingleMgr.MoveContent(eEventMoveType.DgGold);
        igold = DataHandler.Goods.gold;
        Do("click DungeonMgr.OnClickSkip 1");
        // The same 4000 after the relaunch shows the cleared level was kept.
        Assert.Equal(igold + 4000, DataHandler.Goods.gold);
    }

    static dPvpSpec Spec(int iatk, int ihp)
    {
        // Both sides share the crit power, move and speed values and the all -1 skill preset, so
        // only attack and HP differ between them.
        return new dPvpSpec() { charAtk = iatk, charHp = ihp, criticalPower = 1500000, move = 1000000, speed = 1000000, skillPreset = new[] { -1, -1, -1, -1 } };
    }

    [Fact]
    public void PvpIsFoughtToAResult()
    {
        StartGame();
        Assert.True(Until(() => !BattleMgr.doNotInterupt));
        // My side has 1000 attack and 5000 HP; the enemy has 10 attack and 2000 HP.
        Obj("BattleMgr").GetComponent<BattleMgr>().PreparePvp(Spec(1000, 5000), Spec(10, 2000));
        Assert.Equal("60", Text("BattleMgr/Battle/Pvp/txtTime"));
        Do("wait 1", "click BattleMgr.SStartPvp");

        // Up to 70 seconds covers the 60-second fight plus the result screen.
        Assert.True(Until(() => Shown("PvpMgr/UI"), 70));
        Slider sldmy = Obj("BattleMgr/Battle/Pvp/sldMyHp").GetComponent<Slider>();
        Assert.Equal(0f, Obj("BattleMgr/Battle/Pvp/sldEnemyHp").GetComponent<Slider>().value);
        Assert.Equal("Victory", Text("PvpMgr/UI/txtResult"));
        // My HP text is the slider value in percent, rounded.
        Assert.Equal(Mathf.RoundToInt(sldmy.value * 100) + "%", Text("PvpMgr/UI/txtMyHp"));
        Assert.Equal("0%", Text("PvpMgr/UI/txtEnemyHp"));
        // The damage shown is 2000, the enemy's HP, which is 2.0A in letter form.
        Assert.Equal("2.0A", Text("PvpMgr/UI/txtMyDmg"));
        Do("click PvpMgr.OnClickExit");
        Assert.Equal(BattleMgr.BattleType.Stage, BattleMgr.GetBattleType());
        Assert.True(Until(() => !BattleMgr.doNotInterupt && Text(StrStage) == "1-1", 5));
    }

    [Fact]
    public void DropsJumpOutAndFlyToTheCharacter()
    {
        StartGame();
        DropItemObject drop = null;
        // The assignment inside the condition keeps the first drop found under DropItems.
        Assert.True(Until(() => (drop = Obj("BattleMgr/DropItems").GetComponentInChildren<DropItemObject>()) != null));
        Assert.NotNull(drop.transform.Find("item").GetComponent<SpriteRenderer>().sprite);
        float fy = drop.transform.position.y, fmax = fy;
        // Tracks the highest y over 15 frames of 0.034 s (about half a second). It has to rise
        // more than 0.5 above where it appeared, which is the jump.
        for (int i = 0; i < 15; i++, fmax = Math.Max(fmax, drop.transform.position.y)) Do("wait 0.034");
        Assert.True(fmax > fy + 0.5f);

        Assert.True(Until(() => Active(StrSuccess)));
        // After the clear, the drop is deactivated, and its x then matches the character's x to
        // two decimals.
        Assert.True(Until(() => !drop.gameObject.activeSelf, 3));
        Assert.Equal(Obj("BattleMgr/Char").position.x, drop.transform.position.x, 2);
    }

    [Fact]
    public void QuestsAreClaimedThroughTheServer()
    {
        StartGame();
        // Twenty kills, an attendance and five minutes of play make the daily quests claimable
        // before the badge is refreshed.
        DataHandler.AddRecord(eCondition.MonsterCnt, 20);
        DataHandler.AddRecord(eCondition.PlayAtttend, 1);
        DataHandler.AddRecord(eCondition.PlayTimeM, 5);
        QuestMgr.SSetBadge();
        Assert.True(Obj("GameUIMgr/Main/bottom/btnQuest/badge").gameObject.activeSelf);
        Do("click QuestMgr.OpenQuest");
        Assert.True(Active("QuestMgr/UI/tabWrapTop/tabs/tabDaily/badge"));
        // The last daily stays locked until the three dailies are claimed.
        Assert.False(Obj("QuestMgr/UI/DailyQuest/DailyQuestLast/btnGet").GetComponent<Button>().interactable);

        // one daily from its row (quest 3, the monsters), then the other two at once
        const string StrRow = "QuestMgr/UI/DailyQuest/list/Container/Cell0001";
        Assert.Equal("10 / 10", Text(StrRow + "/sldClearRate/txtValue"));
        Do("click Cell0001.BtnGet");
        Assert.True(Until(() => Active(StrGoods), 1));
        // Quest 3 alone gives 20 diamonds, and its row's button is then disabled.
        Assert.Equal("20", Text(StrGoods + "/goods/g/txtCount"));
        Assert.False(Obj(StrRow + "/btnGet").GetComponent<Button>().interactable);
        Do("click GameUIMgr.OnClickPopupGoodsOk", "click QuestMgr.btnClearAll");
        Assert.True(Until(() => Active(StrGoods), 1));
        Assert.Equal("40", Text(StrGoods + "/goods/g/txtCount"));
        // Claiming all adds the other two dailies' 40, so 20 + 40 = 60.
        Assert.Equal(60, DataHandler.Goods.diaFree);
        Assert.Equal("3/3", Text("QuestMgr/UI/DailyQuest/DailyQuestLast/sldClearRate/txtValue"));
        Do("click GameUIMgr.OnClickPopupGoodsOk", "click QuestMgr.btnDailylast", "wait 0.1");
        // The last daily gives 100, and its button then reads Completed.
        Assert.Equal("100", Text(StrGoods + "/goods/g/txtCount"));
        Assert.Equal("Completed", Text("QuestMgr/UI/DailyQuest/DailyQuestLast/btnGet/txt"));
        Assert.False(Active("QuestMgr/UI/tabWrapTop/tabs/tabDaily/badge"));

        Do("click QuestMgr.tabRepeat");
        // The first repeat row is not claimable, yet claiming all still adds 10: 60 + 100 + 10 =
        // 170.
        Assert.False(Obj("QuestMgr/UI/RepeatQuest/list/Container/Cell0001/btnGet").GetComponent<Button>().interactable);
        Do("click QuestMgr.btnClearAll", "wait 0.1");
        Assert.Equal(170, DataHandler.Goods.diaFree);
        Assert.False(Obj("GameUIMgr/Main/bottom/btnQuest/badge").gameObject.activeSelf);
        Do("click QuestMgr.CloseQuest");
        Assert.False(Shown("QuestMgr/UI"));
    }

    [Fact]
    public void MaskIsEnhancedAndSyncedWithTheServer()
    {
        // With this level-1000 save, the gold rate starts at 1010000, 1% above the base of
        // 1000000.
        SavePlay(() => DataHandler.PlayData.playerLv = 1000);
        StartGame();
        Assert.Equal(1010000, BuffMgr.Instance.GetGoldDropRate());
        BigInteger iatk = BuffMgr.Instance.GetCharAtk();
        // 200 might is saved to the server before the mask window opens.
        DataHandler.Goods.condMight = 200;
        SingleMgr.CheckSaveData(true);
        Do("wait 0.1", "click MaskMgr.MaskWindowOn");
        Assert.True(Shown("MaskMgr/UI"));
        Assert.Equal("15", Text("MaskMgr/UI/btnEnhance/txtPrice"));
        Assert.True(Obj("MaskMgr/UI/btnEnhance").GetComponent<ButtonIV>().interactable);

        // One enhance costs the shown 15, so 200 - 15 leaves 185. The level rises to 2, the effect
        // becomes 2% and attack goes up.
        Do("click MaskMgr.MaskEnhance", "wait 0.1");
        Assert.Equal("Lv. 2", Text("MaskMgr/UI/EffectLv/part/txtPartLv"));
        Assert.Equal("2%", Text("MaskMgr/Left/OwnEffectSet/Content/effect/txtPrev"));
        Assert.Equal(185, DataHandler.Goods.condMight);
        Assert.True(BuffMgr.Instance.GetCharAtk() > iatk);
        // the ancient part (100% at level 1): the server rolls it, and its answer shows
        for (int i = 0; i < 4; i++) Do("click MaskMgr.MaskEnhance", "wait 0.1");
        Assert.Equal(2, DataHandler.GetPlayRelic(1).ancientLv);
        Assert.True(Obj("MaskMgr/UI/ptcSucc").GetComponent<ParticleSystem>().isPlaying);
        Do("click MaskMgr.HelpMsg");
        Assert.Equal(LocalizationText.GetText("help_upgrade"), Text("GameUIMgr/Popup/popupHelp/txtMsg"));
        Do("click MaskMgr.MaskWindowOff");
        Assert.False(Shown("MaskMgr/UI"));
        Assert.True(Shown("GameUIMgr/Main"));
    }

    [Fact]
    public void AppLoopRecordsAutosavesSleepsAndPauses()
    {
        // paused and resumed before the game plays, the clock still runs once it does
        StartGame(() => { PlayerLoop.Pause(true); PlayerLoop.Pause(false); });
        // Each frame is one second, so 305 frames give 5 minutes of play time. In this span an
        // autosave reaches the server and sleep mode comes on.
        for (int i = 0; i < 305; i++) PlayerLoop.Frame(1f);
        Do("wait 0.1");
        Assert.Equal(5, DataHandler.GetDailyRecord().playTime);
        Assert.Equal(DataHandler.PlayData.userCode, ServerSave().playUser.userCode);
        Assert.True(Shown("SleepModeMgr/UI"));
        // A mouse press and release anywhere leaves sleep mode.
        Do("mouse down 10 10", "mouse up 10 10");
        Assert.False(Shown("SleepModeMgr/UI"));

        DateTime dtnow = TimeUtils.Now();
        PlayerLoop.Pause(true);
        // While paused, the game clock does not move at all.
        Do("wait 3");
        Assert.Equal(dtnow, TimeUtils.Now());
        PlayerLoop.Pause(false);
        Do("wait 2");
        // After resuming, two seconds of waiting move the clock by more than one second.
        Assert.True(TimeUtils.Now() > dtnow.AddSeconds(1));
    }

    [Fact]
    public void BagUseWaitsForTheSave()
    {
        StartGame();
        // Three of box 405 are added before the consume list opens. The short wait lets the list
        // build its cells.
        DataHandler.AddBox(405, 3);
        SingleMgr.MoveContent(eEventMoveType.BagConsume);
        Do("wait 0.034");
        Obj("BagMgr/UI/panels/consume/list/Container/Cell0000").GetComponent<EScrConsume>().OnBtnSelect(0);
        Assert.True(Active("GameUIMgr/Popup/popup2"));
        // The use goes through only after the save. The server's copy then holds 2 boxes, the same
        // as locally, and the 10 diamonds the box gave are shown.
        Do("click PopupSet.OnClickPopup2Yes", "wait 0.2");

        Assert.Equal(2, ServerSave().playBox.Single(x => x.sid == 405).cnt);
        Assert.Equal(2, DataHandler.GetBoxCount(405));
        Assert.Equal(10, DataHandler.Goods.diaFree);
        Assert.Equal("10", Text(StrGoods + "/goods/g/txtCount"));

        // the mission on the HUD once 1-1 is cleared: the save goes first, so the server sees the clear
        Do("click GameUIMgr.OnClickPopupGoodsOk");
        Assert.True(Until(() => Active(StrSuccess)));
        // The mission click saves first, so the server records 101 as cleared and the mission
        // moves on to stage 1-2.
        Do("click MissionMgr.OnClickMission", "wait 0.2");
        Assert.Equal(101, ServerSave().playUser.clearStage);
        Assert.Equal("Clear stage 1-2", Text("GameUIMgr/Main/mission/txtCond"));

        // a point enhance, then the game started anew on its save: the mission and the point level go on from there
        Do("click DataHandler.SetGoods {\"point\":3} false", "click SingleMgr.CheckSaveData true", "wait 0.2", "click SingleMgr.MoveContent EnhancePoint", "click EnhanceMgr.OnClickPointEnhance", "wait 0.2");
        Assert.Equal("ATK Lv.1 / 100 (points 2)", Text(StrPoint));
        Do("click SingleMgr.CheckSaveData true", "wait 0.2");
        PlayerLoop.Reset();
        // Restarts as the same user, so the enhance level and the mission come from that user's
        // save.
        StartGame(null, SingleMgr.UserID);
        Assert.Equal("Clear stage 1-2", Text("GameUIMgr/Main/mission/txtCond"));
        Do("click SingleMgr.MoveContent EnhancePoint", "click EnhanceMgr.OnClickPointEnhance", "wait 0.2");
        // Enhancing again goes on from level 1 to 2, using a point from the 2 that were left.
        Assert.Equal("ATK Lv.2 / 100 (points 1)", Text(StrPoint));
    }

    [Fact]
    public void NewDayAsksForTheAttendance()
    {
        StartGame();
        GameObject gobadge = Obj("GameUIMgr/Main/menu/btnAttend/badge").gameObject;
        Assert.False(gobadge.activeSelf);
        // Moves the clock to the whole second before midnight, so under two seconds remain.
        // Waiting 2.5 seconds then crosses midnight.
        TimeUtils.AddNowSec((int)(TimeUtils.Now().Date.AddDays(1) - TimeUtils.Now()).TotalSeconds - 1);
        Assert.False(SingleMgr.B_NewDay);
        Do("wait 2.5");

        Assert.True(SingleMgr.B_NewDay);
        Assert.True(SingleMgr.IsNeedAttend);
        Assert.True(gobadge.activeSelf);
        // Checks the hot-time countdown as it reads right after midnight.
        Assert.Equal("Hot time starts in 18h 59m left", Text("GameUIMgr/Main/hotTime/txtHotTime"));
    }

    [Fact]
    public void MoveContentOpensEachWindow()
    {
        StartGame();
        // Each entry gives the content to open, its manager, and the tab expected to be selected.
        foreach ((eEventMoveType move, string strmgr, int itab) in new[] { (eEventMoveType.EnhancePoint, "EnhanceMgr", 1), (eEventMoveType.SummonAcc, "GachaMgr", 2),
            (eEventMoveType.BagArmorHat, "BagMgr", 2), (eEventMoveType.skillPassive, "SkillMgr", 1), (eEventMoveType.petSprit, "PetMgr", 1),
            (eEventMoveType.ProfileTitleSummon, "ProfileMgr", 3), (eEventMoveType.Attend, "AttendMgr", 1) })
        {
            SingleMgr.MoveContent(move);
            Assert.True(Shown(strmgr + "/UI"), strmgr);
            // The selected tab is the only non-interactable tab button. FindIndex returns its
            // index, and the manager name serves as the assertion message.
            Assert.Equal(itab, Array.FindIndex(Obj(strmgr + "/UI/tabWrapTop").GetComponentsInChildren<ButtonIV>(), x => !x.interactable));
        }
        SingleMgr.MoveContent(eEventMoveType.DgStone);
        Assert.Equal("Enhance Stone Dungeon", Text("DungeonMgr/UI/txtName"));
        SingleMgr.MoveContent(eEventMoveType.AdBuff);
        Assert.True(Shown("AdBuffMgr/UI"));
        SingleMgr.MoveContent(eEventMoveType.SettingId);
        Assert.True(Active("SettingMgr/UI/Id"));
        Assert.False(Active("SettingMgr/UI/Sys"));
        // The treasure content is refused until stage 1-7 is opened, and a toast says so.
        SingleMgr.MoveContent(eEventMoveType.BagTreasure);
        Assert.False(Shown("TreasureMgr/UI"));
        Assert.Equal("Stage 1-7 opened", Text("GameUIMgr/Popup/toast/txtMsg"));
    }

    [Fact]
    public void LoginPopupsAndExit()
    {
        // Resets the singletons before building the title scene from the TitleScene.txt file next
        // to the test binaries.
        SingleMgr.Instance.ResetAll();
        Scene.Build(System.IO.Path.Combine(AppContext.BaseDirectory, "TitleScene.txt"));
        Do("wait 1.2");
        Assert.True(Active("MainMgr/Login/btnGuest"));
        Do("click MainMgr.OnClickGuestLogin");
        Assert.Equal("Welcome, editor", Text("MainMgr/Login/txtState"));
        // A login failure shows its code, E7, in the title popup.
        SingleMgr.AuthResult(SingleMgr.eLoginType.AUTH_GUEST, SingleMgr.eLoginType.LOGIN_FAIL, "E7", "x");
        Assert.Equal("Login failed (E7)", Text("MainMgr/Popup/popup1/txtMsg"));

        PlayerLoop.Reset();
        StartGame();
        // A missing token shows the text from the table, this time in the game scene's popup.
        SingleMgr.AuthResult(SingleMgr.eLoginType.AUTH_GUEST, SingleMgr.eLoginType.LOGIN_FAIL_TOKEN_NULL, "", "x");
        Assert.Equal(LocalizationText.GetText("error_login_token_null"), Text("GameUIMgr/Popup/popup1/txtMsg"));
        Do("click SingleMgr.GameFinishSvSave", "wait 0.2");
        Assert.Equal("Saving before exit...", Text("GameUIMgr/Popup/toast/txtMsg"));
        // The app stops about two seconds after the exit toast, and the server then holds the
        // user.
        Do("wait 2");
        Assert.False(Application.isPlaying);
        Assert.Equal(DataHandler.PlayData.userCode, ServerSave().playUser.userCode);
    }

    static int CosCount()
    {
        string strinfo = AddressableMgr.GetCosInfo(1);
        // Reads the count from the info text: "addr loading False, count 2, valid True" splits
        // into "count 2", and skipping "count " leaves 2. "Not Contain" counts as 0.
        return strinfo == "Not Contain" ? 0 : int.Parse(strinfo.Split(", ")[1].Substring(6));
    }

    [Fact]
    public void CostumesAndArtAreLoadedOnceAndCounted()
    {
        // The count is read before the start because costume 1 may still be held from an earlier
        // test.
        int icount = CosCount();
        StartGame();
        // Starting the game takes two references to costume 1, and the colour test window takes a
        // third.
        Assert.Equal(icount + 2, CosCount());
        Assert.Equal("bg_1area", Obj("BattleMgr/Bg").GetComponent<SpriteRenderer>().sprite.name);
        Do("click ColorTestMgr.OpenColor", "wait 0.1");
        Assert.Equal("addr loading False, count " + (icount + 3) + ", valid True", AddressableMgr.GetCosInfo(1));
        Do("click MaskMgr.MaskWindowOn");
        // The fifth child of the effect level panel shows the sprite named 10004.
        Assert.Equal("10004", Obj("MaskMgr/UI/EffectLv").GetChild(4).GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void TextsAreFormattedFromTheGameData()
    {
        StartGame();
        Assert.Equal("Clear stage 1-1", Text("GameUIMgr/Main/mission/txtCond"));
        // Either wording is accepted, since the hot time may have begun or not at the time the
        // test runs.
        Assert.Matches(@"^Hot time(! Ends| starts) in \d+h( \d+m)? left$", Text("GameUIMgr/Main/hotTime/txtHotTime"));
        SingleMgr.MoveContent(eEventMoveType.SettingId);
        Assert.Equal("ID " + DataHandler.PlayData.userCode + " / " + DataHandler.PlayData.playerName, Text("SettingMgr/UI/Id/txtId"));
        GameUIMgr.SOpenPopupGoods(new[] { new nGoods(100, 11, 1234567) });
        // 1234567 is shown as 1.2B in the goods popup.
        Assert.Equal("1.2B", Text(StrGoods + "/goods/g/txtCount"));
    }

    [Fact]
    public void SaveReachesTheServerWithItsMirrors()
    {
        StartGame();
        // A value of 10^30 + 7 is beyond the range of a long, so the exact match on the server
        // shows no digits were lost.
        DataHandler.Goods.gold = BigInteger.Pow(10, 30) + 7;
        SingleMgr.CheckSaveData(true);
        Do("wait 0.1");
        nSaveData save = ServerSave();
        DateTime dtlast = DataHandler.PlayData.lastTime;
        Assert.Equal(DataHandler.Goods.gold, save.playCurrency.gold);
        // The server's lastTime is the local one cut to whole seconds: the ticks past the last
        // full second are subtracted.
        Assert.Equal(dtlast.AddTicks(-(dtlast.Ticks % TimeSpan.TicksPerSecond)), save.playUser.lastTime);
    }

    [Fact]
    public void AttendanceIsTakenThroughTheServer()
    {
        StartGame();
        SingleMgr.MoveContent(eEventMoveType.Attend);
        Do("wait 0.1");
        Transform trfitems = Obj("AttendMgr/UI/items");
        GoodsAttendItem day1 = trfitems.GetChild(0).GetComponent<GoodsAttendItem>();
        // There are seven day items, and only day 1 has a badge before attending.
        Assert.Equal(7, trfitems.GetComponentsInChildren<GoodsAttendItem>().Length);
        Assert.Equal("Day 1", Text("AttendMgr/UI/items/item/txtDay"));
        Assert.True(day1.GetBadge());
        Assert.False(trfitems.GetChild(1).GetComponent<GoodsAttendItem>().GetBadge());
        BigInteger igold = DataHandler.Goods.gold;

        day1.CheckAttend();
        Do("wait 0.1");
        Assert.Equal("1.0A", Text(StrGoods + "/goods/g/txtCount"));
        // Attending gives 1000 gold, shown as 1.0A, locks day 1, clears its badge and counts one
        // attendance.
        Assert.Equal(igold + 1000, DataHandler.Goods.gold);
        Assert.False(day1.GetBadge());
        Assert.True(day1.transform.Find("lock").gameObject.activeSelf);
        Assert.Equal(1, DataHandler.GetDailyRecord().attendCnt);

        // a second reward that hides its icon hides the second icon, not the first
        day1.SetSecendGoods((int)eGoodsType.g071Tresure, 1, 1);
        Assert.True(day1.transform.Find("icon").GetComponent<Image>().enabled);
        Assert.False(day1.transform.Find("icon (1)").GetComponent<Image>().enabled);
    }

    [Fact]
    public void PlayIsSavedAtExitAndLoadedAtTheNextStart()
    {
        StartGame();
        // Exits after stage 101 is cleared; by the next check the app has stopped.
        Assert.True(Until(() => DataHandler.PlayData.clearStage == 101));
        Do("click SingleMgr.GameFinish", "wait 1");
        Assert.False(Application.isPlaying);
        BigInteger igold = DataHandler.Goods.gold;
        string strname = DataHandler.PlayData.playerName;
        int ikill = DataHandler.GetDailyRecord().monsterKill;

        PlayerLoop.Reset();
        StartGame();
        // The restart shows stage 1-2, the same name and the same gold, with no offline popup.
        Assert.Equal("1-2", Text(StrStage));
        Assert.Equal(strname, Text("GameUIMgr/Main/txtPlayerName"));
        Assert.Equal(igold, DataHandler.Goods.gold);
        Assert.True(DataHandler.GetDailyRecord().monsterKill >= ikill);
        Assert.False(Active("GameUIMgr/Popup/popupOffline"));
    }

    [Fact]
    public void MasterTablesDriveTheStageAndTheWindows()
    {
        // A save on stage 1203 with 1202 cleared. The stage label, background, last daily quest
        // and dungeon texts are then read from the game's tables.
        SavePlay(() => { DataHandler.PlayData.curStage = 1203; DataHandler.PlayData.clearStage = 1202; });
        StartGame();
        Assert.Equal("12-3", Text(StrStage));
        // Stage 12-3 uses the second area's background.
        Assert.Equal("bg_2area", Obj("BattleMgr/Bg").GetComponent<SpriteRenderer>().sprite.name);
        Do("click QuestMgr.OpenQuest");
        Assert.Equal("Clear 3 daily quests", Text("QuestMgr/UI/DailyQuest/DailyQuestLast/txtCond"));
        Assert.Equal("100", Text("QuestMgr/UI/DailyQuest/DailyQuestLast/ImgIconBack/txtCnt"));
        SingleMgr.MoveContent(eEventMoveType.DgGold);
        Assert.Equal("Time 60s / Waves 3 / Levels 3", Text("DungeonMgr/UI/txtInfo"));
    }
}
