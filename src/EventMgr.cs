/*
 * Runs an event screen: a main-menu badge, a daily hot-time countdown label, ticket trading and
 * grow-quest claims posted to the server. One live instance is kept in a static field, and every
 * static entry point does nothing while that field is null. Both server posts hold the CoverCamera
 * first and release it in both the success and the failure callback. A reply that fails the null
 * checks is passed to the failure callback, so the hold is still released. When
 * DataHandler.IsNeedDataSave is set, button clicks go to SingleMgr save calls instead of posting.
 */
using System;
using UnityEngine;
using TMPro;
using TorbeLor;
using IVServerFormat;

public class EventMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. The static wrappers check it for null and otherwise forward to this instance.
    /// </summary>
    private static EventMgr curMgr;

    // trade event: tickets are traded I_TradeCost at a time
    private const int I_TradeCost = 10;
    // hot time: every day from I_HotTimeStart to I_HotTimeEnd o'clock
    private const int I_HotTimeStart = 19;
    /// <summary>
    /// The window is start-inclusive and end-exclusive (19:00 up to but not including 22:00), as
    /// RefreshHotTime compares it.
    /// </summary>
    private const int I_HotTimeEnd = 22;

    [SerializeField] private GameObject goMainBadge;
    [SerializeField] private TextMeshProUGUI txtHotTime;

    /// <summary>
    /// Raised by HotTimeTimerSet on a new day and cleared by AttendTenBadgeOff. It is one of the
    /// two inputs to the badge.
    /// </summary>
    private bool bAttendTenBadge = false;
    private bool bHotTime = false;
    /// <summary>
    /// These hold the current day's window. They stay at MinValue until SetHotTimeDay runs in
    /// Start. CheckHotTimeOnOff compares dtHotStart.Date with today to detect a day change.
    /// </summary>
    private DateTime dtHotStart = DateTime.MinValue;
    private DateTime dtHotEnd = DateTime.MinValue;

    /// <summary>
    /// Request payloads are kept as fields and replaced on each post.
    /// </summary>
    nIdCnt SVTradeRequest = new nIdCnt();
    nIdLv SVGrowQuestRequest = new nIdLv();

    void Awake()
    {
        curMgr = this;
    }

    void Start()
    {
        // The window must be set before the refresh; with both bounds still at MinValue the label
        // would count toward a day-one time.
        SetHotTimeDay(TimeUtils.Now());
        RefreshHotTime();
    }

    #region Badge
    public static void SBadgeCheck()
    {
        if (curMgr != null)
        {
            curMgr.BadgeCheck();
        }
    }

    private bool CanTrade()
    {
        // Trading needs an active trade event (nonzero id) and at least one full batch of tickets.
        // For example, 9 tickets gives false and 10 gives true.
        return DataHandler.GetSysEventTrade().id != 0 && DataHandler.GetPlayEventTrade().item >= I_TradeCost;
    }

    private void BadgeCheck()
    {
        // The badge shows if either the ten-day attend is pending or a trade is possible.
        goMainBadge.SetActive(bAttendTenBadge || CanTrade());
    }

    // the ten days attend of the day is taken
    public static void AttendTenBadgeOff()
    {
        if (curMgr != null)
        {
            curMgr.bAttendTenBadge = false;
            curMgr.BadgeCheck();
        }
    }
    #endregion

    #region HotTime
    // new day: the hot time of the day
    public static void HotTimeTimerSet()
    {
        if (curMgr != null)
        {
            // The order matters: the window is reset for the new day, the attend flag is raised,
            // the label is refreshed, and then the badge is recomputed so it sees the raised flag.
            curMgr.SetHotTimeDay(TimeUtils.Now());
            curMgr.bAttendTenBadge = true;
            curMgr.RefreshHotTime();
            curMgr.BadgeCheck();
        }
    }

    public static void CheckHotTimeOnOff()
    {
        if (curMgr != null)
        {
            // The window is re-derived only when the date changes. A call at 23:00 on the same day
            // keeps today's bounds and lands in the next-day branch of RefreshHotTime.
            if (curMgr.dtHotStart.Date != TimeUtils.Now().Date)
            {
                curMgr.SetHotTimeDay(TimeUtils.Now());
            }
            curMgr.RefreshHotTime();
        }
    }

    private void SetHotTimeDay(DateTime dtday)
    {
        // Date drops the time of day first, so any moment of a day gives 19:00 and 22:00 of that
        // same day.
        dtHotStart = dtday.Date.AddHours(I_HotTimeStart);
        dtHotEnd = dtday.Date.AddHours(I_HotTimeEnd);
    }

    private void RefreshHotTime()
    {
        DateTime dtnow = TimeUtils.Now();
        bHotTime = dtnow >= dtHotStart && dtnow < dtHotEnd;
        if (bHotTime)
        {
            // Inside the window, the label counts down to its end.
            txtHotTime.text = FormatString.StringFormat(LocalizationText.GetText("hottime_on"), FormatString.TextLeftTimeDH(dtHotEnd));
        }
        else if (dtnow < dtHotStart)
        {
            // Before the window, the label counts to today's start.
            txtHotTime.text = FormatString.StringFormat(LocalizationText.GetText("hottime_off"), FormatString.TextLeftTimeDH(dtHotStart));
        }
        else
        {
            // After 22:00, the label counts to tomorrow's start. For example, at 23:00 the target
            // is 19:00 the next day, 20 hours away.
            txtHotTime.text = FormatString.StringFormat(LocalizationText.GetText("hottime_off"), FormatString.TextLeftTimeDH(dtHotStart.AddDays(1)));
        }
    }
    #endregion

    #region Trade
    public void OnClickTrade()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        if (DataHandler.IsNeedDataSave) SingleMgr.SaveDataEventTradeConsume();
        else SVTradeTry();
    }

    public static void SSVTradeTry()
    {
        if (curMgr != null)
        {
            curMgr.SVTradeTry();
        }
    }

    private void SVTradeTry()
    {
        // The check is repeated here because SSVTradeTry reaches this method without going through
        // the button.
        if (!CanTrade())
        {
            return;
        }

        CoverCamera.Hold();
        // Integer division rounds down to whole batches. For example, 37 tickets gives 37 / 10 *
        // 10 = 30 sent, and 7 stay.
        int icount = DataHandler.GetPlayEventTrade().item / I_TradeCost * I_TradeCost;
        SVTradeRequest = new nIdCnt(DataHandler.GetSysEventTrade().id, icount);
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("event/trade"), typeof(EventTradeReturn),
                                                    ATradeSucc, ATradeFail, SVTradeRequest, true, true, -1);
    }

    void ATradeSucc(object result, object request)
    {
        EventTradeReturn rtn = result as EventTradeReturn;
        // A missing reply or a missing trade state counts as a failure.
        if (rtn == null || rtn.playEventTrade == null)
        {
            ATradeFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        DataHandler.SetGoods(rtn.playCurrency, true);
        // The remaining ticket count is taken from the server reply, not subtracted locally.
        DataHandler.GetPlayEventTrade().item = rtn.playEventTrade.item;
        if (rtn.rewards != null && rtn.rewards.Length > 0)
        {
            GameUIMgr.SOpenPopupGoods(rtn.rewards);
        }

        // Saving and the badge recheck happen before the hold is released.
        SingleMgr.CheckSaveData(true);
        BadgeCheck();
        CoverCamera.Release();
    }

    void ATradeFail(SvError error, object request)
    {
        // Only the hold is released; no local state changes, so the tickets stay as they were.
        CoverCamera.Release();
    }
    #endregion

    #region GrowMission
    public void OnClickGrowQuest(int id)
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        if (DataHandler.IsNeedDataSave) SingleMgr.SaveDataGQuest(id);
        else ClearGrowMissionQuest(id);
    }

    public static void SClearGrowMissionQuest(int id)
    {
        if (curMgr != null)
        {
            curMgr.ClearGrowMissionQuest(id);
        }
    }

    /// <summary>
    /// Unlike the trade, this posts without a local eligibility check.
    /// </summary>
    private void ClearGrowMissionQuest(int id)
    {
        CoverCamera.Hold();
        SVGrowQuestRequest = new nIdLv(id);
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("quest/grow"), typeof(QuestGrowReturn),
                                                    AGrowQuestSucc, AGrowQuestFail, SVGrowQuestRequest, true, true, -1);
    }

    void AGrowQuestSucc(object result, object request)
    {
        QuestGrowReturn rtn = result as QuestGrowReturn;
        // Only a null reply is treated as a failure here; the other fields are used as returned.
        if (rtn == null)
        {
            AGrowQuestFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        DataHandler.SetGoods(rtn.playCurrency, true);
        if (rtn.rewards != null && rtn.rewards.Length > 0)
        {
            GameUIMgr.SOpenPopupGoods(rtn.rewards);
        }

        SingleMgr.CheckSaveData(true);
        BadgeCheck();
        CoverCamera.Release();
    }

    void AGrowQuestFail(SvError error, object request)
    {
        CoverCamera.Release();
    }
    #endregion
}
