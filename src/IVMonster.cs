/*
 * Drives one pooled enemy creature. Init fixes its index and hp bar and hides it. Summon fills
 * every battle stat for a spawn, shows the monster facing left and plays the warp-in. Each frame,
 * Update lets debuffs decide whether fighting runs. Die reports the index to the battle manager,
 * and Unsummon hides the monster again.
 */
using UnityEngine;
using System.Numerics;
using Spine.Unity;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class IVMonster : CreatureBase
{
    private int iIndex;
    private int iSpineSlot = -1;

    public void Init(BattleMgr mgr, int index, HpBar hpbar)
    {
        iIndex = index;
        InitCreature(mgr, eCreatureClass.monster, false, hpbar);
        gameObject.SetActive(false);
    }

    public int GetSpineSlot()
    {
        return iSpineSlot;
    }

    public void Summon(eCreatureClass cls, int ispineslot, SkeletonDataAsset asset, Vector3 v3pos, BigInteger biatk, BigInteger bihp,
        float fmov, float frange, float fscale, Vector2 v2hpadd)
    {
        creatureClass = cls;
        iSpineSlot = ispineslot;
        biAtk = biatk;
        // Hp is kept at 1 or more, so a zero or negative value still spawns a live monster.
        biHpMax = bihp < 1 ? 1 : bihp;
        biHp = biHpMax;
        fCrtDam = F_RateMax;
        iCrtRate = 0;
        fMov = fmov;
        fRange = frange;
        fAttackTime = F_AttackTimeBase;
        fScale = fscale;
        v2HpBarAdd = v2hpadd;
        ResetBattleState();

        gameObject.SetActive(true);
        SetSkeletonData(asset);
        SetPosition(v3pos);
        SetFront(false);
        ChangeStateForce(eState.warp_in);
        ShowHpBar();
    }

    public void SetSkeleton(SkeletonDataAsset asset)
    {
        SetSkeletonData(asset);
    }

    public void Unsummon()
    {
        bDie = true;
        if (hpBar != null)
            hpBar.Hide();
        gameObject.SetActive(false);
    }

    protected override void Die()
    {
        base.Die();
        // The index given in Init tells the battle manager which pooled monster died.
        battleMgr.DieEnemy(creatureClass, iIndex);
    }

    private void Update()
    {
        if (bDie || GetBattlePause())
            return;

        float fdt = Time.deltaTime;
        // When UpdateDebuff returns false, the monster skips fighting for this frame.
        if (UpdateDebuff(fdt) == false)
            return;

        UpdateFight(fdt);
    }
}
