/*
 * Holds server game-status data whose update start time travels as a string, because Unity's
 * serializer does not handle DateTime. Before serialization the DateTime is written to
 * _updateStartAt; after deserialization the string is parsed back and the field is cleared.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dGame : ISerializationCallbackReceiver
    {
        public bool isNotice;
        public string updateMsg;

        public DateTime updateStartAt;
        [SerializeField] protected string _updateStartAt;

        public void OnBeforeSerialize()
        {
            this._updateStartAt = updateStartAt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(this._updateStartAt))
            {
                // ParseExact throws on any other layout, while an empty or missing string leaves
                // updateStartAt unchanged.
                this.updateStartAt = DateTime.ParseExact(this._updateStartAt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            this._updateStartAt = null;
        }
    }
}
