/*
 * Response payloads for character enhancement, awakening and stage actions; each pairs updated
 * currency data with the changed level, awaken or play record.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.Serialization;

namespace TorbeLor
{
    public class nCharEnhanceGoldReturn
    {
        public cGoodsData playCurrency;
        public nIdLv playCharEnhanceGold;
    }

    public class nCharEnhancePointReturn
    {
        public cGoodsData playCurrency;
        public nIdLv playCharEnhancePoint;
    }

    public class nCharAwakenReturn
    {
        public cGoodsData playCurrency;
        public cAwakenData playAwaken;
    }

    public class nStageReturn
    {
        public cPlayData playUser;
    }
}
