/*
 * Caches one WaitForSeconds per distinct duration, so repeated waits of the same length reuse one
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

public static class YieldInstructionCache
{
    private static readonly Dictionary<float, WaitForSeconds> dicWaitForSeconds = new Dictionary<float, WaitForSeconds>();

    public static WaitForSeconds WaitForSeconds(float seconds)
    {
        WaitForSeconds wfs;
        // Keys are exact float values, so 0.5f and 0.50001f get separate entries.
        if (!dicWaitForSeconds.TryGetValue(seconds, out wfs))
        {
            wfs = new WaitForSeconds(seconds);
            dicWaitForSeconds.Add(seconds, wfs);
        }
        return wfs;
    }
}
