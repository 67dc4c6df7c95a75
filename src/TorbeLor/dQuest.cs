/*
 * Builds the built-in daily and repeat quest tables. Each entry gets a 1-based id from its index,
 * a condition type, a target value and one reward. Daily rewards start as nReward(100, 3, 20) and
 * repeat rewards as nReward(100, 3, 10).
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dQuest
    {
        public int id;
        public eCondition condType;
        public int condValue;
        public nReward[] rewards;

        public static dQuest[] LocalDatasDaily()
        {
            dQuest[] table = new dQuest[4];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = new dQuest();
                table[i].id = i + 1;
                // Each entry gets a new array and a new nReward, so raising table[0]'s count below
                // leaves the other entries at 20.
                table[i].rewards = new nReward[1] { new nReward(100, 3, 20) };
            }

            table[0].condType = eCondition.DailyQuestClear;
            // With 4 entries, the first quest's target is 4 − 1 = 3, the number of other daily
            // quests, and its reward count is raised to 100.
            table[0].condValue = table.Length - 1;
            table[0].rewards[0].rewardCount = 100;

            table[1].condType = eCondition.PlayAtttend;
            table[1].condValue = 1;

            table[2].condType = eCondition.MonsterCnt;
            table[2].condValue = 10;

            table[3].condType = eCondition.PlayTimeM;
            table[3].condValue = 5;

            return table;
        }

        public static dQuest[] LocalDatasRepeat()
        {
            dQuest[] table = new dQuest[2];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = new dQuest();
                table[i].id = i + 1;
                table[i].rewards = new nReward[1] { new nReward(100, 3, 10) };
            }

            table[0].condType = eCondition.MonsterCnt;
            table[0].condValue = 20;

            table[1].condType = eCondition.PlayTimeM;
            table[1].condValue = 10;

            return table;
        }
    }
}
