// Local notifications are a device service: this keeps the pending notifications only; nothing is posted to a device.
using System;
using System.Collections.Generic;

public static class NotifyMgr
{
    private class jNoti
    {
        public DateTime dtFire;
        public string strMsg;
    }

    private static List<jNoti> listPending = new List<jNoti>();

    public static void SSendEndNoti()
    {
        listPending.Clear();
        jNoti noti = new jNoti();
        noti.dtFire = TimeUtils.Now().AddSeconds(DataHandler.Const.offlineTimeMax);
        noti.strMsg = LocalizationText.GetText("noti_offline_full");
        listPending.Add(noti);
    }

    public static void SCancelAllNotification()
    {
        listPending.Clear();
    }
}
