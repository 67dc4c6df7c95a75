/*
 * Runs the profile screen. Awake stores the live instance in curMgr, and each static S method
 * forwards to it, doing nothing when none has awoken. Localize labels the UI and finds the badge,
 * tab buttons and panels. It must therefore run before OpenProfile, which shows one tab's panel,
 * and before SetBadge, which toggles the main-menu badge.
 */
using UnityEngine;
using TMPro;
using TorbeLor;

public class ProfileMgr : MonoBehaviour
{
    private static ProfileMgr curMgr;

    private static readonly string[] StrTabKeys = new string[] { "profile_icon", "profile_title_battle", "profile_title_equip", "profile_title_summon", "profile_title_dungeon", "profile_title_etc" };

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;

    private GameObject goMainBadge;
    private TextMeshProUGUI txtT;
    private ButtonIV[] btnTabs;
    private GameObject[] goPanels;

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
        txtMainT.text = LocalizationText.GetText("profile_title");
        goMainBadge = txtMainT.transform.parent.Find("badge").gameObject;

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("profile_title");

        btnTabs = canvasUI.transform.Find("tabWrapTop").GetComponentsInChildren<ButtonIV>(true);
        Transform trfPanels = canvasUI.transform.Find("panels");
        goPanels = new GameObject[btnTabs.Length];
        // Tab i gets label key StrTabKeys[i] and child i of panels, so the button order under
        // tabWrapTop, the key order and the panel child order must line up.
        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText(StrTabKeys[i]);
            goPanels[i] = trfPanels.GetChild(i).gameObject;
        }
    }

    public static void SMoveProfile(eEventMoveType content)
    {
        if (curMgr != null)
        {
            // The tab index is the distance from ProfileIcon, so ProfileIcon opens tab 0 and a
            // value whose number is ProfileIcon's plus 2 opens tab 2.
            curMgr.OpenProfile(content - eEventMoveType.ProfileIcon);
        }
    }

    private void OpenProfile(int itab)
    {
        canvasUI.enabled = true;
        GameUIMgr.SCloseMenu();
        for (int i = 0; i < btnTabs.Length; i++)
        {
            // An itab outside the range leaves every button enabled and every panel hidden.
            btnTabs[i].interactable = i != itab;
            goPanels[i].SetActive(i == itab);
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public static void SSetBadge()
    {
        if (curMgr != null)
        {
            curMgr.SetBadge();
        }
    }

    // no title or no icon worn yet
    private void SetBadge()
    {
        // goMainBadge is set only in Localize, so calls before it do nothing.
        if (goMainBadge == null)
        {
            return;
        }
        goMainBadge.SetActive(DataHandler.PlayData.playerTitle < 0 || DataHandler.PlayData.playerIcon <= 0);
    }
}
