/*
 * Defines gear rows and the response payloads for gear enhance, compose, awaken and extra-effect
 * actions. LocalDatas builds 28 rows whose rarity, grade, costs and ability amounts come from the
 * row index, while the ability types are drawn at random, so two calls can produce different
 * types. The two int cost fields are written to strings before serialization and parsed back
 * afterwards.
 */
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dGear : ISerializationCallbackReceiver
    {
        public int id;
        public int rarity;
        public int grade;
        public int maxAwaken;
        
        public int buyingCount;
        [SerializeField]
        protected string buyingCnt;
        public int buyingCountInc;
        [SerializeField]
        protected string buyingCntInc;

        public eEffectType abilityType1;
        public long abilityValue1;
        public long abilityValueInc1;

        public eEffectType abilityType2;
        public long abilityValue2;
        public long abilityValueInc2;

        public eEffectType abilityType3;
        public long abilityValue3;
        public long abilityValueInc3;


        public bool have;
        public int count;
        public int awaken;
        public int level;

        public int[] extraEffects;

        public static dGear[] LocalDatas()
        {
            dGear[] table = new dGear[28];

            for ( int i=0; i < table.Length; i++)
            {
                table[i] = new dGear();

                table[i].id = (i + 1);
                // Over 28 rows, rarity (i/4)+1 runs 1..7, so the cap of 7 applies only if the
                // table grows. Grade (i%4)+1 cycles 1..4. For i = 13 this gives rarity 4, grade 2,
                // buyingCount 80, buyingCountInc 40 and a second ability worth 20,000.
                table[i].rarity = (i / 4) + 1;

                if (table[i].rarity > 7)
                    table[i].rarity = 7;

                table[i].grade = (i % 4) + 1;
                // Three extra-effect slots, each starting at -1.
                table[i].extraEffects = new int[3] { -1 , -1 , -1};

                int value = table[i].rarity;

                table[i].buyingCount = 20 * value;
                table[i].buyingCountInc = 10 * value;


                // Random.Range with int arguments excludes its upper bound, so this picks type 11,
                // 12 or 13.
                table[i].abilityType1 = (eEffectType)Random.Range(11, 14);
                table[i].abilityValue1 = 1 * value;
                table[i].abilityValueInc1 = 1 * value;
                
                if ( table[i].rarity >= 4)
                {
                    // Rarity 4 and above (rows 12..27) draws a type from 24..100; lower rarities
                    // get None.
                    table[i].abilityType2 = (eEffectType)Random.Range(24, 101);
                    table[i].abilityValue2 = 5000 * value;
                    table[i].abilityValueInc2 = 5000 * value;
                }
                else
                    table[i].abilityType2 = eEffectType.None;

                if (table[i].rarity >= 6)
                {
                    // Rarity 6 and above (rows 20..27) draws a type from 21..23, with value 3,000
                    // times rarity, e.g. 21,000 at rarity 7.
                    table[i].abilityType3 = (eEffectType)Random.Range(21, 24);
                    table[i].abilityValue3 = 3000 * value;
                    table[i].abilityValueInc3 = 3000 * value;
                }
                else
                    table[i].abilityType3 = eEffectType.None;


            }

            return table;
        }

        #region ISerializationCallbackReceiver implementation
        public void OnBeforeSerialize()
        {
            // Both ints are converted every time, so a zero cost is saved as "0".
            this.buyingCnt = this.buyingCount.ToString();
            this.buyingCntInc = this.buyingCountInc.ToString();
        }

        public void OnAfterDeserialize()
        {
            if ( string.IsNullOrEmpty(this.buyingCnt) == false)
            {
                // int.Parse throws on non-numeric text or values outside the int range; an empty
                // string loads as 0 instead.
                this.buyingCount = int.Parse(this.buyingCnt);
            }
            else
            {
                this.buyingCount = 0;
            }

            this.buyingCnt = null;

            if (string.IsNullOrEmpty(this.buyingCntInc) == false)
            {
                this.buyingCountInc = int.Parse(this.buyingCntInc);
            }
            else
            {
                this.buyingCountInc = 0;
            }

            this.buyingCntInc = null;

        }
        #endregion
    }

    [System.Serializable]
    public class nGearEnhanceReturn
    {
        public cGoodsData playCurrency;
        public nIdLvInfo playGearWeapon;
        public nIdLvInfo playGearCape;
        public nIdLvInfo playGearHat;
        public nIdLvInfo playGearShoes;
        public nIdLvInfo playGearEarring;
        public nIdLvInfo playGearNecklace;
        public nIdLvInfo playGearRing;
    }

    /// <summary>
    /// Compose returns an array per gear slot plus a result list and a count, whereas enhance
    /// returns one entry per slot.
    /// </summary>
    [System.Serializable]
    public class nGearComposeReturn
    {
        public nGoods[] result;
        public nIdLvInfo[] playGearWeapon;
        public nIdLvInfo[] playGearCape;
        public nIdLvInfo[] playGearHat;
        public nIdLvInfo[] playGearShoes;
        public nIdLvInfo[] playGearEarring;
        public nIdLvInfo[] playGearNecklace;
        public nIdLvInfo[] playGearRing;
        public int composeCnt;
    }

    [System.Serializable]
    public class nGearAwakenReturn
    {
        public cGoodsData playCurrency;
        public nIdLvInfo[] playGearWeapon;
        public nIdLvInfo[] playGearCape;
        public nIdLvInfo[] playGearHat;
        public nIdLvInfo[] playGearShoes;
        public nIdLvInfo[] playGearEarring;
        public nIdLvInfo[] playGearNecklace;
        public nIdLvInfo[] playGearRing;
    }

    [System.Serializable]
    public class nGearEfcAddReturn
    {
        public cGoodsData playCurrency;
        public nIdLvInfo playGearWeapon;
        public nIdLvInfo playGearCape;
        public nIdLvInfo playGearHat;
        public nIdLvInfo playGearShoes;
        public nIdLvInfo playGearEarring;
        public nIdLvInfo playGearNecklace;
        public nIdLvInfo playGearRing;
    }

}
