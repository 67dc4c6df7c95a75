/*
 * Serializable attendance data: dSysAttend lists the per-day rewards for an attend type, alongside
 * the request and return shapes for the server.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dSysAttend
    {
        public int attendType;          // 1 = ten days, 2 = every day
        public dSysAttendDay[] rewards;

        public static dSysAttend[] LocalDatas()
        {
            // Builds two types: type 1 with 10 days and type 2 with 7. Day d gets one gold reward
            // of 1000 × d, so day 7 of either type gives 7000.
            dSysAttend[] table = new dSysAttend[2];
            int[] days = new int[] { 10, 7 };
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = new dSysAttend();
                table[i].attendType = i + 1;
                // rewards[d] holds day d + 1, so the array index is one below the day number.
                table[i].rewards = new dSysAttendDay[days[i]];
                for (int d = 0; d < days[i]; d++)
                {
                    table[i].rewards[d] = new dSysAttendDay();
                    table[i].rewards[d].day = d + 1;
                    table[i].rewards[d].rewards = new nReward[1]
                    {
                        new nReward((int)eGoodsType.g031Gold, (int)eGoldType.g00_Access, 1000 * (d + 1)),
                    };
                }
            }

            return table;
        }
    }

    [System.Serializable]
    public class dSysAttendDay
    {
        public int day;
        public nReward[] rewards;
    }

    [System.Serializable]
    public class cAttend
    {
    }

    [System.Serializable]
    public class AttendTypeRequest
    {
        public int attendType;
    }

    [System.Serializable]
    public class AttendInfoReturn
    {
        public cGoodsData playCurrency;
    }
}
