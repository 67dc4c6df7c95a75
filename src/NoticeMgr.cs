/*
 * Sets the notice title on the main button and on the notice canvas when Localize runs. Static
 * calls reach the instance registered in Awake.
 */
using UnityEngine;
using TMPro;

public class NoticeMgr : MonoBehaviour
{
    private static NoticeMgr curMgr;

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;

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
        txtMainT.text = LocalizationText.GetText("notice_title");

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("notice_title");
    }
}
