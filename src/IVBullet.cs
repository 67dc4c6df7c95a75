/*
 * A projectile that deals area damage where it comes to rest. SetStatus arms it. LateUpdate sets a
 * moved flag when the position changes and lands on the first frame it stays still after moving.
 * Disabling it while it is armed and has moved also lands it. Land disarms first, so each arming
 * hits once.
 */
using UnityEngine;
using System.Numerics;
using Vector3 = UnityEngine.Vector3;

public class IVBullet : MonoBehaviour
{
    /// <summary>
    /// The hit box is centered on the bullet and spans 100 units in depth.
    /// </summary>
    [SerializeField] private Vector3 v3HitSize = new Vector3(3.0f, 3.0f, 100.0f);

    private BattleMgr battleMgr;
    private Transform trfSelf;

    private BigInteger biDmg;
    private float fCrtDam;
    private int iCrtRate;
    private int idNumber;
    private int iDamCnt;
    private float fShakeStrength;
    private int iVibrato;
    private int useFrom;

    private bool bArmed;
    private bool bMoved;
    private Vector3 v3LastPos;

    // armed by its skill; it hits where it lands
    public void SetStatus(BattleMgr mgr, BigInteger bidmg, float fcrtdam, int icrtrate, int idnum, int idamcnt, float fshake, int ivibrato, int usefrom)
    {
        battleMgr = mgr;
        trfSelf = transform;
        biDmg = bidmg;
        fCrtDam = fcrtdam;
        iCrtRate = icrtrate;
        idNumber = idnum;
        iDamCnt = idamcnt;
        fShakeStrength = fshake;
        iVibrato = ivibrato;
        useFrom = usefrom;

        bArmed = true;
        bMoved = false;
        v3LastPos = trfSelf.position;
    }

    private void Land()
    {
        bArmed = false;
        Bounds bounds = new Bounds(trfSelf.position, v3HitSize);
        // useFrom 0 hits enemies with all parameters. Any other value hits the friendly side
        // without the id, shake or vibrato.
        if (useFrom == 0)
            battleMgr.DamageToEnemy(bounds, biDmg, fCrtDam, iCrtRate, idNumber, iDamCnt, fShakeStrength, iVibrato);
        else
            battleMgr.DamageToFriendly(bounds, biDmg, fCrtDam, iCrtRate, iDamCnt);
    }

    private void LateUpdate()
    {
        if (bArmed == false)
            return;

        Vector3 v3pos = trfSelf.position;
        // While moving, the last position is updated each frame and the frame ends.
        if (v3pos != v3LastPos)
        {
            bMoved = true;
            v3LastPos = v3pos;
            return;
        }

        // A bullet that never moved stays armed and never lands by itself.
        if (bMoved)
            Land();
    }

    private void OnDisable()
    {
        // A bullet disabled mid-flight lands at its current position.
        if (bArmed && bMoved)
            Land();
        bArmed = false;
    }
}
