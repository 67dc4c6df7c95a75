/*
 * Bootstraps the game scene. Awake stores the instance in a static field, and the Start coroutine
 * then hides the screen behind a cover camera while it initializes the server connection, local
 * data and many subsystems in a fixed order, spreading the work over several frames. It waits
 * until costume setup reports nothing pending before placing the pet, guardian and stage. It then
 * releases the cover and either grants offline rewards or, in test mode, offers a maximum-reward
 * prompt. Chat is finalized on destroy and reconnected when the app resumes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

public class GameMgr : MonoBehaviour
{
    private static GameMgr curMgr;

    private Camera camMain;
    [SerializeField]
    private Camera camUI;

    void Awake()
    {
        curMgr = this;
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so each yield return null defers the
    /// following steps to the next frame.
    /// </summary>
    IEnumerator Start()
    {
        camMain = Camera.main;

        // The cover is held before any setup and released only near the end, so the player never
        // sees a partly built scene.
        CoverCamera.Init();
        CoverCamera.SetCamera(camUI);
        CoverCamera.Hold();

        SvConnectManager.Instance.Init();

        SingleMgr.Instance.Init();
        BuffMgr.Init();

        // Local data is loaded before the addressable and localization steps, and before the later
        // calls that read DataHandler.PlayData.
        DataHandler.InitLocalData();

        AddressableMgr.Init(SingleMgr.I_Server);

        EnhanceMgr.SLocalize();
        BagMgr.SLocalize();
        TreasureMgr.SLocalize();
        SkillMgr.SLocalize();
        PetMgr.SLocalize();
        DungeonMgr.SLocalize();
        GachaMgr.SLocalize();
        CustomizeMgr.SLocalize();
        ShopMgr.SLocalize();
        PassMgr.SLocalize();

        yield return null;

        GameUIMgr.SSetPlayerName();
        GameUIMgr.SSetPlayerTitle(DataHandler.PlayData.playerTitle);
        GameUIMgr.SSetPlayerIcon(DataHandler.PlayData.playerIcon);
        GameUIMgr.SSetPlayerLv();

        BattleMgr.SInit(camMain, camUI);

        yield return null;

        StageMgr.SLocalize();
        SettingMgr.SLocalize();
        MailMgr.SLocalize();
        NoticeMgr.SLocalize();
        ChatMgr.SLocalize();
        AdBuffMgr.SLocalize();
        GameUIMgr.SLocalize();
        ProfileMgr.SLocalize();
        GoodsInfo.SLocalize();
        QuestMgr.SLocalize(true);
        MissionMgr.SLocalize();
        PvpMgr.SLocalize();
        GuardianMgr.SLocalize();
        MaskMgr.SLocalize(true);
        SleepModeMgr.SLocalize();

        yield return null;

        BattleMgr.SResetSkillPreset();

        ChatMgr.SInitializeChat();


        AdBuffMgr.StartSettting();

        yield return null;
        SoundMgr.SPlayBgm(2);
        SingleMgr.SetPlay(true);
        GameUIMgr.SFadeInFullBack(0.5f);

        yield return null;

        BattleMgr.SInitCostume();

        // Polls once per frame until the pending costume count reaches zero, so the pet, guardian
        // and stage are set only after costumes finish.
        while (BattleMgr.I_InitCos > 0)
        {
            yield return null;
        }

        yield return null;

        BattleMgr.SSetPet(DataHandler.PlayData.usePetPreset);
        BattleMgr.SSetGuardian();
        BattleMgr.SInitStage();

        
        
        yield return null;
        CoverCamera.Release();

        yield return null;

        PassMgr.SSetBadge();
        MailMgr.SSetMailCount();
        QuestMgr.SSetBadge();

        if (SettingMgr.SGetTest())
        {
            GameUIMgr.SOpenPopup2Button("현재 테스트모드 사용중 입니다. \n 오프라인 최대 보상을 받으시겠습니까?", offlineTest);
        }
        else
        {
            OpenOffline(SingleMgr.I_OfflineTime);
        }

        DataHandler.isUpdateNotice();
    }

    private void OnDestroy()
    {
        ChatMgr.SFinalizeChat();
    }

    /// <summary>
    /// A pause value of false means the app has resumed, so the chat connection is reopened.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            ChatMgr.SConnectChat();
        }
    }

    private void OpenOffline(int itime)
    {
        // Cleared first, so the same offline time is not rewarded again.
        SingleMgr.I_OfflineTime = 0;

        // Anything shorter than one stage period gives no reward and no popup.
        if (itime < DataHandler.Const.offlineTimeStage)
        {
            return;
        }


        int a_fulltimeStage = itime;
        if (a_fulltimeStage > DataHandler.Const.offlineTimeMax)
        {
            a_fulltimeStage = DataHandler.Const.offlineTimeMax;
        }

        // Counts whole stage periods after capping at offlineTimeMax. For example, with a period
        // of 600 and an itime of 3000, this is 5.
        int a_fulltime = a_fulltimeStage / DataHandler.Const.offlineTimeStage;

        int a_mod = DataHandler.Const.offlineReward;

        var a_chestrateval = (BigInteger)BuffMgr.Instance.GetChestDropRate() + 1000000;
        var a_petboxrateval = (BigInteger)BuffMgr.Instance.GetPetBoxDropRate() + 1000000;

        List<TorbeLor.nGoods> a_reward = new List<TorbeLor.nGoods>();

        var a_curArea = DataHandler.GetArea(DataHandler.PlayData.clearStage);

        BigInteger a_getgold = a_curArea.gold;
        // Rates are scaled by 1,000,000. For example, gold 200 at a rate of 1,500,000 gives 300,
        // and with 5 periods and an offlineReward of 1,000,000 that gives 1,500.
        a_getgold = a_getgold * BuffMgr.Instance.GetGoldDropRate() / 1000000;
        a_getgold = a_getgold * a_fulltime * a_mod / 1000000;
        
        // A zero amount is still listed in the reward popup.
        if (a_getgold >= 0)
            a_reward.Add(new TorbeLor.nGoods(100, 11, a_getgold));
        
        DataHandler.AddGold(TorbeLor.eGoodsGetUse.Offline, a_getgold);

        BigInteger a_getexp = a_curArea.exp;
        a_getexp = a_getexp * BuffMgr.Instance.GetExpDropRate() / 1000000;
        a_getexp = a_getexp * a_fulltime * a_mod / 1000000;
        
        if (a_getexp >= 0)
            a_reward.Add(new TorbeLor.nGoods(101, 0, a_getexp));
        
        DataHandler.AddPlayerExp(a_getexp);
        
        if (DataHandler.GetSysEventTrade().id != 0)
        {
            // One trade ticket per two periods, truncated, so 5 periods give 2 tickets.
            int a_tradeticket = (int)(a_fulltime / 2f * 1f);
            if (a_tradeticket > 0)
            {
                a_reward.Add(new TorbeLor.nGoods(700, 1, a_tradeticket));
                DataHandler.GetPlayEventTrade().item += a_tradeticket;
            }
        }

        if (DataHandler.GetSysEventRaise().id != 0)
        {
            // One ticket per ten periods, so fewer than 10 periods give none and the entry is
            // skipped.
            int a_raiseticket = (int)(a_fulltime / 10f * 1f);
            if (a_raiseticket > 0)
            {
                a_reward.Add(new TorbeLor.nGoods(701, 1, a_raiseticket));
                DataHandler.GetPlayEventRaise().item += a_raiseticket;
            }
        }

        if (DataHandler.GetSysEventRoulette().id != 0)
        {
            int a_rouletteticket = (int)(a_fulltime / 10f * 1f);
            if (a_rouletteticket > 0)
            {
                a_reward.Add(new TorbeLor.nGoods(702, 1, a_rouletteticket));
                DataHandler.GetPlayEventRoulette().item += a_rouletteticket;
            }
        }

        // Gold, exp and tickets are already credited; the popup only shows the raw time and the
        // list.
        GameUIMgr.SOpenPopupOffline(itime, a_reward);
    }

    private void offlineTest()
    {
        // Passes 60*60*24, which the offlineTimeMax cap may then reduce.
        OpenOffline(60 * 60 * 24);
    }

}
