/*
 * Captures a snapshot of the character's computed stats. GetMyInfo reads each value from
 * BuffMgr.Instance, so that singleton must exist when it is called. Attack and hp are BigInteger
 * values mirrored in the protected string fields atk and hp. OnBeforeSerialize writes both as
 * decimal text, and OnAfterDeserialize parses them back, reading empty text as 0.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class nUserInfo : ISerializationCallbackReceiver
    {
        /// <summary>
        /// GetMyInfo does not fill this field; it stays 0 unless set elsewhere.
        /// </summary>
        public float battlePower;

        [SerializeField] protected string atk;
        public BigInteger charAtk;

        [SerializeField] protected string hp;
        public BigInteger charHp;

        public int critRate;
        public float atkSpeed;
        public float movSpeed;
        public float goldRate;
        public float expRate;
        public float boxRate;

        public float skillDmg;
        public float skillReuseDec;

        public float healPerSec;

        /// <summary>
        /// critRate is an int, while the speed, rate and skill values are floats.
        /// </summary>
        public static nUserInfo GetMyInfo()
        {
            nUserInfo info = new nUserInfo();
            info.charAtk = BuffMgr.Instance.GetCharAtkExcAd();
            info.charHp = BuffMgr.Instance.GetCharHp();
            info.critRate = BuffMgr.Instance.GetCharCrtRate();

            info.atkSpeed = BuffMgr.Instance.GetCharSpd();
            info.movSpeed = BuffMgr.Instance.GetCharMov();

            info.skillDmg = BuffMgr.Instance.GetSkillDamage();
            info.skillReuseDec = BuffMgr.Instance.GetSkillCooldownReduce();

            info.healPerSec = BuffMgr.Instance.GetHpHealPerSec();

            info.goldRate = BuffMgr.Instance.GetGoldDropRate();

            info.expRate = BuffMgr.Instance.GetExpDropRate();

            info.boxRate = BuffMgr.Instance.GetChestDropRate();

            return info;
        }

        public void OnAfterDeserialize()
        {
            // Non-numeric text makes BigInteger.Parse throw; the atk mirror is cleared after
            // parsing.
            if (!string.IsNullOrEmpty(this.atk))
            {
                this.charAtk = BigInteger.Parse(this.atk);
            }
            else
                this.charAtk = 0;
            this.atk = null;

            if (!string.IsNullOrEmpty(this.hp))
            {
                this.charHp = BigInteger.Parse(this.hp);
            }
            else
                this.charHp = 0;
        }

        public void OnBeforeSerialize()
        {
            this.atk = this.charAtk.ToString();
            this.hp = this.charHp.ToString();
        }
    }
}
