/*
 * Tracks three buffs bought with ads (attack, gold and experience) as seconds left per buff, and
 * shows them on a panel. One live instance, stored in Awake, is reached through static wrappers,
 * and each wrapper does nothing until it exists. Localize must run before the panel's time texts
 * exist, because it finds them under the canvas; until then RefreshBuff only switches the icons. A
 * once-a-second tick counts the running buffs down. While the ad-removal flag is set, every buff
 * reads as on and no countdown runs.
 */
using UnityEngine;
using TMPro;

public class AdBuffMgr : MonoBehaviour
{
    private static AdBuffMgr curMgr;

    // buffs: 0 attack, 1 gold, 2 exp
    private const int I_BuffCnt = 3;

    /// <summary>
    /// Localization keys in buff index order; both loops index this up to I_BuffCnt, so its length
    /// must match that count.
    /// </summary>
    private static readonly string[] StrBuffKeys = new string[] { "adbuff_atk", "adbuff_gold", "adbuff_exp" };

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;
    [SerializeField] private GameObject[] goBuffIcons;

    private TextMeshProUGUI txtT;
    private TextMeshProUGUI[] txtBuffNames;
    private TextMeshProUGUI[] txtBuffTimes;

    // seconds left of each buff bought with an ad
    private int[] iBuffSecs = new int[I_BuffCnt];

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
        txtMainT.text = LocalizationText.GetText("adbuff_title");

        // Looked up by child name at localize time, so the canvas needs children named "txtT" and
        // "buffs", the latter with one child per buff in index order.
        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("adbuff_title");

        Transform trfBuffs = canvasUI.transform.Find("buffs");
        txtBuffNames = new TextMeshProUGUI[I_BuffCnt];
        txtBuffTimes = new TextMeshProUGUI[I_BuffCnt];
        for (int i = 0; i < I_BuffCnt; i++)
        {
            Transform trfbuff = trfBuffs.GetChild(i);
            txtBuffNames[i] = trfbuff.Find("txtName").GetComponent<TextMeshProUGUI>();
            txtBuffNames[i].text = LocalizationText.GetText(StrBuffKeys[i]);
            txtBuffTimes[i] = trfbuff.Find("txtTime").GetComponent<TextMeshProUGUI>();
        }
    }

    // game start: buffs kept from the ad removal or still running
    public static void StartSettting()
    {
        if (curMgr != null)
        {
            for (int i = 0; i < I_BuffCnt; i++)
            {
                curMgr.RefreshBuff(i);
            }
        }
    }

    /// <summary>
    /// A buff is on when ads are removed or seconds remain; zero or fewer seconds means off.
    /// </summary>
    private bool IsBuffOn(int ibuff)
    {
        return DataHandler.PlayData.adRemove || iBuffSecs[ibuff] > 0;
    }

    private void RefreshBuff(int ibuff)
    {
        goBuffIcons[ibuff].SetActive(IsBuffOn(ibuff));
        // Null until Localize has run; the icon above is still set, so the main screen is right
        // even before the panel texts are found.
        if (txtBuffTimes == null)
        {
            return;
        }

        // Ad removal is checked first, so a running countdown is not shown while ads are removed.
        if (DataHandler.PlayData.adRemove)
        {
            txtBuffTimes[ibuff].text = LocalizationText.GetText("adbuff_always");
        }
        else if (iBuffSecs[ibuff] > 0)
        {
            txtBuffTimes[ibuff].text = FormatString.TextTime(iBuffSecs[ibuff]);
        }
        else
        {
            txtBuffTimes[ibuff].text = LocalizationText.GetText("adbuff_off");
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
        // With ads removed the counters are frozen, not spent: a buff at 30 seconds stays at 30.
        if (DataHandler.PlayData.adRemove)
        {
            return;
        }
        for (int i = 0; i < I_BuffCnt; i++)
        {
            // Only running buffs are counted down and redrawn; a buff going from 1 to 0 is redrawn
            // once more, which hides its icon and shows the off text.
            if (iBuffSecs[i] > 0)
            {
                iBuffSecs[i]--;
                RefreshBuff(i);
            }
        }
    }

    public static void SMoveAdbuff()
    {
        if (curMgr != null)
        {
            curMgr.OpenAdbuff();
        }
    }

    private void OpenAdbuff()
    {
        // The panel is shown and then every buff is refreshed, so the times are current when it
        // opens.
        canvasUI.enabled = true;
        GameUIMgr.SCloseMenu();
        for (int i = 0; i < I_BuffCnt; i++)
        {
            RefreshBuff(i);
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
}
