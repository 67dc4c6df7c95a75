/*
 * Drives a summoned Spine-animated unit through a timed life. SetInit caches components and hooks
 * the animation event handler; SetStatus then places the unit, sets its attack stats and lifetime,
 * and activation plays warp_in. Update counts the lifetime down and, in idle or move, ticks an
 * attack cooldown and a 0.1-second target search. SearchTarget asks BattleMgr for a target and
 * then either attacks or walks toward it. All other transitions come from Spine animation events
 * routed by HandleAnimEvent, which deal damage, search again, return to idle, or deactivate the
 * object when warp_out ends.
 */
using UnityEngine;
using System;
using System.Numerics;
using DG.Tweening;
using UnityEngine.EventSystems;
using Spine;
using Spine.Unity;
using TMPro;
using Vector3 = UnityEngine.Vector3;


public class IVSummon : MonoBehaviour
{
    /// <summary>
    /// Spine event names that HandleAnimEvent compares against; each name maps to one handler.
    /// </summary>
    private const string ECheckAttack = "AttackDamage";
    private const string ECheckAttackState = "CheckAttackState";
    private const string ECheckSkillState = "CheckSkillState";
    private const string ECheckDamageState = "CheckDamageState";
    private const string ECheckCeremonyState = "CheckCeremonyState";
    private const string ECheckWarp_outState = "CheckPOutState";
    private const string ECheckWarp_inState = "CheckPInState";

    [SerializeField]
    private AudioSource asNormalAttack;

    /// <summary>
    /// The current state; ChangeState compares against it to avoid replaying the same looping
    /// animation.
    /// </summary>
    [SerializeField]
    protected CreatureBase.eState animState;

    protected ParticleSystem ptcMuzzle;

    protected BattleMgr battleMgr;

    protected Spine.AnimationState anState;
    protected SkeletonAnimation skAnim;
    protected Vector3 v3TargetPos;

    private Transform trfSelf;
    private Transform trfslefParent;

    protected bool bFrontRight = true;
    protected bool bFriendly = true;

    protected const float F_SearchTime = 0.1f;



    protected float fCrtDam = 1000000f;
    protected float fMov = 1000000f;
    protected float fSpd = 1000000f;
    protected float fAttackTime = 0.3f;
    /// <summary>
    /// Distance to the last found target. The value 9999 means no target and stays above fRange, so
    /// Update's idle check does not attack.
    /// </summary>
    protected float fTargetDistance = 9999f;
    /// <summary>
    /// The attack reach; MoveToTarget moves at fMovCalc world units per second.
    /// </summary>
    protected float fRange = 8f;
    protected float fMovCalc = 10f;
    protected float fCrtDamCalc = 1000000f;

    /// <summary>
    /// Set by Update once fAttackTick reaches fAttackTime, and cleared when an attack or skill
    /// starts. The cooldown only advances while idle or moving.
    /// </summary>
    protected bool bAttackable = false;
    protected bool isSummon = false;

    protected int iCrtRate = 0;
    protected int iTargetIndex;     
    protected int idnumber;
    protected float fSearchTick = 0f;
    protected float fAttackTick = 0f;
    /// <summary>
    /// Remaining lifetime in seconds. Above 0 it counts down, below 0 it triggers warp_out, and
    /// exactly 0 is left alone.
    /// </summary>
    protected float summonTime = 0f;
    protected BigInteger biAtk = 0;

    protected int iCrtRateCalc = 0;



    /// <summary>
    /// Each activation restarts at warp_in; the end event of that animation calls
    /// CheckWarp_inState, which goes idle and searches.
    /// </summary>
    private void OnEnable()
    {
        ChangeState(CreatureBase.eState.warp_in);
    }

    public void SetInit(BattleMgr btmgr)
    {
        battleMgr = btmgr;
        // The null check makes the caching and the event subscription happen once, however often
        // SetInit runs.
        if( trfSelf == null)
        {
            trfSelf = this.GetComponent<Transform>();
            trfslefParent = this.transform.parent;
            skAnim = this.GetComponent<SkeletonAnimation>();
            anState = skAnim.AnimationState;
            anState.Event += HandleAnimEvent;

            if (this.transform.childCount > 0)
            {
                ptcMuzzle = trfSelf.Find("Muzzle").GetComponent<ParticleSystem>();
            }
        }
    }

    /// <summary>
    /// SetInit must run first, because this uses the trfslefParent, skAnim and anState that it
    /// caches.
    /// </summary>
    public void SetStatus(BigInteger biatk, float fcrtdam, int crtrate, float smtime, Vector3 summonPos, int idnum, float attckInterval = 0.3f)
    {
        
        // insideUnitCircle.normalized gives a random unit direction, so the unit lands exactly 3
        // units from summonPos in the XY plane. For example, direction (0.6, 0.8) gives an offset
        // of (1.8, 2.4, 0).
        transform.position = summonPos + (Vector3)UnityEngine.Random.insideUnitCircle.normalized * 3f;
        trfslefParent.localScale = Global.V3_1XRev;
        isSummon = true;
        skAnim.enabled = true;
        biAtk = biatk;
        fCrtDamCalc = fcrtdam;
        iCrtRateCalc = crtrate;
        summonTime = smtime;
        // Activating an inactive object runs OnEnable, which starts warp_in.
        trfSelf.gameObject.SetActive(true);


        // Removing before adding leaves exactly one subscription of this handler, whether or not
        // the one from SetInit was still attached.
        anState.Event -= HandleAnimEvent;
        anState.Event += HandleAnimEvent;

        idnumber = idnum;
        // Cooldown between attacks in seconds, 0.3 unless a value is given.
        fAttackTime = attckInterval;
    }

    public void SearchTarget()
    {
        // Resetting the tick restarts Update's 0.1-second search timer, so searches repeat while
        // the unit is idle or moving.
        fSearchTick = 0f;
        iTargetIndex = battleMgr.GetTargetIndex(bFriendly, this.transform);
        // A negative index means no target: the distance is parked at 9999 and the unit idles.
        if (iTargetIndex < 0)
        {
            fTargetDistance = 9999f;
            ChangeState(CreatureBase.eState.idle);
            return;
        }

        v3TargetPos = battleMgr.GetTargetPos(bFriendly, iTargetIndex);
        fTargetDistance = BattleMgr.SCalcDistance(trfSelf.position, v3TargetPos);
        if (fTargetDistance <= fRange )
        {
            // Attack animations run at double speed; CheckAttackState and a forced warp_out set
            // timeScale back to 1.
            skAnim.timeScale = 2;
            CheckAttack();
        }
        else
        {
            ChangeState(CreatureBase.eState.move);
        }
    }

    //移動処理
    protected virtual float MoveToTarget()
    {
        //毎回反転しないようにしたリする
        ChangeFront();
        // Steps at most fMovCalc * deltaTime toward the target without overshooting, for example
        // 10 * 0.016 = 0.16 units in one frame.
        var tmp = Vector3.MoveTowards(trfSelf.position, v3TargetPos, fMovCalc * Time.deltaTime);
        // Depth follows height scaled by F_SearchTime, so y = 15 gives z = 1.5.
        tmp.z = tmp.y * F_SearchTime;
        trfSelf.position = tmp;

        // The returned distance lets Update start an attack in the same frame the unit comes
        // within range.
        fTargetDistance = Vector3.Distance(tmp, v3TargetPos);
        return fTargetDistance;
    }

    public virtual void CheckAttack()
    {
        // An attack starts only after the cooldown has finished; otherwise the unit idles while
        // Update keeps ticking until bAttackable turns true.
        if (bAttackable)
        {
            if (ptcMuzzle != null)
            {
                ptcMuzzle.Play();

            }
            // Faces the target before the attack animation starts.
            ChangeFront();
            ChangeState(CreatureBase.eState.attack);
        }
        else
        {
            ChangeState(CreatureBase.eState.idle);
        }

    }

    // ---------------------------------------------------------
    // 各攻撃モーションの攻撃を当てるタイミングで発生
    // ---------------------------------------------------------						
    protected void HandleAnimEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        // Names are compared exactly and in this order, so each event runs at most one handler,
        // and unknown names are ignored.
        if (e.Data.Name.Equals(ECheckAttack))
        {
            AttackDamage();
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

    //キャラの状態を表すステートを変える
    public void ChangeState(CreatureBase.eState changestate)
    {
        // Re-entering the same state is skipped so that looping idle and move are not restarted,
        // but attack and skill always replay so that each call begins a new attack.
        if (changestate == animState && changestate != CreatureBase.eState.attack && changestate != CreatureBase.eState.skill)
            return;

        animState = changestate;
        switch (animState)
        {
            case CreatureBase.eState.idle:
                anState.SetAnimation(0, "idle", true);
                break;
            case CreatureBase.eState.move:
                anState.SetAnimation(0, "move", true);
                break;
            case CreatureBase.eState.attack:
                // Starting an attack clears bAttackable and fAttackTick, so the cooldown counts
                // from this moment.
                bAttackable = false;
                fAttackTick = 0f;
                anState.SetAnimation(0, "attack", false);
                break;
            case CreatureBase.eState.attack2:
                bAttackable = false;
                fAttackTick = 0f;
                anState.SetAnimation(0, "attack2", false);
                break;
            case CreatureBase.eState.damage:
                anState.SetAnimation(0, "damage", false);
                break;
            case CreatureBase.eState.die:
                anState.SetAnimation(0, "die", false);
                break;
            // The skill state reuses the attack animation.
            case CreatureBase.eState.skill:
                bAttackable = false;
                fAttackTick = 0f;
                anState.SetAnimation(0, "attack", false);
                break;
            case CreatureBase.eState.ceremony:
                anState.SetAnimation(0, "ceremony", false);
                break;
            case CreatureBase.eState.warp_in:
                anState.SetAnimation(0, "warp_in", false);
                break;
            case CreatureBase.eState.warp_out:
                anState.SetAnimation(0, "warp_out", false);
                break;
            case CreatureBase.eState.rush:
                anState.SetAnimation(0, "rush", false);
                break;
        }

    }

    //キャラの状態を表すステートを変える
    public void ChangeStateForce(CreatureBase.eState changestate)
    {
        // Unlike ChangeState, this skips the same-state check and so replays even the current
        // state. It returns early when SetInit has not yet cached anState.
        if(anState==null)
        {
            return;
        }

        animState = changestate;
        switch (animState)
        {
            case CreatureBase.eState.idle:
                anState.SetAnimation(0, "idle", true);
                break;
            case CreatureBase.eState.move:
                anState.SetAnimation(0, "move", true);
                break;
            case CreatureBase.eState.attack:
                bAttackable = false;
                fAttackTick = 0f;
                anState.SetAnimation(0, "attack", false);
                break;
            case CreatureBase.eState.attack2:
                bAttackable = false;
                fAttackTick = 0f;
                anState.SetAnimation(0, "attack2", false);
                break;
            case CreatureBase.eState.damage:
                anState.SetAnimation(0, "damage", false);
                break;
            case CreatureBase.eState.die:
                anState.SetAnimation(0, "die", false);
                break;
            case CreatureBase.eState.skill:
                bAttackable = false;
                fAttackTick = 0f;
                anState.SetAnimation(0, "attack", false);
                break;
            case CreatureBase.eState.ceremony:
                anState.SetAnimation(0, "ceremony", false);
                break;
            case CreatureBase.eState.warp_in:
                anState.SetAnimation(0, "warp_in", false);
                break;
            case CreatureBase.eState.warp_out:
                // Restores normal speed in case the unit leaves mid-attack while timeScale is 2.
                skAnim.timeScale = 1f;
                anState.SetAnimation(0, "warp_out", false);
                break;
            case CreatureBase.eState.rush:
                anState.SetAnimation(0, "rush", false);
                break;
        }

    }

    //向きを変える
    protected virtual void ChangeFront()
    {
        // The unit turns only when the target is strictly on the other side, so a target straight
        // above or below keeps the current facing. Facing left uses Vector3.one and facing right
        // uses Global.oneRev.
        if (bFrontRight)
        {
            if (trfSelf.position.x > v3TargetPos.x)
            {
                bFrontRight = false;
                trfSelf.localScale = Vector3.one;
            }
        }
        else
        {
            if (trfSelf.position.x < v3TargetPos.x)
            {
                bFrontRight = true;
                trfSelf.localScale = Global.oneRev;
            }
        }
    }



    public void ForceUnSummon()
    {
        // A negative lifetime makes the next Update take the expiry branch.
        summonTime = -1;
    }


    private void Update()
    {
        // For example, summonTime 0.01 with deltaTime 0.016 leaves -0.006, which takes the branch
        // below in the same frame.
        if (summonTime > 0f)
        {
            summonTime -= Time.deltaTime;
        }

        if (summonTime < 0f)
        {
            isSummon = false;
            // Zeroing the lifetime stops this branch from forcing warp_out again on later frames.
            summonTime = 0f;

            if(false == isSummon)
            {
                
                // Forced so that warp_out plays even from an attack; CheckWarp_outState
                // deactivates the object when the animation's event fires.
                ChangeStateForce(CreatureBase.eState.warp_out);
            }

        }

        // After expiry, states no longer advance here; only animation events act.
        if (!isSummon)
        {
            return;
        }
        
        // Only idle and move are driven every frame; attack, damage, warp and the other states
        // advance through animation events.
        switch (animState)
        {
            case CreatureBase.eState.idle:

                // The cooldown sets bAttackable once, on the frame it crosses fAttackTime.
                if (fAttackTick < fAttackTime)
                {
                    fAttackTick += Time.deltaTime;
                    if (fAttackTick >= fAttackTime)
                    {
                        bAttackable = true;
                    }
                }

                if (fSearchTick < F_SearchTime)
                {
                    fSearchTick += Time.deltaTime;
                    if (fSearchTick >= F_SearchTime)
                    {
                        SearchTarget();
                    }
                }

                // The state is checked again because SearchTarget may already have attacked or
                // moved this frame; a biAtk of 0 means the unit never attacks here.
                if (animState == CreatureBase.eState.idle && fTargetDistance <= fRange && biAtk != 0)
                {
                    CheckAttack();

                }
                break;
            case CreatureBase.eState.move:
                if (fAttackTick < fAttackTime)
                {
                    fAttackTick += Time.deltaTime;
                    if (fAttackTick >= fAttackTime)
                    {
                        bAttackable = true;
                    }
                }

                if (fSearchTick < F_SearchTime)
                {
                    fSearchTick += Time.deltaTime;
                    if (fSearchTick >= F_SearchTime)
                    {
                        SearchTarget();
                    }
                }
                // The && operator evaluates left to right, so MoveToTarget runs only while the
                // unit is still in move, and the distance it returns decides whether to attack.
                if (animState == CreatureBase.eState.move && MoveToTarget() <= fRange && biAtk != 0)
                {
                    CheckAttack();
                }
                break;
        }

    }


    /// <summary>
    /// Called by the attack animation's damage event. bFriendly picks which side takes biAtk,
    /// together with the crit values from SetStatus.
    /// </summary>
    public void AttackDamage()
    {
        if (SoundMgr.EfcOn && asNormalAttack != null )
            asNormalAttack.Play();

        if (bFriendly)
            battleMgr.DamageToEnemy(iTargetIndex, biAtk, fCrtDamCalc, iCrtRateCalc, idnumber, 10, -1);
        else
            battleMgr.DamageToFriendly(biAtk, fCrtDamCalc, iCrtRateCalc);
    }

    public void CheckAttackState()
    {
        // Ends the double-speed attack playback, then looks for the next target, which chains the
        // next attack or move.
        skAnim.timeScale = 1;
        SearchTarget();
    }

    public void CheckSkillState()
    {
        SearchTarget();
    }

    public void CheckDamageState()
    {
        ChangeState(CreatureBase.eState.idle);
    }

    public void CheckDieState()
    {

    }

    public void CheckCeremonyState()
    {
        ChangeState(CreatureBase.eState.idle);
    }


    public void CheckWarp_outState()
    {
        
        // Deactivation happens at the end of warp_out; OnEnable replays warp_in when the object is
        // shown again.
        this.gameObject.SetActive(false);
    }

    public void CheckWarp_inState()
    {
        // Leaves warp_in for idle, then searches at once instead of waiting for the 0.1-second
        // timer.
        ChangeState(CreatureBase.eState.idle);
        SearchTarget();
    }

}
