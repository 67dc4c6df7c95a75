/*
 * Drives the login scene. It labels the login canvas, shows login progress, starts guest login,
 * and routes static popup calls to the scene's PopupSet. Start initialises SingleMgr, localizes,
 * and shows the in-progress state before initialising the SDK. The result then arrives through
 * SPlatformLoginSucc or SLoginFail. Each static call does nothing when no manager has registered
 * in Awake.
 */
using UnityEngine;
using TMPro;

public class MainMgr : MonoBehaviour
{
    private static MainMgr curMgr;

    [SerializeField] private Canvas canvasLogin;
    [SerializeField] private Canvas canvasPopup;

    private GameObject goBtnGuest;
    private TextMeshProUGUI txtState;

    private PopupSet popupSet;

    void Awake()
    {
        curMgr = this;
    }

    void Start()
    {
        SingleMgr.Instance.Init();
        // Localize must come before SetLoginUi, which uses the button and state text it finds.
        Localize();
        SetLoginUi(1);
        SingleMgr.Instance.InitializeSDK();
    }

    private void Localize()
    {
        goBtnGuest = canvasLogin.transform.Find("btnGuest").gameObject;
        goBtnGuest.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("login_guest");
        txtState = canvasLogin.transform.Find("txtState").GetComponent<TextMeshProUGUI>();

        popupSet = canvasPopup.GetComponent<PopupSet>();
        popupSet.Localize();
    }

    /// <summary>
    /// True once a login scene manager has registered in Awake.
    /// </summary>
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

    /// <summary>
    /// State 0 offers guest login, state 1 shows login in progress, and any other value shows
    /// success with the user id.
    /// </summary>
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
        // The guest button is hidden before AuthAnonymous runs, so it cannot be pressed twice.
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
    /// <summary>
    /// Popup calls made while no login scene manager exists are dropped.
    /// </summary>
    public static void SOpenPopup1Button(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (curMgr != null)
        {
            curMgr.popupSet.OpenPopup1Button(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
    }

    public static void SOpenPopup2Button(string strmsg, System.Action actionyes = null, System.Action actionno = null, string strtitle = null, string stryes = null, string strno = null)
    {
        if (curMgr != null)
        {
            curMgr.popupSet.OpenPopup2Button(strmsg, actionyes, actionno, strtitle, stryes, strno);
        }
    }

    public static void SOpenPopupCheckNet(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (curMgr != null)
        {
            curMgr.popupSet.OpenPopupCheckNet(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
    }

    public static void SOpenToast(string strmsg, float ftime = 2f)
    {
        if (curMgr != null)
        {
            curMgr.popupSet.OpenToast(strmsg, ftime);
        }
    }
    #endregion
}
