/*
 * Cell for one difficulty level of a dungeon, with itemID as the level number. SetData writes the
 * level and recommended power text for the current dungeon kind and works out the highest
 * reachable level, awakenLv. Levels up to awakenLv are unlocked, and the level equal to awakenLv
 * gets a challenge button instead of a clear stamp. The level chosen in EnhanceMgr is highlighted.
 * OnBtnGoDungeon checks battle state before applying presets and setting the dungeon level.
 */
using TMPro;
using UnityEngine;

public class EscrAwakenItem : EScrCell
{
    GameObject unlockSet;
    GameObject lockSet;
    GameObject clearStamp;
    GameObject btnTry;
    GameObject imgHighlight;

    TextMeshProUGUI txtLevel;
    TextMeshProUGUI txtCur;
    TextMeshProUGUI txtEnter;
    TextMeshProUGUI txtUnlockCondition;

    public override void InitCell()
    {
        unlockSet = transform.Find("Unlock").gameObject;
        lockSet = transform.Find("Lock").gameObject;
        clearStamp = unlockSet.transform.Find("Clear").gameObject;
        btnTry = unlockSet.transform.Find("btnChallenge").gameObject;
        txtEnter = btnTry.transform.Find("txtEnter").GetComponent<TextMeshProUGUI>();
        txtEnter.text = LocalizationText.GetText("all_enter");
        imgHighlight = unlockSet.transform.Find("imgCurrent").gameObject;
        txtLevel = unlockSet.transform.Find("txtLevel").GetComponent<TextMeshProUGUI>();
        txtCur = unlockSet.transform.Find("txtCur").GetComponent<TextMeshProUGUI>();
        txtUnlockCondition = lockSet.transform.Find("UnlockCondition").GetComponent<TextMeshProUGUI>();
    }

    public override void SetData(int itemid)
    {
        itemID = itemid;

        // Default look: a clear stamp and no challenge button. This stays for unlocked levels
        // below awakenLv.
        clearStamp.SetActive(true);
        btnTry.SetActive(false);

        int awakenLv = DataHandler.PlayDgAwaken.lv;

        if (DungeonMgr.GetDungeonKind() == DungeonMgr.DungeonKind.AwakenDG)
        {
            txtLevel.text = FormatString.StringFormat(LocalizationText.GetText("dg_diff"), itemID);
            // diffs is zero-based, so level itemID reads diffs[itemID - 1], and level 1 reads
            // diffs[0].
            txtCur.text = FormatString.StringFormat(LocalizationText.GetText("recommand_battlepower"),
                FormatString.BigIntString1(DataHandler.CalcBattlePower(
                DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind()).diffs[(itemID) - 1].monAtk,
                DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind()).diffs[(itemID) - 1].monHp)));
            txtUnlockCondition.text = LocalizationText.GetText("awaken_unlock_dungeon");
            awakenLv = DataHandler.PlayDgAwaken.lv;
        }
        else if (DungeonMgr.GetDungeonKind() == DungeonMgr.DungeonKind.GuardianDG)
        {
            txtLevel.text = FormatString.StringFormat(LocalizationText.GetText("dg_diff"), itemID);
            txtCur.text = FormatString.StringFormat(LocalizationText.GetText("recommand_battlepower"),
                FormatString.BigIntString1(DataHandler.CalcBattlePower(
                DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind()).diffs[(itemID) - 1].monAtk,
                DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind()).diffs[(itemID) - 1].monHp)));
            txtUnlockCondition.text = FormatString.StringFormat(LocalizationText.GetText("guardian_awaken_lock"), (itemID)-1);
            // For guardians, awakenLv starts one below the guardian's dungeon level. It then gains
            // exp / maxExp by integer division, adding 1 once exp fills the current level.
            // Example: dungeon lv 3 with exp 50 of 100 gives 2, and with exp 100 of 100 gives 3.
            awakenLv = DataHandler.PlayDgGuardian[GuardianMgr.GetGuardianId()].lv - 1;

            if (DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()) != null)
            {
                awakenLv += DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()).exp / DataHandler.GetSysGuardian(GuardianMgr.GetGuardianId()).levels[DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()).lv - 1].maxExp;
            }
            // Clamped so level 1 is always unlocked. For example, dungeon lv 1 without full exp
            // gives 0, which is raised to 1.
            if(awakenLv <= 0)
            {
                awakenLv =  1;
            }
        }
        else
        {
            txtLevel.text = FormatString.StringFormat(LocalizationText.GetText("dg_diff"), itemID);
            // Other dungeon kinds show itemID times 100 as the recommended value, so level 5 shows
            // 500.
            txtCur.text = FormatString.StringFormat(LocalizationText.GetText("recommand_battlepower"), (itemID) * 100);
            txtUnlockCondition.text = LocalizationText.GetText("awaken_unlock_dungeon");
            awakenLv = DataHandler.PlayDgAwaken.lv;
        }

        if (itemID <= awakenLv)
        {
            unlockSet.SetActive(true);
            lockSet.SetActive(false);
        }
        else
        {
            unlockSet.SetActive(false);
            lockSet.SetActive(true);
        }

        // Only the reachable level swaps its stamp for the challenge button.
        if (itemID == awakenLv)
        {
            clearStamp.SetActive(false);
            btnTry.SetActive(true);

            // In the guardian dungeon, the button stays only if the guardian has no play data or
            // its exp has filled the current level. Otherwise the stamp comes back.
            if (DungeonMgr.GetDungeonKind() == DungeonMgr.DungeonKind.GuardianDG)
            {
                clearStamp.SetActive(true);
                btnTry.SetActive(false);

                if (DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()) != null
                    && DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()).exp / DataHandler.GetSysGuardian(GuardianMgr.GetGuardianId()).levels[DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()).lv - 1].maxExp >= 1)
                {
                    clearStamp.SetActive(false);
                    btnTry.SetActive(true);
                }
                else if (DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()) == null)
                {
                    clearStamp.SetActive(false);
                    btnTry.SetActive(true);
                }
                
            }
        }

        // The highlight and yellow level text follow EnhanceMgr's selected level, not awakenLv.
        if (itemID == EnhanceMgr.GetSelected())
        {
            imgHighlight.SetActive(true);
            txtLevel.color = Global.CLR_TextYellow;
        }
        else
        {
            imgHighlight.SetActive(false);
            txtLevel.color = new Color(1f, 1f, 1f);
        }
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        SetData(itemID);
    }

    public void OnBtnSelect()
    {
        EnhanceMgr.SetSelected(itemID);
    }

    public void OnBtnGoDungeon()
    {
        // During a Stage battle outside the guardian dungeon, the kind is switched to AwakenDG
        // before the checks below. The switch still happens when the interrupt check returns
        // early.
        if (DungeonMgr.GetDungeonKind() != DungeonMgr.DungeonKind.GuardianDG && BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage)
            DungeonMgr.SetDungeonKind(DungeonMgr.DungeonKind.AwakenDG);

        // Only a Stage battle may switch dungeons. Otherwise a toast is shown and nothing else
        // happens.
        if (BattleMgr.GetBattleType() != BattleMgr.BattleType.Stage)
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("donot_changedg"), 2, 1);
            return;
        }

        if (BattleMgr.doNotInterupt == true)
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("donot_interupt"), 2, 1);
            return;
        }

        // No level is set while auto reroll is on. Presets are applied before the dungeon level is
        // set.
        if (EnhanceMgr.GetAutoReroll() == false && BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage)
        {
            DungeonMgr.SPresetSetting(itemID);
            DungeonMgr.SetDungeonLevel(itemID);
            SoundMgr.PlaySfx(SoundName.BtnPress);
        }   
    }

    public void UpdateCell()
    {
    }
}
