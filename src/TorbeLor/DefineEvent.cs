/*
 * Serializable event data. Each of the three Local builders returns a dSysEvent with id 1, so each
 * event reads as running.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dSysEvent
    {
        public int id;                  // 0 = no event running

        /// <summary>
        /// Each call makes a new object, so a caller can change one without touching the others.
        /// </summary>
        public static dSysEvent LocalTrade()
        {
            dSysEvent data = new dSysEvent();
            data.id = 1;
            return data;
        }

        public static dSysEvent LocalRaise()
        {
            dSysEvent data = new dSysEvent();
            data.id = 1;
            return data;
        }

        public static dSysEvent LocalRoulette()
        {
            dSysEvent data = new dSysEvent();
            data.id = 1;
            return data;
        }
    }

    [System.Serializable]
    public class cEventItem
    {
        public int item;
    }

    [System.Serializable]
    public class cRewardEvent
    {
    }
}
