/*
 * Shows the current mission on the main screen and claims its reward from the server. Mission n
 * asks the player to clear stage 100 + n. The mission number comes from the record's missionLv and
 * is written back whenever it changes. A click first saves pending data when needed, and otherwise
 * claims. The claim posts the mission id, applies the returned currency and rewards, moves to the
 * mission the server names and refreshes the badge, holding the cover camera until the answer
 * arrives.
 */
using UnityEngine;
using TMPro;
using TorbeLor;
using IVServerFormat;

public class MissionMgr : MonoBehaviour
{
    private static MissionMgr curMgr;

    // mission n: clear stage I_StageBase + n
    private const int I_StageBase = 100;

    [SerializeField] private TextMeshProUGUI txtMainT;

    private TextMeshProUGUI txtCond;
    private GameObject goBadge;

    private dQuest mission = new dQuest();

    nIdLv SVMissionRequest = new nIdLv();

    void Awake()
    {
        curMgr = this;
    }

    public static void SLocalize()
    {
        if (curMgr != null)
        {
            curMgr.Localize();
        }
    }

    private void Localize()
    {
        txtMainT.text = LocalizationText.GetText("mission_title");
        txtCond = txtMainT.transform.parent.Find("txtCond").GetComponent<TextMeshProUGUI>();
        goBadge = txtMainT.transform.parent.Find("badge").gameObject;

        // missionLv counts finished missions, so missionLv 4 shows mission 5 with the condition
        // stage 105.
        SetMission(DataHandler.GetTotalRecord().missionLv + 1);
        RefreshMission();
    }

    private void SetMission(int id)
    {
        // Writing missionLv here keeps the record in step with the shown mission.
        DataHandler.GetTotalRecord().missionLv = id - 1;
        mission.id = id;
        mission.condType = eCondition.StageClear;
        mission.condValue = I_StageBase + id;
    }

    private bool IsClear()
    {
        // A result of 1 or more counts as cleared. The badge and ClearMission both rely on this
        // check.
        return DataHandler.isClearAchievements(new nAchivement(mission, eContentType.DailyQuest), 0) >= 1;
    }

    public static void SRefreshMission()
    {
        if (curMgr != null)
        {
            curMgr.RefreshMission();
        }
    }

    private void RefreshMission()
    {
        // Before Localize has found the texts, a refresh does nothing.
        if (txtCond == null)
        {
            return;
        }
        txtCond.text = FormatString.TextCondition(mission.condType, mission.condValue);
        goBadge.SetActive(IsClear());
    }

    public void OnClickMission()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        if (DataHandler.IsNeedDataSave) SingleMgr.SaveDataMission();
        else ClearMission();
    }

    public static void SClearMission()
    {
        if (curMgr != null)
        {
            curMgr.ClearMission();
        }
    }

    private void ClearMission()
    {
        // Nothing is sent unless the condition is met, and the cover camera is not held in that
        // case.
        if (!IsClear())
        {
            return;
        }

        CoverCamera.Hold();
        SVMissionRequest = new nIdLv(mission.id);
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("mission/clear"), typeof(MissionClearReturn),
                                                    AMissionClearSucc, AMissionClearFail, SVMissionRequest, true, true, -1);
    }

    void AMissionClearSucc(object result, object request)
    {
        MissionClearReturn rtn = result as MissionClearReturn;
        // A missing or wrongly typed result goes through the failure path, so the cover camera is
        // still released.
        if (rtn == null)
        {
            AMissionClearFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        DataHandler.SetGoods(rtn.playCurrency, true);
        if (rtn.rewards != null && rtn.rewards.Length > 0)
        {
            GameUIMgr.SOpenPopupGoods(rtn.rewards);
        }
        // The next mission comes from the server's answer rather than from id + 1.
        SetMission(rtn.missionId);

        SingleMgr.CheckSaveData(true);
        RefreshMission();
        CoverCamera.Release();
    }

    void AMissionClearFail(SvError error, object request)
    {
        CoverCamera.Release();
    }
}
