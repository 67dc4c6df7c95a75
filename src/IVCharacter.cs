/*
 * A battle character, friendly or enemy, built on CreatureBase. The appearance setters only store
 * values. Summon resets state and starts warp_in. SetStatus turns rate values into move speed,
 * range, attack time, animation speed and HP. Each frame, Update gives a manual move direction
 * priority, then queued skills, then UpdateFight.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Numerics;
using DG.Tweening;
using Spine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class IVCharacter : CreatureBase
{
    private const float F_MoveBase = 5.0f;
    private const float F_TimeScaleMin = 0.5f;
    private const float F_TimeScaleMax = 3.0f;
    private static readonly Color CLR_White = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// Holds queued skill ids with no duplicates and no negatives. It is cleared on Summon and on
    /// Die.
    /// </summary>
    private List<int> lstSkillAvail = new List<int>();
    private Vector2 v2MoveDir = Vector2.zero;

    // Costume: what the skeleton wears
    private Texture2D tx2dCostume;
    private Skin skinWeapon;
    private Color clrHair = CLR_White;
    private Color clrTop = CLR_White;
    private Color clrEye = CLR_White;

    public void Init(BattleMgr mgr, eCreatureClass cls, HpBar hpbar, Vector2 v2hpadd)
    {
        // The third argument is true only for the character class.
        InitCreature(mgr, cls, cls == eCreatureClass.character, hpbar);
        v2HpBarAdd = v2hpadd;
        // The body stays visible after death.
        bHideOnDie = false;
    }

    public Skeleton GetSkeleton()
    {
        return skAnim.Skeleton;
    }

    public void InitColor()
    {
        clrHair = CLR_White;
        clrTop = CLR_White;
        clrEye = CLR_White;
    }

    public void SetHairColor(Color clr)
    {
        clrHair = clr;
    }

    public void SetTopColor(Color clr)
    {
        clrTop = clr;
    }

    public void SetEyeColor(Color clr)
    {
        clrEye = clr;
    }

    public void SetCostume(Texture2D tx2d)
    {
        tx2dCostume = tx2d;
    }

    public void SetWeapon(Skin skin)
    {
        skinWeapon = skin;
    }

    public void Summon(Vector3 v3pos, bool bfrontright)
    {
        ResetBattleState();
        lstSkillAvail.Clear();
        v2MoveDir = Vector2.zero;

        gameObject.SetActive(true);
        SetPosition(v3pos);
        SetFront(bfrontright);
        ChangeStateForce(eState.warp_in);
    }

    // bkeephp: the hp rate stays (next wave); bresetstate: debuffs and target are cleared
    public void SetStatus(BigInteger biatk, BigInteger bihp, float fcrtdam, int icrtrate, float fmov, float fspd, float frange, bool bkeephp = false, bool bresetstate = true)
    {
        biAtk = biatk;
        fCrtDam = fcrtdam;
        iCrtRate = icrtrate;
        // Rates are scaled by F_RateMax; for example, fmov equal to F_RateMax gives a speed of 5.
        fMov = F_MoveBase * fmov / F_RateMax;
        fRange = frange / F_RateMax;

        float fspdrate = fspd / F_RateMax;
        // A zero or negative speed counts as normal speed.
        if (fspdrate <= 0f)
            fspdrate = 1f;
        fAttackTime = F_AttackTimeBase / fspdrate;
        // Animation speed is clamped to 0.5–3, but attack time uses the unclamped rate. For
        // example, a rate of 4 gives a quarter of the base attack time with animation at 3x.
        skAnim.timeScale = Mathf.Clamp(fspdrate, F_TimeScaleMin, F_TimeScaleMax);

        // HP is at least 1.
        if (bihp < 1)
            bihp = 1;
        if (bkeephp && biHpMax > 0)
            biHp = biHp * bihp / biHpMax;
        else
            biHp = bihp;
        biHpMax = bihp;
        if (biHp > biHpMax)
            biHp = biHpMax;

        if (bresetstate)
        {
            iTargetIndex = -1;
            fStunTime = 0f;
            fDecMoveTime = 0f;
            fDamageSecTime = 0f;
        }

        ShowHpBar();
        // Reports zero damage so the PvP display picks up the current HP rate.
        battleMgr.AddPvpDamage(bFriendly, 0, GetHpRate());
    }

    public void AddSkillAvail(int iskillid)
    {
        if (iskillid < 0 || lstSkillAvail.Contains(iskillid))
            return;

        lstSkillAvail.Add(iskillid);
    }

    public void MoveToDir(Vector2 v2movedir)
    {
        v2MoveDir = v2movedir;
    }

    // dash to the front of the target, fdt short of it
    public void FrontToTarget(float fdt)
    {
        if (bDie)
            return;

        SearchTarget();
        if (iTargetIndex < 0)
            return;

        // The direction runs from the target to this character, so the destination stays on this
        // character's side of the target.
        Vector3 v3dir = trfSelf.position - v3TargetPos;
        v3dir.z = 0f;
        if (v3dir == Vector3.zero)
            v3dir = bFrontRight ? Vector3.left : Vector3.right;

        Vector3 v3dest = v3TargetPos + v3dir.normalized * fdt;
        // z is recomputed from y scaled by F_SearchTime rather than kept.
        v3dest.z = v3dest.y * F_SearchTime;
        ChangeFront(v3TargetPos);
        trfSelf.DOMove(v3dest, F_RushTime);
    }

    // dash fdt forward (dir >= 0) or backward (dir < 0) of the facing bfright
    public void MoveToRush(int dir, float fdt, bool bfright)
    {
        if (bDie)
            return;

        float fx = bfright ? fdt : -fdt;
        if (dir < 0)
            fx = -fx;
        // Only x is tweened, over F_RushTime.
        trfSelf.DOMoveX(trfSelf.position.x + fx, F_RushTime);
    }

    protected override void AttackDamage()
    {
        if (iTargetIndex < 0)
            return;

        if (bFriendly)
        {
            battleMgr.DamageToEnemy(iTargetIndex, biAtk, fCrtDam, iCrtRate);
            // Friendly hits are also reported through SSetNormalDamage.
            BattleMgr.SSetNormalDamage(biAtk);
        }
        else
        {
            battleMgr.DamageToFriendly(biAtk, fCrtDam, iCrtRate);
        }
    }

    protected override void Die()
    {
        base.Die();
        lstSkillAvail.Clear();
        if (bFriendly)
            battleMgr.DieChar();
        else
            battleMgr.DieEnemy(eCreatureClass.charEnemy, 0);
    }

    // the first queued skill that can play now: its motion and its IVSkill
    private bool UseSkillAvail()
    {
        SearchTarget();
        if (iTargetIndex < 0)
            return false;

        for (int i = 0; i < lstSkillAvail.Count; i++)
        {
            // Faces the target before each attempt, because UseSkill receives bFrontRight.
            ChangeFront(v3TargetPos);
            if (battleMgr.UseSkill(bFriendly, lstSkillAvail[i], biAtk, fCrtDam, iCrtRate, bFrontRight))
            {
                // Only the first skill that succeeds is removed; the rest wait for later frames.
                lstSkillAvail.RemoveAt(i);
                ChangeState(eState.skill);
                return true;
            }
        }
        return false;
    }

    private void Update()
    {
        if (bDie || GetBattlePause())
            return;

        float fdt = Time.deltaTime;
        // When UpdateDebuff returns false, the rest of the frame is skipped.
        if (UpdateDebuff(fdt) == false)
            return;

        if (v2MoveDir != Vector2.zero)
        {
            // The attack keeps charging during manual moves, so it can be ready when movement
            // stops.
            if (fAttackTick < fAttackTime)
                fAttackTick += fdt;
            if (animState == eState.idle || animState == eState.move)
            {
                Vector3 v3dest = trfSelf.position + new Vector3(v2MoveDir.x, v2MoveDir.y, 0f);
                ChangeState(eState.move);
                ChangeFront(v3dest);
                // The direction is normalized, so speed does not depend on its length; facing uses
                // the raw vector.
                SetPosition(trfSelf.position + new Vector3(v2MoveDir.x, v2MoveDir.y, 0f).normalized * GetMoveSpeed() * fdt);
            }
            // While a direction is set, no skills or fights run, and nothing moves outside the
            // idle and move states.
            return;
        }

        if (lstSkillAvail.Count > 0 && (animState == eState.idle || animState == eState.move))
        {
            if (UseSkillAvail())
                return;
        }

        UpdateFight(fdt);
    }
}
