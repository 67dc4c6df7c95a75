/*
 * Unity component that keeps its latest awakened instance statically and releases the cover camera
 * after either save outcome.
 */
using UnityEngine;
using UnityEngine.UI;
using IVServerFormat;
using System;

public class RecrodMgr : MonoBehaviour
{
    private static RecrodMgr curMgr;

    void Awake()
    {
        // Each Awake overwrites this, so the last instance awakened wins.
        curMgr = this;
    }

    public void SaveRecord()
    {
    }

    private void ARecordSaveFail(SvError error, System.Object request)
    {
        CoverCamera.Release();
    }

    private void ARecordSaveSucc(System.Object result, System.Object request)
    {
        CoverCamera.Release();
    }
}
