/*
 * Numbers goods types, with gaps between them. Each name begins with g followed by its own value,
 * as in g031Gold = 31, and related kinds share a range, such as the equip stones at 22 to 26.
 */
namespace TorbeLor
{
    public enum eGoodsType
    {
        g020Weapon = 20,
        g021Armor = 21,
        g022EquipStoneFire = 22,
        g023EquipStoneIce = 23,
        g024EquipStoneLand = 24,
        g025EquipStoneElec = 25,
        g026EquipStoneWind = 26,
        g031Gold = 31,
        g032Soul = 32,
        g041SpiritGear = 41,
        g042Pet = 42,
        g051SpiritSkill = 51,
        g052SkillPassive = 52,
        g071Tresure = 71,
        g072Emblem = 72,
        g073CompetCoin = 73,
        g074Flag = 74,
        g210Box = 210,
        g421EnforcePotion = 421,
        g422EnforceTarget = 422,
        g995Random = 995,
    }
}
