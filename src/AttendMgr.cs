/*
 * Shows two attendance reward tracks, a ten-day one and a daily one, and keeps each track's day
 * count and whether today's reward is taken. The first open builds the window; every open fills
 * the reward slots for the chosen track from the system table and asks the server about both
 * tracks. The reply updates the arrays and the main-screen badge, and redraws the slots if the
 * window is showing. A daily claim made elsewhere can mark the daily track as taken without asking
 * the server. All state lives in the instance registered in Awake, reached through static
 * wrappers.
 */
using UnityEngine;
using TMPro;
using TorbeLor;
using IVServerFormat;

public class AttendMgr : MonoBehaviour
{
    private static AttendMgr curMgr;

    // attend types: index of DataHandler.GetSysAttend(), the server's attendType is index + 1
    private const int I_AttendTen = 0;
    private const int I_AttendDaily = 1;
    private const int I_AttendTypeCnt = 2;

    private static readonly string[] StrTabKeys = new string[] { "attend_ten", "attend_daily" };

    [SerializeField] private Canvas canvasUI;
    [SerializeField] private GameObject goMainBadge;

    private bool bInitNeed = true;
    private TextMeshProUGUI txtT;
    private ButtonIV[] btnTabs;
    private GoodsAttendItem[] attendItems;

    private int iAttendType = I_AttendDaily;
    // days taken so far and whether today's is taken, for each type
    private int[] iDays = new int[I_AttendTypeCnt];
    /// <summary>
    /// Both tracks start as taken, so no badge shows before the first server reply.
    /// </summary>
    private bool[] bChecks = new bool[] { true, true };

    nIdCnts SVAttendRequest = new nIdCnts();

    void Awake()
    {
        curMgr = this;
    }

    /// <summary>
    /// Runs once, on the first open; labels are set by tab order, so there can be no more tabs than
    /// StrTabKeys entries.
    /// </summary>
    private void Init()
    {
        bInitNeed = false;

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("attend_title");

        btnTabs = canvasUI.transform.Find("tabWrapTop").GetComponentsInChildren<ButtonIV>(true);
        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText(StrTabKeys[i]);
        }

        attendItems = canvasUI.transform.Find("items").GetComponentsInChildren<GoodsAttendItem>(true);
    }

    /// <summary>
    /// Falls back to the daily type when no instance is registered.
    /// </summary>
    public static int GetAttendType()
    {
        if (curMgr != null)
        {
            return curMgr.iAttendType;
        }
        return I_AttendDaily;
    }

    public static void SMoveAttend(eEventMoveType content)
    {
        if (curMgr != null)
        {
            // Every move type other than Attend10 opens the daily track.
            curMgr.OpenAttend(content == eEventMoveType.Attend10 ? I_AttendTen : I_AttendDaily);
        }
    }

    private void OpenAttend(int itype)
    {
        if (bInitNeed) Init();

        iAttendType = itype;
        canvasUI.enabled = true;
        GameUIMgr.SCloseMenu();
        for (int i = 0; i < btnTabs.Length; i++)
        {
            // Only the shown track's tab is disabled; the other stays clickable.
            btnTabs[i].interactable = i != itype;
        }
        SetItems();
        SvAttendCheck();
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    private void SetItems()
    {
        dSysAttendDay[] days = DataHandler.GetSysAttend()[iAttendType].rewards;
        for (int i = 0; i < attendItems.Length; i++)
        {
            // Slots past the table's day count are hidden: 7 days and 10 slots hides slots 7 to 9.
            bool bon = i < days.Length;
            attendItems[i].gameObject.SetActive(bon);
            if (!bon)
            {
                continue;
            }

            nReward[] rewards = days[i].rewards;
            attendItems[i].SetDay(i + 1);
            // The first reward is read without a length check, so each day in the table needs at
            // least one reward.
            attendItems[i].SetGoods(rewards[0].rewardType, rewards[0].rewardId, rewards[0].rewardCount);
            if (rewards.Length > 1)
            {
                attendItems[i].SetSecendGoods(rewards[1].rewardType, rewards[1].rewardId, rewards[1].rewardCount);
            }
            // Each slot gets the "not yet taken" flag and the track's day count, and sets its own
            // icon from them.
            attendItems[i].SetIconWithDay(!bChecks[iAttendType], iDays[iAttendType]);
        }
    }

    // new day (and the window opened): ask the server where each attendance stands
    public static void AttendReckeck()
    {
        if (curMgr != null)
        {
            curMgr.SvAttendCheck();
        }
    }

    private void SvAttendCheck()
    {
        // One request asks about both tracks, by server types 1 and 2.
        SVAttendRequest = new nIdCnts(new int[] { I_AttendTen + 1, I_AttendDaily + 1 });
        SvConnectManager.Instance.RequestSvPost(false, 0, UrlApi.GetUrl("attend/check"), typeof(AttendCheckReturn),
                                                    AAttendCheckSucc, AAttendCheckFail, SVAttendRequest, false, true, -1);
    }

    void AAttendCheckSucc(object result, object request)
    {
        AttendCheckReturn rtn = result as AttendCheckReturn;
        if (rtn == null || rtn.playAttend == null)
        {
            AAttendCheckFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        for (int i = 0; i < rtn.playAttend.Length; i++)
        {
            // Turns the server type back into a local index; types outside 0 and 1 are skipped, so
            // unexpected entries can't index past the arrays.
            int itype = rtn.playAttend[i].attendType - 1;
            if (itype >= 0 && itype < I_AttendTypeCnt)
            {
                iDays[itype] = rtn.playAttend[i].day;
                bChecks[itype] = rtn.playAttend[i].isCheck;
            }
        }

        SetBadge();
        // attendItems is null before Init, so the slots are redrawn only after Init and while the
        // window is showing.
        if (!bInitNeed && canvasUI.enabled)
        {
            SetItems();
        }
    }

    void AAttendCheckFail(SvError error, object request)
    {
    }

    private void SetBadge()
    {
        // The badge is on while either track still has today's reward to take.
        goMainBadge.SetActive(!bChecks[I_AttendTen] || !bChecks[I_AttendDaily]);
    }

    // the daily attend of the day is taken
    public static void noAlarm()
    {
        // Works once per day: when today's reward is already taken, nothing changes. Day 3 untaken
        // becomes day 4 taken.
        if (curMgr != null && !curMgr.bChecks[I_AttendDaily])
        {
            curMgr.bChecks[I_AttendDaily] = true;
            curMgr.iDays[I_AttendDaily]++;
            curMgr.SetBadge();
        }
    }
}
