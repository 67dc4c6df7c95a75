/*
 * Serializable quest state and server replies. Daily and repeat quests each carry an id and their
 * progress, and every reply pairs the updated playCurrency with one quest state or, in the All
 * replies, an array of them.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class cQuestDaily
    {
        public int id;
        public int cond;                // eAchvCond.COMP once the reward is taken
    }

    [System.Serializable]
    public class cQuestRepeat
    {
        public int id;
        public int cnt;                 // rewards taken so far
    }

    /// <summary>
    /// cQuestEvent and cQuestAttend have no fields, so they carry no data.
    /// </summary>
    [System.Serializable]
    public class cQuestEvent
    {
    }

    [System.Serializable]
    public class cQuestAttend
    {
    }

    [System.Serializable]
    public class QuestDailyReturn
    {
        public cGoodsData playCurrency;
        public cQuestDaily playQuestDaily;
    }

    [System.Serializable]
    public class QuestDailyAllReturn
    {
        public cGoodsData playCurrency;
        public cQuestDaily[] playQuestDaily;
    }

    [System.Serializable]
    public class QuestRepeatReturn
    {
        public cGoodsData playCurrency;
        public cQuestRepeat playQuestRepeat;
    }

    [System.Serializable]
    public class QuestRepeatAllReturn
    {
        public cGoodsData playCurrency;
        public cQuestRepeat[] playQuestRepeat;
    }
}
