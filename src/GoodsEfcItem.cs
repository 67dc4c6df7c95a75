/*
 * Draws a reward icon with its rarity parts, its count and two glow effects. Init looks up every
 * child itself, and SetGoods runs it lazily. SetGoods then switches the effects off, styles the
 * background, rarity, stars and count by goods type, and turns the effects back on for gear and
 * boxes of red rarity or higher. SetEffect sets the effects' size and SetActiveEffects toggles
 * both together; both need Init to have run, which happens on the first SetGoods call.
 */
using TorbeLor;
using System.Numerics;
using TMPro;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.UI;

public class GoodsEfcItem : GoodsItem
{
    private Transform trfShineEffect;
    private Transform trfTopEffect;
    private RectTransform rtrf;
    /// <summary>
    /// Fills the base class's fields itself, plus the two effect transforms, without calling
    /// base.Init. imgBg is the Image on this same object. The stars are every Image found by
    /// GetComponentsInChildren under the stars child, which includes an Image on that child itself
    /// if it has one.
    /// </summary>
    protected override void Init() {

        this.rtrf = base.GetComponent<RectTransform>();
        this.imgBg = base.GetComponent<Image>();
        this.imgIcon = base.transform.Find("icon").GetComponent<Image>();
        this.imgRarity = base.transform.Find("rarity").GetComponent<Image>();
        this.imgStars = base.transform.Find("stars").GetComponentsInChildren<Image>();
        this.txtRarity = base.transform.Find("txtRarity").GetComponent<TextMeshProUGUI>();
        this.trfShineEffect = base.transform.Find("ShineEffect");
        this.trfTopEffect = base.transform.Find("gachaTopEffect");
        this.txtCount = base.transform.Find("txtCount").GetComponent<TextMeshProUGUI>();
    }
    public override void SetGoods(int itype, int icode, BigInteger icount, bool bpvp = false) {
        if (this.imgIcon == null) this.Init();
        this.imgIcon.sprite = AddressableMgr.GetIcon(itype, icode);
        // Effects are switched off first, so a reused item showing lower-rarity goods does not
        // keep the glow from its previous goods.
        SetActiveEffects(false);

        switch (itype)
        {
            case (int)eGoodsType.g031Gold:
            case (int)eGoodsType.g032Soul:
            case (int)eGoodsType.g073CompetCoin:
            this.imgIcon.enabled = true;
            // Currency uses the rainbow grade sprite as its background, whatever the amount.
            this.imgBg.sprite = AddressableMgr.GetGradeIcon((int)eGear.g08Rainbow);
            this.imgRarity.enabled = false;
            for (int a = 0; a < this.imgStars.Length; a++)
                this.imgStars[a].enabled = false;
            this.txtRarity.enabled = false;
            // A count of exactly 1 hides the count label. Any other value, including 0 or a
            // negative number, is shown as text, and every case below repeats this rule.
            if (icount == 1)
            {
                this.txtCount.enabled = false;
            }
            else
            {
                this.txtCount.enabled = true;
                this.txtCount.text = icount.ToString();
            }
                break;
            case (int)eGoodsType.g020Weapon:
            case (int)eGoodsType.g021Armor:
            case (int)eGoodsType.g022EquipStoneFire:
            case (int)eGoodsType.g023EquipStoneIce:
            case (int)eGoodsType.g024EquipStoneLand:
            case (int)eGoodsType.g025EquipStoneElec:
            case (int)eGoodsType.g026EquipStoneWind:
                dGear Tbl_Gear = DataHandler.GetGearEquip(itype, icode);
                this.imgIcon.enabled = true;
                // Gear sets the rarity image's sprite rather than its color, and it swaps the
                // background sprite by rarity. A gear rarity at or above eGear.g04Red also turns
                // on both effects.
                this.imgRarity.enabled = true;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = a < Tbl_Gear.grade;
                this.txtRarity.text = Global.STR_Rarity[Tbl_Gear.rarity];
                this.txtRarity.enabled = true;
                if (Tbl_Gear.rarity >= (int)eGear.g04Red)
                    SetActiveEffects(true);
            if (icount == 1)
            {
                this.txtCount.enabled = false;
            }
            else
            {
                this.txtCount.enabled = true;
                this.txtCount.text = icount.ToString();
            }
            this.imgBg.sprite = AddressableMgr.GetGradeIcon(Tbl_Gear.rarity);
            this.imgRarity.sprite = AddressableMgr.GetGradeLatterIcon(Tbl_Gear.rarity);
                break;
            case (int)eGoodsType.g041SpiritGear:
                this.imgIcon.enabled = true;
                int pr = DataHandler.GetPetRarity(icode);
                // From here on the cases tint imgBg.color instead of setting imgBg.sprite, so the
                // sprite keeps whatever was last assigned.
                this.imgBg.color = Global.CLR_RarityBack[pr];
                this.imgRarity.color = Global.CLR_RarityFront[pr];
                this.imgRarity.enabled = true;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = false;
                this.txtRarity.text = Global.STR_Rarity[pr];
                this.txtRarity.enabled = true;

            if (icount == 1)
            {
                this.txtCount.enabled = false;
            }
            else
            {
                this.txtCount.enabled = true;
                this.txtCount.text = icount.ToString();
            }
                break;
            case (int)eGoodsType.g042Pet:
                this.imgIcon.enabled = true;
                if (icode < 0) {
                    // A negative pet code uses the fixed pet-spirit background color and hides
                    // every rarity part.
                    this.imgBg.color = Global.CLR_BackPetSpirit;
                    this.imgRarity.enabled = false;
                    for (int a = 0; a < this.imgStars.Length; a++)
                        this.imgStars[a].enabled = false;
                    this.txtRarity.enabled = false;
                } else {
                    int pp = DataHandler.GetPetRarity(icode);
                    this.imgBg.color = Global.CLR_RarityBack[pp];
                    this.imgRarity.color = Global.CLR_RarityFront[pp];
                    this.imgRarity.enabled = true;
                    for (int a = 0; a < this.imgStars.Length; a++)
                        this.imgStars[a].enabled = false;
                    this.txtRarity.text = Global.STR_Rarity[pp];
                    this.txtRarity.enabled = true;
                }

            if (icount == 1)
            {
                this.txtCount.enabled = false;
            }
            else
            {
                this.txtCount.enabled = true;
                this.txtCount.text = icount.ToString();
            }
                break;
            case (int)eGoodsType.g051SpiritSkill:
            case (int)eGoodsType.g052SkillPassive:
                this.imgIcon.enabled = true;
                int rr = DataHandler.GetSkillRarity(itype, icode);
                this.imgBg.color = Global.CLR_RarityBack[rr];
                this.imgRarity.color = Global.CLR_RarityFront[rr];
                this.imgRarity.enabled = true;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = false;
                this.txtRarity.text = Global.STR_Rarity[rr];
                this.txtRarity.enabled = true;
                if (icount == 1)
                {
                    this.txtCount.enabled = false;
                }
                else
                {
                    this.txtCount.enabled = true;
                    this.txtCount.text = icount.ToString();
                }
                break;
            case (int)eGoodsType.g071Tresure:
            case (int)eGoodsType.g072Emblem:
            case (int)eGoodsType.g074Flag:
                this.imgIcon.enabled = false;
                // Treasure, emblem and flag hide the icon and show only a background tinted by
                // DataHandler.GetColor for the code.
                this.imgBg.color = DataHandler.GetColor(icode);
                this.imgRarity.enabled = false;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = false;
                this.txtRarity.enabled = false;
            if (icount == 1)
            {
                this.txtCount.enabled = false;
            }
            else
            {
                this.txtCount.enabled = true;
                this.txtCount.text = icount.ToString();
            }
                break;
            case (int)eGoodsType.g421EnforcePotion:
            case (int)eGoodsType.g422EnforceTarget:
                this.imgIcon.enabled = true;
                this.imgRarity.enabled = false;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = false;
                this.txtRarity.enabled = false;

            if (icount == 1)
            {
                this.txtCount.enabled = false;
            }
            else
            {
                this.txtCount.enabled = true;
                this.txtCount.text = icount.ToString();
            }
                break;
            case (int)eGoodsType.g210Box:
                dBox Tbl_Box = DataHandler.GetBox(icode);
                this.imgIcon.enabled = true;
                // The background is tinted by box rarity before the rarity check, so a box of
                // rarity 0 gets CLR_RarityBack[0] while its rarity parts stay hidden.
                this.imgBg.color = Global.CLR_RarityBack[Tbl_Box.rarity];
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
                    // Boxes get the glow under the same red-or-higher rule as gear.
                    if (Tbl_Box.rarity >= (int)eGear.g04Red)
                    {
                        SetActiveEffects(true);
                    }
                }
            if (icount == 1)
            {
                this.txtCount.enabled = false;
            }
            else
            {
                this.txtCount.enabled = true;
                this.txtCount.text = icount.ToString();
            }
                break;
            case (int)eGoodsType.g995Random:
            default:
                this.imgIcon.enabled = true;
                // Unknown types and g995Random fall back to the first background color, with no
                // rarity parts shown.
                this.imgBg.color = Global.CLR_RarityBack[0];
                this.imgRarity.enabled = false;
                for (int a = 0; a < this.imgStars.Length; a++)
                    this.imgStars[a].enabled = false;
                this.txtRarity.enabled = false;
            if (icount == 1)
            {
                this.txtCount.enabled = false;
            }
            else
            {
                this.txtCount.enabled = true;
                this.txtCount.text = icount.ToString();
            }
                break;
        }

        // Runs after the switch, so in PvP mode the transparent background overrides every case's
        // tint.
        if (bpvp) {
            this.imgBg.color = Color.clear;
        }
    }

    /// <summary>
    /// Large uses full scale for the shine and 100 for the top effect; small uses 0.7 and 70, so
    /// both shrink to 70 percent. Only localScale changes; whether the effects show is set by
    /// SetActiveEffects.
    /// </summary>
    public void SetEffect(bool blarge) {
        if (blarge) {
            this.trfShineEffect.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            this.trfTopEffect.localScale = new Vector3(100f, 100f, 1.0f);
        } else {
            this.trfShineEffect.localScale = new Vector3(0.7f, 0.7f, 1.0f);
            this.trfTopEffect.localScale = new Vector3(70f, 70f, 1.0f);
        }
    }
    /// <summary>
    /// Toggles both effect objects together. trfShineEffect and trfTopEffect stay null until Init
    /// runs, so this must follow SetGoods or Init.
    /// </summary>
    public void SetActiveEffects(bool bvalue) {
        this.trfShineEffect.gameObject.SetActive(bvalue);
        this.trfTopEffect.gameObject.SetActive(bvalue);
    }
}
