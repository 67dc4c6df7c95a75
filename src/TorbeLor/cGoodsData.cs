/*
 * Holds a player's currencies and item stocks for one server and persists them to "pg.es3" via
 * ES3, under a key built from PrefsKey and the server number. The BigInteger amounts and the
 * timestamp are not stored directly. OnBeforeSerialize writes them into protected string mirrors,
 * and OnAfterDeserialize parses the mirrors back and clears them. Save stamps lastTime, fills the
 * mirrors and writes; Load seeds a blank record when the key is missing, reads it and runs
 * OnAfterDeserialize itself.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class cGoodsData : ISerializationCallbackReceiver
    {
        public const string PrefsKey = "PlayGoods";

        public int diaPaid;
        public int diaFree;

        public BigInteger gold;
        /// <summary>
        /// Decimal-string copy of gold, filled only during OnBeforeSerialize.
        /// </summary>
        [SerializeField] protected string _gold;

        public BigInteger goldUsed;
        [SerializeField] protected string _goldUsed;

        public int point;

        public int gearReinStone;
        public int skillReinStone;

        public int gearAwakenStone;
        public int skillAwakenStone;

        public int changeStone;

        public int pudding;

        public int condMight;

        public int gachaWeapon;
        public int gachaArmor;
        public int gachaAcc;
        public int gachaTreasure;

        public int mileage;

        public DateTime lastTime;
        [SerializeField] protected string _lastTime;
        /// <summary>
        /// Stamps the current time before filling the mirrors, so the saved lastTime reflects this
        /// save.
        /// </summary>
        public void Save(int iserver)
        {
            lastTime = TimeUtils.Now();
            OnBeforeSerialize();
            string key = FormatString.CombineAllString(PrefsKey, iserver.ToString());
            ES3.Save(key, this, "pg.es3");
        }

        public static cGoodsData Load(int iserver)
        {
            string key = FormatString.CombineAllString(PrefsKey, iserver.ToString());
            if (ES3.KeyExists(key, "pg.es3") == false)
            {
                ES3.Save<cGoodsData>(key, new cGoodsData(), "pg.es3");
            }

            cGoodsData data = ES3.Load<cGoodsData>(key, "pg.es3");

            data.OnAfterDeserialize();

            return data;
        }

        public void OnBeforeSerialize()
        {
#pragma warning disable 0219
            var serializedKey = this.gold;
#pragma warning restore 0219
            this._gold = this.gold.ToString();
#pragma warning disable 0219
            var serializedKeyUsed = this.goldUsed;
#pragma warning restore 0219
            this._goldUsed = this.goldUsed.ToString();
            // Uses an invariant format with whole seconds, so sub-second precision is dropped on
            // the round trip.
            this._lastTime = lastTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
        
        public void OnAfterDeserialize()
        {
            // Empty or missing text yields 0; non-numeric text makes BigInteger.Parse throw.
            if (!string.IsNullOrEmpty(this._gold))
            {
                this.gold = BigInteger.Parse(this._gold);
            }
            else
                this.gold = 0;
            this._gold = null;

            if (!string.IsNullOrEmpty(this._goldUsed))
            {
                this.goldUsed = BigInteger.Parse(this._goldUsed);
            }
            else
                this.goldUsed = 0;
            this._goldUsed = null;         

            // With no stored time, lastTime keeps whatever value the object already had.
            if (!string.IsNullOrEmpty(this._lastTime))
            {
                this.lastTime = DateTime.ParseExact(this._lastTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            this._lastTime = null;
        }
    }
}
