/*
 * Draws a bar chart inside a UI frame: Vectrosity lines for the axes and tick marks, Text prefab
 * clones for the labels and Image prefab clones for the bars. setDefaultGraphValue measures the
 * frame and scans the data for a range. setMinMaxBaseValue turns that range into a rounded step
 * and baseline. drawDefaultGraphFrame builds the axes, ticks, quarter and year labels and empty
 * bars, and drawGraph then sets each bar's height. The calls must come in that order, because each
 * one reads fields the previous one wrote. removeGraph, also run on destroy, drops the line list
 * and destroys the scene object named VectorCanvas.
 */
using System.Collections.Generic;
using Vectrosity;
using UnityEngine;
using UnityEngine.UI;

public class StickGraphManager : MonoBehaviour
{
	/// <summary>
	/// Every line, label and bar is parented to this frame. Its rect size sets the drawing area, in
	/// local units measured from its bottom-left corner.
	/// </summary>
	public RectTransform _RectGraphFrame;

	/// <summary>
	/// Prefab with a Text component, cloned once per x tick and once per y tick for the labels.
	/// </summary>
	public GameObject _TextObject;

	/// <summary>
	/// Prefab with an Image component, cloned once per x tick to make a bar.
	/// </summary>
	public GameObject _StickObject;

    /// <summary>
    /// When true, the y axis, its ticks and its value labels sit on the right edge of the frame
    /// instead of the left.
    /// </summary>
    public bool _YGridLineSetRight = false;

	[HideInInspector]
	public Image[] stickGraph;

	[HideInInspector]
	public Text[] textXGrid;

	[HideInInspector]
	public Text[] textYGrid;

	[HideInInspector]
	public string x_axis_text;

	[HideInInspector]
	public string y_axis_text;

	[HideInInspector]
	public int start_array_idx;

	[HideInInspector]
	public int lines;

    /// <summary>
    /// Lines in creation order: the two frame lines, then the x ticks, then the y ticks.
    /// drawDefaultGraphFrame indexes into the list by those counts.
    /// </summary>
    private List<VectorLine> line_list;

	private float graph_frame_width;

	private float graph_frame_height;

	private Color frame_color;

	private float frame_width;

	private float line_width;

	private float x_grid_width;

	/// <summary>
	/// Horizontal margin at both ends of the x axis, so the first and last ticks sit this far in
	/// from the frame edges.
	/// </summary>
	public float x_grid_gap;

	private int x_grid_points_num;

	/// <summary>
	/// Pixel spacing between neighbouring x ticks.
	/// </summary>
	private float x_grid_offset;

	private long y_max_value;

	/// <summary>
	/// The range carries over between calls. setDefaultGraphValue widens it from the data, and
	/// setMinMaxBaseValue overwrites it with the rounded baseline and top.
	/// </summary>
	private long y_grid_max_value;

	private long y_grid_min_value;

	private float y_grid_height;

	/// <summary>
	/// Space taken off the top of the frame; the y ticks span the remaining height, starting at the
	/// bottom edge.
	/// </summary>
	public float y_grid_gap;

	private int y_grid_points_num;

	private float y_grid_offset;

	/// <summary>
	/// Pixels per data unit on the y axis, used for the bar heights.
	/// </summary>
	private float value_offset;

	/// <summary>
	/// Data step between neighbouring y labels.
	/// </summary>
	private float grid_value;

	/// <summary>
	/// Set when the scanned range stays 0 to 0, which blanks every y label.
	/// </summary>
	private bool is_non_data;

    /// <summary>
    /// Length of each x tick (drawn upward) and each y tick (drawn sideways).
    /// </summary>
    private const float xGridHeight = 6f;
    private const float yGridWidth = 6f;

    private int currentMonth;
    private int currentYear;

    private void Awake()
    {
        // The year is CurrentTime / 1,000,000 and the month is the two digits just above the
        // lowest four. Without g.gl, both stay 0.
        if (g.gl != null)
        {
            currentMonth = (int)(g.gl.CurrentTime % 1000000 / 10000);
            currentYear = (int)(g.gl.CurrentTime / 1000000);
        }

        x_axis_text = string.Empty;
        y_axis_text = string.Empty;

        frame_color = Color.white;
        frame_width = 4f;

        InitDrawRoute();
    }

    private void InitDrawRoute()
    {
        // Vectrosity draws its lines on a canvas tied to the main camera, so this is set before
        // any line is made.
        VectorLine.SetCanvasCamera(Camera.main);
    }

    /// <summary>
    /// Needs at least two points on each axis, because the tick spacing divides by the count minus
    /// one.
    /// </summary>
    public void setDefaultGraphValue(int _x_grid_num, int _y_grid_num, long[] _values)
    {
        x_grid_points_num = _x_grid_num;
        y_grid_points_num = _y_grid_num;

        graph_frame_width = _RectGraphFrame.rect.width;
        graph_frame_height = _RectGraphFrame.rect.height;

        // Example: width 500, gap 25 and 12 points give 450 / 11, about 40.9 units between ticks.
        x_grid_width = graph_frame_width - x_grid_gap * 2f;
        x_grid_offset = x_grid_width / (x_grid_points_num - 1);

        y_grid_height = graph_frame_height - y_grid_gap;
        y_grid_offset = y_grid_height / (y_grid_points_num - 1);

        int _values_length = _values.Length;
        // The max is seeded from the first value only while it is still 0, and an empty array
        // throws in that case. The min is not seeded, so it keeps its earlier value (0 at first)
        // and only negative data lowers it.
        if (y_grid_max_value == 00)
        {
            y_grid_max_value = _values[0];
        }
        for (int i = 0; i < _values_length; i++)
        {
            // Zero entries are skipped. Because of the else-if, a value is tested against the max
            // only when it is not below the min.
            if (_values[i] != 0)
            {
                if (_values[i] < y_grid_min_value)
                {
                    y_grid_min_value = _values[i];
                }
                else if (_values[i] > y_grid_max_value)
                {
                    y_grid_max_value = _values[i];
                }
            }
        }

        is_non_data = false;
        Debug.Log("Min/Max : " + y_grid_min_value +  " / " + y_grid_max_value);
        // Both ends still at 0 means no non-zero data and no earlier range, so the y labels will
        // be left blank.
        if (y_grid_min_value == 0 && y_grid_max_value == 00)
        {
            is_non_data = true;
        }
        setMinMaxBaseValue(y_grid_min_value, y_grid_max_value);
    }

    /// <summary>
    /// Same steps as the long overload, for int data and without the log line.
    /// </summary>
    public void setDefaultGraphValue(int _x_grid_num, int _y_grid_num, int[] _values)
    {
        x_grid_points_num = _x_grid_num;
        y_grid_points_num = _y_grid_num;

        graph_frame_width = _RectGraphFrame.rect.width;
        graph_frame_height = _RectGraphFrame.rect.height;

        x_grid_width = graph_frame_width - x_grid_gap * 2f;
        x_grid_offset = x_grid_width / (x_grid_points_num - 1);

        y_grid_height = graph_frame_height - y_grid_gap;
        y_grid_offset = y_grid_height / (y_grid_points_num - 1);

        int _values_length = _values.Length;
        if (y_grid_max_value == 00)
        {
            y_grid_max_value = _values[0];
        }
        for (int i = 0; i < _values_length; i++)
        {
            if (_values[i] != 0)
            {
                if (_values[i] < y_grid_min_value)
                {
                    y_grid_min_value = _values[i];
                }
                else if (_values[i] > y_grid_max_value)
                {
                    y_grid_max_value = _values[i];
                }
            }
        }

        is_non_data = false;
        if (y_grid_min_value == 0 && y_grid_max_value == 00)
        {
            is_non_data = true;
        }
        setMinMaxBaseValue(y_grid_min_value, y_grid_max_value);
    }

    /// <summary>
    /// Turns a raw range into a rounded step and a baseline on a step multiple, then sets the top
    /// so the y labels span the range exactly. Example with 6 points, min 0 and max 470: the step
    /// is (470+4)/5 = 94, setCeil makes it 100, the baseline stays 0, the top becomes 500 and
    /// value_offset is y_grid_height / 500.
    /// </summary>
    public void setMinMaxBaseValue(long min, long max)
    {
        long _difference_value = max - min;
        // Divided by the gaps and rounded up: only an empty range gives 0, and setCeil keeps 0.
        _difference_value = (_difference_value + y_grid_points_num - 2) / (y_grid_points_num - 1);
        Debug.Log("_difference_value : " + _difference_value);
        long _set_grid_value;

        // A negative quotient only comes from max below min, and its size is used.
        if(_difference_value < 0)
        {
            _difference_value = _difference_value * -1;
            _set_grid_value = setCeil(_difference_value);
        }
        else
        {
            _set_grid_value = setCeil(_difference_value);
        }
        // A zero step becomes 1 so the ticks stay apart.
        if (_set_grid_value == 0)
        {
            _set_grid_value = 1;
        }
        Debug.Log("base _set_grid_value: " + _set_grid_value);

        long _y_grid_min_value = min;
        // A negative min drops to the next step multiple below it, and one step further when it
        // already sits on a multiple. With step 5, -7 gives -10 and -10 gives -15.
        if (min < 0)
        {
            _y_grid_min_value = _y_grid_min_value * -1;
            _y_grid_min_value = -((_y_grid_min_value / _set_grid_value + 1) * _set_grid_value); 
        }
        else
        {
            // A non-negative min within one step of zero snaps to 0; otherwise it is floored to a
            // step multiple. With step 10, 37 gives 30 and 8 gives 0.
            if (_y_grid_min_value - _set_grid_value <= 0)
            {
                _y_grid_min_value = 0;
            }
            else
            {
                _y_grid_min_value = (_y_grid_min_value / _set_grid_value) * _set_grid_value;
            }
        }

        y_grid_min_value = _y_grid_min_value;
        Debug.Log("y_grid_min_value : " + y_grid_min_value);

        grid_value = _set_grid_value;
        grid_value = Mathf.Ceil(grid_value);
        Debug.Log("grid_value : " + grid_value);

        // The top is the baseline plus step times the gap count, so it can lie above the data max.
        y_grid_max_value = y_grid_min_value + _set_grid_value * (y_grid_points_num - 1);
        Debug.Log("y_grid_max_value : " + y_grid_max_value);

        // The denominator is step times the gap count, which is at least 1 when there are two or
        // more points.
        value_offset = y_grid_height / (y_grid_max_value - y_grid_min_value);
    }

    /// <summary>
    /// Rounds a step up to a fifth, quarter, half or all of the smallest power of ten not below it.
    /// Since value never exceeds limit, the leading quotient is 1 for any positive value. Examples:
    /// 18 gives 20, 23 gives 25, 37 gives 50, 94 gives 100, 3 gives 5, and 0 stays 0.
    /// </summary>
    private long setCeil(long value)
    {
        long limit = 1;
        while (value > limit)
        {
            limit *= 10;
        }

        if (value <= limit / 5)
        {
            value = ((value + limit - 1) / limit) * limit / 5;
        }
        else if (value <= limit / 4)
        {
            value = ((value + limit - 1) / limit) * limit / 4;
        }
        else if (value <= limit / 2)
        {
            value = ((value + limit - 1) / limit) * limit / 2;
        }
        else
        {
            value = ((value + limit - 1) / limit) * limit;
        }
        return value;
    }

    /// <summary>
    /// Truncates toward zero to a multiple of 10 below 1,000, of 1,000 below 1,000,000, of
    /// 1,000,000 below 10^18, and of 10^9 from there up. Examples: 1,234,567 gives 1,000,000, 987
    /// gives 980, and -17 gives -10.
    /// </summary>
    private long setFloor(long value)
    {
        if (value >= 1000000000000000000)
        {
            value = (value / 1000000000) * 1000000000;
        }
        else if (value >= 1000000000000000)
        {
            value = value / 1000000 * 1000000;
        }
        else if (value >= 1000000000000)
        {
            value = value / 1000000 * 1000000;
        }
        else if (value >= 1000000000)
        {
            value = value / 1000000 * 1000000;
        }
        else if (value >= 1000000)
        {
            value = value / 1000000 * 1000000;
        }
        else if (value >= 1000)
        {
            value = value / 1000 * 1000;
        }
        else
        {
            value = value / 10 * 10;
        }
        return value;
    }

    public void drawDefaultGraphFrame()
    {
        int _line_list_index = 0;

        line_list = new List<VectorLine>();
        List<Vector2> _linePoints = new List<Vector2>();

        _linePoints.Clear();
        _linePoints.Add(Vector2.zero);
        _linePoints.Add(new Vector2(graph_frame_width, 0.0f));

        line_list.Add(new VectorLine("Frame Line X", _linePoints, null, frame_width, LineType.Continuous));

        if(_YGridLineSetRight)
        {
            _linePoints.Add(new Vector2(graph_frame_width, 0.0f));
            _linePoints.Add(new Vector2(graph_frame_width, graph_frame_height));
        }
        else
        {
            _linePoints.Add(Vector2.zero);
            _linePoints.Add(new Vector2(0.0f, graph_frame_height));
        }
        line_list.Add(new VectorLine("Frame Line Y", _linePoints, null, frame_width, LineType.Continuous));

        // Each line is anchored at the frame's bottom-left corner with zero offset, so its points
        // read as local coordinates from that corner.
        for (int i = 0; i < line_list.Count; i++)
        {
            line_list[i].SetColor(frame_color);
            line_list[i].Draw();
            line_list[i].rectTransform.SetParent(_RectGraphFrame.transform);
            line_list[i].rectTransform.localScale = Vector2.one;
            line_list[i].rectTransform.anchorMin = Vector2.zero;
            line_list[i].rectTransform.anchorMax = Vector2.zero;
            line_list[i].rectTransform.anchoredPosition = Vector2.zero;
        }

        // Index of the first x tick in line_list, so tick i is line_list[_line_list_index + i].
        _line_list_index = line_list.Count;
		textXGrid = new Text[x_grid_points_num];
		stickGraph = new Image[x_grid_points_num];

        int startYear;
        // Twelve ticks cover three years and any other count covers ten. The start year is what
        // the first label shows.
        if (x_grid_points_num == 12)
        {
            startYear = currentYear - 3;
        }
        else
        {
            startYear = currentYear - 10;
        }

		for (int i = 0; i < x_grid_points_num; i++)
		{
			_linePoints.Clear();
            // Ticks start at x_grid_gap and step by x_grid_offset, running from the axis up by
            // xGridHeight.
            _linePoints.Add(new Vector2(x_grid_gap + i * x_grid_offset, 0.0f));
            _linePoints.Add(new Vector2(x_grid_gap + i * x_grid_offset, xGridHeight));
            
			line_list.Add(new VectorLine("X Grid", _linePoints, null, 2f, LineType.Continuous));
			line_list[_line_list_index + i].SetColor(frame_color);
			line_list[_line_list_index + i].Draw();
			line_list[_line_list_index + i].rectTransform.SetParent(_RectGraphFrame.transform);
			line_list[_line_list_index + i].rectTransform.localScale = Vector2.one;
			line_list[_line_list_index + i].rectTransform.anchorMin = Vector2.zero;
			line_list[_line_list_index + i].rectTransform.anchorMax = Vector2.zero;
			line_list[_line_list_index + i].rectTransform.anchoredPosition = Vector2.zero;

			GameObject _text = Instantiate(_TextObject);
			_text.name = string.Format("x grid {0}", i);
			_text.transform.SetParent(_RectGraphFrame.transform);
			textXGrid[i] = _text.GetComponent<Text>();
			textXGrid[i].rectTransform.localScale = Vector2.one;
			textXGrid[i].rectTransform.anchorMin = Vector2.zero;
			textXGrid[i].rectTransform.anchorMax = Vector2.zero;
            // A top-centre pivot placed at the tick's base hangs the label just below the axis.
            textXGrid[i].rectTransform.pivot = new Vector2(0.5f, 1f);
			textXGrid[i].rectTransform.anchoredPosition = _linePoints[0];
			textXGrid[i].alignment = TextAnchor.MiddleCenter;

            // (currentMonth-1)/3 is the current quarter 0..3, and adding i%4 walks through the
            // quarters. Both branches below label quarter ((current + i%4) mod 4) + 1, starting
            // one after the current quarter. Example: month 5 gives index 1, so ticks 0 to 3 read
            // quarters 2, 3, 4, 1.
            int month = (currentMonth - 1) / 3;
            month = month - 4 + (i % 4);
            if (month < 0)
            {
                // Tick 0 and every first quarter show the year as an apostrophe and two digits.
                // Other ticks show the quarter number, but only when there are 12 ticks.
                if(i == 0 || (4 + month + 1) == 1)
                {
                    textXGrid[i].text = string.Format("'{0:d2}", (startYear % 100));
                }
                else
                {
                    if (x_grid_points_num == 12)
                    {
                        textXGrid[i].text = string.Format("{0}", (4 + month + 1));
                    }
                    else
                    {
                        textXGrid[i].text = string.Empty;
                    }
                }

                // After a fourth quarter the year advances, so the next first-quarter label shows
                // the following year.
                if ((4 + month + 1) == 4)
                {
                    startYear++;
                }
            }
            else
            {   
                if (i == 0 || (month + 1) == 1)
                {
                    textXGrid[i].text = string.Format("'{0:d2}", (startYear % 100));
                }
                else
                {
                    if (x_grid_points_num == 12)
                    {
                        textXGrid[i].text = string.Format("{0}", (month + 1));
                    }
                    else
                    {
                        textXGrid[i].text = string.Empty;
                    }
                }

                if ((month + 1) == 4)
                {
                    startYear++;
                }
            }

            GameObject _graph = Instantiate(_StickObject);
            _graph.name = string.Format("graph {0}", i);
            _graph.transform.SetParent(_RectGraphFrame.transform);
            stickGraph[i] = _graph.GetComponent<Image>();
            stickGraph[i].rectTransform.localScale = Vector2.one;
            stickGraph[i].rectTransform.anchorMin = Vector2.zero;
            stickGraph[i].rectTransform.anchorMax = Vector2.zero;
            // A bottom-centre pivot at the tick's base makes each bar grow upward from the axis,
            // centred on its tick. The bar has no size until drawGraph runs.
            stickGraph[i].rectTransform.pivot = new Vector2(0.5f, 0f);
            stickGraph[i].rectTransform.anchoredPosition = _linePoints[0];
		}

        _line_list_index = line_list.Count;
		textYGrid = new Text[y_grid_points_num];
		for (int i = 0; i < y_grid_points_num; i++)
		{
			_linePoints.Clear();
			_linePoints.Add(new Vector2(0.0f, i * y_grid_offset));

            // With the right-edge anchor, x = 0 is the frame's right edge, so the tick points left
            // into the frame; on the left edge it points right.
            if(_YGridLineSetRight)
            {
                _linePoints.Add(new Vector2(-yGridWidth, i * y_grid_offset));
            }
            else
            {
                _linePoints.Add(new Vector2(yGridWidth, i * y_grid_offset));
            }
			line_list.Add(new VectorLine("Y Grid", _linePoints, null, 2f, LineType.Continuous));
			line_list[_line_list_index + i].SetColor(frame_color);
			line_list[_line_list_index + i].Draw();
			line_list[_line_list_index + i].rectTransform.SetParent(_RectGraphFrame.transform);
			line_list[_line_list_index + i].rectTransform.localScale = Vector2.one;

            if(_YGridLineSetRight)
            {
                line_list[_line_list_index + i].rectTransform.anchorMin = new Vector2(1f, 0f);
                line_list[_line_list_index + i].rectTransform.anchorMax = new Vector2(1f, 0f);
            }
            else
            {
                line_list[_line_list_index + i].rectTransform.anchorMin = Vector2.zero;
                line_list[_line_list_index + i].rectTransform.anchorMax = Vector2.zero;
            }
			line_list[_line_list_index + i].rectTransform.anchoredPosition = Vector2.zero;

			GameObject _text = Instantiate(_TextObject);
			_text.name = string.Format("y grid {0}", i);
			_text.transform.SetParent(_RectGraphFrame.transform);
			textYGrid[i] = _text.GetComponent<Text>();
			textYGrid[i].rectTransform.localScale = Vector2.one;

            // Labels sit 10 units outside the axis and are aligned toward it.
            if (_YGridLineSetRight)
            {
                textYGrid[i].rectTransform.anchorMin = new Vector2(1f, 0f);
                textYGrid[i].rectTransform.anchorMax = new Vector2(1f, 0f);
                textYGrid[i].rectTransform.pivot = new Vector2(0f, 0.5f);
                textYGrid[i].alignment = TextAnchor.MiddleLeft;
                textYGrid[i].rectTransform.anchoredPosition = _linePoints[0] + Vector2.right * 10f;
            }
            else
            {
                textYGrid[i].rectTransform.anchorMin = Vector2.zero;
                textYGrid[i].rectTransform.anchorMax = Vector2.zero;
                textYGrid[i].rectTransform.pivot = new Vector2(1f, 0.5f);
                textYGrid[i].alignment = TextAnchor.MiddleRight;
                textYGrid[i].rectTransform.anchoredPosition = _linePoints[0] + Vector2.left * 10f;
            }
            if (is_non_data)
            {
                textYGrid[i].text = string.Empty;
            }
            else
            {
                // Label i shows baseline + i × step, e.g. 0, 100, …, 500 for the example in
                // setMinMaxBaseValue.
                textYGrid[i].text = string.Format("{0}", Currency.currencyLK((long)(y_grid_min_value + i * grid_value)));
            }
		}
    }

    /// <summary>
    /// Needs drawDefaultGraphFrame first and no more values than x ticks. Values are reversed, so
    /// the first element fills the rightmost bar.
    /// </summary>
    public void drawGraph(long[] _values)
    {
        int _values_length = _values.Length;
        long[] _values_reverse = new long[_values_length];

        for (int i = 0; i < _values_length; i++)
        {
            _values_reverse[_values_length - 1 - i] = _values[i];
        }

        for (int i = 0; i < _values_length; i++)
        {
            // Width is 60% of the tick spacing, and height is (value - baseline) × value_offset.
            // Example: 300 over baseline 0 at 0.5 units per value is 150 tall.
            stickGraph[i].rectTransform.sizeDelta = new Vector2(x_grid_offset * 0.6f, value_offset * (_values_reverse[i] - y_grid_min_value));
        }
    }

    /// <summary>
    /// Same as the long overload, for int data.
    /// </summary>
    public void drawGraph(int[] _values)
    {
        int _values_length = _values.Length;
        int[] _values_reverse = new int[_values_length];

        for (int i = 0; i < _values_length; i++)
        {
            _values_reverse[_values_length - 1 - i] = _values[i];
        }

        for (int i = 0; i < _values_length; i++)
        {
            stickGraph[i].rectTransform.sizeDelta = new Vector2(x_grid_offset * 0.6f, value_offset * (_values_reverse[i] - y_grid_min_value));
        }
    }

    /// <summary>
    /// Scales a value by the size of the y top, using the unit one tier below it. Example: a top of
    /// at least 10^9 but below 10^12 prints value / 10^6 with M, so 2,500,000,000 shows as 2500M.
    /// Tops below 10^6 print the value unchanged. Each quotient is cast to int before formatting.
    /// </summary>
    private string getConversionValue(long value)
    {
        string _value_string;
        if (y_grid_max_value >= 1000000000000)
        {
            _value_string = Currency.currency((int)(value / 1000000000)) + "B";
        }
        else if (y_grid_max_value >= 1000000000)
        {
            _value_string = Currency.currency((int)(value / 1000000)) + "M";
        }
        else if (y_grid_max_value >= 1000000)
        {
            _value_string = Currency.currency((int)(value / 1000)) + "K";
        }
        else
        {
            _value_string = Currency.currency((int)(value));
        }
        return _value_string;
    }

    public void OnDestroy()
    {
        removeGraph();
        Debug.Log ("Remove Vector Canvas [Remove Line]");
    }

    /// <summary>
    /// Clears line_list, then finds any scene object named VectorCanvas by name and destroys it.
    /// </summary>
    public void removeGraph()
    {
        if (line_list != null)
        {
            line_list.Clear();
        }

        GameObject _canvas = GameObject.Find("VectorCanvas");

        if (_canvas != null)
        {
            Destroy(_canvas);
        }
    }
}
