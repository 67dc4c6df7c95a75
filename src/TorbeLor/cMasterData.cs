/*
 * Serializable holder for a single master code string.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class cMasterData
    {
        public string masterCode;
    }
}
