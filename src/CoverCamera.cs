/*
 * Shows a cover canvas while any hold is open, counting holds so that nested requests keep it up
 * until the last one ends. The count is static, so holds made before an instance exists still
 * count once it does.
 */
using UnityEngine;

public class CoverCamera : MonoBehaviour
{
    private static CoverCamera curMgr;
    private static int iHoldCnt = 0;

    [SerializeField] private Canvas canvasCover;

    void Awake()
    {
        curMgr = this;
    }

    public static void Init()
    {
        // Drops every open hold and hides the cover.
        iHoldCnt = 0;
        if (curMgr != null)
        {
            curMgr.canvasCover.enabled = false;
        }
    }

    public static void SetCamera(Camera cam)
    {
        if (curMgr != null)
        {
            curMgr.canvasCover.worldCamera = cam;
        }
    }

    public static void Hold()
    {
        iHoldCnt++;
        if (curMgr != null)
        {
            curMgr.canvasCover.enabled = true;
        }
    }

    public static void Release()
    {
        // The count stops at zero, so extra releases can't make a later Hold end too soon.
        if (iHoldCnt > 0)
        {
            iHoldCnt--;
        }
        if (curMgr != null)
        {
            curMgr.canvasCover.enabled = iHoldCnt > 0;
        }
    }
}
