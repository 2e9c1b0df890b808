/*
 * Keeps a fixed pool of GUIBase items under a UIGrid and reuses them as an NGUI UIScrollView
 * moves, so a long list only has a screenful plus a margin of items alive. Init<T> must run first
 * to fill the pool and record the start position. UpdateData then sets the data count, places the
 * window according to E_TYPE and binds each item through callbackSet. After that, Update compares
 * the scroll view's position with m_fScrollNow and, for each cell passed, calls _ScrollDown or
 * _ScrollUp, which move one line of items from one end of the pool to the other and rebind it.
 * m_nFirst and m_nEnd count grid lines, not items; with lineCount above 1, each line holds
 * lineCount items side by side.
 */
using UnityEngine;
using System.Collections.Generic;


public class GUIScrollViewRecycle : MonoBehaviour
{
    public enum E_DIR
    {
        Down,
        Up,

        Total,
    }

    public enum E_SORT
    {
        ASCENDING,
        DESCENDING,

        TOTAL,
    }

    public enum E_TYPE
    {
        RESET,            // 시작~ 끝을  다표현해줌 
        SET_INDEX_FRONT,  // 앞에서 아래서 표현됨
        SET_INDEX_CENTER, // 가운데에서 표현됨.
        SET_INDEX_END,    // 뒤에서 표현됨.
        LOAD,             // 리셋이었던것을 다시 표현해줄때 사용

        TOTAL,
    }

    /// <summary>
    /// Lines kept ready on each side of the visible area; the pool holds the visible line count
    /// plus twice this. m_nFirst starts at minus this value, so m_nFirst + EXTRA_COUNT is the first
    /// visible line.
    /// </summary>
    private const int EXTRA_COUNT = 13; // 추가로 만들어질 개수   

    public int inputIndex; // 인덱스

    public int inputDataCount = 50;
    /// <summary>
    /// Items per grid line, laid across the scroll direction; 1 gives a plain list.
    /// </summary>
    public int lineCount = 1;

    public UIPanel uiPanel;
    public UIScrollView uiScrollView;
    public UIGrid uiGrid;
    /// <summary>
    /// Overwritten in Awake from the scroll view's movement, so the inspector value has no effect.
    /// </summary>
    public UIGrid.Arrangement arrangement;    // 스크롤뷰의 방향을 결정함
    public E_TYPE type;
    public E_SORT sort;

    private UIScrollView.DragEffect m_dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
    /// <summary>
    /// The pool in on-screen order: index 0 is the first item of the topmost or leftmost line, and
    /// each run of lineCount entries forms one line.
    /// </summary>
    private List<GUIBase> m_listViewItem = new List<GUIBase>();

    /// <summary>
    /// Number of grid lines, the ceiling of m_nTotalCount / lineCount.
    /// </summary>
    private int m_nDataCount;
    /// <summary>
    /// Number of data items as passed to UpdateData.
    /// </summary>
    private int m_nTotalCount;
    /// <summary>
    /// Whole lines that fit in the panel's view, rounded down.
    /// </summary>
    private int m_nViewItemCount;

    private Vector3 m_vecInitScrollViewPos = Vector3.zero;
    private Vector2 m_vecInitOffset = Vector2.zero;

    /// <summary>
    /// Scroll position at the last recycle step; Update recycles once the view has moved a full
    /// cell away from it.
    /// </summary>
    private float m_fScrollNow;

    private float m_fGridItemSize;
    private float m_fLimitBegin;
    private float m_fLimitEnd;

    /// <summary>
    /// Window of lines covered by the pool, half-open, with m_nEnd always m_nFirst + viewItemTotal.
    /// Both move by one per scroll step, even while the pool items stay put near either end.
    /// </summary>
    private int m_nFirst;
    private int m_nEnd;
    private int m_nIndex;
    /// <summary>
    /// First visible line, updated on every scroll step; LOAD restores the view here.
    /// </summary>
    private int m_nSaveIndex;

    /// <summary>
    /// Binds a data index to a pooled item; for DESCENDING the index is mirrored, so the first slot
    /// shows the last item.
    /// </summary>
    public System.Action<int, GUIBase> callbackSet { get; set; }
    

    public int nSaveIndex
    {
        get { return m_nSaveIndex; }
        set { m_nSaveIndex = value; }
    }

    public int nIndex
    {
        get { return m_nIndex; }
        set { m_nIndex = value; }
    }

	public float scrollViewPos
	{
		get
		{
			if( arrangement == UIGrid.Arrangement.Horizontal )
			{
				return uiScrollView.transform.localPosition.x;
			}

			return uiScrollView.transform.localPosition.y;
		}
		set{}
	}

	public int viewItemTotal
	{
		// Example: a 500-unit view with 100-unit cells gives 5 visible lines, so 5 + 26 = 31 lines
		// are pooled.
		get{ return m_nViewItemCount + EXTRA_COUNT * 2; }
	}

    public List<GUIBase> listViewItem
    {
        get { return m_listViewItem; }
    }

    /// <summary>
    /// Derives the cell size and the visible line count from the grid and the panel's view size as
    /// they stand at Awake.
    /// </summary>
    private void Awake()
    {
        if (uiScrollView.movement == UIScrollView.Movement.Vertical)
        {
			arrangement = UIGrid.Arrangement.Vertical;
        }
        else
        {
			arrangement = UIGrid.Arrangement.Horizontal;
        }

        if (arrangement == UIGrid.Arrangement.Horizontal)
        {
            m_fGridItemSize = uiGrid.cellWidth;
            m_nViewItemCount = (int)(uiPanel.GetViewSize().x / m_fGridItemSize);
        }
        else
        {
            m_fGridItemSize = uiGrid.cellHeight;
            m_nViewItemCount = (int)(uiPanel.GetViewSize().y / m_fGridItemSize);
        }
    }

    /// <summary>
    /// Rebinds the whole pool for nCount items and moves the view to the line chosen by type. Needs
    /// Init&lt;T&gt; first, and re-enables the panel that Init&lt;T&gt; turned off. nIndex and
    /// nSaveIndex are read as line indices, compared against the line count.
    /// </summary>
    public void UpdateData( int nCount )
    {
        // Halts any drag momentum before the position is set below.
        uiScrollView.StopMove();
        m_nTotalCount = nCount;

        // Converts the item count to a line count, e.g. 50 items with lineCount 3 give 17 lines.
        nCount = Mathf.CeilToInt((float)nCount / (float)lineCount);

        if (m_nDataCount != nCount)
        {
            // When the list shrinks, the old window may point past the new end, so it falls back
            // to the top.
            if (m_nDataCount > nCount )
            {
                m_nFirst = -EXTRA_COUNT;
                m_nEnd = m_nFirst + viewItemTotal;
            }

            m_nDataCount = nCount;

            if (arrangement == UIGrid.Arrangement.Vertical)
            {
                m_fLimitEnd = m_fLimitBegin + m_fGridItemSize * ((nCount - m_nViewItemCount) + 2);
            }
            else
            {
                m_fLimitEnd = m_fLimitBegin - m_fGridItemSize * ((nCount - m_nViewItemCount) + 2);
            }
        }

        int nFirstView = 0;

        // RESET and TOTAL both show the list from its first line.
        if (E_TYPE.RESET == type || E_TYPE.TOTAL == type )
        {
            m_nFirst = -EXTRA_COUNT;
            m_nEnd = m_nFirst + viewItemTotal;
        }
        else
        {
            if (E_TYPE.LOAD == type )
            {
                nFirstView = nSaveIndex;
            }
            else
            {
                // For DESCENDING, the line index is mirrored against the line count to match the
                // reversed binding.
                nFirstView = E_SORT.ASCENDING == sort ? nIndex : (m_nDataCount - 1) - m_nIndex;
                if (E_TYPE.SET_INDEX_CENTER == type ) 
                {
                    nFirstView -= (int)Mathf.Ceil((float)m_nViewItemCount * 0.5f) - 1; 
                }
                else if (E_TYPE.SET_INDEX_END == type) 
                {
                    nFirstView -= m_nViewItemCount - 1;
                }
            }

            // An out-of-range start leaves the previous window unchanged. Near the end, the window
            // is pinned so the view does not scroll past the last line.
            if (nFirstView > -1 && nFirstView < nCount)
            {
                if (nFirstView >= nCount - m_nViewItemCount)
                {
					m_nFirst = (nCount - m_nViewItemCount) - EXTRA_COUNT - 1;
                }
                else
                {
					m_nFirst = nFirstView - EXTRA_COUNT;
                }

                m_nEnd = m_nFirst + viewItemTotal;
            }
        }

        // Line of the pool's first item: 0 while the window still overlaps the top margin,
        // otherwise m_nFirst capped so the pool does not run past the last line.
        int nDataIndex = m_nFirst <= 0 ? 0 : m_nFirst;
        if (m_nFirst <= 0) nDataIndex = 0;
        else if (m_nFirst > m_nDataCount - viewItemTotal) nDataIndex = m_nDataCount - viewItemTotal;
        else nDataIndex = m_nFirst;

        // Turns the line index into the index of that line's first item.
        if (1 < lineCount) nDataIndex *= lineCount;

        Vector3 vPostion = Vector3.zero;
        // Walks the pool a line at a time. The first item of each line is placed along the scroll
        // axis by its line number, and the inner loop lays the rest of the line across it. Once
        // data runs out, every remaining pooled item is hidden and the loop ends.
        for (int i = 0; i < m_listViewItem.Count; i += lineCount)
        {
            GUIBase guiItem = m_listViewItem[i];
            // Stops binding when either the pool slot or the data index passes the item count.
            if (i < m_nTotalCount && nDataIndex < m_nTotalCount)
            {
                if (!guiItem.gameObject.activeSelf) guiItem.visible = true;

                if (null != callbackSet)
                {
                    if (E_SORT.ASCENDING == sort)
                    {
                        callbackSet(nDataIndex, guiItem);
                    }
                    else
                    {
                        callbackSet(m_nTotalCount - 1 - nDataIndex, guiItem);
                    }
                }

                if (arrangement == UIGrid.Arrangement.Vertical)
                {
					guiItem.tmCache.localPosition = Vector3.zero + Vector3.down * (nDataIndex / lineCount) * m_fGridItemSize;
                    vPostion = guiItem.tmCache.localPosition;
                }
                else
                {
					guiItem.tmCache.localPosition = Vector3.zero + Vector3.right * (nDataIndex / lineCount) * m_fGridItemSize;
                    vPostion = guiItem.tmCache.localPosition;
                }

                for (int j = 1; j < lineCount; j++)
                {
                    if (i + j >= m_listViewItem.Count) break;

                    guiItem = m_listViewItem[i + j];
                    nDataIndex++;
                    if (nDataIndex < m_nTotalCount)
                    {
                        if (!guiItem.gameObject.activeSelf) guiItem.visible = true;

                        if (null != callbackSet)
                        {
                            if (E_SORT.ASCENDING == sort)
                            {
                                callbackSet(nDataIndex, guiItem);
                            }
                            else
                            {
                                callbackSet(m_nTotalCount - 1 - nDataIndex, guiItem);
                            }
                        }

                        if (arrangement == UIGrid.Arrangement.Vertical)
                        {								
							guiItem.tmCache.localPosition = vPostion + Vector3.right * j * uiGrid.cellWidth;
                        }
                        else
                        {
							guiItem.tmCache.localPosition = vPostion + Vector3.down  * j * uiGrid.cellHeight;
                        }
                    }
                    else
                    {
						if( guiItem.gameObject.activeSelf)
							guiItem.visible = false;
                    }
                }
            }
            else
            {
                for (int j = i; j < m_listViewItem.Count; j++)
                {
                    guiItem = m_listViewItem[j];
					if( guiItem.gameObject.activeSelf)
						guiItem.visible = false;
                }

                break;
            }

            // Together with the inner loop's increments, this advances nDataIndex by lineCount per
            // line.
            nDataIndex++;
        }

        // A negative window start means the top is in view, so the saved start offset and position
        // are restored.
        if (m_nFirst < 0)
        {
            uiPanel.clipOffset = m_vecInitOffset;
            uiScrollView.transform.localPosition = m_vecInitScrollViewPos;
            m_fScrollNow = scrollViewPos;
        }
        else
        {
            // Moves the panel by whole lines. The clip offset and the scroll view transform shift
            // by the same amount in opposite directions, which scrolls the content without
            // touching the items' positions.
            int nMoveCount = 0;

            // Compares the computed start line, which covers LOAD and descending order.
            if (nFirstView >= nCount - m_nViewItemCount)
            {
                nMoveCount = nCount - m_nViewItemCount;
            }
            else
            {
                nMoveCount = m_nFirst + EXTRA_COUNT;
            }

            if (arrangement == UIGrid.Arrangement.Vertical)
            {
                uiPanel.clipOffset = m_vecInitOffset + Vector2.down * nMoveCount * m_fGridItemSize;
                uiScrollView.transform.localPosition = m_vecInitScrollViewPos + Vector3.up * nMoveCount * m_fGridItemSize;
            }
            else
            {
                uiPanel.clipOffset = m_vecInitOffset + Vector2.right * nMoveCount * m_fGridItemSize;
                uiScrollView.transform.localPosition = m_vecInitScrollViewPos + Vector3.left * nMoveCount * m_fGridItemSize;
            }

            // Syncing m_fScrollNow keeps Update from treating this jump as a drag and recycling
            // again.
            m_fScrollNow = scrollViewPos;
        }

        uiPanel.enabled = true;
    }

	/// <summary>
	/// Returns any previous items with Show(false), pulls viewItemTotal × lineCount items from
	/// GUIManager's pool and parents them to the grid. The panel and grid are disabled at the end,
	/// so nothing shows until UpdateData enables the panel, and the grid no longer lays out items
	/// this class positions itself.
	/// </summary>
	public void Init<T>()
        where T : GUIBase
    {
        if (0 < m_listViewItem.Count )
        {
            for (int i = 0; i < m_listViewItem.Count; ++i)
            {
                m_listViewItem[i].Show(false);
            }

            m_listViewItem.Clear();
        }

        for (int i = 0; i < viewItemTotal * lineCount; ++i)
        {
            T guiItem = GSingletonMono<GUIManager>.Inst.GetPool<T>(GUIBase.E_SHOW_TYPE.Default);// 풀링매니저.
            guiItem.tmCache.parent = uiGrid.transform;
            guiItem.tmCache.localPosition = Vector3.zero;

			guiItem.tmCache.localScale = Vector3.one;
            guiItem.tmCache.localRotation = Quaternion.identity;

            guiItem.Show(true);

            m_listViewItem.Add(guiItem);
        } 

        m_dragEffect = uiScrollView.dragEffect;

        ResetScroll();

        uiPanel.enabled = false;
        uiGrid.enabled = false;
    }

	/// <summary>
	/// Lays out the grid once, moves the scroll view to its start and records that clip offset and
	/// position as the baseline UpdateData returns to. It also puts the window back at the top.
	/// </summary>
	public void ResetScroll()
	{
        uiGrid.Reposition();
        uiScrollView.ResetPosition();

		m_vecInitOffset = uiPanel.clipOffset;
        m_vecInitScrollViewPos = uiScrollView.transform.localPosition;

		m_fScrollNow = scrollViewPos;

        if (arrangement == UIGrid.Arrangement.Vertical)
        {
            m_fLimitBegin = scrollViewPos - m_fGridItemSize;
        }
        else
        {
            m_fLimitBegin = scrollViewPos + m_fGridItemSize;
        }

		m_nFirst = -EXTRA_COUNT;
		m_nEnd = m_nFirst + viewItemTotal;
	}

    /// <summary>
    /// Each frame recycles at most one line per direction, so a drag of several cells in one frame
    /// is caught up over the following frames. When vertical, a higher y reveals later lines
    /// (_ScrollDown); when horizontal, a lower x does. The m_nFirst and m_nEnd checks stop the
    /// counters at the margins around the data.
    /// </summary>
    private void Update()
    {
        if (arrangement == UIGrid.Arrangement.Vertical )
        {
            if (m_fScrollNow - m_fGridItemSize >= scrollViewPos && m_nFirst > -EXTRA_COUNT)
            {
                m_fScrollNow -= m_fGridItemSize;
                _ScrollUp();
            }

            if (m_fScrollNow + m_fGridItemSize <= scrollViewPos && m_nEnd < m_nDataCount + EXTRA_COUNT)
            {
                m_fScrollNow += m_fGridItemSize;
                _ScrollDown();
            }
        }
        else
        {
            if (m_fScrollNow - m_fGridItemSize >= scrollViewPos&& m_nEnd < m_nDataCount + EXTRA_COUNT  )
            {
                m_fScrollNow -= m_fGridItemSize;
                _ScrollDown();
            }

            if (m_fScrollNow + m_fGridItemSize <= scrollViewPos && m_nFirst > -EXTRA_COUNT)
            {
                m_fScrollNow += m_fGridItemSize;
                _ScrollUp();
            }
        }
    }

    /// <summary>
    /// Advances the window one line. The pool only moves when its first line has left the top
    /// margin and its new last line, m_nEnd - 1, still exists. For example, with 31 pooled lines
    /// and 100 lines of data it recycles while m_nFirst runs from 1 to 69.
    /// </summary>
    void _ScrollDown()
    {
        m_nEnd++;
        m_nFirst++;  

        if (m_nFirst > 0 && m_nFirst <= m_nDataCount - viewItemTotal)
        {
            // Takes the head of the old first line and places it one cell past the last line,
            // using only the scroll-axis coordinate so the new line starts at zero across.
            GUIBase guiItem = m_listViewItem[0];
            m_listViewItem.RemoveAt(0);

            if (arrangement == UIGrid.Arrangement.Horizontal)
            {
                guiItem.tmCache.localPosition = 
                    Vector3.right * m_listViewItem[m_listViewItem.Count - 1].tmCache.localPosition.x + Vector3.right * m_fGridItemSize;
            }
            else
            {
                guiItem.tmCache.localPosition = 
                    Vector3.up * m_listViewItem[m_listViewItem.Count - 1].tmCache.localPosition.y + Vector3.down * m_fGridItemSize;
            }

            if( null != callbackSet)
            {                    
                if (E_SORT.ASCENDING == sort)
                {
                    callbackSet((m_nEnd - 1) * lineCount, guiItem);
                }
                else
                {
                    callbackSet(m_nTotalCount - 1 - (m_nEnd - 1) * lineCount, guiItem);
                }
            }
            m_listViewItem.Add(guiItem);

            // The rest of the old first line is now at the front of the list. Each piece goes
            // beside the new head and, when the last line is partial, is hidden past
            // m_nTotalCount.
            for (int i = 1; i < lineCount; i++)
            {
                GUIBase guiAddItem = m_listViewItem[0];
                m_listViewItem.RemoveAt(0);

                if (arrangement == UIGrid.Arrangement.Horizontal)
                {
                    guiAddItem.tmCache.localPosition = guiItem.tmCache.localPosition + Vector3.down * uiGrid.cellHeight * i;
                }
                else
                {
                    guiAddItem.tmCache.localPosition = guiItem.tmCache.localPosition + Vector3.right * uiGrid.cellWidth * i;
                }
                m_listViewItem.Add(guiAddItem);

                if ((m_nEnd - 1) * lineCount + i < m_nTotalCount)
                {
					if( !guiAddItem.gameObject.activeSelf) guiAddItem.visible = true;

                    if (null != callbackSet)
                    {
                        if (E_SORT.ASCENDING == sort)
                        {
                            callbackSet((m_nEnd - 1) * lineCount + i, guiAddItem);
                        }
                        else
                        {
                            callbackSet(m_nTotalCount - 1 - ((m_nEnd - 1) * lineCount + i), guiAddItem);
                        }
                    }
                }
                else
                {
					guiAddItem.visible = false;
                }
            }
        }

        // Records the first visible line for LOAD, e.g. m_nFirst = 5 stores 18.
        nSaveIndex = m_nFirst + EXTRA_COUNT;
    }

    /// <summary>
    /// Mirror of _ScrollDown: it moves the last pooled line in front of the first and binds it to
    /// line m_nFirst. It runs only while the moved line lies before the last data line, so that
    /// line is always full and its items are shown without a range check.
    /// </summary>
    void _ScrollUp()
    {
        m_nFirst--;
        m_nEnd--;

        if (m_nFirst < m_nDataCount - viewItemTotal && m_nFirst >= 0)
        {
            int moveItemIndex = m_listViewItem.Count - 1;

            GUIBase guiItem = m_listViewItem[moveItemIndex];
            // Shows again an item that was hidden as part of a partial last line.
            if (!guiItem.gameObject.activeSelf) guiItem.visible = true;
            m_listViewItem.RemoveAt(moveItemIndex);

            if (arrangement == UIGrid.Arrangement.Horizontal)
            {
                guiItem.tmCache.localPosition = m_listViewItem[0].tmCache.localPosition + Vector3.left * m_fGridItemSize;
            }
            else
            {
                guiItem.tmCache.localPosition = m_listViewItem[0].tmCache.localPosition + Vector3.up * m_fGridItemSize;
            }

            if (null != callbackSet)
            {
                if (E_SORT.ASCENDING == sort)
                {
                    callbackSet(m_nFirst * lineCount, guiItem);
                }
                else
                {
                    callbackSet(m_nTotalCount - 1 - m_nFirst * lineCount, guiItem);
                }
            }

            m_listViewItem.Insert(0, guiItem);

            // After the head was removed and reinserted, moveItemIndex is again the last index.
            // Each pass takes the next item from the end and inserts it at i, building the new
            // line at the front.
            for (int i = 1; i < lineCount; i++)
			{
                GUIBase guiAddItem = m_listViewItem[moveItemIndex];
				if( !guiAddItem.gameObject.activeSelf) guiAddItem.visible = true;
            	m_listViewItem.RemoveAt(moveItemIndex);

				if (arrangement == UIGrid.Arrangement.Horizontal)
				{
					guiAddItem.tmCache.localPosition = guiItem.tmCache.localPosition + Vector3.down * uiGrid.cellHeight * i;
				}
				else
				{
					guiAddItem.tmCache.localPosition = guiItem.tmCache.localPosition + Vector3.right * uiGrid.cellWidth * i;
				}

				if (null != callbackSet)
				{
                    if (E_SORT.ASCENDING == sort)
                    {
                        callbackSet(m_nFirst * lineCount + i, guiAddItem);
                    }
                    else
                    {
                        callbackSet(m_nTotalCount - 1 - (m_nFirst * lineCount + i), guiAddItem);
                    }
				}

            	m_listViewItem.Insert(i, guiAddItem);
			}
        }

        nSaveIndex = m_nFirst + EXTRA_COUNT;
    }
}
