/*
 * Holds lifetime activity counters: the daily ones plus mission level and progress, two more
 * compose counts and a rename count. It is stored under one fixed key in "pr.es3", the same file
 * cDailyRecord uses with its own key, and carries no server number. Load seeds the key from
 * prevData, or from a blank record, only when nothing is stored, then reads the stored copy back.
 */
using System;
using TorbeLor;
using UnityEngine;

namespace TorbeLor
{
    [Serializable]
    public class cTotalRecord
    {
        public const string PrefsKey = "cTotalRecord";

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
        public int missionLv;
        public int missionProgress;
        public int composeIris;
        public int composePetSpirit;
        public int renameCnt;
        

        /// <summary>
        /// Sets sixteen counters to zero by name; composePetSpirit and renameCnt keep their default
        /// of 0, so the result is all zeros.
        /// </summary>
        public static cTotalRecord LocalData()
        {
            return new cTotalRecord()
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
                playTime = 0,
                missionLv = 0,
                missionProgress = 0,
                composeIris = 0
            };
        }

        public void Save()
        {
            ES3.Save<cTotalRecord>(PrefsKey, this, "pr.es3");
        }

        /// <summary>
        /// An existing stored record always wins over prevData.
        /// </summary>
        public static cTotalRecord Load(cTotalRecord prevData)
        {
            if (ES3.KeyExists(PrefsKey, "pr.es3") == false)
            {
                if (prevData != null)
                {
                    ES3.Save<cTotalRecord>(PrefsKey, prevData, "pr.es3");
                }
                else
                    ES3.Save<cTotalRecord>(PrefsKey, new cTotalRecord(), "pr.es3");
               
            }

            cTotalRecord data = ES3.Load<cTotalRecord>(PrefsKey, "pr.es3");

            return data;
        }
    }
}
