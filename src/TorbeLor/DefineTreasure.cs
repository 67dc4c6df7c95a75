/*
 * Defines treasure rows and the treasure enhance and sell payloads. LocalDatas builds six rows
 * with id 1..6, maxLv 50, and a value and increment of 10,000 each, then assigns an effect type
 * per row. Rarity is never set and stays 0.
 */
using UnityEngine;


namespace TorbeLor
{
    [System.Serializable]
    public class dTreasure
    {
        public int id;
        public int rarity;
        public int maxLv;
        public eEffectType abilityType;
        public long abilityValue;
        public long abilityValueInc;


        /// <summary>
        /// These stay false and 0 in every row LocalDatas builds.
        /// </summary>
        public bool have;
        public int count;
        public int level;


        public static dTreasure[] LocalDatas()
        {
            dTreasure[] table = new dTreasure[6];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = new dTreasure();

                table[i].id = (i + 1);
                table[i].maxLv = 50;

                table[i].abilityValue = 10000;
                table[i].abilityValueInc =10000;
            }

            table[0].abilityType = eEffectType.AtkBuff;
            table[1].abilityType = eEffectType.HpBuff;
            // Rows 1 and 2 both carry HpBuff with identical values and differ only by id.
            table[2].abilityType = eEffectType.HpBuff;
            table[3].abilityType = eEffectType.GoldDropRate;
            table[4].abilityType = eEffectType.ExpDropRate;
            table[5].abilityType = eEffectType.ChestDropRate;


            return table;
        }
    }

    [System.Serializable]
    public class nTreasureEnhanceReturn
    {
        public nIdLvInfo playGearTreasure;
    }

    [System.Serializable]
    public class nTreasureSellReturn
    {
        public cGoodsData playCurrency;
        public nIdLvInfo playGearTreasure;
    }
}
