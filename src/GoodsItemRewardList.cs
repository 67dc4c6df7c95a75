/*
 * Item slot for reward lists; its SetGoods replaces the inherited one wholesale and never calls
 * it. It reuses the inherited cached fields and lazy Init. For pets, skills and costumes it tints
 * the background and rarity image from colour tables instead of swapping grade sprites. For types
 * 600 and 700 to 702 it replaces the count text with an integer formatted by TextIntPer. Unlike
 * the base method it does not reset the icon scale, the background's enabled flag or the spirit
 * image, so those keep whatever earlier calls or the prefab set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoodsItemRewardList : GoodsItem
{

    /// <summary>
    /// Parts a case does not touch keep their previous state; for example, types 241, 242, 251 and
    /// 252 change only the background colour, never its sprite.
    /// </summary>
    public override void SetGoods(int itype, int icode, System.Numerics.BigInteger icount, bool bpvp = false)
    {
        if (imgIcon == null)
        {
            Init();
        }
        // Negative counts blank the number here, though types 600 and 700 to 702 overwrite the
        // text later.
        if (icount < 0)
        {
            txtCount.text = null;

        }
        else
        {
            txtCount.text = FormatString.BigIntString1(icount);

        }
        imgIcon.sprite = AddressableMgr.GetIcon(itype, icode);
        // Reactivated on every call because type 3 deactivates the count object.
        txtCount.gameObject.SetActive(true);
        switch (itype)
        {
            case 3:
                //count 표시 없음
                imgIcon.enabled = true;
                imgBg.sprite = AddressableMgr.GetGradeIcon(9);
                imgBg.color = Global.CLR_RarityBack[0];
                txtCount.gameObject.SetActive(false);
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.enabled = false;
                break;

            case 100:
            case 101:
                imgBg.sprite = AddressableMgr.GetGradeIcon(9);
                imgBg.color = Global.CLR_RarityBack[0];

                imgIcon.enabled = true;
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.enabled = false;
                break;
            case 231:
                imgIcon.enabled = true;
                imgBg.color = Global.CLR_RarityBack[0];
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.enabled = false;
                break;

            case 201:
            case 211:
            case 212:
            case 213:
            case 221:
            case 222:
            case 223:

                TorbeLor.dGear gear;
                // Unlike the base class, this branch leaves the spirit image and imgRarity's
                // colour and sprite untouched. Stars show the first grade entries, e.g. grade 4
                // lights indices 0 to 3.
                gear = DataHandler.GetGearEquip(itype, icode);
                imgIcon.enabled = true;
                imgBg.sprite = AddressableMgr.GetGradeIcon(gear.rarity);
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(gear.rarity);
                }
                if (imgRarityBg != null)
                {
                    imgRarityBg.sprite = AddressableMgr.GetGradeLatterIcon(gear.rarity);
                }

                imgBg.color = new Color(1.0f, 1.0f, 1.0f);
                imgRarity.enabled = true;
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = (i < gear.grade);
                }
                txtRarity.text = Global.STR_Rarity[gear.rarity];
                txtRarity.enabled = true;
                break;


            case 241:
                imgIcon.enabled = true;
                int rarityP = DataHandler.GetPetRarity(icode);
                // Pet rarity indexes both colour tables and STR_Rarity, so it must be a valid
                // index in all three; rarity 2 takes entry 2 of each.
                imgBg.color = Global.CLR_RarityBack[rarityP];
                imgRarity.color = Global.CLR_RarityFront[rarityP];
                imgRarity.enabled = true;
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.text = Global.STR_Rarity[rarityP];
                txtRarity.enabled = true;
                break;

            case 242:
                imgIcon.enabled = true;
                // A negative id uses the fixed spirit back colour and hides every rarity part.
                if(icode < 0)
                {
                    imgBg.color = Global.CLR_BackPetSpirit;
                    imgRarity.enabled = false;
                    for (int i = 0; i < imgStars.Length; i++)
                    {
                        imgStars[i].enabled = false;
                    }
                    txtRarity.enabled = false;
                }
                else
                {

                    int rarityS = DataHandler.GetPetRarity(icode);
                    imgBg.color = Global.CLR_RarityBack[rarityS];
                    imgRarity.color = Global.CLR_RarityFront[rarityS];
                    imgRarity.enabled = true;
                    for (int i = 0; i < imgStars.Length; i++)
                    {
                        imgStars[i].enabled = false;
                    }
                    txtRarity.text = Global.STR_Rarity[rarityS];
                    txtRarity.enabled = true;
                }
                break;

            case 251:
            case 252:
                imgIcon.enabled = true;
                int rarity = DataHandler.GetSkillRarity(itype, icode);
                imgBg.color = Global.CLR_RarityBack[rarity];
                imgRarity.color = Global.CLR_RarityFront[rarity];
                imgRarity.enabled = true;
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.text = Global.STR_Rarity[rarity];
                txtRarity.enabled = true;
                break;

            case 411:
            case 412:
            case 413:
                imgIcon.enabled = false;
                // Colour swatch: the icon is hidden and the background is tinted with the colour
                // looked up for this id.
                imgBg.color = DataHandler.GetColor(icode);
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.enabled = false;
                break;


            case 421:
            case 422:
                imgIcon.enabled = true;
                // Costume types use the fixed costume back colour and keep the existing background
                // sprite.
                imgBg.color = Global.CLR_BackCos;
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.enabled = false;
                break;

            case 600:
                TorbeLor.dBox box = DataHandler.GetBox(icode);
                // Overwrites the count text set above. The explicit BigInteger-to-int cast throws
                // OverflowException for counts outside the int range, and negative counts are
                // formatted here instead of hidden.
                txtCount.text = FormatString.TextIntPer((int)icount);
                imgIcon.enabled = true;
                // Indexed before the rarity check, so box.rarity must be a valid index even when
                // it is 0 or below.
                imgBg.color = Global.CLR_RarityBack[box.rarity];
                if (box.rarity <= 0)
                {
                    imgRarity.enabled = false;
                    for (int i = 0; i < imgStars.Length; i++)
                    {
                        imgStars[i].enabled = false;
                    }
                    txtRarity.enabled = false;
                }
                else
                {
                    // Only this branch swaps the grade sprites; the rarity-0 branch keeps the
                    // previous background sprite.
                    imgIcon.enabled = true;
                    imgBg.sprite = AddressableMgr.GetGradeIcon(box.rarity);
                    if (imgRarityLatter != null)
                    {
                        imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(box.rarity);
                    }
                    if (imgRarityBg != null)
                    {
                        imgRarityBg.sprite = AddressableMgr.GetGradeLatterIcon(box.rarity);
                    }
                    imgRarity.enabled = true;
                    for (int i = 0; i < imgStars.Length; i++)
                    {
                        // Stars follow the box grade; grade 1 shows only index 0.
                        imgStars[i].enabled = (i < box.grade);
                    }
                    txtRarity.text = Global.STR_Rarity[box.rarity];
                    txtRarity.enabled = true;
                }
                break;

            case 700:
            case 701:
            case 702:
                // Same int cast and overwrite of the count text as type 600.
                txtCount.text = FormatString.TextIntPer((int)icount);
                imgIcon.enabled = true;
                imgBg.color = Global.CLR_RarityBack[0];
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.enabled = false;
                break;
            // Unlisted types get grade sprite 9 and the first back colour, with every rarity part
            // hidden.
            default:
                imgIcon.enabled = true;
                imgBg.sprite = AddressableMgr.GetGradeIcon(9);
                imgBg.color = Global.CLR_RarityBack[0];
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.enabled = false;
                break;
        }

        // Applied last so it overrides the colour that every case set.
        if (bpvp)
        {
            imgBg.color = Color.clear;
        }

    }
}
