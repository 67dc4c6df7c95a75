/*
 * Chat line cell. SetData maps the message id to an index in ChatMgr, then shows the sender's icon
 * and the formatted sender name above the message. Tapping the cell selects that message by id.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EnhancedUI.EnhancedScroller;


public class EScrChat : EScrCell
{
    Image imgIcon;
    TextMeshProUGUI txtMsg;
    
    public override void InitCell()
    {
        Transform trf = transform;

        imgIcon = trf.Find("icon").GetComponent<Image>();
        
        txtMsg = trf.Find("txtMsg").GetComponent<TextMeshProUGUI>();       
    }

    public override void SetData(int itemid)
    {
        itemID = itemid;     
        int idx = ChatMgr.SGetChatIndex(itemid);

        // A negative index means the id wasn't found. The cell then keeps its previous icon, text
        // and active state.
        if (idx < 0)
            return;

        ChatMgr.SGetChatId(idx);
        string strname = ChatMgr.SGetChatName(idx);
        string strmsg = ChatMgr.SGetChatMsg(idx);
        int iIcon = ChatMgr.SGetChatIcon(idx);
        int iTitle = ChatMgr.SGetChatTitle(idx);
        int iRank = ChatMgr.SGetChatRank(idx);

        gameObject.SetActive(true);

        imgIcon.sprite = AddressableMgr.GetPlayerIcon(iIcon);

        string userName = FormatString.GetChatName(iRank, iTitle, strname);
        // Joins the ranked, titled name and the message with a line break.
        txtMsg.text = FormatString.CombineStringWithBreakLine(userName, strmsg);
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        SetData(itemID);
    }


    public void BtnSelf()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        ChatMgr.SSelectChat(itemID);
    }
}
