/*
 * Drives the treasure screen through a static reference to the last instance that ran Awake.
 * Localize sets the title texts and finds the lock marker. IsUnlock compares the cleared stage
 * with the treasure opening stage and shows the marker while the screen is locked. OpenTreasure
 * shows the canvas only when the screen is unlocked.
 */
using UnityEngine;
using TMPro;

public class TreasureMgr : MonoBehaviour
{
    private static TreasureMgr curMgr;

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;

    private GameObject goMainLock;
    private TextMeshProUGUI txtT;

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
        txtMainT.text = LocalizationText.GetText("treasure_title");
        // goMainLock is found only here, so until Localize runs, IsUnlock returns its result
        // without touching any marker.
        goMainLock = txtMainT.transform.parent.Find("lock").gameObject;

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("treasure_title");

        IsUnlock();
    }

    public static bool IsUnlock()
    {
        // With gearTreasureOpenStage at 107, a clearStage of 106 stays locked and 107 unlocks.
        bool bunlock = DataHandler.PlayData.clearStage >= DataHandler.Const.gearTreasureOpenStage;
        if (curMgr != null && curMgr.goMainLock != null)
        {
            curMgr.goMainLock.SetActive(!bunlock);
        }
        return bunlock;
    }

    public static void SopenTreasure()
    {
        if (curMgr != null)
        {
            curMgr.OpenTreasure();
        }
    }

    private void OpenTreasure()
    {
        if (!IsUnlock())
        {
            GameUIMgr.SOpenToast(FormatString.TextOpenStageClear(DataHandler.Const.gearTreasureOpenStage));
            return;
        }

        canvasUI.enabled = true;
        GameUIMgr.SCloseMenu();
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
}
