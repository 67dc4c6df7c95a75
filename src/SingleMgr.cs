/*
 * Central singleton behaviour that drives app-wide state: startup settings and language, SDK
 * startup, pause and resume handling, a once-per-second game clock, autosave to the server, login
 * results, popups and exiting the game. Update counts real time into whole seconds, feeds them to
 * TimeUtils and, while play is active and no ad pause is set, runs per-second, per-minute and
 * five-minute duties. Server saves all go through SaveDataToServer, guarded by B_DataSaving so
 * only one post is in flight. Wait flags set by the static SaveData* requests are consumed by the
 * success or failure callback that ends that post. Most helpers are static and reach the component
 * through the cached instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEditor;
using TorbeLor;
using IVServerFormat;

public class SingleMgr : MonoBehaviour
{
    // Instance
    static SingleMgr instance;
    public static SingleMgr Instance
    {
        get
        {
            // First reuse any SingleMgr already in the scene, so a component placed in a scene
            // takes priority over creating a new one.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SingleMgr)) as SingleMgr;
            }

            if (instance == null)
            {
                // With none found, a new persistent GameObject is created, so reading Instance
                // never returns null.
                GameObject obj = new GameObject("SingleManager");
                instance = obj.AddComponent<SingleMgr>();
                DontDestroyOnLoad(obj);
            }

            return instance;
        }
    }

    /// <summary>
    /// Unlike Instance, this only searches and never creates, so it can report true when no manager
    /// exists yet.
    /// </summary>
    public static bool IsNull()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(SingleMgr)) as SingleMgr;
        }

        return instance == null;
    }

    /// <summary>
    /// Only the cached reference is dropped; the component stays alive, and the next Instance or
    /// IsNull call finds it again by search.
    /// </summary>
    public static void RemoveInstance()
    {
        if (instance == null)
        {
            return;
        }

        instance = null;
    }

    // Data Value
    static bool B_INIT = false;

    static bool B_INIT_SDK = false;

    static bool B_PLAY = false;
    
    static bool B_PAUSE = false;

    public static bool B_NewDay { get; private set; } = false;

    public static bool B_Attending { get; private set; } = false;

    static bool B_DataSaving = false;

    /// <summary>
    /// True only while the resume path recalculates time and hot-time state in OnApplicationPause.
    /// </summary>
    static bool B_CheckTime = false;

    public static int I_OfflineTime = 0;

    public static bool B_CCheck = false;

    public static bool B_AttendShow = false;

    public static eUserState UserState { get; private set; }

    public static string UserID { get; private set; }

    public static string UserToken { get; private set; }

    public static bool IsNeedAttend { get; private set; }

    public static bool IsNeedSave { get; private set; }
    
    // Const Value
    public const string MDT_ALL = "all";

    public const string MDT_OSType = "android";

    public const string MDT_Noti = "notilive";

    public const string MDK_NotiKey = "show_notibar";

    public const string MDK_NotiValue = "Value";

    public const string MDK_Key = "Key";

    public const string MDK_Value = "Value";

    public const string MDK_Msg = "msg";

    public const string MDK_ReInitNotice = "reinit_notice";

    public const string MDK_ReInitText = "reinit_text";

    public const string MDK_ReInitImg = "reinit_img";

    public const string MDK_Exit = "exit";

    public const string MDK_Kill = "kill";

    public const int I_Server = 3;

    // Init System
    public static SystemLanguage GetSavedLanguage()
    {
        // Easy Save returns -1 when the "language" key is absent, and that casts to a negative
        // SystemLanguage, which marks a first run.
        SystemLanguage ilang = (SystemLanguage)ES3.Load<int>("language", -1);
        if (ilang < 0)
        {
            // Only Korean and Japanese are kept from the device setting, and every other language
            // falls back to English. For example, a French device stores English. The choice is
            // saved, so later runs ignore the device language.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean: ilang = SystemLanguage.Korean; break;
                case SystemLanguage.Japanese: ilang = SystemLanguage.Japanese; break;
                default: ilang = SystemLanguage.English; break;
            }
            ES3.Save<int>("language", (int)ilang);
        }
        return ilang;
    }

    public static void SetLanguage(SystemLanguage ilang)
    {
        // Maps the enum to the two-letter codes LocalizationText expects. Any language other than
        // Japanese or Korean uses "EN".
        switch (ilang)
        {
            case SystemLanguage.Japanese: LocalizationText.SetLanguage("JA"); break;
            case SystemLanguage.Korean: LocalizationText.SetLanguage("KO"); break;
            default: LocalizationText.SetLanguage("EN"); break;
        }
    }

    public void Init()
    {
        // Runs once until ResetAll clears B_INIT.
        if (B_INIT)
        {
            return;
        }
        B_INIT = true;

        // Application Setting
        Application.runInBackground = false;
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Input.multiTouchEnabled = false;

        // Initialize base values and user settings
        SvConnectManager.DeviceID = FormatString.CombineAllString('E'.ToString(), SystemInfo.deviceUniqueIdentifier);
        
        // Data Setting
        UserState = eUserState.Logout;

        // Language
        SetLanguage(GetSavedLanguage());

        // Editor mode
        UserID = "editor";
        // The user is logged in directly here with the fixed id "editor" and a token read from
        // PlayerPrefs, trimmed of surrounding whitespace.
        UserToken = PlayerPrefs.GetString("editortoken", "input your token here").Trim();
        UserState = eUserState.Login;
    }

    /// <summary>
    /// Returns login and play flags to their start values so Init can run again. B_INIT_SDK,
    /// B_DataSaving, IsNeedSave and IsNeedAttend are left as they are.
    /// </summary>
    public void ResetAll()
    {
        UserID = null;
        UserToken = null;
        UserState = eUserState.Logout;

        B_PAUSE = false;
        B_PLAY = false;
        B_INIT = false;
        B_NewDay = false;
        B_Attending = false;
        B_CheckTime = false;
        B_AttendShow = false;
    }
    
    public void InitializeSDK()
    {
        // Guards against a second SDK startup until FinalizeSDK clears the flag. FinalizeSDK only
        // clears the flag and shuts nothing down.
        if(B_INIT_SDK)
        {
            return;
        }
        B_INIT_SDK = true;

        Debug.Log("Initialize SDK");
        
        // The Firebase step schedules the login UI; the ads and purchase managers are started
        // straight after, without waiting for it.
        InitFirebase();
        
        AdsMgr.SInit();
        IapMgr.SInit();
    }

    public void FinalizeSDK()
    {
        if(!B_INIT_SDK)
        {
            return;
        }
        B_INIT_SDK = false;
    }

    // Pause System
    bool bNotAdsPause = true;

    /// <summary>
    /// Stored inverted: while an ad pause is on, Update still advances time but skips every
    /// play-gated duty, including autosave and sleep mode.
    /// </summary>
    public void SetAdsPause(bool badspause)
    {
        bNotAdsPause = !badspause;
    }

    public void PauseOff()
    {
        // Resetting fTick drops the partial second gathered before the pause. Clearing bPause lets
        // Update count again.
        fTick = 0;
        bPause = false;
        if(!SleepModeMgr.GetIsSleep())
        {
            SettingMgr.SLoadSettingSound();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Cancelling a pending PauseOff stops a resume that is still queued from clearing
            // bPause after this pause has started.
            CancelInvoke("PauseOff");
            bPause = true;
            SoundMgr.SPauseBgm();
            // Outside play only the BGM is paused; the end notification and device-time save
            // happen only during play.
            if(!B_PLAY)
            {
                return;
            }
            GameUIMgr.SPrintTestLog("PAUSE");
            SoundMgr.PrintBgmLog();
            NotifyMgr.SSendEndNoti();
            TimeUtils.SaveDeviceTime();
        }
        else
        {
            SoundMgr.SResumeBgm();
            if(!B_PLAY)
            {
                // Outside play the pause flag is cleared at once, with no time recalculation.
                bPause = false;
                return;
            }
            GameUIMgr.SPrintTestLog("REPLAY");
            SoundMgr.PrintBgmLog();
            B_CheckTime = true;
            NotifyMgr.SCancelAllNotification();
            // Game time is recalculated from the device before hot-time state is checked, so hot
            // time reflects the time spent away.
            TimeUtils.ReCalcNow();
            EventMgr.CheckHotTimeOnOff();
            B_CheckTime = false;
            // Counting resumes only after a 0.2 second delay. Invoke looks the method up by name,
            // so renaming PauseOff breaks it.
            Invoke("PauseOff", 0.2f);
        }
    }

    // Update Check
    public static void ChangeAlartTrue()
    {
        // Uses the cached instance field, not Instance, so this relies on a manager already having
        // been found or created.
        if(!instance.isUpdateAlart)
        {
            instance.isUpdateAlart = true;
        }
    }

    public static void ChangeAlartFalse()
    {
        if(instance.isUpdateAlart)
        {
            instance.isUpdateAlart = false;
        }
    }

    #region Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save Save 
    /// <summary>
    /// Per-instance state for the tick loop and for pending server-save follow-ups. Each bWait and
    /// quest flag marks work to run when the current save returns.
    /// </summary>
    bool bPause;
    bool bWaitBagConsume;
    bool bWaitPointEnhanceConsume;
    bool bWaitTradeConsume;
    bool bWaitRaiseConsume;
    bool bWaitRouletteConsume;
    bool bWaitSetting;
    bool bMission;
    bool bDailyQuest;
    bool bRepeatQuest;
    bool bGrowQuest;
    bool bWaitFinish;
    int iTimeSave;
    int iMinCount;
    int iTouchCount;
    float fTick;
    bool isUpdateAlart;

    /// <summary>
    /// Tick loop that turns unscaled frame time into whole seconds.
    /// </summary>
    void Update()
    {
        // Initializing? or Pause?
        if (bPause)
        {
            return;
        }

        // Time count
        fTick += Time.unscaledDeltaTime;
        
        // Whole seconds are taken out of fTick and the remainder is kept. For example, a 2.4 s
        // stall gives isec 2 and leaves 0.4. With fTick 1.3 the single-second branch leaves 0.3.
        if (fTick >= 1f)
        {
            int isec = (int)fTick;
            if(isec > 1)
            {
                fTick -= isec;
                TimeUtils.AddNowSec(isec);
                iMinCount += isec;
                iTimeSave += isec;
            }
            else
            {
                fTick--;
                TimeUtils.AddNowSec1();
                iMinCount++;
                iTimeSave++;
            }

            // These per-second duties run only while play is active and no ad pause is set. The
            // touch idle counter grows only while sleep mode is off.
            if (bNotAdsPause && B_PLAY)
            {
                AdBuffMgr.SUpdateOneSec();
                ShopMgr.SUpdateOneSec();
                PassMgr.SUpdateOneSec();

                BattleMgr.UpdateDpsOneSec();
                if(!SleepModeMgr.GetIsSleep())
                {
                    iTouchCount++;
                }
                else
                {
                    iTouchCount = 0;
                }
            }

            // sec -> min
            if (iMinCount >= 60)
            {
                // The counter resets to 0 rather than subtracting 60, so seconds added in one
                // large step past 60 are lost.
                iMinCount = 0;

                if (bNotAdsPause && B_PLAY)
                {
                    // record add
                    DataHandler.AddRecord(eCondition.PlayTimeM, 1);
                    
                    // each check
                    BagMgr.SSetBadge();
                    PassMgr.SSetBadge();
                    
                    EventMgr.CheckHotTimeOnOff();
                }

                // When the alert flag is on, the update check repeats every minute; otherwise it
                // runs from the autosave block below.
                if(isUpdateAlart)
                {
                    TryUpdateCheck();
                }
            }

            // autosave
            if (bNotAdsPause && B_PLAY && iTimeSave >= 300)
            {
                CheckSaveData(true);
                DataHandler.CheckAllAchivement();
                ProfileMgr.SSetBadge();
                if(!isUpdateAlart)
                {
                    TryUpdateCheck();
                }
            }

            // sleepmode on
            if(bNotAdsPause && B_PLAY && iTouchCount >= 300 && !SleepModeMgr.GetIsSleep() && SleepModeMgr.SGetAutoSleep())
            {
                SleepModeMgr.SOnSleep();
            }
        }

        // A left click or touch clears the idle counter. This is read every frame, outside the
        // one-second block.
        if (bNotAdsPause && B_PLAY && Input.GetMouseButtonDown(0))
        {
            iTouchCount = 0;
        }
    }

    void TryUpdateCheck()
    {
        // Fetches game info into dGame; the reply goes to AUpdateCheckSucc or AUpdateCheckFail.
        SvConnectManager.Instance.RequestSvGet(true, 2, UrlApi.GetUrl("game/info"), typeof(dGame), AUpdateCheckSucc, AUpdateCheckFail, false, false, -1);
    }

    void AUpdateCheckFail(SvError error)
    {
        // do nothing
    }

    void AUpdateCheckSucc(object result)
    {
        // A missing or wrongly typed reply is sent to the failure handler, which ignores it.
        dGame game = result as dGame;
        if(game == null)
        {
            AUpdateCheckFail(new SvError(eErrorCode.NULL_OR_EMPTY));
            return;
        }
        // Stores the notice flag, start time and message, then lets DataHandler act on them.
        DataHandler.SetUpdateNoticeInfo(game.isNotice, game.updateStartAt, game.updateMsg);
        DataHandler.isUpdateNotice();
    }

    // eachday
    public static void ProcessNewDay()
    {
        // Marks the day change and that attendance is needed; neither flag is cleared here.
        B_NewDay = true;

        // attend
        IsNeedAttend = true;
        
        // quest
        if(DataHandler.ResetPass())
        {
            PassMgr.SResetPass();
        }

        DataHandler.ResetShop();
        ShopMgr.SResetShop();
        QuestMgr.SRefreshQuest();

        AttendMgr.AttendReckeck();

        EventMgr.HotTimeTimerSet();
    }

    // Start/Exit game
    public static void SetPlay(bool bplay)
    {
        // Entering play clears pending local notifications, and these are sent again on pause or
        // exit.
        B_PLAY = bplay;
        if (bplay)
        {
            NotifyMgr.SCancelAllNotification();
        }
    }

    public static void CheckSaveData(bool bforce)
    {
        // Forcing only raises IsNeedSave. A call without force saves only if an earlier request
        // left IsNeedSave true.
        if (bforce)
        {
            IsNeedSave = true;
        }

        if (IsNeedSave)
        {
            // With no manager or a save in flight, IsNeedSave stays true so the next check
            // retries.
            if (IsNull() || B_DataSaving)
            {
                return;
            }
            // Connection saves still pending postpone this save; the flag stays set for a later
            // check.
            if (SvConnectManager.DataSavingCount > 0)
            {
                IsNeedSave = true;
                return;
            }
            instance.SaveDataToServer();
        }
    }

    void SaveDataToServer()
    {
        // Single-flight guard. SaveData* callers that arrive during a post only set their wait
        // flag, which the running post's callback then handles.
        if (B_DataSaving || SvConnectManager.IsNull())
        {
            return;
        }
        B_DataSaving = true;

        // Clearing here restarts the five-minute autosave count from when a save actually begins.
        iTimeSave = 0;

        // Local data is prepared and saved before the payload is built from DataHandler's current
        // values.
        DataHandler.OnSaveDataServer();
        DataHandler.SaveData();

        nSaveData savedata = new nSaveData();
        savedata.playCurrency = DataHandler.Goods;
        savedata.playUser = DataHandler.PlayData;
        savedata.playBox = DataHandler.GetBoxPlayDatas();
        savedata.playUserInfo = nUserInfo.GetMyInfo();
        savedata.playRecordDaily = DataHandler.GetDailyRecord();
        savedata.playRecordTotal = DataHandler.GetTotalRecord();
        savedata.playEventRoulette = DataHandler.GetPlayEventRoulette();
        savedata.playEventRaise = DataHandler.GetPlayEventRaise();
        savedata.playEventTrade = DataHandler.GetPlayEventTrade();
        savedata.playRecordDaily = DataHandler.GetDailyRecord();
        savedata.playRecordTotal = DataHandler.GetTotalRecord();

        // Posts the snapshot to user/save, expecting an nSaveReturn; the reply goes to
        // ASaveDataSucc or ASaveDataFail.
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("user/save"), typeof(nSaveReturn), ASaveDataSucc, ASaveDataFail, savedata, true, true, -1);
    }

    /// <summary>
    /// Ends the in-flight save but leaves IsNeedSave unchanged, so a later CheckSaveData retries
    /// it.
    /// </summary>
    void ASaveDataFail(SvError error, System.Object request)
    {
        B_DataSaving = false;
        // Additional progress
        if (bWaitBagConsume)
        {
            bWaitBagConsume = false;
            BagMgr.SUseConsumeSv();
        }
        if (bWaitPointEnhanceConsume)
        {
            bWaitPointEnhanceConsume = false;
            EnhanceMgr.SAPointEnhance();
        }
        if(bWaitTradeConsume)
        {
            bWaitTradeConsume = false;
        }
        if(bWaitRaiseConsume)
        {
            bWaitRaiseConsume = false;
        }
        if (bWaitSetting)
        {
            bWaitSetting = false;
            SettingMgr.SSaveFail();
        }
        // Clearing bWaitFinish lets the exit coroutine finish even when the save fails.
        if (bWaitFinish)
        {
            bWaitFinish = false;
        }
        if (bMission)
        {
            bMission = false;
        }
        if (bDailyQuest)
        {
            bDailyQuest = false;
        }
        if (bRepeatQuest)
        {
            bRepeatQuest = false;
        }
        if (bGrowQuest)
        {
            bGrowQuest = false;
        }
    }

    void ASaveDataSucc(object result, System.Object request)
    {
        // A null or wrongly typed reply is handled exactly like a failure.
        nSaveReturn savedata = result as nSaveReturn;
        if(savedata == null)
        {
            ASaveDataFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        DataHandler.SetMailCount(savedata.mailCount);

        // Save complete
        B_DataSaving = false;
        // Only a successful save clears IsNeedSave.
        IsNeedSave = false;
        // Additional progress
        if (bWaitBagConsume)
        {
            bWaitBagConsume = false;
            BagMgr.SUseConsumeSv();
        }
        if (bWaitPointEnhanceConsume)
        {
            bWaitPointEnhanceConsume = false;
            EnhanceMgr.SAPointEnhance();
        }
        if(bWaitTradeConsume)
        {
            bWaitTradeConsume = false;
            EventMgr.SSVTradeTry();
        }
        if(bWaitRaiseConsume)
        {
            bWaitRaiseConsume = false;
        }
        if(bWaitSetting)
        {
            bWaitSetting = false;
            SettingMgr.SSaveSucc();
        }
        if (bWaitFinish)
        {
            bWaitFinish = false;
        }
        if (bMission)
        {
            bMission = false;
            MissionMgr.SClearMission();
        }
        if (bDailyQuest)
        {
            bDailyQuest = false;
            // The quest ids come from the single slots written by SaveDataDQuest, SaveDataRQuest
            // and SaveDataGQuest.
            QuestMgr.SClearDailyQuest(dQuestId);
        }
        if (bRepeatQuest)
        {
            bRepeatQuest = false;
            QuestMgr.SClearRepeatQuest(rQuestId, rQuestCount);
        }
        if (bGrowQuest)
        {
            bGrowQuest = false;
            EventMgr.SClearGrowMissionQuest(gQuestId);
        }
    }
    
    // Server Save event
    public static void SaveDataBagConsume()
    {
        Instance.bWaitBagConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataPointEnhanceConsume()
    {
        Instance.bWaitPointEnhanceConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataEventTradeConsume()
    {
        Instance.bWaitTradeConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataEventRaiseConsume()
    {
        Instance.bWaitRaiseConsume = true;
        Instance.SaveDataToServer();
    }
    public static void SaveDataEventRouletteConsume()
    {
        Instance.bWaitRouletteConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataSetting()
    {
        Instance.bWaitSetting = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataMission()
    {
        Instance.bMission = true;
        Instance.SaveDataToServer();
    }

    /// <summary>
    /// One id slot per quest kind: a second request before the reply overwrites the first id, and
    /// only the latest one is cleared.
    /// </summary>
    public static void SaveDataDQuest(int id)
    {
        Instance.bDailyQuest = true;
        instance.dQuestId = id;
        Instance.SaveDataToServer();
    }

    int dQuestId;
    public static void SaveDataRQuest(int id, int cnt)
    {
        Instance.bRepeatQuest = true;
        instance.rQuestId = id;
        instance.rQuestCount = cnt;
        Instance.SaveDataToServer();
    }
    int rQuestId;
    int rQuestCount;

    public static void SaveDataGQuest(int id)
    {
        Instance.bGrowQuest = true;
        instance.gQuestId = id;
        Instance.SaveDataToServer();
    }
    int gQuestId;
    #endregion

    public static void MoveContent(eEventMoveType content)
    {
        // Sends each content target to its manager, and unlisted values do nothing. Both treasure
        // bag values open the treasure screen without passing the value on.
        switch (content)
        {
            // Enhance
            case eEventMoveType.EnhnaceGold:
            case eEventMoveType.EnhancePoint:
            case eEventMoveType.EnhanceAwakne: EnhanceMgr.SMoveEnhance(content); break;
            // Gacha
            case eEventMoveType.SummonWeapon:
            case eEventMoveType.SummonArmor:
            case eEventMoveType.SummonAcc:
            case eEventMoveType.SummonTreasure: GachaMgr.SMoveGacha(content); break;
            // Bag
            case eEventMoveType.BagWeapon:
            case eEventMoveType.BagArmorCape:
            case eEventMoveType.BagArmorHat:
            case eEventMoveType.BagArmorShoes:
            case eEventMoveType.BagAccEar:
            case eEventMoveType.BagAccNeck:
            case eEventMoveType.BagAccRing:
            case eEventMoveType.BagConsume: BagMgr.SMoveBag(content); break;
            // Treasure
            case eEventMoveType.BagTreasure:
            case eEventMoveType.BagTreasureR: TreasureMgr.SopenTreasure(); break;
            // Skill
            case eEventMoveType.skillActive:
            case eEventMoveType.skillPassive: SkillMgr.SMoveSkill(content); break;
            // Pet
            case eEventMoveType.pet:
            case eEventMoveType.petSprit: PetMgr.SMovePet(content); break;
            // Dungeon
            case eEventMoveType.DgGold:
            case eEventMoveType.DgStone:
            case eEventMoveType.DgAwaken:
            case eEventMoveType.DgPet: DungeonMgr.SMoveDungeon(content); break;
            // Profile
            case eEventMoveType.ProfileIcon:
            case eEventMoveType.ProfileTitleBattle:
            case eEventMoveType.ProfileTitleEquip:
            case eEventMoveType.ProfileTitleSummon:
            case eEventMoveType.ProfileTitleDungeon:
            case eEventMoveType.ProfileTitleEtc: ProfileMgr.SMoveProfile(content); break;
            // AdBuff
            case eEventMoveType.AdBuff: AdBuffMgr.SMoveAdbuff(); break;
            // Attend
            case eEventMoveType.Attend: AttendMgr.SMoveAttend(content); break;
            // Setting
            case eEventMoveType.SettingSys:
            case eEventMoveType.SettingId: SettingMgr.SMoveSetting(content); break;
            default:
                break;
        }
    }

    // Login
    public enum eLoginType
    {
        AuthEmpty = -1,
        AUTH_NONE = 0,
        AUTH_GUEST = 1,
        AUTH_GOOGLE = 2,
        AUTH_APPLE = 3,
        AUTH_FACEBOOK = 4,
        AUTH_TWITTER = 5,
        LOGIN_SUCC = 1,
        LOGIN_CANCEL = 3,
        LOGIN_CANCEL_A = 2,
        LOGIN_CANCEL_USER = 0,
        LOGIN_FAIL_PRE = -1,
        LOGIN_FAIL_A = -2,
        LOGIN_FAIL = -3,
        LOGIN_FAIL_TOKEN_NULL = -4,
        LOGIN_FAIL_TOKEN_ERROR = -5,
        LOGIN_FAIL_TASK_NULL = -6,
        LOGIN_FAIL_TASK_ERROR = -7,
        LOGIN_FAIL_SIGNIN_NULL = -8,
        LOGIN_FAIL_SIGNIN_ERROR = -9,
        LOGIN_NONE = -99,
    }

    public enum eUserState
    {
        Logout = 0,
        Login = 1,
        Refreshing = 8,
        Loading = 9,
    }

    // Account
    public void LoginRefresh()
    {
    }

    public void LogoutAuto()
    {
    }
    
    // Firebase
    void InitFirebase()
    {
        // Nothing is initialised here: after one second OnInitFirebaseSucc is invoked by name,
        // which shows the login UI.
        Invoke("OnInitFirebaseSucc", 1f);
    }

    // Init firebase callback
    public void OnInitFirebaseFail()
    {
        // The failure popup's only action exits play mode.
        OpenPopup1Button(LocalizationText.GetText("exc_vergoogleplay"), GameFinishOnly);
    }

    public void OnInitFirebaseSucc()
    {
        CheckLoginUser();
    }

    static void CheckLoginUser()
    {
        MainMgr.SSetLoginUi(0);
    }

    public static void AuthResult(eLoginType logintype, eLoginType loginres, string strresult, string strid)
    {
        Debug.Log("SingleMgr - AuthResult " + logintype.ToString() + " / " + loginres.ToString());

        // Success stores the credentials, remembers the login type under "login", and returns
        // before MainMgr.SLoginFail. Every other result falls through to SLoginFail, and
        // LOGIN_CANCEL_USER shows no popup.
        switch (loginres)
        {
            case eLoginType.LOGIN_SUCC:
                UserID = strid;
                UserToken = strresult;
                UserState = eUserState.Login;
                ES3.Save("login", (int)logintype);
                MainMgr.SPlatformLoginSucc();
                return;
            case eLoginType.LOGIN_CANCEL:
                OpenPopup1Button(LocalizationText.GetText("error_login_cancel"));
                Debug.LogWarning("LOGIN_CANCEL");
                break;
            case eLoginType.LOGIN_CANCEL_A:
                OpenPopup1Button(LocalizationText.GetText("error_login_cancel_a"));
                Debug.LogWarning("LOGIN_CANCEL_A");
                break;
            case eLoginType.LOGIN_CANCEL_USER:
                Debug.LogWarning("LOGIN_CANCEL_USER");
                break;
            case eLoginType.LOGIN_FAIL_PRE:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_fail_pre"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_PRE: {0} ::: {1}", strresult, strid));
                break;
            case eLoginType.LOGIN_FAIL_A:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_fail_a"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_A: {0} ::: {1}", strresult, strid));
                break;
            case eLoginType.LOGIN_FAIL:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_fail"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL: {0} ::: {1}", strresult, strid));
                break;
            case eLoginType.LOGIN_FAIL_TOKEN_NULL:
                OpenPopup1Button(LocalizationText.GetText("error_login_token_null"));
                Debug.LogWarning("LOGIN_FAIL_TOKEN_NULL");
                break;
            case eLoginType.LOGIN_FAIL_TOKEN_ERROR:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_token_error"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_TOKEN_ERROR: {0} ::: {1}", strresult, strid));
                break;
            case eLoginType.LOGIN_FAIL_TASK_NULL:
                OpenPopup1Button(LocalizationText.GetText("error_login_task_null"));
                Debug.LogWarning("LOGIN_FAIL_TASK_NULL");
                break;
            case eLoginType.LOGIN_FAIL_TASK_ERROR:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_task_error"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_TASK_ERROR: {0} ::: {1}", strresult, strid));
                break;
            case eLoginType.LOGIN_FAIL_SIGNIN_NULL:
                OpenPopup1Button(LocalizationText.GetText("error_login_signin_null"));
                Debug.LogWarning("LOGIN_FAIL_SIGNIN_NULL");
                break;
            case eLoginType.LOGIN_FAIL_SIGNIN_ERROR:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_signin_error"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_SIGNIN_ERROR: {0} ::: {1}", strresult, strid));
                break;
            default:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_default"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_DEFAULT: {0} ::: {1}", strresult, strid));
                break;
        }
        MainMgr.SLoginFail();
    }

    public static void AuthAnonymous()
    {
        // Reports a guest login success using the token stored in PlayerPrefs and the fixed id
        // "editor".
        AuthResult(eLoginType.AUTH_GUEST, eLoginType.LOGIN_SUCC, PlayerPrefs.GetString("editortoken", "input your token here").Trim(), "editor");
    }
    
    static string strPushToken = "null";

    public void AddLocalPush()
    {
    }

    public void RemoveLocalPush()
    {
    }

    // Util
    public static void OpenPopupCheckNet(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        // Popups go to the in-game UI during play, otherwise to the main screen if it is active;
        // if neither applies, nothing is shown.
        if (B_PLAY)
        {
            GameUIMgr.SOpenPopupCheckNet(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
        else if (MainMgr.IsMain())
        {
            MainMgr.SOpenPopupCheckNet(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
    }
    public static void OpenPopup1Button(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (B_PLAY)
        {
            GameUIMgr.SOpenPopup1Button(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
        else if (MainMgr.IsMain())
        {
            MainMgr.SOpenPopup1Button(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
    }
    public static void OpenPopup2Button(string strmsg, System.Action actionyes = null, System.Action actionno = null, string strtitle = null, string stryes = null, string strno = null)
    {
        if (B_PLAY)
        {
            GameUIMgr.SOpenPopup2Button(strmsg, actionyes, actionno, strtitle, stryes, strno);
        }
        else if (MainMgr.IsMain())
        {
            MainMgr.SOpenPopup2Button(strmsg, actionyes, actionno, strtitle, stryes, strno);
        }
    }
    public static void OpenToast(string strmsg, float ftime = 2f, int itype = 1)
    {
        if (B_PLAY)
        {
            GameUIMgr.SOpenToast(strmsg, ftime, itype);
        }
        else if (MainMgr.IsMain())
        {
            // The main-screen toast takes no type, so itype is dropped there.
            MainMgr.SOpenToast(strmsg, ftime);
        }
    }

    public static void GameFinishDate()
    {
        // Holds the cover camera, pauses battle and saves the play date as one day before the
        // current game time, then stops editor play mode.
        CoverCamera.Hold();
        CreatureBase.SetBattlePause(true);
        DataHandler.PlayData.SaveDate(TimeUtils.Now().AddDays(-1));
        EditorApplication.ExecuteMenuItem("Edit/Play");
    }

    public static void GameFinishOnly()
    {
        CoverCamera.Hold();
        EditorApplication.ExecuteMenuItem("Edit/Play");
    }

    /// <summary>
    /// Outside play only the cover camera is held and the game keeps running. The coroutine is
    /// started by name on the cached instance.
    /// </summary>
    public static void GameFinish()
    {
        CoverCamera.Hold();
        // Notifying shutdown is valid only during play
        if (B_PLAY)
        {
            instance.StartCoroutine("GameFinishProcess");
        }
    }

    IEnumerator GameFinishProcess()
    {
        // Notifying shutdown is valid only during play
        if (B_PLAY)
        {
            NotifyMgr.SSendEndNoti();
        }
        // Three frames pass before the local save and three more before play mode stops.
        yield return null;
        yield return null;
        yield return null;
        DataHandler.SaveData();
        yield return null;
        yield return null;
        yield return null;
        EditorApplication.ExecuteMenuItem("Edit/Play");
    }

    public static void GameFinishSvSave()
    {
        CoverCamera.Hold();
        // Notifying shutdown is valid only during play
        if (B_PLAY)
        {
            instance.StartCoroutine("GameFinishSvSaveProcess");
        }
    }

    IEnumerator GameFinishSvSaveProcess()
    {
        // A 99 second toast stays up while the server save runs.
        GameUIMgr.SOpenToast(LocalizationText.GetText("msg_exitsave"), 99f);
        // Notifying shutdown is valid only during play
        if (B_PLAY)
        {
            NotifyMgr.SSendEndNoti();
        }
        yield return null;
        yield return null;
        yield return null;
        DataHandler.SaveData();
        yield return null;
        yield return null;
        yield return null;
        // The flag is set before the save so that either callback, including one for a save
        // already in flight, clears it.
        bWaitFinish = true;
        Instance.SaveDataToServer();
        // Polls every half second until a save callback clears bWaitFinish, then stops play mode.
        while (bWaitFinish)
        {
            yield return YieldInstructionCache.WaitForSeconds(0.5f);
        }
        EditorApplication.ExecuteMenuItem("Edit/Play");
    }

    public static void GameUpdate()
    { 
        CoverCamera.Hold();
        // Opens the address stored under the localized key "update_google".
        Application.OpenURL(LocalizationText.GetText("update_google"));
    }

    public static void ResetCount()
    {
        // Clears the idle counter so the 300 second sleep countdown starts over; it relies on the
        // cached instance.
        instance.iTouchCount = 0;
    }
}
