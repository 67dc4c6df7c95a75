using System;
using UnityEngine;
using TMPro;

/// <summary>
/// Shows the shop title and a countdown to the next daily reset. SetResetTime sets iResetSec from
/// TimeUtils.Now. SUpdateOneSec counts it down by one per call and redraws, and SResetShop
/// recomputes it. Localize caches the label and starts the count.
/// </summary>
public class ShopMgr : MonoBehaviour
{
    private static ShopMgr curMgr;

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;

    private TextMeshProUGUI txtT;
    private TextMeshProUGUI txtReset;

    // seconds until the daily shop reset
    private int iResetSec = 0;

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
        txtMainT.text = LocalizationText.GetText("shop_title");

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("shop_title");

        txtReset = canvasUI.transform.Find("txtReset").GetComponent<TextMeshProUGUI>();
        SetResetTime();
    }

    private void SetResetTime()
    {
        DateTime dtnow = TimeUtils.Now();
        // Seconds left until the next midnight of the game clock: at 23:00:00 this is 3600, and at
        // exactly midnight it is 86400.
        iResetSec = (int)(dtnow.Date.AddDays(1) - dtnow).TotalSeconds;
        SetResetText();
    }

    private void SetResetText()
    {
        // txtReset is null until Localize runs, so ticks before that change only the count.
        if (txtReset != null)
        {
            txtReset.text = FormatString.StringFormat(LocalizationText.GetText("shop_reset"), FormatString.TextTime(iResetSec));
        }
    }

    public static void SResetShop()
    {
        if (curMgr != null)
        {
            curMgr.SetResetTime();
        }
    }

    public static void SUpdateOneSec()
    {
        if (curMgr != null)
        {
            curMgr.UpdateOneSec();
        }
    }

    private void UpdateOneSec()
    {
        // The count stops at zero and stays there until SResetShop recomputes it.
        if (iResetSec > 0)
        {
            iResetSec--;
        }
        SetResetText();
    }
}
