/*
 * Defines character stat upgrade rows and the player's awaken state. dCharStat keeps its purchase
 * count as a BigInteger that travels through the string buyingCnt during serialization, and
 * LocalStats and LocalLvPoints each build a fresh table from fixed values. cAwakenData holds three
 * rows of extra slots plus unlock flags. Its jagged extras array is copied into three flat arrays
 * before saving and rebuilt after loading, and Save and Load persist it with Easy Save (ES3) under
 * one key in one file.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.Serialization;

namespace TorbeLor
{
    [System.Serializable]
    public class dCharStat : ISerializationCallbackReceiver
    {
        public int id;
        public int sid;
        public eEffectType abilityType;
        public int maxLv;
        public int abilityValue;
        public int abilityValueInc;
        public BigInteger buyingCount;
        [SerializeField]
        protected string buyingCnt;
        public int buyingCntInc;
        public int condType;
        public int condValue;



        public int level;

        #region LocalDB
        /// <summary>
        /// Five rows with id 1..5; sid is left 0 and every row starts at level 1. Rows 2 to 4 are
        /// all CrtRate and differ only in cost and condition: buyingCount 100 / 10,000 / 100,000,
        /// increments 10 / 100 / 1,000, and condType 1 / 3 / 4.
        /// </summary>
        public static dCharStat[] LocalStats()
        {
            dCharStat[] table = new dCharStat[5];

            for ( int i=0; i < table.Length; i++)
            {
                table[i] = new dCharStat();

                table[i].id = (i + 1);
            }


            table[0].abilityType = eEffectType.AtkBase;
            table[0].maxLv = 5000;
            table[0].abilityValue = 0;
            table[0].abilityValueInc = 1;
            table[0].buyingCount = 100;
            table[0].buyingCntInc = 5;
            table[0].condType = 0;
            table[0].condValue = 0;

            table[0].level = 1;
            
            // hp
            table[1].abilityType = eEffectType.HpBase;
            table[1].maxLv = 20000;
            table[1].abilityValue = 0;
            table[1].abilityValueInc = 1000;
            table[1].buyingCount = 10;
            table[1].buyingCntInc = 1;
            table[1].condType = 0;
            table[1].condValue = 0;

            table[1].level = 1;

            // 치명 확률
            table[2].abilityType = eEffectType.CrtRate;
            table[2].maxLv = 1000;
            table[2].abilityValue = 1000;
            table[2].abilityValueInc = 1000;
            table[2].buyingCount = 100;
            table[2].buyingCntInc = 10;
            table[2].condType = 1;
            table[2].condValue = 100;

            table[2].level = 1;

            table[3].abilityType = eEffectType.CrtRate;
            table[3].maxLv = 1000;
            table[3].abilityValue = 1000;
            table[3].abilityValueInc = 1000;
            table[3].buyingCount = 10000;
            table[3].buyingCntInc = 100;
            table[3].condType = 3;
            table[3].condValue = 1000;

            table[3].level = 1;

            table[4].abilityType = eEffectType.CrtRate;
            table[4].maxLv = 1000;
            table[4].abilityValue = 1000;
            table[4].abilityValueInc = 1000;
            table[4].buyingCount = 100000;
            table[4].buyingCntInc = 1000;
            table[4].condType = 4;
            table[4].condValue = 1000;

            table[4].level = 1;


            return table;
        }

        
        /// <summary>
        /// Eight rows where id and sid both equal i+1. Every row filled below uses maxLv 100 with a
        /// buyingCount of 1 and a buyingCntInc of 0.
        /// </summary>
        public static dCharStat[] LocalLvPoints()
        {
            dCharStat[] table = new dCharStat[8];

            for ( int i=0; i < table.Length; i++)
            {
                table[i] = new dCharStat();

                table[i].id = (i + 1);
                table[i].sid = (i + 1);
            }

            // 기본 공격력 강화
            table[0].abilityType = eEffectType.AtkBase;
            table[0].maxLv = 100;
            table[0].abilityValue = 0;
            table[0].abilityValueInc = 10;
            table[0].buyingCount = 1;
            table[0].buyingCntInc = 0;

            // 체력 강화
            table[1].abilityType = eEffectType.HpBase;
            table[1].maxLv = 100;
            table[1].abilityValue = 0;
            table[1].abilityValueInc = 50;
            table[1].buyingCount = 1;
            table[1].buyingCntInc = 0;

            // 이속 강화
            table[2].abilityType = eEffectType.Mov;
            table[2].maxLv = 100;
            // The speed and drop-rate rows start at 990,000 with a step of 10,000, while AtkBase
            // and HpBase start at 0 with steps of 10 and 50.
            table[2].abilityValue = 990000;
            table[2].abilityValueInc = 10000;
            table[2].buyingCount = 1;
            table[2].buyingCntInc = 0;

            // 공속 강화
            table[4].abilityType = eEffectType.Spd;
            table[4].maxLv = 100;
            table[4].abilityValue = 990000;
            table[4].abilityValueInc = 10000;
            table[4].buyingCount = 1;
            table[4].buyingCntInc = 0;

            // 골드 드랍확률 강화
            table[5].abilityType = eEffectType.GoldDropRate;
            table[5].maxLv = 100;
            table[5].abilityValue = 990000;
            table[5].abilityValueInc =10000;
            table[5].buyingCount = 1;
            table[5].buyingCntInc = 0;

            // 경험치 드랍확률 강화
            table[6].abilityType = eEffectType.ExpDropRate;
            table[6].maxLv = 100;
            table[6].abilityValue = 990000;
            table[6].abilityValueInc = 10000;
            table[6].buyingCount = 1;
            table[6].buyingCntInc = 0;

            // 상자 드랍확률 강화
            table[7].abilityType = eEffectType.ChestDropRate;
            table[7].maxLv = 100;
            table[7].abilityValue = 990000;
            table[7].abilityValueInc = 10000;
            table[7].buyingCount = 1;
            table[7].buyingCntInc = 0;

            return table;
        }
        
        #endregion
        
        #region ISerializationCallbackReceiver implementation
        /// <summary>
        /// Writes the string only when none is present. A new object starts with null here, and
        /// OnAfterDeserialize resets it to null, so the first save after a load records the current
        /// buyingCount.
        /// </summary>
        public void OnBeforeSerialize()
        {
            if (this.buyingCnt == null)
            {
                this.buyingCnt = this.buyingCount.ToString();
            }
            
        }

        public void OnAfterDeserialize()
        {
            // An empty or missing string reads as 0; BigInteger.Parse throws on non-numeric text.
            if ( string.IsNullOrEmpty(this.buyingCnt) == false)
            {
                this.buyingCount = BigInteger.Parse(this.buyingCnt);
            }
            else
            {
                this.buyingCount = 0;
            }

            // Cleared so the next OnBeforeSerialize passes its null check and rewrites the string
            // from buyingCount.
            this.buyingCnt = null;
        }
        #endregion
    }

    [System.Serializable]
    public class cAwakenData : ISerializationCallbackReceiver
    {
        public int awaken;
        public int usePreset;
        /// <summary>
        /// Unity's serializer does not store jagged arrays, so the three rows travel in
        /// extras1..extras3 instead.
        /// </summary>
        public int[][] extras;

        [SerializeField]
        protected int[] extras1;
        [SerializeField]
        protected int[] extras2;
        [SerializeField]
        protected int[] extras3;

        public bool[][] awakenUnlock;

        /// <summary>
        /// Default state: awaken 6, three rows of six slots each holding -1, and every unlock flag
        /// true.
        /// </summary>
        public cAwakenData()
        {
            awaken = 6;
            extras = new int[3][]
            {
                new int[] { -1, -1 ,-1 ,-1 ,-1, -1  },
                new int[] { -1, -1 ,-1 ,-1 ,-1, -1  },
                new int[] { -1, -1 ,-1 ,-1 ,-1, -1  }
            };
            awakenUnlock = new bool[3][]
            {
                new bool[] { true, true ,true ,true ,true, true  },
                new bool[] { true, true ,true ,true ,true, true  },
                new bool[] { true, true ,true ,true ,true, true  }
            };

        }
        
        /// <summary>
        /// Assigns the same values the constructor has already set, so the result matches a freshly
        /// constructed instance in these fields.
        /// </summary>
        public static cAwakenData LocalData()
        {
            cAwakenData awtestData = new cAwakenData();
            awtestData.awaken = 6;
            awtestData.extras = new int[3][]
            {
                new int[] { -1, -1 ,-1 ,-1 ,-1, -1  },
                new int[] { -1, -1 ,-1 ,-1 ,-1, -1  },
                new int[] { -1, -1 ,-1 ,-1 ,-1, -1  }
            };
            awtestData.awakenUnlock = new bool[3][]
            {
                new bool[] { true, true ,true ,true ,true, true  },
                new bool[] { true, true ,true ,true ,true, true  },
                new bool[] { true, true ,true ,true ,true, true  }
            };

            return awtestData;
        }
        
        
        #region ISerializationCallbackReceiver implementation
        public void OnBeforeSerialize()
        {
            // Copies the row references, not their contents; extras needs at least three rows or
            // the indexing throws.
            if (this.extras != null)
            {
                this.extras1 = this.extras[0];
                this.extras2 = this.extras[1];
                this.extras3 = this.extras[2];
            }
        }

        public void OnAfterDeserialize()
        {
            // Only extras1 is checked; when it is null, extras keeps its current value, such as
            // the constructor's default rows. After a rebuild the flat arrays are cleared, so a
            // repeat call leaves extras alone.
            if (extras1 != null)
            {
                this.extras = new int[3][];
                this.extras[0] = this.extras1;
                this.extras[1] = this.extras2;
                this.extras[2] = this.extras3;

                this.extras1 = null;
                this.extras2 = null;
                this.extras3 = null;

            }
        }
        #endregion


        public void Save()
        {
            // Fills the flat arrays first so the saved object carries the extras rows.
            this.OnBeforeSerialize();
            ES3.Save<cAwakenData>("PlayAwaken", this, "cawa.es3");
        }

        public static cAwakenData Load(cAwakenData prevData)
        {
            // The first load seeds the file with prevData, or with a default instance when
            // prevData is null. Once the key exists, the stored value is used and prevData is
            // ignored.
            if (ES3.KeyExists("PlayAwaken", "cawa.es3") == false)
            {
                if (prevData != null)
                    ES3.Save("PlayAwaken", prevData, "cawa.es3");
                else
                    ES3.Save("PlayAwaken", new cAwakenData(), "cawa.es3");
            }
            cAwakenData cAwaken = ES3.Load<cAwakenData>("PlayAwaken", "cawa.es3");

            // Rebuilds extras from the loaded flat arrays.
            cAwaken.OnAfterDeserialize();
            return cAwaken;
        }
    }
}
