/*
 * Keeps a game clock, dtNow, that moves only when told: AddNowSec adds seconds, and ReCalcNow adds
 * the device time passed since SaveDeviceTime. Each advance that crosses into a later date calls
 * SingleMgr.ProcessNewDay once, however many days it skips.
 */
using System;

public class TimeUtils
{
    private const int I_LocalHour = 9;

    private static DateTime dtNow = DateTime.Now;
    private static DateTime dtDevice = DateTime.Now;
    private static bool bDeviceSaved = false;

    public static DateTime Now()
    {
        return dtNow;
    }

    public static void AddNowSec1()
    {
        AddNowSec(1);
    }

    public static void AddNowSec(int isec)
    {
        DateTime prev = dtNow;
        dtNow = dtNow.AddSeconds(isec);
        CheckNewDay(prev);
    }

    public static void SaveDeviceTime()
    {
        dtDevice = DateTime.Now;
        bDeviceSaved = true;
    }

    public static void ReCalcNow()
    {
        if (!bDeviceSaved)
        {
            return;
        }
        // The saved stamp is used once, so a second ReCalcNow without a new SaveDeviceTime adds
        // nothing; a device clock set back also adds nothing.
        bDeviceSaved = false;

        TimeSpan span = DateTime.Now - dtDevice;
        if (span.Ticks <= 0)
        {
            return;
        }

        DateTime prev = dtNow;
        dtNow = dtNow.Add(span);
        CheckNewDay(prev);
    }

    public static DateTime ToLocalTime(DateTime utctime)
    {
        return utctime.AddHours(I_LocalHour);
    }

    private static void CheckNewDay(DateTime prev)
    {
        if (dtNow.Date > prev.Date)
        {
            SingleMgr.ProcessNewDay();
        }
    }
}
