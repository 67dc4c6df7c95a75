/*
 * Runs the game scene through failure paths and less common branches: a save that fails, a quest
 * claim the server refuses, unlock windows, the stage timeout, the test-mode offline grant, click
 * commands matched by argument, and a scene file whose button carries an argument. Each test
 * starts the game, or builds a scene, through the SceneTest helpers, then checks texts, shown
 * windows and stored values. The save data is changed before starting where a test needs a later
 * stage.
 */
using System.IO;
using System.Linq;
using TorbeLor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The failures and branches the game's features rest on, through the game scene.
public class ErrorPathTests : SceneTest
{
    [Fact]
    public void SaveFailRunsTheWaitingActionsFailBranch()
    {
        StartGame();
        // Points the server at a local port from FreePort. The expected network popup shows that
        // the save request fails there.
        PlayerPrefs.SetString("serverurl", "http://localhost:" + FreePort() + "/");
        SingleMgr.MoveContent(eEventMoveType.SettingSys);
        // Toggling setting 0 and closing the window leads to a save. Its failure shows the network
        // popup and a failure toast, keeps the settings window open, and leaves the cover hidden.
        Do("click SettingMgr.OnClickToggle 0", "click SettingMgr.OnClickClose", "wait 0.1");

        Assert.Equal("Please check your network connection.", Text("GameUIMgr/Popup/popupCheckNet/txtMsg"));
        Assert.Equal("Save failed. Please try again.", Text("GameUIMgr/Popup/toast/txtMsg"));
        Assert.True(Shown("SettingMgr/UI"));
        Assert.False(Shown("CoverCamera/cover"));
    }

    [Fact]
    public void QuestClaimRefusedByTheServerChangesNothing()
    {
        StartGame();
        // Ten kills make daily quest 3 claimable, and the first claim adds 20 free diamonds.
        DataHandler.AddRecord(eCondition.MonsterCnt, 10);
        Do("click QuestMgr.OpenQuest");
        QuestMgr.SClearDailyQuest(3);
        Do("wait 0.1", "click GameUIMgr.OnClickPopupGoodsOk");
        Assert.Equal(20, DataHandler.Goods.diaFree);

        // Claiming the same quest again is refused with NOT_MATCHED_QUEST. No goods popup opens,
        // the cover is hidden and the diamonds stay at 20.
        QuestMgr.SClearDailyQuest(3);
        Do("wait 0.1");
        Assert.Equal("Server error (" + (int)IVServerFormat.eErrorCode.NOT_MATCHED_QUEST + ")", Text("GameUIMgr/Popup/popupCheckNet/txtMsg"));
        Assert.False(Active("GameUIMgr/Popup/popupGoods"));
        Assert.False(Shown("CoverCamera/cover"));
        Assert.Equal(20, DataHandler.Goods.diaFree);
    }

    static GameObject Unlock(int i)
    {
        // The unlock windows sit under BattleMgr/Windows from child 2 on, so window i is child 2 +
        // i.
        return Obj("BattleMgr/Windows").GetChild(2 + i).gameObject;
    }

    [Fact]
    public void UnlockWindowOpensAtTheOpenStageAndItsButtonsWork()
    {
        // A save on stage 106 with 105 cleared, before starting. In this test, window 5 opens
        // first and window 4 stays closed.
        SavePlay(() => { DataHandler.PlayData.curStage = 106; DataHandler.PlayData.clearStage = 105; });
        StartGame();
        Assert.True(Until(() => Unlock(5).activeSelf));
        Assert.Equal("Accessories unlocked", Unlock(5).transform.Find("txtTitle").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.False(Unlock(4).activeSelf);
        // Goto closes window 5 and opens the bag with tab 4 selected. The selected tab is the one
        // whose button is not interactable.
        Do("click BattleMgr.ContentUnlockGoto 5");
        Assert.False(Unlock(5).activeSelf);
        Assert.True(Shown("BagMgr/UI"));
        Assert.False(Obj("BagMgr/UI/tabWrapTop").GetChild(4).GetComponent<ButtonIV>().interactable);

        // Window 6 opens after window 5 is dealt with, and closing it does not open its content.
        Assert.True(Until(() => Unlock(6).activeSelf));
        Do("click BattleMgr.ContentUnlockClose 6");
        Assert.False(Unlock(6).activeSelf);
        Assert.False(Shown("TreasureMgr/UI"));
    }

    [Fact]
    public void StageTimeoutFailsTheStage()
    {
        // The timeout is set to 2 seconds before the game starts, so the timer reaches "0s" and
        // the stage fails within a few seconds.
        StartGame(() => DataHandler.Const.stageTimeout = 2);
        Assert.True(Until(() => Text("BattleMgr/Battle/StageInfo/txtTime") == "0s", 5));
        Assert.True(Until(() => Shown("BattleMgr/Fail"), 5));
        Do("wait 0.1");
        Assert.Equal("Go on", Text("BattleMgr/Battle/StageInfo/btnRetry/txt"));
        // A failed stage repeats: stage 101 stays current, nothing is recorded as cleared, the
        // timer is back at 2s and the retry button reads "Go on".
        Assert.True(DataHandler.PlayData.stageRepeat);
        Assert.Equal(101, DataHandler.PlayData.curStage);
        Assert.Equal(0, DataHandler.PlayData.clearStage);
        Assert.Equal("2s", Text("BattleMgr/Battle/StageInfo/txtTime"));
    }

    [Fact]
    public void TestModeAsksThenGrantsTheFullDayOffline()
    {
        // With settingtest stored as 1 before the start, the game asks with popup2 instead of
        // opening the offline popup.
        ES3.Save<int>("settingtest", 1);
        StartGame();
        Assert.False(Active("GameUIMgr/Popup/popupOffline"));
        Assert.True(Active("GameUIMgr/Popup/popup2"));
        Do("click PopupSet.OnClickPopup2Yes");
        Assert.Equal("Away for 24:00:00", Text("GameUIMgr/Popup/popupOffline/txtTime"));
        // The full day is 1440 minutes (24 x 60), so the gold is area 0's gold times 1440, as two
        // hours give times 120.
        Assert.Equal(DataHandler.GetArea(0).gold * 1440, DataHandler.Goods.gold);
    }

    [Fact]
    public void ClickByNameTakesTheOverloadOfItsArgs()
    {
        StartGame();
        PopupSet popup = Obj("GameUIMgr/Popup").GetComponent<PopupSet>();
        // Schedules both CloseToast and ClosePopup2 on the popup.
        popup.OpenToast("a", 5f);
        popup.ClosePopup2(5000);
        // The single string argument picks the CancelInvoke(string) overload, which cancels only
        // CloseToast and leaves ClosePopup2 pending.
        Do("click Popup.CancelInvoke CloseToast");
        Assert.False(popup.IsInvoking("CloseToast"));
        Assert.True(popup.IsInvoking("ClosePopup2"));
    }

    [Fact]
    public void SceneButtonTakesACapitalArg()
    {
        string strfile = Path.Combine(Application.persistentDataPath, "scene.txt");
        // One scene line makes an object txt with a text and a button whose click calls set_text
        // with the argument Hello. The test expects the capitalised argument to be passed on
        // unchanged.
        File.WriteAllText(strfile, "txt TextMeshProUGUI Button @TextMeshProUGUI.set_text Hello\n");
        Scene.Build(strfile);
        Obj("txt").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Hello", Text("txt"));
    }
}
