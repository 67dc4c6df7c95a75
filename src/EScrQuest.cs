/*
 * Shows one quest row: its condition, progress bar, reward count and a claim button, all rebuilt
 * from DataHandler by SetData for the item id. iType picks daily or repeat data and decides which
 * QuestMgr method the claim button calls. RefreshCellView calls SetData again with the stored id,
 * so a refreshed row always shows current progress.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EnhancedUI.EnhancedScroller;
using TorbeLor;

// a row of QuestMgr's lists: iType 0 daily, 1 repeat
public class EScrQuest : EScrCell
{
    TextMeshProUGUI txtCond;
    TextMeshProUGUI txtClearRate;
    TextMeshProUGUI txtGoodsCnt;
    Slider sldClearRate;
    Button btnGet;

    public override void InitCell()
    {
        Transform trf = transform;

        txtCond = trf.Find("txtCond").GetComponent<TextMeshProUGUI>();
        sldClearRate = trf.Find("sldClearRate").GetComponent<Slider>();
        txtClearRate = sldClearRate.transform.Find("txtValue").GetComponent<TextMeshProUGUI>();
        txtGoodsCnt = trf.Find("txtCnt").GetComponent<TextMeshProUGUI>();
        btnGet = trf.Find("btnGet").GetComponent<Button>();
        Localize();
    }

    public override void Localize()
    {
        btnGet.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_get");
    }

    public override void SetData(int itemid)
    {
        itemID = itemid;
        dQuest quest = iType == 0 ? DataHandler.GetDailyQuest(itemid) : DataHandler.GetRepeatQuest(itemid);
        nAchivement currAchv = new nAchivement(quest, iType == 0 ? eContentType.DailyQuest : eContentType.RepeatQuest);

        txtCond.text = FormatString.TextCondition(quest.condType, quest.condValue);
        txtClearRate.text = FormatString.TextConditionRate(currAchv);
        // Float division gives the fill: 3 of 10 gives 0.3.
        sldClearRate.value = (float)DataHandler.GetAchievementValue(currAchv) / currAchv.condValue;
        // Only the first reward's count is shown.
        txtGoodsCnt.text = quest.rewards[0].rewardCount.ToString();
        // Claimable when isClearAchievements is above zero and, for a daily quest, the quest is
        // not yet marked COMP; repeat quests skip the second check.
        btnGet.interactable = DataHandler.isClearAchievements(currAchv, 0) > 0 && (iType != 0 || DataHandler.GetDailyQuestPlay(itemid).cond != (int)eAchvCond.COMP);
    }

    public override void RefreshCellView()
    {
        SetData(itemID);
    }

    public void BtnGet()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        if (iType == 0)
            QuestMgr.SSClearDailyQuest(itemID);
        else
            QuestMgr.SSClearRepeatQuest(itemID, DataHandler.isClearAchievements(new nAchivement(DataHandler.GetRepeatQuest(itemID), eContentType.RepeatQuest), 0));
    }
}
