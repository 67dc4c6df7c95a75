/*
 * Numbers the effect kinds with no gaps, from None = 0 up to Spd = 24, in alphabetical order of
 * name. Because the numbers are explicit, adding or reordering members does not change the values
 * of the existing ones.
 */
namespace TorbeLor
{
    public enum eEffectType
    {
        None = 0,
        AtkAble = 1,
        AtkBase = 2,
        AtkBuff = 3,
        AtkWill = 4,
        ChestDropRate = 5,
        CrtRate = 6,
        Damage = 7,
        EnemyAtk = 8,
        EnemyHp = 9,
        ExpDropRate = 10,
        GearBuff = 11,
        GoldDropRate = 12,
        HealPerSec = 13,
        HpAble = 14,
        HpBase = 15,
        HpBuff = 16,
        HpWill = 17,
        Mov = 18,
        PetBoxDropRate = 19,
        PetBuff = 20,
        Pierce = 21,
        SkillCool = 22,
        SkillDamage = 23,
        Spd = 24,
    }
}
