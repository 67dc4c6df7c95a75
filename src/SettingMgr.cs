/*
 * Holds the sound and test settings and runs the settings screen. Awake registers the instance and
 * reads the three flags from ES3 as ints, with bgm and sfx on by default and test off. Each toggle
 * click flips a flag, saves it at once and applies sound through LoadSettingSound. Closing after
 * any change asks SingleMgr.SaveDataSetting to save behind CoverCamera.Hold, and the screen stays
 * open until SSaveSucc closes it or SSaveFail shows a toast. Localize must run before OpenSetting,
 * since it finds the panels, toggles and id text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorbeLor;

public class SettingMgr : MonoBehaviour
{
    private static SettingMgr curMgr;

    private const string KeyBgm = "settingbgm";
    private const string KeySfx = "settingsfx";
    private const string KeyTest = "settingtest";

    [SerializeField] private Canvas canvasUI;

    private TextMeshProUGUI txtT;
    private GameObject goSys;
    private GameObject goId;
    private Toggle[] tglSys;
    private TextMeshProUGUI txtId;

    private bool bBgm = true;
    private bool bSfx = true;
    private bool bTest = false;
    /// <summary>
    /// Set by any toggle change and cleared only in SSaveSucc, so after a failed save it stays set
    /// and the next close tries the save again.
    /// </summary>
    private bool bChanged = false;

    void Awake()
    {
        curMgr = this;
        bBgm = ES3.Load<int>(KeyBgm, 1) == 1;
        bSfx = ES3.Load<int>(KeySfx, 1) == 1;
        bTest = ES3.Load<int>(KeyTest, 0) == 1;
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
        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("setting_title");

        goSys = canvasUI.transform.Find("Sys").gameObject;
        tglSys = goSys.GetComponentsInChildren<Toggle>(true);
        string[] keys = new string[] { "setting_bgm", "setting_sfx", "setting_test" };
        // Toggle i is labeled with keys[i], and the loop stops at the shorter of the two arrays,
        // so any extra toggles keep their labels.
        for (int i = 0; i < tglSys.Length && i < keys.Length; i++)
        {
            tglSys[i].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText(keys[i]);
        }

        goId = canvasUI.transform.Find("Id").gameObject;
        txtId = goId.transform.Find("txtId").GetComponent<TextMeshProUGUI>();

        LoadSettingSound();
    }

    public static bool SGetTest()
    {
        if (curMgr != null)
        {
            return curMgr.bTest;
        }
        return false;
    }

    public static void SLoadSettingSound()
    {
        if (curMgr != null)
        {
            curMgr.LoadSettingSound();
        }
    }

    private void LoadSettingSound()
    {
        // Sound follows the saved flags rather than any earlier state, which is how SleepModeMgr
        // restores sound after sleep.
        SoundMgr.EfcOn = bSfx;
        if (bBgm)
        {
            SoundMgr.SResumeBgm();
        }
        else
        {
            SoundMgr.SPauseBgm();
        }
    }

    public static void SMoveSetting(eEventMoveType content)
    {
        if (curMgr != null)
        {
            // SettingId opens the Id panel as tab 1; every other move type opens the Sys panel as
            // tab 0.
            curMgr.OpenSetting(content == eEventMoveType.SettingId ? 1 : 0);
        }
    }

    private void OpenSetting(int itab)
    {
        canvasUI.enabled = true;
        GameUIMgr.SCloseMenu();
        goSys.SetActive(itab == 0);
        goId.SetActive(itab == 1);
        SetToggles();
        txtId.text = FormatString.StringFormat(LocalizationText.GetText("setting_id"), DataHandler.PlayData.userCode, DataHandler.PlayData.playerName);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    private void SetToggles()
    {
        bool[] values = new bool[] { bBgm, bSfx, bTest };
        for (int i = 0; i < tglSys.Length && i < values.Length; i++)
        {
            // SetIsOnWithoutNotify changes the check mark without raising onValueChanged, so
            // syncing to the flags fires no toggle handler.
            tglSys[i].SetIsOnWithoutNotify(values[i]);
        }
    }

    public void OnClickToggle(int idx)
    {
        switch (idx)
        {
            case 0:
                bBgm = !bBgm;
                ES3.Save<int>(KeyBgm, bBgm ? 1 : 0);
                break;
            case 1:
                bSfx = !bSfx;
                ES3.Save<int>(KeySfx, bSfx ? 1 : 0);
                break;
            case 2:
                bTest = !bTest;
                ES3.Save<int>(KeyTest, bTest ? 1 : 0);
                break;
            default:
                // An unknown index returns before anything is marked changed, saved or played.
                return;
        }
        bChanged = true;
        SetToggles();
        LoadSettingSound();
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void OnClickClose()
    {
        if (!canvasUI.enabled)
        {
            return;
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
        if (bChanged)
        {
            CoverCamera.Hold();
            SingleMgr.SaveDataSetting();
            return;
        }
        canvasUI.enabled = false;
    }

    public static void SSaveSucc()
    {
        if (curMgr != null)
        {
            curMgr.bChanged = false;
            curMgr.canvasUI.enabled = false;
            CoverCamera.Release();
        }
    }

    public static void SSaveFail()
    {
        if (curMgr != null)
        {
            CoverCamera.Release();
            GameUIMgr.SOpenToast(LocalizationText.GetText("setting_save_fail"));
        }
    }
}
