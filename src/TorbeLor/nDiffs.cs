/*
 * Holds an entry with an id, hpInc, monster attack and HP, and rewards. The two BigInteger values
 * are copied into string fields before Unity serializes the object and parsed back after it
 * deserializes, as dPvpSpec does.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class nDiffs : ISerializationCallbackReceiver
    {
        public int id;
        public int hpInc;

        public BigInteger monAtk;
        [SerializeField] protected string _monAtk;

        public BigInteger monHp;
        [SerializeField] protected string _monHp;

        public nReward[] rewards;

        public void OnBeforeSerialize()
        {
            this._monAtk = this.monAtk.ToString();
            this._monHp = this.monHp.ToString();
        }

        public void OnAfterDeserialize()
        {
            // Empty text restores 0. The string is set to null after parsing, so at runtime only
            // the BigInteger holds the value.
            if (!string.IsNullOrEmpty(this._monAtk))
            {
                this.monAtk = BigInteger.Parse(this._monAtk);
            }
            else this.monAtk = 0;
            this._monAtk = null;

            if (!string.IsNullOrEmpty(this._monHp))
            {
                this.monHp = BigInteger.Parse(this._monHp);
            }
            else this.monHp = 0;
            this._monHp = null;
        }
    }
}
