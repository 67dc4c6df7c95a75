/*
 * Runs a pet that follows its owner at an offset and attacks with part of the owner's strength.
 * Init binds the owner, the side and the offset, then hides the pet. SetPet loads the pet's Spine
 * skeleton through Addressables. Summon sets 30% attack, 1.2 times the owner's speed and fixed
 * range and attack time, then places the pet beside the owner with a warp-in. While the pet is not
 * marked dead, Update passes each unpaused frame to UpdateAssist with a leash of 10.
 */
using UnityEngine;
using System.Numerics;
using Spine.Unity;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Vector3 = UnityEngine.Vector3;

public class IVPet : CreatureBase
{
    private const float F_PetRange = 5.0f;
    private const float F_PetLeash = 10.0f;
    private const float F_PetAttackTime = 1.5f;
    private const float F_PetMoveRate = 1.2f;
    private const int I_PetAtkRate = 300000;

    private int iPetId = -1;
    private CreatureBase owner;
    private Vector3 v3Follow;
    private AsyncOperationHandle<SkeletonDataAsset> handleSpine;

    public void Init(BattleMgr mgr, bool bfriendly, CreatureBase creowner, Vector3 v3follow)
    {
        InitCreature(mgr, bfriendly ? eCreatureClass.character : eCreatureClass.charEnemy, bfriendly, null);
        owner = creowner;
        // The offset comes from the caller, so each pet can sit at its own place around the owner.
        v3Follow = v3follow;
        OffPet();
    }

    public void SetPet(int ipetid)
    {
        // Passing the same id returns early and keeps the loaded skeleton. A new id releases the
        // old handle first, and a negative id only hides the pet.
        if (ipetid == iPetId)
            return;

        if (handleSpine.IsValid())
            Addressables.Release(handleSpine);
        handleSpine = default;

        iPetId = ipetid;
        if (iPetId < 0)
        {
            OffPet();
            return;
        }

        handleSpine = Addressables.LoadAssetAsync<SkeletonDataAsset>(FormatString.StringFormat(AddressableMgr.PathPet, iPetId));
        handleSpine.Completed += ALoadSpineComp;
    }

    private void ALoadSpineComp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        SetSkeletonData(obj.Result);
    }

    // out beside the owner with a share of the owner's attack
    public void Summon(BigInteger biatk, float fcrtdam, int icrtrate)
    {
        if (iPetId < 0)
        {
            OffPet();
            return;
        }

        // Scaling by 300000 / 1000000 keeps 30% with truncation: 1000 gives 300, and 5 gives
        // 1500000 / 1000000 = 1.
        biAtk = biatk * I_PetAtkRate / 1000000;
        fCrtDam = fcrtdam;
        iCrtRate = icrtrate;
        // An owner speed of 5 gives the pet 6.
        fMov = owner.GetMov() * F_PetMoveRate;
        fRange = F_PetRange;
        fAttackTime = F_PetAttackTime;
        ResetBattleState();

        gameObject.SetActive(true);
        // If the owner faces right, the pet sits at -v3Follow.x from it. If the owner faces left,
        // the pet sits at +v3Follow.x.
        SetPosition(owner.GetPos() + new Vector3(owner.GetIsFrontRight() ? -v3Follow.x : v3Follow.x, v3Follow.y, 0f));
        SetFront(owner.GetIsFrontRight());
        ChangeStateForce(eState.warp_in);
    }

    public void OffPet()
    {
        bDie = true;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (bDie || GetBattlePause())
            return;

        UpdateAssist(Time.deltaTime, owner, v3Follow, F_PetLeash);
    }
}
