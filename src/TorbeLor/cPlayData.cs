/*
 * Holds a player's main profile for one server: identity, level and experience, stage progress,
 * six skill and six pet presets, equipped gear slots and gacha levels. It is persisted to "pd.es3"
 * via ES3 under PrefsKey joined with the server number. Values Unity's serializer cannot store are
 * mirrored: playerExp as a decimal string, lastTime as a whole-second string, and each jagged
 * preset table as six separate arrays. OnBeforeSerialize fills those mirrors and
 * OnAfterDeserialize rebuilds from them and clears them. Save and SaveDate call the first; Load
 * calls the second after reading.
 */
using System;
using System.Globalization;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class cPlayData : ISerializationCallbackReceiver
    {
        public const string PrefsKey = "PlayDatas";

        /// <summary>
        /// Save and SaveDate build their key from this field, so it must be set before saving.
        /// </summary>
        public int server;
        public string userCode;
        public string playerName;
        public int playerIcon;
        public int playerTitle;
        public int playerLv;
        public BigInteger playerExp;
        [SerializeField] protected string _playerExp;

        public int clearStage;
        public int curStage;

        public int usePreset;
        public int[][] skillPresets;
        [SerializeField] protected int[] skillPreset1;        
        [SerializeField] protected int[] skillPreset2;
        [SerializeField] protected int[] skillPreset3;
        [SerializeField] protected int[] skillPreset4;
        [SerializeField] protected int[] skillPreset5;
        [SerializeField] protected int[] skillPreset6;

        public int usePetPreset;
        public int[][] petPresets;
        [SerializeField] protected int[] petPreset1;
        [SerializeField] protected int[] petPreset2;
        [SerializeField] protected int[] petPreset3;
        [SerializeField] protected int[] petPreset4;
        [SerializeField] protected int[] petPreset5;
        [SerializeField] protected int[] petPreset6;

        public int weapon;
        public int cape;
        public int hat;
        public int shoes;
        public int earring;
        public int necklace;
        public int ring;

        public int gachaWeaponLv;
        public int gachaWeaponExp;
        public int gachaWeaponReward;

        public int gachaArmorLv;
        public int gachaArmorExp;
        public int gachaArmorReward;

        public int gachaAccLv;
        public int gachaAccExp;
        public int gachaAccReward;

        public bool adRemove;

        public bool forceOverwrite;

        public DateTime lastTime;
        [SerializeField] protected string _lastTime;

        public bool stageRepeat;

        /// <summary>
        /// A new player gets a random hex user code from a value between 0 and 9,999,999, and a
        /// name of "Jelly" plus a hex value between 0 and 65,535; integer Random.Range excludes its
        /// upper bound.
        /// </summary>
        public cPlayData()
        {
            userCode = FormatString.TextHex(UnityEngine.Random.Range(0, 10000000));
            playerName = "Jelly" + FormatString.TextHex(UnityEngine.Random.Range(0, 65536));
            playerIcon = 1;
            playerTitle = 57;
            playerLv = 1;
            // Six presets of four slots each, every slot -1; OnBeforeSerialize and
            // OnAfterDeserialize rely on exactly six rows.
            skillPresets = new int[6][];
            skillPresets[0] = new int[] { -1, -1, -1, -1 };
            skillPresets[1] = new int[] { -1, -1, -1, -1 };
            skillPresets[2] = new int[] { -1, -1, -1, -1 };
            skillPresets[3] = new int[] { -1, -1, -1, -1 };
            skillPresets[4] = new int[] { -1, -1, -1, -1 };
            skillPresets[5] = new int[] { -1, -1, -1, -1 };
            petPresets = new int[6][];
            petPresets[0] = new int[] { -1, -1, -1, -1 };
            petPresets[1] = new int[] { -1, -1, -1, -1 };
            petPresets[2] = new int[] { -1, -1, -1, -1 };
            petPresets[3] = new int[] { -1, -1, -1, -1 };
            petPresets[4] = new int[] { -1, -1, -1, -1 };
            petPresets[5] = new int[] { -1, -1, -1, -1 };
            // Every gear slot starts at -1.
            weapon = -1;
            cape = -1;
            hat = -1;
            shoes = -1;
            earring = -1;
            necklace = -1;
            ring = -1;
            gachaWeaponLv = 1;
            gachaArmorLv = 1;
            gachaAccLv = 1;
            stageRepeat = false;
        }

        /// <summary>
        /// Stores the current time plus two seconds as lastTime, then saves.
        /// </summary>
        public void Save()
        {
            lastTime = TimeUtils.Now();
            lastTime = lastTime.AddSeconds(2);
            OnBeforeSerialize();
            string key = FormatString.CombineAllString(PrefsKey, server.ToString());
            ES3.Save(key, this, "pd.es3");
        }

        /// <summary>
        /// Same as Save, but stores the caller's time unchanged.
        /// </summary>
        public void SaveDate(DateTime savetime)
        {
            lastTime = savetime;
            OnBeforeSerialize();
            string key = FormatString.CombineAllString(PrefsKey, server.ToString());
            ES3.Save(key, this, "pd.es3");
        }

        /// <summary>
        /// A missing key is first seeded with a brand-new player (server 0, random code and name),
        /// which is then read back.
        /// </summary>
        public static cPlayData Load(int iserver)
        {
            string key = FormatString.CombineAllString(PrefsKey, iserver.ToString());
            if (ES3.KeyExists(key, "pd.es3") == false)
            {
                ES3.Save<cPlayData>(key, new cPlayData(), "pd.es3");
            }

            cPlayData data = ES3.Load<cPlayData>(key, "pd.es3");

            data.OnAfterDeserialize();

            return data;
        }

        public void OnBeforeSerialize()
        {
#pragma warning disable 0219
            var serializedKey = this.playerExp;
#pragma warning restore 0219
            this._playerExp = this.playerExp.ToString();
            
            // Presets are copied only when the table exists; a table with fewer than six rows
            // would throw here.
            if (this.skillPresets != null)
            {
                this.skillPreset1 = this.skillPresets[0];
                this.skillPreset2 = this.skillPresets[1];
                this.skillPreset3 = this.skillPresets[2];
                this.skillPreset4 = this.skillPresets[3];
                this.skillPreset5 = this.skillPresets[4];
                this.skillPreset6 = this.skillPresets[5];
            }

            if (this.petPresets != null)
            {
                this.petPreset1 = this.petPresets[0];
                this.petPreset2 = this.petPresets[1];
                this.petPreset3 = this.petPresets[2];
                this.petPreset4 = this.petPresets[3];
                this.petPreset5 = this.petPresets[4];
                this.petPreset6 = this.petPresets[5];
            }
            this._lastTime = lastTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
        
        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(this._playerExp))
            {
                this.playerExp = BigInteger.Parse(this._playerExp);
            }
            else
                this.playerExp = 0;
            this._playerExp = null;

            // Rebuilding depends on the first array only; when it is null, the existing presets
            // stay as they are.
            if (this.skillPreset1 != null)
            {
                this.skillPresets = new int[6][];
                this.skillPresets[0] = this.skillPreset1;
                this.skillPresets[1] = this.skillPreset2;
                this.skillPresets[2] = this.skillPreset3;
                this.skillPresets[3] = this.skillPreset4;
                this.skillPresets[4] = this.skillPreset5;
                this.skillPresets[5] = this.skillPreset6;
                this.skillPreset1 = null;
                this.skillPreset2 = null;
                this.skillPreset3 = null;
                this.skillPreset4 = null;
                this.skillPreset5 = null;
                this.skillPreset6 = null;
            }

            if (this.petPreset1 != null)
            {
                this.petPresets = new int[6][];
                this.petPresets[0] = this.petPreset1;
                this.petPresets[1] = this.petPreset2;
                this.petPresets[2] = this.petPreset3;
                this.petPresets[3] = this.petPreset4;
                this.petPresets[4] = this.petPreset5;
                this.petPresets[5] = this.petPreset6;
                this.petPreset1 = null;
                this.petPreset2 = null;
                this.petPreset3 = null;
                this.petPreset4 = null;
                this.petPreset5 = null;
                this.petPreset6 = null;
            }

            if (!string.IsNullOrEmpty(this._lastTime))
            {
                this.lastTime = DateTime.ParseExact(this._lastTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            this._lastTime = null;

            // A stage of 0 or below is raised to 101; for example, a freshly seeded player with
            // curStage 0 loads with curStage 101.
            if (this.curStage <= 0) this.curStage = 101;
        }
    }
}
