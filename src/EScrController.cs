/*
 * Generic EnhancedScroller delegate. LoadDatas stores a list of ints and reloads the scroller,
 * which then asks here for the cell count, size and views. Each view comes from the prefab pool as
 * an EScrCell and gets the current type and its int as itemID. The other public methods pass a
 * type, float, localisation or release call to every cell view the scroller currently holds.
 */
using UnityEngine;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;


public class EScrController : MonoBehaviour, IEnhancedScrollerDelegate
{
    SmallList<int> _data;

    public EnhancedScroller scroller;

    [SerializeField]
    protected EnhancedScrollerCellView cellViewPrefab;

    protected int   iType = -1;    
    protected float fSize = 100;

    protected void Start()
    {
        // Start registers this object as the scroller's delegate, which is what makes the
        // callbacks below run.
        scroller.Delegate   = this;
        
        // One size from the prefab is used for every cell: its height when scrolling vertically,
        // otherwise its width.
        if(scroller.scrollDirection == EnhancedScroller.ScrollDirectionEnum.Vertical)
        {
            fSize = cellViewPrefab.GetComponent<RectTransform>().sizeDelta.y;
        }
        else
        {
            fSize = cellViewPrefab.GetComponent<RectTransform>().sizeDelta.x;
        }
    }

    public void SetType(int itype)
    {
        iType = itype;

        int cellCount = scroller.GetCellViewsCount();

        for (int i = 0; i < cellCount; i++)
        {
            // The cell views must derive from EScrCell for this cast and call to work.
            EScrCell cell = scroller.GetCellViewsAtCellIndex(i) as EScrCell;
            cell.SetType(itype);
        }
    }

    public void ReleaseResources()
    {
        int cellCount = scroller.GetCellViewsCount();
        for (int i = 0; i < cellCount; i++)
        {
            scroller.GetCellViewsAtCellIndex(i).ReleaseResources();
        }
    }

    public void Localize()
    {
        int cellCount = scroller.GetCellViewsCount();
        for (int i = 0; i < cellCount; i++)
        {
            scroller.GetCellViewsAtCellIndex(i).Localize();
        }
    }

    public void SetFloat(float fvalue)
    {
        int cellCount = scroller.GetCellViewsCount();

        for (int i = 0; i < cellCount; i++)
        {
            scroller.GetCellViewsAtCellIndex(i).SetFloat(fvalue);
        }
    }

    public void LoadDatas(SmallList<int> datalist)
    {
        _data = datalist;
        scroller.ReloadData();        
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // With no list loaded yet, the scroller shows zero cells.
        if (_data == null)
            return 0;

        return _data.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return fSize;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        EScrCell cellView = scroller.GetCellView(cellViewPrefab) as EScrCell;
        
        // Names the view by data index, so index 7 becomes Cell0007.
        cellView.name = FormatString.StringFormat("Cell{0:0000}", dataIndex);

        cellView.SetType(iType);
        // The int at dataIndex becomes the cell's itemID.
        cellView.SetData(_data[dataIndex]);

        return cellView;
    }
}
