/*
 * Base behaviour for creatures in battle: combat stats, a Spine-driven state machine, damage and
 * debuffs, and the search, move and attack loop. InitCreature binds the skeleton and battle
 * manager; frame updates then run UpdateDebuff and UpdateFight or UpdateAssist. Hits and state
 * ends come back through Spine events or animation completion, and the Check handlers return each
 * one-shot state to idle. GetDamage reports to BattleMgr for damage numbers, totals and duel bars,
 * and calls Die at zero health. A static pause flag keeps hits from landing.
 */
using UnityEngine;
using System.Numerics;
using Spine;
using Spine.Unity;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public abstract class CreatureBase : MonoBehaviour
{
    public enum eState
    {
        idle,
        move,
        attack,
        attack2,
        skill,
        damage,
        die,
        rush,
        ceremony,
        warp_in,
        warp_out
    }

    public enum eCreatureClass
    {
        character,
        charEnemy,
        monster,
        elite,
        boss
    }

    /// <summary>
    /// Spine event names; HandleAnimEvent matches each incoming event name against these exactly.
    /// </summary>
    protected const string ECheckAttack = "AttackDamage";
    protected const string ECheckAttackState = "CheckAttackState";
    protected const string ECheckSkillState = "CheckSkillState";
    protected const string ECheckDamageState = "CheckDamageState";
    protected const string ECheckCeremonyState = "CheckCeremonyState";
    protected const string ECheckWarp_outState = "CheckPOutState";
    protected const string ECheckWarp_inState = "CheckPInState";

    protected const float F_SearchTime = 0.1f;
    /// <summary>
    /// Rates are parts of 1000000.
    /// </summary>
    protected const float F_RateMax = 1000000.0f;
    protected const float F_AttackTimeBase = 1.0f;
    protected const float F_RushTime = 0.15f;
    /// <summary>
    /// Distance within which an assisting creature counts as standing at its follow point.
    /// </summary>
    protected const float F_FollowStop = 0.5f;
    /// <summary>
    /// Only damage ids from 1 to 18 go into the total damage tally.
    /// </summary>
    protected const int I_DpsIdMax = 18;

    /// <summary>
    /// Starts paused, so no hit lands until SetBattlePause(false).
    /// </summary>
    private static bool bBattlePause = true;

    protected BattleMgr battleMgr;
    protected eCreatureClass creatureClass;
    [SerializeField]
    protected eState animState;

    protected SkeletonAnimation skAnim;
    protected Spine.AnimationState anState;
    protected Transform trfSelf;
    protected HpBar hpBar;
    protected Vector2 v2HpBarAdd;

    protected bool bFriendly = true;
    protected bool bFrontRight = true;
    /// <summary>
    /// Starts dead, so the creature neither takes damage nor acts until ResetBattleState clears
    /// this.
    /// </summary>
    protected bool bDie = true;
    protected bool bHit;
    protected bool bHideOnDie = true;
    protected float fScale = 1.0f;

    protected BigInteger biAtk = 0;
    protected BigInteger biHp = 0;
    /// <summary>
    /// Max health starts at 1 so the health rate divides by a positive number before stats are set.
    /// </summary>
    protected BigInteger biHpMax = 1;
    /// <summary>
    /// 1000000 is a critical hit worth exactly one normal hit.
    /// </summary>
    protected float fCrtDam = 1000000f;
    protected int iCrtRate = 0;
    protected float fMov = 5f;
    protected float fAttackTime = F_AttackTimeBase;
    protected float fRange = 6f;

    protected int iTargetIndex = -1;
    protected Vector3 v3TargetPos;
    protected float fTargetDistance = 9999f;
    protected float fSearchTick = 0f;
    protected float fAttackTick = 0f;
    /// <summary>
    /// int.MinValue after each reset; SetIsDamaged stores other values here.
    /// </summary>
    protected int iIsDamaged = int.MinValue;

    protected float fStunTime;
    protected float fDecMoveTime, fDecMoveValue;
    protected float fDamageSecTime, fDamageSecTick;
    protected BigInteger biDamageSec;
    protected float fDamageSecCrtDam;
    protected int iDamageSecCrtRate, iDamageSecId;

    public static void SetBattlePause(bool bpause)
    {
        bBattlePause = bpause;
    }

    public static bool GetBattlePause()
    {
        return bBattlePause;
    }

    protected void InitCreature(BattleMgr mgr, eCreatureClass cls, bool bfriendly, HpBar hpbar)
    {
        battleMgr = mgr;
        creatureClass = cls;
        bFriendly = bfriendly;
        hpBar = hpbar;
        trfSelf = transform;
        skAnim = GetComponent<SkeletonAnimation>();
        BindAnimState();
        if (hpBar != null)
            hpBar.Hide();
    }

    // Spine: a new AnimationState comes with every Initialize, so the handlers are bound again
    protected void BindAnimState()
    {
        anState = skAnim.AnimationState;
        // Each handler is removed before it is added, so binding the same state twice still leaves
        // one handler per event.
        anState.Event -= HandleAnimEvent;
        anState.Event += HandleAnimEvent;
        anState.Complete -= HandleAnimComplete;
        anState.Complete += HandleAnimComplete;
    }

    protected void SetSkeletonData(SkeletonDataAsset asset)
    {
        // The same asset is skipped, since Initialize would rebuild the skeleton and its animation
        // state.
        if (asset == null || skAnim.skeletonDataAsset == asset)
            return;

        skAnim.skeletonDataAsset = asset;
        skAnim.Initialize(true);
        BindAnimState();
        // Forced, because ChangeState would skip an unchanged idle or move and leave the new
        // skeleton with no clip playing.
        ChangeStateForce(animState);
    }

    protected void ResetBattleState()
    {
        bDie = false;
        bHit = false;
        iTargetIndex = -1;
        fTargetDistance = 9999f;
        fSearchTick = 0f;
        fAttackTick = 0f;
        iIsDamaged = int.MinValue;
        fStunTime = 0f;
        fDecMoveTime = 0f;
        fDecMoveValue = 0f;
        fDamageSecTime = 0f;
        fDamageSecTick = 0f;
    }

    protected void SetPosition(Vector3 v3pos)
    {
        // Depth follows height: z = y × 0.1, so y = -2 gives z = -0.2.
        v3pos.z = v3pos.y * F_SearchTime;
        trfSelf.position = v3pos;
    }

    public bool GetDie()
    {
        return bDie;
    }

    public float GetMov()
    {
        return fMov;
    }

    public bool GetIsFrontRight()
    {
        return bFrontRight;
    }

    /// <summary>
    /// Usable in battle when alive and active; every damage, heal and debuff entry checks this
    /// first.
    /// </summary>
    public bool IsBattleAvail()
    {
        return bDie == false && gameObject.activeSelf;
    }

    public Vector3 GetPos()
    {
        return trfSelf.position;
    }

    public int GetIsDamaged()
    {
        return iIsDamaged;
    }

    public void SetIsDamaged(int idamcnt)
    {
        iIsDamaged = idamcnt;
    }

    /// <summary>
    /// 250 of 1000 gives 0.25; the division is done in double.
    /// </summary>
    public float GetHpRate()
    {
        if (biHpMax <= 0)
            return 0f;
        return (float)((double)biHp / (double)biHpMax);
    }

    protected void RefreshHpBar()
    {
        if (hpBar != null)
            hpBar.SetHp(GetHpRate());
    }

    protected void ShowHpBar()
    {
        if (hpBar == null)
            return;
        hpBar.SetTarget(trfSelf, v2HpBarAdd);
        RefreshHpBar();
    }

    public void GetDamage(BigInteger biatk, float fcrtdam, int icrtrate, int idnum)
    {
        if (IsBattleAvail() == false)
            return;

        // Critical when a draw from 0 to 999999 is below the rate, so 250000 is a 25 percent
        // chance.
        bool bcrt = Random.Range(0, 1000000) < icrtrate;
        BigInteger bidam = biatk;
        if (bcrt)
            bidam = bidam * (BigInteger)fcrtdam / 1000000;
        // Each hit deals at least 1, even with zero or negative attack.
        if (bidam < 1)
            bidam = 1;

        biHp -= bidam;
        if (biHp < 0)
            biHp = 0;

        battleMgr.ShowDamage(creatureClass, new Vector2(trfSelf.position.x, trfSelf.position.y), bidam, bcrt);
        RefreshHpBar();

        // Only damage taken by non-friendly creatures, with ids 1 to 18, goes into the totals.
        if (bFriendly == false && idnum > 0 && idnum <= I_DpsIdMax)
            BattleMgr.SSetTotalDamage(bidam, idnum);

        // Both sides of a duel report their new health rate.
        if (creatureClass == eCreatureClass.character || creatureClass == eCreatureClass.charEnemy)
            battleMgr.AddPvpDamage(bFriendly, bidam, GetHpRate());

        // Die runs once: after bDie is set, IsBattleAvail turns further hits away.
        if (biHp <= 0)
            Die();
    }

    public void Heal(float frate)
    {
        if (IsBattleAvail() == false)
            return;

        // The rate is parts of 1000000 of max health: max 1000 with rate 100000 heals 1000 ×
        // 100000 / 1000000 = 100, capped at max below.
        biHp += biHpMax * (BigInteger)frate / 1000000;
        if (biHp > biHpMax)
            biHp = biHpMax;
        RefreshHpBar();

        if (creatureClass == eCreatureClass.character || creatureClass == eCreatureClass.charEnemy)
            battleMgr.AddPvpDamage(bFriendly, 0, GetHpRate());
    }

    public void SetStun(float ftime)
    {
        if (IsBattleAvail() == false)
            return;

        // The longer stun wins; a shorter one does not cut the current one short.
        if (ftime > fStunTime)
            fStunTime = ftime;
        // Only moving and attacking are cut to idle; a skill or other one-shot plays out.
        if (animState == eState.move || animState == eState.attack || animState == eState.attack2)
            ChangeState(eState.idle);
    }

    public void SetDecMove(float ftime, float fvalue)
    {
        if (IsBattleAvail() == false)
            return;

        fDecMoveTime = ftime;
        // A new slow replaces the old one; the value is the fraction of speed removed, held to 0
        // to 1.
        fDecMoveValue = Mathf.Clamp(fvalue, 0f, 1f);
    }

    public void SetDamageSec(float ftime, BigInteger biatk, float fcrtdam, int icrtrate, int idnum)
    {
        if (IsBattleAvail() == false)
            return;

        fDamageSecTime = ftime;
        // A new damage-over-time effect replaces the old one and restarts its tick, so its first
        // hit lands a full second later.
        fDamageSecTick = 0f;
        biDamageSec = biatk;
        fDamageSecCrtDam = fcrtdam;
        iDamageSecCrtRate = icrtrate;
        iDamageSecId = idnum;
    }

    // pushed away from what it is fighting
    public void PushFrame(float fvalue)
    {
        if (IsBattleAvail() == false)
            return;

        Vector3 v3dir;
        // Pushes straight away from the last known target position; with no target, backwards from
        // the way it faces.
        if (iTargetIndex >= 0)
            v3dir = trfSelf.position - v3TargetPos;
        else
            v3dir = bFrontRight ? Vector3.left : Vector3.right;
        v3dir.z = 0f;
        // When standing on the target's point the direction is zero, so it falls back to
        // backwards, since a zero vector normalizes to zero.
        if (v3dir == Vector3.zero)
            v3dir = bFrontRight ? Vector3.left : Vector3.right;

        SetPosition(trfSelf.position + v3dir.normalized * fvalue);
    }

    public void SetPull(BigInteger bivalue, Transform trfpos)
    {
        if (IsBattleAvail() == false)
            return;

        // The value is parts of 1000000 of the way to trfpos: 500000 moves halfway, and values are
        // held to 0 to 1.
        float frate = Mathf.Clamp((float)((double)bivalue / F_RateMax), 0f, 1f);
        SetPosition(Vector3.Lerp(trfSelf.position, trfpos.position, frate));
    }

    protected virtual void Die()
    {
        bDie = true;
        // Clearing the timers stops any pending damage-over-time hits and slows.
        fStunTime = 0f;
        fDamageSecTime = 0f;
        fDecMoveTime = 0f;
        if (hpBar != null)
            hpBar.Hide();
        ChangeState(eState.die);
    }

    protected int SearchTargetIndex()
    {
        return battleMgr.GetTargetIndex(bFriendly, trfSelf);
    }

    protected virtual void AttackDamage()
    {
        if (iTargetIndex < 0)
            return;

        // Friendly creatures hit one enemy by index; the other side hits the friendly side with no
        // index.
        if (bFriendly)
            battleMgr.DamageToEnemy(iTargetIndex, biAtk, fCrtDam, iCrtRate);
        else
            battleMgr.DamageToFriendly(biAtk, fCrtDam, iCrtRate);
    }

    public void SearchTarget()
    {
        fSearchTick = 0f;
        iTargetIndex = SearchTargetIndex();
        if (iTargetIndex < 0)
        {
            // With no target the distance is set far past any range.
            fTargetDistance = 9999f;
            return;
        }

        v3TargetPos = battleMgr.GetTargetPos(bFriendly, iTargetIndex);
        fTargetDistance = BattleMgr.SCalcDistance(trfSelf.position, v3TargetPos);
    }

    protected float GetMoveSpeed()
    {
        if (fDecMoveTime > 0f)
            return fMov * (1f - fDecMoveValue);
        return fMov;
    }

    protected float MoveToTarget(float fdt)
    {
        ChangeFront(v3TargetPos);
        Vector3 v3pos = trfSelf.position;
        Vector3 v3dest = new Vector3(v3TargetPos.x, v3TargetPos.y, v3pos.z);
        SetPosition(Vector3.MoveTowards(v3pos, v3dest, GetMoveSpeed() * fdt));

        // The distance is measured again after the step, so the range check sees the new position.
        fTargetDistance = BattleMgr.SCalcDistance(trfSelf.position, v3TargetPos);
        return fTargetDistance;
    }

    protected void ChangeFront(Vector3 v3look)
    {
        // Turns only when the target is on the other side; an equal x keeps the facing.
        if (bFrontRight && trfSelf.position.x > v3look.x)
            SetFront(false);
        else if (bFrontRight == false && trfSelf.position.x < v3look.x)
            SetFront(true);
    }

    protected void SetFront(bool bfrontright)
    {
        bFrontRight = bfrontright;
        // Facing right uses a negative x scale, which mirrors the art.
        trfSelf.localScale = new Vector3(bFrontRight ? -fScale : fScale, fScale, 1f);
    }

    protected void CheckAttack()
    {
        ChangeFront(v3TargetPos);
        ChangeState(eState.attack);
    }

    // debuff timers, damage per second; returns false while the creature cannot act
    protected bool UpdateDebuff(float fdt)
    {
        // The slow counts down; once it reaches 0 GetMoveSpeed stops using it.
        if (fDecMoveTime > 0f)
            fDecMoveTime -= fdt;

        if (fDamageSecTime > 0f)
        {
            fDamageSecTime -= fdt;
            fDamageSecTick += fdt;
            // One hit per full second, with the remainder kept: 0.7 + 0.4 = 1.1 fires a hit and
            // carries 0.1. A single frame fires at most one hit.
            if (fDamageSecTick >= 1f)
            {
                fDamageSecTick -= 1f;
                GetDamage(biDamageSec, fDamageSecCrtDam, iDamageSecCrtRate, iDamageSecId);
                // Stops here when that hit killed the creature.
                if (bDie)
                    return false;
            }
        }

        // The stun is checked after damage over time, so a stunned creature still takes its ticks.
        if (fStunTime > 0f)
        {
            fStunTime -= fdt;
            return false;
        }
        return true;
    }

    protected bool ReadyToAct(float fdt)
    {
        // The attack timer fills in any state, so an attack can be ready as soon as a one-shot
        // ends.
        if (fAttackTick < fAttackTime)
            fAttackTick += fdt;

        // Only idle and move may search, move or attack; one-shot states run until their handlers
        // return to idle.
        if (animState != eState.idle && animState != eState.move)
            return false;

        fSearchTick += fdt;
        // Searches every 0.1 seconds, or at once while there is no target.
        if (fSearchTick >= F_SearchTime || iTargetIndex < 0)
            SearchTarget();
        return true;
    }

    // move into range, then attack on the attack timer
    protected void FightTarget(float fdt)
    {
        if (fTargetDistance > fRange)
        {
            ChangeState(eState.move);
            MoveToTarget(fdt);
            return;
        }

        if (fAttackTick >= fAttackTime)
        {
            // Searches again just before attacking, since the target may have moved or died since
            // the last search.
            SearchTarget();
            if (iTargetIndex >= 0 && fTargetDistance <= fRange)
                CheckAttack();
            return;
        }

        // In range but still waiting for the timer: face the target and stand idle.
        ChangeFront(v3TargetPos);
        ChangeState(eState.idle);
    }

    // search, move and attack: the fight of every creature
    protected void UpdateFight(float fdt)
    {
        if (ReadyToAct(fdt) == false)
            return;

        if (iTargetIndex < 0)
        {
            ChangeState(eState.idle);
            return;
        }

        FightTarget(fdt);
    }

    // pets and guardian: fight what is near the owner, else keep to the owner's side
    protected void UpdateAssist(float fdt, CreatureBase owner, Vector3 v3follow, float fleash)
    {
        if (ReadyToAct(fdt) == false)
            return;

        // Fights only targets within fleash of a living owner; otherwise returns to the owner.
        if (iTargetIndex >= 0 && owner.IsBattleAvail() && BattleMgr.SCalcDistance(owner.GetPos(), v3TargetPos) <= fleash)
        {
            FightTarget(fdt);
            return;
        }

        // The x offset is mirrored by the owner's facing: with follow (1.5, 0.5) and the owner at
        // the origin facing right, the point is (-1.5, 0.5), behind the owner.
        Vector3 v3dest = owner.GetPos() + new Vector3(owner.GetIsFrontRight() ? -v3follow.x : v3follow.x, v3follow.y, 0f);
        if (BattleMgr.SCalcDistance(trfSelf.position, v3dest) > F_FollowStop)
        {
            ChangeState(eState.move);
            ChangeFront(v3dest);
            SetPosition(Vector3.MoveTowards(trfSelf.position, new Vector3(v3dest.x, v3dest.y, trfSelf.position.z), GetMoveSpeed() * fdt));
            return;
        }

        ChangeState(eState.idle);
        // At rest the creature faces the same way as its owner.
        if (bFrontRight != owner.GetIsFrontRight())
            SetFront(owner.GetIsFrontRight());
    }

    protected void HandleAnimEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name.Equals(ECheckAttack))
        {
            // bHit lets only the first of the event and the completion handler land the hit of
            // each attack.
            if (bHit == false && bDie == false && GetBattlePause() == false)
            {
                bHit = true;
                AttackDamage();
            }
        }
        else if (e.Data.Name.Equals(ECheckAttackState))
        {
            CheckAttackState();
        }
        else if (e.Data.Name.Equals(ECheckDamageState))
        {
            CheckDamageState();
        }
        else if (e.Data.Name.Equals(ECheckSkillState))
        {
            CheckSkillState();
        }
        else if (e.Data.Name.Equals(ECheckCeremonyState))
        {
            CheckCeremonyState();
        }
        else if (e.Data.Name.Equals(ECheckWarp_outState))
        {
            CheckWarp_outState();
        }
        else if (e.Data.Name.Equals(ECheckWarp_inState))
        {
            CheckWarp_inState();
        }
    }

    // blank art raises no events: a one-shot animation's end carries the hit and the next state
    protected void HandleAnimComplete(TrackEntry trackEntry)
    {
        // Only the listed states have a completion case; looping idle and move fall through.
        switch (animState)
        {
            case eState.attack:
            case eState.attack2:
                CheckAttackState();
                break;
            case eState.skill:
                CheckSkillState();
                break;
            case eState.damage:
                CheckDamageState();
                break;
            case eState.die:
                CheckDieState();
                break;
            case eState.ceremony:
                CheckCeremonyState();
                break;
            case eState.warp_in:
                CheckWarp_inState();
                break;
            case eState.warp_out:
                CheckWarp_outState();
                break;
            case eState.rush:
                ChangeState(eState.idle);
                break;
        }
    }

    protected void CheckAttackState()
    {
        // Events that arrive after the state has changed are ignored.
        if (animState != eState.attack && animState != eState.attack2)
            return;

        if (bHit == false && bDie == false && GetBattlePause() == false)
        {
            bHit = true;
            AttackDamage();
        }
        ChangeState(eState.idle);
        SearchTarget();
    }

    protected void CheckSkillState()
    {
        if (animState != eState.skill)
            return;

        ChangeState(eState.idle);
        SearchTarget();
    }

    protected void CheckDamageState()
    {
        if (animState == eState.damage)
            ChangeState(eState.idle);
    }

    protected void CheckDieState()
    {
        // With bHideOnDie false the body stays shown in its die pose.
        if (animState == eState.die && bHideOnDie)
            gameObject.SetActive(false);
    }

    protected void CheckCeremonyState()
    {
        if (animState == eState.ceremony)
            ChangeState(eState.idle);
    }

    protected void CheckWarp_inState()
    {
        if (animState != eState.warp_in)
            return;

        ChangeState(eState.idle);
        SearchTarget();
    }

    protected void CheckWarp_outState()
    {
        if (animState == eState.warp_out)
            gameObject.SetActive(false);
    }

    public void ChangeState(eState changestate)
    {
        // An unchanged state is skipped so looping clips aren't restarted each frame; attack,
        // attack2 and skill restart so back-to-back attacks replay.
        if (changestate == animState && changestate != eState.attack && changestate != eState.attack2 && changestate != eState.skill)
            return;

        ChangeStateForce(changestate);
    }

    protected void ChangeStateForce(eState changestate)
    {
        animState = changestate;
        switch (animState)
        {
            case eState.idle:
                anState.SetAnimation(0, "idle", true);
                break;
            case eState.move:
                anState.SetAnimation(0, "move", true);
                break;
            case eState.attack:
                bHit = false;
                // Each attack start clears the hit flag and the attack timer, so the next attack
                // waits a full fAttackTime.
                fAttackTick = 0f;
                anState.SetAnimation(0, "attack", false);
                break;
            case eState.attack2:
                bHit = false;
                fAttackTick = 0f;
                anState.SetAnimation(0, "attack2", false);
                break;
            case eState.damage:
                anState.SetAnimation(0, "damage", false);
                break;
            case eState.die:
                anState.SetAnimation(0, "die", false);
                break;
            case eState.skill:
                // A skill plays the "attack" clip but leaves bHit and the attack timer as they
                // are.
                anState.SetAnimation(0, "attack", false);
                break;
            case eState.ceremony:
                anState.SetAnimation(0, "ceremony", false);
                break;
            case eState.warp_in:
                anState.SetAnimation(0, "warp_in", false);
                break;
            case eState.warp_out:
                anState.SetAnimation(0, "warp_out", false);
                break;
            case eState.rush:
                anState.SetAnimation(0, "rush", false);
                break;
        }
    }
}
