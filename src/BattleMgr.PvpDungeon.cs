/*
 * Runs the PvP match flow, dungeon battle-type and timer setup, the stage-fail scroll, dungeon
 * reward handling and the test DPS counters, all on the shared BattleMgr state. Static wrappers
 * reach the instance through curMgr. A PvP match goes PreparePvp, then SStartPvp, then EndPvp,
 * which chains EndPvp2 and EndPvp3 by Invoke, then SExitPvp. Creatures stay paused until StartPvp
 * lifts the pause. During the match, AddPvpDamage feeds the two HP sliders and damage totals that
 * EndPvp2 turns into the result. Dungeon entry sets battleType through SetBattleTypeDungeon, and
 * SetDungeonSetting then reads that type to pick the timer and wave count.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;
using DG.Tweening;
using System.Numerics;
using TMPro;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Sirenix.OdinInspector;

public partial class BattleMgr : SerializedMonoBehaviour
{
    /// <summary>
    /// Static instance that every static wrapper in this class dereferences, so those wrappers need
    /// it assigned before they are called.
    /// </summary>
    private static BattleMgr curMgr = null;    

    /// <summary>
    /// Test-mode damage totals, one slot per 1-based id passed to SSetTotalDamage, so ids 1 to 18
    /// fit.
    /// </summary>
    private BigInteger[] TestDps = new BigInteger[18];

    [SerializeField] Dictionary<int, IVSkill> dicIvSkill = new Dictionary<int, IVSkill>();
    [SerializeField] Dictionary<int, IVSkill> dicIvSkillEnemy = new Dictionary<int, IVSkill>();
    public static int I_InitCos { get; private set; } = 1;
    private int iLoading = 1;
    private int iCosCloth = -1;
    private int iCosWp = -1;
    private int iCosClothEnemy = -1;
    private int iCosWpEnemy = -1;
    private int iCosHairEnemy = -1;
    private int iCosTopEnemy = -1;    
    private int iCosEyeEnemy = -1;
    
    private bool bAutoSkill = true;
    private bool bAutoSkillPrev = true;

    private int iBgId = -1;
    private TorbeLor.eBgEffect bgEffect = TorbeLor.eBgEffect.None;

    /// <summary>
    /// Eight Addressables handles for skeleton data, kept as fields so the loads can be released
    /// later.
    /// </summary>
    private AsyncOperationHandle<SkeletonDataAsset>[] handleSpines = new AsyncOperationHandle<SkeletonDataAsset>[8];

    private int iStageTimeLeft = 90;
    private int iWave = 1;
    private int iTotalWave = 3;
    private int iTalkChar = -1;
    private int iTalkMax = 8;
    private int iUseSkillid = -1;
    private int dropItemPoolCount = 100;
    /// <summary>
    /// One counter per DropItemKind value; the enum has eight members, matching the array length.
    /// </summary>
    private int[] dropItemCount = new int[8];
    private Stack<int> dropChestKey = new Stack<int>();

    private static readonly Vector3 V3_CharOrigin = new Vector3(-0.0f, -2.0f, -12.0f);
    private static readonly Vector3 V3_CharPvp = new Vector3(-10.0f, 0.0f, 0.0f);
    private static readonly Vector3 V3_CharEnemyPvp = new Vector3(10.0f, 0.0f, 0.0f);
    private static readonly Vector3 V3_SummonMin = new Vector3(-20.0f, 6.0f, -40.0f);
    private static readonly Vector3 V3_SummonMax = new Vector3(20.0f, 8.0f, 40.0f);
    private static readonly Vector3 V3_DgSummonMin = new Vector3(-20.0f, 5.0f, -16.0f);
    private static readonly Vector3 V3_DgSummonMax = new Vector3(20.0f, 13.0f, -16.0f);
    /// <summary>
    /// Ten summon offsets: a row of four at y = 0 spaced 3 apart, and rows of three at y = +3 and y
    /// = -3.
    /// </summary>
    private static readonly Vector3[] V3_AddSummons = { new Vector3(-4.5f, 0.0f, 0.0f), new Vector3(-1.5f, 0.0f, 0.0f), new Vector3(1.5f, 0.0f, 0.0f), new Vector3(4.5f, 0.0f, 0.0f),
        new Vector3(-3.0f, 3.0f, 0.0f), new Vector3(0.0f, 3.0f, 0.0f), new Vector3(3.0f, 3.0f, 0.0f),
        new Vector3(-3.0f, -3.0f, 0.0f), new Vector3(0.0f, -3.0f, 0.0f), new Vector3(3.0f, -3.0f, 0.0f) };

    private static readonly Color CLR_DamNormal = new Color(1, 1, 1, 1);
    /// <summary>
    /// Critical damage colour: full red, green 56/255, no blue, opaque.
    /// </summary>
    private static readonly Color CLR_DamCritical = new Color(1, 56/255.0f, 0, 1);
    private static readonly Color CLR_CharDam = new Color(204/255.0f, 204 / 255.0f, 204 / 255.0f, 1);

    /// <summary>
    /// While true, MoveToDir ignores movement input.
    /// </summary>
    public static bool doNotInterupt { get; private set; } = false;

    /// <summary>
    /// Values run 0 to 7 by default, and Pvp is pinned to 9, so 8 is unused.
    /// </summary>
    public enum BattleType : int
    {
        Stage,
        GoldDungeon,
        EnhanceStoneDungeon,
        PetDungeon,
        AwakenStoneDungeon,
        AwakenDungeon,
        GuardianDungeon,
        RelicDungeon,
        Pvp = 9
    }

    public enum DropItemKind : int
    {
        Gold,
        Exp,
        Box,
        ColorFlower,
        MemoryPiece,
        TradeEventCoin,
        RaiseEventCoin,
        RouletteEventCoin
    }

    /// <summary>
    /// Freezes the running stage and sets up both fighters from their specs. Stage sequences and
    /// creatures are paused and skills, summons and rewards are cleared before battleType becomes
    /// Pvp. That order keeps anything left from the stage from running on into the match. The cover
    /// is shown solid black and fades out over one second, but creatures stay paused until
    /// StartPvp.
    /// </summary>
    public void PreparePvp(TorbeLor.dPvpSpec specmy, TorbeLor.dPvpSpec specenemy)
    {        
        seqStartStage.Pause();
        seqDieStage.Pause();
        seqChangeStage.Pause();
        seqChangeArea.Pause();
        CreatureBase.SetBattlePause(true);
        IVCameraController.SSetTrace(false);

        //Clear All Skill
        StopAllSkill(); 
        UnsummonMon();
        NoReward();

        battleType = BattleType.Pvp;

        //PvpTempOnOffAuto true
        OnOffAutoTemp(true);

        //Spec
        specEnemy = specenemy;

        //visible skill        
        SetSkillPresetEnemy();
        SetSkillPreset();

        //Clear Skill Tick
        for (int idx = 0; idx < fSkillTicks.Length; idx++)
        {
            fSkillTicks[idx] = 0.0f;
            fSkillEnemyTicks[idx] = 0.0f;
        }

        //Clear Slider Hp
        sldPvpMyHp.value = 1;
        sldPvpEnemyHp.value = 1;

        iStageTimeLeft = DataHandler.pvpSys.timeout;
        txtPvpTime.text = iStageTimeLeft.ToString();

        SetBg(DataHandler.pvpSys.bgId);
        IVCameraController.SMoveCamera(Vector3.zero);
        ivChar.Summon(V3_CharPvp, true);
        ivCharEnemy.Summon(V3_CharEnemyPvp, false);

        ivChar.SetStatus(specmy.charAtk, specmy.charHp, specmy.criticalPower, specmy.criticalRate, specmy.move, specmy.speed, F_CharRangePvp);
        ivCharEnemy.SetStatus(specenemy.charAtk, specenemy.charHp, specenemy.criticalPower, specenemy.criticalRate, specenemy.move, specenemy.speed, F_CharRangePvp);

        imgBattleCover.color = Color.black;
        imgBattleCover.gameObject.SetActive(true);
        imgBattleCover.DOFade(0, 1.0f);

        SkillFade(false);
    }

    /// <summary>
    /// Second step of the PvP flow, called after PreparePvp. It zeroes the damage totals, shows
    /// both characters, hides the cover and unpauses creatures.
    /// </summary>
    public static void SStartPvp()
    {
        curMgr.StartPvp();
    }

    private void StartPvp()
    {
        biBattleDmg = 0;
        biBattleDmgEnemy = 0;

        ivChar.gameObject.SetActive(true);
        ivCharEnemy.gameObject.SetActive(true);
        imgBattleCover.gameObject.SetActive(false);
        CreatureBase.SetBattlePause(false);
    }

    /// <summary>
    /// First of three timed end steps. It pauses combat and holds CoverCamera, and after one second
    /// it calls EndPvp2. The hold is released by EndPvp3, about 1.3 seconds later.
    /// </summary>
    private void EndPvp()
    {
        CreatureBase.SetBattlePause(true);
        IVCameraController.SSetTrace(false);
        imgBattleCover.gameObject.SetActive(true);
        CoverCamera.Hold();
        GameUIMgr.SClosePopup2Button(350);
        Invoke("EndPvp2", 1.0f);
        SkillFade(false);
        
    }

    /// <summary>
    /// Fades the cover to opaque over 0.3 s and schedules EndPvp3 to run as the fade finishes. It
    /// reports the result from rounded HP percentages, where 1 means the player's percentage is at
    /// least the enemy's and 2 means lower. For example, 0.456 and 0.46 both round to 46, and the
    /// tie goes to 1.
    /// </summary>
    private void EndPvp2()
    {
        imgBattleCover.DOFade(1.0f, 0.3f);
        Invoke("EndPvp3", 0.3f);
        int myRatePercentZero = Mathf.RoundToInt(sldPvpMyHp.value * 100);
        int enemyRatePercentZero = Mathf.RoundToInt(sldPvpEnemyHp.value * 100);
        PvpMgr.SResultPvp(myRatePercentZero >= enemyRatePercentZero ? 1 : 2, myRatePercentZero, enemyRatePercentZero, biBattleDmg, biBattleDmgEnemy);
    }

    /// <summary>
    /// Runs behind the opaque cover: clears skills, summons and every pet, then releases the
    /// CoverCamera hold taken in EndPvp.
    /// </summary>
    private void EndPvp3()
    {
        StopAllSkill();
        UnsummonMon();

        for (int idx = 0; idx < ivPets.Length; idx++)
        {
            ivPets[idx].OffPet();
        }

        CoverCamera.Release();
    }

    public static void SExitPvp()
    {
        curMgr.ExitPvp();
    }

    /// <summary>
    /// Returns from PvP to normal stage play. It restores the enemy costume, hides both fighters,
    /// drops specEnemy, sets battleType back to Stage, restores the hot-time UI and auto setting,
    /// and restarts the stage-start sequence.
    /// </summary>
    private void ExitPvp()
    {
        CreatureBase.SetBattlePause(true);
        IVCameraController.SSetTrace(false);
        StopAllSkill();
        UnsummonMon();
        imgBattleCover.gameObject.SetActive(true);
        imgBattleCover.color = Color.black;
        ResetEnemyCostume();
        ivChar.gameObject.SetActive(false);
        ivCharEnemy.gameObject.SetActive(false);
        specEnemy = null;
        battleType = BattleType.Stage;

        GameUIMgr.SSetActiveHotTime(true);
        ResetAuto();

        curMgr.seqStartStage.Restart();
    }

    #region ChargeBar Slider
    /// <summary>
    /// Ignored outside PvP. Damage dealt to the friendly side counts toward the enemy's total and
    /// updates the player's HP slider, and the reverse holds for the enemy side. flefthp is written
    /// straight to the slider as the remaining HP fraction.
    /// </summary>
    public void AddPvpDamage(bool bfirendly, BigInteger bidmg, float flefthp)
    {
        if (battleType != BattleType.Pvp)
            return;

        if (bfirendly)
        {
            biBattleDmgEnemy += bidmg;
            sldPvpMyHp.value = flefthp;
        }
        else
        {
            biBattleDmg += bidmg;
            sldPvpEnemyHp.value = flefthp;
        }
    }
    #endregion

    #region Test
    /// <summary>
    /// Test mode only: adds damage to the slot for the 1-based id, refreshes which labels are
    /// visible, and shows total divided by elapsed whole seconds. For example, 5000 over timeSec 4
    /// shows 1250. The timeSec check avoids BigInteger division by zero before the first second has
    /// passed.
    /// </summary>
    public static void SSetTotalDamage(BigInteger dam, int id)
    {
        if (SettingMgr.SGetTest())
        {
            curMgr.TestDps[id - 1] += dam;
            activeDps();
            if (curMgr.timeSec != 0)
            {
                curMgr.txtTestDpsDam[id - 1].text = FormatString.BigIntString1(curMgr.TestDps[id - 1] / curMgr.timeSec);
            }
        }
    }

    /// <summary>
    /// Accumulates normal-attack damage and shows its per-second rate while test mode is on. When
    /// test mode is off, it only hides the panel and adds nothing.
    /// </summary>
    public static void SSetNormalDamage(BigInteger dam)
    {
        if (SettingMgr.SGetTest())
        {
            curMgr.txtNormalAttackDpsDam.transform.parent.gameObject.SetActive(true);
            curMgr.TestNormalAttackDps += dam;
            if (curMgr.timeSec != 0)
            {
                curMgr.txtNormalAttackDpsDam.text = FormatString.BigIntString1(curMgr.TestNormalAttackDps / curMgr.timeSec);
            }
        }
        else
        {
            curMgr.txtNormalAttackDpsDam.transform.parent.gameObject.SetActive(false);
        }
    }

    public static void MoveToDir(Vector2 moveVec)
    {
        if (doNotInterupt)
            return;
        curMgr.ivChar.MoveToDir(moveVec);
    }
    #endregion

    /// <summary>
    /// Raises the elapsed-seconds divisor by one per call; the DPS figures above divide by it.
    /// </summary>
    public static void UpdateDpsOneSec()
    {
        curMgr.timeSec++;
    }

    /// <summary>
    /// Zeroes the elapsed time and all damage totals so the next DPS reading starts fresh.
    /// </summary>
    public static void ResetDps()
    {
        curMgr.timeSec = 0;
        for (int i = 0; i < curMgr.TestDps.Length; i++)
        {
            curMgr.TestDps[i] = 0;
        }
        curMgr.TestNormalAttackDps = 0;
    }
    
    /// <summary>
    /// Resets the counters and relabels each slot from the localization key built from "active" and
    /// its 1-based index. It hides every slot until activeDps finds damage in it.
    /// </summary>
    public static void SetDpsSkill()
    {        
        ResetDps();
        for (int i = 0; i < curMgr.TestDps.Length; i++)
        {
            curMgr.txtTestDps[i].text = LocalizationText.GetText(FormatString.CombineAll("active", i + 1));
            curMgr.txtTestDps[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows a slot's label only when its total is nonzero.
    /// </summary>
    public static void activeDps()
    {
        for (int i = 0; i < curMgr.TestDps.Length; i++)
        {
            if (curMgr.TestDps[i] == 0)
                curMgr.txtTestDps[i].gameObject.SetActive(false);
            else
                curMgr.txtTestDps[i].gameObject.SetActive(true);
        }
    }


    public static BattleType GetBattleType()
    {
        return curMgr.battleType;
    }

    public static void SetBattleTypeStage()
    {
        curMgr.battleType = BattleType.Stage;
    }

    /// <summary>
    /// Maps a DungeonMgr.DungeonKind number to the matching BattleType. The hot-time UI is hidden
    /// even when the number matches no case and battleType is left unchanged.
    /// </summary>
    public static void SetBattleTypeDungeon(int num)
    {
        GameUIMgr.SSetActiveHotTime(false);
        switch (num)
        {
            case (int)DungeonMgr.DungeonKind.GoldDG:
                curMgr.battleType = BattleType.GoldDungeon;
                break;
            case (int)DungeonMgr.DungeonKind.EnhanceStoneDG:
                curMgr.battleType = BattleType.EnhanceStoneDungeon;
                break;
            case (int)DungeonMgr.DungeonKind.PetDG:
                curMgr.battleType = BattleType.PetDungeon;
                break;
            case (int)DungeonMgr.DungeonKind.AwakenStoneDG:
                curMgr.battleType = BattleType.AwakenStoneDungeon;
                break;
            case (int)DungeonMgr.DungeonKind.AwakenDG:
                curMgr.battleType = BattleType.AwakenDungeon;
                break;
            case (int)DungeonMgr.DungeonKind.GuardianDG:
                curMgr.battleType = BattleType.GuardianDungeon;
                break;
            case (int)DungeonMgr.DungeonKind.relicDG:
                curMgr.battleType = BattleType.RelicDungeon;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Keeps creatures paused while the dungeon stage is initialised and the exit button is hidden.
    /// It then stops the area and stage sequences so that only the dungeon-area sequence restarts.
    /// </summary>
    public static void DungeonStart(int dungeonLevel)
    {
        CreatureBase.SetBattlePause(true);
        curMgr.InitDungeonStage(dungeonLevel);
        DungeonMgr.OnOffBtnDungeonOut(false);

        curMgr.seqChangeArea.Pause();
        curMgr.seqChangeStage.Pause();
        curMgr.seqDungeonArea.Restart();
    }

    public static void ChangeBattleTypeNormal()
    {
        MissionMgr.SRefreshMission();
        GameUIMgr.SSetActiveHotTime(true);                
        curMgr.battleType = BattleType.Stage;
    }

    #region Stage Fail state
    /// <summary>
    /// Enables the fail canvas at once and loads its Spine animation asynchronously; ALoadExitComp
    /// attaches the animation once loading finishes.
    /// </summary>
    public static void OpenFailScroll()
    {
        curMgr.canvasStageFail.enabled = true;
        Addressables.LoadAssetAsync<SkeletonDataAsset>("effect/game_off/game_off_SkeletonData.asset").Completed += curMgr.ALoadExitComp;
    }

    /// <summary>
    /// Tears down the loaded animation only if one is attached. It shrinks it, clears the data and
    /// state, and releases the stored handle while it is still valid. The canvas is disabled either
    /// way.
    /// </summary>
    public static void CloseFailScroll()
    {
        SkeletonAnimation skanim = curMgr.canvasStageFail.transform.Find("skanim").GetComponent<SkeletonAnimation>();

        if (skanim.skeletonDataAsset != null)
        {
            CoverCamera.Hold();
            skanim.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            skanim.skeletonDataAsset.Clear();
            skanim.ClearState();
            skanim.skeletonDataAsset = null;
            if (curMgr.handleSkAnim.IsValid())
            {
                Addressables.Release(curMgr.handleSkAnim);
            }
            AddressableMgr.SAddUnload();
            CoverCamera.Release();
        }
        curMgr.canvasStageFail.enabled = false;
    }

    /// <summary>
    /// Puts the animation on the fail canvas's sorting layer at order 16 so it draws in that
    /// canvas's layer. It then loops "idle" at 0.8 scale and keeps the handle so CloseFailScroll
    /// can release it.
    /// </summary>
    private void ALoadExitComp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        SkeletonAnimation skanim = canvasStageFail.transform.Find("skanim").GetComponent<SkeletonAnimation>();
        MeshRenderer mr = skanim.GetComponent<MeshRenderer>();
        mr.sortingLayerID = canvasStageFail.sortingLayerID;
        mr.sortingOrder = 16;

        skanim.skeletonDataAsset = obj.Result;
        skanim.Initialize(true);
        skanim.AnimationState.SetAnimation(0, "idle", true);

        skanim.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

        handleSkAnim = obj;
        CoverCamera.Release();
    }
    #endregion

    #region Clear Window
    public static void CloseSuccessWindow()
    {
        curMgr.stageSuccessWindow.SetActive(false);
        curMgr.awakenSuccessWindow.SetActive(false);
    }

    /// <summary>
    /// start true loads both the time limit and the wave count for the current dungeon type; false
    /// resets only the timer. Stage and Pvp match no case and leave both values unchanged.
    /// </summary>
    private void SetDungeonSetting(bool start)
    {
        if (start)
        {
            switch (battleType)
            {
                case BattleType.GoldDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).wave;
                    break;
                case BattleType.EnhanceStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).wave;
                    break;
                case BattleType.PetDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).wave;
                    break;
                case BattleType.AwakenStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).wave;
                    break;
                case BattleType.AwakenDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).wave;
                    break;
                case BattleType.GuardianDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GuardianDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GuardianDG).wave;
                    break;
                case BattleType.RelicDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.relicDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.relicDG).wave;
                    break;
            }
        }
        else
        {
            switch (battleType)
            {
                case BattleType.GoldDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).timeOut;
                    break;
                case BattleType.EnhanceStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).timeOut;
                    break;
                case BattleType.PetDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).timeOut;
                    break;
                case BattleType.AwakenStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).timeOut;
                    break;
                case BattleType.AwakenDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).timeOut;
                    break;
                case BattleType.GuardianDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GuardianDG).timeOut;
                    break;
                case BattleType.RelicDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.relicDG).timeOut;
                    break;
            }
        }
    }

    /// <summary>
    /// Hides every reward slot, then fills slot i from data[i] and hides it again when the count is
    /// zero or less. Slots keep the data index, so a zero reward leaves a gap. data must not hold
    /// more entries than there are slots.
    /// </summary>
    public static void SettingDungeonClearReward(TorbeLor.nReward[] data)
    {
        for (int i = 0; i < curMgr.stageSuccessGoodsItem.Length; i++)
        {
            curMgr.stageSuccessGoodsItem[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < data.Length; i++)
        {
            curMgr.stageSuccessGoodsItem[i].gameObject.SetActive(true);
            curMgr.stageSuccessGoodsItem[i].SetGoods(data[i].rewardType, data[i].rewardId, data[i].rewardCount);
            if (data[i].rewardCount <= 0)
                curMgr.stageSuccessGoodsItem[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Converts each reward one to one into goods, adds them, then shows the success window with
    /// the pickup sound.
    /// </summary>
    public static void GetClearDungeonReward(TorbeLor.nReward[] data)
    {
        TorbeLor.nGoods[] arrSuccessReward = new TorbeLor.nGoods[data.Length];

        for (int i = 0; i < arrSuccessReward.Length; i++)
        {
            arrSuccessReward[i] = new TorbeLor.nGoods();
            arrSuccessReward[i].propertyId = data[i].rewardId;
            arrSuccessReward[i].propertyType = data[i].rewardType;
            arrSuccessReward[i].propertyCount = data[i].rewardCount;
        }

        DataHandler.AddGoods(arrSuccessReward, DataHandler.Goods, true);

        curMgr.stageSuccessWindow.SetActive(true);
        SoundMgr.PlaySfx(SoundName.GetGoods);
    }


    /// <summary>
    /// Grants skip rewards without opening any window.
    /// </summary>
    public static void GetClearDungeonSkipReward(TorbeLor.nReward[] data, int skipCount, float bonus = 1f)
    {
        TorbeLor.nGoods[] arrSuccessReward = new TorbeLor.nGoods[data.Length];

        for (int i = 0; i < arrSuccessReward.Length; i++)
        {
            arrSuccessReward[i] = new TorbeLor.nGoods();
            arrSuccessReward[i].propertyId = data[i].rewardId;
            arrSuccessReward[i].propertyType = data[i].rewardType;
            // Scales each count by (bonus + 1) as a fixed-point factor, divides by RateMaxBi, and
            // only then multiplies by skipCount, all in integer arithmetic. For example, bonus 0.5
            // gives factor 1500000, so count × 1500000 is divided by RateMaxBi before skipCount is
            // applied.
            arrSuccessReward[i].propertyCount = data[i].rewardCount *
                (int)((bonus + 1.0f) * 1000000.0f) /
                TorbeLor.dConst.RateMaxBi * skipCount;
        }

        DataHandler.AddGoods(arrSuccessReward, DataHandler.Goods, true);

        
    }

    public static void AwakenSuccessWindowEnable()
    {
        curMgr.awakenSuccessWindow.SetActive(true);
    }

    public static void SetAwakenRewardNumber(int i)
    {
        curMgr.awakenNumber.text = i.ToString();
    }
    #endregion

    #region Background Scroll
    public void MoveBgScroll(int i)
    {
    }

    /// <summary>
    /// Puts the background sprite back at the world origin.
    /// </summary>
    public void ResetBgScroll()
    {
        srBg.transform.position = new Vector3(0.0f, 0, 0);
    }
    #endregion
}
