/*
 * Plays sound effects from a fixed array of AudioSources indexed by SoundName value, and one
 * background track loaded through Addressables from the list that dBgm.LocalBgm returns in Awake.
 * SPlayBgm records the wanted id at once and loads the clip asynchronously. When the load
 * completes, the clip is used only if that id is still the wanted one; otherwise it is released.
 * The previous clip's handle is released when a new clip takes over, and the pause flag keeps a
 * newly loaded clip from starting until SResumeBgm.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using TorbeLor;

public class SoundMgr : MonoBehaviour
{
    private static SoundMgr curMgr;

    /// <summary>
    /// Gates all effects: while it is false, PlaySfx plays nothing.
    /// </summary>
    public static bool EfcOn { get; set; } = true;

    [SerializeField] private AudioSource asBgm;
    [SerializeField] private AudioSource[] asSfxs;

    private dBgm[] bgms;
    /// <summary>
    /// The id last asked for, which may still be loading; -1 means none yet.
    /// </summary>
    private int iBgmId = -1;
    private bool bBgmPause = false;
    private AsyncOperationHandle<AudioClip> handleBgm;

    void Awake()
    {
        curMgr = this;
        bgms = dBgm.LocalBgm();
    }

    public static void PlaySfx(SoundName sfx1, SoundName sfx2 = SoundName.none, SoundName sfx3 = SoundName.none)
    {
        if (curMgr != null && EfcOn)
        {
            curMgr.PlaySfxOne(sfx1);
            curMgr.PlaySfxOne(sfx2);
            curMgr.PlaySfxOne(sfx3);
        }
    }

    private void PlaySfxOne(SoundName sfx)
    {
        // SoundName.none and values past the end of the AudioSource array are skipped, so names
        // without a source stay silent.
        if (sfx == SoundName.none || (int)sfx >= asSfxs.Length)
        {
            return;
        }
        asSfxs[(int)sfx].Play();
    }

    public static void SPlayBgm(int id)
    {
        if (curMgr != null)
        {
            curMgr.PlayBgm(id);
        }
    }

    private void PlayBgm(int id)
    {
        // Asking again for the current or still-loading id does nothing. An id not in bgms leaves
        // both the track and iBgmId unchanged.
        if (id == iBgmId)
        {
            return;
        }
        for (int i = 0; i < bgms.Length; i++)
        {
            if (bgms[i].id == id)
            {
                iBgmId = id;
                Addressables.LoadAssetAsync<AudioClip>(FormatString.StringFormat(AddressableMgr.PathBgm, bgms[i].path)).Completed += x => ALoadBgmComp(id, x);
                return;
            }
        }
    }

    private void ALoadBgmComp(int id, AsyncOperationHandle<AudioClip> obj)
    {
        // A newer request changed iBgmId while this clip was loading. For example, asking for 1
        // and then 2 before 1 finishes means clip 1 is released here and clip 2 plays.
        if (id != iBgmId)
        {
            Addressables.Release(obj);
            return;
        }
        // The old clip is stopped before its handle is released, and then the new handle is kept
        // so it can be released in turn.
        asBgm.Stop();
        if (handleBgm.IsValid())
        {
            Addressables.Release(handleBgm);
        }
        handleBgm = obj;
        asBgm.clip = obj.Result;
        if (!bBgmPause)
        {
            asBgm.Play();
        }
    }

    public static void SPauseBgm()
    {
        if (curMgr != null)
        {
            curMgr.bBgmPause = true;
            curMgr.asBgm.Stop();
        }
    }

    public static void SResumeBgm()
    {
        if (curMgr != null)
        {
            curMgr.bBgmPause = false;
            // Only restarts a clip that has already loaded; a clip still loading starts by itself
            // in ALoadBgmComp now that the flag is cleared.
            if (curMgr.asBgm.clip != null && !curMgr.asBgm.isPlaying)
            {
                curMgr.asBgm.Play();
            }
        }
    }

    public static void PrintBgmLog()
    {
        if (curMgr != null)
        {
            GameUIMgr.SPrintTestLog(FormatString.StringFormat("BGM {0} {1} {2}",
                curMgr.iBgmId,
                curMgr.asBgm.clip != null ? curMgr.asBgm.clip.name : "-",
                curMgr.bBgmPause ? "pause" : "play"));
        }
    }
}
