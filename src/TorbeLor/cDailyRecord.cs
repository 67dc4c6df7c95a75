/*
 * Holds one set of daily activity counters and stores it in "pr.es3" under a single fixed key;
 * cTotalRecord uses the same file under a different key. The key carries no server number. Load
 * seeds the key when it is missing, preferring a caller-supplied record over a blank one. It then
 * always reads the stored copy back, so the returned object is a freshly loaded instance rather
 * than prevData itself.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [Serializable]
    public class cDailyRecord
    {
        public const string PrefsKey = "cDailyRecord";

        public int attendCnt;
        public int monsterKill;
        public int gachaWeaponCnt;
        public int gachaArmorCnt;
        public int gachaAccCnt;
        public int gachaTreasureCnt;
        public int composeWeaponCnt;
        public int composeArmorCnt;
        public int composeAccCnt;
        public int enhanceGoldAtk;
        public int enhanceGoldHp;
        public int clearDailyQuest;
        public int playTime;

        /// <summary>
        /// Every counter is set to zero, the same values a plain new instance already holds.
        /// </summary>
        public static cDailyRecord LocalData()
        {
            return new cDailyRecord()
            {
                attendCnt = 0,
                monsterKill = 0,
                gachaWeaponCnt = 0,
                gachaArmorCnt = 0,
                gachaAccCnt = 0,
                gachaTreasureCnt = 0,
                composeWeaponCnt = 0,
                composeArmorCnt = 0,
                composeAccCnt = 0,
                enhanceGoldAtk = 0,
                enhanceGoldHp = 0,
                clearDailyQuest = 0,
                playTime = 0
            };
        }

        public void Save()
        {
            ES3.Save<cDailyRecord>(PrefsKey, this, "pr.es3");
        }

        /// <summary>
        /// prevData is consulted only when nothing is stored yet; an existing stored entry always
        /// wins.
        /// </summary>
        public static cDailyRecord Load(cDailyRecord prevData)
        {
            if (ES3.KeyExists(PrefsKey, "pr.es3") == false)
            {
                if (prevData != null)
                {
                    ES3.Save<cDailyRecord>(PrefsKey, prevData, "pr.es3");
                }
                else
                    ES3.Save<cDailyRecord>(PrefsKey, new cDailyRecord(), "pr.es3");
               
            }

            cDailyRecord data = ES3.Load<cDailyRecord>(PrefsKey, "pr.es3");

            return data;
        }
    }
    
}
