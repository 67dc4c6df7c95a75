/*
 * Small serializable records keyed by an int sid: one holds a count, one holds parallel sid and
 * count arrays, one holds a level, and one holds a level and a count together.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class nIdCnt
    {
        public int sid;
        public int cnt;

        public nIdCnt()
        {
        }

        public nIdCnt(int isid, int icnt)
        {
            sid = isid;
            cnt = icnt;
        }
    }

    [System.Serializable]
    public class nIdCnts
    {
        public int[] sids;
        public int[] cnts;

        public nIdCnts()
        {
        }

        public nIdCnts(int[] isids)
        {
            sids = isids;
        }

        /// <summary>
        /// Both arrays are kept as given, not copied, and their lengths are not checked; entry i of
        /// cnts goes with entry i of sids.
        /// </summary>
        public nIdCnts(int[] isids, int[] icnts)
        {
            sids = isids;
            cnts = icnts;
        }
    }

    [System.Serializable]
    public class nIdLv
    {
        public int sid;
        public int lv;

        public nIdLv()
        {
        }

        public nIdLv(int isid)
        {
            sid = isid;
        }
    }

    [System.Serializable]
    public class nIdLvInfo
    {
        public int sid;
        public int lv;
        public int cnt;
    }
}
