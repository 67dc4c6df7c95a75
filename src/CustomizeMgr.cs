/*
 * Builds a grid of color choices for three costume parts from the local color table and gives each
 * part's scroller one entry per grid row. Cells call the static methods to get the color id at a
 * row and column and to check whether it is the current one. A click goes through SSelectColor,
 * which writes the id into DataHandler.PlayCostume and refreshes that part's scroller. The static
 * methods reach the instance set in Awake and do nothing, or return -1 or false, when there is
 * none.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using Spine;
using EnhancedUI;
using TorbeLor;

public class CustomizeMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; every static entry point checks it for null before using the instance.
    /// </summary>
    private static CustomizeMgr curMgr;

    // list types: 0 hair, 1 top, 2 eye
    private const int I_ColorTypes = 3;
    /// <summary>
    /// Number of columns in the color grid; colors are laid out row by row in table order.
    /// </summary>
    private const int I_ColorCol = 5;

    [SerializeField] private Canvas canvasUI;
    [SerializeField] private Material matWeapon;
    [SerializeField] private EScrController[] escrColors;

    private TextMeshProUGUI txtT;

    private int[] colorIds;
    /// <summary>
    /// One list per costume part, each holding the row indexes 0 to rows-1, so the part's scroller
    /// makes one cell per row.
    /// </summary>
    private SmallList<int>[] colorRows;

    void Awake()
    {
        curMgr = this;

        dColor[] colors = dColor.LocalDatas();
        colorIds = new int[colors.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            colorIds[i] = colors[i].id;
        }

        colorRows = new SmallList<int>[I_ColorTypes];
        for (int i = 0; i < I_ColorTypes; i++)
        {
            colorRows[i] = new SmallList<int>();
        }
    }

    IEnumerator Start()
    {
        // the lists take data once their controllers have started
        yield return null;
        LoadColors();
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
        txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
        txtT.text = LocalizationText.GetText("customize_title");
    }

    // the skeleton whose weapon slot costumes are remapped onto
    public static void SInitSkin(Skeleton skeleton)
    {
        if (curMgr != null)
        {
            AddressableMgr.InitWeaponSkin(skeleton, curMgr.matWeapon);
        }
    }

    private void LoadColors()
    {
        // Ceiling division so a partial last row still gets a cell: 12 colors with 5 columns gives
        // (12 + 4) / 5 = 3 rows, the last holding 2 colors.
        int irows = (colorIds.Length + I_ColorCol - 1) / I_ColorCol;
        for (int t = 0; t < I_ColorTypes; t++)
        {
            // Cleared first so a repeated load does not append the rows a second time.
            colorRows[t].Clear();
            for (int i = 0; i < irows; i++)
            {
                colorRows[t].Add(i);
            }
            // The type is set before the data so the cells know which costume part they show.
            escrColors[t].SetType(t);
            escrColors[t].LoadDatas(colorRows[t]);
        }
    }

    private int GetColorId(int itype, int irow, int icol)
    {
        if (itype < 0 || itype >= I_ColorTypes || icol < 0 || icol >= I_ColorCol)
        {
            return -1;
        }
        // Row-major index: row 2, column 3 gives 2 * 5 + 3 = 13.
        int idx = irow * I_ColorCol + icol;
        // Catches the empty slots in a partial last row and negative rows, which return -1.
        if (idx < 0 || idx >= colorIds.Length)
        {
            return -1;
        }
        return colorIds[idx];
    }

    private static int GetCurColor(int itype)
    {
        switch (itype)
        {
            case 0: return DataHandler.PlayCostume.hairColor;
            case 1: return DataHandler.PlayCostume.topColor;
            case 2: return DataHandler.PlayCostume.eyeColor;
        }
        return -1;
    }

    public static int SGetColorId(int itype, int irow, int icol)
    {
        if (curMgr != null)
        {
            return curMgr.GetColorId(itype, irow, icol);
        }
        return -1;
    }

    /// <summary>
    /// Compares a color id, not a grid position, with the color the costume part has now.
    /// </summary>
    public static bool SIsSelectColor(int itype, int icolor)
    {
        return GetCurColor(itype) == icolor;
    }

    public static void SSelectColor(int itype, int irow, int ichildindex)
    {
        if (curMgr != null)
        {
            curMgr.SelectColor(itype, irow, ichildindex);
        }
    }

    private void SelectColor(int itype, int irow, int ichildindex)
    {
        int icolor = GetColorId(itype, irow, ichildindex);
        // A click on an empty slot of the last row changes nothing and plays no sound.
        if (icolor < 0)
        {
            return;
        }

        switch (itype)
        {
            case 0: DataHandler.PlayCostume.hairColor = icolor; break;
            case 1: DataHandler.PlayCostume.topColor = icolor; break;
            case 2: DataHandler.PlayCostume.eyeColor = icolor; break;
        }

        // GetColorId already rejected any type outside 0 to 2, so the index is in range; the
        // refresh redraws the selection mark.
        escrColors[itype].scroller.RefreshActiveCellViews();
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
}
