/*
 * Runs a helper creature that follows an owner and fights beside it. Init binds the owner and side
 * and hides the creature. SetGuardian loads the Spine skeleton for an id through Addressables.
 * Summon takes half the owner's attack and copies its crit and move values, then places the
 * creature behind the owner and plays the warp-in. While it is not marked dead, Update hands each
 * unpaused frame to UpdateAssist with the follow offset and a leash of 14.
 */
using UnityEngine;
using System.Numerics;
using Spine.Unity;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Vector3 = UnityEngine.Vector3;

public class IVGuardian : CreatureBase
{
    private const float F_GuardianRange = 8.0f;
    private const float F_GuardianLeash = 14.0f;
    private const float F_GuardianAttackTime = 2.0f;
    private const int I_GuardianAtkRate = 500000;

    [SerializeField] private Vector3 v3Follow = new Vector3(3.0f, 1.5f, 0f);

    private int iGuardianId = -1;
    private CreatureBase owner;
    private AsyncOperationHandle<SkeletonDataAsset> handleSpine;

    /// <summary>
    /// Friendly guardians take the character class and others charEnemy. No hp bar is passed, and
    /// the guardian stays hidden until Summon.
    /// </summary>
    public void Init(BattleMgr mgr, bool bfriendly, CreatureBase creowner)
    {
        InitCreature(mgr, bfriendly ? eCreatureClass.character : eCreatureClass.charEnemy, bfriendly, null);
        owner = creowner;
        OffGuardian();
    }

    /// <summary>
    /// Passing the current id again returns at once and keeps the loaded skeleton. Otherwise the
    /// previous handle is released before a new load starts. A negative id only hides the guardian.
    /// </summary>
    public void SetGuardian(int iguardianid)
    {
        if (iguardianid == iGuardianId)
            return;

        if (handleSpine.IsValid())
            Addressables.Release(handleSpine);
        handleSpine = default;

        iGuardianId = iguardianid;
        if (iGuardianId < 0)
        {
            OffGuardian();
            return;
        }

        handleSpine = Addressables.LoadAssetAsync<SkeletonDataAsset>(FormatString.StringFormat(AddressableMgr.PathGuardian, iGuardianId));
        handleSpine.Completed += ALoadSpineComp;
    }

    private void ALoadSpineComp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        SetSkeletonData(obj.Result);
    }

    // out behind the owner with a share of the owner's attack
    public void Summon(BigInteger biatk, float fcrtdam, int icrtrate)
    {
        if (iGuardianId < 0)
        {
            OffGuardian();
            return;
        }

        // Scaling by 500000 / 1000000 halves the attack with truncation: 1234 gives 617000000 /
        // 1000000 = 617.
        biAtk = biatk * I_GuardianAtkRate / 1000000;
        fCrtDam = fcrtdam;
        iCrtRate = icrtrate;
        fMov = owner.GetMov();
        fRange = F_GuardianRange;
        fAttackTime = F_GuardianAttackTime;
        ResetBattleState();

        gameObject.SetActive(true);
        // The x offset is mirrored to stay behind the owner. An owner at x 10 facing right puts
        // the guardian at x 7, raised 1.5.
        SetPosition(owner.GetPos() + new Vector3(owner.GetIsFrontRight() ? -v3Follow.x : v3Follow.x, v3Follow.y, 0f));
        SetFront(owner.GetIsFrontRight());
        ChangeStateForce(eState.warp_in);
    }

    public void OffGuardian()
    {
        bDie = true;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (bDie || GetBattlePause())
            return;

        UpdateAssist(Time.deltaTime, owner, v3Follow, F_GuardianLeash);
    }
}
