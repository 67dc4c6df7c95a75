/*
 * Cell showing a row of consumable boxes for one itemID. Each GoodsItem child is a slot filled
 * from BagMgr's consume id, with its count and a "new" badge. A selection frame sits over the slot
 * holding the selected item. Tapping a slot plays a sound and passes its child index to BagMgr.
 */
using System.Numerics;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EnhancedUI.EnhancedScroller;
using TorbeLor;

public class EScrConsume : EScrCell
{
    //UI
    RectTransform   rtrfSelect;

    GoodsItem[]     goodsItems;
    RectTransform[] rtrfGoodsItems;

    GameObject[]    objBadges;

    public override void InitCell()
    {
        Transform trf = transform;

        rtrfSelect = trf.Find("select").GetComponent<RectTransform>();

        Transform trfBadges = trf.Find("badges");

        // Exactly four badges are looked up, and SetData indexes them by GoodsItem slot. The cell
        // must therefore have at most four GoodsItem children.
        objBadges = new GameObject[4];
        objBadges[0] = trfBadges.Find("badge0").gameObject;
        objBadges[1] = trfBadges.Find("badge1").gameObject;
        objBadges[2] = trfBadges.Find("badge2").gameObject;
        objBadges[3] = trfBadges.Find("badge3").gameObject;

        // Passing true finds inactive children too, so slots hidden by an earlier SetData keep
        // their index.
        goodsItems = trf.GetComponentsInChildren<GoodsItem>(true);
        rtrfGoodsItems = new RectTransform[goodsItems.Length];

        for (int i = 0; i < rtrfGoodsItems.Length; i++)
            rtrfGoodsItems[i] = goodsItems[i].GetComponent<RectTransform>();
    }

    public override void RefreshCellView()
    {
        SetData(itemID);
    }

    public override void SetData(int itemid)
    {
        itemID = itemid;
        int selectIndex = -1;

        for (int i = 0; i < goodsItems.Length; i++)
        {
            int iConsume = BagMgr.SGetConsumeId(itemid, i);

            // A negative consume id marks an empty slot. It is hidden, its GoodsItem data is
            // released and its badge is turned off.
            if (iConsume < 0)
            {
                goodsItems[i].gameObject.SetActive(false);
                goodsItems[i].ReleaseData();

                objBadges[i].SetActive(false);
            }
            else
            {
                DataHandler.GetBox(iConsume);
                int count = DataHandler.GetBoxCount(iConsume);

                goodsItems[i].gameObject.SetActive(true);
                goodsItems[i].SetGoods(600, iConsume, count, false);

                objBadges[i].SetActive(DataHandler.IsBoxNew(iConsume));

                if(BagMgr.SIsSelectConsume(iConsume))
                {
                    selectIndex = i;
                }
            }
        }

        // The frame moves to the last slot whose consumable is selected, or is hidden if none is.
        if(selectIndex >= 0)
        {
            rtrfSelect.anchoredPosition = rtrfGoodsItems[selectIndex].anchoredPosition;
            rtrfSelect.gameObject.SetActive(true);
        }
        else
        {
            rtrfSelect.gameObject.SetActive(false);
        }
    }

    public void OnBtnSelect(int ichildindex)
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        BagMgr.SSelectConsume(itemID, ichildindex);
    }
}
