/*
 * Declares four serializable play data classes that carry no fields.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class cAdBuffLevel
    {
    }

    [System.Serializable]
    public class cDungeonPreset
    {
    }

    [System.Serializable]
    public class sPassPlay
    {
    }

    [System.Serializable]
    public class sShopPlay
    {
    }
}
