/*
 * Sums the character's stats from gold enhance levels, level points, the seven equipped gears and
 * relic bonuses into one table keyed by effect type, and answers stat queries from it. Init makes
 * the one instance and keeps it in Instance. The getters only read the last sum, so CalcAllStat
 * must run again after any source changes. Relic bonuses build up in their own table, so a
 * recalculation keeps them until RelicStatReset clears them. Rates are parts of 1000000; most
 * getters add that base to give a multiplier, while the drop, heal and cooldown getters return the
 * bonus alone.
 */
using System.Collections.Generic;
using System.Numerics;
using TorbeLor;

public class BuffMgr
{
    public static BuffMgr Instance { get; private set; }

    // rates over 1000000
    private const long L_RateBase = 1000000;
    /// <summary>
    /// Critical damage base: 1500000 over 1000000 is 150 percent before bonuses.
    /// </summary>
    private const float F_CrtDamBase = 1500000f;

    /// <summary>
    /// Gear type ids in the same order as the equip slots listed in CalcAllStat: weapon, cape, hat,
    /// shoes, earring, necklace, ring.
    /// </summary>
    private static readonly int[] I_GearTypes = { 201, 211, 212, 213, 221, 222, 223 };

    // gold enhance stats at their level, level points (atk, hp) at the player level
    private dCharStat[] charStats;
    private dCharStat[] charLvPoints;

    private Dictionary<eEffectType, long> dicStats = new Dictionary<eEffectType, long>();
    private Dictionary<eEffectType, long> dicRelicStats = new Dictionary<eEffectType, long>();

    /// <summary>
    /// A second call keeps the first instance and its loaded tables.
    /// </summary>
    public static void Init()
    {
        if (Instance != null)
        {
            return;
        }

        Instance = new BuffMgr();
        Instance.charStats = dCharStat.LocalStats();
        Instance.charLvPoints = dCharStat.LocalLvPoints();
    }

    public void CalcAllStat()
    {
        // Rebuilt from scratch on every call, so stats never double up.
        dicStats.Clear();

        for (int i = 0; i < charStats.Length; i++)
        {
            // Level 0 entries add nothing; at level n the value is base plus increment times n, so
            // 100 + 5 × 10 = 150 at level 10.
            if (charStats[i].level > 0)
            {
                AddStat(dicStats, charStats[i].abilityType, charStats[i].abilityValue + (long)charStats[i].abilityValueInc * charStats[i].level);
            }
        }

        int iplayerlv = DataHandler.PlayData.playerLv;
        for (int i = 0; i < charLvPoints.Length; i++)
        {
            // Only the attack and health base lines of the level table count, scaled by the player
            // level.
            if (charLvPoints[i].abilityType == eEffectType.AtkBase || charLvPoints[i].abilityType == eEffectType.HpBase)
            {
                AddStat(dicStats, charLvPoints[i].abilityType, charLvPoints[i].abilityValue + (long)charLvPoints[i].abilityValueInc * iplayerlv);
            }
        }

        int[] iequips = new int[] {
            DataHandler.PlayData.weapon,
            DataHandler.PlayData.cape,
            DataHandler.PlayData.hat,
            DataHandler.PlayData.shoes,
            DataHandler.PlayData.earring,
            DataHandler.PlayData.necklace,
            DataHandler.PlayData.ring
        };
        for (int i = 0; i < iequips.Length; i++)
        {
            // A slot value of 0 or less means nothing is equipped.
            if (iequips[i] <= 0)
            {
                continue;
            }
            dGear gear = DataHandler.GetGearEquip(I_GearTypes[i], iequips[i]);
            // Levels below 1 count as 1, so a gear at level 1 or lower gives only its base values.
            int ilv = gear.level > 1 ? gear.level : 1;
            AddStat(dicStats, gear.abilityType1, gear.abilityValue1 + gear.abilityValueInc1 * (ilv - 1));
            AddStat(dicStats, gear.abilityType2, gear.abilityValue2 + gear.abilityValueInc2 * (ilv - 1));
            AddStat(dicStats, gear.abilityType3, gear.abilityValue3 + gear.abilityValueInc3 * (ilv - 1));
        }

        foreach (var relic in dicRelicStats)
        {
            AddStat(dicStats, relic.Key, relic.Value);
        }
    }

    public void ChangeRelicStat(eEffectType type, int value, bool bcalc)
    {
        // Adds rather than sets, so calls for one type pile up until RelicStatReset; passing bcalc
        // false lets several changes share one recalculation.
        AddStat(dicRelicStats, type, value);
        if (bcalc)
        {
            CalcAllStat();
        }
    }

    public void RelicStatReset()
    {
        dicRelicStats.Clear();
    }

    private static void AddStat(Dictionary<eEffectType, long> dic, eEffectType type, long value)
    {
        // None marks an empty ability slot, such as an unused third ability on a gear.
        if (type == eEffectType.None)
        {
            return;
        }
        long prev;
        // A missing key leaves prev at 0, so the first add just stores the value.
        dic.TryGetValue(type, out prev);
        dic[type] = prev + value;
    }

    private long GetStat(eEffectType type)
    {
        long value;
        dicStats.TryGetValue(type, out value);
        return value;
    }

    public BigInteger GetCharAtkExcAd()
    {
        // Base attack times (1000000 + buff) / 1000000 in BigInteger: 2000 with a 500000 buff
        // gives 2000 × 1500000 / 1000000 = 3000, with any remainder dropped.
        return (BigInteger)GetStat(eEffectType.AtkBase) * (L_RateBase + GetStat(eEffectType.AtkBuff)) / L_RateBase;
    }

    // no ad buff is held on this side: the attack is the one without it
    public BigInteger GetCharAtk()
    {
        return GetCharAtkExcAd();
    }

    public BigInteger GetCharHp()
    {
        return (BigInteger)GetStat(eEffectType.HpBase) * (L_RateBase + GetStat(eEffectType.HpBuff)) / L_RateBase;
    }

    public float GetCharCrtDam()
    {
        return F_CrtDamBase + GetStat(eEffectType.Damage);
    }

    public int GetCharCrtRate()
    {
        // The bonus alone, with no base added, cast to int.
        return (int)GetStat(eEffectType.CrtRate);
    }

    public float GetCharMov()
    {
        return L_RateBase + GetStat(eEffectType.Mov);
    }

    public float GetCharSpd()
    {
        return L_RateBase + GetStat(eEffectType.Spd);
    }

    public long GetGoldDropRate()
    {
        return L_RateBase + GetStat(eEffectType.GoldDropRate);
    }

    public long GetExpDropRate()
    {
        return L_RateBase + GetStat(eEffectType.ExpDropRate);
    }

    // bonus only: the callers add the base 1000000
    public long GetChestDropRate()
    {
        return GetStat(eEffectType.ChestDropRate);
    }

    public long GetPetBoxDropRate()
    {
        return GetStat(eEffectType.PetBoxDropRate);
    }

    public float GetHpHealPerSec()
    {
        return GetStat(eEffectType.HealPerSec);
    }

    public float GetSkillCooldownReduce()
    {
        return GetStat(eEffectType.SkillCool);
    }

    public float GetSkillDamage()
    {
        return L_RateBase + GetStat(eEffectType.SkillDamage);
    }
}
