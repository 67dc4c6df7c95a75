/*
 * Fills one item slot in the UI from a goods type, id and count. Init looks up the child Image and
 * text components by name once. It runs lazily the first time ReleaseData or SetGoods finds
 * imgIcon unset, so imgIcon doubles as the initialized flag. SetGoods sets the icon and count,
 * then switches on the numeric type to choose the background sprite and colour, the rarity parts
 * and the stars; a final pvp flag clears the background colour. SetData feeds SetGoods from a
 * goods record, ReleaseData blanks the slot, and SetActiveContent toggles parts afterwards, so it
 * relies on the cached fields already being set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoodsItem : MonoBehaviour
{
    protected Image imgBg;
    protected Image imgIcon;
    protected Image imgSpirit;
    protected Image imgRarity;
    /// <summary>
    /// One Image per star; a grade of N shows the first N entries of this array.
    /// </summary>
    protected Image[] imgStars;
    /// <summary>
    /// Optional: stays null when the prefab has no imgRarity child, which is why every use is
    /// null-checked.
    /// </summary>
    protected Image imgRarityLatter;
    /// <summary>
    /// Taken from the same rarity child as imgRarity, so both fields point at the same Image
    /// component and a change through one shows through the other.
    /// </summary>
    protected Image imgRarityBg;
    protected TMPro.TextMeshProUGUI txtRarity;
    protected TMPro.TextMeshProUGUI txtCount;
    protected ButtonIV btnSelf;
    /// <summary>
    /// Every child looked up here is required except imgRarity. transform.Find returns null for a
    /// missing child, and the chained GetComponent call then throws a NullReferenceException.
    /// </summary>
    protected virtual void Init()
    {
        imgBg = GetComponent<Image>();
        imgIcon = transform.Find("icon").GetComponent<Image>();
        imgSpirit = transform.Find("spirit").GetComponent<Image>();
        imgRarity = transform.Find("rarity").GetComponent<Image>();
        // GetComponentsInChildren also returns an Image on the stars object itself, so such an
        // Image would count as a star too.
        imgStars = transform.Find("stars").GetComponentsInChildren<Image>();
        txtRarity = transform.Find("txtRarity").GetComponent<TMPro.TextMeshProUGUI>();
        txtCount = transform.Find("txtCount").GetComponent<TMPro.TextMeshProUGUI>();
        if (transform.Find("imgRarity") != null)
        {
            imgRarityLatter = transform.Find("imgRarity").GetComponent<Image>();
        }
        if (transform.Find("rarity") != null)
        {
            imgRarityBg = transform.Find("rarity").GetComponent<Image>();
        }
        btnSelf = GetComponent<ButtonIV>();
    }
    /// <summary>
    /// Blanks the slot without touching imgBg, imgSpirit or imgRarityLatter, so those keep whatever
    /// the last SetGoods left.
    /// </summary>
    public virtual void ReleaseData()
    {
        // imgIcon is the first field read here, so its null value marks an item whose components
        // were never cached.
        if (imgIcon == null)
        {
            Init();
        }
        imgIcon.sprite = null;
        txtCount.text = null;
        imgIcon.enabled = false;
        imgRarity.enabled = false;
        for (int i = 0; i < imgStars.Length; i++)
        {
            imgStars[i].enabled = false;
        }
        txtRarity.enabled = false;
    }
    /// <summary>
    /// Each case sets only the parts it names; parts a case leaves alone keep their values from
    /// earlier calls, which matters when one item is reused for different types.
    /// </summary>
    public virtual void SetGoods(int itype, int icode, System.Numerics.BigInteger icount, bool bpvp = false)
    {
        if (imgIcon == null)
        {
            Init();
        }
        // A negative count hides the number by clearing the text, e.g. -1 shows no count; zero and
        // above are formatted.
        if(icount < 0)
        {
            txtCount.text = null;

        }
        else
        {
            txtCount.text = FormatString.BigIntString1(icount);

        }
        imgIcon.sprite = AddressableMgr.GetIcon(itype, icode);
        // Reset on every call because type 600 shrinks the icon to 0.9; without this a reused slot
        // would stay shrunk.
        imgIcon.transform.localScale = new Vector2(1.0f, 1.0f);
        // Both are restored here because type 3 deactivates the count object and type 242 with a
        // negative id disables the background.
        txtCount.gameObject.SetActive(true);
        imgBg.enabled = true;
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
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.enabled = false;
                }
                if (imgRarityBg != null)
                {
                    imgRarityBg.enabled = false;
                }
                break;
            case 231:
                imgIcon.enabled = true;
                imgBg.color = Global.CLR_RarityBack[0];
                imgSpirit.enabled = false;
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

                // Gear rarity picks the grade background and letter sprites and indexes
                // STR_Rarity, so it must be a valid index there; the stars show the gear grade.
                TorbeLor.dGear gear;
                gear = DataHandler.GetGearEquip(itype, icode);
                imgIcon.enabled = true;
                imgBg.enabled = true;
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
                imgSpirit.enabled = false;
                imgRarity.enabled = true;
                imgRarityBg.enabled = true;
                imgRarity.color = new Color(1.0f, 1.0f, 1.0f);
                imgRarity.sprite = AddressableMgr.GetGradeLatterIcon(gear.rarity);
                for (int i = 0; i < imgStars.Length; i++)
                {
                    // Shows the first grade stars: grade 2 with five star images enables indices 0
                    // and 1, grade 0 shows none, and a grade past the array length shows all.
                    imgStars[i].enabled = (i < gear.grade);
                }
                txtRarity.text = Global.STR_Rarity[gear.rarity];
                txtRarity.enabled = true;
                break;


            case 241:
                imgIcon.enabled = true;
                // The pet's rarity drives the background sprite, letter sprites and label, while
                // the stars stay hidden.
                int rarityP = DataHandler.GetPetRarity(icode);
                imgBg.sprite = AddressableMgr.GetGradeIcon(rarityP);
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(rarityP);
                }
                if (imgRarityBg != null)
                {
                    imgRarityBg.sprite = AddressableMgr.GetGradeLatterIcon(rarityP);
                }

                imgSpirit.enabled = false;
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
                // A negative id shows only the icon: the background and every rarity part are
                // turned off. imgRarityBg needs no line of its own because it is the same
                // component as imgRarity.
                if (icode < 0)
                {
                    imgSpirit.enabled = false;
                    imgRarity.enabled = false;
                    for (int i = 0; i < imgStars.Length; i++)
                    {
                        imgStars[i].enabled = false;
                    }
                    txtRarity.enabled = false;
                    if (imgRarityLatter != null)
                    {
                        imgRarityLatter.enabled = false;
                    }
                    imgBg.enabled = false;
                }
                else
                {

                    int rarityS = DataHandler.GetPetRarity(icode);
                    // Unlike the other rarity cases, a non-negative id here also shows the spirit
                    // image.
                    imgSpirit.enabled = true;
                    imgRarity.enabled = true;
                    for (int i = 0; i < imgStars.Length; i++)
                    {
                        imgStars[i].enabled = false;
                    }
                    txtRarity.text = Global.STR_Rarity[rarityS];
                    txtRarity.enabled = true;
                    imgBg.sprite = AddressableMgr.GetGradeIcon(rarityS);
                    if (imgRarityLatter != null)
                    {
                        imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(rarityS);
                    }
                    if (imgRarityBg != null)
                    {
                        imgRarityBg.sprite = AddressableMgr.GetGradeLatterIcon(rarityS);
                    }
                }
                break;

            case 251:
            case 252:
                imgIcon.enabled = true;
                int rarity = DataHandler.GetSkillRarity(itype, icode);

                //스킬은 조금 다른 형태를 보여준다.
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(rarity);
                }
                // Skills use a separate grade sprite set offset by 100; for example, rarity 3 asks
                // GetGradeIcon for 103.
                imgBg.sprite = AddressableMgr.GetGradeIcon(rarity + 100);
                imgSpirit.enabled = false;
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
                // Drawn as a plain colour swatch: the icon is hidden and the background is tinted
                // with the colour looked up by id.
                imgIcon.enabled = false;
                imgBg.color = DataHandler.GetColor(icode);
                imgSpirit.enabled = false;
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
                imgBg.color = new Color(1.0f, 1.0f, 1.0f);
                // Uses grade sprite 10 on a white background rather than the default sprite 9.
                imgBg.sprite = AddressableMgr.GetGradeIcon(10);
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.enabled = false;
                }
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.enabled = false;
                break;

            case 600:
                // Boxes shrink the icon to 0.9, which the next call resets. Rarity 0 or below
                // draws the plain default look; otherwise rarity and grade work as they do for
                // gear.
                TorbeLor.dBox box = DataHandler.GetBox(icode);
                imgIcon.enabled = true;
                imgBg.color = new Color(1.0f, 1.0f, 1.0f);
                imgSpirit.enabled = false;
                imgIcon.transform.localScale = new Vector2(0.9f, 0.9f);
                if (box.rarity <= 0)
                {
                    imgRarity.enabled = false;
                    if (imgRarityLatter != null)
                    {
                        imgRarityLatter.enabled = false;
                    }
                    for (int i = 0; i < imgStars.Length; i++)
                    {
                        imgStars[i].enabled = false;
                    }
                    if(imgRarityLatter != null)
                    {
                        imgRarityLatter.enabled = false;
                    }
                    imgBg.sprite = AddressableMgr.GetGradeIcon(9);
                    imgBg.color = Global.CLR_RarityBack[0];
                    txtRarity.enabled = false;

                }
                else
                {
                    imgRarity.color = new Color(1.0f, 1.0f, 1.0f);
                    imgRarity.sprite = AddressableMgr.GetGradeLatterIcon(box.rarity);
                    if (imgRarityLatter != null)
                    {
                        imgRarityLatter.enabled = true;
                        imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(box.rarity);
                    }
                    imgBg.sprite = AddressableMgr.GetGradeIcon(box.rarity);
                    imgRarity.enabled = true;
                    for (int i = 0; i < imgStars.Length; i++)
                    {
                        imgStars[i].enabled = (i < box.grade);
                    }
                    txtRarity.text = Global.STR_Rarity[box.rarity];
                    txtRarity.enabled = true;
              
                }
                break;

            case 301:
            case 302:
            case 303:
            case 304:
            case 305:
                imgBg.sprite = AddressableMgr.GetGradeIcon(9);
                imgIcon.enabled = true;
                // The Sliced image type is not set back anywhere in this class, so it stays on
                // this Image for later types too.
                imgBg.type = Image.Type.Sliced;
                imgBg.color = Global.CLR_RarityBack[0];
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.enabled = false;
                }
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.enabled = false;
                break;
            // Any type not listed gets the neutral look: grade sprite 9, the first back colour and
            // no rarity parts.
            default:
                imgIcon.enabled = true;
                imgBg.color = Global.CLR_RarityBack[0];
                imgBg.sprite = AddressableMgr.GetGradeIcon(9);
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.enabled = false;
                }
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                {
                    imgStars[i].enabled = false;
                }
                txtRarity.enabled = false;
                break;
        }

        // Runs after the switch so it overrides every case's colour; the sprite stays assigned but
        // draws fully transparent.
        if (bpvp)
        {
            imgBg.color = Color.clear;
        }
    }

    /// <summary>
    /// Toggles parts after SetGoods. It does not call Init, so calling it on an item with no cached
    /// components throws. The count uses the text component's enabled flag, while SetGoods
    /// reactivates only the game object, so a count hidden here stays hidden after the next
    /// SetGoods.
    /// </summary>
    public void SetActiveContent(bool bg = true, bool icon = true, bool star = true, bool rarity = true, bool count = true)
    {
        imgBg.enabled = bg;
        imgIcon.enabled = icon;
        for (int i = 0; i < imgStars.Length; i++)
        {
            imgStars[i].enabled = star;
        }
        if (imgRarityLatter != null)
        {
            imgRarityLatter.enabled = rarity;
        }
        txtCount.enabled = count;
    }

    /// <summary>
    /// Null records are ignored; the pvp flag is not passed, so it takes its default of false.
    /// </summary>
    public void SetData(TorbeLor.nGoods goods)
    {
        if(goods == null)
        {
            return;
        }
        SetGoods(goods.propertyType, goods.propertyId, goods.propertyCount);
    }

    public void BtnPress()
    {

    }
}
