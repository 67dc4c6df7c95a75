/*
 * Defines the PvP data records. dPvpSpec holds attack and HP as BigInteger, which the Unity
 * serializer cannot store, so each value has a string twin: its callbacks fill the strings before
 * saving and read them back after loading. dSysPvp supplies fixed built-in settings, and dPvpRank
 * and cPvpPlay have no members.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dPvpSpec : ISerializationCallbackReceiver
    {
        public BigInteger charAtk;
        [SerializeField] protected string _charAtk;

        public BigInteger charHp;
        [SerializeField] protected string _charHp;

        public float criticalPower;
        public int criticalRate;
        public float move;
        public float speed;

        public int[] skillPreset;

        public void OnBeforeSerialize()
        {
            this._charAtk = this.charAtk.ToString();
            this._charHp = this.charHp.ToString();
        }

        /// <summary>
        /// An empty or missing string gives 0, and other text goes through BigInteger.Parse, which
        /// throws on non-numeric text; for example "2500" gives 2500. The string is then set to
        /// null, so it holds text only around serialization.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(this._charAtk))
            {
                this.charAtk = BigInteger.Parse(this._charAtk);
            }
            else this.charAtk = 0;
            this._charAtk = null;

            if (!string.IsNullOrEmpty(this._charHp))
            {
                this.charHp = BigInteger.Parse(this._charHp);
            }
            else this.charHp = 0;
            this._charHp = null;
        }
    }

    [System.Serializable]
    public class dPvpRank
    {
    }

    [System.Serializable]
    public class dSysPvp
    {
        public int bgId;
        public int timeout;

        public static dSysPvp LocalData()
        {
            dSysPvp data = new dSysPvp();
            data.bgId = 1;
            data.timeout = 60;
            return data;
        }
    }

    [System.Serializable]
    public class cPvpPlay
    {
    }
}
