/*
 * Shows the PvP result panel. Awake registers the instance, and SLocalize labels the canvas and
 * caches its result fields. SResultPvp fills those fields and shows the canvas, so Localize must
 * run before any result. OnClickExit hides the panel and hands control back through
 * BattleMgr.SExitPvp.
 */
using System.Numerics;
using UnityEngine;
using TMPro;

public class PvpMgr : MonoBehaviour
{
    private static PvpMgr curMgr;

    [SerializeField] private Canvas canvasResult;

    private TextMeshProUGUI txtResult;
    private TextMeshProUGUI txtMyHp;
    private TextMeshProUGUI txtEnemyHp;
    private TextMeshProUGUI txtMyDmg;
    private TextMeshProUGUI txtEnemyDmg;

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
        canvasResult.transform.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("pvp_result");
        canvasResult.transform.Find("btnExit/txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("pvp_exit");
        txtResult = canvasResult.transform.Find("txtResult").GetComponent<TextMeshProUGUI>();
        txtMyHp = canvasResult.transform.Find("txtMyHp").GetComponent<TextMeshProUGUI>();
        txtEnemyHp = canvasResult.transform.Find("txtEnemyHp").GetComponent<TextMeshProUGUI>();
        txtMyDmg = canvasResult.transform.Find("txtMyDmg").GetComponent<TextMeshProUGUI>();
        txtEnemyDmg = canvasResult.transform.Find("txtEnemyDmg").GetComponent<TextMeshProUGUI>();
    }

    public static void SResultPvp(int iresult, int imyhp, int ienemyhp, BigInteger bimydmg, BigInteger bienemydmg)
    {
        if (curMgr != null)
        {
            curMgr.ResultPvp(iresult, imyhp, ienemyhp, bimydmg, bienemydmg);
        }
    }

    private void ResultPvp(int iresult, int imyhp, int ienemyhp, BigInteger bimydmg, BigInteger bienemydmg)
    {
        // Only iresult 1 shows the win text; any other value shows the lose text.
        txtResult.text = LocalizationText.GetText(iresult == 1 ? "pvp_win" : "pvp_lose");
        // Hit points are scaled by 10000 before FormatString.TextIntPer, while the damage totals
        // stay BigInteger and go through BigIntString1.
        txtMyHp.text = FormatString.TextIntPer(imyhp * 10000);
        txtEnemyHp.text = FormatString.TextIntPer(ienemyhp * 10000);
        txtMyDmg.text = FormatString.BigIntString1(bimydmg);
        txtEnemyDmg.text = FormatString.BigIntString1(bienemydmg);
        canvasResult.enabled = true;
    }

    public void OnClickExit()
    {
        // A hidden canvas means the result was already closed, so a repeat click neither hides it
        // again nor calls SExitPvp a second time.
        if (!canvasResult.enabled)
        {
            return;
        }
        canvasResult.enabled = false;
        SoundMgr.PlaySfx(SoundName.BtnPress);
        BattleMgr.SExitPvp();
    }
}
