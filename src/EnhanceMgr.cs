/*
 * Runs the enhance window, whose tabs are the ButtonIV children of tabWrapTop, each paired with
 * the panel at the same child index. The point tab shows one stat's level and price, and the
 * awaken tab fills two scrollers: awaken dungeon levels, and indexes into EfcAddAutoTypes for auto
 * reroll targets. Cells read and change the selections through the static methods. A point enhance
 * is checked locally, sent to the server and applied only from the reply. Localize has to run
 * before any tab opens, since it builds the tab arrays and copies the saved stat levels.
 */
using UnityEngine;
using TMPro;
using EnhancedUI;
using TorbeLor;
using IVServerFormat;

public class EnhanceMgr : MonoBehaviour
{
    private static EnhanceMgr curMgr;

    /// <summary>
    /// Tab indexes; tab 0 needs no extra loading when it opens.
    /// </summary>
    private const int I_TabPoint = 1;
    private const int I_TabAwaken = 2;

    /// <summary>
    /// Text keys by tab index; Localize reads one per tab button found.
    /// </summary>
    private static readonly string[] StrTabKeys = new string[] { "enhance_gold", "enhance_point", "enhance_awaken" };

    // abilities an awaken slot can roll, offered as auto reroll targets
    private static readonly eEffectType[] EfcAddAutoTypes = new eEffectType[]
    {
        eEffectType.AtkBuff,
        eEffectType.HpBuff,
        eEffectType.CrtRate,
        eEffectType.SkillDamage,
        eEffectType.SkillCool,
        eEffectType.GoldDropRate,
        eEffectType.ExpDropRate,
        eEffectType.ChestDropRate,
    };

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;
    [SerializeField] private EScrController escrAwaken;
    [SerializeField] private EScrController escrAutoReroll;

    private TextMeshProUGUI txtT;
    private ButtonIV[] btnTabs;
    private GameObject[] goPanels;
    private TextMeshProUGUI txtPoint;

    /// <summary>
    /// Stays -1 until LoadAwaken sets it to the saved awaken level.
    /// </summary>
    private int iSelected = -1;
    /// <summary>
    /// Runs parallel to EfcAddAutoTypes, one check flag per target ability.
    /// </summary>
    private bool[] bAutoSelects = new bool[EfcAddAutoTypes.Length];

    private dCharStat[] lvPoints;
    private int iPointIdx = 0;

    SmallList<int> awakenList = new SmallList<int>();
    SmallList<int> autoRerollList = new SmallList<int>();
    /// <summary>
    /// Holds the last point enhance request; it is replaced for each new request.
    /// </summary>
    nIdLv SVPointRequest = new nIdLv();

    void Awake()
    {
        curMgr = this;
        lvPoints = dCharStat.LocalLvPoints();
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
        txtMainT.text = LocalizationText.GetText("enhance_title");

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("enhance_title");

        btnTabs = canvasUI.transform.Find("tabWrapTop").GetComponentsInChildren<ButtonIV>(true);
        Transform trfPanels = canvasUI.transform.Find("panels");
        goPanels = new GameObject[btnTabs.Length];
        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText(StrTabKeys[i]);
            goPanels[i] = trfPanels.GetChild(i).gameObject;
        }

        txtPoint = goPanels[I_TabPoint].transform.Find("txtPoint").GetComponent<TextMeshProUGUI>();
        for (int i = 0; i < lvPoints.Length; i++)
        {
            // Saved levels are copied by position, so the local table and the saved list must be
            // in the same order.
            lvPoints[i].level = DataHandler.PlayCharEnhancePoint[i].lv;
        }
        SetPointText();
    }

    public static void SMoveEnhance(eEventMoveType content)
    {
        if (curMgr != null)
        {
            // The tab index is the event's distance from EnhnaceGold, so EnhnaceGold opens tab 0.
            curMgr.OpenEnhance(content - eEventMoveType.EnhnaceGold);
        }
    }

    private void OpenEnhance(int itab)
    {
        canvasUI.enabled = true;
        GameUIMgr.SCloseMenu();
        for (int i = 0; i < btnTabs.Length; i++)
        {
            // The open tab's button is disabled and only its panel is active.
            btnTabs[i].interactable = i != itab;
            goPanels[i].SetActive(i == itab);
        }

        if (itab == I_TabPoint)
        {
            SetPointText();
        }
        else if (itab == I_TabAwaken)
        {
            LoadAwaken();
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    private void LoadAwaken()
    {
        awakenList.Clear();
        int icount = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).diffs.Length;
        for (int i = 0; i < icount; i++)
        {
            // Entries are one-based levels, one for each awaken difficulty.
            awakenList.Add(i + 1);
        }
        iSelected = DataHandler.PlayDgAwaken.lv;
        escrAwaken.LoadDatas(awakenList);

        autoRerollList.Clear();
        for (int i = 0; i < EfcAddAutoTypes.Length; i++)
        {
            autoRerollList.Add(i);
        }
        escrAutoReroll.LoadDatas(autoRerollList);
    }

    // awaken list: the level picked for the awaken dungeon
    public static int GetSelected()
    {
        if (curMgr != null)
        {
            return curMgr.iSelected;
        }
        return -1;
    }

    public static void SetSelected(int itemid)
    {
        if (curMgr != null)
        {
            curMgr.iSelected = itemid;
            curMgr.escrAwaken.scroller.RefreshActiveCellViews();
        }
    }

    // auto reroll is armed while any target ability is checked
    public static bool GetAutoReroll()
    {
        if (curMgr != null)
        {
            for (int i = 0; i < curMgr.bAutoSelects.Length; i++)
            {
                if (curMgr.bAutoSelects[i])
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static eEffectType SGetEfcAddAutoType(int itemid)
    {
        if (itemid < 0 || itemid >= EfcAddAutoTypes.Length)
        {
            // Indexes outside the target list give None instead of throwing.
            return eEffectType.None;
        }
        return EfcAddAutoTypes[itemid];
    }

    public static bool SGetEfcAddAutoSelect(int itemid)
    {
        if (curMgr != null && itemid >= 0 && itemid < curMgr.bAutoSelects.Length)
        {
            return curMgr.bAutoSelects[itemid];
        }
        return false;
    }

    public static void SToggleSelect(int itemid, bool bselect)
    {
        if (curMgr != null && itemid >= 0 && itemid < curMgr.bAutoSelects.Length)
        {
            curMgr.bAutoSelects[itemid] = bselect;
            curMgr.escrAutoReroll.scroller.RefreshActiveCellViews();
        }
    }

    // point enhance: one level of the point stat on the point tab, paid with level-up points
    private int GetPointPrice(dCharStat stat)
    {
        // Price is base plus increment times current level: base 10, increment 5 and level 3 give
        // 25.
        return (int)stat.buyingCount + stat.buyingCntInc * stat.level;
    }

    private void SetPointText()
    {
        dCharStat stat = lvPoints[iPointIdx];
        txtPoint.text = FormatString.StringFormat(LocalizationText.GetText("enhance_point_value"),
            FormatString.TextEffectTitle(stat.abilityType), FormatString.TextLvPerMax(stat.level, stat.maxLv), FormatString.TextInt(DataHandler.Goods.point));
    }

    public void OnClickPointEnhance()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        // When DataHandler has data waiting to be saved, the request goes through SingleMgr
        // instead of calling APointEnhance directly.
        if (DataHandler.IsNeedDataSave) SingleMgr.SaveDataPointEnhanceConsume();
        else APointEnhance();
    }

    public static void SAPointEnhance()
    {
        if (curMgr != null)
        {
            curMgr.APointEnhance();
        }
    }

    private void APointEnhance()
    {
        dCharStat stat = lvPoints[iPointIdx];
        // Max level and point balance are checked locally before anything is sent.
        if (stat.level >= stat.maxLv)
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("all_maxlv"));
            return;
        }
        if (DataHandler.Goods.point < GetPointPrice(stat))
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("enhance_point_lack"));
            return;
        }

        // Every path after this Hold ends in a Release through the success or failure callback.
        CoverCamera.Hold();
        SVPointRequest = new nIdLv(stat.sid);
        // Asks for the next level of the stat.
        SVPointRequest.lv = stat.level + 1;
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("enhance/point"), typeof(nCharEnhancePointReturn),
                                                    APointEnhanceSucc, APointEnhanceFail, SVPointRequest, true, true, -1);
    }

    void APointEnhanceSucc(object result, object request)
    {
        nCharEnhancePointReturn rtn = result as nCharEnhancePointReturn;
        // A missing reply is passed to the failure path so the cover is still released.
        if (rtn == null || rtn.playCharEnhancePoint == null)
        {
            APointEnhanceFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        // The point balance comes from the server reply, not from a local deduction.
        DataHandler.SetGoods(rtn.playCurrency, true);
        for (int i = 0; i < lvPoints.Length; i++)
        {
            // Matched by sid, but the saved level is written at the same position, which relies on
            // the order kept in Localize.
            if (lvPoints[i].sid == rtn.playCharEnhancePoint.sid)
            {
                lvPoints[i].level = rtn.playCharEnhancePoint.lv;
                DataHandler.PlayCharEnhancePoint[i].lv = rtn.playCharEnhancePoint.lv;
            }
        }
        SetPointText();
        SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
        CoverCamera.Release();
    }

    void APointEnhanceFail(SvError error, object request)
    {
        CoverCamera.Release();
    }
}
