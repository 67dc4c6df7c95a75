/*
 * Shows one day's slot in an attendance reward list and lets the player claim that day's reward
 * from the server. SetDay stores the slot's one-based day and labels it. SetIconWithDay compares
 * that day with a given day to set the lock, badge and button state, and SetGoods and
 * SetSecendGoods draw the first and second reward icons. CheckAttend builds an AttendTypeRequest,
 * holds the cover camera and posts the request. On success, the callback looks up that day's
 * rewards in the attendance table, shows them in a popup, grants them and switches the slot to its
 * claimed state.
 */
using TorbeLor;
using IVServerFormat;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GoodsAttendItem : GoodsItem
{
    /// <summary>
    /// Button on this same object. It is enabled only while the slot's reward can be claimed, and
    /// it is disabled again after a successful claim.
    /// </summary>
    private Button selfBtn;
    protected TextMeshProUGUI txtDay;
    protected GameObject objLock;
    protected GameObject badge;
    protected Image imgIcon_2;
    /// <summary>
    /// One-based day this slot represents, set by SetDay, and 0 until then. AAttendCheckSucc uses
    /// thisDay - 1 as an array index, so SetDay must run with a day of at least 1 before a claim.
    /// </summary>
    private int thisDay = 0;

    /// <summary>
    /// Built by CheckAttend and kept until the server answers, because the success callback reads
    /// its attendType to decide which badge to turn off. The failure path sets it back to null.
    /// </summary>
    private AttendTypeRequest SVAttendKind;

    /// <summary>
    /// Children are found by their exact names (txtDay, lock, badge, icon (1)). Transform.Find
    /// returns null for a missing name, so renaming one in the prefab makes the following
    /// GetComponent or gameObject access throw.
    /// </summary>
    protected override void Init() {
        base.Init();
        this.txtDay = base.transform.Find("txtDay").GetComponent<TextMeshProUGUI>();
        this.objLock = base.transform.Find("lock").gameObject;
        this.badge = base.transform.Find("badge").gameObject;
        this.selfBtn = base.GetComponent<Button>();
        this.imgIcon_2 = base.transform.Find("icon (1)").GetComponent<Image>();
    }

    /// <summary>
    /// Runs Init lazily on first use, so SetDay can be called on a freshly spawned item. The day is
    /// formatted into the localized attend_day text.
    /// </summary>
    public void SetDay(int day) {
        if (this.txtDay == null) this.Init();
        this.txtDay.text = FormatString.StringFormat(LocalizationText.GetText("attend_day"), day);
        thisDay = day;

    }

    /// <summary>
    /// Starts with the badge hidden and the button disabled, then derives the state from day and
    /// returns whether the badge ended up shown. Example with thisDay 4: day 3 hides the lock (4
    /// &gt; 3), and when isNotCkeck is true, 4 - 1 == 3, so the badge shows and the button becomes
    /// clickable. Day 4 or day 5 shows the lock. It uses selfBtn and badge without a lazy Init, so
    /// SetDay or SetGoods must have run first.
    /// </summary>
    public bool SetIconWithDay(bool isNotCkeck,int day) {
        this.selfBtn.interactable = false;
        this.badge.SetActive(false);

        if(thisDay > day) {
            objLock.SetActive(false);
        } else {
            objLock.SetActive(true);
        }

        if(isNotCkeck&&thisDay - 1 == day) {
            this.badge.SetActive(true);
            this.selfBtn.interactable = true;
        }
        return this.badge.activeSelf;
    }
    /// <summary>
    /// Reports the badge state as last set by SetIconWithDay or by a successful claim.
    /// </summary>
    public bool GetBadge() {
        return this.badge.activeSelf;
    }

    /// <summary>
    /// Draws the first reward, running Init first if imgIcon is still unset. A negative count
    /// blanks the count text. The switch chooses which rarity parts to show by goods type, and bpvp
    /// clears the background color after the switch.
    /// </summary>
    public override void SetGoods(int itype, int icode, System.Numerics.BigInteger icount, bool bpvp = false) {
        if (this.imgIcon == null) this.Init();
        if (icount < 0) {
            this.txtCount.text = null;
        } else {
            this.txtCount.text = icount.ToString();
        }
        this.imgIcon.sprite = AddressableMgr.GetIcon(itype, icode);

        switch (itype) {
            case (int)eGoodsType.g031Gold:
            case (int)eGoodsType.g032Soul:
            case (int)eGoodsType.g073CompetCoin:
                this.imgIcon.enabled = true;
                this.imgRarity.enabled = false;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = false;
                this.txtRarity.enabled = false;
                break;
            case (int)eGoodsType.g020Weapon:
            case (int)eGoodsType.g021Armor:
            case (int)eGoodsType.g022EquipStoneFire:
            case (int)eGoodsType.g023EquipStoneIce:
            case (int)eGoodsType.g024EquipStoneLand:
            case (int)eGoodsType.g025EquipStoneElec:
            case (int)eGoodsType.g026EquipStoneWind:
                // Gear rarity indexes both the color array and the label array. Grade sets how
                // many stars light: grade 3 enables stars 0, 1 and 2 and disables the rest.
                dGear Tbl_Gear = DataHandler.GetGearEquip(itype, icode);
                this.imgIcon.enabled = true;
                this.imgRarity.color = Global.CLR_RarityFront[Tbl_Gear.rarity];
                this.imgRarity.enabled = true;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = a < Tbl_Gear.grade;
                this.txtRarity.text = Global.STR_Rarity[Tbl_Gear.rarity];
                this.txtRarity.enabled = true;
                break;
            case (int)eGoodsType.g041SpiritGear:
                this.imgIcon.enabled = true;
                int r = DataHandler.GetPetRarity(icode);
                this.imgRarity.color = Global.CLR_RarityFront[r];
                this.imgRarity.enabled = true;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = false;
                this.txtRarity.text = Global.STR_Rarity[r];
                this.txtRarity.enabled = true;
                break;
            case (int)eGoodsType.g042Pet:
                this.imgIcon.enabled = true;
                // A negative pet code skips the rarity lookup and hides all rarity parts.
                if (icode < 0) {
                    this.imgRarity.enabled = false;
                    for (int a = 0; a < this.imgStars.Length; a++)
                        this.imgStars[a].enabled = false;
                    this.txtRarity.enabled = false;
                } else {
                    int rarity = DataHandler.GetPetRarity(icode);
                    this.imgRarity.color = Global.CLR_RarityFront[rarity];
                    this.imgRarity.enabled = true;
                    for (int a = 0; a < this.imgStars.Length; a++)
                        this.imgStars[a].enabled = false;
                    this.txtRarity.text = Global.STR_Rarity[rarity];
                    this.txtRarity.enabled = true;
                }
                break;
            case (int)eGoodsType.g051SpiritSkill:
            case (int)eGoodsType.g052SkillPassive:
                this.imgIcon.enabled = true;
                int rrr = DataHandler.GetSkillRarity(itype, icode);
                this.imgRarity.color = Global.CLR_RarityFront[rrr];
                this.imgRarity.enabled = true;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = false;
                this.txtRarity.text = Global.STR_Rarity[rrr];
                this.txtRarity.enabled = true;
                break;
            case (int)eGoodsType.g071Tresure:
            case (int)eGoodsType.g072Emblem:
            case (int)eGoodsType.g074Flag:
                this.imgIcon.enabled = false;
                this.imgRarity.enabled = false;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = false;
                this.txtRarity.enabled = false;
                break;
            case (int)eGoodsType.g421EnforcePotion:
            case (int)eGoodsType.g422EnforceTarget:
                this.imgIcon.enabled = true;
                this.imgRarity.enabled = false;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = false;
                this.txtRarity.enabled = false;
                break;
            case (int)eGoodsType.g210Box:
                dBox Tbl_Box = DataHandler.GetBox(icode);
                this.imgIcon.enabled = true;
                // Only the box case turns off imgSpirit; other types leave it as it was.
                this.imgSpirit.enabled = false;
                // A box rarity of 0 or less hides the rarity image, the stars and the label
                // instead of indexing the rarity arrays.
                if (Tbl_Box.rarity <= 0) {
                    this.imgRarity.enabled = false;
                    for (int a = 0; a < this.imgStars.Length; a++)
                        this.imgStars[a].enabled = false;
                    this.txtRarity.enabled = false;
                } else {
                    this.imgRarity.color = Global.CLR_RarityFront[Tbl_Box.rarity];
                    this.imgRarity.enabled = true;
                    for (int a = 0; a < this.imgStars.Length; a++)
                        this.imgStars[a].enabled = a < Tbl_Box.grade;
                    this.txtRarity.text = Global.STR_Rarity[Tbl_Box.rarity];
                    this.txtRarity.enabled = true;
                }
                break;
            case (int)eGoodsType.g995Random:
            default:
                this.imgIcon.enabled = true;
                this.imgRarity.enabled = false;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = false;
                this.txtRarity.enabled = false;
                break;
        }

        if (bpvp) {
            this.imgBg.color = Color.clear;
        }
    }

    /// <summary>
    /// Fills the second icon slot and activates its object. The Image itself is disabled only for
    /// treasure, emblem and flag types and enabled for every other type. Init runs first if imgIcon
    /// is unset, as in SetGoods.
    /// </summary>
    public void SetSecendGoods(int itype, int icode, System.Numerics.BigInteger icount) {

        if (this.imgIcon == null) this.Init();

        imgIcon_2.sprite = AddressableMgr.GetIcon(itype, icode);
        this.imgIcon_2.gameObject.SetActive(true);
        switch (itype) {
            case (int)eGoodsType.g031Gold:
            case (int)eGoodsType.g032Soul:
            case (int)eGoodsType.g073CompetCoin:
                this.imgIcon_2.enabled = true;
                break;
            case (int)eGoodsType.g020Weapon:
            case (int)eGoodsType.g021Armor:
            case (int)eGoodsType.g022EquipStoneFire:
            case (int)eGoodsType.g023EquipStoneIce:
            case (int)eGoodsType.g024EquipStoneLand:
            case (int)eGoodsType.g025EquipStoneElec:
            case (int)eGoodsType.g026EquipStoneWind:
                dGear Tbl_Gear = DataHandler.GetGearEquip(itype, icode);
                this.imgIcon_2.enabled = true;
                break;
            case (int)eGoodsType.g041SpiritGear:
                this.imgIcon_2.enabled = true;
                break;
            case (int)eGoodsType.g042Pet:
                this.imgIcon_2.enabled = true;
                break;
            case (int)eGoodsType.g051SpiritSkill:
            case (int)eGoodsType.g052SkillPassive:
                this.imgIcon_2.enabled = true;
                break;
            case (int)eGoodsType.g071Tresure:
            case (int)eGoodsType.g072Emblem:
            case (int)eGoodsType.g074Flag:
                this.imgIcon_2.enabled = false;
                break;
            case (int)eGoodsType.g421EnforcePotion:
            case (int)eGoodsType.g422EnforceTarget:
                this.imgIcon_2.enabled = true;
                break;
            case (int)eGoodsType.g210Box:
                dBox Tbl_Box = DataHandler.GetBox(icode);
                this.imgIcon_2.enabled = true;
                break;
            default:
                this.imgIcon_2.enabled = true;
                break;
        }
    }
    /// <summary>
    /// The request's attendType is one higher than AttendMgr.GetAttendType(), while the reward
    /// table in AAttendCheckSucc is indexed by the unshifted value. For example, type index 1 is
    /// sent as attendType 2.
    /// </summary>
    public void CheckAttend() {
        SVAttendKind = new AttendTypeRequest();
        SVAttendKind.attendType = AttendMgr.GetAttendType() + 1;
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        this.ASvAttendCheck();
    }

    /// <summary>
    /// Holds the cover camera before posting SVAttendKind to attend/get, expecting an
    /// AttendInfoReturn. Each callback path releases the hold, so any new exit path must call
    /// CoverCamera.Release too.
    /// </summary>
    private void ASvAttendCheck() {
        CoverCamera.Hold();
        SvConnectManager.Instance.RequestSvPost(true, 0,
            UrlApi.GetUrl("attend/get"), typeof(AttendInfoReturn),
            this.AAttendCheckSucc, this.AAttendCheckFail,
            this.SVAttendKind, true, true);
    }
    /// <summary>
    /// Releases the hold taken in ASvAttendCheck and drops the pending request. The badge and
    /// button are left as they were, so the slot can be pressed again.
    /// </summary>
    private void AAttendCheckFail(SvError error, object request) {
        CoverCamera.Release();
        SVAttendKind = null;
    }
    private void AAttendCheckSucc(object result, object request) {
        AttendInfoReturn returnData = result as AttendInfoReturn;

        // A result that is not an AttendInfoReturn is handled as a failure with NULL_OR_EMPTY,
        // which also releases the camera hold.
        if (returnData == null) {
            this.AAttendCheckFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        // This day's reward entries come from the attendance table at [attend type][thisDay - 1].
        // Only entries 0 and 1 are used, giving a one- or two-item array.
        nGoods[] goods = new nGoods[1];

        if (DataHandler.GetSysAttend()[AttendMgr.GetAttendType()].rewards[thisDay - 1].rewards.Length > 1)
        {
            goods = new nGoods[2];
            nReward reward_1 = DataHandler.GetSysAttend()[AttendMgr.GetAttendType()].rewards[thisDay - 1].rewards[1];
            goods[1] = new nGoods(reward_1);
            // For gold whose id is g00_Access, DataHandler.AddGold is called with the entry's
            // count; the same check is repeated for entry 0 below.
            if(goods[1].propertyType == (int)eGoodsType.g031Gold&&goods[1].propertyId == (int)eGoldType.g00_Access)
            {
                DataHandler.AddGold(eGoodsGetUse.None, goods[1].propertyCount);
            }
        }

        nReward reward_0 = DataHandler.GetSysAttend()[AttendMgr.GetAttendType()].rewards[thisDay - 1].rewards[0];
        goods[0] = new nGoods(reward_0);
        // The popup opens before the goods are added. By then the array already holds both
        // entries, because goods[1] was filled first.
        GameUIMgr.SOpenPopupGoods(goods, null, null, 0f);
        if (goods[0].propertyType == (int)eGoodsType.g031Gold && goods[0].propertyId == (int)eGoldType.g00_Access)
        {
            DataHandler.AddGold(eGoodsGetUse.None, goods[0].propertyCount);
        }


        // Grants the goods together with the server's playCurrency, then switches the slot to
        // claimed: badge off, button off and lock shown.
        DataHandler.AddGoods(goods, returnData.playCurrency, false);
        this.badge.SetActive(false);
        selfBtn.interactable = false;
        objLock.SetActive(true);
        if(SVAttendKind.attendType == 1) // 10 Attend reward remain day offBadge
        {
            EventMgr.AttendTenBadgeOff();
        }
        if(SVAttendKind.attendType == 2) // Everyday Attend Check Remove Badge
        {
            AttendMgr.noAlarm();
            DataHandler.AddRecord(eCondition.PlayAtttend, 1);
        }
            
        // Released only after all local updates, so the cover stays up while the reward state
        // changes.
        CoverCamera.Release();
    }
}
