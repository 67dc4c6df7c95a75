/*
 * Localizes a guardian screen and shows the gear items queued as exp feed in a row of slots.
 * Localize finds the slots and draws them. RefreshExpSlots shows one slot per queued gear, in list
 * order, and hides the rest. DelExpGear removes a gear and redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GuardianMgr : MonoBehaviour
{
    private static GuardianMgr curMgr;

    /// <summary>
    /// This goods kind is passed to every slot's SetGoods, with count 1.
    /// </summary>
    private const int I_GoodsWeapon = 201;

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;

    private TextMeshProUGUI txtT;
    private GoodsGuardianSlotItem[] expSlots;

    // the guardian shown (index of DataHandler.PlayDgGuardian)
    private int iGuardianId = 0;
    // gears put in to feed the guardian exp
    private List<int> expGears = new List<int>();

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
        txtMainT.text = LocalizationText.GetText("guardian_title");

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("guardian_title");

        expSlots = canvasUI.transform.Find("expSlots").GetComponentsInChildren<GoodsGuardianSlotItem>(true);
        RefreshExpSlots();
    }

    public static int GetGuardianId()
    {
        if (curMgr != null)
        {
            return curMgr.iGuardianId;
        }
        // With no live instance this returns 0, the same value as the default index.
        return 0;
    }

    public static void DelExpGear(int itemid)
    {
        // Remove drops only the first matching id, so a duplicate needs one call per copy. An
        // unknown id changes nothing and plays no sound.
        if (curMgr != null && curMgr.expGears.Remove(itemid))
        {
            curMgr.RefreshExpSlots();
            SoundMgr.PlaySfx(SoundName.BtnPress);
        }
    }

    private void RefreshExpSlots()
    {
        // For example, 3 gears and 5 slots: slots 0 to 2 show, and 3 and 4 are hidden. Gears
        // beyond the slot count are not shown.
        for (int i = 0; i < expSlots.Length; i++)
        {
            bool bon = i < expGears.Count;
            expSlots[i].gameObject.SetActive(bon);
            if (bon)
            {
                expSlots[i].SetItemId(expGears[i]);
                expSlots[i].SetGoods(I_GoodsWeapon, expGears[i], 1);
            }
        }
    }
}
