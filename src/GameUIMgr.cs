/*
 * Drives the game's screen UI through static S-prefixed calls that set player labels, switch the
 * main, left and right canvases, fade a black cover, keep a rolling test log and open popups.
 * Every static call does nothing until an instance has run Awake and stored itself. Localize must
 * run before any popup call, because it finds the popup objects by child path, fills their fixed
 * labels and caches their text fields and goods slots. Most popups are forwarded to the PopupSet
 * on the popup canvas, while the goods, offline and help popups are driven here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using TorbeLor;

public class GameUIMgr : MonoBehaviour
{
    /// <summary>
    /// The latest instance to run Awake; the static calls act on it, and a later instance replaces
    /// an earlier one.
    /// </summary>
    private static GameUIMgr curMgr;

    /// <summary>
    /// The most lines the on-screen test log keeps; the oldest lines drop first.
    /// </summary>
    private const int I_TestLogMax = 10;

    [Header("Main")]
    [SerializeField] private Canvas canvasMain;
    [SerializeField] private TextMeshProUGUI txtPlayerName;
    [SerializeField] private TextMeshProUGUI txtPlayerTitle;
    [SerializeField] private TextMeshProUGUI txtPlayerLv;
    [SerializeField] private Image imgPlayerIcon;
    [SerializeField] private GameObject goHotTime;
    [SerializeField] private GameObject goMenu;
    [SerializeField] private Canvas canvasLeft;
    [SerializeField] private Canvas canvasRight;
    [SerializeField] private Image imgFullBack;
    [SerializeField] private TextMeshProUGUI txtTestLog;
    /// <summary>
    /// The running fade of the black cover, kept so a new fade can kill it before it starts its
    /// own.
    /// </summary>
    private Tween twFullBack;

    [Header("Popup")]
    [SerializeField] private Canvas canvasPopup;

    private PopupSet popupSet;

    private GameObject goPopupGoods;
    private TextMeshProUGUI txtGoodsTitle;
    private GoodsItem[] goodsItems;
    /// <summary>
    /// Run by the goods popup's OK button after the popup closes; a timed close does not run it.
    /// </summary>
    private System.Action actGoodsOk;

    private GameObject goPopupOffline;
    private TextMeshProUGUI txtOfflineTime;
    private GoodsItem[] offlineItems;

    private GameObject goPopupHelp;
    private TextMeshProUGUI txtHelpMsg;

    /// <summary>
    /// Recent test log lines, oldest first, never more than I_TestLogMax after SPrintTestLog
    /// returns.
    /// </summary>
    private Queue<string> testLogs = new Queue<string>();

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

    /// <summary>
    /// Looks up popup objects by fixed child names under the popup canvas, so a renamed child makes
    /// Find return null and the chained calls throw. It can run again on a language change,
    /// fetching the references again and relabelling.
    /// </summary>
    private void Localize()
    {
        Transform trfPopup = canvasPopup.transform;

        popupSet = canvasPopup.GetComponent<PopupSet>();
        popupSet.Localize();

        goPopupGoods = trfPopup.Find("popupGoods").gameObject;
        txtGoodsTitle = goPopupGoods.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        // Passing true to GetComponentsInChildren also collects inactive slots, so hidden goods
        // items are still found, in hierarchy order.
        goodsItems = goPopupGoods.transform.Find("goods").GetComponentsInChildren<GoodsItem>(true);
        goPopupGoods.transform.Find("btnOk/txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_confirm");

        goPopupOffline = trfPopup.Find("popupOffline").gameObject;
        goPopupOffline.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("offline_title");
        txtOfflineTime = goPopupOffline.transform.Find("txtTime").GetComponent<TextMeshProUGUI>();
        offlineItems = goPopupOffline.transform.Find("goods").GetComponentsInChildren<GoodsItem>(true);
        goPopupOffline.transform.Find("btnOk/txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_confirm");

        goPopupHelp = trfPopup.Find("popupHelp").gameObject;
        goPopupHelp.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_help");
        txtHelpMsg = goPopupHelp.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();

        // The test log is shown only while the test setting is on.
        txtTestLog.gameObject.SetActive(SettingMgr.SGetTest());
    }

    #region Player
    public static void SSetPlayerName()
    {
        if (curMgr != null)
        {
            curMgr.txtPlayerName.text = DataHandler.PlayData.playerName;
        }
    }

    public static void SSetPlayerTitle(int ititle)
    {
        if (curMgr != null)
        {
            // A value of -1 means no title; any other number is appended to the key, so 3 reads
            // profile_title_name3.
            curMgr.txtPlayerTitle.text = ititle != -1 ? LocalizationText.GetText("profile_title_name" + ititle) : LocalizationText.GetText("profile_empty_title");
        }
    }

    public static void SSetPlayerIcon(int iicon)
    {
        if (curMgr != null)
        {
            // Stopping by name ends an earlier wait that is still running, so only the latest icon
            // id is applied once loading finishes.
            curMgr.StopCoroutine("SetPlayerIcon");
            curMgr.StartCoroutine("SetPlayerIcon", iicon);
        }
    }

    // the icon atlas may still be loading: the icon shows once it can be had
    private IEnumerator SetPlayerIcon(int iicon)
    {
        // Waits one frame at a time while the Addressables loading counter is above zero.
        while (AddressableMgr.I_LoadingCnt > 0)
            yield return null;
        imgPlayerIcon.sprite = AddressableMgr.GetPlayerIcon(iicon);
    }

    public static void SSetPlayerLv()
    {
        if (curMgr != null)
        {
            curMgr.txtPlayerLv.text = FormatString.TextLv(DataHandler.PlayData.playerLv);
        }
    }
    #endregion

    #region Main
    /// <summary>
    /// Enables or disables the Canvas component rather than the GameObject, so child objects keep
    /// their own active state.
    /// </summary>
    public static void SSetMainUiOn(bool bon)
    {
        if (curMgr != null)
        {
            curMgr.canvasMain.enabled = bon;
        }
    }

    public static void SSetActiveHotTime(bool bactive)
    {
        if (curMgr != null)
        {
            curMgr.goHotTime.SetActive(bactive);
        }
    }

    public void OnClickMenu()
    {
        goMenu.SetActive(!goMenu.activeSelf);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public static void SCloseMenu()
    {
        if (curMgr != null)
        {
            curMgr.goMenu.SetActive(false);
        }
    }

    /// <summary>
    /// Each flag matches a child by index: child i is shown only if the array has an entry i that
    /// is true. With three children, passing (false, true) shows only the second and hides the
    /// third.
    /// </summary>
    public static void SOpenLeftPanel(params bool[] bpanels)
    {
        if (curMgr != null)
        {
            Transform trfLeft = curMgr.canvasLeft.transform;
            for (int i = 0; i < trfLeft.childCount; i++)
            {
                trfLeft.GetChild(i).gameObject.SetActive(i < bpanels.Length && bpanels[i]);
            }
            curMgr.canvasLeft.enabled = true;
        }
    }

    public static void SCloseLeftPanel()
    {
        if (curMgr != null)
        {
            curMgr.canvasLeft.enabled = false;
        }
    }

    public static void SRightWindowClose()
    {
        if (curMgr != null)
        {
            curMgr.canvasRight.enabled = false;
        }
    }

    /// <summary>
    /// Sets the cover to opaque black at once, fades its alpha to zero over ftime seconds, then
    /// hides it. Cancelling the pending hide and killing the old tween first lets a fade started
    /// mid-fade restart from black, instead of being hidden early by the earlier timer.
    /// </summary>
    public static void SFadeInFullBack(float ftime)
    {
        if (curMgr != null)
        {
            curMgr.CancelInvoke("HideFullBack");
            curMgr.imgFullBack.color = Color.black;
            curMgr.imgFullBack.gameObject.SetActive(true);
            curMgr.twFullBack?.Kill();
            curMgr.twFullBack = curMgr.imgFullBack.DOFade(0f, ftime);
            curMgr.Invoke("HideFullBack", ftime);
        }
    }

    private void HideFullBack()
    {
        imgFullBack.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds the line, drops the oldest until ten remain, and redraws all lines joined by newlines.
    /// For example, the eleventh call drops the first line.
    /// </summary>
    public static void SPrintTestLog(string strlog)
    {
        if (curMgr != null)
        {
            curMgr.testLogs.Enqueue(strlog);
            while (curMgr.testLogs.Count > I_TestLogMax)
            {
                curMgr.testLogs.Dequeue();
            }
            curMgr.txtTestLog.text = string.Join("\n", curMgr.testLogs);
            curMgr.txtTestLog.gameObject.SetActive(SettingMgr.SGetTest());
        }
    }
    #endregion

    #region Popup
    public static void SOpenPopup1Button(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (curMgr != null)
        {
            curMgr.popupSet.OpenPopup1Button(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
    }

    public static void SOpenPopup2Button(string strmsg, System.Action actionyes = null, System.Action actionno = null, string strtitle = null, string stryes = null, string strno = null)
    {
        if (curMgr != null)
        {
            curMgr.popupSet.OpenPopup2Button(strmsg, actionyes, actionno, strtitle, stryes, strno);
        }
    }

    public static void SClosePopup2Button(int idelayms)
    {
        if (curMgr != null)
        {
            curMgr.popupSet.ClosePopup2(idelayms);
        }
    }

    public static void SOpenPopupCheckNet(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (curMgr != null)
        {
            curMgr.popupSet.OpenPopupCheckNet(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
    }

    public static void SOpenPopupGoods(nGoods[] goods, string strtitle = null, System.Action actionok = null, float ftime = 0f)
    {
        if (curMgr != null)
        {
            curMgr.OpenPopupGoods(goods, strtitle, actionok, ftime);
        }
    }

    /// <summary>
    /// Cancels an earlier timed close first, so a reopened popup is not shut by the old timer. An
    /// ftime of zero or less leaves the popup open until OK is pressed.
    /// </summary>
    private void OpenPopupGoods(nGoods[] goods, string strtitle, System.Action actionok, float ftime)
    {
        CancelInvoke("ClosePopupGoods");
        // A null title falls back to the generic reward text.
        txtGoodsTitle.text = strtitle ?? LocalizationText.GetText("all_reward");
        // active first: a goods item finds its stars when it is first set
        goPopupGoods.SetActive(true);
        SetGoodsItems(goodsItems, goods);
        actGoodsOk = actionok;
        if (ftime > 0f)
        {
            Invoke("ClosePopupGoods", ftime);
        }
    }

    /// <summary>
    /// Fills slots in order: slot i shows goods[i] while such an entry exists, and later slots are
    /// hidden. With 5 slots and 3 goods, slots 0-2 show and slots 3-4 hide; goods beyond the slot
    /// count are not shown.
    /// </summary>
    private void SetGoodsItems(GoodsItem[] items, IList<nGoods> goods)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (i < goods.Count)
            {
                items[i].gameObject.SetActive(true);
                items[i].SetData(goods[i]);
            }
            else
            {
                items[i].gameObject.SetActive(false);
            }
        }
    }

    private void ClosePopupGoods()
    {
        goPopupGoods.SetActive(false);
    }

    public void OnClickPopupGoodsOk()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        // The callback runs only after the popup is hidden, so a callback that opens another goods
        // popup is not closed by this click.
        System.Action action = actGoodsOk;
        CancelInvoke("ClosePopupGoods");
        ClosePopupGoods();
        if (action != null)
        {
            action();
        }
    }

    public static void SOpenPopupOffline(int itime, List<nGoods> rewards)
    {
        if (curMgr != null)
        {
            curMgr.OpenPopupOffline(itime, rewards);
        }
    }

    private void OpenPopupOffline(int itime, List<nGoods> rewards)
    {
        // The seconds value is formatted by TextTime and placed into the localized offline_time
        // text.
        txtOfflineTime.text = FormatString.StringFormat(LocalizationText.GetText("offline_time"), FormatString.TextTime(itime));
        goPopupOffline.SetActive(true);
        SetGoodsItems(offlineItems, rewards);
    }

    public void OnClickPopupOfflineOk()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        goPopupOffline.SetActive(false);
    }

    public static void SOpenHelp(string strmsg)
    {
        if (curMgr != null)
        {
            curMgr.txtHelpMsg.text = strmsg;
            curMgr.goPopupHelp.SetActive(true);
        }
    }

    public void OnClickHelpClose()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        goPopupHelp.SetActive(false);
    }

    /// <summary>
    /// Also cancels a pending timed close of the goods popup, so that timer cannot act after
    /// everything is shut.
    /// </summary>
    public static void ClosePopupSet()
    {
        if (curMgr != null)
        {
            curMgr.popupSet.CloseAll();
            curMgr.CancelInvoke("ClosePopupGoods");
            curMgr.goPopupGoods.SetActive(false);
            curMgr.goPopupOffline.SetActive(false);
            curMgr.goPopupHelp.SetActive(false);
        }
    }

    public static void SOpenToast(string strmsg, float ftime = 2f, int itype = 1)
    {
        if (curMgr != null)
        {
            curMgr.popupSet.OpenToast(strmsg, ftime);
        }
    }
    #endregion
}
