/*
 * Defines costume pieces, costume sets, color selections and the costume and color response
 * payloads. Each builder gives every row a default ability in one loop and then overrides the
 * first few rows by hand, so rows past the overrides keep the loop defaults. Each set row lists
 * the ids of four pieces.
 */
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dCostumeSet
    {
        public int id;
        public eEffectType abilityType;
        public int abilityValue;
        public int[] set;

        /// <summary>
        /// Three sets covering piece ids 1–4, 5–8 and 9–12 (value = i*4, plus 1..4), the same id
        /// range as the 12-row dCostume tables. All three rows have their loop default of AtkBase
        /// 10,000 overwritten below.
        /// </summary>
        public static dCostumeSet[] LocalClothes()
        {
            dCostumeSet[] table = new dCostumeSet[3];

            for ( int i=0; i < table.Length; i++)
            {
                table[i] = new dCostumeSet();

                table[i].id = i + 1;
                int value = i * 4;
                table[i].set = new int[4] { value + 1, value + 2, value + 3, value + 4 };
                table[i].abilityType = eEffectType.AtkBase;
                table[i].abilityValue = 10000;
            }

            table[0].abilityType = eEffectType.AtkBuff;
            table[0].abilityValue = 50000;
            table[1].abilityType = eEffectType.HpBuff;
            table[1].abilityValue = 50000;

            // Set 3 gives no ability: type None with value 0.
            table[2].abilityType = eEffectType.None;
            table[2].abilityValue = 0;

            return table;
        }

        /// <summary>
        /// Uses the same four-id grouping as LocalClothes; here the AtkBuff value rises from 10,000
        /// to 30,000 to 50,000 across the three sets.
        /// </summary>
        public static dCostumeSet[] LocalWeapons()
        {
            dCostumeSet[] table = new dCostumeSet[3];

            for ( int i=0; i < table.Length; i++)
            {
                table[i] = new dCostumeSet();

                table[i].id = i + 1;
                int value = i * 4;
                table[i].set = new int[4] { value + 1, value + 2, value + 3, value + 4 };
                table[i].abilityType = eEffectType.AtkBase;
                table[i].abilityValue = 10000;
            }

            table[0].abilityType = eEffectType.AtkBuff;
            table[0].abilityValue = 10000;

            table[1].abilityType = eEffectType.AtkBuff;
            table[1].abilityValue = 30000;

            table[2].abilityType = eEffectType.AtkBuff;
            table[2].abilityValue = 50000;

            return table;
        }
    }

    [System.Serializable]
    public class dCostume
    {
        public int id;
        public string path;
        public eEffectType abilityType1;
        public int abilityValue1;
        public eEffectType abilityType2;
        public int abilityValue2;
        public bool have;

        /// <summary>
        /// Twelve pieces; rows 4–11 keep the loop defaults of AtkBuff 10,000 and HpBuff 10,000.
        /// path is never set and stays null.
        /// </summary>
        public static dCostume[] LocalClothes()
        {
            dCostume[] table = new dCostume[12];

            for ( int i=0; i < table.Length; i++)
            {
                table[i] = new dCostume();

                table[i].id = i + 1;
                table[i].abilityType1 = eEffectType.AtkBuff;
                table[i].abilityValue1 = 10000;
                table[i].abilityType2 = eEffectType.HpBuff;
                table[i].abilityValue2 = 10000;
            }

            // Rows 0 and 3 switch both types to None but keep a value of 10,000 in each slot, so
            // only the type marks them as having no ability.
            table[0].abilityType1 = eEffectType.None;
            table[0].abilityType2 = eEffectType.None;

            table[1].abilityType1 = eEffectType.AtkBuff;
            table[1].abilityValue1 = 50000;
            table[1].abilityType2 = eEffectType.None;

            table[2].abilityType1 = eEffectType.HpBuff;
            table[2].abilityValue1 = 30000;
            table[2].abilityType2 = eEffectType.None;

            table[3].abilityType1 = eEffectType.None;
            table[3].abilityType2 = eEffectType.None;

            return table;
        }

        /// <summary>
        /// Twelve pieces with AtkBuff 10,000 and no second ability. Only row 0 (None) and rows 2
        /// and 3 (20,000 and 30,000) end up different, since row 1 is reassigned the default.
        /// </summary>
        public static dCostume[] LocalWeapons()
        {
            dCostume[] table = new dCostume[12];

            for ( int i=0; i < table.Length; i++)
            {
                table[i] = new dCostume();

                table[i].id = i + 1;
                table[i].abilityType1 = eEffectType.AtkBuff;
                table[i].abilityValue1 = 10000;
                table[i].abilityType2 = eEffectType.None;
            }
            
            table[0].abilityType1 = eEffectType.None;
            table[0].abilityType2 = eEffectType.None;

            table[1].abilityType1 = eEffectType.AtkBuff;
            table[1].abilityValue1 = 10000;
            table[1].abilityType2 = eEffectType.None;

            table[2].abilityType1 = eEffectType.AtkBuff;
            table[2].abilityValue1 = 20000;
            table[2].abilityType2 = eEffectType.None;

            table[3].abilityType1 = eEffectType.AtkBuff;
            table[3].abilityValue1 = 30000;
            table[3].abilityType2 = eEffectType.None;

            return table;
        }
    }

    [System.Serializable]
    public class nColorSet
    {
        public int hairColor;
        public int topColor;
        public int eyeColor;
    }

    [System.Serializable]
    public class nCostumeReturn
    {
        public cGoodsData playCurrency;
        public cPlayCostume playCostumeInfo;
    }

    [System.Serializable]
    public class nColorComposeReturn
    {
        public int result;
        public nIdCnt[] playColorHair;
        public nIdCnt[] playColorTop;
        public nIdCnt[] playColorEye;

    }

}
