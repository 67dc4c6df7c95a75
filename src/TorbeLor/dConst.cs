/*
 * Holds game-wide settings: LocalData returns an instance filled with fixed built-in values, and
 * RateMaxBi is one shared BigInteger constant of 1000000.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class dConst
    {
        public static readonly BigInteger RateMaxBi = 1000000;

        public int stageMax;
        public int stageTimeout;

        public int offlineTimeStage;
        public int offlineTimeMax;
        public int offlineReward;

        public int gearAccOpenStage;
        public int gearTreasureOpenStage;

        public static dConst LocalData()
        {
            dConst data = new dConst();
            data.stageMax = 10;
            data.stageTimeout = 60;

            data.offlineTimeStage = 60;
            data.offlineTimeMax = 86400;
            data.offlineReward = 1000000;

            data.gearAccOpenStage = 106;
            // TreasureMgr.IsUnlock compares the cleared stage with gearTreasureOpenStage, so the
            // treasure screen opens once stage 107 is cleared.
            data.gearTreasureOpenStage = 107;
            return data;
        }
    }
}
