/*
 * On each LateUpdate, moves this object the fraction fSmoothSpeed of the remaining gap toward
 * trfTarget; at 0.125, an 8-unit gap shrinks to 7 in one frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class IVTraceSmooth : MonoBehaviour
{
    [SerializeField]
    protected Transform trfTarget;
    protected Transform trfSelf;

    [SerializeField]
    protected float fSmoothSpeed = 0.125f;

    protected void Start()
    {
        trfSelf = transform;
    }

    protected void LateUpdate()
    {
        trfSelf.position = Vector3.Lerp(trfSelf.position, trfTarget.position, fSmoothSpeed);

    }
}
