/*
 * A camera with a base position, optional smooth follow and a decaying shake. v3Base holds the
 * unshaken position, and the shake offset is added on top each LateUpdate. The static wrappers
 * reach the most recently awakened instance.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class IVCameraController : MonoBehaviour
{
    private static IVCameraController curCtrl;

    [SerializeField] private Transform trfTarget;
    [SerializeField] private Vector3 v3Offset = Vector3.zero;
    /// <summary>
    /// This is a Lerp factor applied per frame, not per second, so follow speed depends on frame
    /// rate.
    /// </summary>
    [SerializeField] private float fSmoothSpeed = 0.125f;

    private Transform trfSelf;
    private Vector3 v3Base;
    private bool bTrace;

    private float fShakeTime, fShakeDuration, fShakeStrength;
    private float fShakeInterval, fShakeTick;
    private Vector3 v3Shake = Vector3.zero;

    private void Awake()
    {
        curCtrl = this;
        trfSelf = transform;
        v3Base = trfSelf.position;
    }

    public static void SMoveCamera(Vector3 v3pos)
    {
        if (curCtrl != null) curCtrl.MoveCamera(v3pos);
    }

    public static void SSetTrace(bool btrace)
    {
        if (curCtrl != null) curCtrl.bTrace = btrace;
    }

    public static void SShakeCamera(float ftime, float fstrength, int ivibrato)
    {
        if (curCtrl != null) curCtrl.ShakeCamera(ftime, fstrength, ivibrato);
    }

    // x, y to the point; the camera keeps its depth
    private void MoveCamera(Vector3 v3pos)
    {
        // The offset is added to x and y; z stays at the base depth.
        v3Base = new Vector3(v3pos.x + v3Offset.x, v3pos.y + v3Offset.y, v3Base.z);
        trfSelf.position = v3Base + v3Shake;
    }

    private void ShakeCamera(float ftime, float fstrength, int ivibrato)
    {
        if (ftime <= 0f || fstrength <= 0f)
            return;
        // A new shake is ignored while it is weaker than the current shake's present strength. For
        // example, strength 2 with half its time left is 1, so 0.8 is ignored and 1.2 replaces it.
        if (fShakeTime > 0f && fstrength < fShakeStrength * fShakeTime / fShakeDuration)
            return;

        fShakeTime = ftime;
        fShakeDuration = ftime;
        fShakeStrength = fstrength;
        // ivibrato is the number of new offsets per second, so 10 gives 0.1 s. Values below 1
        // count as 1.
        fShakeInterval = 1f / System.Math.Max(1, ivibrato);
        // Starting the tick at the interval makes the first LateUpdate pick an offset at once.
        fShakeTick = fShakeInterval;
    }

    private void LateUpdate()
    {
        if (bTrace && trfTarget != null)
        {
            Vector3 v3dest = new Vector3(trfTarget.position.x + v3Offset.x, trfTarget.position.y + v3Offset.y, v3Base.z);
            v3Base = Vector3.Lerp(v3Base, v3dest, fSmoothSpeed);
        }

        if (fShakeTime > 0f)
        {
            fShakeTime -= Time.deltaTime;
            fShakeTick += Time.deltaTime;
            if (fShakeTime <= 0f)
            {
                // The offset is cleared when the shake ends, so the camera settles on v3Base.
                v3Shake = Vector3.zero;
            }
            else if (fShakeTick >= fShakeInterval)
            {
                fShakeTick = 0f;
                // The radius shrinks linearly to zero over the duration, and only x and y are
                // used.
                Vector3 v3rand = Random.insideUnitSphere * (fShakeStrength * fShakeTime / fShakeDuration);
                v3Shake = new Vector3(v3rand.x, v3rand.y, 0f);
            }
        }

        trfSelf.position = v3Base + v3Shake;
    }
}
