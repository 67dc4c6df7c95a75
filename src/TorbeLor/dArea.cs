/*
 * Describes stage areas: background, monster id pools, scaled hp, attack, gold and experience, box
 * drops and wave count. LocalDatas builds a table of 30 areas locally. The four BigInteger stats
 * are mirrored as decimal strings for Unity serialization. OnBeforeSerialize writes the strings,
 * and OnAfterDeserialize parses and clears them, reading empty text as 0. dAreaReward is a plain
 * reward row and nStageRequest a stage-progress payload.
 */
using System;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

namespace TorbeLor
{
    [System.Serializable]
    public class dArea : ISerializationCallbackReceiver
    {
        public int id;
        public int bgId;

        /// <summary>
        /// Monster ids match dMonster entries; LocalDatas uses ids 1–4 as normal, 5–8 as epic and 9
        /// as boss.
        /// </summary>
        public int[] monsterNormal;
        public int[] monsterEpic;
        public int[] monsterBoss;

        public BigInteger hp;
        [SerializeField] protected string _hp;

        public BigInteger atk;
        [SerializeField] protected string _atk;

        public int normalBox;
        public int normalBoxCnt;
        public int gearBox;
        public int gearBoxCnt;
        public int accBox;
        public int accBoxCnt;
        public int petBox;
        public int petBoxCnt;

        public BigInteger gold;
        [SerializeField] protected string _gold;

        public BigInteger exp;
        [SerializeField] protected string _exp;

        public int wave;

        /// <summary>
        /// Stats grow linearly with the zero-based index i: atk and hp are i*50, exp is i*10 and
        /// gold is (i+1)*5. Example, i=7 (id 8): atk=hp=350, gold 40, exp 70, monster set 7%5=2,
        /// bgId 7%2+1=2. The box fields are left at 0.
        /// </summary>
        public static dArea[] LocalDatas()
        {
            dArea[] datas = new dArea[30];
            for (int i = 0; i < datas.Length; i++)
            {
                datas[i] = new dArea();
                datas[i].id = i + 1;

                // Integer Random.Range excludes the upper bound, so waves are 3, 4 or 5 and can
                // differ between calls.
                datas[i].wave = UnityEngine.Random.Range(3, 6);
                
                datas[i].atk = i * 50;
                datas[i].hp = datas[i].atk;
                datas[i].gold = datas[i].id * 5;
                datas[i].exp = i * 10;

                // Monster sets repeat every five areas, and backgrounds alternate between ids 1
                // and 2, the two entries dBg.LocalBg defines.
                int monSetIdx = i % 5;
                int bgSetIdx = i % 2;

                datas[i].bgId = bgSetIdx + 1;

                if (monSetIdx == 0)
                {
                    datas[i].monsterNormal = new int[2] { 1, 3 };
                    datas[i].monsterEpic = new int[2] { 5, 7 };
                }
                else if (monSetIdx == 1)
                {
                    datas[i].monsterNormal = new int[2] { 2, 4 };
                    datas[i].monsterEpic = new int[2] { 6, 8 };
                }
                else if (monSetIdx == 2)
                {
                    datas[i].monsterNormal = new int[2] { 2, 3 };
                    datas[i].monsterEpic = new int[2] { 5, 8 };
                }
                else if (monSetIdx == 3)
                {
                    datas[i].monsterNormal = new int[2] { 1, 4 };
                    datas[i].monsterEpic = new int[2] { 6, 7 };
                }
                else
                {
                    datas[i].monsterNormal = new int[2] { 1, 2 };
                    datas[i].monsterEpic = new int[2] { 7, 8 };
                }
                // Every area shares boss id 9.
                datas[i].monsterBoss = new int[1] { 9 };
            }
            return datas;
        }

        

        public void OnBeforeSerialize()
        {
#pragma warning disable 0219
            var serializedKey = this.atk;
#pragma warning restore 0219
            this._atk = this.atk.ToString();

#pragma warning disable 0219
            var serializedKey1 = this.hp;
#pragma warning restore 0219
            this._hp = this.hp.ToString();

#pragma warning disable 0219
            var serializedKey2 = this.gold;
#pragma warning restore 0219
            this._gold = this.gold.ToString();

#pragma warning disable 0219
            var serializedKey3 = this.exp;
#pragma warning restore 0219
            this._exp = this.exp.ToString();
        }
        
        public void OnAfterDeserialize()
        {
            // Each stat parses its string mirror, falls back to 0 when the mirror is empty, then
            // clears the mirror; the next save rewrites it.
            if (!string.IsNullOrEmpty(this._gold))
            {
                this.gold = BigInteger.Parse(this._gold);
            }
            else this.gold = 0;
            this._gold = null;

            if (!string.IsNullOrEmpty(this._atk))
            {
                this.atk = BigInteger.Parse(this._atk);
            }
            else this.atk = 0;
            this._atk = null;

            if (!string.IsNullOrEmpty(this._hp))
            {
                this.hp = BigInteger.Parse(this._hp);
            }
            else this.hp = 0;
            this._hp = null;

            if (!string.IsNullOrEmpty(this._exp))
            {
                this.exp = BigInteger.Parse(this._exp);
            }
            else this.exp = 0;
            this._exp = null;
        }
    }

    /// <summary>
    /// Reward row fixed at construction; each constructor argument maps to one field.
    /// </summary>
    [System.Serializable]
    public class dAreaReward
    {
        public int id;
        public int rewardType;
        public int rewardId;
        public int rewardCnt;
        public int rewardProp;

        public dAreaReward(int iid, int rewtype, int rewid, int rewcnt, int rewprop)
        {
            id = iid;
            rewardType = rewtype;
            rewardId = rewid;
            rewardCnt = rewcnt;
            rewardProp = rewprop;
        }
    }

    /// <summary>
    /// Stage-progress payload: current stage, highest cleared stage and a clear flag.
    /// </summary>
    [System.Serializable]
    public class nStageRequest 
    {
        public int curStage;
        public int clearStage;
        public bool isClear;
    }
}
