/*
 * Runs a sleep screen. OnSleep shows the canvas, pauses bgm and mutes sfx, and Update ends sleep
 * on the next primary button press. OffSleep hides the canvas, calls SingleMgr.ResetCount and
 * reapplies the saved sound settings through SettingMgr. The auto sleep flag is read once from
 * ES3, is on by default and is only reported here.
 */
using UnityEngine;
using TMPro;

public class SleepModeMgr : MonoBehaviour
{
    private static SleepModeMgr curMgr;

    private const string KeyAutoSleep = "settingautosleep";

    [SerializeField] private Canvas canvasSleep;

    private bool bSleep = false;
    private bool bAutoSleep = true;

    void Awake()
    {
        curMgr = this;
        bAutoSleep = ES3.Load<int>(KeyAutoSleep, 1) == 1;
    }

    void Update()
    {
        // Input.GetMouseButtonDown(0) is true only on the frame a press begins, so one tap wakes
        // the screen once.
        if (bSleep && Input.GetMouseButtonDown(0))
        {
            OffSleep();
        }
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
        canvasSleep.transform.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("sleep_title");
        canvasSleep.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("sleep_touch");
    }

    public static bool GetIsSleep()
    {
        // With no instance, both GetIsSleep and SGetAutoSleep report false.
        if (curMgr != null)
        {
            return curMgr.bSleep;
        }
        return false;
    }

    public static bool SGetAutoSleep()
    {
        if (curMgr != null)
        {
            return curMgr.bAutoSleep;
        }
        return false;
    }

    public static void SOnSleep()
    {
        if (curMgr != null)
        {
            curMgr.OnSleep();
        }
    }

    private void OnSleep()
    {
        bSleep = true;
        canvasSleep.enabled = true;
        SoundMgr.SPauseBgm();
        SoundMgr.EfcOn = false;
    }

    private void OffSleep()
    {
        bSleep = false;
        canvasSleep.enabled = false;
        SingleMgr.ResetCount();
        SettingMgr.SLoadSettingSound();
    }
}
