/*
 * On each LateUpdate, snaps this object's position onto trfTarget, using the transform that Start
 * cached.
 */
using UnityEngine;

public class IVTraceObject : MonoBehaviour
{
    [SerializeField]
    protected Transform trfTarget;

    protected Transform trfSelf;

    protected void Start()
    {
        trfSelf = transform;
    }

    protected void LateUpdate()
    {
        trfSelf.position = trfTarget.position;
    }
}
