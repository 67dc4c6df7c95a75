using System;
using UnityEngine;

namespace TorbeLor
{
    // attend/check: request nIdCnts (sids = the attendTypes asked)
    [System.Serializable]
    public class AttendCheckReturn
    {
        public nAttendState[] playAttend;
    }

    [System.Serializable]
    public class nAttendState
    {
        public int attendType;              // 1 = ten days, 2 = every day
        public int day;                     // days taken so far
        public bool isCheck;                // today's is taken
    }
}
