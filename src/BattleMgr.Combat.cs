/*
 * Resolves combat between the player character and either a pool of monsters or, in PvP, a single
 * enemy character, and turns kills into drops, wave changes and clear rewards. The DamageTo*,
 * DecMovTo*, DamageSecTo*, StunTo* and PushTo* methods pick targets by battle availability,
 * bounds, a per-hit mark and sometimes distance, then pass the effect to the creature. DieEnemy
 * counts deaths and queues drops through DropItem. When a wave is empty, it either summons the
 * next wave or starts the clear flow. Drops fill dropItemPool from slot zero up to
 * dropItemPoolCountNow, and ClearReward, NoReward or NoRewardRepeatDungeon empty the pool and zero
 * dropItemCount before the next batch can use it. ContentUnlockCheck shows one unlock popup for a
 * stage, and ContentUnlockGoto or ContentUnlockClose dismisses it.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using Spine.Unity;
using TMPro;
using EnhancedUI.EnhancedScroller;
using UnityEngine.Networking;
using DG.Tweening;
using System.Numerics;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;


public partial class BattleMgr : SerializedMonoBehaviour
{
    /// <summary>
    /// Takes the class and pool index of a defeated enemy; index picks the monster transform where
    /// drops appear. iMonsterCount is the number still alive in the wave, so it is decremented
    /// before any branch reads it.
    /// </summary>
    public void DieEnemy(CreatureBase.eCreatureClass cls, int index)
    {
        iMonsterCount--;
        // In PvP there is only one opponent, so any death ends the match at once and none of the
        // drop or wave logic below runs.
        if (battleType == BattleType.Pvp)
        {
            iTalkChar = 0;
            ShowTalkBox();

            EndPvp();
            return;
        }

        if (battleType == BattleType.Stage)
        {
            // Stage kills add one to both the pass progress and the record for the monster-count
            // condition.
            DataHandler.AddPassProgress(TorbeLor.eCondition.MonsterCnt, 1);
            DataHandler.AddRecord(TorbeLor.eCondition.MonsterCnt, 1);

            switch (cls)
            {
                case CreatureBase.eCreatureClass.monster:
                    // waveMonCount carries over between kills, so every fifth normal monster drops
                    // one gold and one exp item and then the counter restarts. For example, kills
                    // 1 to 4 drop nothing here and kill 5 drops both.
                    waveMonCount++;
                    if (waveMonCount >= 5) //레벨업 드랍 몬스터가 잡힌 횟수
                    {
                        DropItem(1, index, DropItemKind.Gold);
                        DropItem(1, index, DropItemKind.Exp);
                        waveMonCount = 0;
                    }
                    // Random.Range with ints excludes the upper bound and returns 0 to 99, so only
                    // 96 to 99 pass: a 4 in 100 chance per kill. Each kind is rolled on its own,
                    // and a drop happens only while dropItemCount still holds a pending amount for
                    // that kind, which the drop then uses up.
                    if (dropItemCount[(int)DropItemKind.Box] > 0 && Random.Range(0, 100) > 95)
                    {
                        DropItem(1, index, DropItemKind.Box);
                        dropItemCount[(int)DropItemKind.Box]--;
                    }
                    if (dropItemCount[(int)DropItemKind.TradeEventCoin] > 0 && Random.Range(0, 100) > 95)
                    {
                        DropItem(1, index, DropItemKind.TradeEventCoin);
                        dropItemCount[(int)DropItemKind.TradeEventCoin]--;
                    }
                    if (dropItemCount[(int)DropItemKind.RaiseEventCoin] > 0 && Random.Range(0, 100) > 95)
                    {
                        DropItem(1, index, DropItemKind.RaiseEventCoin);
                        dropItemCount[(int)DropItemKind.RaiseEventCoin]--;
                    }
                    if (dropItemCount[(int)DropItemKind.RouletteEventCoin] > 0 && Random.Range(0, 100) > 95)
                    {
                        DropItem(1, index, DropItemKind.RouletteEventCoin);
                        dropItemCount[(int)DropItemKind.RouletteEventCoin]--;
                    }
                    break;
                case CreatureBase.eCreatureClass.elite:
                    // An elite always drops gold and exp and then flushes every pending box and
                    // event coin count in full. For example, with a box count of 3 the loop drops
                    // three boxes and leaves the count at 0.
                    DropItem(1, index, DropItemKind.Gold);
                    DropItem(1, index, DropItemKind.Exp);
                    while (dropItemCount[(int)DropItemKind.Box] > 0)
                    {
                        DropItem(1, index, DropItemKind.Box);
                        dropItemCount[(int)DropItemKind.Box]--;
                    }
                    while (dropItemCount[(int)DropItemKind.TradeEventCoin] > 0)
                    {
                        DropItem(1, index, DropItemKind.TradeEventCoin);
                        dropItemCount[(int)DropItemKind.TradeEventCoin]--;
                    }
                    while (dropItemCount[(int)DropItemKind.RaiseEventCoin] > 0)
                    {
                        DropItem(1, index, DropItemKind.RaiseEventCoin);
                        dropItemCount[(int)DropItemKind.RaiseEventCoin]--;
                    }
                    while (dropItemCount[(int)DropItemKind.RouletteEventCoin] > 0)
                    {
                        DropItem(1, index, DropItemKind.RouletteEventCoin);
                        dropItemCount[(int)DropItemKind.RouletteEventCoin]--;
                    }
                    break;
                default:
                    // Every class other than monster and elite ends up here and drops gold, exp
                    // and a memory piece.
                    DropItem(1, index, DropItemKind.Gold);
                    DropItem(1, index, DropItemKind.Exp);
                    DropItem(1, index, DropItemKind.MemoryPiece);
                    dropItemCount[(int)DropItemKind.MemoryPiece]++;
                    break;
            }
        }

        // Runs once the last enemy of the wave is gone. iWave is compared with iTotalWave to
        // choose between another wave and the clear flow.
        if (iMonsterCount <= 0)
        {
            if (iWave < iTotalWave)
            {
                iWave++;

                // Stats are pushed to the player character again from the current BuffMgr values
                // before the next wave is summoned.
                ivChar.SetStatus(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(),
                    BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange, true, false);
                switch (battleType)
                {
                    // Stage summons first and then calls SetStageAreaWave with the new wave, while
                    // dungeons set the wave first and summon after. Keep each order as it is when
                    // changing either path.
                    case BattleType.Stage:
                        SummonMonStage();
                        SetStageAreaWave(DataHandler.PlayData.curStage, iWave);
                        break;

                    case BattleType.GoldDungeon:
                    case BattleType.EnhanceStoneDungeon:
                    case BattleType.AwakenStoneDungeon:
                    case BattleType.PetDungeon:
                    case BattleType.RelicDungeon:
                    case BattleType.AwakenDungeon:
                    case BattleType.GuardianDungeon:
                        SetDungeonWave(DungeonMgr.GetDungeonLevel(), iWave);
                        SummonMonDungeon();
                        break;
                }
            }
            else
            {
                // bClear marks the battle as won. bChangeArea is reset so that only the stage
                // branch below can make it true.
                bClear = true;
                bChangeArea = false;

                ivChar.ChangeState(CreatureBase.eState.idle);

                switch (battleType)
                {
                    case BattleType.Stage:
                        // The area changes only on a first clear, not a retry, and only when the
                        // last two digits of curStage have reached stageMax. For example, with
                        // stageMax 20, curStage 320 gives 20 >= 20 and changes area, while 319
                        // gives 19 and only moves to the next stage.
                        bChangeArea = !bRetry && DataHandler.PlayData.curStage % 100 >= DataHandler.Const.stageMax;

                        if (bChangeArea)
                        {
                            iTalkChar = 0;
                            ShowTalkBox();

                            // Both branches restart a prebuilt tween sequence from its beginning
                            // and pay out rewards; only the sequence differs.
                            seqChangeArea.Restart();

                            ClearReward();
                        }
                        else
                        {
                            seqChangeStage.Restart();

                            ClearReward();
                        }
                        // ClearStage receives whether this was a first clear, so a retry passes
                        // false.
                        DataHandler.ClearStage(!bRetry);

                        break;

                    case BattleType.GoldDungeon:
                    case BattleType.EnhanceStoneDungeon:
                    case BattleType.PetDungeon:
                    case BattleType.AwakenStoneDungeon:
                    case BattleType.RelicDungeon:
                        
                        iTalkChar = 0;
                        GameUIMgr.ClosePopupSet();
                        ShowTalkBox();
                        
                        
                        // For these dungeons, the area-change sequence is skipped only when auto
                        // progress is on and DungeonMgr reports it can progress with an argument
                        // of 1. Otherwise the battle leaves through seqChangeArea. Open popups are
                        // closed before the talk box is shown.
                        if(DungeonMgr.GetAutoProgress() == false || DungeonMgr.IsDungeonProgressOK(1) == false)
                        {
                            seqChangeArea.Restart();
                        }

                        // Every dungeon branch reports success with true after the sequence
                        // choice.
                        DungeonMgr.GetSuccessOrFail(true);

                        break;

                    // Awaken and Guardian dungeons always play the area-change sequence, whatever
                    // the auto progress setting is.
                    case BattleType.AwakenDungeon:
                        iTalkChar = 0;
                        ShowTalkBox();

                        seqChangeArea.Restart();

                        DungeonMgr.GetSuccessOrFail(true);
                        break;

                    case BattleType.GuardianDungeon:
                        iTalkChar = 0;
                        ShowTalkBox();

                        seqChangeArea.Restart();

                        DungeonMgr.GetSuccessOrFail(true);
                        break;
                }

                // After any clear there is a half chance to pick a talk index from 3 up to
                // iTalkMax minus 1, since the int upper bound is exclusive. Otherwise iTalkChar
                // keeps its current value.
                if (Random.Range(0, 2) == 0)
                    iTalkChar = Random.Range(3, iTalkMax);

                // Badge state is refreshed after every clear.
                EventMgr.SBadgeCheck();
            }
        }
    }

    /// <summary>
    /// Asks the pet, treasure and dungeon managers to update their unlock state.
    /// </summary>
    private void UnlockCheck()
    {
        PetMgr.IsUnlock();
        TreasureMgr.IsUnlock();
        DungeonMgr.IsUnlock();
    }

    /// <summary>
    /// Shows the unlock popup when stage equals the opening stage of a content, and sets a flag
    /// once stage has passed every opening stage.
    /// </summary>
    private void ContentUnlockCheck(int stage)
    {
        // While doNotUnlockCheck is set, the call returns here without asking the managers or
        // reading any opening stages.
        if (doNotUnlockCheck) //이미 모든 콘텐츠가 해금되었을 경우
            return;

        UnlockCheck();

        // The chain picks the first content whose opening stage equals stage, and goToContent
        // becomes the index into dotUnlock and canvasStageUnlock; ContentUnlockGoto uses the same
        // indices. If two contents open at the same stage, only the earlier one in this chain gets
        // a popup.
        if (stage == DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).openStage)
        { goToContent = 0; }
        else if (stage == DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).openStage)
        { goToContent = 1; }
        else if (stage == DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).openStage)
        { goToContent = 2; }
        else if (stage == DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).openStage)
        { goToContent = 3; }
        else if(stage == DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).openStage)
        { goToContent = 4; }
        else if(stage == DataHandler.Const.gearAccOpenStage)
        { goToContent = 5; }
        else if(stage == DataHandler.Const.gearTreasureOpenStage)
        { goToContent = 6; }
        else
        {
            // Stages that match no opening stage return without a popup. Only a stage above all
            // seven opening stages sets the flag.
            if (stage > DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).openStage &&
            stage > DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).openStage &&
            stage > DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).openStage &&
            stage > DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).openStage &&
            stage > DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).openStage &&
            stage > DataHandler.Const.gearAccOpenStage &&
            stage > DataHandler.Const.gearTreasureOpenStage)
            //모든 콘텐츠가 열렸을 경우
            {
                doNotUnlockCheck = true; //스테이지가 올라도 더는 no unlock창이 뜨지 않도록 - 최초 한번 실행

                return;
            }
            return;
        }

        // The tween is rewound before the canvas is enabled and then played, so a popup shown
        // again starts its animation from the beginning.
        dotUnlock[goToContent].DORewind();
        canvasStageUnlock[goToContent].SetActive(true);
        dotUnlock[goToContent].DOPlay();

        // isUnlockCheck is cleared only when a popup was shown; the early returns leave it
        // unchanged.
        isUnlockCheck = false;
    }

    /// <summary>
    /// index is the same content index that ContentUnlockCheck stores in goToContent.
    /// </summary>
    public void ContentUnlockClose(int index)
    {
        canvasStageUnlock[index].SetActive(false);
    }

    /// <summary>
    /// Static entry that closes every active unlock popup on curMgr; inactive ones are left as they
    /// are.
    /// </summary>
    public static void SContetnUnlockCloseAll()
    {
        for (int i = 0; i < curMgr.canvasStageUnlock.Length; i++)
        {
            if (curMgr.canvasStageUnlock[i].activeSelf)
                curMgr.canvasStageUnlock[i].SetActive(false);
        }
    }

    /// <summary>
    /// index values 0 to 6 follow the goToContent order in ContentUnlockCheck. The popup for index
    /// is closed after the move, and also when index has no matching case.
    /// </summary>
    public void ContentUnlockGoto(int index)
    {
        switch (index)
        {
            case 0: //Dungeon
                SingleMgr.MoveContent(TorbeLor.eEventMoveType.DgGold);
                break;

            case 1: //Dungeon
                SingleMgr.MoveContent(TorbeLor.eEventMoveType.DgStone);
                break;

            case 2: //Pet
                SingleMgr.MoveContent(TorbeLor.eEventMoveType.DgPet);
                break;

            case 3: //Dungeon
                SingleMgr.MoveContent(TorbeLor.eEventMoveType.DgAwaken); 
                break;

            case 4: //Awaken
                SingleMgr.MoveContent(TorbeLor.eEventMoveType.EnhanceAwakne);
                break;

            case 5: //Equip
                SingleMgr.MoveContent(TorbeLor.eEventMoveType.BagAccEar);
                break;

            case 6: //Equip
                SingleMgr.MoveContent(TorbeLor.eEventMoveType.BagTreasure);
                break;

            default:
                break;
        }
        ContentUnlockClose(index);
    }

    /// <summary>
    /// Activates up to spawnNum pooled drop items at the position of monster index, each showing
    /// the kind passed as spriteNum. dropItemPoolCountNow is the next free slot. Once it reaches
    /// dropItemPoolCount, the remaining drops are discarded with no error until ClearReward or a
    /// NoReward method resets the pool.
    /// </summary>
    public void DropItem(int spawnNum, int index, DropItemKind spriteNum)
    {
        for (int i = 0; i < spawnNum; i++)
        {
            if (dropItemPoolCount <= dropItemPoolCountNow)
                return;

            // Slots are used in order and are never freed one at a time, only all together when
            // dropItemPoolCountNow returns to 0.
            dropItemPool[dropItemPoolCountNow].ItemAppear(trfMonsters[index].position, (int)spriteNum);
            dropItemPoolCountNow++;
        }
    }

    /// <summary>
    /// Static clear step on curMgr. It sends each shown drop toward the player's position, opens
    /// the success window, pays out chests and event items, and then empties the drop pool and
    /// pending counts.
    /// </summary>
    public static void ClearReward()
    {
        //드랍된 것들 오브젝트 없애기
        for (int i = 0; i < curMgr.dropItemPoolCountNow; i++)
            curMgr.dropItemPool[i].itemDisappear(curMgr.trfChar.position);

        curMgr.stageSuccessWindow.SetActive(true);
        SoundMgr.PlaySfx(SoundName.GetGoods);

        // Gold and exp come from the area data of curStage, not from how many drop items appeared.
        TorbeLor.dArea clearStageData = DataHandler.GetArea(DataHandler.PlayData.curStage);

        BigInteger iGold = clearStageData.gold;
        // The base value is multiplied by the BuffMgr rate and then divided by 1000000 in
        // BigInteger, so the result is truncated toward zero. For example, gold 500 with a rate of
        // 1500000 gives 500 * 1500000 / 1000000 = 750.
        iGold = iGold * BuffMgr.Instance.GetGoldDropRate() / 1000000;

        BigInteger iExp = clearStageData.exp;
        iExp = iExp * BuffMgr.Instance.GetExpDropRate() / 1000000;

        //GetGoods 창
        curMgr.stageSuccessGoodsItem[0].SetGoods(100, 11, iGold);
        curMgr.stageSuccessGoodsItem[1].SetGoods(101, 0, iExp);

        // Each queued chest key is popped and added as one box, so duplicate keys add one box
        // each, and the stack is empty afterwards.
        while (curMgr.dropChestKey.Count != 0)
            DataHandler.AddBox(curMgr.dropChestKey.Pop(), 1);

        //Event 뽑기 드랍 보상 증가
        if (DataHandler.GetSysEventTrade().id != 0)
            DataHandler.GetPlayEventTrade().item += curMgr.tradeEventItemCount;

        // Event items gathered during the battle are added only while that system event has a
        // non-zero id; the trade event above follows the same rule.
        if (DataHandler.GetSysEventRaise().id != 0) 
            DataHandler.GetPlayEventRaise().item += curMgr.raiseEventItemCount;

        if (DataHandler.GetSysEventRoulette().id != 0) 
            DataHandler.GetPlayEventRoulette().item += curMgr.rouletteEventItemCount;

        // Resetting the pool index and every pending count makes the next drops start again from
        // slot 0 with nothing pending.
        curMgr.dropItemPoolCountNow = 0;
        for (int i = 0; i < curMgr.dropItemCount.Length; i++)
            curMgr.dropItemCount[i] = 0;
    }

    /// <summary>
    /// Drops the current batch without any payout. It hides every used pool item, discards queued
    /// chest keys, zeroes the pending counts and closes the success window.
    /// </summary>
    public static void NoReward()
    {
        for (int i = 0; i < curMgr.dropItemPoolCountNow; i++)
        {
            curMgr.dropItemPool[i].HideObject();
        }
        curMgr.dropItemPoolCountNow = 0;
        curMgr.dropChestKey.Clear();

        for (int i = 0; i < curMgr.dropItemCount.Length; i++)
            curMgr.dropItemCount[i] = 0;

        curMgr.stageSuccessWindow.SetActive(false);
    }

    /// <summary>
    /// Does the same reset as NoReward but leaves stageSuccessWindow in whatever state it is in.
    /// </summary>
    public static void NoRewardRepeatDungeon()
    {
        for (int i = 0; i < curMgr.dropItemPoolCountNow; i++)
        {
            curMgr.dropItemPool[i].HideObject();
        }
        curMgr.dropItemPoolCountNow = 0;
        curMgr.dropChestKey.Clear();

        for (int i = 0; i < curMgr.dropItemCount.Length; i++)
            curMgr.dropItemCount[i] = 0;
    }

    /// <summary>
    /// from 0 moves the player character toward its target; any other value moves the PvP enemy
    /// character.
    /// </summary>
    public void RushToEnemy(float fdt, int from = 0)
    {
        if (from == 0)
            ivChar.FrontToTarget(fdt);
        else
            ivCharEnemy.FrontToTarget(fdt);
    }

    /// <summary>
    /// Only the player character can rush in a direction.
    /// </summary>
    public void RushToDir(int dir, float fdt, bool bfright)
    {
        ivChar.MoveToRush(dir, fdt, bfright);
    }

    /// <summary>
    /// Hits the player character whenever it can still fight, with no area or mark check.
    /// </summary>
    public void DamageToFriendly(BigInteger biatk, float fcrtdam, int icrtrate)
    {
        if (ivChar.IsBattleAvail() == false)
            return;

        ivChar.GetDamage(biatk, fcrtdam, icrtrate, -1);
    }

    /// <summary>
    /// Area hit on the player that is skipped when the character is outside bounds or its damaged
    /// mark already equals idamcnt. This overload checks the mark but does not write it.
    /// </summary>
    public void DamageToFriendly(Bounds bounds, BigInteger biatk, float fcrtdam, int icrtrate, int idamcnt = -1)
    {
        if (ivChar.IsBattleAvail() == false)
            return;

        if (bounds.Contains(trfChar.position) == false)
            return;

        if (ivChar.GetIsDamaged() == idamcnt)
            return;

        ivChar.GetDamage(biatk, fcrtdam, icrtrate, -1);
    }

    /// <summary>
    /// Works like the bounds overload with one more check: a character nearer than fdistance to the
    /// center of bounds is not hit, so only the outer part of the area does damage. For example,
    /// fdistance 1.5 spares a character 1 unit from the center.
    /// </summary>
    public void DamageToFreiendlyDt(Bounds bounds, BigInteger biatk, float fcrtdam, int icrtrate, int idamcnt = -1, float fdistance = 0.0f)
    {
        if (ivChar.IsBattleAvail() == false)
            return;

        if (bounds.Contains(trfChar.position) == false)
            return;

        if (ivChar.GetIsDamaged() == idamcnt)
            return;

        if (SCalcDistance(bounds.center, ivChar.GetPos()) < fdistance)
            return;

        ivChar.GetDamage(biatk, fcrtdam, icrtrate, -1);
    }

    /// <summary>
    /// Hits every battle-available monster in pool order with no area or mark check; in PvP only
    /// the enemy character is hit.
    /// </summary>
    public void DamageToEnemyAll(BigInteger biatk, float fcrtdam, int icrtrate)
    {
        if (battleType == BattleType.Pvp)
        {
            if (ivCharEnemy.IsBattleAvail() == false)
                return;

            ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate, -1);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() == false)
                continue;

            ivMonsters[i].GetDamage(biatk, fcrtdam, icrtrate, -1);
        }
    }

    /// <summary>
    /// Single-target hit by monster pool index; an index outside 0 to I_ObjMonCnt minus 1 is
    /// ignored. The camera shakes after a monster hit but not in PvP.
    /// </summary>
    public void DamageToEnemy(int index, BigInteger biatk, float fcrtdam, int icrtrate, float shake = 0.0f, int ivibrato = 10, int idnum = -1)
    {
        if (battleType == BattleType.Pvp)
        {
            if (ivCharEnemy.IsBattleAvail() == false)
                return;

            ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate, -1);
            return;
        }

        if (index < 0 || index >= I_ObjMonCnt)
            return;

        if (ivMonsters[index].IsBattleAvail() == false)
            return;

        ivMonsters[index].GetDamage(biatk, fcrtdam, icrtrate, -1);

        IVCameraController.SShakeCamera(0.1f, shake, ivibrato);
    }

    /// <summary>
    /// Area hit on every battle-available monster inside bounds. idamcnt acts as a hit mark: a
    /// monster whose mark already equals idamcnt is skipped, and a non-negative idamcnt is written
    /// to each monster hit, so repeated calls with the same value damage each monster once. With
    /// the default -1, no mark is written. hitEffect runs once per monster hit, and the camera
    /// shakes once if at least one monster was hit.
    /// </summary>
    public void DamageToEnemy(Bounds bounds, BigInteger biatk, float fcrtdam, int icrtrate, int idnum, int idamcnt = -1, float shake = 0.0f, int ivibrato = 10, Action hitEffect = null)
    {
        int hitCount = 0;
        if (battleType == BattleType.Pvp)
        {
            if (ivCharEnemy.IsBattleAvail() == false)
                return;

            if (bounds.Contains(trfCharEnemy.position) == false)
                return;

            if (ivCharEnemy.GetIsDamaged() == idamcnt)
                return;

            // In PvP the mark is checked but not written, and the camera does not shake.
            ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate, -1);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() == false)
                continue;

            if (bounds.Contains(trfMonsters[i].position) == false)
                continue;

            if (ivMonsters[i].GetIsDamaged() == idamcnt)
                continue;

            ivMonsters[i].GetDamage(biatk, fcrtdam, icrtrate, idnum);

            if (hitEffect != null)
                hitEffect();

            hitCount++;

            if (idamcnt > -1)
                ivMonsters[i].SetIsDamaged(idamcnt);
        }

        if (hitCount > 0)
            IVCameraController.SShakeCamera(0.2f, shake, ivibrato);
    }

    /// <summary>
    /// Hits only the first battle-available monster in pool order whose position lies inside
    /// bounds, shakes the camera and stops. If no monster is in bounds, nothing is hit and the
    /// camera does not shake.
    /// </summary>
    public void DamageToEnemyTarget(Bounds bounds, BigInteger biatk, float fcrtdam, int icrtrate, float shake = 0.0f, int ivibrato = 10)
    {
        if (battleType == BattleType.Pvp)
        {
            if (ivCharEnemy.IsBattleAvail() == false)
                return;

            if (bounds.Contains(trfCharEnemy.position) == false)
                return;

            ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate, -1);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() == false)
                continue;

            if (bounds.Contains(trfMonsters[i].position) == false)
                continue;

            ivMonsters[i].GetDamage(biatk, fcrtdam, icrtrate, -1);
            IVCameraController.SShakeCamera(0.2f, shake, ivibrato);

            return;
        }
    }

    /// <summary>
    /// Hits up to icount monsters inside bounds, in pool order. For example, with icount 2 and
    /// monsters 0, 3 and 5 in bounds, monsters 0 and 3 are hit and 5 is not.
    /// </summary>
    public void DamageToEnemyTargets(Bounds bounds, int baseTarget, int icount, BigInteger biatk, float fcrtdam, int icrtrate, float shake = 0.0f, int ivibrato = 10)
    {
        int icalc = 0;
        if (battleType == BattleType.Pvp)
        {
            if (ivCharEnemy.IsBattleAvail() == false)
                return;

            if (bounds.Contains(trfCharEnemy.position) == false)
                return;

            ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate, -1);
            return;
        }

        // The camera shakes before the loop, so it shakes even when no monster is hit.
        IVCameraController.SShakeCamera(0.2f, shake, ivibrato);

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            // The limit is checked at the top of each iteration, so with icount 0 the method
            // returns before any hit and before the fallback below.
            if (icalc == icount)
                return;

            if (ivMonsters[i].IsBattleAvail() == false)
                continue;

            if (bounds.Contains(trfMonsters[i].position) == false)
                continue;

            ivMonsters[i].GetDamage(biatk, fcrtdam, icrtrate, -1);
            icalc++;

            // Each hit also passes biatk to SSetNormalDamage.
            SSetNormalDamage(biatk);
        }

        // When nothing in bounds was hit, baseTarget takes the hit instead if it can still fight.
        if (icalc == 0)
        {
            if (ivMonsters[baseTarget].IsBattleAvail() == false)
                return;

            ivMonsters[baseTarget].GetDamage(biatk, fcrtdam, icrtrate, -1);
        }
    }

    /// <summary>
    /// Combines the marked area hit with a distance ring: monsters nearer than fdistance to the
    /// center of bounds are skipped. The mark, hitEffect and shake rules match those of the bounds
    /// overload of DamageToEnemy.
    /// </summary>
    public void DamageToEnemyDt(Bounds bounds, BigInteger biatk, float fcrtdam, int icrtrate, int idnum, int idamcnt = -1, float shake = 0.0f, int ivibrato = 10, float fdistance = 0.0f, Action hitEffect = null)
    {
        int hitCount = 0;
        if (battleType == BattleType.Pvp)
        {
            if (ivCharEnemy.IsBattleAvail() == false)
                return;

            if (bounds.Contains(trfCharEnemy.position) == false)
                return;

            if (ivCharEnemy.GetIsDamaged() == idamcnt)
                return;

            if (SCalcDistance(bounds.center, ivCharEnemy.GetPos()) < fdistance)
                return;

            ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate, -1);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() == false)
                continue;

            if (bounds.Contains(trfMonsters[i].position) == false)
                continue;

            if (ivMonsters[i].GetIsDamaged() == idamcnt)
                continue;

            if (SCalcDistance(bounds.center, ivMonsters[i].GetPos()) < fdistance)
                continue;

            ivMonsters[i].GetDamage(biatk, fcrtdam, icrtrate, idnum);

            if (hitEffect != null)
                hitEffect();

            hitCount++;

            if (idamcnt > -1)
                ivMonsters[i].SetIsDamaged(idamcnt);
        }
        if (hitCount > 0)
            IVCameraController.SShakeCamera(0.2f, shake, ivibrato);
    }

    /// <summary>
    /// Shows a floating damage number using the first inactive text in a fixed pool of I_ObjDamCnt
    /// entries; if every entry is active, the number is not shown. The player character uses its
    /// own pool and colour, while other classes share the enemy pool with a colour and size chosen
    /// by bcrt.
    /// </summary>
    public void ShowDamage(CreatureBase.eCreatureClass cls, Vector2 v2pos, BigInteger biatkdam, bool bcrt)
    {
        // bOnDamageText turns all damage numbers off.
        if (bOnDamageText == false)
            return;

        for (int i = 0; i < I_ObjDamCnt; i++)
        {
            if (cls == CreatureBase.eCreatureClass.character)
            {
                if (goCharDmgTxts[i].activeSelf == false)
                {
                    txtCharDmgTxts[i].color = CLR_CharDam;
                    txtCharDmgTxts[i].fontSize = F_DamNormal;

                    txtCharDmgTxts[i].text = FormatString.BigIntString1(biatkdam);

                    // v2pos is a struct copy, so raising it moves only the text. The world point
                    // goes through camMain to screen space and then through camUI into the local
                    // space of the damage container.
                    v2pos.y += F_AddYCharDam;
                    Vector2 v2screenPos = camMain.WorldToScreenPoint(v2pos);

                    RectTransformUtility.ScreenPointToLocalPointInRectangle(trfCharDamages,
                    v2screenPos,
                    camUI,
                    out Vector2 v2ScrollLP);

                    trfCharDmgTxts[i].localPosition = v2ScrollLP;

                    goCharDmgTxts[i].SetActive(true);
                    // DORestart(true) replays the text's tween from the start, including its
                    // delay.
                    dtaCharDmgTxts[i].DORestart(true);

                    return;
                }
            }
            else
            {
                if (goDmgTxts[i].activeSelf == false)
                {
                    if (bcrt)
                    {
                        txtDmgTxts[i].color = CLR_DamCritical;
                        txtDmgTxts[i].fontSize = F_DamCritical;
                    }
                    else
                    {
                        txtDmgTxts[i].color = CLR_DamNormal;
                        txtDmgTxts[i].fontSize = F_DamNormal;
                    }

                    txtDmgTxts[i].text = FormatString.BigIntString1(biatkdam);

                    // The vertical offset depends on the enemy class; any class not listed uses
                    // F_AddYNormalDam.
                    switch (cls)
                    {
                        case CreatureBase.eCreatureClass.charEnemy:
                            v2pos.y += F_AddYCharDam;
                            break;

                        case CreatureBase.eCreatureClass.elite:
                            v2pos.y += F_AddYEliteDam;
                            break;

                        case CreatureBase.eCreatureClass.boss:
                            v2pos.y += F_AddYBossDam;
                            break;

                        default:
                            v2pos.y += F_AddYNormalDam;
                            break;
                    }

                    Vector2 v2screenPos = camMain.WorldToScreenPoint(v2pos);

                    RectTransformUtility.ScreenPointToLocalPointInRectangle(trfDamages,
                    v2screenPos,
                    camUI,
                    out Vector2 v2ScrollLP);

                    trfDmgTxts[i].localPosition = v2ScrollLP;

                    goDmgTxts[i].SetActive(true);
                    dtaDmgTxts[i].DORestart(true);

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Slows the player character with no area or mark check.
    /// </summary>
    public void DecMovToFriendlyAll(float ftime, float fvalue)
    {
        ivChar.SetDecMove(ftime, fvalue);
    }

    /// <summary>
    /// Skipped when the character's damaged mark equals idamCnt; the mark is not written here.
    /// </summary>
    public void DecMovToFriendly(float ftime, float fvalue, int idamCnt = -1)
    {
        if (ivChar.GetIsDamaged() == idamCnt)
            return;

        ivChar.SetDecMove(ftime, fvalue);
    }

    public void DecMovToFriendly(Bounds bounds, float ftime, float fvalue, int idamCnt = -1)
    {
        if (bounds.Contains(trfChar.position) == false)
            return;

        if (ivChar.GetIsDamaged() == idamCnt)
            return;

        ivChar.SetDecMove(ftime, fvalue);
    }

    /// <summary>
    /// Both this and the plain overload below start damage over time on the player with no check at
    /// all.
    /// </summary>
    public void DamageSecToFriendlyAll(float ftime, BigInteger biatk, float fcrtdam, int icrtrate)
    {
        ivChar.SetDamageSec(ftime, biatk, fcrtdam, icrtrate, -1);
    }

    public void DamageSecToFriendly(float ftime, BigInteger biatk, float fcrtdam, int icrtrate)
    {
        ivChar.SetDamageSec(ftime, biatk, fcrtdam, icrtrate, -1);
    }

    /// <summary>
    /// Starts damage over time only when the player is inside bounds and not already marked with
    /// idamCnt.
    /// </summary>
    public void DamageSecToFriendly(Bounds bounds, float ftime, BigInteger biatk, float fcrtdam, int icrtrate, int idamCnt)
    {
        if (bounds.Contains(trfChar.position) == false)
            return;

        if (ivChar.GetIsDamaged() == idamCnt)
            return;

        ivChar.SetDamageSec(ftime, biatk, fcrtdam, icrtrate, -1);
    }

    /// <summary>
    /// Stuns the player character with no area or mark check.
    /// </summary>
    public void StunToFriendlyAll(float ftime)
    {
        ivChar.SetStun(ftime);
    }

    public void StunToFriendly(float ftime)
    {
        if (SoundMgr.EfcOn)
            ivChar.SetStun(ftime);
    }

    /// <summary>
    /// The area stun needs only the position check; no mark is compared.
    /// </summary>
    public void StunToFriendly(Bounds bounds, float ftime)
    {
        if (bounds.Contains(trfChar.position) == false)
            return;

        ivChar.SetStun(ftime);
    }

    /// <summary>
    /// Pushes the player character with no area or mark check.
    /// </summary>
    public void PushToFriendlyAll(float fvalue)
    {
        ivChar.PushFrame(fvalue);
    }

    public void PushToFriendly(float fvalue, int iDamCnt = -1)
    {
        if (ivChar.GetIsDamaged() == iDamCnt)
            return;

        if (SoundMgr.EfcOn)
            ivChar.PushFrame(fvalue);
    }

    /// <summary>
    /// Pushes the player when it is inside bounds and its mark differs from iDamCnt.
    /// </summary>
    public void PushToFriendly(Bounds bounds, float fvalue, int iDamCnt)
    {
        if (bounds.Contains(trfChar.position) == false)
            return;

        if (ivChar.GetIsDamaged() == iDamCnt)
            return;

        ivChar.PushFrame(fvalue);
    }

    /// <summary>
    /// Passes bivalue and trfpos to SetPull when the character is inside bounds; there is no mark
    /// check.
    /// </summary>
    public void PullToFriendly(Bounds bounds, BigInteger bivalue, Transform trfpos)
    {
        if (bounds.Contains(trfChar.position) == false)
            return;

        ivChar.SetPull(bivalue, trfpos);
    }

    /// <summary>
    /// Slows every battle-available monster, or the enemy character in PvP.
    /// </summary>
    public void DecMovToEnemyAll(float ftime, float fvalue)
    {
        if (battleType == BattleType.Pvp)
        {
            ivCharEnemy.SetDecMove(ftime, fvalue);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() == false)
                continue;

            ivMonsters[i].SetDecMove(ftime, fvalue);
        }
    }

    /// <summary>
    /// Out-of-range indices and unavailable monsters are ignored, and a target whose mark equals
    /// idamCnt is skipped.
    /// </summary>
    public void DecMovToEnemy(int index, float ftime, float fvalue, int idamCnt = -1)
    {
        if (battleType == BattleType.Pvp)
        {
            if (ivCharEnemy.GetIsDamaged() == idamCnt)
                return;

            ivCharEnemy.SetDecMove(ftime, fvalue);
            return;
        }

        if (index < 0 || index >= I_ObjMonCnt)
            return;

        if (ivMonsters[index].IsBattleAvail() == false)
            return;

        if (ivMonsters[index].GetIsDamaged() == idamCnt)
            return;

        ivMonsters[index].SetDecMove(ftime, fvalue);
    }

    /// <summary>
    /// Area slow that uses the same bounds and mark filter as the area hits; the mark is read but
    /// never written.
    /// </summary>
    public void DecMovToEnemy(Bounds bounds, float ftime, float fvalue, int idamCnt = -1)
    {
        if (battleType == BattleType.Pvp)
        {
            if (bounds.Contains(trfCharEnemy.position) == false)
                return;

            if (ivCharEnemy.GetIsDamaged() == idamCnt)
                return;

            if (SoundMgr.EfcOn)
            {
                ivCharEnemy.SetDecMove(ftime, fvalue);
            }

            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() == false)
                continue;

            if (bounds.Contains(trfMonsters[i].position) == false)
                continue;

            if (ivMonsters[i].GetIsDamaged() == idamCnt)
                continue;

            if (SoundMgr.EfcOn)
            {
                ivMonsters[i].SetDecMove(ftime, fvalue);
            }
        }
    }

    /// <summary>
    /// Starts damage over time on every battle-available monster, passing idnum through to each
    /// one.
    /// </summary>
    public void DamageSecToEnemyAll(float ftime, BigInteger biatk, float fcrtdam, int icrtrate, int idnum)
    {
        if (battleType == BattleType.Pvp)
        {
            ivCharEnemy.SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() == false)
                continue;

            ivMonsters[i].SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);
        }
    }

    /// <summary>
    /// Damage over time on one monster by pool index; indices outside the pool and unavailable
    /// monsters are ignored.
    /// </summary>
    public void DamageSecToEnemy(int index, float ftime, BigInteger biatk, float fcrtdam, int icrtrate, int idnum)
    {
        if (battleType == BattleType.Pvp)
        {
            if (SoundMgr.EfcOn)
                ivCharEnemy.SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);

            return;
        }

        if (index < 0 || index >= I_ObjMonCnt)
            return;

        if (ivMonsters[index].IsBattleAvail() == false)
            return;

        if (SoundMgr.EfcOn)
            ivMonsters[index].SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);
    }

    /// <summary>
    /// Area damage over time with the same bounds and mark filter as the area hit, but no mark is
    /// written and the camera does not shake.
    /// </summary>
    public void DamageSecToEnemy(Bounds bounds, float ftime, BigInteger biatk, float fcrtdam, int icrtrate, int idamCnt, int idnum)
    {
        if (battleType == BattleType.Pvp)
        {
            if (bounds.Contains(trfCharEnemy.position) == false)
                return;

            if (ivCharEnemy.GetIsDamaged() == idamCnt)
                return;

            ivCharEnemy.SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() == false)
                continue;

            if (bounds.Contains(trfMonsters[i].position) == false)
                continue;

            if (ivMonsters[i].GetIsDamaged() == idamCnt)
                continue;

            ivMonsters[i].SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);
        }
    }

    /// <summary>
    /// Stuns every battle-available monster, or the enemy character in PvP, with no area check.
    /// </summary>
    public void StunToEnemyAll(float ftime)
    {
        if (battleType == BattleType.Pvp)
        {
            ivCharEnemy.SetStun(ftime);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() == false)
                continue;

            ivMonsters[i].SetStun(ftime);
        }
    }

    /// <summary>
    /// Stuns one monster by pool index; indices outside the pool and unavailable monsters are
    /// ignored.
    /// </summary>
    public void StunToEnemy(int index, float ftime)
    {
        if (battleType == BattleType.Pvp)
        {
            if (SoundMgr.EfcOn)
            {
                ivCharEnemy.SetStun(ftime);
            }
            return;
        }

        if (index < 0 || index >= I_ObjMonCnt)
            return;

        if (ivMonsters[index].IsBattleAvail() == false)
            return;

        if (SoundMgr.EfcOn)
            ivMonsters[index].SetStun(ftime);
    }
}
