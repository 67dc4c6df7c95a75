/*
 * Runs the pet screen: its locked main button, its tabs and their panels. The screen unlocks once
 * the player's cleared stage reaches the pet dungeon's open stage. SMovePet turns an event move
 * type into a tab and opens the screen on it. While the screen is locked, it shows a toast with
 * the required stage instead.
 */
using UnityEngine;
using TMPro;
using TorbeLor;

public class PetMgr : MonoBehaviour
{
    private static PetMgr curMgr;

    private static readonly string[] StrTabKeys = new string[] { "pet_pet", "pet_spirit" };

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;

    private GameObject goMainLock;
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
        txtMainT.text = LocalizationText.GetText("pet_title");
        goMainLock = txtMainT.transform.parent.Find("lock").gameObject;

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("pet_title");

        btnTabs = canvasUI.transform.Find("tabWrapTop").GetComponentsInChildren<ButtonIV>(true);
        Transform trfPanels = canvasUI.transform.Find("panels");
        goPanels = new GameObject[btnTabs.Length];
        // Tab i is labelled from StrTabKeys[i] and paired with the i-th child of panels. There can
        // be no more tab buttons than keys, and at least as many panels as tabs are needed.
        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText(StrTabKeys[i]);
            goPanels[i] = trfPanels.GetChild(i).gameObject;
        }

        // This call is made for its effect on the lock icon; the result is ignored.
        IsUnlock();
    }

    private static int GetOpenStage()
    {
        return DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).openStage;
    }

    /// <summary>
    /// Being static, this can be asked without a manager. The lock icon is only updated once
    /// Localize has found it.
    /// </summary>
    public static bool IsUnlock()
    {
        bool bunlock = DataHandler.PlayData.clearStage >= GetOpenStage();
        if (curMgr != null && curMgr.goMainLock != null)
        {
            curMgr.goMainLock.SetActive(!bunlock);
        }
        return bunlock;
    }

    public static void SMovePet(eEventMoveType content)
    {
        if (curMgr != null)
        {
            // The tab is the enum's offset from pet: pet itself opens tab 0, and a value one
            // higher opens tab 1.
            curMgr.OpenPet(content - eEventMoveType.pet);
        }
    }

    private void OpenPet(int itab)
    {
        if (!IsUnlock())
        {
            GameUIMgr.SOpenToast(FormatString.TextOpenStageClear(GetOpenStage()));
            return;
        }

        canvasUI.enabled = true;
        GameUIMgr.SCloseMenu();
        for (int i = 0; i < btnTabs.Length; i++)
        {
            // The open tab's button is made non-interactable and its panel shown. Every other tab
            // stays clickable with its panel hidden.
            btnTabs[i].interactable = i != itab;
            goPanels[i].SetActive(i == itab);
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
}
