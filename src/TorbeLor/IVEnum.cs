/*
 * Defines the game's enums for event navigation targets, goods sources, monster kinds, rarity
 * tiers, refresh periods, weekday and rarity bit masks, shop categories, skill debuffs and skill
 * targeting. An explicit value starts each group, and the members after it count up by one.
 */
namespace TorbeLor
{
    public enum eEventMoveType
    {
        // - 이동없음
        None = 0,
        // - 출석
        Attend10 = 1,
        /// <summary>
        /// Counting on from Attend10 = 1 gives Attend7 = 2, Mission = 3, and so on up to Raise = 7.
        /// </summary>
        Attend7,
        Mission,
        Exchange,
        Hottime,
        Roulette,
        Raise,
        // - 패스
        Pass = 500,
        // - 상점
        Shop = 900,

        // - 성장
        EnhnaceGold = 101,
        /// <summary>
        /// Each group fills its own hundreds block (growth 101, summon 201, bag 301, skill 401, pet
        /// 501, dungeon 601, profile 701), so EnhancePoint is 102.
        /// </summary>
        EnhancePoint,
        EnhanceAwakne,

        // - 소환
        SummonWeapon = 201,
        SummonArmor,
        SummonAcc,
        SummonTreasure,
        
        // - 가방.
        BagWeapon = 301,
        BagArmorCape,
        BagArmorHat,
        BagArmorShoes,
        BagAccEar,
        BagAccNeck,
        BagAccRing,
        BagTreasure,
        BagTreasureR,
        
        BagConsume = 350,
        
        // - 스킬
        skillActive = 401,
        skillPassive,

        // - 펫
        pet = 501,
        petSprit,

        // - 모험 던전.
        DgGold = 601,
        DgStone,
        DgAwaken,
        DgPet,
        /// <summary>
        /// DgGold to DgPet take 601 to 604, so 605 and 606 carry no name before DgRelic.
        /// </summary>
        DgRelic=607,

        // - 프로필
        ProfileIcon = 701,
        ProfileTitleBattle,
        ProfileTitleEquip,
        ProfileTitleSummon,
        ProfileTitleDungeon,
        ProfileTitleEtc,
        
        // -그 외
        // - 광고
        AdBuff = 2001,
        /// <summary>
        /// Attend follows AdBuff and is 2002, SettingSys is pinned at 2003, and SettingId becomes
        /// 2004.
        /// </summary>
        Attend,
        
        SettingSys= 2003,
        SettingId,
    }

    public enum eGoodsGetUse
    {
        Test = -1,
        None = 0,
        Stage = 1,
        Boss,
        Offline,
        /// <summary>
        /// Boss and Offline take 2 and 3, and Dungeon jumps to 90.
        /// </summary>
        Dungeon=90
    }

    public enum eMonsterType
    {
        None = 0,
        SmalllMonster = 1,
        MediumMonster,
        BigMonster,
        /// <summary>
        /// Objects start at 11, apart from the monster sizes at 1 to 3.
        /// </summary>
        SmallObject=11,
        MediumObject,
        BigObject,
    }
    
    public enum eRarity
    {
        None = 0,
        Normal = 1,
        Rare,
        Epic,
        Unique,
        Hero,
        Legend,
        Mystic
    }

    public enum eRefreshType
    {
        None = 0,
        Account = 1,
        Period,
        Daily,
        Weekly,
        Monthly,
    }

    [System.Flags]
    public enum fDays
    {
        None = 0,
        /// <summary>
        /// Sunday sits on bit 0, so a day's flag is 1 &lt;&lt; (int)DayOfWeek, and All = 127 sets
        /// all seven bits.
        /// </summary>
        Sunday = (1 << 0),
        Monday = (1 << 1),
        Tuesday = (1 << 2),
        Wednesday = (1 << 3),
        Thursday = (1 << 4),
        Friday = (1 << 5),
        Saturday = (1 << 6),
        All = 127,
    }

    [System.FlagsAttribute]
    public enum fRangeRarity
    {
        None = 0,
        /// <summary>
        /// Bit n matches eRarity value n + 1, so Epic (3) maps to 1 &lt;&lt; 2 = 4.
        /// </summary>
        Normal = 1 << 0,
        Rare = 1 << 1,
        Epic = 1 << 2,
        Unique = 1 << 3,
        Hero = 1 << 4,
        Legend = 1 << 5,
        Myth = 1 << 6,
        All= Normal | Rare | Epic | Unique | Hero| Legend| Myth,
    }

    public enum eShopType
    {
        /// <summary>
        /// Because None is -1, Event can take 0.
        /// </summary>
        None = -1,
        Event = 0,
        SpecialPack = 1,
        CostumePack = 2,
        Dia = 3,
        CostumeCloth=4,
        CostumeWeapon=5,
        General=6,
        Mileage=7,
        Pass=500,
    }

    public enum eSkillDebuff
    {
        None = 0,
        DecMove = 1,
        DamageSec =2,
        Stun = 3,
        Push = 4,
        Pull = 5,
    }
    
    public enum eSkillType
    {
        None = 0,
        /// <summary>
        /// In the hundreds digit, 0 marks Range and 1 marks One. In the last digit, 0 and 1 mean At
        /// Use or At Target, while 2 and 3 mean Trace Use or Trace Target.
        /// </summary>
        RangeValueAtUse = 1000,
        RangeValueAtTarget = 1001,
        
        RangeValueTraceUse = 1002,
        RangeValueTraceTarget = 1003,
        
        OneValueAtUse = 1100,
        OneValueAtTarget= 1101,
        
        OneValueTraceUse = 1102,
        OneValueTraceTarget = 1103,
        
        
        End=9999,
    }
}
