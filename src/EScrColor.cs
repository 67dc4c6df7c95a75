/*
 * Cell showing a row of colour swatches for one itemID under the current iType. Each Button child
 * is one slot, filled from CustomizeMgr's colour id for that slot with its colour and owned count.
 * A selection frame is moved onto the slot holding the selected colour. Slot i is the i-th Button
 * found by GetComponentsInChildren, and OnBtnSelect passes that index on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EnhancedUI.EnhancedScroller;
using TorbeLor;

public class EScrColor : EScrCell
{
    // 좌표 설정만 필요해서 RectTransform 사용
    RectTransform rtrfSelect;

    RectTransform[] rtrfItems;

    Image[] imgColors;
    TextMeshProUGUI[] txtCounts;

    public override void InitCell()
    {
        Transform trf = transform;

        rtrfSelect = trf.Find("select").GetComponent<RectTransform>();

        Button[] btns = trf.GetComponentsInChildren<Button>();
        rtrfItems = new RectTransform[btns.Length];

        imgColors = new Image[btns.Length];
        txtCounts = new TextMeshProUGUI[btns.Length];

        for (int i = 0; i < btns.Length; i++)
        {
            rtrfItems[i] = btns[i].GetComponent<RectTransform>();
            imgColors[i] = btns[i].GetComponent<Image>();
            txtCounts[i] = rtrfItems[i].Find("txtCount").GetComponent<TextMeshProUGUI>();
        }
    }

    public override void RefreshCellView()
    {
        SetData(itemID);
    }

    public override void SetData(int itemid)
    {
        itemID = itemid;

        int selectIndex = -1;

        for (int i = 0; i < imgColors.Length; i++)
        {
            int iColor = CustomizeMgr.SGetColorId(iType, itemid, i);

            // A negative colour id means the slot is empty, so its swatch is hidden.
            if (iColor < 0)
            {            
                imgColors[i].gameObject.SetActive(false);
            }
            else
            {
                dColor d = DataHandler.GetColorData(iColor);
                int count = DataHandler.GetColorCount(iType, iColor);

                imgColors[i].gameObject.SetActive(true);

                // If several slots hold selected colours, the last one wins.
                if (CustomizeMgr.SIsSelectColor(iType, iColor))
                {
                    selectIndex = i;
                }
            
                imgColors[i].color = d.realColor;
                txtCounts[i].text = count.ToString();
            }            
        }

        // The frame takes the selected slot's anchored position, for example slot 2's when slot 2
        // matches. With no match the frame is hidden.
        if (selectIndex >= 0)
        {
            rtrfSelect.anchoredPosition = rtrfItems[selectIndex].anchoredPosition;
            rtrfSelect.gameObject.SetActive(true);
        }
        else
        {
            rtrfSelect.gameObject.SetActive(false);
        }
    }

    public void OnBtnSelect(int ichildindex)
    {
        CustomizeMgr.SSelectColor(iType, itemID, ichildindex);
    }
}
