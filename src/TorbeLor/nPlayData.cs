/*
 * Bundles every section of one player's state into a single serializable object. The sections are
 * profile, currencies, costume and awakening data, box counts, owned gear, skills and pets,
 * costumes and colors, enhancements, per-dungeon progress, guardians and relics, shop and pass
 * state, buffs, attendance, PvP, quests, dungeon presets and event data. It has no behavior; other
 * code fills and reads each field. playBox has the same nIdCnt array shape that cBoxData's
 * constructor accepts.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class nPlayData 
    {
        public cPlayData playUser;
        public cGoodsData playCurrency;
        public cPlayCostume playCostumeInfo;
        public cAwakenData playAwaken;

        /// <summary>
        /// Box counts as an id/count array; cBoxData merges such an array into its table, and a
        /// later duplicate id wins.
        /// </summary>
        public nIdCnt[] playBox;
        public int mailCount;

        public int[] playProfileIcon;
        public int[] playProfileTitle;

        public nIdLvInfo[] playGearWeapon;
        public nIdLvInfo[] playGearCape;
        public nIdLvInfo[] playGearHat;
        public nIdLvInfo[] playGearShoes;
        public nIdLvInfo[] playGearNecklace;
        public nIdLvInfo[] playGearRing;
        public nIdLvInfo[] playGearEarring;
        public nIdLvInfo[] playGearTreasure;

        public nIdLvInfo[] playCharSkillPassive;
        public nIdLvInfo[] playCharSkillActive;
        public nIdLvInfo[] playPet;

        public int[] playCostumeOutfit;
        public int[] playCostumeWeapon;

        public nIdCnt[] playColorHair;
        public nIdCnt[] playColorTop;
        public nIdCnt[] playColorEye;

        public nIdLv[] playCharEnhanceGold;
        public nIdLv[] playCharEnhancePoint;

        public cPlayerDungeonInfo playDgGold;
        public cPlayerDungeonInfo playDgReinStone;
        public cPlayerDungeonInfo playDgPet;
        public cPlayerDungeonInfo playDgAwakenStone;
        public cPlayerDungeonInfo playDgAwaken;

        /// <summary>
        /// Guardian dungeon progress is an array, while every other dungeon field holds a single
        /// entry.
        /// </summary>
        public cPlayerDungeonInfo[] playDgGuardian;
        public cPlayerDungeonInfo playDgRelic;

        public cPlayGuardian[] playGuardian;
        public cPlayRelic[] playRelic;      

        public sShopPlay[] playShop;       
        public sPassPlay[] playPass;       

        public cAdBuffLevel playBuff;       
        public cAttend[] playAttend;

        public cPvpPlay playPvp;
        public dPvpRank rankPvp;

        public cTotalRecord playRecordTotal;
        public cDailyRecord playRecordDaily;

        public cQuestDaily[] playQuestDaily;
        public cQuestRepeat[] playQuestRepeat;
        public cQuestEvent[] playQuestEvent;
        public cQuestAttend playQuestEventAttend;

        public cDungeonPreset dgPreset;

        public cEventItem playEventTrade;
        public cEventItem playEventRaise;
        public cEventItem playEventRoulette;

        public cRewardEvent playEventReward;
    }

    
}
