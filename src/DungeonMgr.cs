/*
 * Runs the dungeon panel and keeps the chosen dungeon kind, level and auto-progress flag on one
 * instance that other code reaches through static methods. SMoveDungeon opens the panel for a
 * kind. OnClickEnter checks unlock, battle type and interruption, then PresetSetting hides the
 * panel and starts the battle through BattleMgr. When the battle reports back through
 * GetSuccessOrFail, a success raises the saved level and grants rewards. For most kinds it may
 * also schedule ProgressNext two seconds later to start the next level. Localize has to run before
 * the panel opens, since it looks up the text and toggle objects that the later methods use.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorbeLor;

public class DungeonMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; while it is null the static getters return gold, level 1 and false.
    /// </summary>
    private static DungeonMgr curMgr;

    /// <summary>
    /// The numeric values index DataHandler.PlayDungeons and form the name key, so kind 3 reads
    /// "dungeon_name_3".
    /// </summary>
    public enum DungeonKind : int
    {
        GoldDG = 1,
        EnhanceStoneDG = 2,
        PetDG = 3,
        AwakenStoneDG = 4,
        AwakenDG = 5,
        GuardianDG = 6,
        relicDG = 7,
    }

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;
    [SerializeField] private GameObject goBtnDungeonOut;

    private GameObject goMainLock;
    private TextMeshProUGUI txtT;
    private TextMeshProUGUI txtName;
    private TextMeshProUGUI txtInfo;
    private TextMeshProUGUI txtLock;
    private Toggle tglAuto;

    private DungeonKind eDungeonKind = DungeonKind.GoldDG;
    /// <summary>
    /// One-based level; reward data is read at diffs[level - 1].
    /// </summary>
    private int iDungeonLevel = 1;
    /// <summary>
    /// Stays set across panel openings and changes only in OnClickAuto.
    /// </summary>
    private bool bAutoProgress = false;

    void Awake()
    {
        curMgr = this;
    }

    public static void SLocalize()
    {
        if (curMgr != null)
        {
            curMgr.Localize();
        }
    }

    private void Localize()
    {
        txtMainT.text = LocalizationText.GetText("dungeon_title");
        // The lock marker sits beside the main title and is shown or hidden by IsUnlock.
        goMainLock = txtMainT.transform.parent.Find("lock").gameObject;

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("dungeon_title");
        txtName = canvasUI.transform.Find("txtName").GetComponent<TextMeshProUGUI>();
        txtInfo = canvasUI.transform.Find("txtInfo").GetComponent<TextMeshProUGUI>();
        txtLock = canvasUI.transform.Find("txtLock").GetComponent<TextMeshProUGUI>();
        tglAuto = canvasUI.transform.Find("tglAuto").GetComponent<Toggle>();
        tglAuto.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("dungeon_auto");

        goBtnDungeonOut.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("dungeon_out");
    }

    public static DungeonKind GetDungeonKind()
    {
        if (curMgr != null)
        {
            return curMgr.eDungeonKind;
        }
        return DungeonKind.GoldDG;
    }

    public static void SetDungeonKind(DungeonKind kind)
    {
        if (curMgr != null)
        {
            curMgr.eDungeonKind = kind;
        }
    }

    public static int GetDungeonLevel()
    {
        if (curMgr != null)
        {
            return curMgr.iDungeonLevel;
        }
        return 1;
    }

    public static void SetDungeonLevel(int ilevel)
    {
        if (curMgr != null)
        {
            curMgr.iDungeonLevel = ilevel;
        }
    }

    public static bool GetAutoProgress()
    {
        if (curMgr != null)
        {
            return curMgr.bAutoProgress;
        }
        return false;
    }

    public static bool IsDungeonProgressOK(int icount)
    {
        if (curMgr != null)
        {
            // True while icount more levels fit: with 10 levels, level 9 and icount 1 gives 10 <=
            // 10, but level 10 gives false, so auto progress stops after the last level.
            return curMgr.iDungeonLevel + icount <= DataHandler.GetDungeonTypeInfo(curMgr.eDungeonKind).diffs.Length;
        }
        return false;
    }

    public static bool IsUnlock()
    {
        if (curMgr != null)
        {
            // The gold dungeon's unlock stands for the whole dungeon menu and also sets the lock
            // marker.
            bool bunlock = curMgr.IsKindUnlock(DungeonKind.GoldDG);
            if (curMgr.goMainLock != null)
            {
                curMgr.goMainLock.SetActive(!bunlock);
            }
            return bunlock;
        }
        return false;
    }

    private bool IsKindUnlock(DungeonKind kind)
    {
        // A kind opens once the cleared stage reaches its openStage.
        return DataHandler.PlayData.clearStage >= DataHandler.GetDungeonTypeInfo(kind).openStage;
    }

    public static void OnOffBtnDungeonOut(bool bon)
    {
        if (curMgr != null)
        {
            curMgr.goBtnDungeonOut.SetActive(bon);
        }
    }

    public static void SMoveDungeon(eEventMoveType content)
    {
        if (curMgr != null)
        {
            // Only these four event kinds open a dungeon; any other value is ignored.
            switch (content)
            {
                case eEventMoveType.DgGold: curMgr.OpenDungeon(DungeonKind.GoldDG); break;
                case eEventMoveType.DgStone: curMgr.OpenDungeon(DungeonKind.EnhanceStoneDG); break;
                case eEventMoveType.DgPet: curMgr.OpenDungeon(DungeonKind.PetDG); break;
                case eEventMoveType.DgAwaken: curMgr.OpenDungeon(DungeonKind.AwakenStoneDG); break;
                default: break;
            }
        }
    }

    private void OpenDungeon(DungeonKind kind)
    {
        // The kind is stored even when it is locked, so entering and skipping check the lock again
        // through IsEnterOK.
        eDungeonKind = kind;
        dDungeonInfo info = DataHandler.GetDungeonTypeInfo(kind);

        txtName.text = LocalizationText.GetText(FormatString.CombineAll("dungeon_name_", (int)kind));
        txtInfo.text = FormatString.StringFormat(LocalizationText.GetText("dungeon_info"), info.timeOut, info.wave, info.diffs.Length);
        txtLock.text = FormatString.TextOpenStageClear(info.openStage);
        // The open-stage text is shown only while the kind is still locked.
        txtLock.gameObject.SetActive(!IsKindUnlock(kind));
        // Shows the stored flag without raising the toggle's change event.
        tglAuto.SetIsOnWithoutNotify(bAutoProgress);

        canvasUI.enabled = true;
        GameUIMgr.SCloseMenu();
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void OnClickAuto()
    {
        // The flag is flipped first and then mirrored onto the toggle without notification.
        bAutoProgress = !bAutoProgress;
        tglAuto.SetIsOnWithoutNotify(bAutoProgress);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void OnClickClose()
    {
        canvasUI.enabled = false;
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    // the open kind is unlocked and the battle is a stage's; else a toast says why
    private bool IsEnterOK()
    {
        if (!IsKindUnlock(eDungeonKind))
        {
            GameUIMgr.SOpenToast(FormatString.TextOpenStageClear(DataHandler.GetDungeonTypeInfo(eDungeonKind).openStage));
            return false;
        }
        if (BattleMgr.GetBattleType() != BattleMgr.BattleType.Stage)
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("donot_changedg"), 2, 1);
            return false;
        }
        return true;
    }

    public void OnClickEnter(int ilevel)
    {
        if (!IsEnterOK())
        {
            return;
        }
        if (BattleMgr.doNotInterupt == true)
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("donot_interupt"), 2, 1);
            return;
        }
        // Levels run from 1 to the number of difficulty entries; anything else is ignored with no
        // message.
        if (ilevel < 1 || ilevel > DataHandler.GetDungeonTypeInfo(eDungeonKind).diffs.Length)
        {
            return;
        }

        // PresetSetting already stores the level; the extra SetDungeonLevel writes the same value.
        SPresetSetting(ilevel);
        SetDungeonLevel(ilevel);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    // a level cleared before: its clear reward without the battle
    public void OnClickSkip(int ilevel)
    {
        // Only levels below the saved lv can be skipped; after clearing level 3, lv is at least 4,
        // so levels 1 to 3 qualify.
        if (!IsEnterOK() || ilevel < 1 || ilevel >= DataHandler.PlayDungeons[(int)eDungeonKind].lv)
        {
            return;
        }

        BattleMgr.GetClearDungeonSkipReward(DataHandler.GetDungeonTypeInfo(eDungeonKind).diffs[ilevel - 1].rewards, 1);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public static void SPresetSetting(int ilevel)
    {
        if (curMgr != null)
        {
            curMgr.PresetSetting(ilevel);
        }
    }

    private void PresetSetting(int ilevel)
    {
        // Drops a pending auto progress so it cannot start another level after this start.
        CancelInvoke("ProgressNext");
        canvasUI.enabled = false;
        GameUIMgr.SSetMainUiOn(true);

        iDungeonLevel = ilevel;
        BattleMgr.SetBattleTypeDungeon((int)eDungeonKind);
        BattleMgr.DungeonStart(ilevel);
    }

    public static void GetSuccessOrFail(bool bsuccess)
    {
        if (curMgr != null)
        {
            curMgr.SuccessOrFail(bsuccess);
        }
    }

    private void SuccessOrFail(bool bsuccess)
    {
        // The exit button is hidden whether the battle was won or lost.
        OnOffBtnDungeonOut(false);

        if (!bsuccess)
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("dungeon_fail"));
            return;
        }

        cPlayerDungeonInfo dungeon = DataHandler.PlayDungeons[(int)eDungeonKind];
        // Max keeps progress from going back on a replay: with lv 6, clearing level 3 leaves 6,
        // while clearing level 6 makes it 7.
        dungeon.lv = Mathf.Max(dungeon.lv, iDungeonLevel + 1);
        nReward[] rewards = DataHandler.GetDungeonTypeInfo(eDungeonKind).diffs[iDungeonLevel - 1].rewards;
        BattleMgr.SettingDungeonClearReward(rewards);
        BattleMgr.GetClearDungeonReward(rewards);

        switch (eDungeonKind)
        {
            case DungeonKind.AwakenDG:
                // The awaken record moves up only when the cleared level is exactly its current
                // level.
                if (iDungeonLevel == DataHandler.PlayDgAwaken.lv)
                {
                    DataHandler.PlayDgAwaken.lv++;
                }
                BattleMgr.SetAwakenRewardNumber(iDungeonLevel);
                BattleMgr.AwakenSuccessWindowEnable();
                break;
            case DungeonKind.GuardianDG:
                // The guardian record is kept per guardian id and moves up under the same rule.
                if (iDungeonLevel == DataHandler.PlayDgGuardian[GuardianMgr.GetGuardianId()].lv)
                {
                    DataHandler.PlayDgGuardian[GuardianMgr.GetGuardianId()].lv++;
                }
                break;
            default:
                // Auto progress applies only to the other kinds and only if a next level exists.
                if (bAutoProgress && IsDungeonProgressOK(1))
                {
                    Invoke("ProgressNext", 2f);
                }
                break;
        }
    }

    private void ProgressNext()
    {
        // If the battle went back to a stage during the two-second wait, the next level is not
        // started.
        if (BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage)
        {
            return;
        }
        BattleMgr.CloseSuccessWindow();
        // The level is raised before the start, so a later success rewards and saves the new
        // level.
        iDungeonLevel++;
        BattleMgr.DungeonStart(iDungeonLevel);
    }
}
