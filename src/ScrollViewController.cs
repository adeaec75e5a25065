using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Vertical list that reuses a fixed number of rows. Init creates up to row_count rows from
/// prefabUnit under rectTrScrollLayer, and each row shows the item whose display position falls on
/// it. The order array is indexed by item: order[main_idx] is that item's display position, so a
/// row at position r shows the item i with order[i] == r. main_idx is always an item index.
/// </summary>
public class ScrollViewController : MonoBehaviour
{
    public GameObject prefabUnit;
    public RectTransform rectTrScrollLayer;

    // Gap in pixels between two rows.
    private const float ROW_SPACING = 2f;

    private MonoBehaviour unit_controller;
    private int row_count;
    private int item_count;
    private int[] item_order = new int[0];
    private int[] row_item = new int[0];

    private List<ScrollViewUnit> units = new List<ScrollViewUnit>();
    private List<RectTransform> unit_rect_trs = new List<RectTransform>();

    private int start_main_idx = 0;
    private int selected_main_idx = -1;
    private int content_layer_offset = 0;
    private float laid_out_anchor_y = 0f;

    /// <summary>
    /// Display position of the first row shown, the top of the visible part of the list.
    /// </summary>
    public int StartMainIdx
    {
        get { return start_main_idx; }
        set { start_main_idx = value; }
    }

    /// <summary>
    /// Setting it selects that item's row and clears the others; -1 selects none.
    /// </summary>
    public int SelectedMainIdx
    {
        get { return selected_main_idx; }
        set
        {
            selected_main_idx = value;
            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].gameObject.activeSelf)
                    units[i].Selected(row_item[start_main_idx + i] == selected_main_idx);
            }
        }
    }

    /// <summary>
    /// Scroll position: the y of the content layer's anchored position.
    /// </summary>
    public float AnchorPositionY
    {
        get { return rectTrScrollLayer.anchoredPosition.y; }
        set { rectTrScrollLayer.anchoredPosition = new Vector2(rectTrScrollLayer.anchoredPosition.x, value); }
    }

    /// <summary>
    /// Free space in pixels above the first row, for a panel shown at the top of the content.
    /// </summary>
    public int ContentLayerOffset
    {
        get { return content_layer_offset; }
        set
        {
            content_layer_offset = value;
            UpdateContentSize();
            ScrollViewDidScroll();
        }
    }

    /// <summary>
    /// The scroll rect, or a view such as EndingVC, moves the content layer; the rows follow here.
    /// </summary>
    void Update()
    {
        if (units.Count > 0 && AnchorPositionY != laid_out_anchor_y)
            ScrollViewDidScroll();
    }

    /// <summary>
    /// _row_count is the number of rows made, enough to fill the visible part of the list.
    /// </summary>
    public void Init(MonoBehaviour _unit_controller, int _row_count, int count, int[] order)
    {
        unit_controller = _unit_controller;
        row_count = _row_count;
        item_count = count;

        for (int i = 0; i < units.Count; i++)
            units[i].Init(unit_controller);

        SetItemOrder(order);
    }

    /// <summary>
    /// Takes a new order, and the item count from its length, then shows the rows again.
    /// </summary>
    public void SetItemOrder(int[] order)
    {
        item_order = order;
        item_count = order.Length;

        row_item = new int[item_count];
        for (int i = 0; i < row_item.Length; i++)
            row_item[i] = -1;
        for (int i = 0; i < item_order.Length; i++)
        {
            if (item_order[i] >= 0 && item_order[i] < item_count)
                row_item[item_order[i]] = i;
        }

        MakeUnits();
        UpdateContentSize();
        ScrollViewDidScroll();
    }

    /// <summary>
    /// Refreshes every visible row with its current item.
    /// </summary>
    public void UpdateScrollView()
    {
        for (int i = 0; i < units.Count; i++)
        {
            int position = start_main_idx + i;
            if (position < item_count && row_item[position] >= 0)
            {
                units[i].gameObject.SetActive(true);
                unit_rect_trs[i].anchoredPosition = new Vector2(unit_rect_trs[i].anchoredPosition.x, -(content_layer_offset + position * GetRowHeight()));
                units[i].UpdateUnit(row_item[position]);
                units[i].Selected(row_item[position] == selected_main_idx);
            }
            else
            {
                units[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Finds the first visible position from the scroll position and places the rows from there.
    /// </summary>
    public void ScrollViewDidScroll()
    {
        laid_out_anchor_y = AnchorPositionY;
        int start = Mathf.FloorToInt((AnchorPositionY - content_layer_offset) / GetRowHeight());
        start_main_idx = Mathf.Clamp(start, 0, Mathf.Max(0, item_count - units.Count));
        UpdateScrollView();
    }

    /// <summary>
    /// Scrolls so that the item's row is at the top, as far as the content allows. sub moves the
    /// target that many rows further down.
    /// </summary>
    public void SetContentOffset(int main_idx, int sub = 0)
    {
        if (main_idx < 0 || main_idx >= item_order.Length)
            return;

        float max_y = Mathf.Max(0f, rectTrScrollLayer.sizeDelta.y - GetComponent<RectTransform>().rect.height);
        AnchorPositionY = Mathf.Clamp(content_layer_offset + (item_order[main_idx] + sub) * GetRowHeight(), 0f, max_y);
        ScrollViewDidScroll();
    }

    private float GetRowHeight()
    {
        return prefabUnit.GetComponent<RectTransform>().rect.height + ROW_SPACING;
    }

    // Rows are only added, never removed, up to row_count or the item count if smaller.
    private void MakeUnits()
    {
        int needed = Mathf.Min(row_count, item_count);
        while (units.Count < needed)
        {
            GameObject obj = Instantiate(prefabUnit);
            obj.transform.SetParent(rectTrScrollLayer, false);
            ScrollViewUnit unit = obj.GetComponent<ScrollViewUnit>();
            unit.Init(unit_controller);
            units.Add(unit);
            unit_rect_trs.Add(obj.GetComponent<RectTransform>());
        }
    }

    private void UpdateContentSize()
    {
        rectTrScrollLayer.sizeDelta = new Vector2(rectTrScrollLayer.sizeDelta.x, content_layer_offset + item_count * GetRowHeight());
    }
}
