/*
 * Keeps the daily pass badge and the countdown to its reset. The badge asks DataHandler whether a
 * quest of 50 defeated monsters is met. The countdown starts from the seconds left until the next
 * midnight of TimeUtils.Now and is ticked by SUpdateOneSec. SResetPass recomputes both. UI parts
 * are looked up in Localize, so badge and text updates do nothing before it has run.
 */
using System;
using UnityEngine;
using TMPro;
using TorbeLor;

public class PassMgr : MonoBehaviour
{
    private static PassMgr curMgr;

    // the daily pass: one step for every I_StepKill monsters of the day
    private const int I_StepKill = 50;

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;

    private GameObject goMainBadge;
    private TextMeshProUGUI txtT;
    private TextMeshProUGUI txtReset;

    // seconds until the pass resets
    private int iResetSec = 0;

    private dQuest passStep = new dQuest();

    void Awake()
    {
        curMgr = this;
        // The quest is built once here and reused for every badge check.
        passStep.id = 1;
        passStep.condType = eCondition.MonsterCnt;
        passStep.condValue = I_StepKill;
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
        txtMainT.text = LocalizationText.GetText("pass_title");
        goMainBadge = txtMainT.transform.parent.Find("badge").gameObject;

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("pass_title");

        txtReset = canvasUI.transform.Find("txtReset").GetComponent<TextMeshProUGUI>();
        SetResetTime();
    }

    private void SetResetTime()
    {
        DateTime dtnow = TimeUtils.Now();
        // At 18:30:00, the next midnight is 5.5 hours away, which is 19800 seconds.
        iResetSec = (int)(dtnow.Date.AddDays(1) - dtnow).TotalSeconds;
        SetResetText();
    }

    private void SetResetText()
    {
        if (txtReset != null)
        {
            txtReset.text = FormatString.StringFormat(LocalizationText.GetText("pass_reset"), FormatString.TextTime(iResetSec));
        }
    }

    public static void SResetPass()
    {
        if (curMgr != null)
        {
            curMgr.SetResetTime();
            curMgr.SetBadge();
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
        // The count stops at zero and only starts again when SResetPass recomputes it.
        if (iResetSec > 0)
        {
            iResetSec--;
        }
        SetResetText();
    }

    public static void SSetBadge()
    {
        if (curMgr != null)
        {
            curMgr.SetBadge();
        }
    }

    // a step of the day's pass is reached
    private void SetBadge()
    {
        if (goMainBadge == null)
        {
            return;
        }
        // As with the mission badge, a result of 1 or more shows the badge.
        goMainBadge.SetActive(DataHandler.isClearAchievements(new nAchivement(passStep, eContentType.DailyQuest), 0) >= 1);
    }
}
