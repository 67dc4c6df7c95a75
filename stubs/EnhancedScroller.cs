// Stand-in for EnhancedScroller (EnhancedUI): every cell the delegate gives is made and kept under the scroller's container; nothing scrolls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI
{
    public class SmallList<T>
    {
        public T[] data;
        public int Count;

        public T this[int i]
        {
            get { return data[i]; }
            set { data[i] = value; }
        }

        public void Add(T item)
        {
            if (data == null)
                data = new T[64];
            else if (Count == data.Length)
                Array.Resize(ref data, data.Length * 2);
            data[Count] = item;
            Count++;
        }

        public void Clear()
        {
            Count = 0;
        }
    }
}

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        // Called once when the scroller makes this cell from its prefab.
        public virtual void InitCell() { }
        public virtual void RefreshCellView() { }
        public virtual void Localize() { }
        public virtual void ReleaseResources() { }
        public virtual void SetFloat(float fvalue) { }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum { Vertical, Horizontal }

        public ScrollDirectionEnum scrollDirection;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        readonly List<EnhancedScrollerCellView> activeCellViews = new List<EnhancedScrollerCellView>();
        readonly List<KeyValuePair<EnhancedScrollerCellView, EnhancedScrollerCellView>> recycledCellViews = new List<KeyValuePair<EnhancedScrollerCellView, EnhancedScrollerCellView>>();
        readonly Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView> prefabOfCell = new Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView>();
        Transform trfContainer;

        Transform Container
        {
            get
            {
                if (trfContainer == null)
                {
                    trfContainer = transform.Find("Container");
                    if (trfContainer == null)
                    {
                        trfContainer = new GameObject("Container").transform;
                        trfContainer.SetParent(transform, false);
                    }
                }
                return trfContainer;
            }
        }

        public void ReloadData()
        {
            for (int i = 0; i < activeCellViews.Count; i++)
            {
                EnhancedScrollerCellView cell = activeCellViews[i];
                if (cell == null)
                    continue;
                cell.gameObject.SetActive(false);
                EnhancedScrollerCellView prefab;
                if (prefabOfCell.TryGetValue(cell, out prefab))
                    recycledCellViews.Add(new KeyValuePair<EnhancedScrollerCellView, EnhancedScrollerCellView>(prefab, cell));
                else
                    Destroy(cell.gameObject);
            }
            activeCellViews.Clear();

            if (Delegate == null)
                return;

            float foffset = 0f;
            int count = Delegate.GetNumberOfCells(this);
            // Unlike the real EnhancedScroller, this stub does not build only the cells in view
            // and recycle them as the list scrolls. It asks the delegate for a view of every cell
            // from 0 to count - 1 on each reload. It passes the data index as the cell index too.
            // A list of 1000 items therefore makes 1000 live views.
            for (int i = 0; i < count; i++)
            {
                EnhancedScrollerCellView cell = Delegate.GetCellView(this, i, i);
                cell.transform.SetParent(Container, false);
                // Each cell is placed at the sum of the sizes of the cells before it, with no
                // spacing or padding added. With sizes 40 and 60, the third cell sits at y = -100
                // when vertical and at x = 100 when horizontal.
                cell.transform.localPosition = scrollDirection == ScrollDirectionEnum.Vertical ? new Vector3(0f, -foffset, 0f) : new Vector3(foffset, 0f, 0f);
                foffset += Delegate.GetCellViewSize(this, i);
                cell.gameObject.SetActive(true);
                activeCellViews.Add(cell);
            }
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            for (int i = 0; i < recycledCellViews.Count; i++)
            {
                if (recycledCellViews[i].Key == cellPrefab && recycledCellViews[i].Value != null)
                {
                    EnhancedScrollerCellView recycled = recycledCellViews[i].Value;
                    recycledCellViews.RemoveAt(i);
                    return recycled;
                }
            }
            // a prefab asset is active: its copy is, under the container
            EnhancedScrollerCellView cell = Instantiate(cellPrefab);
            cell.transform.SetParent(Container, false);
            cell.gameObject.SetActive(true);
            prefabOfCell[cell] = cellPrefab;
            cell.InitCell();
            return cell;
        }

        public void RefreshActiveCellViews()
        {
            for (int i = 0; i < activeCellViews.Count; i++)
                activeCellViews[i].RefreshCellView();
        }

        public int GetCellViewsCount()
        {
            return activeCellViews.Count;
        }

        public EnhancedScrollerCellView GetCellViewsAtCellIndex(int cellIndex)
        {
            return activeCellViews[cellIndex];
        }
    }
}
