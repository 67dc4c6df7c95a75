/*
 * Sets the localized title and close-button text of a goods-info canvas. It finds both labels by
 * child name each time SLocalize runs.
 */
using UnityEngine;
using TMPro;

public class GoodsInfo : MonoBehaviour
{
    private static GoodsInfo curMgr;

    [SerializeField] private Canvas canvasUI;

    private TextMeshProUGUI txtT;
    private TextMeshProUGUI txtClose;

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
        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("goodsinfo_title");

        // The close label is the "txt" child of "btnClose", a path one level deeper than the
        // title's.
        txtClose = canvasUI.transform.Find("btnClose").Find("txt").GetComponent<TextMeshProUGUI>();
        txtClose.text = LocalizationText.GetText("all_close");
    }
}
