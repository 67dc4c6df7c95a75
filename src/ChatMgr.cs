/*
 * Holds the chat log and the block list for the chat window. Initializing clears the log and
 * connects; connecting only sets a flag and posts a system line, and outside messages are taken
 * only while connected. Each message gets a rising serial id, and the log keeps the newest 100.
 * Every change rebuilds the scroller's id list, and the cells turn ids back into positions through
 * SGetChatIndex before reading fields by position. Picking another user's message offers to block
 * them, which drops their messages and adds them to the block list.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using EnhancedUI;

// The chat server is an outside service: this keeps the messages received, the blocked users
// and the connection state.
public class ChatMgr : MonoBehaviour
{
    private static ChatMgr curMgr;

    /// <summary>
    /// Cap on kept messages; the oldest is dropped when a new one makes 101.
    /// </summary>
    private const int I_ChatMax = 100;

    private class ChatData
    {
        public int id;
        public string userId;
        public string name;
        public string msg;
        public int icon;
        public int title;
        public int rank;
    }

    private class BlockData
    {
        public string userId;
        public string name;
    }

    [SerializeField] private TextMeshProUGUI txtMainT;
    [SerializeField] private Canvas canvasUI;
    [SerializeField] private EScrController escrChat;
    [SerializeField] private EScrController escrBlock;

    private TextMeshProUGUI txtT;
    private TextMeshProUGUI txtBlockT;

    private bool bInit = false;
    private bool bConnected = false;
    /// <summary>
    /// Serial ids are not reused, so a cell's id stays tied to one message as older ones are
    /// removed; finalizing does not reset the counter.
    /// </summary>
    private int iChatSerial = 0;
    private List<ChatData> chats = new List<ChatData>();
    private List<BlockData> blocks = new List<BlockData>();
    private string strSelectUser = null;

    SmallList<int> chatList = new SmallList<int>();
    SmallList<int> blockList = new SmallList<int>();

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
        txtMainT.text = LocalizationText.GetText("chat_title");

        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("chat_title");

        txtBlockT = canvasUI.transform.Find("txtBlockT").GetComponent<TextMeshProUGUI>();
        txtBlockT.text = LocalizationText.GetText("chat_blocklist");
    }

    #region Connection
    public static void SInitializeChat()
    {
        if (curMgr != null)
        {
            // The log is cleared before connecting, so the connect line comes first.
            curMgr.bInit = true;
            curMgr.chats.Clear();
            curMgr.Connect();
        }
    }

    public static void SConnectChat()
    {
        // Reconnecting works only after an initialize and before a finalize.
        if (curMgr != null && curMgr.bInit)
        {
            curMgr.Connect();
        }
    }

    public static void SFinalizeChat()
    {
        if (curMgr != null)
        {
            curMgr.bConnected = false;
            curMgr.bInit = false;
            curMgr.chats.Clear();
        }
    }

    private void Connect()
    {
        // A second connect posts no second system line.
        if (bConnected)
        {
            return;
        }
        bConnected = true;
        // The system line has an empty user id, so SelectChat will not offer to block it, and its
        // title is -1.
        AddChat(string.Empty, LocalizationText.GetText("chat_system"), LocalizationText.GetText("chat_connect"), 0, -1, 0);
    }

    // a message from another player, as the chat service hands it in
    public static void SReceiveChat(string struserid, string strname, string strmsg, int iicon, int ititle, int irank)
    {
        // Messages that arrive while not connected are dropped, not queued.
        if (curMgr != null && curMgr.bConnected)
        {
            curMgr.AddChat(struserid, strname, strmsg, iicon, ititle, irank);
        }
    }

    private void AddChat(string struserid, string strname, string strmsg, int iicon, int ititle, int irank)
    {
        // Messages from blocked users are dropped before they get an id.
        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i].userId == struserid)
            {
                return;
            }
        }

        iChatSerial++;
        chats.Add(new ChatData() { id = iChatSerial, userId = struserid, name = strname, msg = strmsg, icon = iicon, title = ititle, rank = irank });
        if (chats.Count > I_ChatMax)
        {
            // Index 0 is the oldest message.
            chats.RemoveAt(0);
        }
        LoadChat();
    }

    private void LoadChat()
    {
        chatList.Clear();
        for (int i = 0; i < chats.Count; i++)
        {
            chatList.Add(chats[i].id);
        }
        escrChat.LoadDatas(chatList);
    }
    #endregion

    #region Chat list
    /// <summary>
    /// Searches from id to position; gives -1 when the message was trimmed or removed, which the
    /// getters then treat as empty.
    /// </summary>
    public static int SGetChatIndex(int itemid)
    {
        if (curMgr != null)
        {
            for (int i = 0; i < curMgr.chats.Count; i++)
            {
                if (curMgr.chats[i].id == itemid)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    private static ChatData GetChat(int idx)
    {
        if (curMgr == null || idx < 0 || idx >= curMgr.chats.Count)
        {
            return null;
        }
        return curMgr.chats[idx];
    }

    public static string SGetChatId(int idx)
    {
        ChatData chat = GetChat(idx);
        return chat != null ? chat.userId : string.Empty;
    }

    public static string SGetChatName(int idx)
    {
        ChatData chat = GetChat(idx);
        return chat != null ? chat.name : string.Empty;
    }

    public static string SGetChatMsg(int idx)
    {
        ChatData chat = GetChat(idx);
        return chat != null ? chat.msg : string.Empty;
    }

    public static int SGetChatIcon(int idx)
    {
        ChatData chat = GetChat(idx);
        return chat != null ? chat.icon : 0;
    }

    public static int SGetChatTitle(int idx)
    {
        ChatData chat = GetChat(idx);
        // A missing message gives title -1; the other getters give an empty string or 0.
        return chat != null ? chat.title : -1;
    }

    public static int SGetChatRank(int idx)
    {
        ChatData chat = GetChat(idx);
        return chat != null ? chat.rank : 0;
    }

    // a message picked: offer to block its sender
    public static void SSelectChat(int itemid)
    {
        if (curMgr != null)
        {
            curMgr.SelectChat(itemid);
        }
    }

    private void SelectChat(int itemid)
    {
        ChatData chat = GetChat(SGetChatIndex(itemid));
        // System lines (empty id) and the player's own messages are ignored.
        if (chat == null || string.IsNullOrEmpty(chat.userId) || chat.userId == DataHandler.PlayData.userCode)
        {
            return;
        }
        strSelectUser = chat.userId;
        GameUIMgr.SOpenPopup2Button(FormatString.StringFormat(LocalizationText.GetText("chat_block_ask"), chat.name), BlockUser);
    }

    private void BlockUser()
    {
        // The name comes from the first remaining message by that user; if all of them were
        // trimmed since the pick, nothing is blocked.
        int idx = chats.FindIndex(x => x.userId == strSelectUser);
        if (idx < 0)
        {
            return;
        }
        blocks.Add(new BlockData() { userId = strSelectUser, name = chats[idx].name });
        // Every message from that user is removed, not just the one picked.
        chats.RemoveAll(x => x.userId == strSelectUser);
        strSelectUser = null;

        LoadChat();
        LoadBlock();
    }
    #endregion

    #region Block list
    private void LoadBlock()
    {
        blockList.Clear();
        for (int i = 0; i < blocks.Count; i++)
        {
            // Block entries are keyed by list position, so removing one shifts the later ones
            // down; the ids are rebuilt after each change.
            blockList.Add(i);
        }
        escrBlock.LoadDatas(blockList);
    }

    public static string SGetBlockUserName(int itemid)
    {
        if (curMgr != null && itemid >= 0 && itemid < curMgr.blocks.Count)
        {
            return curMgr.blocks[itemid].name;
        }
        return string.Empty;
    }

    public static void SUnblockUser(int itemid)
    {
        if (curMgr != null && itemid >= 0 && itemid < curMgr.blocks.Count)
        {
            curMgr.blocks.RemoveAt(itemid);
            curMgr.LoadBlock();
        }
    }
    #endregion
}
