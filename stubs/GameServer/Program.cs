// Stand-in for the game's server: answers the paths the client calls, on localhost only, with the plainest in-memory state per user.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using IVServerFormat;
using TorbeLor;

// GameServer [PORT [NOTICE ["yyyy-MM-dd HH:mm:ss"]]]: a NOTICE turns game/info's update notice on, from the given time (default now)
int iport = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5080;
dGame game = new dGame();
if (args.Length > 1)
{
    game.isNotice = true;
    game.updateMsg = args[1];
    game.updateStartAt = args.Length > 2 ? DateTime.ParseExact(args[2], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : DateTime.Now;
}

WebApplicationBuilder builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls("http://localhost:" + iport);
WebApplication app = builder.Build();
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("GameServer listening on http://localhost:" + iport + "/"));

app.MapGet("/game/info", (RequestDelegate)(ctx => GameServer.Write(ctx, 200, game)));
app.MapPost("/user/save", GameServer.Post<nSaveData>(GameServer.UserSave));
app.MapPost("/quest/daily", GameServer.Post<nIdLv>(GameServer.QuestDaily));
app.MapPost("/quest/dailyall", GameServer.Post<nIdCnts>(GameServer.QuestDailyAll));
app.MapPost("/quest/repeat", GameServer.Post<nIdCnt>(GameServer.QuestRepeat));
app.MapPost("/quest/repeatall", GameServer.Post<nIdCnts>(GameServer.QuestRepeatAll));
app.MapPost("/quest/grow", GameServer.Post<nIdLv>(GameServer.QuestGrow));
app.MapPost("/relic/enhance", GameServer.Post<nMaskEnhancePost>(GameServer.RelicEnhance));
app.MapPost("/enhance/point", GameServer.Post<nIdLv>(GameServer.EnhancePoint));
app.MapPost("/bag/use", GameServer.Post<nIdCnt>(GameServer.BagUse));
app.MapPost("/event/trade", GameServer.Post<nIdCnt>(GameServer.EventTrade));
app.MapPost("/mission/clear", GameServer.Post<nIdLv>(GameServer.MissionClear));
app.MapPost("/attend/get", GameServer.Post<AttendTypeRequest>(GameServer.AttendGet));
app.MapPost("/attend/check", GameServer.Post<nIdCnts>(GameServer.AttendCheck));
app.Run();

class SvFail : Exception
{
    public readonly eErrorCode code;

    public SvFail(eErrorCode ecode, string strmsg) : base(strmsg)
    {
        code = ecode;
    }
}

static class GameServer
{
    const string HeaderUserId = "X-User-Id";
    const int I_DiamondId = 3;
    const int I_BoxDia = 10;            // each box: 10 free diamonds
    const int I_TradeCost = 10;         // tickets are traded 10 at a time, 1 diamond a ticket
    const int I_MissionStage = 100;     // mission n: clear stage 100 + n
    const int I_MissionDia = 20;
    const int I_GrowDia = 10;
    const int I_AttendDaily = 2;        // the every-day attend starts over after its last day

    static readonly dQuest[] sysDailys = dQuest.LocalDatasDaily();
    static readonly dQuest[] sysRepeats = dQuest.LocalDatasRepeat();
    static readonly dSysRelic[] sysRelics = dSysRelic.LocalDatas();
    static readonly dRelicEnhanceProp[] sysRelicProps = dRelicEnhanceProp.LocalDatas();
    static readonly dCharStat[] sysPoints = dCharStat.LocalLvPoints();
    static readonly dSysAttend[] sysAttends = dSysAttend.LocalDatas();
    static readonly dSysEvent sysTrade = dSysEvent.LocalTrade();

    static readonly ConcurrentDictionary<string, User> dicUsers = new ConcurrentDictionary<string, User>();

    public class User
    {
        // the last user/save, changed by each call; a new user starts with a new account's data
        public nSaveData save = new nSaveData() { playUser = new cPlayData(), playCurrency = new cGoodsData(), playRecordDaily = new cDailyRecord(), playRecordTotal = new cTotalRecord() };
        public DateTime dtDaily;
        public readonly Dictionary<int, cQuestDaily> dicDaily = new Dictionary<int, cQuestDaily>();
        public readonly Dictionary<int, cQuestRepeat> dicRepeat = new Dictionary<int, cQuestRepeat>();
        public readonly Dictionary<int, cPlayRelic> dicRelic = new Dictionary<int, cPlayRelic>();
        public readonly Dictionary<int, int> dicPointLv = new Dictionary<int, int>();
        public readonly Dictionary<int, int> dicAttendDay = new Dictionary<int, int>();
        public readonly Dictionary<int, DateTime> dicAttendLast = new Dictionary<int, DateTime>();
        public readonly HashSet<int> setGrow = new HashSet<int>();
        public int iMissionLast;
    }

    public static RequestDelegate Post<T>(Func<User, T, object> action)
    {
        return ctx => Answer(ctx, action);
    }

    static async Task Answer<T>(HttpContext ctx, Func<User, T, object> action)
    {
        string struser = ctx.Request.Headers[HeaderUserId];
        string strbody = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
        object answer;
        int istatus = 200;
        try
        {
            if (string.IsNullOrEmpty(struser))
            {
                throw new SvFail(eErrorCode.INVALID_USER, "no user id");
            }
            T request;
            try
            {
                request = (T)AsteriskCode.DecodeJson(strbody, typeof(T));
            }
            catch (Exception e)
            {
                throw new SvFail(eErrorCode.BAD_REQUEST_VALIDATION, e.Message);
            }
            if (request == null)
            {
                throw new SvFail(eErrorCode.BAD_REQUEST_VALIDATION, "empty request");
            }
            User user = dicUsers.GetOrAdd(struser, key => new User());
            lock (user)
            {
                answer = action(user, request);
            }
        }
        catch (SvFail e)
        {
            istatus = e.code == eErrorCode.INVALID_USER ? 401 : 400;
            answer = new SvError(e.code, e.Message);
        }
        await Write(ctx, istatus, answer);
    }

    public static Task Write(HttpContext ctx, int istatus, object answer)
    {
        byte[] body = AsteriskCode.EncodeJson(answer);
        ctx.Response.StatusCode = istatus;
        ctx.Response.ContentType = "application/json";
        return ctx.Response.Body.WriteAsync(body, 0, body.Length);
    }

    static cGoodsData Currency(User user)
    {
        return user.save.playCurrency;
    }

    // diamonds are the currency the server gives; gold stays the client's (it comes back with the next save)
    static void AddRewards(cGoodsData goods, nReward[] rewards, int itimes)
    {
        foreach (nReward reward in rewards)
        {
            if (reward.rewardType == (int)ePropertyType.DIAMOND && reward.rewardId == I_DiamondId)
            {
                goods.diaFree += (int)reward.rewardCount * itimes;
            }
        }
    }

    static nGoods[] GiveDiamonds(User user, int icount)
    {
        Currency(user).diaFree += icount;
        return new nGoods[] { new nGoods((int)ePropertyType.DIAMOND, I_DiamondId, icount) };
    }

    public static object UserSave(User user, nSaveData request)
    {
        if (request.playUser == null || request.playCurrency == null || request.playRecordDaily == null || request.playRecordTotal == null)
        {
            throw new SvFail(eErrorCode.BAD_REQUEST_VALIDATION, "save without user, currency or records");
        }
        user.save = request;
        // no mailbox: nothing sends mail
        return new nSaveReturn() { mailCount = 0 };
    }

    #region Quest
    // daily quests start over each day (server's local date)
    static cQuestDaily DailyPlay(User user, int id)
    {
        if (user.dtDaily != DateTime.Now.Date)
        {
            user.dtDaily = DateTime.Now.Date;
            user.dicDaily.Clear();
        }
        cQuestDaily play;
        if (!user.dicDaily.TryGetValue(id, out play))
        {
            play = new cQuestDaily() { id = id };
            user.dicDaily[id] = play;
        }
        return play;
    }

    static cQuestRepeat RepeatPlay(User user, int id)
    {
        cQuestRepeat play;
        if (!user.dicRepeat.TryGetValue(id, out play))
        {
            play = new cQuestRepeat() { id = id };
            user.dicRepeat[id] = play;
        }
        return play;
    }

    static bool ClaimDaily(User user, int id)
    {
        dQuest quest = Array.Find(sysDailys, x => x.id == id);
        if (quest == null)
        {
            throw new SvFail(eErrorCode.BAD_REQUEST_VALIDATION, "no daily quest " + id);
        }
        cQuestDaily play = DailyPlay(user, id);
        if (play.cond == (int)eAchvCond.COMP)
        {
            return false;
        }
        play.cond = (int)eAchvCond.COMP;
        AddRewards(user.save.playCurrency, quest.rewards, 1);
        return true;
    }

    // the client checks the progress; the server takes the rounds it asks
    static int ClaimRepeat(User user, int id, int icnt)
    {
        dQuest quest = Array.Find(sysRepeats, x => x.id == id);
        if (quest == null)
        {
            throw new SvFail(eErrorCode.BAD_REQUEST_VALIDATION, "no repeat quest " + id);
        }
        if (icnt <= 0)
        {
            return 0;
        }
        RepeatPlay(user, id).cnt += icnt;
        AddRewards(user.save.playCurrency, quest.rewards, icnt);
        return icnt;
    }

    public static object QuestDaily(User user, nIdLv request)
    {
        if (!ClaimDaily(user, request.sid))
        {
            throw new SvFail(eErrorCode.NOT_MATCHED_QUEST, "daily quest " + request.sid + " not claimable");
        }
        return new QuestDailyReturn() { playCurrency = user.save.playCurrency, playQuestDaily = DailyPlay(user, request.sid) };
    }

    // every claimable one of those asked; the answer holds every daily quest (the client counts the completed ones)
    public static object QuestDailyAll(User user, nIdCnts request)
    {
        if (request.sids == null || request.sids.Count(id => ClaimDaily(user, id)) == 0)
        {
            throw new SvFail(eErrorCode.NOT_MATCHED_QUEST, "no daily quest claimable");
        }
        return new QuestDailyAllReturn() { playCurrency = user.save.playCurrency, playQuestDaily = sysDailys.Select(x => DailyPlay(user, x.id)).ToArray() };
    }

    public static object QuestRepeat(User user, nIdCnt request)
    {
        if (ClaimRepeat(user, request.sid, request.cnt) == 0)
        {
            throw new SvFail(eErrorCode.NOT_MATCHED_QUEST, "repeat quest " + request.sid + " not claimable");
        }
        return new QuestRepeatReturn() { playCurrency = user.save.playCurrency, playQuestRepeat = RepeatPlay(user, request.sid) };
    }

    public static object QuestRepeatAll(User user, nIdCnts request)
    {
        if (request.sids == null || request.cnts == null || request.sids.Length != request.cnts.Length)
        {
            throw new SvFail(eErrorCode.BAD_REQUEST_VALIDATION, "sids and cnts differ");
        }
        if (request.sids.Select((id, i) => ClaimRepeat(user, id, request.cnts[i])).Sum() == 0)
        {
            throw new SvFail(eErrorCode.NOT_MATCHED_QUEST, "no repeat quest claimable");
        }
        return new QuestRepeatAllReturn() { playCurrency = user.save.playCurrency, playQuestRepeat = sysRepeats.Select(x => RepeatPlay(user, x.id)).ToArray() };
    }

    // grow mission quests: each id rewards once
    public static object QuestGrow(User user, nIdLv request)
    {
        if (!user.setGrow.Add(request.sid))
        {
            throw new SvFail(eErrorCode.UNABLE_REWARD, "grow quest " + request.sid + " already taken");
        }
        return new QuestGrowReturn() { rewards = GiveDiamonds(user, I_GrowDia), playCurrency = user.save.playCurrency };
    }
    #endregion

    // the next part goes up a level for condMight (the ancient part only when the roll at dRelicEnhanceProp's rate for
    // its level succeeds; a failed roll stays at the ancient part for the next try, a success starts over at part 1)
    public static object RelicEnhance(User user, nMaskEnhancePost request)
    {
        dSysRelic[] parts = sysRelics.Where(x => x.relicType == request.relicType).OrderBy(x => x.part).ToArray();
        if (parts.Length == 0)
        {
            throw new SvFail(eErrorCode.BAD_REQUEST_VALIDATION, "no relic type " + request.relicType);
        }
        cGoodsData goods = Currency(user);
        cPlayRelic relic;
        if (!user.dicRelic.TryGetValue(request.relicType, out relic))
        {
            relic = new cPlayRelic() { relicType = request.relicType, assistLv1 = 1, assistLv2 = 1, assistLv3 = 1, assistLv4 = 1, ancientLv = 1, nextRelic = 1 };
            user.dicRelic[request.relicType] = relic;
        }
        int[] lvs = new int[] { relic.assistLv1, relic.assistLv2, relic.assistLv3, relic.assistLv4, relic.ancientLv };
        if (lvs[parts.Length - 1] >= parts[parts.Length - 1].maxLv)
        {
            throw new SvFail(eErrorCode.NOT_MATCHED_SPEC, "relic at max level");
        }
        int ipart = relic.nextRelic - 1;
        int iprice = parts[ipart].buyingCnt + parts[ipart].buyingCntInc * lvs[ipart];
        if (goods.condMight < iprice)
        {
            throw new SvFail(eErrorCode.NOT_ENOUGH_CURRENCY, "condMight " + goods.condMight + " < " + iprice);
        }
        goods.condMight -= iprice;
        if (ipart < parts.Length - 1 || Random.Shared.Next(1000000) < Array.Find(sysRelicProps, x => x.lv == relic.ancientLv).prop)
        {
            lvs[ipart] = Math.Min(lvs[ipart] + 1, parts[ipart].maxLv);
            relic.nextRelic = ipart < parts.Length - 1 ? relic.nextRelic + 1 : 1;
        }
        relic.assistLv1 = lvs[0];
        relic.assistLv2 = lvs[1];
        relic.assistLv3 = lvs[2];
        relic.assistLv4 = lvs[3];
        relic.ancientLv = lvs[4];
        return new nMaskEnhanceReturn() { playCurrency = goods, playRelic = relic };
    }

    // point stats: a level per stat (from 0), the price of dCharStat.LocalLvPoints() in points
    public static object EnhancePoint(User user, nIdLv request)
    {
        dCharStat stat = Array.Find(sysPoints, x => x.sid == request.sid);
        if (stat == null)
        {
            throw new SvFail(eErrorCode.BAD_REQUEST_VALIDATION, "no point stat " + request.sid);
        }
        cGoodsData goods = Currency(user);
        int ilv;
        user.dicPointLv.TryGetValue(request.sid, out ilv);
        if (request.lv != ilv + 1 || request.lv > stat.maxLv)
        {
            throw new SvFail(eErrorCode.NOT_MATCHED_USERDATA, "point stat " + request.sid + " is level " + ilv + " of " + stat.maxLv);
        }
        int iprice = (int)stat.buyingCount + stat.buyingCntInc * ilv;
        if (goods.point < iprice)
        {
            throw new SvFail(eErrorCode.NOT_ENOUGH_CURRENCY, "point " + goods.point + " < " + iprice);
        }
        goods.point -= iprice;
        user.dicPointLv[request.sid] = request.lv;
        return new nCharEnhancePointReturn() { playCurrency = goods, playCharEnhancePoint = new nIdLv(request.sid) { lv = request.lv } };
    }

    // boxes as the last save counts them
    public static object BagUse(User user, nIdCnt request)
    {
        nIdCnt box = user.save.playBox == null ? null : Array.Find(user.save.playBox, x => x.sid == request.sid);
        if (request.cnt <= 0 || box == null || box.cnt < request.cnt)
        {
            throw new SvFail(eErrorCode.NOT_ENOUGH_CURRENCY, "not " + request.cnt + " of box " + request.sid);
        }
        box.cnt -= request.cnt;
        return new BagUseReturn() { rewards = GiveDiamonds(user, I_BoxDia * request.cnt), playBox = new nIdCnt(box.sid, box.cnt), playCurrency = user.save.playCurrency };
    }

    // tickets as the last save counts them
    public static object EventTrade(User user, nIdCnt request)
    {
        if (sysTrade.id == 0 || request.sid != sysTrade.id || request.cnt <= 0 || request.cnt % I_TradeCost != 0)
        {
            throw new SvFail(eErrorCode.BAD_REQUEST_VALIDATION, "no trade " + request.sid + " of " + request.cnt);
        }
        if (user.save.playEventTrade == null || user.save.playEventTrade.item < request.cnt)
        {
            throw new SvFail(eErrorCode.NOT_ENOUGH_CURRENCY, "not " + request.cnt + " tickets");
        }
        user.save.playEventTrade.item -= request.cnt;
        return new EventTradeReturn() { rewards = GiveDiamonds(user, request.cnt), playEventTrade = new cEventItem() { item = user.save.playEventTrade.item }, playCurrency = user.save.playCurrency };
    }

    // a mission cleared again gives nothing; the answer names the mission now open
    public static object MissionClear(User user, nIdLv request)
    {
        if (user.save.playUser.clearStage < I_MissionStage + request.sid)
        {
            throw new SvFail(eErrorCode.NOT_MATCHED_STAGE, "stage " + (I_MissionStage + request.sid) + " not cleared");
        }
        nGoods[] rewards = new nGoods[0];
        if (request.sid > user.iMissionLast)
        {
            user.iMissionLast = request.sid;
            rewards = GiveDiamonds(user, I_MissionDia);
        }
        return new MissionClearReturn() { rewards = rewards, missionId = user.iMissionLast + 1, playCurrency = user.save.playCurrency };
    }

    #region Attend
    static dSysAttend SysAttend(int itype)
    {
        dSysAttend sys = Array.Find(sysAttends, x => x.attendType == itype);
        if (sys == null)
        {
            throw new SvFail(eErrorCode.BAD_REQUEST_VALIDATION, "no attend type " + itype);
        }
        return sys;
    }

    static nAttendState AttendState(User user, dSysAttend sys)
    {
        int iday;
        DateTime dtlast;
        user.dicAttendDay.TryGetValue(sys.attendType, out iday);
        user.dicAttendLast.TryGetValue(sys.attendType, out dtlast);
        bool bcheck = dtlast == DateTime.Now.Date;
        if (!bcheck && sys.attendType == I_AttendDaily && iday >= sys.rewards.Length)
        {
            iday = 0;
        }
        return new nAttendState() { attendType = sys.attendType, day = iday, isCheck = bcheck };
    }

    public static object AttendCheck(User user, nIdCnts request)
    {
        if (request.sids == null)
        {
            throw new SvFail(eErrorCode.BAD_REQUEST_VALIDATION, "no attend types");
        }
        return new AttendCheckReturn() { playAttend = request.sids.Select(x => AttendState(user, SysAttend(x))).ToArray() };
    }

    // gold rewards are added by the client itself
    public static object AttendGet(User user, AttendTypeRequest request)
    {
        dSysAttend sys = SysAttend(request.attendType);
        cGoodsData goods = Currency(user);
        nAttendState state = AttendState(user, sys);
        if (state.isCheck || state.day >= sys.rewards.Length)
        {
            throw new SvFail(eErrorCode.UNABLE_REWARD, state.isCheck ? "attend taken today" : "every attend day taken");
        }
        user.dicAttendDay[sys.attendType] = state.day + 1;
        user.dicAttendLast[sys.attendType] = DateTime.Now.Date;
        AddRewards(goods, sys.rewards[state.day].rewards, 1);
        return new AttendInfoReturn() { playCurrency = goods };
    }
    #endregion
}
