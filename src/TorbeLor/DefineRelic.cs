/*
 * Serializable relic data: dSysRelic rows per part with ability and cost growth, dRelicEnhanceProp
 * success rates by level, cPlayRelic for a player's part levels, and the enhance request and
 * reply.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dSysRelic
    {
        public int relicType;
        public int part;                // 1~4 assist, 5 ancient
        public int abilityType;
        public int abilityValue;
        public int abilityValueInc;
        public int maxLv;
        public int buyingCnt;
        public int buyingCntInc;

        public static dSysRelic[] LocalDatas()
        {
            // Five rows for relic type 1, parts 1 to 5, each starting with value and increment
            // 10000, max level 10, and cost 10 growing by 5.
            dSysRelic[] table = new dSysRelic[5];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = new dSysRelic();
                table[i].relicType = 1;
                table[i].part = i + 1;
                table[i].abilityValue = 10000;
                table[i].abilityValueInc = 10000;
                table[i].maxLv = 10;
                table[i].buyingCnt = 10;
                table[i].buyingCntInc = 5;
            }

            // Parts 1 to 4 get attack, hp, gold drop and exp drop; part 5 becomes skill damage
            // with value and increment 50000 and a cost of 50 growing by 10.
            table[0].abilityType = (int)eEffectType.AtkBuff;
            table[1].abilityType = (int)eEffectType.HpBuff;
            table[2].abilityType = (int)eEffectType.GoldDropRate;
            table[3].abilityType = (int)eEffectType.ExpDropRate;
            table[4].abilityType = (int)eEffectType.SkillDamage;
            table[4].abilityValue = 50000;
            table[4].abilityValueInc = 50000;
            table[4].buyingCnt = 50;
            table[4].buyingCntInc = 10;

            return table;
        }
    }

    [System.Serializable]
    public class dRelicEnhanceProp
    {
        public int lv;
        public int prop;                // 1000000 = 100%

        public static dRelicEnhanceProp[] LocalDatas()
        {
            dRelicEnhanceProp[] table = new dRelicEnhanceProp[10];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = new dRelicEnhanceProp();
                table[i].lv = i + 1;
                // Falls by 50000 per level: level 1 is 1000000 (100%), level 2 is 950000, and
                // level 10 is 550000 (55%).
                table[i].prop = 1000000 - (i * 50000);
            }

            return table;
        }
    }

    /// <summary>
    /// One level field per part, matching dSysRelic parts 1 to 4 and 5.
    /// </summary>
    [System.Serializable]
    public class cPlayRelic
    {
        public int relicType;
        public int assistLv1;
        public int assistLv2;
        public int assistLv3;
        public int assistLv4;
        public int ancientLv;
        public int nextRelic;           // part to enhance next: 1~4 assist, 5 ancient
    }

    [System.Serializable]
    public class nMaskEnhancePost
    {
        public int relicType;
        public bool isUpgrade;
    }

    [System.Serializable]
    public class nMaskEnhanceReturn
    {
        public cGoodsData playCurrency;
        public cPlayRelic playRelic;
    }
}
