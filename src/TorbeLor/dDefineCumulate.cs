/*
 * Builds the player level table and fixed upgrade-interval settings.
 */
using UnityEngine;
using System.Numerics;

namespace TorbeLor
{
    [System.Serializable]
    public class dPlayerLv
    {
        // 누적값
        public int lv;

        /// <summary>
        /// Each call allocates 40,000 new rows with lv 1..40,000.
        /// </summary>
        public static dPlayerLv[] LocalDatas()
        {
            dPlayerLv[] table = new dPlayerLv[40000];

            for (int i = 0; i < table.Length; i++)
            {
                table[i] = new dPlayerLv();
                table[i].lv = (i + 1);
            }

            return table;
        }
    }

    [System.Serializable]
    public class dIntervals
    {
        public int interval;
        public int abilityValue;
        public int abilityValueInc;
        public int buyingCnt;
        public int buyingCntInc;


        public dIntervals(bool isGold)
        {
            // Both branches set interval 0, abilityValue 0 and abilityValueInc 1, and differ only
            // in cost: gold uses 100 plus 5, silver uses 1 plus 0. The gold values match row 0 of
            // dCharStat.LocalStats.
            if (isGold == true)
            {
                // 골드 리스트
                this.interval = 0;
                this.abilityValue = 0;
                this.abilityValueInc = 1;
                this.buyingCnt = 100;
                this.buyingCntInc = 5;
            }
            else
            {
                // 실버 리스트
                this.interval = 0;
                this.abilityValue = 0;
                this.abilityValueInc = 1;
                this.buyingCnt = 1;
                this.buyingCntInc = 0;
            }
        }
        
    }
}
