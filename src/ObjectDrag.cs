/*
 * Lets a press on a collider drag trfDragWrapper around a fixed rectangle of world space. Update
 * routes mouse button 0 down, up and held to OnTouchBegin, OnTouchFinish and OnTouchContinue.
 * These share bTouch, the grab offset v3Offset and the start position v3Init. A press held for
 * fClickTimeMax unscaled seconds is flagged as a drag, and TouchCancel snaps the wrapper back to
 * where the press began.
 */
using UnityEngine;
using DG.Tweening;

public class ObjectDrag : MonoBehaviour
{

    [SerializeField] Camera camMain;
    [SerializeField] Transform trfDragWrapper;

    float fClickTimeMax = 0.3f;
    float fTotalTime = 0f;

    Vector3 v3Init = Vector3.zero;
    Vector3 v3Offset = Vector3.zero;

    bool bTouch = false;
    bool bDrag = false;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            OnTouchBegin();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            OnTouchFinish();
        }
        else if (Input.GetMouseButton(0))
        {
            OnTouchContinue();
        }
    }

    

    public void TouchCancel()
    {
        if (!bTouch) return;
        trfDragWrapper.position = v3Init;
        v3Offset = Vector3.zero;
        bTouch = false;
        bDrag = false;
        fTotalTime = 0f;
    }

    void OnTouchBegin()
    {
        if (bTouch) return;
        Vector3 v3Pos;
        // Touch 0 takes priority over the mouse pointer when a touch exists.
        if (Input.touchCount > 0)
            v3Pos = Input.GetTouch(0).position;
        else
            v3Pos = Input.mousePosition;
        Ray ray = camMain.ScreenPointToRay(v3Pos);
        RaycastHit hit;
        // Presses that hit no 3D collider are ignored and bTouch stays false, so the continue and
        // finish handlers do nothing.
        if (!Physics.Raycast(ray, out hit))
            return;

        Vector3 v3World = camMain.ScreenToWorldPoint(v3Pos);

        v3Init = trfDragWrapper.position;
        // Keeping the gap between object and pointer stops the object from jumping onto the
        // pointer; at first, v3World + v3Offset equals the current position.
        v3Offset = trfDragWrapper.position - v3World;

        v3World += v3Offset;

        v3World = ClampWorldPos(v3World);

        // While the press is held, z is fixed at -1 in place of the depth from ClampWorldPos.
        v3World.z = -1f;

        trfDragWrapper.position = v3World;

        fTotalTime = 0f;
        bTouch = true;
        bDrag = false;
    }

    void OnTouchContinue()
    {
        if (!bTouch) return;
        Vector3 v3Pos;
        if (Input.touchCount > 0)
            v3Pos = Input.GetTouch(0).position;
        else
            v3Pos = Input.mousePosition;

        Vector3 v3World = camMain.ScreenToWorldPoint(v3Pos);

        v3World += v3Offset;

        v3World = ClampWorldPos(v3World);

        v3World.z = -1f;

        trfDragWrapper.position = v3World;

        if (!bDrag)
        {
            // Unscaled time keeps the click-or-drag threshold unaffected by Time.timeScale.
            fTotalTime += Time.unscaledDeltaTime;
            if (fTotalTime >= fClickTimeMax)
            {
                bDrag = true;
            }
        }
    }

    void OnTouchFinish()
    {
        if (!bTouch) return;
        bTouch = false;

        Vector3 v3Pos;
        if (Input.touchCount > 0)
            v3Pos = Input.GetTouch(0).position;
        else
            v3Pos = Input.mousePosition;
        Vector3 v3World = camMain.ScreenToWorldPoint(v3Pos);

        v3World += v3Offset;

        v3World = ClampWorldPos(v3World);

        // On release, z keeps the value ClampWorldPos computed, so the object returns to its
        // height-based depth.
        trfDragWrapper.position = v3World;

        v3Offset = Vector3.zero;

        bDrag = false;
        fTotalTime = 0f;
    }

    public static Vector3 ClampWorldPos( Vector3 v3worldpos )
    {
        v3worldpos.x = Mathf.Clamp(v3worldpos.x, -5.1f, 2.1f);
        v3worldpos.y = Mathf.Clamp(v3worldpos.y, 14.2f, 18.2f);
        // Depth follows height: y = 14.2 gives z = -0.023, and y = 18.2 gives z = 0.017.
        v3worldpos.z = (v3worldpos.y - 16.5f) / 100f;

        return v3worldpos;
    }

    public static Vector3 RandomWorldPos()
    {
        Vector3 v3pos;

        // Uses the same rectangle and depth rule as ClampWorldPos; the float overload of
        // UnityEngine.Random.Range includes both ends.
        v3pos = new Vector3(
            Random.Range(-5.1f, 2.1f),
            Random.Range(14.2f, 18.2f),
            0f
        );

        v3pos.z = (v3pos.y - 16.5f) / 100f;

        return v3pos;
    }
}
