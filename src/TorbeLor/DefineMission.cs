using System;
using UnityEngine;

namespace TorbeLor
{
    // mission/clear: request nIdLv (sid = mission id)
    [System.Serializable]
    public class MissionClearReturn
    {
        public cGoodsData playCurrency;
        public int missionId;               // the mission now open
        public nGoods[] rewards;            // what the mission gave, already in playCurrency
    }
}
