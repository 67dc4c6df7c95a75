/*
 * Sets up the battle's scene references, pools and tables once, then runs stage and dungeon flow
 * through paused DOTween sequences that cover the screen, rebuild the stage or dungeon under the
 * cover and uncover it again. Wave setup loads each monster's Spine art into a fixed slot and
 * summons monsters from a pool of inactive objects, scaling hp and attack for elites and bosses.
 * Skills are tracked per preset slot as a cooldown tick counting down from a cooldown time, and
 * the dark skill overlay is kept as a counter. The target, heal, stun, push and pull helpers share
 * one rule: the friendly side aims at monsters, or at the pvp enemy character at index 0, while
 * the enemy side aims only at the character at index 0. Most members read arrays and sequences
 * that InitObject creates, so InitObject must run first; only LateUpdate checks for that.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using DG.Tweening;
using TMPro;
using Spine;
using Spine.Unity;
using Sirenix.OdinInspector;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public partial class BattleMgr : SerializedMonoBehaviour
{
    /// <summary>
    /// The cover fades in or out over half a second in every sequence.
    /// </summary>
    const float F_FadeTime = 0.5F;
    /// <summary>
    /// The pause after a clear, before the cover starts to fade in.
    /// </summary>
    const float F_ClearWait = 2.0F;
    /// <summary>
    /// The pause after a death, and at the end of a dungeon, before the cover fades in.
    /// </summary>
    const float F_DieWait = 1.5F;
    /// <summary>
    /// A damage text is hidden by LateUpdate once it has been active this many seconds.
    /// </summary>
    const float F_DmgTxtTime = 1.0F;
    /// <summary>
    /// The floor for any cooldown, also used when a skill id has no table row.
    /// </summary>
    const float F_SkillCoolMin = 0.5F;
    /// <summary>
    /// Elites get 5× the area's hp and 2× its attack, and bosses get 20× hp and 3× attack, as
    /// SummonWave multiplies them.
    /// </summary>
    const int I_RateEliteHp = 5;
    const int I_RateEliteAtk = 2;
    const int I_RateBossHp = 20;
    const int I_RateBossAtk = 3;
    /// <summary>
    /// Size factor for elites and bosses. SummonGroup also multiplies the group offsets by it, so
    /// bigger monsters stand farther apart.
    /// </summary>
    const float F_ScaleElite = 1.3F;
    const float F_ScaleBoss = 1.8F;
    /// <summary>
    /// The chance, out of 1000000, that a stage drops an event coin while that event runs: 500000
    /// is one stage in two, and 100000 is one in ten.
    /// </summary>
    const int I_TradeEventRate = 500000;
    const int I_RaiseEventRate = 100000;
    const int I_RouletteEventRate = 100000;

    /// <summary>
    /// Follow offsets from the owner. Pets past the fourth reuse them through i % 4, so pet 5
    /// stands where pet 1 does.
    /// </summary>
    private static readonly Vector3[] V3_PetFollows = { new Vector3(2.0f, 1.5f, 0.0f), new Vector3(2.0f, -1.5f, 0.0f),
        new Vector3(3.5f, 0.8f, 0.0f), new Vector3(3.5f, -0.8f, 0.0f) };
    /// <summary>
    /// Passed waves are drawn at full color, and waves still to come are dimmed to 40%.
    /// </summary>
    private static readonly Color CLR_WaveOn = new Color(1, 1, 1, 1);
    private static readonly Color CLR_WaveOff = new Color(0.4f, 0.4f, 0.4f, 1);

    // Master tables the battle reads
    TorbeLor.dMonster[] tblMonsters;
    TorbeLor.dBg[] tblBgs;
    TorbeLor.dSkillActive[] tblSkillActives;

    /// <summary>
    /// For each Spine slot, the monster id whose art its handle holds, or -1 for none. It skips
    /// reloads of the same art and lets stale load completions be ignored.
    /// </summary>
    int[] iMonSpineIds;
    /// <summary>
    /// Seconds each pooled damage text has been shown, index-paired with goDmgTxts and
    /// goCharDmgTxts.
    /// </summary>
    float[] fDmgTxtTimes, fCharDmgTxtTimes;
    /// <summary>
    /// Holds the default handle while the background has no effect, so IsValid tells whether there
    /// is one to release.
    /// </summary>
    AsyncOperationHandle<GameObject> handleBgEffect;

    #region Init
    void InitObject()
    {
        // The tables are read once here. All later lookups search them linearly by id.
        tblMonsters = TorbeLor.dMonster.LocalDatas();
        tblBgs = TorbeLor.dBg.LocalBg();
        tblSkillActives = TorbeLor.dSkillActive.LocalDatas();

        // Stage Info
        txtBattleStage = trfStageInfo.Find("txtStage").GetComponent<TextMeshProUGUI>();
        txtBattleTime = trfStageInfo.Find("txtTime").GetComponent<TextMeshProUGUI>();
        btnBattleRetry = trfStageInfo.Find("btnRetry").GetComponent<Button>();
        imgBattleRetry = btnBattleRetry.GetComponent<Image>();
        Transform trfwave = trfStageInfo.Find("wave");
        imgBattleWave = trfwave.GetComponent<Image>();
        Transform trfcapsules = trfwave.Find("capsules");
        // The number of wave capsules comes from the hierarchy, not from data, and each capsule
        // child must have an "arrow" child.
        imgWaveCapsule = new Image[trfcapsules.childCount];
        goWaveCapsuleArrow = new GameObject[trfcapsules.childCount];
        for (int i = 0; i < imgWaveCapsule.Length; i++)
        {
            imgWaveCapsule[i] = trfcapsules.GetChild(i).GetComponent<Image>();
            goWaveCapsuleArrow[i] = trfcapsules.GetChild(i).Find("arrow").gameObject;
        }
        imgWaveBoss = trfwave.Find("boss").GetComponent<Image>();
        goWaveBossArrow = imgWaveBoss.transform.Find("arrow").gameObject;

        // Pvp
        txtPvpTime = trfPvp.Find("txtTime").GetComponent<TextMeshProUGUI>();
        sldPvpMyHp = trfPvp.Find("sldMyHp").GetComponent<Slider>();
        sldPvpEnemyHp = trfPvp.Find("sldEnemyHp").GetComponent<Slider>();

        // Skill
        btnSkillPresets = trfRB.Find("presets").GetComponentsInChildren<ButtonIV>(true);
        Transform trfskills = trfRB.Find("skills");
        btnSkills = new Button[DataHandler.I_SkillPresetCnt];
        goSkillEmptys = new GameObject[DataHandler.I_SkillPresetCnt];
        imgSkills = new Image[DataHandler.I_SkillPresetCnt];
        imgSkillCovers = new Image[DataHandler.I_SkillPresetCnt];
        txtSkills = new TextMeshProUGUI[DataHandler.I_SkillPresetCnt];
        for (int i = 0; i < DataHandler.I_SkillPresetCnt; i++)
        {
            Transform trfskill = trfskills.GetChild(i);
            btnSkills[i] = trfskill.GetComponent<Button>();
            imgSkills[i] = trfskill.Find("icon").GetComponent<Image>();
            imgSkillCovers[i] = trfskill.Find("cover").GetComponent<Image>();
            txtSkills[i] = trfskill.Find("txt").GetComponent<TextMeshProUGUI>();
            goSkillEmptys[i] = trfskill.Find("empty").gameObject;
            // -1 marks a slot as empty and its tick as idle until SetSkillPreset fills it.
            iSkillIds[i] = -1;
            fSkillTicks[i] = -1f;
        }
        Transform trfauto = trfRB.Find("btnAuto");
        imgBtnAuto = trfauto.GetComponent<Image>();
        goAuto = trfauto.Find("auto").gameObject;
        // Must come after imgBtnAuto and goAuto are found just above.
        SetAutoUi();

        // Battle UI
        Transform trfui = canvasUI.transform;
        imgBattleCover = trfui.Find("cover").GetComponent<Image>();
        // The battle starts behind an opaque cover, which seqStartStage later fades out.
        imgBattleCover.color = Color.black;
        imgBattleCover.gameObject.SetActive(true);

        trfHpBars = trfui.Find("hpBars").GetComponent<RectTransform>();
        hpBarChar = trfHpBars.Find("hpChar").GetComponent<HpBar>();
        hpBarChar.Init(camMain, camUI, trfHpBars);
        hpBarCharEnemy = trfHpBars.Find("hpCharEnemy").GetComponent<HpBar>();
        hpBarCharEnemy.Init(camMain, camUI, trfHpBars);
        // There is one hp bar per pooled monster, and bar i is handed to monster i below, so both
        // arrays share indexes.
        hpBarEnemies = new HpBar[I_ObjMonCnt];
        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            hpBarEnemies[i] = Instantiate(prfHpEnemy, trfHpBars).GetComponent<HpBar>();
            hpBarEnemies[i].Init(camMain, camUI, trfHpBars);
        }

        trfDamages = trfui.Find("damages").GetComponent<RectTransform>();
        trfCharDamages = trfui.Find("charDamages").GetComponent<RectTransform>();
        // Two pools of hidden damage texts, one for monsters and one for the character. They are
        // shown elsewhere and hidden by LateUpdate after F_DmgTxtTime.
        goDmgTxts = new GameObject[I_ObjDamCnt];
        trfDmgTxts = new RectTransform[I_ObjDamCnt];
        txtDmgTxts = new TextMeshProUGUI[I_ObjDamCnt];
        dtaDmgTxts = new DOTweenAnimation[I_ObjDamCnt];
        fDmgTxtTimes = new float[I_ObjDamCnt];
        goCharDmgTxts = new GameObject[I_ObjDamCnt];
        trfCharDmgTxts = new RectTransform[I_ObjDamCnt];
        txtCharDmgTxts = new TextMeshProUGUI[I_ObjDamCnt];
        dtaCharDmgTxts = new DOTweenAnimation[I_ObjDamCnt];
        fCharDmgTxtTimes = new float[I_ObjDamCnt];
        for (int i = 0; i < I_ObjDamCnt; i++)
        {
            goDmgTxts[i] = Instantiate(prfDmgTxt, trfDamages);
            trfDmgTxts[i] = goDmgTxts[i].GetComponent<RectTransform>();
            txtDmgTxts[i] = goDmgTxts[i].GetComponent<TextMeshProUGUI>();
            dtaDmgTxts[i] = goDmgTxts[i].GetComponent<DOTweenAnimation>();
            goDmgTxts[i].SetActive(false);

            goCharDmgTxts[i] = Instantiate(prfCharDmgTxt, trfCharDamages);
            trfCharDmgTxts[i] = goCharDmgTxts[i].GetComponent<RectTransform>();
            txtCharDmgTxts[i] = goCharDmgTxts[i].GetComponent<TextMeshProUGUI>();
            dtaCharDmgTxts[i] = goCharDmgTxts[i].GetComponent<DOTweenAnimation>();
            goCharDmgTxts[i].SetActive(false);
        }

        trfTxts = trfui.Find("txts").GetComponent<RectTransform>();
        talkBox = trfTxts.Find("talkBox").GetComponent<TalkBox>();
        talkBox.Init(camMain, camUI, trfTxts);

        // Friendly & Enemy Char
        trfChar = ivChar.transform;
        trfCharEnemy = ivCharEnemy.transform;
        ivChar.Init(this, CreatureBase.eCreatureClass.character, hpBarChar, new Vector2(0.0f, F_AddYCharHp));
        ivCharEnemy.Init(this, CreatureBase.eCreatureClass.charEnemy, hpBarCharEnemy, new Vector2(0.0f, F_AddYCharHp));
        for (int i = 0; i < ivPets.Length; i++)
            ivPets[i].Init(this, true, ivChar, V3_PetFollows[i % V3_PetFollows.Length]);
        for (int i = 0; i < ivPetsEnemy.Length; i++)
            ivPetsEnemy[i].Init(this, false, ivCharEnemy, V3_PetFollows[i % V3_PetFollows.Length]);
        ivGuardian.Init(this, true, ivChar);
        ivGuardianEnemy.Init(this, false, ivCharEnemy);
        InitSummons(ivsummons);
        InitSummons(ivsummonsEnemy);

        foreach (KeyValuePair<int, IVSkill> kv in dicIvSkill)
        {
            // Each skill object takes its id from its dictionary key and stays hidden until it is
            // played.
            kv.Value.Init(this);
            kv.Value.idNumber = kv.Key;
            kv.Value.gameObject.SetActive(false);
        }
        foreach (KeyValuePair<int, IVSkill> kv in dicIvSkillEnemy)
        {
            kv.Value.Init(this);
            kv.Value.idNumber = kv.Key;
            kv.Value.gameObject.SetActive(false);
        }

        // Monsters
        goMonsters = new GameObject[I_ObjMonCnt];
        trfMonsters = new Transform[I_ObjMonCnt];
        ivMonsters = new IVMonster[I_ObjMonCnt];
        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            goMonsters[i] = Instantiate(prfEnemy, trfEnemies);
            trfMonsters[i] = goMonsters[i].transform;
            ivMonsters[i] = goMonsters[i].GetComponent<IVMonster>();
            ivMonsters[i].Init(this, i, hpBarEnemies[i]);
        }
        iMonSpineIds = new int[handleSpines.Length];
        // -1 means no art loaded yet, so the first LoadMonSpine for each slot always loads.
        for (int i = 0; i < iMonSpineIds.Length; i++)
            iMonSpineIds[i] = -1;

        // The boss warning hides itself when its animation completes.
        bossIncoming.AnimationState.Complete += ABossIncomingComp;
        bossIncoming.gameObject.SetActive(false);

        // Drop Items
        dropItemPool = new DropItemObject[dropItemPoolCount];
        for (int i = 0; i < dropItemPoolCount; i++)
        {
            dropItemPool[i] = Instantiate(prfDropItem, trfDropItem);
            dropItemPool[i].gameObject.SetActive(false);
        }

        // Success & Fail
        stageSuccessGoodsItem = stageSuccessWindow.GetComponentsInChildren<GoodsItem>(true);
        stageSuccessWindow.SetActive(false);
        awakenNumber = awakenSuccessWindow.transform.Find("txtNumber").GetComponent<TextMeshProUGUI>();
        awakenSuccessWindow.SetActive(false);

        Transform trffail = canvasStageFail.transform;
        groupButtonFailed = trffail.Find("groupButtonFailed").gameObject;
        int ifail = groupButtonFailed.transform.childCount;
        txtLevelUpKind = new TextMeshProUGUI[ifail];
        txtLevelUpGo = new TextMeshProUGUI[ifail];
        for (int i = 0; i < ifail; i++)
        {
            Transform trfitem = groupButtonFailed.transform.GetChild(i);
            txtLevelUpKind[i] = trfitem.Find("txtKind").GetComponent<TextMeshProUGUI>();
            txtLevelUpGo[i] = trfitem.Find("btnGo").Find("txt").GetComponent<TextMeshProUGUI>();
        }
        txtJellySad = trffail.Find("txtJellySad").GetComponent<TextMeshProUGUI>();
        txtFailed = trffail.Find("txtFailed").GetComponent<TextMeshProUGUI>();
        txtClose = trffail.Find("txtClose").GetComponent<TextMeshProUGUI>();
        // The fail screen is hidden by disabling its Canvas, not its GameObject.
        canvasStageFail.enabled = false;

        srSkillFade.enabled = false;

        Localize();
        // Runs last because the sequences fade imgBattleCover, which must already be found.
        InitSequence();
    }

    // Summons play through their animation's end: blank art raises none of their events
    void InitSummons(IVSummon[] summons)
    {
        for (int i = 0; i < summons.Length; i++)
        {
            IVSummon summon = summons[i];
            summon.SetInit(this);
            // The handler captures the loop's local summon, so each summon's completion reaches
            // its own object rather than the last one in the array.
            summon.GetComponent<SkeletonAnimation>().AnimationState.Complete += (TrackEntry entry) => ASummonAnimComp(summon, entry);
            summon.gameObject.SetActive(false);
        }
    }

    void ASummonAnimComp(IVSummon summon, TrackEntry entry)
    {
        // Animation names not listed here are ignored. Both attack animations deal their damage
        // when they complete, before the state check.
        switch (entry.Animation.Name)
        {
            case "warp_in":
                summon.CheckWarp_inState();
                break;
            case "attack":
            case "attack2":
                summon.AttackDamage();
                summon.CheckAttackState();
                break;
            case "damage":
                summon.CheckDamageState();
                break;
            case "ceremony":
                summon.CheckCeremonyState();
                break;
            case "warp_out":
                summon.CheckWarp_outState();
                break;
        }
    }

    void ABossIncomingComp(TrackEntry entry)
    {
        bossIncoming.gameObject.SetActive(false);
    }

    // start -> fight; clear -> next stage or area; death or timeout -> retry; dungeon in and out
    void InitSequence()
    {
        // SetAutoKill(false) keeps each sequence alive so that Restart can replay it, and Pause
        // stops it from playing when it is built. Here the stage is set up under the black cover,
        // the cover fades out, and then the fight begins.
        seqStartStage = DOTween.Sequence().SetAutoKill(false)
            .AppendCallback(StartStage)
            .Append(imgBattleCover.DOFade(0.0f, F_FadeTime))
            .AppendCallback(StartBattle);
        seqStartStage.Pause();

        // After a clear: a 2 s wait, then a transparent cover fades in over 0.5 s, and NextStage
        // restarts seqStartStage behind it.
        seqChangeStage = DOTween.Sequence().SetAutoKill(false)
            .AppendInterval(F_ClearWait)
            .AppendCallback(CoverOn)
            .Append(imgBattleCover.DOFade(1.0f, F_FadeTime))
            .AppendCallback(NextStage);
        seqChangeStage.Pause();

        // Same timing as seqChangeStage, but it ends in NextArea, which can also leave a dungeon.
        seqChangeArea = DOTween.Sequence().SetAutoKill(false)
            .AppendInterval(F_ClearWait)
            .AppendCallback(CoverOn)
            .Append(imgBattleCover.DOFade(1.0f, F_FadeTime))
            .AppendCallback(NextArea);
        seqChangeArea.Pause();

        // After a death: a 1.5 s wait, a 0.5 s fade in, then RetryStage.
        seqDieStage = DOTween.Sequence().SetAutoKill(false)
            .AppendInterval(F_DieWait)
            .AppendCallback(CoverOn)
            .Append(imgBattleCover.DOFade(1.0f, F_FadeTime))
            .AppendCallback(RetryStage);
        seqDieStage.Pause();

        // Entering a dungeon has no wait: cover in, build the dungeon under the cover, cover out,
        // then start its fight.
        seqDungeonArea = DOTween.Sequence().SetAutoKill(false)
            .AppendCallback(CoverOn)
            .Append(imgBattleCover.DOFade(1.0f, F_FadeTime))
            .AppendCallback(StartDungeon)
            .Append(imgBattleCover.DOFade(0.0f, F_FadeTime))
            .AppendCallback(StartBattleDungeon);
        seqDungeonArea.Pause();

        // Leaving a dungeon after a fail: the death wait, then NextArea returns to normal battle.
        seqDungeonStageArea = DOTween.Sequence().SetAutoKill(false)
            .AppendInterval(F_DieWait)
            .AppendCallback(CoverOn)
            .Append(imgBattleCover.DOFade(1.0f, F_FadeTime))
            .AppendCallback(NextArea);
        seqDungeonStageArea.Pause();
    }

    void CoverOn()
    {
        // Pauses the fight and freezes the camera before the cover appears. Alpha starts at 0 so
        // that the DOFade(1) after it fades the cover in.
        doNotInterupt = true;
        CreatureBase.SetBattlePause(true);
        IVCameraController.SSetTrace(false);
        imgBattleCover.color = new Color(0, 0, 0, 0);
        imgBattleCover.gameObject.SetActive(true);
    }

    void StartStage()
    {
        doNotInterupt = true;
        CreatureBase.SetBattlePause(true);
        IVCameraController.SSetTrace(false);
        // Opaque at once, because seqStartStage can also start from the cover fading out after
        // InitObject.
        imgBattleCover.color = Color.black;
        imgBattleCover.gameObject.SetActive(true);
        CloseSuccessWindow();
        // a stage pays gold and exp: the cells a dungeon reward changed show those two again
        for (int i = 0; i < stageSuccessGoodsItem.Length; i++)
            stageSuccessGoodsItem[i].gameObject.SetActive(i < 2);
        UnsummonMon();
        bClear = false;
        // True only when playing past the highest cleared stage. NextStage and NextArea read it
        // after the clear to run the unlock check.
        isUnlockCheck = DataHandler.PlayData.curStage > DataHandler.PlayData.clearStage;

        InitStage();
        SetSkillPreset();
        SetBg(DataHandler.GetArea(DataHandler.PlayData.curStage).bgId);
        ivChar.Summon(V3_CharOrigin, true);
        // The character's stats are read fresh from BuffMgr at each stage start, so buff changes
        // take effect from the next stage.
        ivChar.SetStatus(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(),
            BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange);
        // Pets and guardian are placed after the character, because they follow it.
        SummonAssists();
        IVCameraController.SMoveCamera(V3_CharOrigin);
        // Monsters come after the camera move, once the character stands at its origin.
        SummonMonStage();
        ShowTalkBox();
    }

    void StartBattle()
    {
        // Uncovers the screen, resumes creatures and the camera, and allows interruptions again.
        // With auto on, skills that became ready during the pause are queued at once.
        imgBattleCover.gameObject.SetActive(false);
        CreatureBase.SetBattlePause(false);
        IVCameraController.SSetTrace(true);
        doNotInterupt = false;
        if (bAutoSkill)
            QueueReadySkills();
    }

    void NextStage()
    {
        // Only runs when this stage was new, which isUnlockCheck recorded at its start.
        if (isUnlockCheck)
            ContentUnlockCheck(DataHandler.PlayData.clearStage);
        seqStartStage.Restart();
    }

    // from the last stage of an area, or back from a dungeon
    void NextArea()
    {
        // Any battle type but Stage means a dungeon is ending, so normal battle returns and the
        // dungeon exit button hides.
        if (battleType != BattleType.Stage)
        {
            ChangeBattleTypeNormal();
            DungeonMgr.OnOffBtnDungeonOut(false);
        }
        else if (isUnlockCheck)
        {
            ContentUnlockCheck(DataHandler.PlayData.clearStage);
        }
        seqStartStage.Restart();
    }

    void RetryStage()
    {
        NoReward();
        bRetry = true;
        // A death switches the stage to repeat mode, so the player stays on this stage until they
        // press the retry button again.
        DataHandler.PlayData.stageRepeat = true;
        OpenFailScroll();
        seqStartStage.Restart();
    }

    void StartDungeon()
    {
        UnsummonMon();
        NoRewardRepeatDungeon();
        CloseSuccessWindow();
        bClear = false;

        SetBg(DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind()).bgId);
        ivChar.Summon(V3_CharOrigin, true);
        ivChar.SetStatus(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(),
            BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange);
        SummonAssists();
        IVCameraController.SMoveCamera(V3_CharOrigin);
        SummonMonDungeon();
        // Random.Range with ints leaves out the upper bound, so the talk line is one of 3 to
        // iTalkMax − 1.
        iTalkChar = Random.Range(3, iTalkMax);
        ShowTalkBox();
    }

    void StartBattleDungeon()
    {
        StartBattle();
        // The dungeon exit button shows only once the dungeon fight has begun.
        DungeonMgr.OnOffBtnDungeonOut(true);
    }
    #endregion

    #region Wave
    int GetWaveTotal()
    {
        return DataHandler.GetArea(DataHandler.PlayData.curStage).wave;
    }

    void SetWaveCapsule(int itotal)
    {
        for (int i = 0; i < imgWaveCapsule.Length; i++)
            imgWaveCapsule[i].gameObject.SetActive(i < itotal - 1);

        // Stage battles show the boss icon, and every other battle type shows the elite boss icon.
        imgWaveBoss.sprite = battleType == BattleType.Stage ? sprBoss : sprBossElite;
    }

    void SetWaveUi(int iwave)
    {
        for (int i = 0; i < imgWaveCapsule.Length; i++)
        {
            // iwave counts from 1. With 5 waves at wave 3, capsules 0 to 2 are lit, the arrow is
            // on capsule 2, the boss is dimmed and the bar fills (3 − 1) / (5 − 1) = 0.5.
            imgWaveCapsule[i].color = i < iwave ? CLR_WaveOn : CLR_WaveOff;
            goWaveCapsuleArrow[i].SetActive(i == iwave - 1 && iwave < iTotalWave);
        }
        imgWaveBoss.color = iwave >= iTotalWave ? CLR_WaveOn : CLR_WaveOff;
        goWaveBossArrow.SetActive(iwave >= iTotalWave);
        // A single-wave battle shows a full bar instead of dividing by zero.
        imgBattleWave.fillAmount = iTotalWave > 1 ? (float)(iwave - 1) / (iTotalWave - 1) : 1.0f;
    }

    // the stage's monsters (read at its first wave) and the stage/wave display
    void SetStageAreaWave(int istage, int iwave)
    {
        // Monster data and art are loaded only at the first wave. Later waves reuse them.
        if (iwave <= 1)
        {
            TorbeLor.dArea area = DataHandler.GetArea(istage);
            SetMonsterData(area.monsterNormal, area.monsterEpic, area.monsterBoss, area.atk, area.hp);
        }

        // The stage number packs area and stage as area × 100 + stage, so 305 shows "3-5".
        txtBattleStage.text = FormatString.StringFormat("{0}-{1}", istage / 100, istage % 100);
        SetWaveUi(iwave);
    }

    // the dungeon level's monsters, hp growing by hpInc each wave
    void SetDungeonWave(int ilevel, int iwave)
    {
        TorbeLor.dDungeonInfo info = DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind());
        // The level is clamped into the table: level 0 uses the first row, and levels past the end
        // use the last.
        TorbeLor.nDiffs diff = info.diffs[Mathf.Clamp(ilevel - 1, 0, info.diffs.Length - 1)];
        // hpInc is in millionths per wave. With monHp 1000 and hpInc 100000, wave 3 gets 1000 ×
        // 1200000 / 1000000 = 1200 hp.
        BigInteger bihp = diff.monHp * (1000000 + (BigInteger)diff.hpInc * (iwave - 1)) / 1000000;
        SetMonsterData(info.monsterNormal, info.monsterEpic, info.monsterBoss, diff.monAtk, bihp);

        txtBattleStage.text = FormatString.StringFormat("{0} {1}",
            LocalizationText.GetText(FormatString.CombineAll("dungeon_name_", (int)DungeonMgr.GetDungeonKind())), ilevel);
        SetWaveUi(iwave);
    }

    void SetMonsterData(int[] inormals, int[] ielites, int[] ibosses, BigInteger biatk, BigInteger bihp)
    {
        biMonAtk = biatk;
        biMonHp = bihp;

        // Each list is cut to its slot cap, so extra ids in the table are never summoned.
        int inormal = Math.Min(inormals.Length, I_MonTypeNormal);
        int ielite = Math.Min(ielites.Length, I_MonTypeElite);
        int iboss = Math.Min(ibosses.Length, I_MonTypeBoss + I_MonTypeBigBoss);
        fMonSpeedN = new float[inormal];
        iMonGroupN = new int[inormal];
        fMonSpeedE = new float[ielite];
        iMonGroupE = new int[ielite];
        fMonSpeedB = new float[iboss];
        iMonGroupB = new int[iboss];

        for (int i = 0; i < inormal; i++)
        {
            TorbeLor.dMonster mon = GetMonster(inormals[i]);
            fMonSpeedN[i] = mon.speed;
            iMonGroupN[i] = mon.group;
            // Spine slots are laid out as normals from 0, then elites after the normal cap, then
            // bosses after both caps. Elite i thus always uses slot I_MonTypeNormal + i.
            LoadMonSpine(i, mon);
        }
        for (int i = 0; i < ielite; i++)
        {
            TorbeLor.dMonster mon = GetMonster(ielites[i]);
            fMonSpeedE[i] = mon.speed;
            iMonGroupE[i] = mon.group;
            LoadMonSpine(I_MonTypeNormal + i, mon);
        }
        for (int i = 0; i < iboss; i++)
        {
            TorbeLor.dMonster mon = GetMonster(ibosses[i]);
            fMonSpeedB[i] = mon.speed;
            iMonGroupB[i] = mon.group;
            LoadMonSpine(I_MonTypeNormal + I_MonTypeElite + i, mon);
        }
    }

    TorbeLor.dMonster GetMonster(int imonid)
    {
        for (int i = 0; i < tblMonsters.Length; i++)
        {
            if (tblMonsters[i].id == imonid)
                return tblMonsters[i];
        }
        // An unknown id falls back to the first row instead of failing.
        return tblMonsters[0];
    }

    void LoadMonSpine(int islot, TorbeLor.dMonster mon)
    {
        // When the slot already holds this monster's art, the handle is kept and nothing reloads.
        if (iMonSpineIds[islot] == mon.id && handleSpines[islot].IsValid())
            return;

        // The old art is released before the new load, so each slot holds at most one handle.
        if (handleSpines[islot].IsValid())
            Addressables.Release(handleSpines[islot]);

        int imonid = mon.id;
        iMonSpineIds[islot] = imonid;
        handleSpines[islot] = Addressables.LoadAssetAsync<SkeletonDataAsset>(FormatString.StringFormat(AddressableMgr.PathMon, mon.path));
        // The closure captures copies of the slot and id, which the completion checks against the
        // slot's current id.
        handleSpines[islot].Completed += (AsyncOperationHandle<SkeletonDataAsset> obj) => ALoadMonSpineComp(islot, imonid, obj);
    }

    void ALoadMonSpineComp(int islot, int imonid, AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        // When the slot was given another monster while this load ran, the finished art is stale
        // and is dropped.
        if (iMonSpineIds[islot] != imonid)
            return;

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            // Monsters summoned into this slot before the art arrived receive their skeleton here.
            if (ivMonsters[i].IsBattleAvail() && ivMonsters[i].GetSpineSlot() == islot)
                ivMonsters[i].SetSkeleton(obj.Result);
        }
    }

    void SummonMonStage()
    {
        TorbeLor.dArea area = DataHandler.GetArea(DataHandler.PlayData.curStage);
        SummonWave(area.monsterNormal, area.monsterEpic, area.monsterBoss, V3_SummonMin, V3_SummonMax);
    }

    void SummonMonDungeon()
    {
        TorbeLor.dDungeonInfo info = DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind());
        SummonWave(info.monsterNormal, info.monsterEpic, info.monsterBoss, V3_DgSummonMin, V3_DgSummonMax);
    }

    // last wave: the boss; the one before: elites; the others: normal monsters, more each wave
    void SummonWave(int[] inormals, int[] ielites, int[] ibosses, Vector3 v3min, Vector3 v3max)
    {
        // Reset here, then raised once for each monster SummonGroup actually places.
        iMonsterCount = 0;

        // At the last wave bosses come when there are any, and at the second-to-last wave elites
        // come when there are any. Otherwise normal monsters come, so a last wave with no boss ids
        // summons normals.
        if (iWave >= iTotalWave && fMonSpeedB.Length > 0)
        {
            // Only the awaken-stone dungeon shifts the boss hp bar sideways and uses its own
            // height.
            float fhpx = battleType == BattleType.AwakenStoneDungeon ? F_AddXAwakenStoneBossHp : 0.0f;
            float fhpy = battleType == BattleType.AwakenStoneDungeon ? F_AddYAwakenStoneBossHp : F_AddYBossHp;
            SummonGroup(fMonSpeedB, iMonGroupB, I_MonTypeNormal + I_MonTypeElite, CreatureBase.eCreatureClass.boss, I_MonTypeBoss,
                biMonAtk * I_RateBossAtk, biMonHp * I_RateBossHp, F_MonRangeBoss, F_ScaleBoss, new Vector2(fhpx, fhpy), v3min, v3max);

            bossIncoming.gameObject.SetActive(true);
            bossIncoming.AnimationState.SetAnimation(0, "animation", false);
            iTalkChar = 2;
            ShowTalkBox();
        }
        else if (iWave == iTotalWave - 1 && fMonSpeedE.Length > 0)
        {
            // The int Random.Range leaves out its upper bound, hence the +1, so the elite count
            // can reach I_SummonEliteMax.
            SummonGroup(fMonSpeedE, iMonGroupE, I_MonTypeNormal, CreatureBase.eCreatureClass.elite, Random.Range(I_SummonEliteMin, I_SummonEliteMax + 1),
                biMonAtk * I_RateEliteAtk, biMonHp * I_RateEliteHp, F_MonRangeElite, F_ScaleElite, new Vector2(0.0f, F_AddYEliteHp), v3min, v3max);
        }
        else
        {
            // Normal monsters grow by I_SummonMin per wave and are capped at I_SummonMax. Were
            // these 3 and 10, wave 2 would bring 6 and wave 4 would bring 10.
            int icount = Mathf.Clamp(I_SummonMin * iWave, I_SummonMin, I_SummonMax);
            SummonGroup(fMonSpeedN, iMonGroupN, 0, CreatureBase.eCreatureClass.monster, icount,
                biMonAtk, biMonHp, F_MonRangeNormal, 1.0f, new Vector2(0.0f, F_AddYNormalHp), v3min, v3max);
        }

        if (SoundMgr.EfcOn)
            asSummon.Play();
    }

    void SummonGroup(float[] fspeeds, int[] igroups, int islotbase, CreatureBase.eCreatureClass cls, int icount,
        BigInteger biatk, BigInteger bihp, float frange, float fscale, Vector2 v2hpadd, Vector3 v3min, Vector3 v3max)
    {
        // A list with no monster types summons nothing, which also avoids Random.Range over an
        // empty range.
        if (fspeeds.Length == 0)
            return;

        int isummoned = 0;
        while (isummoned < icount)
        {
            // Each group picks one type and one random center. Its size is the type's group value
            // clamped to 1 through the number of offsets, so a group of 0 still places one
            // monster.
            int itype = Random.Range(0, fspeeds.Length);
            summonPos = new Vector3(Random.Range(v3min.x, v3max.x), Random.Range(v3min.y, v3max.y), 0.0f);
            int igroup = Mathf.Clamp(igroups[itype], 1, V3_AddSummons.Length);

            for (int g = 0; g < igroup && isummoned < icount; g++)
            {
                int index = GetFreeMonster();
                // When the pool runs out, summoning stops early, and iMonsterCount holds only the
                // monsters actually placed.
                if (index < 0)
                    return;

                int islot = islotbase + itype;
                // The range is given in millionths, so 1500000 becomes 1.5. Group members stand at
                // the center plus an offset scaled by the monster's size.
                ivMonsters[index].Summon(cls, islot, handleSpines[islot].Result, summonPos + V3_AddSummons[g] * fscale,
                    biatk, bihp, fspeeds[itype], frange / 1000000.0f, fscale, v2hpadd);
                iMonsterCount++;
                isummoned++;
            }
        }
    }

    int GetFreeMonster()
    {
        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            // Any pooled monster whose GameObject is inactive is free.
            if (goMonsters[i].activeSelf == false)
                return i;
        }
        return -1;
    }

    void UnsummonMon()
    {
        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (goMonsters[i].activeSelf)
                ivMonsters[i].Unsummon();
        }
        iMonsterCount = 0;
        // The boss warning is hidden too, in case a stage ends while it plays.
        bossIncoming.gameObject.SetActive(false);
    }

    // boxes and event coins this stage can drop
    void GetStageItemGetPercent()
    {
        TorbeLor.dArea area = DataHandler.GetArea(DataHandler.PlayData.curStage);

        // The drop plan is rebuilt from scratch for each stage: chest ids go on a stack, with
        // counts per drop kind.
        dropChestKey.Clear();
        for (int i = 0; i < dropItemCount.Length; i++)
            dropItemCount[i] = 0;

        AddStageBox(area.normalBox, area.normalBoxCnt, BuffMgr.Instance.GetChestDropRate());
        AddStageBox(area.gearBox, area.gearBoxCnt, BuffMgr.Instance.GetChestDropRate());
        AddStageBox(area.accBox, area.accBoxCnt, BuffMgr.Instance.GetChestDropRate());
        AddStageBox(area.petBox, area.petBoxCnt, BuffMgr.Instance.GetPetBoxDropRate());

        // An event with id 0 is not running, so its rate is 0 and it never drops. While it runs,
        // the roll against 500000 out of 1000000 gives one coin half the time.
        tradeEventMaxRate = DataHandler.GetSysEventTrade().id != 0 ? I_TradeEventRate : 0;
        tradeEventRandomRate = Random.Range(0, 1000000);
        tradeEventItemCount = tradeEventRandomRate < tradeEventMaxRate ? 1 : 0;
        dropItemCount[(int)DropItemKind.TradeEventCoin] = tradeEventItemCount;

        raiseEventMaxRate = DataHandler.GetSysEventRaise().id != 0 ? I_RaiseEventRate : 0;
        raiseEventRandomRate = Random.Range(0, 1000000);
        raiseEventItemCount = raiseEventRandomRate < raiseEventMaxRate ? 1 : 0;
        dropItemCount[(int)DropItemKind.RaiseEventCoin] = raiseEventItemCount;

        rouletteEventMaxRate = DataHandler.GetSysEventRoulette().id != 0 ? I_RouletteEventRate : 0;
        rouletteEventRandomRate = Random.Range(0, 1000000);
        rouletteEventItemCount = rouletteEventRandomRate < rouletteEventMaxRate ? 1 : 0;
        dropItemCount[(int)DropItemKind.RouletteEventCoin] = rouletteEventItemCount;
    }

    // icount boxes, one more with the bonus rate
    void AddStageBox(int ibox, int icount, long lbonusrate)
    {
        // An area with a box id of 0 or less drops none of that box.
        if (ibox <= 0)
            return;

        // The bonus rate is in millionths: 250000 adds one more box a quarter of the time.
        if (Random.Range(0, 1000000) < lbonusrate)
            icount++;

        for (int i = 0; i < icount; i++)
        {
            dropChestKey.Push(ibox);
            dropItemCount[(int)DropItemKind.Box]++;
        }
    }
    #endregion

    #region Fail & Retry
    void FailTimeOut()
    {
        // A timeout after the stage is cleared, or in pvp, changes nothing.
        if (bClear || battleType == BattleType.Pvp)
            return;

        CreatureBase.SetBattlePause(true);
        iTalkChar = 1;
        ShowTalkBox();
        FailStage();
    }

    // the character fell
    public void DieChar()
    {
        if (battleType == BattleType.Pvp)
        {
            EndPvp();
            return;
        }

        if (bClear)
            return;

        CreatureBase.SetBattlePause(true);
        iTalkChar = 1;
        ShowTalkBox();
        FailStage();
    }

    void FailStage()
    {
        doNotInterupt = true;
        // Running skills and their summons stop before the fail sequence covers the screen.
        StopAllSkill();
        // A stage fail retries through seqDieStage. Any other battle type reports the fail to
        // DungeonMgr and returns to the stage.
        if (battleType == BattleType.Stage)
        {
            seqDieStage.Restart();
            return;
        }

        DungeonMgr.GetSuccessOrFail(false);
        seqDungeonStageArea.Restart();
    }

    void SetRetry()
    {
        // While bRetry is set, the button shows the "go" sprite and text, and otherwise the
        // "retry" ones.
        imgBattleRetry.sprite = bRetry ? sprBattleGo : sprBattleRetry;
        txtRetry.text = LocalizationText.GetText(bRetry ? "battle_go" : "battle_retry");
    }

    // the retry button: stay on this stage, or go on after the next clear
    public void ClickRetry()
    {
        bRetry = !bRetry;
        // The choice is saved in play data, so RetryStage and the next clear both see it.
        DataHandler.PlayData.stageRepeat = bRetry;
        SetRetry();
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    #endregion

    #region Skill
    TorbeLor.dSkillActive GetSkillActive(int iskillid)
    {
        for (int i = 0; i < tblSkillActives.Length; i++)
        {
            if (tblSkillActives[i].id == iskillid)
                return tblSkillActives[i];
        }
        // Null for an unknown id, which callers treat as no table data.
        return null;
    }

    float GetSkillCoolTime(int iskillid, bool bfriendly)
    {
        TorbeLor.dSkillActive skill = GetSkillActive(iskillid);
        if (skill == null)
            return F_SkillCoolMin;

        float fcool = skill.coolTime;
        if (bfriendly)
            fcool = fcool * (1.0f - BuffMgr.Instance.GetSkillCooldownReduce() / 1000000.0f);
        return Math.Max(fcool, F_SkillCoolMin);
    }

    public static void SResetSkillPreset()
    {
        // Static entry for other managers. It does nothing while no battle manager is current.
        if (curMgr != null)
        {
            curMgr.SetSkillPreset();
            curMgr.ResetSkillCooltime();
        }
    }

    void SetSkillPreset()
    {
        int[] ipreset = DataHandler.PlayData.skillPresets[DataHandler.PlayData.usePreset];
        dicSkillIndex.Clear();

        for (int i = 0; i < DataHandler.I_SkillPresetCnt; i++)
        {
            // A preset row shorter than the slot count leaves the remaining slots empty (-1).
            iSkillIds[i] = i < ipreset.Length ? ipreset[i] : -1;
            if (iSkillIds[i] >= 0)
            {
                // Maps skill id to slot, so UseSkill can restart the right slot's cooldown.
                dicSkillIndex[iSkillIds[i]] = i;
                fSkillTimes[i] = GetSkillCoolTime(iSkillIds[i], true);
                // A running cooldown carries over when presets are re-applied. Only an idle slot
                // (-1) becomes ready (0).
                if (fSkillTicks[i] < 0)
                    fSkillTicks[i] = 0.0f;
                imgSkills[i].sprite = AddressableMgr.GetSkillActiveIcon(iSkillIds[i]);
                imgSkills[i].enabled = true;
                goSkillEmptys[i].SetActive(false);
            }
            else
            {
                fSkillTimes[i] = 0.0f;
                fSkillTicks[i] = -1.0f;
                imgSkills[i].enabled = false;
                goSkillEmptys[i].SetActive(true);
            }
            SetSkillUi(i);
        }

        for (int i = 0; i < btnSkillPresets.Length; i++)
            btnSkillPresets[i].interactable = i != DataHandler.PlayData.usePreset;
    }

    void SetSkillPresetEnemy()
    {
        dicSkillEnemyIndex.Clear();
        for (int i = 0; i < specEnemy.skillPreset.Length && i < DataHandler.I_SkillPresetCnt; i++)
        {
            // Negative entries in the enemy preset are empty slots and get no index.
            if (specEnemy.skillPreset[i] >= 0)
                dicSkillEnemyIndex[specEnemy.skillPreset[i]] = i;
        }
    }

    void ResetSkillCooltime()
    {
        for (int i = 0; i < DataHandler.I_SkillPresetCnt; i++)
        {
            fSkillTicks[i] = iSkillIds[i] >= 0 ? 0.0f : -1.0f;
            SetSkillUi(i);
        }
    }

    void SetSkillUi(int index)
    {
        if (iSkillIds[index] < 0)
        {
            imgSkillCovers[index].fillAmount = 0.0f;
            txtSkills[index].text = "";
            btnSkills[index].interactable = false;
            return;
        }

        bool bready = fSkillTicks[index] <= 0.0f;
        // A slot is ready at a tick of 0 or less. Otherwise the cover shows tick / time, so 3 s
        // left of 8 s gives 0.375, and the text rounds up, so 2.1 s shows "3".
        imgSkillCovers[index].fillAmount = bready || fSkillTimes[index] <= 0.0f ? 0.0f : fSkillTicks[index] / fSkillTimes[index];
        txtSkills[index].text = bready ? "" : Mathf.CeilToInt(fSkillTicks[index]).ToString();
        btnSkills[index].interactable = bready;
    }

    // a skill button
    public void ClickSkill(int index)
    {
        if (index < 0 || index >= DataHandler.I_SkillPresetCnt || iSkillIds[index] < 0)
            return;

        // A cooling skill, or any skill while the battle is paused, is ignored.
        if (fSkillTicks[index] > 0.0f || CreatureBase.GetBattlePause())
            return;

        // The button only queues the skill on the character. The cooldown starts when UseSkill
        // actually plays it.
        ivChar.AddSkillAvail(iSkillIds[index]);
    }

    // a skill preset button
    public void ClickSkillPreset(int ipreset)
    {
        // Out-of-range presets and the preset already in use are ignored. A real switch also makes
        // every filled slot ready at once.
        if (ipreset < 0 || ipreset >= DataHandler.PlayData.skillPresets.Length || ipreset == DataHandler.PlayData.usePreset)
            return;

        DataHandler.PlayData.usePreset = ipreset;
        SetSkillPreset();
        ResetSkillCooltime();
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    // the auto button
    public void ClickAuto()
    {
        bAutoSkill = !bAutoSkill;
        // The saved value follows the player's choice, so ResetAuto after a temporary change
        // restores it.
        bAutoSkillPrev = bAutoSkill;
        SetAutoUi();

        if (bAutoSkill)
            QueueReadySkills();
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    // skills whose cooldown ran out while nobody could use them
    void QueueReadySkills()
    {
        for (int i = 0; i < DataHandler.I_SkillPresetCnt; i++)
        {
            if (iSkillIds[i] >= 0 && fSkillTicks[i] <= 0.0f)
                ivChar.AddSkillAvail(iSkillIds[i]);
        }
    }

    void SetAutoUi()
    {
        imgBtnAuto.sprite = bAutoSkill ? sprAuto : sprAutoOff;
        goAuto.SetActive(bAutoSkill);
    }

    void OnOffAutoTemp(bool bon)
    {
        // Saves the player's setting before forcing auto on or off. ResetAuto brings the saved
        // value back.
        bAutoSkillPrev = bAutoSkill;
        bAutoSkill = bon;
        SetAutoUi();
    }

    void ResetAuto()
    {
        bAutoSkill = bAutoSkillPrev;
        SetAutoUi();
    }

    // plays the skill from its caster at the nearest target; false while it cannot play yet
    public bool UseSkill(bool bfriendly, int iskillid, BigInteger biatk, float fcrtdam, int icrtrate, bool bright)
    {
        Transform trfuse = bfriendly ? trfChar : trfCharEnemy;
        int itarget = GetTargetIndex(bfriendly, trfuse);
        // With no live target the skill is not used, and false lets the caller try again later.
        if (itarget < 0)
            return false;

        Dictionary<int, IVSkill> dicskill = bfriendly ? dicIvSkill : dicIvSkillEnemy;
        IVSkill skill;
        // An id with no skill object skips the play, yet it still counts as used and starts its
        // cooldown below.
        if (dicskill.TryGetValue(iskillid, out skill))
        {
            // A skill object still playing cannot start again, and its cooldown is not touched.
            if (skill.IsPlaying())
                return false;

            TorbeLor.dSkillActive tbl = GetSkillActive(iskillid);
            BigInteger bidmg = biatk;
            if (tbl != null)
            {
                int ilv = Math.Max(tbl.level, 1);
                // The level is at least 1, and rates are in millionths. Attack 1000 with atkValue
                // 1500000, atkValueInc 100000 and level 3 gives 1000 × 1700000 / 1000000 = 1700.
                bidmg = biatk * (tbl.atkValue + tbl.atkValueInc * (ilv - 1)) / 1000000;
                if (tbl.debuffTime > 0f)
                    skill.SetDebuff(tbl.debuffValue + tbl.debuffValueInc * (ilv - 1), tbl.debuffTime);
            }
            if (bfriendly)
                bidmg = bidmg * (BigInteger)BuffMgr.Instance.GetSkillDamage() / 1000000;

            skill.StartSkill(bfriendly, fcrtdam, icrtrate, bidmg, trfuse, GetTarget(bfriendly, itarget).transform, itarget, bright);
            if (bfriendly)
            {
                // Only friendly skills are remembered as the current skill. StopAllSkill clears
                // it.
                curSkill = skill;
                iUseSkillid = iskillid;
            }
        }

        int index;
        if (bfriendly)
        {
            if (dicSkillIndex.TryGetValue(iskillid, out index))
            {
                // The cooldown restarts at its full time for that slot.
                fSkillTicks[index] = fSkillTimes[index];
                SetSkillUi(index);
            }
        }
        else if (dicSkillEnemyIndex.TryGetValue(iskillid, out index))
        {
            // The enemy's cooldown is recomputed each use, without the friendly reduction.
            fSkillEnemyTicks[index] = GetSkillCoolTime(iskillid, false);
        }
        return true;
    }

    void StopAllSkill()
    {
        foreach (IVSkill skill in dicIvSkill.Values)
            skill.StopSkill();
        foreach (IVSkill skill in dicIvSkillEnemy.Values)
            skill.StopSkill();

        // a summon goes with its stopped skill (left out, it would warp out at its next summon)
        for (int i = 0; i < ivsummons.Length; i++)
            ivsummons[i].gameObject.SetActive(false);
        for (int i = 0; i < ivsummonsEnemy.Length; i++)
            ivsummonsEnemy[i].gameObject.SetActive(false);

        curSkill = null;
        iUseSkillid = -1;
        // The default bforce clears all stacked fades at once.
        SkillFade(false);
    }

    // the dark screen under a skill; bforce clears every fade at once
    public void SkillFade(bool bfade, bool bforce = true)
    {
        // Each fade-in adds one. A forced fade-out zeroes the count, and an unforced one removes
        // one without going below 0. With two skills fading in and one ending unforced, the count
        // is 1 and the screen stays dark.
        if (bfade)
            iFadeCnt++;
        else if (bforce)
            iFadeCnt = 0;
        else if (iFadeCnt > 0)
            iFadeCnt--;

        srSkillFade.enabled = iFadeCnt > 0;
    }
    #endregion

    #region Background
    TorbeLor.dBg GetBgData(int ibgid)
    {
        for (int i = 0; i < tblBgs.Length; i++)
        {
            if (tblBgs[i].id == ibgid)
                return tblBgs[i];
        }
        // An unknown background id falls back to the first row.
        return tblBgs[0];
    }

    void SetBg(int ibgid)
    {
        TorbeLor.dBg bg = GetBgData(ibgid);
        // The sprite reloads only when the id changes, and the old handle is released first.
        if (iBgId != bg.id)
        {
            iBgId = bg.id;
            if (handleBg.IsValid())
                Addressables.Release(handleBg);
            handleBg = Addressables.LoadAssetAsync<Sprite>(FormatString.StringFormat(AddressableMgr.PathBg, bg.path));
            handleBg.Completed += ALoadBgComp;
        }

        // The effect is swapped only when its kind changes: the old instance is destroyed and its
        // handle released. None leaves no effect.
        if (bgEffect != bg.bgEffect)
        {
            bgEffect = bg.bgEffect;
            if (goBgEffect != null)
                Destroy(goBgEffect);
            goBgEffect = null;
            if (handleBgEffect.IsValid())
                Addressables.Release(handleBgEffect);
            handleBgEffect = default;

            if (bgEffect != TorbeLor.eBgEffect.None)
            {
                handleBgEffect = Addressables.LoadAssetAsync<GameObject>(FormatString.StringFormat(AddressableMgr.PathBgEffect, bgEffect.ToString()));
                handleBgEffect.Completed += ALoadBgEffectComp;
            }
        }

        // Scroll and lights are reset on every call, even when the background stays the same.
        ResetBgScroll();
        SetBgCol();
    }

    void ALoadBgComp(AsyncOperationHandle<Sprite> obj)
    {
        srBg.sprite = obj.Result;
    }

    void ALoadBgEffectComp(AsyncOperationHandle<GameObject> obj)
    {
        goBgEffect = Instantiate(obj.Result, trfEffects);
        goBgEffect.SetActive(true);
    }

    // the lights of the current background
    void SetBgCol()
    {
        TorbeLor.dBg bg = GetBgData(iBgId);
        lightGlobal.color = ToColor(bg.globalLight);
        lightChar.color = ToColor(bg.charLight);
    }

    static Color ToColor(int[] irgba)
    {
        // Components run from 0 to 255, and alpha defaults to opaque: [255, 0, 0] gives (1, 0, 0,
        // 1).
        return new Color(irgba[0] / 255.0f, irgba[1] / 255.0f, irgba[2] / 255.0f, irgba.Length > 3 ? irgba[3] / 255.0f : 1.0f);
    }
    #endregion

    #region Talk & Damage Text
    void ShowTalkBox()
    {
        // A negative index means no talk line.
        if (iTalkChar < 0)
            return;

        talkBox.ShowTalk(LocalizationText.GetText(FormatString.CombineAll("battle_talk_", iTalkChar)), trfChar, F_AddYCharTalk);
    }

    // damage texts go after their time
    void LateUpdate()
    {
        // Does nothing until InitObject has made the pools.
        if (goDmgTxts == null)
            return;

        for (int i = 0; i < I_ObjDamCnt; i++)
        {
            HideDamageText(goDmgTxts[i], ref fDmgTxtTimes[i]);
            HideDamageText(goCharDmgTxts[i], ref fCharDmgTxtTimes[i]);
        }
    }

    static void HideDamageText(GameObject gotxt, ref float ftime)
    {
        // An inactive text has its timer reset. An active one counts up by the frame time and is
        // hidden once it reaches 1 s, with its timer back at 0.
        if (gotxt.activeSelf == false)
        {
            ftime = 0.0f;
            return;
        }

        ftime += Time.deltaTime;
        if (ftime >= F_DmgTxtTime)
        {
            ftime = 0.0f;
            gotxt.SetActive(false);
        }
    }
    #endregion

    #region Costume
    void ALoadWeaponComp(Skin skin)
    {
        ivChar.SetWeapon(skin);
        // The counter goes down with each loaded costume part but never below 1.
        if (I_InitCos > 1)
            I_InitCos--;
    }

    void ALoadClothComp(Texture2D tx2d)
    {
        tx2dCloth = tx2d;
        ivChar.SetCostume(tx2d);
        if (I_InitCos > 1)
            I_InitCos--;
    }

    // the pvp enemy's weapon, outfit and colors
    void SetEnemyCostume(int iweapon, int icloth, int ihair, int itop, int ieye)
    {
        // The previous enemy costume is released before new parts load, so each side holds at most
        // one weapon and one cloth.
        ResetEnemyCostume();

        iCosWpEnemy = iweapon;
        iCosClothEnemy = icloth;
        iCosHairEnemy = ihair;
        iCosTopEnemy = itop;
        iCosEyeEnemy = ieye;

        ivCharEnemy.InitColor();
        ivCharEnemy.SetHairColor(DataHandler.GetColor(ihair));
        ivCharEnemy.SetTopColor(DataHandler.GetColor(itop));
        ivCharEnemy.SetEyeColor(DataHandler.GetColor(ieye));

        AddressableMgr.LoadWeaponSpine(iweapon, ALoadWeaponEnemyComp);
        AddressableMgr.LoadClothSpine(icloth, ALoadClothEnemyComp);
    }

    void ALoadWeaponEnemyComp(Skin skin)
    {
        ivCharEnemy.SetWeapon(skin);
    }

    void ALoadClothEnemyComp(Texture2D tx2d)
    {
        tx2dClothEnemy = tx2d;
        ivCharEnemy.SetCostume(tx2d);
    }

    void ResetEnemyCostume()
    {
        // -1 means no part is loaded, so nothing is released.
        if (iCosClothEnemy >= 0)
            AddressableMgr.ReleaseClothSpine(iCosClothEnemy);
        if (iCosWpEnemy >= 0)
            AddressableMgr.ReleaseWeaponSpine(iCosWpEnemy);

        iCosClothEnemy = -1;
        iCosWpEnemy = -1;
        iCosHairEnemy = -1;
        iCosTopEnemy = -1;
        iCosEyeEnemy = -1;
        tx2dClothEnemy = null;
        ivCharEnemy.SetCostume(null);
        ivCharEnemy.SetWeapon(null);
        ivCharEnemy.InitColor();
    }
    #endregion

    #region Pet & Guardian
    public static void SSetPet(int ipreset)
    {
        if (curMgr != null) curMgr.SetPet(ipreset);
    }

    void SetPet(int ipreset)
    {
        int[] ipets = DataHandler.PlayData.petPresets[ipreset];
        for (int i = 0; i < ivPets.Length; i++)
            ivPets[i].SetPet(i < ipets.Length ? ipets[i] : -1);

        // Pets are re-placed only while the character is in battle. Otherwise the next stage start
        // summons them.
        if (ivChar.IsBattleAvail())
            SummonAssists();
    }

    public static void SSetGuardian()
    {
        if (curMgr != null) curMgr.SetGuardian();
    }

    void SetGuardian()
    {
        int iguardian = GuardianMgr.GetGuardianId();
        // A guardian the player does not own is set as -1.
        ivGuardian.SetGuardian(DataHandler.GetPlayGuardian(iguardian) != null ? iguardian : -1);

        if (ivChar.IsBattleAvail())
            SummonAssists();
    }

    // pets and guardian beside the character
    void SummonAssists()
    {
        for (int i = 0; i < ivPets.Length; i++)
            ivPets[i].Summon(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate());
        ivGuardian.Summon(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate());
    }
    #endregion

    #region Target
    public static float SCalcDistance(Vector3 v3a, Vector3 v3b)
    {
        // Distance in the x-y plane only: (0, 0, 5) and (3, 4, 0) are 5 apart.
        return Vector3.Distance(new Vector3(v3a.x, v3a.y, 0.0f), new Vector3(v3b.x, v3b.y, 0.0f));
    }

    // bfriendly: asked by the player's side, so the answer is an enemy (a monster, or the pvp enemy at 0);
    // else the answer is the character at 0
    public CreatureBase GetTarget(bool bfriendly, int index)
    {
        if (index < 0)
            return null;

        // The enemy side has one target, the character, at index 0.
        if (bfriendly == false)
            return index == 0 ? ivChar : null;

        // In pvp the friendly side's only target is the enemy character, at index 0.
        if (battleType == BattleType.Pvp)
            return index == 0 ? ivCharEnemy : null;

        return index < I_ObjMonCnt ? ivMonsters[index] : null;
    }

    int GetNearestIndex(bool bfriendly, Vector3 v3from, int iexcept)
    {
        // With a single target, excluding index 0 leaves none, so the result is -1.
        if (bfriendly == false)
            return iexcept != 0 && ivChar.IsBattleAvail() ? 0 : -1;

        if (battleType == BattleType.Pvp)
            return iexcept != 0 && ivCharEnemy.IsBattleAvail() ? 0 : -1;

        int inear = -1;
        float fnear = float.MaxValue;
        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            // Skips the excluded index and monsters out of battle. The strict comparison keeps the
            // lower index on ties.
            if (i == iexcept || ivMonsters[i].IsBattleAvail() == false)
                continue;

            float fdist = SCalcDistance(v3from, trfMonsters[i].position);
            if (fdist < fnear)
            {
                fnear = fdist;
                inear = i;
            }
        }
        return inear;
    }

    Vector3 GetCasterPos(bool bfriendly)
    {
        // The enemy caster is the enemy character only in pvp. Otherwise distances are measured
        // from the character.
        return bfriendly || battleType != BattleType.Pvp ? trfChar.position : trfCharEnemy.position;
    }

    bool IsTargetAvail(bool bfriendly, int index)
    {
        CreatureBase target = GetTarget(bfriendly, index);
        return target != null && target.IsBattleAvail();
    }

    public int GetTargetIndex(bool bfriendly, Transform trffrom)
    {
        // Without a source transform, the caster's position is used.
        return GetNearestIndex(bfriendly, trffrom != null ? trffrom.position : GetCasterPos(bfriendly), -1);
    }

    // another target than the last one, the same one if it is all there is
    public int GetTargetIndexExcept(bool bfriendly, int iexcept)
    {
        int index = GetNearestIndex(bfriendly, GetCasterPos(bfriendly), iexcept);
        // When the excluded target is the only live one, it is returned again rather than -1.
        if (index < 0 && IsTargetAvail(bfriendly, iexcept))
            index = iexcept;
        return index;
    }

    public int GetTargetIndexExceptObj(Vector3 v3from, bool bfriendly, int iexcept)
    {
        return GetNearestIndex(bfriendly, v3from, iexcept);
    }

    public Vector3 GetTargetPos(bool bfriendly, int index)
    {
        CreatureBase target = GetTarget(bfriendly, index);
        // With no target, the character's position stands in.
        return target != null ? target.GetPos() : trfChar.position;
    }

    public int GetTargetPosInBounds(bool bfriendly, Bounds bounds)
    {
        if (bfriendly == false)
            return ivChar.IsBattleAvail() && bounds.Contains(trfChar.position) ? 0 : -1;

        if (battleType == BattleType.Pvp)
            return ivCharEnemy.IsBattleAvail() && bounds.Contains(trfCharEnemy.position) ? 0 : -1;

        int inear = -1;
        float fnear = float.MaxValue;
        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            // Of the live monsters inside the bounds, the one nearest the bounds' center wins.
            if (ivMonsters[i].IsBattleAvail() == false || bounds.Contains(trfMonsters[i].position) == false)
                continue;

            float fdist = SCalcDistance(bounds.center, trfMonsters[i].position);
            if (fdist < fnear)
            {
                fnear = fdist;
                inear = i;
            }
        }
        return inear;
    }

    // ifirst, then the nearest others; -1 where there is none
    public int[] GetEnemyIndexes(int icount, int ifirst)
    {
        // Unfilled entries stay -1, and a count of 0 or less returns at once.
        int[] indexes = new int[icount];
        for (int i = 0; i < icount; i++)
            indexes[i] = -1;
        if (icount <= 0)
            return indexes;

        int ifound = 0;
        // A live ifirst always takes the first entry.
        if (IsTargetAvail(true, ifirst))
            indexes[ifound++] = ifirst;

        if (battleType == BattleType.Pvp)
        {
            // Pvp has one enemy, so at most one entry is filled.
            if (ifound == 0 && ivCharEnemy.IsBattleAvail())
                indexes[0] = 0;
            return indexes;
        }

        Vector3 v3from = trfChar.position;
        // Each pass adds the nearest live monster not yet chosen, so the result runs from nearest
        // to farthest. With 3 asked and 2 alive it is [a, b, -1].
        while (ifound < icount)
        {
            int inear = -1;
            float fnear = float.MaxValue;
            for (int i = 0; i < I_ObjMonCnt; i++)
            {
                if (ivMonsters[i].IsBattleAvail() == false || Array.IndexOf(indexes, i, 0, ifound) >= 0)
                    continue;

                float fdist = SCalcDistance(v3from, trfMonsters[i].position);
                if (fdist < fnear)
                {
                    fnear = fdist;
                    inear = i;
                }
            }
            if (inear < 0)
                break;
            indexes[ifound++] = inear;
        }
        return indexes;
    }

    public Vector3[] GetEnemyPoses(int[] indexes)
    {
        // An entry of -1 gives the character's position.
        Vector3[] v3poses = new Vector3[indexes.Length];
        for (int i = 0; i < indexes.Length; i++)
            v3poses[i] = GetTargetPos(true, indexes[i]);
        return v3poses;
    }

    public int[] GetFriendlyIndexes(int icount, int ifirst)
    {
        int[] indexes = new int[icount];
        for (int i = 0; i < icount; i++)
            indexes[i] = -1;
        // The friendly side holds only the character, at index 0.
        if (icount > 0 && ivChar.IsBattleAvail())
            indexes[0] = 0;
        return indexes;
    }

    public Vector3[] GetFriendlyPoses(int[] indexes)
    {
        Vector3[] v3poses = new Vector3[indexes.Length];
        for (int i = 0; i < indexes.Length; i++)
            v3poses[i] = GetTargetPos(false, indexes[i]);
        return v3poses;
    }

    public bool GetIsFront(bool bfriendly)
    {
        return bfriendly ? ivChar.GetIsFrontRight() : ivCharEnemy.GetIsFrontRight();
    }

    public Vector3 GetPlayerPos()
    {
        return trfChar.position;
    }
    #endregion

    #region Stun, Heal, Push, Pull
    public void HealToFriendly(float frate)
    {
        ivChar.Heal(frate);
    }

    public void HealToFriendly(Bounds bounds, float frate)
    {
        // The character is healed only when it stands inside the bounds.
        if (bounds.Contains(trfChar.position) == false)
            return;

        ivChar.Heal(frate);
    }

    public void HealToEnemyAll(float frate)
    {
        // In pvp the enemy character alone is healed.
        if (battleType == BattleType.Pvp)
        {
            ivCharEnemy.Heal(frate);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail())
                ivMonsters[i].Heal(frate);
        }
    }

    public void HealToEnemy(int index, float frate)
    {
        if (battleType == BattleType.Pvp)
        {
            ivCharEnemy.Heal(frate);
            return;
        }

        // An index outside the pool is ignored.
        if (index < 0 || index >= I_ObjMonCnt)
            return;

        ivMonsters[index].Heal(frate);
    }

    public void HealToEnemy(Bounds bounds, float frate)
    {
        if (battleType == BattleType.Pvp)
        {
            if (bounds.Contains(trfCharEnemy.position))
                ivCharEnemy.Heal(frate);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() && bounds.Contains(trfMonsters[i].position))
                ivMonsters[i].Heal(frate);
        }
    }

    public void StunToEnemy(Bounds bounds, float ftime)
    {
        if (battleType == BattleType.Pvp)
        {
            if (bounds.Contains(trfCharEnemy.position))
                ivCharEnemy.SetStun(ftime);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() && bounds.Contains(trfMonsters[i].position))
                ivMonsters[i].SetStun(ftime);
        }
    }

    public void PushToEnemyAll(float fvalue)
    {
        if (battleType == BattleType.Pvp)
        {
            ivCharEnemy.PushFrame(fvalue);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail())
                ivMonsters[i].PushFrame(fvalue);
        }
    }

    public void PushToEnemy(int index, float fvalue, int idamcnt = -1)
    {
        if (battleType == BattleType.Pvp)
        {
            // idamcnt is compared with the target's GetIsDamaged value, and the push is skipped
            // when they are equal. The default -1 skips targets whose value is -1.
            if (ivCharEnemy.GetIsDamaged() != idamcnt)
                ivCharEnemy.PushFrame(fvalue);
            return;
        }

        if (index < 0 || index >= I_ObjMonCnt)
            return;

        // Monsters out of battle, or whose GetIsDamaged equals idamcnt, are not pushed.
        if (ivMonsters[index].IsBattleAvail() == false || ivMonsters[index].GetIsDamaged() == idamcnt)
            return;

        ivMonsters[index].PushFrame(fvalue);
    }

    public void PushToEnemy(Bounds bounds, float fvalue, int idamcnt = -1)
    {
        if (battleType == BattleType.Pvp)
        {
            if (bounds.Contains(trfCharEnemy.position) && ivCharEnemy.GetIsDamaged() != idamcnt)
                ivCharEnemy.PushFrame(fvalue);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() == false || bounds.Contains(trfMonsters[i].position) == false)
                continue;

            if (ivMonsters[i].GetIsDamaged() == idamcnt)
                continue;

            ivMonsters[i].PushFrame(fvalue);
        }
    }

    public void PullToEnemy(Bounds bounds, BigInteger bivalue, Transform trfpos)
    {
        if (battleType == BattleType.Pvp)
        {
            // Every live target inside the bounds is pulled toward trfpos.
            if (bounds.Contains(trfCharEnemy.position))
                ivCharEnemy.SetPull(bivalue, trfpos);
            return;
        }

        for (int i = 0; i < I_ObjMonCnt; i++)
        {
            if (ivMonsters[i].IsBattleAvail() && bounds.Contains(trfMonsters[i].position))
                ivMonsters[i].SetPull(bivalue, trfpos);
        }
    }
    #endregion
}
