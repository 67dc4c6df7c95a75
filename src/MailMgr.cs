/*
 * Labels the mail button and mail screen and shows a badge with the count of waiting mails. Static
 * calls forward to the instance registered in Awake and do nothing without one.
 */
using UnityEngine;
using TMPro;

public class MailMgr : MonoBehaviour
{
    private static MailMgr curMgr;

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;

    private GameObject goMainBadge;
    private TextMeshProUGUI txtMailCount;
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

    /// <summary>
    /// This finds the badge and count text next to the title, so SetMailCount shows nothing until
    /// this has run.
    /// </summary>
    private void Localize()
    {
        txtMainT.text = LocalizationText.GetText("mail_title");
        goMainBadge = txtMainT.transform.parent.Find("badge").gameObject;
        txtMailCount = goMainBadge.transform.Find("txtCount").GetComponent<TextMeshProUGUI>();

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("mail_title");
    }

    // the count of mails waiting, from the last save answer
    public static void SSetMailCount()
    {
        if (curMgr != null)
        {
            curMgr.SetMailCount();
        }
    }

    private void SetMailCount()
    {
        if (goMainBadge == null)
        {
            return;
        }
        int icount = DataHandler.MailCount;
        // The badge shows only for a positive count, but the count text is written either way.
        goMainBadge.SetActive(icount > 0);
        txtMailCount.text = icount.ToString();
    }
}
