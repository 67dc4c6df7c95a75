/*
 * Pairs one master record with an array of player records.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class nMasterData
    {
        public cMasterData master;
        public cPlayData[] user;
    }
}
