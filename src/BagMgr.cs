/*
 * Runs the bag window: eight tabs, seven for gear slots and one for consumable boxes. Opening a
 * tab shows its panel; the consumable tab rebuilds a sorted list of owned box ids and gives the
 * scroller one entry per row of four, and each row's cells ask back through the static getters for
 * the id in each column. Picking a box asks for confirmation, then uses one, either through the
 * local save path or through the server. The server reply sets currency and the box count, may
 * show rewards, and refreshes the list and the main-screen badge.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using EnhancedUI;
using TorbeLor;
using IVServerFormat;

public class BagMgr : MonoBehaviour
{
    private static BagMgr curMgr;

    /// <summary>
    /// Tab index of the consumable boxes, the last of the eight tab keys; gear tabs are 0 to 6.
    /// </summary>
    private const int I_TabConsume = 7;
    private const int I_ConsumeCol = 4;
    /// <summary>
    /// Goods type passed to FormatString.GetGoodsName to name a box.
    /// </summary>
    private const int I_GoodsBox = 600;

    private static readonly string[] StrTabKeys = new string[] { "bag_weapon", "bag_cape", "bag_hat", "bag_shoes", "bag_ear", "bag_neck", "bag_ring", "bag_consume" };

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;
    [SerializeField] private EScrController escrConsume;

    private GameObject goMainBadge;
    private TextMeshProUGUI txtT;
    private ButtonIV[] btnTabs;
    private GameObject[] goPanels;

    private List<int> consumeIds = new List<int>();
    private int iSelectConsume = -1;

    SmallList<int> consumeRows = new SmallList<int>();
    nIdCnt SVConsumeRequest = new nIdCnt();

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
        txtMainT.text = LocalizationText.GetText("bag_title");
        // The badge is a sibling of the main title text, found through its parent; SetBadge does
        // nothing until this has run.
        goMainBadge = txtMainT.transform.parent.Find("badge").gameObject;

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("bag_title");

        btnTabs = canvasUI.transform.Find("tabWrapTop").GetComponentsInChildren<ButtonIV>(true);
        Transform trfPanels = canvasUI.transform.Find("panels");
        // Tabs and panels are paired by order: tab i shows panel child i.
        goPanels = new GameObject[btnTabs.Length];
        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText(StrTabKeys[i]);
            goPanels[i] = trfPanels.GetChild(i).gameObject;
        }
    }

    public static void SMoveBag(eEventMoveType content)
    {
        if (curMgr != null)
        {
            // Gear move types become tab indices by their offset from BagWeapon, so the enum's
            // gear values must run in the same order as the tab keys; BagConsume goes straight to
            // tab 7.
            curMgr.OpenBag(content == eEventMoveType.BagConsume ? I_TabConsume : content - eEventMoveType.BagWeapon);
        }
    }

    private void OpenBag(int itab)
    {
        canvasUI.enabled = true;
        GameUIMgr.SCloseMenu();
        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].interactable = i != itab;
            goPanels[i].SetActive(i == itab);
        }

        if (itab == I_TabConsume)
        {
            LoadConsume();
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    // consumables: the boxes owned, four to a row
    private void LoadConsume()
    {
        // Only boxes with a positive count are listed, in ascending id order.
        consumeIds.Clear();
        nIdCnt[] boxes = DataHandler.GetBoxPlayDatas();
        for (int i = 0; i < boxes.Length; i++)
        {
            if (boxes[i].cnt > 0)
            {
                consumeIds.Add(boxes[i].sid);
            }
        }
        consumeIds.Sort();

        // A selection whose box is no longer owned is cleared, so no cell stays highlighted.
        if (!consumeIds.Contains(iSelectConsume))
        {
            iSelectConsume = -1;
        }

        consumeRows.Clear();
        // Rounds up: 9 ids give (9 + 3) / 4 = 3 rows, the last holding one box; 0 ids give no
        // rows.
        int irows = (consumeIds.Count + I_ConsumeCol - 1) / I_ConsumeCol;
        for (int i = 0; i < irows; i++)
        {
            consumeRows.Add(i);
        }
        escrConsume.LoadDatas(consumeRows);
    }

    /// <summary>
    /// Turns a cell into a box id; a column outside 0 to 3, or a spot past the end of the list (the
    /// empty tail of the last row), gives -1.
    /// </summary>
    private int GetConsumeId(int irow, int icol)
    {
        if (icol < 0 || icol >= I_ConsumeCol)
        {
            return -1;
        }
        int idx = irow * I_ConsumeCol + icol;
        if (idx < 0 || idx >= consumeIds.Count)
        {
            return -1;
        }
        return consumeIds[idx];
    }

    public static int SGetConsumeId(int irow, int icol)
    {
        if (curMgr != null)
        {
            return curMgr.GetConsumeId(irow, icol);
        }
        return -1;
    }

    public static bool SIsSelectConsume(int iconsume)
    {
        if (curMgr != null)
        {
            return curMgr.iSelectConsume == iconsume;
        }
        return false;
    }

    public static void SSelectConsume(int irow, int ichildindex)
    {
        if (curMgr != null)
        {
            curMgr.SelectConsume(irow, ichildindex);
        }
    }

    private void SelectConsume(int irow, int ichildindex)
    {
        int iconsume = GetConsumeId(irow, ichildindex);
        if (iconsume < 0)
        {
            return;
        }
        iSelectConsume = iconsume;
        // Redraws the visible cells so the highlight moves to the new pick before the popup opens.
        escrConsume.scroller.RefreshActiveCellViews();

        GameUIMgr.SOpenPopup2Button(FormatString.StringFormat(LocalizationText.GetText("bag_use_ask"), FormatString.GetGoodsName(I_GoodsBox, iconsume)), UseConsume);
    }

    private void UseConsume()
    {
        // While local data still needs saving, the save path runs instead; SUseConsumeSv gives
        // that path a way back into the server use.
        if (DataHandler.IsNeedDataSave) SingleMgr.SaveDataBagConsume();
        else UseConsumeSv();
    }

    public static void SUseConsumeSv()
    {
        if (curMgr != null)
        {
            curMgr.UseConsumeSv();
        }
    }

    private void UseConsumeSv()
    {
        // The count is checked again when sending, since it may have changed after the pick.
        if (iSelectConsume < 0 || DataHandler.GetBoxCount(iSelectConsume) <= 0)
        {
            return;
        }

        // The cover is held for the request, and both the success and failure callbacks release
        // it, so the hold count stays balanced.
        CoverCamera.Hold();
        SVConsumeRequest = new nIdCnt(iSelectConsume, 1);
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("bag/use"), typeof(BagUseReturn),
                                                    AUseConsumeSucc, AUseConsumeFail, SVConsumeRequest, true, true, -1);
    }

    void AUseConsumeSucc(object result, object request)
    {
        BagUseReturn rtn = result as BagUseReturn;
        if (rtn == null || rtn.playBox == null)
        {
            AUseConsumeFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        DataHandler.SetGoods(rtn.playCurrency, true);
        // The server sends the new count, so the difference from the local count is added: local 5
        // and server 4 adds -1.
        DataHandler.AddBox(rtn.playBox.sid, rtn.playBox.cnt - DataHandler.GetBoxCount(rtn.playBox.sid));
        if (rtn.rewards != null && rtn.rewards.Length > 0)
        {
            GameUIMgr.SOpenPopupGoods(rtn.rewards);
        }

        SingleMgr.CheckSaveData(true);
        // The list is reloaded only while the window is showing.
        if (canvasUI.enabled)
        {
            LoadConsume();
        }
        SetBadge();
        CoverCamera.Release();
    }

    void AUseConsumeFail(SvError error, object request)
    {
        CoverCamera.Release();
    }

    public static void SSetBadge()
    {
        if (curMgr != null)
        {
            curMgr.SetBadge();
        }
    }

    private void SetBadge()
    {
        if (goMainBadge == null)
        {
            return;
        }

        bool bbadge = false;
        nIdCnt[] boxes = DataHandler.GetBoxPlayDatas();
        for (int i = 0; i < boxes.Length; i++)
        {
            // Stops at the first owned box still marked new.
            if (boxes[i].cnt > 0 && DataHandler.IsBoxNew(boxes[i].sid))
            {
                bbadge = true;
                break;
            }
        }
        goMainBadge.SetActive(bbadge);
    }
}
