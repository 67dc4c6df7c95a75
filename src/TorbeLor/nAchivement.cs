/*
 * Copies a quest's id, condition and target, and tags them with the content type. Daily and repeat
 * quest ids both start at 1, so the tag tells them apart.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class nAchivement
    {
        public int id;
        public eContentType contentType;
        public eCondition condition;
        public int condValue;

        public nAchivement(dQuest quest, eContentType content)
        {
            id = quest.id;
            contentType = content;
            condition = quest.condType;
            condValue = quest.condValue;
        }
    }
}
