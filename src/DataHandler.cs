/*
 * Keeps the game's master tables and the player's saved state in static fields, and is the one
 * place that reads, changes and writes them. InitLocalData must run first: it fills the tables
 * from local data, then loads the play state, partly through each class's own Load and partly from
 * ES3 keys in one file. Loading seeds defaults for any missing key, works out the offline time,
 * and starts a new day when the date has changed. Most setters mark bNeedDataSave; SaveData writes
 * everything back, and OnSaveDataServer clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using UnityEngine;
using TorbeLor;
using Random = UnityEngine.Random;

public static class DataHandler
{
    // Const Value
    public const int I_SkillPresetCnt = 4;

    /// <summary>
    /// The exp needed to leave a level is this times the lv value of that level's row in
    /// sysPlayerLvs (see AddPlayerExp).
    /// </summary>
    private const int I_ExpPerLv = 100;
    /// <summary>
    /// Weight of attack against HP in CalcBattlePower.
    /// </summary>
    private const int I_BattlePowerAtk = 10;
    /// <summary>
    /// Number of color dictionaries in dicColorCounts. It matches the three goods types handled in
    /// AddGoods and the indexed KeyColor entries in the save file.
    /// </summary>
    private const int I_ColorTypeCnt = 3;

    /// <summary>
    /// The ES3 file that holds every Key* entry below. PlayData, Goods, boxes, records and awaken
    /// data are stored through their own Save/Load methods instead.
    /// </summary>
    private const string PlayFile = "pdh.es3";
    private const string KeyCostume = "PlayCostume";
    private const string KeyRelic = "PlayRelic";
    private const string KeyQuestDaily = "PlayQuestDaily";
    private const string KeyQuestRepeat = "PlayQuestRepeat";
    private const string KeyEventTrade = "PlayEventTrade";
    private const string KeyEventRaise = "PlayEventRaise";
    private const string KeyEventRoulette = "PlayEventRoulette";
    private const string KeyColor = "PlayColor";
    private const string KeyDgAwaken = "PlayDgAwaken";
    private const string KeyDgGuardian = "PlayDgGuardian";
    private const string KeyDungeon = "PlayDungeon";
    private const string KeyCharEnhancePoint = "PlayCharEnhancePoint";

    // Master Data
    public static dConst Const { get; private set; }
    public static dSysPvp pvpSys { get; private set; }

    static dArea[] sysAreas;
    /// <summary>
    /// Keyed by color id; GetColorData falls back to a clamped id when a lookup misses.
    /// </summary>
    static Dictionary<int, dColor> dicSysColors;
    static dGear[] sysGears;
    static dSkillActive[] sysSkillActives;
    static dSkillPassive[] sysSkillPassives;
    static dPlayerLv[] sysPlayerLvs;
    static Dictionary<int, dBox> dicSysBoxes;
    static Dictionary<int, dQuest> dicDailyQuests;
    static Dictionary<int, dQuest> dicRepeatQuests;
    /// <summary>
    /// Relic parts grouped by relicType, with each array sorted by part.
    /// </summary>
    static Dictionary<int, dSysRelic[]> dicSysRelics;
    static dRelicEnhanceProp[] sysRelicProps;
    /// <summary>
    /// One entry for every DungeonKind value, built in InitLocalData.
    /// </summary>
    static Dictionary<DungeonMgr.DungeonKind, dDungeonInfo> dicDungeonInfos;
    /// <summary>
    /// Keyed by guardianType; null rows are skipped and a later row with the same type replaces an
    /// earlier one.
    /// </summary>
    static Dictionary<int, dSysGuardian> dicSysGuardians;
    static dSysAttend[] sysAttends;
    static dSysEvent sysEventTrade;
    static dSysEvent sysEventRaise;
    static dSysEvent sysEventRoulette;

    // Play Data
    public static cPlayData PlayData { get; private set; }
    public static cGoodsData Goods { get; private set; }
    public static cPlayCostume PlayCostume { get; private set; }
    public static cPlayerDungeonInfo PlayDgAwaken { get; private set; }
    public static cPlayerDungeonInfo[] PlayDgGuardian { get; private set; }
    public static cPlayerDungeonInfo[] PlayDungeons { get; private set; }
    public static nIdLv[] PlayCharEnhancePoint { get; private set; }
    public static int MailCount { get; private set; }

    static cBoxData boxData;
    static cDailyRecord dailyRecord;
    static cTotalRecord totalRecord;
    static cAwakenData awakenData;
    static Dictionary<int, cPlayRelic> dicPlayRelics;
    static Dictionary<int, cQuestDaily> dicPlayQuestDaily;
    static Dictionary<int, cQuestRepeat> dicPlayQuestRepeat;
    static Dictionary<int, cPlayGuardian> dicPlayGuardians;
    /// <summary>
    /// One id-to-count dictionary per color type, indexed 0 to I_ColorTypeCnt - 1.
    /// </summary>
    static Dictionary<int, int>[] dicColorCounts;
    static cEventItem playEventTrade;
    static cEventItem playEventRaise;
    static cEventItem playEventRoulette;
    /// <summary>
    /// Boxes gained since load. It is only in memory: InitLocalData clears it and SaveData does not
    /// write it.
    /// </summary>
    static HashSet<int> newBoxes = new HashSet<int>();
    /// <summary>
    /// Pass progress per condition. It is kept only in memory and is cleared on load and by
    /// ResetPass.
    /// </summary>
    static Dictionary<eCondition, long> dicPassProgress = new Dictionary<eCondition, long>();

    /// <summary>
    /// Set by the goods, record, reset and stage changes; cleared on load and by OnSaveDataServer,
    /// but not by SaveData.
    /// </summary>
    static bool bNeedDataSave = false;
    public static bool IsNeedDataSave { get { return bNeedDataSave; } }

    // Update notice
    static bool bUpdateNotice = false;
    static DateTime dtUpdateStart;
    static string strUpdateMsg;
    /// <summary>
    /// Whether the current notice has already been shown before its start time; SetUpdateNoticeInfo
    /// resets it when any notice value changes.
    /// </summary>
    static bool bUpdateNoticeShown = false;

    #region Init
    public static void InitLocalData()
    {
        // master tables
        Const = dConst.LocalData();
        pvpSys = dSysPvp.LocalData();
        sysAreas = dArea.LocalDatas();
        // ToDictionary throws on a duplicate id, so each table row needs a unique id.
        dicSysColors = dColor.LocalDatas().ToDictionary(x => x.id);
        sysGears = dGear.LocalDatas();
        sysSkillActives = dSkillActive.LocalDatas();
        sysSkillPassives = dSkillPassive.LocalDatas();
        sysPlayerLvs = dPlayerLv.LocalDatas();
        dicSysBoxes = dBox.LocalDatas().ToDictionary(x => x.id);
        dicDailyQuests = dQuest.LocalDatasDaily().ToDictionary(x => x.id);
        dicRepeatQuests = dQuest.LocalDatasRepeat().ToDictionary(x => x.id);
        // Groups rows by relicType and sorts each group's parts in ascending order, so
        // GetSysRelic(t)[0] is the lowest part of type t.
        dicSysRelics = dSysRelic.LocalDatas().GroupBy(x => x.relicType).OrderBy(x => x.Key)
            .ToDictionary(x => x.Key, x => x.OrderBy(r => r.part).ToArray());
        sysRelicProps = dRelicEnhanceProp.LocalDatas();
        sysAttends = dSysAttend.LocalDatas();
        sysEventTrade = dSysEvent.LocalTrade();
        sysEventRaise = dSysEvent.LocalRaise();
        sysEventRoulette = dSysEvent.LocalRoulette();

        dicDungeonInfos = new Dictionary<DungeonMgr.DungeonKind, dDungeonInfo>();
        // Every kind gets its own LocalData result, whose id is set to the enum value.
        foreach (DungeonMgr.DungeonKind kind in Enum.GetValues(typeof(DungeonMgr.DungeonKind)))
        {
            dDungeonInfo info = dDungeonInfo.LocalData();
            info.id = (int)kind;
            dicDungeonInfos.Add(kind, info);
        }

        dicSysGuardians = new Dictionary<int, dSysGuardian>();
        foreach (dSysGuardian guardian in dSysGuardian.LocalDatas())
        {
            if (guardian != null)
            {
                dicSysGuardians[guardian.guardianType] = guardian;
            }
        }

        // play data
        int iserver = SingleMgr.I_Server;
        // Play state loads after the master tables, because the relic, quest, guardian and dungeon
        // defaults below are sized from them.
        PlayData = cPlayData.Load(iserver);
        PlayData.server = iserver;
        Goods = cGoodsData.Load(iserver);
        boxData = cBoxData.Load(iserver);
        dailyRecord = cDailyRecord.Load(cDailyRecord.LocalData());
        totalRecord = cTotalRecord.Load(cTotalRecord.LocalData());
        awakenData = cAwakenData.Load(cAwakenData.LocalData());

        // The default costume is serialized before it can be saved as the seed. The loaded copy is
        // deserialized afterwards so its runtime form is rebuilt.
        cPlayCostume costume = new cPlayCostume();
        costume.OnBeforeSerialize();
        PlayCostume = LoadPlay(KeyCostume, costume);
        PlayCostume.OnAfterDeserialize();

        // One default relic per relic type, every level starting at 1. Saved relics overwrite them
        // by relicType, so a type missing from an older save keeps its default.
        dicPlayRelics = new Dictionary<int, cPlayRelic>();
        foreach (int irelic in dicSysRelics.Keys)
        {
            dicPlayRelics.Add(irelic, new cPlayRelic() { relicType = irelic, assistLv1 = 1, assistLv2 = 1, assistLv3 = 1, assistLv4 = 1, ancientLv = 1, nextRelic = 1 });
        }
        foreach (cPlayRelic relic in LoadPlay(KeyRelic, dicPlayRelics.Values.ToArray()))
        {
            dicPlayRelics[relic.relicType] = relic;
        }

        // Daily and repeat quests are seeded the same way: one blank entry per table id, then
        // overwritten by the saved entries with a matching id.
        dicPlayQuestDaily = dicDailyQuests.Keys.ToDictionary(x => x, x => new cQuestDaily() { id = x });
        foreach (cQuestDaily quest in LoadPlay(KeyQuestDaily, dicPlayQuestDaily.Values.ToArray()))
        {
            dicPlayQuestDaily[quest.id] = quest;
        }

        dicPlayQuestRepeat = dicRepeatQuests.Keys.ToDictionary(x => x, x => new cQuestRepeat() { id = x });
        foreach (cQuestRepeat quest in LoadPlay(KeyQuestRepeat, dicPlayQuestRepeat.Values.ToArray()))
        {
            dicPlayQuestRepeat[quest.id] = quest;
        }

        playEventTrade = LoadPlay(KeyEventTrade, new cEventItem());
        playEventRaise = LoadPlay(KeyEventRaise, new cEventItem());
        playEventRoulette = LoadPlay(KeyEventRoulette, new cEventItem());

        dicColorCounts = new Dictionary<int, int>[I_ColorTypeCnt];
        for (int i = 0; i < I_ColorTypeCnt; i++)
        {
            dicColorCounts[i] = new Dictionary<int, int>();
            // Each color type is stored under its own key, built from KeyColor and the index;
            // SaveData builds the same keys.
            foreach (nIdCnt color in LoadPlay(FormatString.CombineAllString(KeyColor, i.ToString()), new nIdCnt[0]))
            {
                dicColorCounts[i][color.sid] = color.cnt;
            }
        }

        PlayDgAwaken = LoadPlay(KeyDgAwaken, cPlayerDungeonInfo.LocalData());
        // Sized guardian count + 1 so sids 0 through Count all have an entry.
        PlayDgGuardian = LoadPlay(KeyDgGuardian, LocalDungeons(dicSysGuardians.Count + 1));
        // Sized so (int)relicDG is a valid index.
        PlayDungeons = LoadPlay(KeyDungeon, LocalDungeons((int)DungeonMgr.DungeonKind.relicDG + 1));
        PlayCharEnhancePoint = LoadPlay(KeyCharEnhancePoint, dCharStat.LocalLvPoints().Select(x => new nIdLv(x.sid)).ToArray());

        dicPlayGuardians = new Dictionary<int, cPlayGuardian>();
        newBoxes.Clear();
        dicPassProgress.Clear();

        bNeedDataSave = false;

        // offline time, new day
        DateTime dtnow = TimeUtils.Now();
        // DateTime.MinValue means there was no earlier session. A clock set backwards gives 0
        // offline seconds, not a negative value.
        if (PlayData.lastTime > DateTime.MinValue)
        {
            SingleMgr.I_OfflineTime = Math.Max(0, (int)(dtnow - PlayData.lastTime).TotalSeconds);
            // Comparing calendar dates: a last save at 23:50 and a start at 00:10 the next day
            // gives 1200 offline seconds and also resets the daily pass and shop counts.
            if (PlayData.lastTime.Date < dtnow.Date)
            {
                ResetPass();
                ResetShop();
            }
        }
        else
        {
            SingleMgr.I_OfflineTime = 0;
        }

        // Stats are recalculated only if BuffMgr already exists; otherwise it has to compute them
        // itself later.
        if (BuffMgr.Instance != null)
        {
            BuffMgr.Instance.CalcAllStat();
        }
    }

    /// <summary>
    /// Writes prevdata under key when the file lacks it, then loads back from the file. The result
    /// is the stored value, not prevdata itself.
    /// </summary>
    static T LoadPlay<T>(string key, T prevdata)
    {
        if (ES3.KeyExists(key, PlayFile) == false)
        {
            ES3.Save<T>(key, prevdata, PlayFile);
        }
        return ES3.Load<T>(key, PlayFile);
    }

    // one dungeon info a sid, from 0
    static cPlayerDungeonInfo[] LocalDungeons(int icount)
    {
        cPlayerDungeonInfo[] dungeons = new cPlayerDungeonInfo[icount];
        for (int i = 0; i < icount; i++)
        {
            dungeons[i] = cPlayerDungeonInfo.LocalData();
            dungeons[i].sid = i;
        }
        return dungeons;
    }
    #endregion

    #region Save
    public static void SaveData()
    {
        int iserver = SingleMgr.I_Server;
        PlayData.Save();
        Goods.Save(iserver);
        boxData.Save(iserver);
        dailyRecord.Save();
        totalRecord.Save();
        awakenData.Save();

        // The costume must be serialized before the ES3 write, mirroring the load step in
        // InitLocalData.
        PlayCostume.OnBeforeSerialize();
        ES3.Save<cPlayCostume>(KeyCostume, PlayCostume, PlayFile);
        ES3.Save<cPlayRelic[]>(KeyRelic, dicPlayRelics.Values.ToArray(), PlayFile);
        ES3.Save<cQuestDaily[]>(KeyQuestDaily, dicPlayQuestDaily.Values.ToArray(), PlayFile);
        ES3.Save<cQuestRepeat[]>(KeyQuestRepeat, dicPlayQuestRepeat.Values.ToArray(), PlayFile);
        ES3.Save<cEventItem>(KeyEventTrade, playEventTrade, PlayFile);
        ES3.Save<cEventItem>(KeyEventRaise, playEventRaise, PlayFile);
        ES3.Save<cEventItem>(KeyEventRoulette, playEventRoulette, PlayFile);
        for (int i = 0; i < I_ColorTypeCnt; i++)
        {
            // The dictionaries are flattened into (id, count) pairs, which InitLocalData reads
            // back into the same dictionaries.
            nIdCnt[] colors = dicColorCounts[i].Select(x => new nIdCnt(x.Key, x.Value)).ToArray();
            ES3.Save<nIdCnt[]>(FormatString.CombineAllString(KeyColor, i.ToString()), colors, PlayFile);
        }
        ES3.Save<cPlayerDungeonInfo>(KeyDgAwaken, PlayDgAwaken, PlayFile);
        ES3.Save<cPlayerDungeonInfo[]>(KeyDgGuardian, PlayDgGuardian, PlayFile);
        ES3.Save<cPlayerDungeonInfo[]>(KeyDungeon, PlayDungeons, PlayFile);
        ES3.Save<nIdLv[]>(KeyCharEnhancePoint, PlayCharEnhancePoint, PlayFile);
    }

    // before SingleMgr posts the nSaveData: the server gets every local change
    public static void OnSaveDataServer()
    {
        PlayData.server = SingleMgr.I_Server;
        bNeedDataSave = false;
    }

    public static void SetMailCount(int icount)
    {
        MailCount = icount;
        MailMgr.SSetMailCount();
    }
    #endregion

    #region Master Getter
    public static dArea GetArea(int istage)
    {
        // Stages are encoded as area * 100 + number, e.g. 1205 is area 12. The area is clamped to
        // the table, so stage 57 uses area 1, and 1205 with 10 areas uses area 10 (index 9).
        int iarea = Mathf.Clamp(istage / 100, 1, sysAreas.Length);
        return sysAreas[iarea - 1];
    }

    public static Color GetColor(int icolor)
    {
        return GetColorData(icolor).realColor;
    }

    public static dColor GetColorData(int icolor)
    {
        // On a miss, the id is clamped to 1..Count and looked up again, e.g. 0 becomes 1, and 99
        // with 20 colors becomes 20. The clamped id must itself be a key, or the indexer throws.
        if (dicSysColors.TryGetValue(icolor, out dColor color))
        {
            return color;
        }
        return dicSysColors[Mathf.Clamp(icolor, 1, dicSysColors.Count)];
    }

    public static string GetCosClothPath(int icloth)
    {
        return FormatString.CombineAllString("c", icloth.ToString());
    }

    public static string GetCosWeaponPath(int iweapon)
    {
        return FormatString.CombineAllString("w", iweapon.ToString());
    }

    public static dGear GetGearEquip(int itype, int icode)
    {
        // every gear kind (weapon, armor, acc, their goods types) reads the one gear table
        return sysGears[Mathf.Clamp(icode, 1, sysGears.Length) - 1];
    }

    public static int GetGearEquipRarity(int itype, int icode)
    {
        return GetGearEquip(itype, icode).rarity;
    }

    public static int GetPetRarity(int icode)
    {
        // pets have no table: rarity by id as the gear and pet box tables lay them out (4 a rarity)
        return Mathf.Clamp((icode - 1) / 4 + 1, (int)eRarity.Normal, (int)eRarity.Mystic);
    }

    public static int GetSkillRarity(int itype, int icode)
    {
        // Either of these type values selects the passive skill table; every other type reads the
        // active table. Codes are clamped the same way as for gear.
        if (itype == 252 || itype == (int)eGoodsType.g052SkillPassive)
        {
            return sysSkillPassives[Mathf.Clamp(icode, 1, sysSkillPassives.Length) - 1].rarity;
        }
        return sysSkillActives[Mathf.Clamp(icode, 1, sysSkillActives.Length) - 1].rarity;
    }

    public static dBox GetBox(int ibox)
    {
        // An unknown box id falls back to the first entry the dictionary enumerates.
        if (dicSysBoxes.TryGetValue(ibox, out dBox box))
        {
            return box;
        }
        return dicSysBoxes.Values.First();
    }

    public static dDungeonInfo GetDungeonTypeInfo(DungeonMgr.DungeonKind kind)
    {
        return dicDungeonInfos[kind];
    }

    public static dSysGuardian GetSysGuardian(int iguardian)
    {
        dSysGuardian guardian;
        // Returns null when the type has no table row.
        dicSysGuardians.TryGetValue(iguardian, out guardian);
        return guardian;
    }

    public static cPlayGuardian GetPlayGuardian(int iguardian)
    {
        cPlayGuardian guardian;
        // Returns null when no play data is held for this guardian.
        dicPlayGuardians.TryGetValue(iguardian, out guardian);
        return guardian;
    }

    public static dSysAttend[] GetSysAttend()
    {
        return sysAttends;
    }

    public static dSysEvent GetSysEventTrade()
    {
        return sysEventTrade;
    }

    public static dSysEvent GetSysEventRaise()
    {
        return sysEventRaise;
    }

    public static dSysEvent GetSysEventRoulette()
    {
        return sysEventRoulette;
    }

    public static BigInteger CalcBattlePower(BigInteger biatk, BigInteger bihp)
    {
        // For example, attack 50 and HP 300 give 50 * 10 + 300 = 800.
        return biatk * I_BattlePowerAtk + bihp;
    }
    #endregion

    #region Play Getter
    public static int GetBoxCount(int ibox)
    {
        int icount;
        // A box never received counts as 0.
        boxData.dicBoxCount.TryGetValue(ibox, out icount);
        return icount;
    }

    public static bool IsBoxNew(int ibox)
    {
        // A box is new only while it was gained since load and is still held.
        return newBoxes.Contains(ibox) && GetBoxCount(ibox) > 0;
    }

    public static nIdCnt[] GetBoxPlayDatas()
    {
        return boxData.GetPlayData();
    }

    public static int GetColorCount(int itype, int icolor)
    {
        int icount;
        // The type is clamped to 0..2; an unknown color counts as 0.
        dicColorCounts[Mathf.Clamp(itype, 0, I_ColorTypeCnt - 1)].TryGetValue(icolor, out icount);
        return icount;
    }

    public static cDailyRecord GetDailyRecord()
    {
        return dailyRecord;
    }

    public static cTotalRecord GetTotalRecord()
    {
        return totalRecord;
    }

    public static cEventItem GetPlayEventTrade()
    {
        return playEventTrade;
    }

    public static cEventItem GetPlayEventRaise()
    {
        return playEventRaise;
    }

    public static cEventItem GetPlayEventRoulette()
    {
        return playEventRoulette;
    }
    #endregion

    #region Goods
    public static void AddGold(eGoodsGetUse use, BigInteger gold)
    {
        // A negative amount is a spend: -500 lowers gold by 500 and raises goldUsed by 500.
        Goods.gold += gold;
        if (gold < 0)
        {
            Goods.goldUsed -= gold;
        }
        bNeedDataSave = true;
    }

    public static void AddPlayerExp(BigInteger exp)
    {
        // Zero or negative exp is ignored, so exp never drops and no level is lost.
        if (exp <= 0)
        {
            return;
        }

        PlayData.playerExp += exp;
        bool blvup = false;
        // The loop can pass several levels in one call; it stops at the last table level, where
        // exp keeps piling up. playerLv must be at least 1 for the row index.
        while (PlayData.playerLv < sysPlayerLvs.Length)
        {
            // For example, a row whose lv is 3 needs 300; with 350 exp, the player gains a level
            // and keeps 50.
            BigInteger need = (BigInteger)sysPlayerLvs[PlayData.playerLv - 1].lv * I_ExpPerLv;
            if (PlayData.playerExp < need)
            {
                break;
            }
            PlayData.playerExp -= need;
            PlayData.playerLv++;
            blvup = true;
        }
        bNeedDataSave = true;

        // Stats, the UI and the level-up effect run once per call, however many levels were
        // gained.
        if (blvup)
        {
            BuffMgr.Instance.CalcAllStat();
            GameUIMgr.SSetPlayerLv();
            BattleMgr.LevelUpEffectOn();
        }
    }

    public static void AddBox(int ibox, int icount)
    {
        int iprev = GetBoxCount(ibox);
        boxData.dicBoxCount[ibox] = iprev + icount;
        // Any gain flags the box as new; the flag is dropped once the count falls to 0 or below.
        if (icount > 0)
        {
            newBoxes.Add(ibox);
        }
        else if (iprev + icount <= 0)
        {
            newBoxes.Remove(ibox);
        }
        bNeedDataSave = true;
    }

    // playcurrency: the server's currency (or Goods itself); baddcurrency: currency goods are added here
    // (false when the server's playcurrency already holds them)
    public static void AddGoods(nGoods[] goods, cGoodsData playcurrency, bool baddcurrency)
    {
        // Server currency is copied in first, so the gold and currency entries below add on top of
        // the server values.
        if (playcurrency != null && playcurrency != Goods)
        {
            SetGoods(playcurrency, false);
        }

        for (int i = 0; i < goods.Length; i++)
        {
            nGoods good = goods[i];
            // Each entry is dispatched on its goods type, and types not listed are skipped. Counts
            // are BigInteger and are cast to int for colors, boxes and event items.
            switch (good.propertyType)
            {
                case 100:
                    if (baddcurrency)
                    {
                        AddCurrency(good.propertyId, good.propertyCount);
                    }
                    break;
                case (int)eGoodsType.g031Gold:
                    if (baddcurrency)
                    {
                        AddGold(eGoodsGetUse.None, good.propertyCount);
                    }
                    break;
                case 101:
                    AddPlayerExp(good.propertyCount);
                    break;
                case 411:
                case 412:
                case 413:
                    // The three consecutive types map to color dictionaries 0 to 2, e.g. 412 adds
                    // to dicColorCounts[1].
                    int itype = good.propertyType - 411;
                    dicColorCounts[itype][good.propertyId] = GetColorCount(itype, good.propertyId) + (int)good.propertyCount;
                    break;
                case 600:
                case (int)eGoodsType.g210Box:
                    AddBox(good.propertyId, (int)good.propertyCount);
                    break;
                case 700:
                    playEventTrade.item += (int)good.propertyCount;
                    break;
                case 701:
                    playEventRaise.item += (int)good.propertyCount;
                    break;
                case 702:
                    playEventRoulette.item += (int)good.propertyCount;
                    break;
            }
        }
        bNeedDataSave = true;
    }

    static void AddCurrency(int icode, BigInteger icount)
    {
        // Only these two codes change anything. Code 11 goes through AddGold, so a negative amount
        // also counts toward goldUsed.
        switch (icode)
        {
            case 3:
                Goods.diaFree += (int)icount;
                break;
            case 11:
                AddGold(eGoodsGetUse.None, icount);
                break;
        }
    }

    // the server's currency; gold stays the client's (sent with every user/save)
    public static void SetGoods(cGoodsData playcurrency, bool bsave)
    {
        // Nothing is copied when there is no server data or it is the same object as Goods.
        if (playcurrency == null || playcurrency == Goods)
        {
            return;
        }

        Goods.diaPaid = playcurrency.diaPaid;
        Goods.diaFree = playcurrency.diaFree;
        Goods.point = playcurrency.point;
        Goods.gearReinStone = playcurrency.gearReinStone;
        Goods.skillReinStone = playcurrency.skillReinStone;
        Goods.gearAwakenStone = playcurrency.gearAwakenStone;
        Goods.skillAwakenStone = playcurrency.skillAwakenStone;
        Goods.changeStone = playcurrency.changeStone;
        Goods.pudding = playcurrency.pudding;
        Goods.condMight = playcurrency.condMight;
        Goods.gachaWeapon = playcurrency.gachaWeapon;
        Goods.gachaArmor = playcurrency.gachaArmor;
        Goods.gachaAcc = playcurrency.gachaAcc;
        Goods.gachaTreasure = playcurrency.gachaTreasure;
        Goods.mileage = playcurrency.mileage;

        // When bsave is set, the goods file is written at once; AddGoods passes false and only
        // marks bNeedDataSave.
        if (bsave)
        {
            Goods.Save(SingleMgr.I_Server);
        }
    }
    #endregion

    #region Record
    public static void AddRecord(eCondition condition, int icount)
    {
        // Each handled condition adds to both the daily and the total record. Any other condition
        // returns before the save flag is set.
        switch (condition)
        {
            case eCondition.MonsterCnt:
                dailyRecord.monsterKill += icount;
                totalRecord.monsterKill += icount;
                break;
            case eCondition.PlayTimeM:
                dailyRecord.playTime += icount;
                totalRecord.playTime += icount;
                break;
            case eCondition.DailyQuestClear:
                dailyRecord.clearDailyQuest += icount;
                totalRecord.clearDailyQuest += icount;
                break;
            case eCondition.PlayAtttend:
                dailyRecord.attendCnt += icount;
                totalRecord.attendCnt += icount;
                break;
            default:
                return;
        }
        bNeedDataSave = true;
    }

    public static void AddPassProgress(eCondition condition, int icount)
    {
        long iprev;
        // A condition not seen yet starts from 0. The save flag is not set, because this progress
        // is not saved.
        dicPassProgress.TryGetValue(condition, out iprev);
        dicPassProgress[condition] = iprev + icount;
    }

    // new day: daily quests, the daily record and the pass progress start over
    public static bool ResetPass()
    {
        // The return value tells the caller whether any pass progress existed before the clear.
        bool breset = dicPassProgress.Count > 0;
        dicPassProgress.Clear();

        foreach (cQuestDaily quest in dicPlayQuestDaily.Values)
        {
            quest.cond = 0;
        }

        // The summon counters are left alone here; ResetShop clears them. InitLocalData calls both
        // on a new day.
        dailyRecord.attendCnt = 0;
        dailyRecord.monsterKill = 0;
        dailyRecord.composeWeaponCnt = 0;
        dailyRecord.composeArmorCnt = 0;
        dailyRecord.composeAccCnt = 0;
        dailyRecord.enhanceGoldAtk = 0;
        dailyRecord.enhanceGoldHp = 0;
        dailyRecord.clearDailyQuest = 0;
        dailyRecord.playTime = 0;

        bNeedDataSave = true;
        return breset;
    }

    // new day: the daily summon (gacha shop) counts start over
    public static void ResetShop()
    {
        dailyRecord.gachaWeaponCnt = 0;
        dailyRecord.gachaArmorCnt = 0;
        dailyRecord.gachaAccCnt = 0;
        dailyRecord.gachaTreasureCnt = 0;
        bNeedDataSave = true;
    }
    #endregion

    #region Stage
    public static void ClearStage(bool bnext)
    {
        int istage = PlayData.curStage;
        // The best cleared stage only ever rises, so replaying an earlier stage does not lower it.
        if (istage > PlayData.clearStage)
        {
            PlayData.clearStage = istage;
        }

        dArea area = GetArea(istage);
        // Drop rates are over 1000000, e.g. area gold 2000 at rate 1500000 pays 3000.
        AddGold(eGoodsGetUse.Stage, area.gold * BuffMgr.Instance.GetGoldDropRate() / 1000000);
        AddPlayerExp(area.exp * BuffMgr.Instance.GetExpDropRate() / 1000000);

        if (bnext)
        {
            int iarea = istage / 100;
            int inum = istage % 100;
            // With stageMax 10, stage 310 moves to 401. On the last area's last stage, both parts
            // stay the same and curStage does not change.
            if (inum >= Const.stageMax)
            {
                if (iarea < sysAreas.Length)
                {
                    iarea++;
                    inum = 1;
                }
            }
            else
            {
                inum++;
            }
            PlayData.curStage = iarea * 100 + inum;
        }
        bNeedDataSave = true;
    }
    #endregion

    #region Quest
    public static Dictionary<int, dQuest> GetDailyQuests()
    {
        return dicDailyQuests;
    }

    public static dQuest GetDailyQuest(int id)
    {
        // These indexers throw on an id missing from the table or the play data.
        return dicDailyQuests[id];
    }

    public static cQuestDaily GetDailyQuestPlay(int id)
    {
        return dicPlayQuestDaily[id];
    }

    public static Dictionary<int, dQuest> GetRepeatQuests()
    {
        return dicRepeatQuests;
    }

    public static dQuest GetRepeatQuest(int id)
    {
        return dicRepeatQuests[id];
    }

    public static void SetDailyQuestPlay(cQuestDaily quest)
    {
        // Null entries are ignored, so a partial list from the server only replaces the quests it
        // carries.
        if (quest != null)
        {
            dicPlayQuestDaily[quest.id] = quest;
        }
    }

    public static void SetDailyQuestAllPlay(cQuestDaily[] quests)
    {
        for (int i = 0; i < quests.Length; i++)
        {
            SetDailyQuestPlay(quests[i]);
        }
    }

    public static void SetRepeatQuestPlay(cQuestRepeat quest)
    {
        if (quest != null)
        {
            dicPlayQuestRepeat[quest.id] = quest;
        }
    }

    public static void SetRepeatQuestAllPlay(cQuestRepeat[] quests)
    {
        for (int i = 0; i < quests.Length; i++)
        {
            SetRepeatQuestPlay(quests[i]);
        }
    }

    // count of rewards cleared: 0 or 1 for a daily quest, the rounds not taken yet for a repeat quest
    public static int isClearAchievements(nAchivement achive, int iadd)
    {
        // A missing condition or a non-positive target never counts as cleared, and the check also
        // prevents dividing by zero below.
        if (achive.condition == eCondition.None || achive.condValue <= 0)
        {
            return 0;
        }

        long ivalue = GetAchievementValue(achive) + iadd;
        if (achive.contentType == eContentType.RepeatQuest)
        {
            // The value has already had the rounds taken removed, e.g. 250 kills, target 100 and
            // one round taken give 150, so 1 round is ready.
            return (int)Math.Max(0, ivalue / achive.condValue);
        }
        return ivalue >= achive.condValue ? 1 : 0;
    }

    // progress of the achievement; a repeat quest counts from the rounds already taken
    public static long GetAchievementValue(nAchivement achive)
    {
        // Record-based conditions read the daily record for daily quests and the total record for
        // anything else. Conditions not listed stay 0.
        bool bdaily = achive.contentType == eContentType.DailyQuest;
        long ivalue = 0;
        switch (achive.condition)
        {
            case eCondition.StageClear:
                ivalue = PlayData.clearStage;
                break;
            case eCondition.MonsterCnt:
                ivalue = bdaily ? dailyRecord.monsterKill : totalRecord.monsterKill;
                break;
            case eCondition.PlayTimeM:
                ivalue = bdaily ? dailyRecord.playTime : totalRecord.playTime;
                break;
            case eCondition.DailyQuestClear:
                ivalue = bdaily ? dailyRecord.clearDailyQuest : totalRecord.clearDailyQuest;
                break;
            case eCondition.PlayAtttend:
                ivalue = bdaily ? dailyRecord.attendCnt : totalRecord.attendCnt;
                break;
            case eCondition.DgStageAwaken:
                ivalue = PlayDgAwaken.lv;
                break;
            case eCondition.EquipWeapon:
                // A slot value of 0 or more counts as equipped.
                ivalue = PlayData.weapon >= 0 ? 1 : 0;
                break;
            case eCondition.EquipArmorCape:
                ivalue = PlayData.cape >= 0 ? 1 : 0;
                break;
            case eCondition.EquipArmorHat:
                ivalue = PlayData.hat >= 0 ? 1 : 0;
                break;
            case eCondition.EquipArmorShoes:
                ivalue = PlayData.shoes >= 0 ? 1 : 0;
                break;
            case eCondition.EquipAccEar:
                ivalue = PlayData.earring >= 0 ? 1 : 0;
                break;
            case eCondition.EquipAccNeck:
                ivalue = PlayData.necklace >= 0 ? 1 : 0;
                break;
            case eCondition.EquipAccRing:
                ivalue = PlayData.ring >= 0 ? 1 : 0;
                break;
            case eCondition.SkillEquip:
                // Counts the non-negative skill ids in the active preset; the preset index is
                // clamped into the array.
                ivalue = PlayData.skillPresets[Mathf.Clamp(PlayData.usePreset, 0, PlayData.skillPresets.Length - 1)].Count(x => x >= 0);
                break;
        }

        if (achive.contentType == eContentType.RepeatQuest)
        {
            cQuestRepeat quest;
            if (dicPlayQuestRepeat.TryGetValue(achive.id, out quest))
            {
                // Removes the progress already paid out as rounds, and the result is clamped at 0.
                ivalue -= (long)quest.cnt * achive.condValue;
            }
        }
        return Math.Max(0, ivalue);
    }

    public static void CheckAllAchivement()
    {
        QuestMgr.SSetBadge();
    }
    #endregion

    #region Relic
    public static Dictionary<int, dSysRelic[]> GetSysRelics()
    {
        return dicSysRelics;
    }

    public static dSysRelic[] GetSysRelic(int irelictype)
    {
        return dicSysRelics[irelictype];
    }

    public static cPlayRelic GetPlayRelic(int irelictype)
    {
        return dicPlayRelics[irelictype];
    }

    public static void SetPlayRelic(int irelictype, cPlayRelic relic)
    {
        if (relic != null)
        {
            dicPlayRelics[irelictype] = relic;
        }
    }

    // success rate (over 1000000) of raising the ancient part from level ilv
    public static int GetRelicEnhanceProp(int ilv)
    {
        // An exact level match returns that row's rate.
        for (int i = 0; i < sysRelicProps.Length; i++)
        {
            if (sysRelicProps[i].lv == ilv)
            {
                return sysRelicProps[i].prop;
            }
        }
        // With no match, a level below the first row's lv gets the first row's rate; any other
        // level gets the last row's rate.
        return ilv < sysRelicProps[0].lv ? sysRelicProps[0].prop : sysRelicProps[sysRelicProps.Length - 1].prop;
    }

    #endregion

    #region Update Notice
    public static void SetUpdateNoticeInfo(bool bnotice, DateTime dtstart, string strmsg)
    {
        // Any change to the flag, time or message lets the new notice show again before its start
        // time.
        if (bUpdateNotice != bnotice || dtUpdateStart != dtstart || strUpdateMsg != strmsg)
        {
            bUpdateNoticeShown = false;
        }
        bUpdateNotice = bnotice;
        dtUpdateStart = dtstart;
        strUpdateMsg = strmsg;
    }

    // opens the update notice once for each notice; once the update time is reached the popup leads to the store
    public static bool isUpdateNotice()
    {
        if (!bUpdateNotice)
        {
            // The alert state is only toggled when SingleMgr exists.
            if (!SingleMgr.IsNull())
            {
                SingleMgr.ChangeAlartFalse();
            }
            return false;
        }

        if (!SingleMgr.IsNull())
        {
            SingleMgr.ChangeAlartTrue();
        }

        // dtUpdateStart is compared with the current time in UTC. From then on, the popup opens on
        // every call and leads to the update; before that, it opens only once.
        if (TimeUtils.Now().ToUniversalTime() >= dtUpdateStart)
        {
            GameUIMgr.SOpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("msg_update_now"), strUpdateMsg), SingleMgr.GameUpdate);
            bUpdateNoticeShown = true;
        }
        else if (!bUpdateNoticeShown)
        {
            GameUIMgr.SOpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("msg_update_notice"),
                FormatString.TextDateTimeUtc9Line2(dtUpdateStart), strUpdateMsg));
            bUpdateNoticeShown = true;
        }
        return true;
    }
    #endregion
}
