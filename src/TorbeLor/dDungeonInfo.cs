/*
 * Describes a dungeon: background, wave count, time limit, monster pools and difficulty tiers,
 * each with monster stats and rewards. LocalData returns one such dungeon, and LocalDatas returns
 * an array holding an identical one. The two builders share no code, so a change to one does not
 * reach the other. Neither assigns openStage, which stays 0.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dDungeonInfo
    {
        public int id;
        public int bgId;
        public int wave;
        public int openStage;
        public int timeOut;
        public int[] monsterNormal;
        public int[] monsterEpic;
        public int[] monsterBoss;

        public nDiffs[] diffs;

        public static dDungeonInfo LocalData()
        {
            dDungeonInfo data = new dDungeonInfo();
            data.id = 1;
            data.bgId = 1;

            data.wave = 3;
            data.timeOut = 60;
            data.monsterNormal = new int[2] { 1, 3 };
            data.monsterEpic = new int[2] { 5, 6 };
            data.monsterBoss = new int[1] { 9 };

            // Tiers get ids 1–3 and monAtk/monHp of 10, 20 and 30; hpInc and the single reward
            // (type 100, id 11, count 2000) are the same for every tier.
            data.diffs = new nDiffs[3];
            for (int i = 0; i < 3; i++)
            {
                data.diffs[i] = new nDiffs();
                data.diffs[i].id = i + 1;
                data.diffs[i].monAtk = 10 * (i + 1);
                data.diffs[i].monHp = 10 * (i + 1);
                data.diffs[i].hpInc = 10000;
                data.diffs[i].rewards = new nReward[1];
                data.diffs[i].rewards[0] = new nReward();
                data.diffs[i].rewards[0].rewardType = 100;
                data.diffs[i].rewards[0].rewardId = 11;
                data.diffs[i].rewards[0].rewardCount = 2000;
            }

            return data;
        }

        /// <summary>
        /// Same values as LocalData, placed in a one-element array.
        /// </summary>
        public static dDungeonInfo[] LocalDatas()
        {
            dDungeonInfo[] datas = new dDungeonInfo[1];

            datas[0] = new dDungeonInfo();
            datas[0].id = 1;
            datas[0].bgId = 1;

            datas[0].wave = 3;
            datas[0].timeOut = 60;
            datas[0].monsterNormal = new int[2] { 1, 3 };
            datas[0].monsterEpic = new int[2] { 5, 6 };
            datas[0].monsterBoss = new int[1] { 9 };

            datas[0].diffs = new nDiffs[3];
            for (int i = 0; i < 3; i++)
            {
                datas[0].diffs[i] = new nDiffs();
                datas[0].diffs[i].id = i + 1;
                datas[0].diffs[i].monAtk = 10 * (i + 1);
                datas[0].diffs[i].monHp = 10 * (i + 1);
                datas[0].diffs[i].hpInc = 10000;
                datas[0].diffs[i].rewards = new nReward[1];
                datas[0].diffs[i].rewards[0] = new nReward();
                datas[0].diffs[i].rewards[0].rewardType = 100;
                datas[0].diffs[i].rewards[0].rewardId = 11;
                datas[0].diffs[i].rewards[0].rewardCount = 2000;
            }

            return datas;
        }
    }
}
