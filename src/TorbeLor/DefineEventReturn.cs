using System;
using UnityEngine;

namespace TorbeLor
{
    // event/trade: request nIdCnt (sid = trade event id, cnt = tickets traded)
    [System.Serializable]
    public class EventTradeReturn
    {
        public cGoodsData playCurrency;
        public cEventItem playEventTrade;   // tickets left
        public nGoods[] rewards;            // what the trade gave, already in playCurrency
    }

    // quest/grow: request nIdLv (sid = grow mission quest id)
    [System.Serializable]
    public class QuestGrowReturn
    {
        public cGoodsData playCurrency;
        public nGoods[] rewards;            // what the quest gave, already in playCurrency
    }
}
