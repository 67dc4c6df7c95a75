/*
 * Holds a preset/slot index pair and builds the cumulative awaken reward table, where each row
 * pairs an awaken increment threshold with a reward count. The count is a BigInteger, so the
 * serialization callbacks carry it through the string field rewardCnt: they write it as text
 * before saving, parse it back after loading, and then clear the text.
 */
using UnityEngine;


namespace TorbeLor
{
    public class nAwakenPresetSlot
    {
        public int preset;
        public int slot;

        public nAwakenPresetSlot(int ipreset, int islot)
        {
            this.preset = ipreset;
            this.slot = islot;
        }
    }

    [System.Serializable]
    public class dAwakenReward : ISerializationCallbackReceiver
    {
        public int awakenInc;       // 증가값에 따라서 보내짐
        public System.Numerics.BigInteger rewardCount;       // 환생 재화 누적 보상갯수
        [SerializeField]
        protected string rewardCnt;

        /// <summary>
        /// Builds 10 rows where row i has awakenInc = i * 1,000,000 and rewardCount = i * 100, so
        /// row 3 is 3,000,000 with 300 and row 0 is 0 with 0.
        /// </summary>
        public static dAwakenReward[] LocalDatas()
        {
            // 누적갯수 환생 보상
            dAwakenReward[] table = new dAwakenReward[10];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = new dAwakenReward();
                table[i].awakenInc = i * 1000000;
                table[i].rewardCount = i * 100;
            }

            return table;
        }

        #region ISerializationCallbackReceiver implementation
        public void OnBeforeSerialize()
        {
            // A zero count writes no string, and OnAfterDeserialize turns a missing string back
            // into 0.
            if (this.rewardCount != 0)
            {
                this.rewardCnt = this.rewardCount.ToString();
            }
        }

        public void OnAfterDeserialize()
        {
            if ( string.IsNullOrEmpty(this.rewardCnt) == false)
            {
                this.rewardCount = System.Numerics.BigInteger.Parse(this.rewardCnt);
            }
            else
            {
                this.rewardCount = 0;
            }

            // Cleared so that only rewardCount holds the value in memory.
            this.rewardCnt = null;
        }
        #endregion
    }
}
