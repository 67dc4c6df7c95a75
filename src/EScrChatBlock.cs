/*
 * Row in the blocked-user list. It shows one blocked user's name, and its button unblocks that
 * user by itemID.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EnhancedUI.EnhancedScroller;

public class EScrChatBlock : EScrCell
{
    GameObject goLineBottom;
    TextMeshProUGUI txtName;    

    public override void InitCell()
    {
        txtName = transform.Find("txtName").GetComponent<TextMeshProUGUI>();
        // The unblock label is set once here and set again by Localize when the language changes.
        transform.Find("btnUnblock").Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("chat_unblock");
    }

    public override void Localize()
    {
        transform.Find("btnUnblock").Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("chat_unblock");
    }

    public override void SetData(int itemid)
    {
        itemID = itemid;
        txtName.text = ChatMgr.SGetBlockUserName(itemid);
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        SetData(itemID);
    }

    public void BtnSelf()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        ChatMgr.SUnblockUser(itemID);
    }
}
