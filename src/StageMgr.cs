/*
 * Labels the stage screen's main title: Awake registers the instance, and SLocalize sets the text
 * when one exists.
 */
using UnityEngine;
using TMPro;

public class StageMgr : MonoBehaviour
{
    private static StageMgr curMgr;

    [SerializeField] private TextMeshProUGUI txtMainT;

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
        txtMainT.text = LocalizationText.GetText("stage_title");
    }
}
