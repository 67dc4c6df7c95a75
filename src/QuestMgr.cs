/*
 * Drives the quest panel, which has a daily tab and a repeat tab, and claims quest rewards through
 * server posts. Localize caches the panel's child components by name, so Localize(true) and then
 * Localize(false) must run before the tab, badge and refresh methods touch those references.
 * Opening the panel picks a tab, which fills a scroller with quest ids and calls refreshQuest to
 * redraw badges, buttons and progress. Each claim path holds CoverCamera, posts a request, and
 * releases it in the success or failure callback after the local data and the panel are updated.
 * Static wrappers reach the live instance through curMgr, which Awake sets.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using TorbeLor;
using IVServerFormat;
using System.Numerics;

public class QuestMgr : MonoBehaviour
{
    /// <summary>
    /// Instance set by the most recent Awake. Most static wrappers use it without a null check, so
    /// they need that Awake to have run first.
    /// </summary>
    private static QuestMgr curMgr;

    void Awake()
    {
        // Only one manager is reachable statically. A second QuestMgr would take this slot.
        curMgr = this;
    }

    [SerializeField]
    private TextMeshProUGUI txtMainT;
    /// <summary>
    /// Badge next to the main quest button. It is found in Localize(true), and SetBadge needs it to
    /// be assigned.
    /// </summary>
    private GameObject goMainBadge;

    [SerializeField]
    private Canvas canvasUi;
    
    private TextMeshProUGUI txtTitle;

    private TextMeshProUGUI txtDaily;
    private TextMeshProUGUI txtRepeat;

    private TextMeshProUGUI txtReset;

    private RectTransform rtftabWrapTop;
    private RectTransform rtfDailyQuest;
    private RectTransform rtfRepeatQuest;

    /// <summary>
    /// Top panel of the daily tab. It shows daily quest id 1, which is kept out of the daily
    /// scroller list.
    /// </summary>
    private RectTransform rtfDailyQuestLast;

    private Button btnTabDaily;
    private Button btnTabRepeat;

    private TextMeshProUGUI txtCond;
    private TextMeshProUGUI txtBtnGet;
    private TextMeshProUGUI txtClearRate;
    private TextMeshProUGUI txtGoodsCnt;

    private TextMeshProUGUI txtBtnAllGet;

    private Image imgGoodsIcon;
    private Image imgCover;
    private Slider sldClearRate;

    private Button btnGet;

    private Button btnAllget;

    private RectTransform allGetBadge;

    private RectTransform dailyTopBadge;

    private RectTransform dailyBadge;
    private RectTransform repeatBadge;

    [SerializeField]
    private EScrController EScrDailyQuest;
    [SerializeField]
    private EScrController EScrRepeatQuest;

    /// <summary>
    /// Open counter. It starts at -1, becomes 0 when the panel opens, and goes back to -1 when it
    /// closes. OpenQuest refuses once it is above 0, and CloseQuest refuses below 0.
    /// </summary>
    int iLoading = -1;
    /// <summary>
    /// -1 means the panel is closed, 0 means the daily tab and 1 means the repeat tab. refreshQuest
    /// does nothing while this is -1.
    /// </summary>
    int iSelectedTab = -1;

    /// <summary>
    /// When true, the next OpenQuest reruns Localize(false), which re-finds every panel component
    /// and resets the texts.
    /// </summary>
    bool bReLocalize = true;
    bool bReLocalizeDaily = true;
    bool bReLocalizeRepeat = true;

    /// <summary>
    /// Null-checked wrapper, so it is harmless before any QuestMgr has woken.
    /// </summary>
    public static void SLocalize(bool bmain)
    {
        if (curMgr != null)
        {
            curMgr.Localize(bmain);
        }
    }

    /// <summary>
    /// bmain true sets only the main button text, the main badge and the panel title. false looks
    /// up every other component by child name, writes the static texts and clears bReLocalize. The
    /// false branch writes txtTitle, which only the true branch assigns, so Localize(true) must
    /// come first.
    /// </summary>
    public void Localize(bool bmain)
    {
        if (bmain)
        {
            txtMainT.text = LocalizationText.GetText("quest_title");
            goMainBadge = txtMainT.transform.parent.Find("badge").gameObject;

            txtTitle = canvasUi.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
            txtTitle.text = LocalizationText.GetText("quest_title");
        }
        else
        {
            txtTitle.text = LocalizationText.GetText("quest_title");
            txtMainT.text = LocalizationText.GetText("quest_title");

            // Both tab buttons are looked up under the first child of tabWrapTop, so that
            // hierarchy order must stay fixed.
            rtftabWrapTop = canvasUi.transform.Find("tabWrapTop").GetComponent<RectTransform>();
            btnTabDaily = rtftabWrapTop.GetChild(0).Find("tabDaily").GetComponent<Button>();
            btnTabRepeat = rtftabWrapTop.GetChild(0).Find("tabRepeat").GetComponent<Button>();
            txtDaily = rtftabWrapTop.GetChild(0).Find("tabDaily").Find("txt").GetComponent<TextMeshProUGUI>();
            txtRepeat = rtftabWrapTop.GetChild(0).Find("tabRepeat").Find("txt").GetComponent<TextMeshProUGUI>();

            rtfDailyQuest = canvasUi.transform.Find("DailyQuest").GetComponent<RectTransform>();
            txtReset = rtfDailyQuest.transform.Find("txtReset").GetComponent<TextMeshProUGUI>();
            rtfRepeatQuest = canvasUi.transform.Find("RepeatQuest").GetComponent<RectTransform>();
            rtfDailyQuestLast = rtfDailyQuest.Find("DailyQuestLast").GetComponent<RectTransform>();

            dailyBadge = btnTabDaily.transform.Find("badge").GetComponent<RectTransform>();
            repeatBadge = btnTabRepeat.transform.Find("badge").GetComponent<RectTransform>();

            txtCond = rtfDailyQuestLast.Find("txtCond").GetComponent<TextMeshProUGUI>();
            btnGet = rtfDailyQuestLast.Find("btnGet").GetComponent<Button>();
            btnAllget = canvasUi.transform.Find("btnAllGet").GetComponent<Button>();
            txtBtnGet = btnGet.transform.Find("txt").GetComponent<TextMeshProUGUI>();
            txtBtnAllGet = btnAllget.transform.Find("txt").GetComponent<TextMeshProUGUI>();

            imgCover = btnGet.transform.Find("cover").GetComponent<Image>();
            imgGoodsIcon = rtfDailyQuestLast.Find("ImgIconBack").GetChild(0).GetComponent<Image>();
            txtGoodsCnt = rtfDailyQuestLast.Find("ImgIconBack").GetChild(1).GetComponent<TextMeshProUGUI>();
            sldClearRate = rtfDailyQuestLast.Find("sldClearRate").GetComponent<Slider>();
            txtClearRate = sldClearRate.transform.Find("txtValue").GetComponent<TextMeshProUGUI>();

            txtReset.text = LocalizationText.GetText("reset_day_explain");

            txtDaily.text = LocalizationText.GetText("all_daily");
            txtRepeat.text = LocalizationText.GetText("all_repeat");
            // The condition text in the top panel always describes daily quest id 1.
            txtCond.text = FormatString.TextCondition(DataHandler.GetDailyQuest(1).condType, DataHandler.GetDailyQuest(1).condValue);
            txtBtnGet.text = LocalizationText.GetText("all_get");
            txtBtnAllGet.text = LocalizationText.GetText("all_getall");

            dailyTopBadge = btnGet.transform.Find("badge").GetComponent<RectTransform>();
            allGetBadge = btnAllget.transform.Find("badge").GetComponent<RectTransform>();

            bReLocalize = false;
        }
    }

    /// <summary>
    /// Refreshes the main texts now and flags the panel for a full Localize(false) on the next
    /// open. The daily and repeat flags are set here as well.
    /// </summary>
    public static void SReLocalize()
    {
        curMgr.Localize(true);
        curMgr.bReLocalize = true;
        curMgr.bReLocalizeDaily = true;
        curMgr.bReLocalizeRepeat = true;
    }

    /// <summary>
    /// The iLoading check blocks a further open once the counter is above 0. For example, -1 goes
    /// to 0 on the first open, a second open while visible goes to 1, and a third open returns
    /// early.
    /// </summary>
    public void OpenQuest()
    {
        if (iLoading > 0)
        {
            return;
        }

        iLoading++;

        canvasUi.enabled = true;
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        if (bReLocalize)
        {
            // Component references are only cached here, so the first open must pass through this
            // call before the tabs can use them.
            Localize(false);
        }

        // CloseQuest resets the tab to -1, so a reopen after closing lands on daily. Repeat is
        // chosen only when the panel is reopened while the repeat tab is still selected.
        if (iSelectedTab <= 0)
        {
            tabDaily();
        }
        else
        {
            tabRepeat();
        }
    }

    /// <summary>
    /// Rebuilds the daily list and shows the daily page. Quest id 1 lives in the top panel, so the
    /// list holds ids 2..Count. For example, 5 daily quests give 2,3,4,5. The list assumes quest
    /// ids run 1..Count without gaps.
    /// </summary>
    public void tabDaily()
    {
        dailyList.Clear();

        rtfDailyQuest.gameObject.SetActive(true);
        rtfRepeatQuest.gameObject.SetActive(false);
        btnTabDaily.interactable = false;
        btnTabRepeat.interactable = true;
        Dictionary<int, dQuest> dailyQuests = DataHandler.GetDailyQuests();
        for (int i = 1; i < dailyQuests.Count; i++)
        {
            dailyList.Add(i+1);
        }
        // The tab must be set before refreshQuest, which branches on it and returns early while it
        // is -1.
        iSelectedTab = 0;
        EScrDailyQuest.SetType(0);
        EScrDailyQuest.LoadDatas(dailyList);
        refreshQuest();

        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
    }
    
    /// <summary>
    /// Rebuilds the repeat list with ids 1..Count, so 4 repeat quests give 1,2,3,4. It then selects
    /// tab 1 and redraws.
    /// </summary>
    public void tabRepeat()
    {
        repeatList.Clear();

        rtfRepeatQuest.gameObject.SetActive(true);
        rtfDailyQuest.gameObject.SetActive(false);
        btnTabDaily.interactable = true;
        btnTabRepeat.interactable = false;
        Dictionary<int, dQuest> repeatQuests = DataHandler.GetRepeatQuests();
        for (int i = 0; i < repeatQuests.Count; i++)
        {
            repeatList.Add(i+1);
        }
        iSelectedTab = 1;
        EScrRepeatQuest.SetType(1);
        EScrRepeatQuest.LoadDatas(repeatList);
        refreshQuest();

        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
    }

    public static bool SCloseMenu()
    {
        return curMgr.CloseMenu();
    }

    /// <summary>
    /// Returns true when the panel was open and has now been closed, and false when it was already
    /// hidden.
    /// </summary>
    bool CloseMenu()
    {
        if (canvasUi.enabled)
        {
            CloseQuest();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Undoes OpenQuest: it lowers the open counter and marks the tab as -1, so later refreshes
    /// from server callbacks skip the panel.
    /// </summary>
    public void CloseQuest() 
    {
        if (!canvasUi.enabled)
        {
            return;
        }
        if (iLoading < 0)
        {
            return;
        }
        iLoading--;
        iSelectedTab = -1;
        canvasUi.enabled = false;
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
    }


    public static void SRefreshQuest()
    {
        curMgr.refreshQuest();
    }
    /// <summary>
    /// Badges are recomputed first, then the page for the active tab is redrawn.
    /// RefreshActiveCellViews updates the visible scroller cells so they pick up the new quest
    /// state.
    /// </summary>
    public void refreshQuest()
    {
        if (iSelectedTab == -1)
        {
            return;
        }
        SetBadge();

        if (iSelectedTab == 0)
        {
            SetDailyQuestAll();
            EScrDailyQuest.scroller.RefreshActiveCellViews();
        }
        else
        {
            SetRepeatQuestAll();
            EScrRepeatQuest.scroller.RefreshActiveCellViews();
        }
    }

    /// <summary>
    /// Reports whether either tab badge is currently shown. It reflects the last SetDailyBadge or
    /// SetRepeatBadge call and needs the badges cached by Localize(false).
    /// </summary>
    public static bool setMainBadge()
    {
        if (curMgr.dailyBadge.gameObject.activeSelf)
        {
            return true;
        }
        if (curMgr.repeatBadge.gameObject.activeSelf)
        {
            return true;
        }
        return false;
    }

    public static void SSetBadge()
    {
        curMgr.SetBadge();
    }

    /// <summary>
    /// Both tab checks always run, because they are separate ifs rather than a short-circuit, so
    /// each tab badge is updated. The main badge is on when at least one tab has something to
    /// claim.
    /// </summary>
    public bool SetBadge()
    {
        bool bBadge = false;
        if (SetDailyBadge())
        {
            bBadge = true;
            goMainBadge.SetActive(true);
        }
        if (SetRepeatBadge())
        {
            bBadge = true;
            goMainBadge.SetActive(true);
        }

        if (!bBadge)
        {
            goMainBadge.SetActive(false);
        }

        return bBadge;
    }

    /// <summary>
    /// A daily quest can be claimed when isClearAchievements reports at least 1 and its play state
    /// is not COMP, meaning it is cleared but not yet collected. The scan stops at the first such
    /// quest. The null checks let this run before Localize(false) has cached the badge.
    /// </summary>
    public bool SetDailyBadge()
    {
        Dictionary<int, dQuest> dailyQuest = DataHandler.GetDailyQuests();
        for (int i = 0; i < dailyQuest.Count; i++)
        {
            if (DataHandler.isClearAchievements(new nAchivement(DataHandler.GetDailyQuest(i + 1), eContentType.DailyQuest), 0) >= 1 && DataHandler.GetDailyQuestPlay(i + 1).cond != (int)eAchvCond.COMP)
            {
                if (dailyBadge != null)
                {
                    dailyBadge.gameObject.SetActive(true);
                }
                return true;
            }
        }

        if (dailyBadge != null)
        {
            dailyBadge.gameObject.SetActive(false);
        }
        return false;
    }

    /// <summary>
    /// Repeat quests have no COMP test. Any quest whose isClearAchievements result is 1 or more
    /// counts, because that result is also the claim count sent to the server.
    /// </summary>
    public bool SetRepeatBadge()
    {
        Dictionary<int, dQuest> repeatQuest = DataHandler.GetRepeatQuests();
        for (int i = 0; i < repeatQuest.Count; i++)
        {
            if (DataHandler.isClearAchievements(new nAchivement(DataHandler.GetRepeatQuest(i + 1), eContentType.RepeatQuest), 0) >= 1)
            {
                if (repeatBadge != null)
                {
                    repeatBadge.gameObject.SetActive(true);
                }
                return true;
            }
        }

        if (repeatBadge != null)
        {
            repeatBadge.gameObject.SetActive(false);
        }
        return false;
    }

    /// <summary>
    /// Redraws the top panel for daily quest id 1, then sets the claim-all button from every daily
    /// quest. The early return happens once the first claimable quest is found.
    /// </summary>
    public void SetDailyQuestAll()
    {
        imgGoodsIcon.sprite = AddressableMgr.GetGoodsIcon(DataHandler.GetDailyQuest(1).rewards[0].rewardId);
        txtBtnGet.text = DataHandler.GetDailyQuestPlay(1).cond < (int)eAchvCond.COMP ? LocalizationText.GetText("all_get") : LocalizationText.GetText("all_comp");
        // A quest already collected (COMP) gets a fully transparent button image, since alpha is
        // 0. Otherwise the image is plain white.
        btnGet.image.color = DataHandler.GetDailyQuestPlay(1).cond < (int)eAchvCond.COMP ? new Color(1f, 1f, 1f) : new Color(0.24705882f, 0.6313726f, 0.6388889f, 0f);
        txtGoodsCnt.text = DataHandler.GetDailyQuest(1).rewards[0].rewardCount.ToString();
        nAchivement currAchv = new nAchivement(DataHandler.GetDailyQuest(1), eContentType.DailyQuest);
        // The shown count is capped at the target while the slider gets the raw ratio. For
        // example, progress 7 of 5 shows 5 of 5, and 7/5 = 1.4 is clamped by the Slider to its
        // range. The float cast keeps the division from truncating.
        txtClearRate.text = FormatString.TextCntPer(((int)(DataHandler.GetAchievementValue(currAchv) >= currAchv.condValue ? currAchv.condValue : DataHandler.GetAchievementValue(currAchv))).ToString(), currAchv.condValue.ToString());
        sldClearRate.value = (float)DataHandler.GetAchievementValue(currAchv) / currAchv.condValue;
        // The button is clickable only when the quest is cleared and not yet collected. The top
        // badge mirrors that state.
        btnGet.interactable = DataHandler.isClearAchievements(currAchv, 0) > 0 ? !(DataHandler.GetDailyQuestPlay(1).cond >= (int)eAchvCond.COMP) : false;
        dailyTopBadge.gameObject.SetActive(btnGet.interactable);

        // The grey cover hides the claim button until the quest is cleared, and the button text
        // turns grey while the cover is visible.
        imgCover.gameObject.SetActive(DataHandler.isClearAchievements(currAchv, 0) > 0 ? false : true);
        txtBtnGet.color = imgCover.gameObject.activeSelf ? new Color(0.5882353f, 0.5882353f, 0.5882353f) : Global.CLR_White;

        bReLocalizeDaily = false;

        Dictionary<int, dQuest> dailyQuest = DataHandler.GetDailyQuests();
        for (int i = 0; i < dailyQuest.Count; i++)
        {
            if (DataHandler.isClearAchievements(new nAchivement(DataHandler.GetDailyQuest(i + 1), eContentType.DailyQuest), 0) >= 1 && DataHandler.GetDailyQuestPlay(i + 1).cond != (int)eAchvCond.COMP)
            {
                btnAllget.interactable = true;
                if (allGetBadge != null)
                {
                    allGetBadge.gameObject.SetActive(true);
                }
                return;
            }
        }

        btnAllget.interactable = false;
        if (allGetBadge != null)
        {
            allGetBadge.gameObject.SetActive(false);
        }
    }

    public void SetRepeatQuestAll()
    {
        Dictionary<int, dQuest> repeatQuest = DataHandler.GetRepeatQuests();
        for (int i = 0; i < repeatQuest.Count; i++)
        {
            if (DataHandler.isClearAchievements(new nAchivement(DataHandler.GetRepeatQuest(i + 1), eContentType.RepeatQuest), 0) >= 1)
            {
                btnAllget.interactable = true;
                if (allGetBadge != null)
                {
                    allGetBadge.gameObject.SetActive(true);
                }
                return;
            }
        }

        btnAllget.interactable = false;
        if (allGetBadge != null)
        {
            allGetBadge.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Index 0 opens the daily tab. Any other value opens the repeat tab.
    /// </summary>
    public void btnTab(int idx)
    {
        if (idx == 0)
        {
            tabDaily();
        }
        else
        {
            tabRepeat();
        }
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
    }
    /// <summary>
    /// Any tab other than 0 takes the repeat path, including -1.
    /// </summary>
    public void btnClearAll()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        if (iSelectedTab == 0)
        {
            ClearDailyQuestAll();
        }
        else
        {
            ClearRepeatQuestAll();
        }
    }

    /// <summary>
    /// Claims daily quest id 1 from the top panel.
    /// </summary>
    public void btnDailylast()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        ClearDailyQuest(1);
    }

    /// <summary>
    /// When DataHandler.IsNeedDataSave is set, the claim goes through SingleMgr.SaveDataDQuest.
    /// Otherwise it is posted to the server right away.
    /// </summary>
    public static void SSClearDailyQuest(int id)
    {
        if (DataHandler.IsNeedDataSave) SingleMgr.SaveDataDQuest(id);
        else SClearDailyQuest(id);
    }
    public static void SClearDailyQuest(int id)
    {
        curMgr.ClearDailyQuest(id);
    }
    /// <summary>
    /// Holds the cover before posting. The daily success and failure callbacks both release it.
    /// </summary>
    public void ClearDailyQuest(int id)
    {
        CoverCamera.Hold();
        SVQuestRequest = new nIdLv(id);
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("quest/daily"), typeof(QuestDailyReturn),
                                                    AQuestDailyClearSucc, AQuestDailyClearFail, SVQuestRequest, true, true, -1);
    }
    /// <summary>
    /// Same routing as SSClearDailyQuest, carrying the claim count for a repeat quest.
    /// </summary>
    public static void SSClearRepeatQuest(int id, int cnt)
    {
        if (DataHandler.IsNeedDataSave) SingleMgr.SaveDataRQuest(id, cnt);
        else SClearRepeatQuest(id, cnt);
    }
    public static void SClearRepeatQuest(int id, int icnt)
    {
        curMgr.ClearRepeatQuest(id, icnt);
    }
    /// <summary>
    /// The request object stays in a field while the post is in flight. Both repeat callbacks
    /// release the hold.
    /// </summary>
    public void ClearRepeatQuest(int id, int icnt)
    {
        CoverCamera.Hold();
        SVQuestRequestCnt = new nIdCnt(id, icnt);
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("quest/repeat"), typeof(QuestRepeatReturn),
                                                    AQuestRepeatClearSucc, AQuestRepeatClearFail, SVQuestRequestCnt, true, true, -1);
    }

    /// <summary>
    /// The first pass counts the claimable daily quests so the id array can be sized. The second
    /// pass fills it with the same condition.
    /// </summary>
    public void ClearDailyQuestAll()
    {
        int dailyQuestCount = 0;
        for (int i = 0; i < DataHandler.GetDailyQuests().Count; i++)
        {
            if (DataHandler.isClearAchievements(new nAchivement(DataHandler.GetDailyQuest(i + 1), eContentType.DailyQuest), 0) >= 1 && DataHandler.GetDailyQuestPlay(i + 1).cond != (int)eAchvCond.COMP)
            {
                dailyQuestCount++;
            }
        }

        CoverCamera.Hold();
        int[] idList = new int[dailyQuestCount];
        int idxWork = 0;
        for (int i = 0; i < DataHandler.GetDailyQuests().Count; i++)
        {
            if (DataHandler.isClearAchievements(new nAchivement(DataHandler.GetDailyQuest(i + 1), eContentType.DailyQuest), 0) >= 1 && DataHandler.GetDailyQuestPlay(i + 1).cond != (int)eAchvCond.COMP)
            {
                idList[idxWork] = DataHandler.GetDailyQuest(i + 1).id;
                idxWork++;
            }
        }

        SVQuestRequests = new nIdCnts(idList);
        // With nothing to claim, no request is sent. The cover is released here because no
        // callback will release it.
        if (idxWork != 0)
        {
            SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("quest/dailyall"), typeof(QuestDailyAllReturn),
                                                        AQuestDailyClearAllSucc, AQuestDailyClearAllFail, SVQuestRequests, true, true, -1);
        }
        else
        {
            CoverCamera.Release();
        }
    }

    /// <summary>
    /// Two passes as in the daily version. Each repeat quest's isClearAchievements result becomes
    /// its claim count. For example, results 0,2,1 for quests 1..3 give ids [2nd, 3rd] and counts
    /// [2,1]. The request is posted even when both arrays are empty.
    /// </summary>
    public void ClearRepeatQuestAll()
    {
        int repeatQuestCount = 0;
        for (int i = 0; i < DataHandler.GetRepeatQuests().Count; i++)
        {
            if (DataHandler.isClearAchievements(new nAchivement(DataHandler.GetRepeatQuest(i + 1), eContentType.RepeatQuest), 0) >= 1)
            {
                repeatQuestCount++;
            }
        }

        CoverCamera.Hold();
        int[] idList = new int[repeatQuestCount];
        int[] countList = new int[repeatQuestCount];
        int idxWork = 0;
        for (int i = 0; i < DataHandler.GetRepeatQuests().Count; i++)
        {
            nAchivement currAchv = new nAchivement(DataHandler.GetRepeatQuest(i + 1), eContentType.RepeatQuest);
            if (DataHandler.isClearAchievements(currAchv, 0) >= 1)
            {
                idList[idxWork] = DataHandler.GetRepeatQuest(i + 1).id;
                countList[idxWork] = DataHandler.isClearAchievements(currAchv, 0);
                idxWork++;
            }
        }

        SVQuestRequests = new nIdCnts(idList, countList);
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("quest/repeatall"), typeof(QuestRepeatAllReturn),
                                                    AQuestRepeatClearAllSucc, AQuestRepeatClearAllFail, SVQuestRequests, true, true, -1);
    }

    /// <summary>
    /// Id lists reused by the scrollers. They are cleared on every tab switch.
    /// </summary>
    EnhancedUI.SmallList<int> dailyList = new EnhancedUI.SmallList<int>();
    EnhancedUI.SmallList<int> repeatList = new EnhancedUI.SmallList<int>();
    nIdCnt SVQuestRequestCnt = new nIdCnt();
    nIdLv SVQuestRequest = new nIdLv();
    nIdCnts SVQuestRequests = new nIdCnts();
    /// <summary>
    /// A null or wrong-typed result is routed to the failure callback, which only releases the
    /// cover.
    /// </summary>
    void AQuestDailyClearSucc(object result, object request)
    {
        QuestDailyReturn save = result as QuestDailyReturn;
        if (save == null)
        {
            AQuestDailyClearFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        DataHandler.SetDailyQuestPlay(save.playQuestDaily);
        DataHandler.AddRecord(eCondition.DailyQuestClear, 1);
        // The diamond gain must be taken before SetGoods overwrites the local currency. For
        // example, 150 on the server against 100 locally gives a popup of 50.
        int iAdd = save.playCurrency.diaFree - DataHandler.Goods.diaFree;
        nGoods[] PopupGoods = new nGoods[1] {
            new nGoods()
            {
                propertyType = (int)ePropertyType.DIAMOND,
                propertyId = 3,
                propertyCount = iAdd,
            }
        };
        DataHandler.SetGoods(save.playCurrency, true);
        GameUIMgr.SOpenPopupGoods(PopupGoods);

        // Local save and panel redraw come before the release, so the refreshed panel is in place
        // when input is unblocked.
        SingleMgr.CheckSaveData(true);
        refreshQuest();
        CoverCamera.Release();
    }
    void AQuestDailyClearFail(SvError error, object request)
    {
        CoverCamera.Release();
    }
    /// <summary>
    /// Daily claim-all result. The diamond gain is the server's free diamonds minus the local
    /// value, computed before SetGoods. The daily record is set to the number of returned quests in
    /// COMP state, instead of being incremented.
    /// </summary>
    void AQuestDailyClearAllSucc(object result, object request)
    {
        QuestDailyAllReturn save = result as QuestDailyAllReturn;
        if (save == null)
        {
            AQuestDailyClearAllFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }
        int iAdd = save.playCurrency.diaFree - DataHandler.Goods.diaFree;
        int todayQuestDailyClearCnt = 0;
        // Counts every quest the server reports as COMP, including those collected earlier the
        // same day. For example, 3 of 5 entries at COMP store 3.
        for (int i = 0; i < save.playQuestDaily.Length; i++)
        {
            if (save.playQuestDaily[i].cond == (int)eAchvCond.COMP)
            {
                todayQuestDailyClearCnt++;
            }
        }

        DataHandler.GetDailyRecord().clearDailyQuest = todayQuestDailyClearCnt;

        DataHandler.SetGoods(save.playCurrency, true);
        DataHandler.SetDailyQuestAllPlay(save.playQuestDaily);
        nGoods[] PopupGoods = new nGoods[1] {
            new nGoods()
            {
                propertyType = (int)ePropertyType.DIAMOND,
                propertyId = 3,
                propertyCount = iAdd,
            }
        };

        GameUIMgr.SOpenPopupGoods(PopupGoods);

        SingleMgr.CheckSaveData(true);
        refreshQuest();
        CoverCamera.Release();
    }
    void AQuestDailyClearAllFail(SvError error, object request)
    {
        CoverCamera.Release();
    }
    /// <summary>
    /// Single repeat claim result. The diamond gain is read before SetGoods replaces the local
    /// currency, then the repeat play state is stored.
    /// </summary>
    void AQuestRepeatClearSucc(object result, object request)
    {
        QuestRepeatReturn save = result as QuestRepeatReturn;
        if (save == null)
        {
            AQuestRepeatClearFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        int iAdd = save.playCurrency.diaFree - DataHandler.Goods.diaFree;
        DataHandler.SetGoods(save.playCurrency, true);
        DataHandler.SetRepeatQuestPlay(save.playQuestRepeat);

        nGoods[] PopupGoods = new nGoods[1] {
            new nGoods()
            {
                propertyType = (int)ePropertyType.DIAMOND,
                propertyId = 3,
                propertyCount = iAdd,
            }
        };
        GameUIMgr.SOpenPopupGoods(PopupGoods);

        SingleMgr.CheckSaveData(true);
        refreshQuest();
        CoverCamera.Release();
    }
    void AQuestRepeatClearFail(SvError error, object request)
    {
        CoverCamera.Release();
    }
    /// <summary>
    /// Uses an `is` test on result, so a null or wrong type goes to the failure path before save is
    /// used.
    /// </summary>
    void AQuestRepeatClearAllSucc(object result, object request)
    {
        QuestRepeatAllReturn save = result as QuestRepeatAllReturn;
        if (!(result is QuestRepeatAllReturn))
        {
            AQuestRepeatClearAllFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }
        // Same order as the other callbacks: the gain is computed first, then currency and repeat
        // states are replaced, then the popup, the save and the redraw follow.
        int iAdd = save.playCurrency.diaFree - DataHandler.Goods.diaFree;
        DataHandler.SetGoods(save.playCurrency, true);
        DataHandler.SetRepeatQuestAllPlay(save.playQuestRepeat);

        nGoods[] PopupGoods = new nGoods[1] {
            new nGoods()
            {
                propertyType = (int)ePropertyType.DIAMOND,
                propertyId = 3,
                propertyCount = iAdd,
            }
        };
        GameUIMgr.SOpenPopupGoods(PopupGoods);

        SingleMgr.CheckSaveData(true);
        refreshQuest();
        CoverCamera.Release();
    }
    /// <summary>
    /// Every failure callback only releases the cover. Local data and the panel stay as they were.
    /// </summary>
    void AQuestRepeatClearAllFail(SvError error, object request)
    {        
        CoverCamera.Release();
    }
}
