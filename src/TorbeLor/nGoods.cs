/*
 * nGoods and nReward each pair an int type and id with a BigInteger count. The Unity serializer
 * does not store BigInteger, so each class keeps the count as decimal text in a string field:
 * OnBeforeSerialize writes the text, and OnAfterDeserialize parses it back and clears it. nReward
 * is the form held by the quest and nDiffs tables, and the nGoods(nReward) constructor converts
 * one by copying its three values.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class nGoods : ISerializationCallbackReceiver
    {
        public int propertyType;
        public int propertyId;

        public BigInteger propertyCount;
        [SerializeField] protected string _propertyCount;

        public nGoods()
        {
        }

        public nGoods(int itype, int iid, BigInteger icount)
        {
            propertyType = itype;
            propertyId = iid;
            propertyCount = icount;
        }

        /// <summary>
        /// BigInteger is an immutable struct, so the copied count stays independent of the reward's
        /// count.
        /// </summary>
        public nGoods(nReward reward)
        {
            propertyType = reward.rewardType;
            propertyId = reward.rewardId;
            propertyCount = reward.rewardCount;
        }

        public void OnBeforeSerialize()
        {
            this._propertyCount = this.propertyCount.ToString();
        }

        public void OnAfterDeserialize()
        {
            // Null or empty text gives 0; "1000000" parses back to 1000000.
            if (!string.IsNullOrEmpty(this._propertyCount))
            {
                this.propertyCount = BigInteger.Parse(this._propertyCount);
            }
            else
                this.propertyCount = 0;
            this._propertyCount = null;
        }
    }

    [System.Serializable]
    public class nReward : ISerializationCallbackReceiver
    {
        public int rewardType;
        public int rewardId;

        public BigInteger rewardCount;
        [SerializeField] protected string _rewardCount;

        public nReward()
        {
        }

        public nReward(int itype, int iid, BigInteger icount)
        {
            rewardType = itype;
            rewardId = iid;
            rewardCount = icount;
        }

        public void OnBeforeSerialize()
        {
            this._rewardCount = this.rewardCount.ToString();
        }

        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(this._rewardCount))
            {
                this.rewardCount = BigInteger.Parse(this._rewardCount);
            }
            else
                this.rewardCount = 0;
            this._rewardCount = null;
        }
    }
}
