using UnityEngine;
using TMPro;

public class MainMgr : MonoBehaviour
{
    private static MainMgr curMgr;

    [SerializeField] private Canvas canvasLogin;
    [SerializeField] private Canvas canvasPopup;

    private GameObject goBtnGuest;
    private TextMeshProUGUI txtState;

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

    void Awake()
    {
        curMgr = this;
    }

    void Start()
    {
        SingleMgr.Instance.Init();
        Localize();
        SetLoginUi(1);
        SingleMgr.Instance.InitializeSDK();
    }

    private void Localize()
    {
        goBtnGuest = canvasLogin.transform.Find("btnGuest").gameObject;
        goBtnGuest.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("login_guest");
        txtState = canvasLogin.transform.Find("txtState").GetComponent<TextMeshProUGUI>();

        Transform trfPopup = canvasPopup.transform;

        goPopup1 = trfPopup.Find("popup1").gameObject;
        txtPopup1Title = goPopup1.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtPopup1Msg = goPopup1.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
        txtPopup1Yes = goPopup1.transform.Find("btnYes/txt").GetComponent<TextMeshProUGUI>();

        goPopup2 = trfPopup.Find("popup2").gameObject;
        txtPopup2Title = goPopup2.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtPopup2Msg = goPopup2.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
        txtPopup2Yes = goPopup2.transform.Find("btnYes/txt").GetComponent<TextMeshProUGUI>();
        txtPopup2No = goPopup2.transform.Find("btnNo/txt").GetComponent<TextMeshProUGUI>();

        goPopupCheckNet = trfPopup.Find("popupCheckNet").gameObject;
        txtCheckNetTitle = goPopupCheckNet.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtCheckNetMsg = goPopupCheckNet.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
        txtCheckNetRetry = goPopupCheckNet.transform.Find("btnRetry/txt").GetComponent<TextMeshProUGUI>();

        goToast = trfPopup.Find("toast").gameObject;
        txtToast = goToast.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
    }

    public static bool IsMain()
    {
        return curMgr != null;
    }

    #region Login
    public static void SSetLoginUi(int istate)
    {
        if (curMgr != null)
        {
            curMgr.SetLoginUi(istate);
        }
    }

    private void SetLoginUi(int istate)
    {
        switch (istate)
        {
            case 0:
                goBtnGuest.SetActive(true);
                txtState.text = LocalizationText.GetText("login_select");
                break;
            case 1:
                goBtnGuest.SetActive(false);
                txtState.text = LocalizationText.GetText("login_ing");
                break;
            default:
                goBtnGuest.SetActive(false);
                txtState.text = FormatString.StringFormat(LocalizationText.GetText("login_succ"), SingleMgr.UserID);
                break;
        }
    }

    public void OnClickGuestLogin()
    {
        SetLoginUi(1);
        SingleMgr.AuthAnonymous();
    }

    public static void SPlatformLoginSucc()
    {
        if (curMgr != null)
        {
            curMgr.SetLoginUi(2);
        }
    }

    public static void SLoginFail()
    {
        if (curMgr != null)
        {
            curMgr.SetLoginUi(0);
        }
    }
    #endregion

    #region Popup
    public static void SOpenPopup1Button(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (curMgr != null)
        {
            curMgr.OpenPopup1Button(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
    }

    private void OpenPopup1Button(string strmsg, System.Action actionyes, string strtitle, string stryes, bool bclose, float ftime)
    {
        CancelInvoke("ClosePopup1");
        txtPopup1Title.text = strtitle ?? LocalizationText.GetText("all_notice");
        txtPopup1Msg.text = strmsg;
        txtPopup1Yes.text = stryes ?? LocalizationText.GetText("all_confirm");
        actPopup1Yes = actionyes;
        bPopup1Close = bclose;
        goPopup1.SetActive(true);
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
        System.Action action = actPopup1Yes;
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

    public static void SOpenPopup2Button(string strmsg, System.Action actionyes = null, System.Action actionno = null, string strtitle = null, string stryes = null, string strno = null)
    {
        if (curMgr != null)
        {
            curMgr.OpenPopup2Button(strmsg, actionyes, actionno, strtitle, stryes, strno);
        }
    }

    private void OpenPopup2Button(string strmsg, System.Action actionyes, System.Action actionno, string strtitle, string stryes, string strno)
    {
        txtPopup2Title.text = strtitle ?? LocalizationText.GetText("all_notice");
        txtPopup2Msg.text = strmsg;
        txtPopup2Yes.text = stryes ?? LocalizationText.GetText("all_confirm");
        txtPopup2No.text = strno ?? LocalizationText.GetText("all_cancel");
        actPopup2Yes = actionyes;
        actPopup2No = actionno;
        goPopup2.SetActive(true);
    }

    public void OnClickPopup2Yes()
    {
        System.Action action = actPopup2Yes;
        goPopup2.SetActive(false);
        if (action != null)
        {
            action();
        }
    }

    public void OnClickPopup2No()
    {
        System.Action action = actPopup2No;
        goPopup2.SetActive(false);
        if (action != null)
        {
            action();
        }
    }

    public static void SOpenPopupCheckNet(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (curMgr != null)
        {
            curMgr.OpenPopupCheckNet(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
    }

    private void OpenPopupCheckNet(string strmsg, System.Action actionyes, string strtitle, string stryes, bool bclose, float ftime)
    {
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

    public static void SOpenToast(string strmsg, float ftime = 2f)
    {
        if (curMgr != null)
        {
            curMgr.CancelInvoke("CloseToast");
            curMgr.txtToast.text = strmsg;
            curMgr.goToast.SetActive(true);
            curMgr.Invoke("CloseToast", ftime);
        }
    }

    private void CloseToast()
    {
        goToast.SetActive(false);
    }
    #endregion
}
