/*
 * Keeps a per-server table of box counts keyed by id and persists it to "pb.es3" through ES3. The
 * live table is dicBoxCount; boxCounts is a transient array form that exists only while saving, or
 * right after loading or construction. Save copies the table into boxCounts, writes the object and
 * clears the array again. Load writes an empty record first if none exists, reads it back, then
 * calls OnAfterDeserialize to merge the array into the table, sort it by id and drop the array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class cBoxData : ISerializationCallbackReceiver
    {
        public const string PrefsKey = "PlayBox";

        /// <summary>
        /// Live id-to-count table; the 64 is only the initial capacity, not a limit.
        /// </summary>
        public Dictionary<int, int> dicBoxCount = new Dictionary<int, int>(64);

        [SerializeField] protected nIdCnt[] boxCounts;

        public cBoxData()
        {
            
        }

        /// <summary>
        /// Builds the table from an incoming array right away; when an id appears more than once,
        /// the last count given wins.
        /// </summary>
        public cBoxData(nIdCnt[] datas)
        {
            this.boxCounts = datas;
            OnAfterDeserialize();
        }

        /// <summary>
        /// Copies the table into a fresh array in the dictionary's enumeration order; an empty
        /// table gives an empty array, not null.
        /// </summary>
        public nIdCnt[] GetPlayData()
        {
            nIdCnt[] result = new nIdCnt[dicBoxCount.Count];
            int idx = 0;
            foreach (var boxCount in dicBoxCount)
            {
                result[idx] = new nIdCnt(boxCount.Key, boxCount.Value);
                idx++;
            }
            return result;
        }

        public void Save(int iserver)
        {
            boxCounts = GetPlayData();
            OnBeforeSerialize();
            string key = FormatString.CombineAllString(PrefsKey, iserver.ToString());
            ES3.Save(key, this, "pb.es3");
            boxCounts = null;
        }

        public static cBoxData Load(int iserver)
        {
            string key = FormatString.CombineAllString(PrefsKey, iserver.ToString());
            if (ES3.KeyExists(key, "pb.es3") == false)
            {
                ES3.Save<cBoxData>(key, new cBoxData(), "pb.es3");
            }

            cBoxData data = ES3.Load<cBoxData>(key, "pb.es3");
            data.OnAfterDeserialize();

            return data;
        }
        public void OnBeforeSerialize()
        {
            
        }
        
        public void OnAfterDeserialize()
        {
            // A null array (nothing loaded, or already merged) leaves the table untouched, so a
            // second call changes nothing.
            if (boxCounts != null)
            {
                for (int i = 0; i < boxCounts.Length; i++)
                {
                    int idx = boxCounts[i].sid;
                    if (this.dicBoxCount.ContainsKey(idx))
                    {
                        this.dicBoxCount[idx] = boxCounts[i].cnt;
                    }
                    else
                    {
                        this.dicBoxCount.Add(idx, boxCounts[i].cnt);
                    }
                }

                // Example: entries {3:5},{1:2},{3:7} merge to 3→7 and 1→2, then the dictionary is
                // rebuilt with ids inserted in the order 1, 3.
                this.dicBoxCount = this.dicBoxCount.OrderBy(item => item.Key).ToDictionary(x => x.Key, x => x.Value);
                
                boxCounts = null;
            }
        }
    }
}
