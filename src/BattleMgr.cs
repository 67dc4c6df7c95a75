/*
 * Runs the battle scene for normal stages, dungeons and PvP, as one Unity component that Awake
 * stores in the static curMgr. The static methods (SInit, SInitCostume, SInitStage, SLocalize,
 * LevelUpEffectOn) forward to that instance, and all but LevelUpEffectOn do nothing while curMgr
 * is null, so they take effect only after Awake. Callers set things up in steps: SInit stores the
 * cameras and builds objects, SInitCostume loads the player's costume, and InitStage or
 * InitDungeonStage resets the timer and waves. Update then counts the stage clock down once a
 * second and ticks skill cooldowns ten times a second, for the player and for the PvP enemy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.Universal;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;
using Sirenix.OdinInspector;

public partial class BattleMgr : SerializedMonoBehaviour
{
    const int I_MonTypeNormal = 2;
    const int I_MonTypeElite = 2;
    const int I_MonTypeBoss = 1;
    const int I_MonTypeBigBoss = 1;
    const int I_SummonMin = 5;
    const int I_SummonMax = 50;
    const int I_SummonEliteMin = 1;
    const int I_SummonEliteMax = 3;
    const int I_ObjMonCnt = 108;
    const int I_ObjDamCnt = 200;
    const float F_DamNormal = 24.0F;
    const float F_DamCritical = 32.0F;
    const float F_AddYCharHp = 2.5F;
    const float F_AddYNormalHp = 2.2F;
    const float F_AddYEliteHp = 3.5F;
    const float F_AddYBossHp = 5.5F;
    const float F_AddYAwakenStoneBossHp = 7.0F;
    const float F_AddXAwakenStoneBossHp = 5.5F;
    const float F_AddYCharDam = 3.4F;
    const float F_AddYNormalDam = 2.6F;
    const float F_AddYEliteDam = 3.9F;
    const float F_AddYBossDam = 5.9F;
    const float F_AddYCharTalk = 2.0F;
    const float F_CharRange = 6000000.0F;
    const float F_CharRangePvp = 3600000.0F;
    const float F_MonRangeNormal = 2500000.0F;
    const float F_MonRangeElite = 3000000.0F;
    const float F_MonRangeBoss = 3500000.0F;

    [Header("Battle UI")]
    Camera camMain;
    Camera camUI;
    [SerializeField] Transform trfStageInfo;
     
    TextMeshProUGUI txtBattleStage, txtBattleTime;
    Button btnBattleRetry;
    Image imgBattleRetry;
    [SerializeField] Sprite sprBattleRetry;
    [SerializeField] Sprite sprBattleGo;
    [SerializeField] Sprite sprBossElite;   //보스아이콘
    [SerializeField] Sprite sprBoss;        //보스아이콘
    [SerializeField] Sprite sprAuto;
    [SerializeField] Sprite sprAutoOff;
    [SerializeField] TextMeshProUGUI txtRetry;
    Image imgBattleWave;
    Image imgWaveBoss;
    GameObject goWaveBossArrow;
    Image[] imgWaveCapsule;
    GameObject[] goWaveCapsuleArrow;
    [Header("Pvp")]
    [SerializeField] Transform trfPvp;
    TextMeshProUGUI txtPvpTime;
    Slider sldPvpMyHp, sldPvpEnemyHp;

    [Header("Skill")]
    [SerializeField] Transform trfRB;
    ButtonIV[] btnSkillPresets;
    Button[] btnSkills;
    GameObject[] goSkillEmptys;
    Image[] imgSkills;
    Image[] imgSkillBg, imgSkillCovers;
    TextMeshProUGUI[] txtSkills;
    Image imgBtnAuto;
    GameObject goAuto;
    [SerializeField] TextMeshProUGUI[] txtTestDps, txtTestDpsDam;
    [SerializeField] TextMeshProUGUI txtNormalAttackDpsDam;
    BigInteger TestNormalAttackDps;

    int timeSec;    // Battle Time

    [Header("Battle Obj")]
    [SerializeField] Canvas canvasUI;
    Image imgBattleCover;
    HpBar hpBarChar, hpBarCharEnemy;
    RectTransform trfHpBars;
    [SerializeField] GameObject prfHpEnemy; // HP Bar Prefab
    HpBar[] hpBarEnemies;

    RectTransform trfDamages;       // Damage Obj Root
    RectTransform trfCharDamages;   // Damage Obj Root (Char)
    [SerializeField] GameObject prfDmgTxt;
    GameObject[] goDmgTxts;
    RectTransform[] trfDmgTxts;
    TextMeshProUGUI[] txtDmgTxts;
    DOTweenAnimation[] dtaDmgTxts;
    [SerializeField] GameObject prfCharDmgTxt;
    GameObject[] goCharDmgTxts;
    RectTransform[] trfCharDmgTxts;
    TextMeshProUGUI[] txtCharDmgTxts;
    DOTweenAnimation[] dtaCharDmgTxts;

    RectTransform trfTxts;          // Talk&Notice Obj Root
    TalkBox talkBox;

    int iLayerBg;
    int iLayerChar;
    int iLayerEffect;

    [Header("Battle Scene")]
    [SerializeField] SpriteRenderer srBg;
    [SerializeField] BoxCollider colBg;
    [SerializeField] SpriteRenderer srSkillFade;  // Skill Effect Activated Fade
    GameObject goBgEffect;

    [Header("Battle Scene Friendly")]
    [SerializeField] Transform trfFriendlies;
    [SerializeField] IVCharacter ivChar;
    Transform trfChar;
    [SerializeField] IVPet[] ivPets;
    [SerializeField] IVGuardian ivGuardian;
    [SerializeField] Light2D lightGlobal, lightChar;
    [SerializeField] IVSummon[] ivsummons;

    [Header("Battle Scene Enemy Char")]
    [SerializeField] IVCharacter ivCharEnemy;
    Transform trfCharEnemy;
    [SerializeField] IVPet[] ivPetsEnemy;
    [SerializeField] IVGuardian ivGuardianEnemy;
    [SerializeField] IVSummon[] ivsummonsEnemy;

    [Header("Battle Scene Enemy")]
    [SerializeField] Transform trfEnemies;
    [SerializeField] GameObject prfEnemy;  // Monster Prefab
    GameObject[] goMonsters;
    Transform[] trfMonsters;
    IVMonster[] ivMonsters;

    [Header("Battle Sound")]
    [SerializeField] AudioSource asSummon;
    [SerializeField] AudioSource asUnsummon;
    [SerializeField] AudioSource asNormalAttack;

    [Header("Battle Scene Effect")]
    [SerializeField] Transform trfEffects;
    [SerializeField] ParticleSystem ptcLvUpChar;
    Transform trfLvUpChar;
    [SerializeField] ParticleSystem[] ptcGoldDrops;
    Transform[] trfGoldDrops;
    TweenerCore<Vector3, Vector3, VectorOptions>[] twcGoldDropMoves;
    TweenerCore<Vector3, Vector3, VectorOptions>[] twcGoldDropScales;

    /// <summary>
    /// Time accumulators for Update: fTick drives the 0.1 second steps and fTickSec the one second
    /// steps. Both are reduced by subtraction, so leftover frame time carries into the next step.
    /// </summary>
    float fTick, fTickSec;

    // Battle Costume
    Texture2D tx2dCloth, tx2dClothEnemy;

    /// <summary>
    /// Parallel arrays indexed by skill preset slot. A negative id in iSkillIds means the slot is
    /// empty, and fSkillTicks holds the cooldown seconds left, which Update lowers by 0.1 per step.
    /// </summary>
    int[] iSkillIds = new int[DataHandler.I_SkillPresetCnt];
    float[] fSkillTimes = new float[DataHandler.I_SkillPresetCnt];
    float[] fSkillTicks = new float[DataHandler.I_SkillPresetCnt];
    Dictionary<int, int> dicSkillIndex = new Dictionary<int, int>();

    IVSkill curSkill;

    /// <summary>
    /// Cooldown seconds for the PvP enemy's slots, matched by index to specEnemy.skillPreset and
    /// lowered only while battleType is Pvp.
    /// </summary>
    float[] fSkillEnemyTicks = new float[DataHandler.I_SkillPresetCnt];
    Dictionary<int, int> dicSkillEnemyIndex = new Dictionary<int, int>();

    // BG
    AsyncOperationHandle<Sprite> handleBg;

    // Battle State
    bool bRetry, bClear;
    bool bChangeArea;

    // Monster Data
    int iMonsterCount;
    float[] fMonSpeedN, fMonSpeedE, fMonSpeedB;
    int[] iMonGroupN, iMonGroupE, iMonGroupB;
    BigInteger biMonAtk, biMonHp;

    // Sequences
    Sequence seqStartStage, seqDieStage, seqChangeStage, seqChangeArea, seqDungeonArea, seqDungeonStageArea;
    int iFadeCnt;
    bool BgAndCameraChange = false;

    BattleType battleType;
    TorbeLor.dPvpSpec specEnemy;
    BigInteger biBattleDmg, biBattleDmgEnemy;

    [SerializeField] LevelUpEffect levelUpEffect;
    [SerializeField] SkeletonAnimation bossIncoming;

    [SerializeField] Transform trfDropItem;
    [SerializeField] DropItemObject prfDropItem;
    DropItemObject[] dropItemPool;
    int dropItemPoolCountNow = 0;

    [Header("Success & Fail")]
    [SerializeField] GameObject stageSuccessWindow;
    GoodsItem[] stageSuccessGoodsItem;
    [SerializeField] GameObject awakenSuccessWindow;
    TextMeshProUGUI awakenNumber;

    [SerializeField] Canvas canvasStageFail;
    GameObject groupButtonFailed;
    TextMeshProUGUI[] txtLevelUpKind, txtLevelUpGo;
    TextMeshProUGUI txtJellySad, txtFailed, txtClose;

    [SerializeField] GameObject[] canvasStageUnlock;
    TextMeshProUGUI[] txtUnlockTitle, txtUnlockExplain, txtBtnOk, txtBtnGo;
    DOTweenAnimation[] dotUnlock;
    [SerializeField] Sprite[] sprUnlockContent;

    /// <summary>
    /// Reset to 0 each time a dungeon stage starts.
    /// </summary>
    int bgShitf=0;

    [HideInInspector] public bool bOnSkillEffect = false;
    [HideInInspector] public bool bOnDamageText = false;

    Vector3 summonPos;
    int waveMonCount;
    int shim;

    bool doNotUnlockCheck;
    int goToContent;

    int tradeEventMaxRate, tradeEventRandomRate, tradeEventItemCount;
    int raiseEventMaxRate, raiseEventRandomRate, raiseEventItemCount;
    int rouletteEventMaxRate, rouletteEventRandomRate, rouletteEventItemCount;

    TorbeLor.nStageRequest stageData;
    bool isUnlockCheck;
    AsyncOperationHandle<SkeletonDataAsset> handleSkAnim;

    public static void LevelUpEffectOn()
    {
        curMgr.levelUpEffect.ShowLevelUp(2f);
    }

    void Update()
    {
        // While the battle is paused, neither accumulator grows, so the stage clock and all
        // cooldowns freeze.
        if (CreatureBase.GetBattlePause()) return;
        
        // Time Check
        fTick += Time.deltaTime;
        fTickSec += Time.deltaTime;

        // On any frame that is not paused, pressing K calls SetBgCol.
        if (Input.GetKeyDown(KeyCode.K))
        {
            SetBgCol();
        }

        // State Update ( 1 sec )
        if (fTickSec >= 1)
        {
            // Only one second is taken per frame. After a 2.3 second hitch, fTickSec drops to 1.3
            // here and to 0.3 on the next frame, so a second is never skipped.
            fTickSec -= 1;
            // Each drop of the stage clock runs the end check for the current mode: EndPvp in PvP,
            // FailTimeOut otherwise.
            iStageTimeLeft -= 1;
            
            // Pvp
            if (battleType == BattleType.Pvp)
            {
                // PvP shows the raw seconds count. Other modes format it with
                // FormatString.TextTimeSec.
                txtPvpTime.text = $"{iStageTimeLeft}";

                if (iStageTimeLeft <= 0) { EndPvp(); }
            }
            else
            {
                txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
                if (iStageTimeLeft <= 0) { FailTimeOut(); } // 시간 경과 실패
            }
        }

        // 10 fps Update
        if (fTick >= 0.1f)
        {
            // Continuous Update
            fTick -= 0.1f;

#region skill
            // Skill Gauge Update
            for (int i = 0; i < fSkillTicks.Length; i++)
            {
                // A slot ticks only while it holds a skill and its cooldown has not gone below
                // zero. From 0.05 the cooldown drops to -0.05, AddSkillAvail is called once, and
                // the slot stops ticking until something sets its cooldown again. If bAutoSkill is
                // off at that moment, the skill is not queued here at all.
                if(iSkillIds[i] >= 0 && fSkillTicks[i] >= 0)
                {
                    fSkillTicks[i] -= 0.1f;
                    // The skill button is redrawn on every step while the cooldown runs, not only
                    // when it ends.
                    SetSkillUi(i);
                    if(fSkillTicks[i] <= 0 && bAutoSkill)
                    {
                        ivChar.AddSkillAvail(iSkillIds[i]);
                    }
                }
            }
            
            if (battleType == BattleType.Pvp)
            {
                // The PvP enemy ticks the same way as the player but does not check bAutoSkill, so
                // a ready skill is always queued. No UI is refreshed for the enemy.
                for (int i = 0; i < fSkillEnemyTicks.Length; i++)
                {
                    if (specEnemy.skillPreset[i] >= 0 && fSkillEnemyTicks[i] >= 0)
                    {
                        fSkillEnemyTicks[i] -= 0.1f;
                        if (fSkillEnemyTicks[i] <= 0)
                            ivCharEnemy.AddSkillAvail(specEnemy.skillPreset[i]);
                    }
                }
            }
#endregion
        }
    }
    
    private void Awake()
    {
        // Every static entry point reaches the scene through this reference, so it must be set
        // before any of them are called.
        curMgr = this;
    }

    public static void SLocalize()
    {
        if (curMgr != null) curMgr.Localize();
    }
    /// <summary>
    /// Fills labels by fixed index, so txtLevelUpKind needs at least 4 entries, txtLevelUpGo at
    /// least 5 and canvasStageUnlock at least 7, in the order the texts below assume.
    /// </summary>
    void Localize()
    {
        txtLevelUpKind[0].text = $"{LocalizationText.GetText("recommand_grow")}";
        txtLevelUpKind[1].text = $"{LocalizationText.GetText("bag_weapon")} {LocalizationText.GetText("all_enhance")}";
        txtLevelUpKind[2].text = $"{LocalizationText.GetText("skill_title")} {LocalizationText.GetText("all_enhance")}";
        txtLevelUpKind[3].text = $"{LocalizationText.GetText("pet_title")} {LocalizationText.GetText("all_enhance")}";
        for (var i = 0; i < 5; i++)
        {
            txtLevelUpGo[i].text = $"{LocalizationText.GetText("shortcut")}";
        }

        txtJellySad.text = $"{LocalizationText.GetText("stage_fail_jelly_dialogue")}";
        txtFailed.text = $"{LocalizationText.GetText("fail_recommand")}";
        txtClose.text = $"{LocalizationText.GetText("click_to_close")}";
        SetDpsSkill();
        SetRetry();
        // bRetry is reloaded from the saved stageRepeat flag on every localize call.
        bRetry = DataHandler.PlayData.stageRepeat;

        // The unlock text arrays are rebuilt on each call by looking up children by name. Every
        // unlock canvas needs children named txtTitle and txtExplain, plus btnOk and btnGo each
        // with a child txt, or the lookup fails.
        txtUnlockTitle = new TextMeshProUGUI[canvasStageUnlock.Length];
        txtUnlockExplain = new TextMeshProUGUI[canvasStageUnlock.Length];
        txtBtnOk = new TextMeshProUGUI[canvasStageUnlock.Length];
        txtBtnGo = new TextMeshProUGUI[canvasStageUnlock.Length];
        dotUnlock = new DOTweenAnimation[canvasStageUnlock.Length];
        for (var i = 0; i < canvasStageUnlock.Length; i++)
        {
            txtUnlockTitle[i] = canvasStageUnlock[i].transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
            txtUnlockExplain[i] = canvasStageUnlock[i].transform.Find("txtExplain").GetComponent<TextMeshProUGUI>();
            txtBtnOk[i] = canvasStageUnlock[i].transform.Find("btnOk").transform.Find("txt")
                .GetComponent<TextMeshProUGUI>();
            txtBtnGo[i] = canvasStageUnlock[i].transform.Find("btnGo").transform.Find("txt")
                .GetComponent<TextMeshProUGUI>();
            dotUnlock[i] = canvasStageUnlock[i].GetComponent<DOTweenAnimation>();

            txtBtnOk[i].text = $"{LocalizationText.GetText("all_confirm")}";
            txtBtnGo[i].text = $"{LocalizationText.GetText("mission_go")}";

        }
        txtUnlockTitle[0].text = $"{LocalizationText.GetText("unlock_gold_dg")}";
        txtUnlockExplain[0].text = $"{LocalizationText.GetText("unlock_gold_explain")}";
        txtUnlockTitle[1].text = $"{LocalizationText.GetText("unlock_enhancestone_dg")}";
        txtUnlockExplain[1].text = $"{LocalizationText.GetText("unlock_enhancestone_explain")}";
        txtUnlockTitle[2].text = $"{LocalizationText.GetText("unlock_pet_dg")}";
        txtUnlockExplain[2].text = $"{LocalizationText.GetText("unlock_pet_explain")}";
        txtUnlockTitle[3].text = $"{LocalizationText.GetText("unlock_awakenstone_dg")}";
        txtUnlockExplain[3].text = $"{LocalizationText.GetText("unlock_awakenstone_explain")}";
        txtUnlockTitle[4].text = $"{LocalizationText.GetText("unlock_awaken_dg")}";
        txtUnlockExplain[4].text = $"{LocalizationText.GetText("unlock_awaken_explain")}";
        txtUnlockTitle[5].text = $"{LocalizationText.GetText("unlock_acc")}";
        txtUnlockExplain[5].text = $"{LocalizationText.GetText("unlock_acc_explain")}";
        txtUnlockTitle[6].text = $"{LocalizationText.GetText("unlock_treasure")}";
        txtUnlockExplain[6].text = $"{LocalizationText.GetText("unlock_treasure_explain")}";
    }

    public static void SInit(Camera cammain, Camera camui)
    {
        if (curMgr != null)
        {
            // Camera tracing is turned off and both cameras are stored before InitObject runs. The
            // player's skin is set up last, from ivChar's skeleton.
            IVCameraController.SSetTrace(false);
            curMgr.camMain = cammain;
            curMgr.camUI = camui;
            curMgr.InitObject();
            CustomizeMgr.SInitSkin(curMgr.ivChar.GetSkeleton()); // Local Character Customizing
        }
    }
    public static void SInitCostume()
    {
        if(curMgr != null)
            curMgr.StartCoroutine("InitCostume");
    }
    /// <summary>
    /// Applies the saved costume to the player in steps split across frames. It first puts the same
    /// weapon and outfit on the enemy character and sets the player's colors. It then raises
    /// I_InitCos once per asset and starts the weapon and cloth loads with completion callbacks,
    /// and waits. After that it sets the cloth texture, reapplies the colors, releases the enemy's
    /// assets and hides both characters.
    /// </summary>
    private IEnumerator InitCostume() //캐릭터 coustume적용
    {
        SetEnemyCostume(DataHandler.PlayCostume.weaponId, DataHandler.PlayCostume.outfitId, 1, 1, 1); //적
        ivChar.InitColor();
        ivChar.SetHairColor(DataHandler.GetColor(DataHandler.PlayCostume.hairColor));
        ivChar.SetTopColor(DataHandler.GetColor(DataHandler.PlayCostume.topColor));
        ivChar.SetEyeColor(DataHandler.GetColor(DataHandler.PlayCostume.eyeColor));

        #region Weapon
        I_InitCos++;
        iCosWp = DataHandler.PlayCostume.weaponId;
        AddressableMgr.LoadWeaponSpine(iCosWp, ALoadWeaponComp);
        AddressableMgr.LoadWeaponAdd(iCosWp);
        #endregion

        #region Top
        I_InitCos++;
        iCosCloth = DataHandler.PlayCostume.outfitId;
        AddressableMgr.LoadClothSpine(iCosCloth, ALoadClothComp);
        AddressableMgr.LoadClothAdd(iCosCloth);
        #endregion

        // I_InitCos goes up by two above, so starting from 0 the loop waits until it falls back to
        // 1. The final decrement then brings it back to the starting value.
        while (I_InitCos > 1)
        {
            yield return null;
        }
        yield return null;
        // InitColor and the hair, top and eye colors are applied again after the cloth texture, in
        // the same order as before loading.
        ivChar.SetCostume(tx2dCloth);
        ivChar.InitColor();
        ivChar.SetHairColor(DataHandler.GetColor(DataHandler.PlayCostume.hairColor));
        ivChar.SetTopColor(DataHandler.GetColor(DataHandler.PlayCostume.topColor));
        ivChar.SetEyeColor(DataHandler.GetColor(DataHandler.PlayCostume.eyeColor));

        yield return null;
        // The enemy's costume assets are released, and their ids are set to -1 so that later code
        // does not treat them as loaded.
        AddressableMgr.ReleaseClothSpine(iCosClothEnemy);
        AddressableMgr.ReleaseWeaponSpine(iCosWpEnemy);
        iCosClothEnemy = -1;
        iCosWpEnemy = -1;

        yield return null;
        // Both characters are left inactive once the costume is ready. Showing them is left to
        // later battle setup.
        ivChar.gameObject.SetActive(false);
        ivCharEnemy.gameObject.SetActive(false);
        yield return null;
        I_InitCos--;
    }

    // Battle Start
    // Input Skill IDs, levels
    public static void SInitStage()
    {
        if (curMgr != null)
        {
            curMgr.InitStage();
        }
    }
    void InitStage() //일반스테이지 입장
    {
        // A normal stage always starts with the full stageTimeout from DataHandler.Const, and the
        // label is refreshed at once rather than on the first Update second.
        iStageTimeLeft = DataHandler.Const.stageTimeout;
        txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);

        iWave = 1;
        // The wave count is computed before SetWaveCapsule, which builds the wave indicator from
        // that total.
        iTotalWave = GetWaveTotal();
        SetWaveCapsule(iTotalWave);
        
        // Item drop chances are computed before the area and wave are set up for the current
        // stage.
        GetStageItemGetPercent(); //스테이지 획득 재화 확률 계산
        
        SetStageAreaWave(DataHandler.PlayData.curStage, iWave);
        SetRetry();
        // The integer overload of Random.Range excludes its upper bound. With iTalkMax 8,
        // iTalkChar becomes a value from 3 to 7.
        iTalkChar = Random.Range(3, iTalkMax);

        // The start sequence plays last, after the timer, waves and retry state are all set.
        seqStartStage.Play(); // StartSequence
    }
    
    void InitDungeonStage(int dungeonLevel)//dungeon스테이지 입장
    {
        // iStageTimeLeft and iTotalWave are not assigned in this method. The time label and wave
        // capsules use the values they hold after SetDungeonSetting(true).
        SetDungeonSetting(true);
        txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
        // Unlike InitStage, a dungeon entry reloads the skill preset and resets all cooldowns
        // before the first wave.
        SetSkillPreset();
        ResetSkillCooltime();

        iWave = 1;
        // bgShitf and shim go back to 0 on every dungeon entry, and iWave starts at 1 before
        // SetDungeonWave builds the first wave for the given level.
        bgShitf = 0;
        shim = 0;
        SetWaveCapsule(iTotalWave);
        SetDungeonWave(dungeonLevel, iWave);
        SetRetry();
    }
}
