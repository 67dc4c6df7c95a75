/*
 * Declares data shapes around saving. nSaveData bundles profile, currencies, box counts, a stat
 * snapshot, both record types and three event items. nSaveReturn carries a mail count,
 * RequestRecrod a kill count and play time, and RecordReturn the daily and total records.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class nSaveData 
    {
        public cPlayData playUser;
        public cGoodsData playCurrency;
        public nIdCnt[] playBox;        

        public nUserInfo playUserInfo;
        public cTotalRecord playRecordTotal;
        public cDailyRecord playRecordDaily;

        public cEventItem playEventRoulette;
        public cEventItem playEventRaise;
        public cEventItem playEventTrade;
    }

    [System.Serializable]
    public class nSaveReturn
    {
        public int mailCount;
    }

    [System.Serializable]
    public class RequestRecrod
    {
        public int monsterKill;
        public int playTime;

        public RequestRecrod(int imonkill, int itime)
        {
            monsterKill = imonkill;
            playTime = itime;
        }
    }

    [System.Serializable]
    public class RecordReturn
    {
        public cDailyRecord playRecordDaily;
        public cTotalRecord playRecordTotal;
    }
    
}
