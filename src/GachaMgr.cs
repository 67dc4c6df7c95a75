/*
 * Localizes and opens a tabbed gacha screen. Localize finds the tab buttons and panels in the
 * canvas and caches them. OpenGacha uses those arrays, so SLocalize must run before SMoveGacha.
 * Tab i pairs with the i-th child under "panels" and the i-th key in StrTabKeys.
 */
using UnityEngine;
using TMPro;
using TorbeLor;

public class GachaMgr : MonoBehaviour
{
    private static GachaMgr curMgr;

    /// <summary>
    /// This is indexed by tab order. The Localize loop indexes it by button count, so there must be
    /// no more tab buttons than keys here.
    /// </summary>
    private static readonly string[] StrTabKeys = new string[] { "gacha_weapon", "gacha_armor", "gacha_acc", "gacha_treasure" };

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;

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
        txtMainT.text = LocalizationText.GetText("gacha_title");

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("gacha_title");

        // Passing true includes inactive children, so hidden tabs still get text.
        btnTabs = canvasUI.transform.Find("tabWrapTop").GetComponentsInChildren<ButtonIV>(true);
        Transform trfPanels = canvasUI.transform.Find("panels");
        goPanels = new GameObject[btnTabs.Length];
        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText(StrTabKeys[i]);
            goPanels[i] = trfPanels.GetChild(i).gameObject;
        }
    }

    public static void SMoveGacha(eEventMoveType content)
    {
        if (curMgr != null)
        {
            // The tab index is the distance of content from SummonWeapon; for example,
            // SummonWeapon itself gives tab 0.
            curMgr.OpenGacha(content - eEventMoveType.SummonWeapon);
        }
    }

    private void OpenGacha(int itab)
    {
        canvasUI.enabled = true;
        GameUIMgr.SCloseMenu();
        for (int i = 0; i < btnTabs.Length; i++)
        {
            // The chosen tab's button is disabled and its panel shown, and the other tabs get the
            // reverse. An out-of-range itab leaves every panel hidden and every button enabled.
            btnTabs[i].interactable = i != itab;
            goPanels[i].SetActive(i == itab);
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
}
