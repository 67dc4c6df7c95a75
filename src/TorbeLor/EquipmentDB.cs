/*
 * Defines per-dungeon player progress, the data for one dungeon attempt, and the result payload.
 * That payload returns updated currency, progress for each dungeon, and the awaken and guardian
 * records.
 */
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class cPlayerDungeonInfo
    {
        public int sid;
        public int lv;
        public int ticket;
        public int ticketUsed;
        public int dailyTry;
        public int totalTry;
        public int dailyClear;
        public int totalClear;
        public int dailyFail;
        public int totalFail;

        public static cPlayerDungeonInfo LocalData()
        {
            // Only lv is set to 1; every counter is 0, and sid is not assigned so it stays 0.
            return new cPlayerDungeonInfo()
            {
                lv = 1,
                ticket = 0,
                ticketUsed = 0,
                dailyTry = 0,
                totalTry = 0,
                dailyClear = 0,
                totalClear = 0,
                dailyFail = 0,
                totalFail = 0
            };
        }
    }

    



    public class nDungeonTryInfo
    {
        public int lv;
        public bool clear;
        public bool isSkip;
        public int skipCnt;
        public int preset;
        public int petPreset;
        public int extraPreset;
        public float bonus;
        public int sid;

        /// <summary>
        /// The only constructor that sets isSkip, skipCnt and bonus; sid stays 0. The skill
        /// argument is stored as preset.
        /// </summary>
        public nDungeonTryInfo(int lv, bool clear, bool isskip, int skipcnt, int skill, int pet, int extra, float ibonus)
        {
            this.lv = lv;
            this.clear = clear;
            this.isSkip = isskip;
            this.skipCnt = skipcnt;
            this.preset = skill;
            this.petPreset = pet;
            this.extraPreset = extra;
            this.bonus = ibonus;
        }

        /// <summary>
        /// Leaves isSkip false, and skipCnt, bonus and sid at 0.
        /// </summary>
        public nDungeonTryInfo(int lv, bool clear, int skill, int pet, int extra)
        {
            this.lv = lv;
            this.clear = clear;
            this.preset = skill;
            this.petPreset = pet;
            this.extraPreset = extra;
        }

        /// <summary>
        /// Like the five-argument form but also sets sid. lv comes before sid and both are int, so
        /// swapping them still compiles.
        /// </summary>
        public nDungeonTryInfo(int lv,int sid, bool clear, int skill, int pet, int extra)
        {
            this.lv = lv;
            this.sid = sid;
            this.clear = clear;
            this.preset = skill;
            this.petPreset = pet;
            this.extraPreset = extra;
        }

    }

    public class nDungeonResultReturn
    {
        public cGoodsData playCurrency;                 // 플레이어 재화
        public cPlayerDungeonInfo playDgGold;           // 돈던전
        public cPlayerDungeonInfo playDgReinStone;      // 돌던전
        public cPlayerDungeonInfo playDgPet;            // 넣던전
        public cPlayerDungeonInfo playDgAwakenStone;    // 각던전
        public cPlayerDungeonInfo playDgAwaken;         // 각성 던전
        public cPlayerDungeonInfo playDgRelic;          // 유물 던전
        public cAwakenData playAwaken;
        public cPlayerDungeonInfo playDgGuardian;       // 수호신 던전
        public cPlayGuardian playGuardian;
    }

}
