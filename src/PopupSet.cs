/*
 * Holds one scene canvas's popups and the callbacks their buttons run. Localize must run first,
 * since every open call writes to the texts it finds by child name. Open calls replace null titles
 * and button labels with localized defaults. Timed closing uses Invoke with method names, so
 * renaming the close methods breaks it without a compile error.
 */
using UnityEngine;
using TMPro;

// The popups of a scene's popup canvas (GameUIMgr's and MainMgr's): one and two buttons, check-net and toast.
public class PopupSet : MonoBehaviour
{
    private GameObject goPopup1;
    private TextMeshProUGUI txtPopup1Title, txtPopup1Msg, txtPopup1Yes;
    private System.Action actPopup1Yes;
    private bool bPopup1Close;

    private GameObject goPopup2;
    private TextMeshProUGUI txtPopup2Title, txtPopup2Msg, txtPopup2Yes, txtPopup2No;
    private System.Action actPopup2Yes, actPopup2No;

    private GameObject goPopupCheckNet;
    private TextMeshProUGUI txtCheckNetTitle, txtCheckNetMsg, txtCheckNetRetry;
    private System.Action actCheckNetRetry;
    private bool bCheckNetClose;

    private GameObject goToast;
    private TextMeshProUGUI txtToast;

    public void Localize()
    {
        goPopup1 = transform.Find("popup1").gameObject;
        txtPopup1Title = goPopup1.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtPopup1Msg = goPopup1.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
        txtPopup1Yes = goPopup1.transform.Find("btnYes/txt").GetComponent<TextMeshProUGUI>();

        goPopup2 = transform.Find("popup2").gameObject;
        txtPopup2Title = goPopup2.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtPopup2Msg = goPopup2.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
        txtPopup2Yes = goPopup2.transform.Find("btnYes/txt").GetComponent<TextMeshProUGUI>();
        txtPopup2No = goPopup2.transform.Find("btnNo/txt").GetComponent<TextMeshProUGUI>();

        goPopupCheckNet = transform.Find("popupCheckNet").gameObject;
        txtCheckNetTitle = goPopupCheckNet.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtCheckNetMsg = goPopupCheckNet.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
        txtCheckNetRetry = goPopupCheckNet.transform.Find("btnRetry/txt").GetComponent<TextMeshProUGUI>();

        goToast = transform.Find("toast").gameObject;
        txtToast = goToast.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
    }

    public void OpenPopup1Button(string strmsg, System.Action actionyes, string strtitle, string stryes, bool bclose, float ftime)
    {
        // A pending auto-close from an earlier open is cancelled, so it cannot hide this new
        // message early.
        CancelInvoke("ClosePopup1");
        txtPopup1Title.text = strtitle ?? LocalizationText.GetText("all_notice");
        txtPopup1Msg.text = strmsg;
        txtPopup1Yes.text = stryes ?? LocalizationText.GetText("all_confirm");
        actPopup1Yes = actionyes;
        bPopup1Close = bclose;
        goPopup1.SetActive(true);
        // A time of zero or less leaves the popup open until it is clicked.
        if (ftime > 0f)
        {
            Invoke("ClosePopup1", ftime);
        }
    }

    private void ClosePopup1()
    {
        goPopup1.SetActive(false);
    }

    public void OnClickPopup1Ok()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        // With bclose false, the popup stays up after the click and the action still runs.
        System.Action action = actPopup1Yes;
        // Closing before the action means an action that opens popup1 again leaves the new one
        // showing.
        if (bPopup1Close)
        {
            CancelInvoke("ClosePopup1");
            ClosePopup1();
        }
        if (action != null)
        {
            action();
        }
    }

    public void OpenPopup2Button(string strmsg, System.Action actionyes, System.Action actionno, string strtitle, string stryes, string strno)
    {
        CancelInvoke("ClosePopup2");
        txtPopup2Title.text = strtitle ?? LocalizationText.GetText("all_notice");
        txtPopup2Msg.text = strmsg;
        txtPopup2Yes.text = stryes ?? LocalizationText.GetText("all_confirm");
        txtPopup2No.text = strno ?? LocalizationText.GetText("all_cancel");
        actPopup2Yes = actionyes;
        actPopup2No = actionno;
        goPopup2.SetActive(true);
    }

    public void ClosePopup2(int idelayms)
    {
        // The delay is in milliseconds: 500 closes the popup after 0.5 seconds.
        Invoke("ClosePopup2", idelayms * 0.001f);
    }

    private void ClosePopup2()
    {
        goPopup2.SetActive(false);
    }

    public void OnClickPopup2Yes()
    {
        OnClickPopup2(actPopup2Yes);
    }

    public void OnClickPopup2No()
    {
        OnClickPopup2(actPopup2No);
    }

    private void OnClickPopup2(System.Action action)
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        // As with popup1, the popup is hidden before the callback runs.
        ClosePopup2();
        if (action != null)
        {
            action();
        }
    }

    public void OpenPopupCheckNet(string strmsg, System.Action actionyes, string strtitle, string stryes, bool bclose, float ftime)
    {
        // Same pattern as OpenPopup1Button, with check-net and retry labels as the defaults.
        CancelInvoke("ClosePopupCheckNet");
        txtCheckNetTitle.text = strtitle ?? LocalizationText.GetText("all_checknet");
        txtCheckNetMsg.text = strmsg;
        txtCheckNetRetry.text = stryes ?? LocalizationText.GetText("all_retry");
        actCheckNetRetry = actionyes;
        bCheckNetClose = bclose;
        goPopupCheckNet.SetActive(true);
        if (ftime > 0f)
        {
            Invoke("ClosePopupCheckNet", ftime);
        }
    }

    private void ClosePopupCheckNet()
    {
        goPopupCheckNet.SetActive(false);
    }

    public void OnClickCheckNetRetry()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        // The retry action is captured and the popup closed first, so a retry that reopens this
        // popup is not hidden afterwards.
        System.Action action = actCheckNetRetry;
        if (bCheckNetClose)
        {
            CancelInvoke("ClosePopupCheckNet");
            ClosePopupCheckNet();
        }
        if (action != null)
        {
            action();
        }
    }

    public void OpenToast(string strmsg, float ftime)
    {
        CancelInvoke("CloseToast");
        txtToast.text = strmsg;
        goToast.SetActive(true);
        // A toast always closes on a timer. A new toast replaces the text and restarts the timer.
        Invoke("CloseToast", ftime);
    }

    private void CloseToast()
    {
        goToast.SetActive(false);
    }

    /// <summary>
    /// The three button popups are hidden and their pending closes cancelled. The toast is left
    /// alone and keeps its timer.
    /// </summary>
    public void CloseAll()
    {
        CancelInvoke("ClosePopup1");
        CancelInvoke("ClosePopup2");
        CancelInvoke("ClosePopupCheckNet");
        goPopup1.SetActive(false);
        goPopup2.SetActive(false);
        goPopupCheckNet.SetActive(false);
    }
}
