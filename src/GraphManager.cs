/*
 * Draws a line chart inside a UI RectTransform with Vectrosity lines: axes, tick marks, tick
 * labels cloned from a text prefab, and one polyline for each drawGraph call. A caller first runs
 * one of the setDefaultGraph... setters, which read the frame size, find the data range and store
 * tick spacing and a pixels-per-unit scale in shared fields. drawDefaultGraphFrame then builds
 * axes and labels from those fields, and drawGraph plots a series with the same scale. Integer
 * data goes through setMinMaxBaseValue and setCeil for rounded tick steps, while float data splits
 * its exact range evenly. Awake and OnDestroy both call removeGraph.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;
using UnityEngine.UI;

public class GraphManager : MonoBehaviour 
{
	//Graph Frame_UI
	public RectTransform _RectGraphFrame;
	/// <summary>
	/// Cloned once per tick label; it needs a Text component because each clone's Text is fetched
	/// and configured right away.
	/// </summary>
	public GameObject _TextObject;	//X축좌표, Y축좌표 Prefabs(TextObject)
	/// <summary>
	/// When true, drawDefaultGraphFrame skips the X axis line, its ticks and their labels, and does
	/// not assign textXGrid in that call.
	/// </summary>
	public bool _HideXGridLine;

	//X축, Y축 좌표값
	[HideInInspector] public Text[] textXGrid;
	/// <summary>
	/// Filled by drawDefaultGraphFrame with one entry per Y tick, y_grid_points_num + 1 in all,
	/// index 0 being the bottom tick.
	/// </summary>
	[HideInInspector] public Text[] textYGrid;

	[HideInInspector] public string x_axis_text;
	[HideInInspector] public string y_axis_text;

	//라인 그리기
	[HideInInspector] public int start_array_idx;
	[HideInInspector] public int lines;

	//그래프를 구성하는 VectorLines
	List<VectorLine> line_list;

	//Graph_Frame Width, Height 사이즈
	float graph_frame_width;
	float graph_frame_height;	

	//그래프의 라인 
	Color frame_color;
	float frame_width;

	Color line_color;
	/// <summary>
	/// Width of each series line drawn by drawGraph; nothing in this class assigns it, so it comes
	/// from the Inspector or a caller.
	/// </summary>
	public float line_width;

	/// <summary>
	/// X축, Y축 좌표값 개별 그리기
	/// X축, Y축 기본 값 설정
	/// </summary>
	//X축 Width, Height 사이즈
	float x_grid_width;
	/// <summary>
	/// Horizontal margin kept on both sides: the first X tick sits at x_grid_gap and the last at
	/// the frame width minus x_grid_gap.
	/// </summary>
	public float x_grid_gap;

	int x_grid_points_num;
	/// <summary>
	/// Pixel spacing between X ticks; a 600-wide frame with x_grid_gap 30 and 12 points gives 540 /
	/// 11, about 49.1.
	/// </summary>
	float x_grid_offset;
	/// <summary>
	/// Tick lengths in pixels: X ticks rise 6 above the axis and Y ticks reach 6 to the right of
	/// it.
	/// </summary>
	float xGridHeight = 6.0f;
	float yGridWidth = 6.0f;

	//Data 값
	long y_max_value;
	/// <summary>
	/// In integer mode setMinMaxBaseValue overwrites these with the rounded grid bounds, so after a
	/// setter they are no longer the raw data minimum and maximum.
	/// </summary>
	long y_grid_max_value;	//최대값

	long y_grid_min_value;	//최소값
	/// <summary>
	/// Float-mode range, kept exactly as passed or found, with no rounding.
	/// </summary>
	float y_max_value_float;
	float y_grid_max_value_float;	//최대값

	float y_grid_min_value_float;
	//Y축 Height 사이즈
	float y_grid_height;
	/// <summary>
	/// Vertical margin: removed only at the top when the grid starts at 0, and at both top and
	/// bottom otherwise, so a nonzero minimum lifts the bottom tick off the axis.
	/// </summary>
	public float y_grid_gap;

	int y_grid_points_num;
	/// <summary>
	/// Pixel distance between neighbouring Y ticks.
	/// </summary>
	float y_grid_offset;

	//Grid 포인트들끼리의 오프셋값
	float value_offset;
	/// <summary>
	/// Data units between neighbouring Y ticks; value_offset holds pixels per data unit, and
	/// together they turn a value into a height.
	/// </summary>
	float grid_value;	//그리드의 값

	//Grid Point 개수
	int graph_value_num;

	/// <summary>
	/// Each setter computes both flags from the range before any rounding, and
	/// drawDefaultGraphFrame uses them to pick the Y label style.
	/// </summary>
	bool is_non_data = false;	//조건 : 그래프에 아무런 데이터가 없는 경우
	/// <summary>
	/// Needs a nonzero minimum equal to the maximum; a range of 0 to 0 counts as no data instead.
	/// </summary>
	bool is_one_data = false;	//조건 : y_grid_min_value,y_grid_max_value 이 둘다 같은 값인 경우

	/// <summary>
	/// int에 대한 그래프
	/// float에 대한 그래프 분기
	/// </summary>
	bool is_float_type = false;


	/// <summary>
	/// These stay 0 when g.gl is null in Awake; they feed the X labels, which are written only for
	/// 12, 4 or 40 X points.
	/// </summary>
	int currentMonth;
	int currentYear;

	/// <summary>
	/// Init
	/// </summary>
	void Awake()
	{
		// Destroys any object named VectorCanvas already in the hierarchy before this graph
		// creates new lines.
		removeGraph();

		if(g.gl != null)
		{
			currentMonth = ((int)(g.gl.CurrentTime % 1000000 / 10000));
			currentYear = ((int)(g.gl.CurrentTime / 1000000));
		}


	
		x_axis_text = string.Empty;
		y_axis_text = string.Empty;

		//Frame 라인 초기화
		frame_color = Color.white;
		frame_width = 4;

		//X,Y 레퍼런스 카메라 찾기
		InitDrawRoute();
	}

	void InitDrawRoute()
	{
		// Camera.main is the first enabled camera tagged MainCamera.
		VectorLine.SetCanvasCamera(Camera.main);
	}

	/// <summary>
	/// Min, Max 값을 기준으로 그래프 설정
	/// </summary>
	/// <param name="min">int.</param>
	/// <param name="max">int.</param>
	public void setDefaultGraphMinMaxValue(int _x_grid_num, int _y_grid_num, long _min, long _max)
	{
		// Takes the range directly instead of scanning data; the flags come from _min and _max as
		// passed, and setMinMaxBaseValue then replaces y_grid_min_value and y_grid_max_value with
		// rounded grid bounds.
		x_grid_points_num = _x_grid_num;
		y_grid_points_num = _y_grid_num;

		//Frame RectTransform Size 받아오기
		graph_frame_width = _RectGraphFrame.rect.width;
		graph_frame_height = _RectGraphFrame.rect.height;

		y_grid_min_value = _min;
		y_grid_max_value = _max;

		is_non_data = false;
		is_one_data = false;

		// For example 0 and 0 gives no data, 7 and 7 gives one data, and 0 and 7 sets neither
		// flag.
		if(y_grid_min_value == 0 && y_grid_max_value == 0)
		{
			is_non_data = true;
		}
		else if(y_grid_min_value != 0)
		{
			if(y_grid_min_value == y_grid_max_value)
			{
				is_one_data = true;
			}
		}


		//X 라인
		x_grid_width =  graph_frame_width - (x_grid_gap * 2);
		// Dividing by x_grid_points_num - 1 spreads the points over x_grid_width so the last point
		// lands on the right margin.
		x_grid_offset = x_grid_width / (x_grid_points_num - 1);


		//Y 라인
		setMinMaxBaseValue(y_grid_min_value, y_grid_max_value);
	}

	/// <summary>
 	/// long[] 배열을 기준으로 그래프 설정
	/// </summary>
	/// <param name="_values">long[]</param>
	public void setDefaultGraphValue(int _x_grid_num, int _y_grid_num, long[] _values)
	{
		// Expects at least one value, because the minimum is seeded from _values[0].
		x_grid_points_num = _x_grid_num;
		y_grid_points_num = _y_grid_num;
	
		//Frame RectTransform Size 받아오기
		graph_frame_width = _RectGraphFrame.rect.width;
		graph_frame_height = _RectGraphFrame.rect.height;

		int value_length = _values.Length;

		y_grid_min_value = _values[0];
		// The maximum is seeded with 0, so it never falls below 0: {-5, -2} yields a range of -5
		// to 0.
		y_grid_max_value = 0;

		for(int i = 0; i < value_length; i++)
		{
			if(_values[i] < y_grid_min_value)
			{
				y_grid_min_value = _values[i];
			}
			else if(_values[i] > y_grid_max_value)
			{
				y_grid_max_value = _values[i];
			}
		}

		is_non_data = false;
		is_one_data = false;

		if(y_grid_min_value == 0 && y_grid_max_value == 0)
		{
			is_non_data = true;
		}
		else if(y_grid_min_value != 0)
		{
			if(y_grid_min_value == y_grid_max_value)
			{
				is_one_data = true;
			}
		}


		//X 라인
		x_grid_width =  graph_frame_width - (x_grid_gap * 2);
		x_grid_offset = x_grid_width / (x_grid_points_num - 1);


		//Y 라인
		setMinMaxBaseValue(y_grid_min_value, y_grid_max_value);
	}

	/// <summary>
 	/// min, max 값을 기준으로 그리드 값, 최소/최대값, Offset 설정
	/// </summary>
	/// <param name="min">long</param>
	/// <param name="max">long</param>
	public void setMinMaxBaseValue(long min, long max)
	{
		// Finds a rounded tick step so that y_grid_points_num steps from a rounded minimum reach
		// max. With min 120, max 980 and 5 steps: 860 / 5 = 172 rounds up to 200, the minimum
		// drops to 0, and 0 + 5 * 200 = 1000 covers 980.
		long difference_value = max - min;
		Debug.Log("_difference_value : " + difference_value);

		// Long division truncates, and y_grid_points_num must be nonzero or this throws
		// DivideByZeroException.
		difference_value = difference_value / y_grid_points_num;

		long base_grid_value;

		// A negative difference arises only when max is below min; its size is used so the step
		// stays positive.
		if(difference_value < 0)
		{
			difference_value = difference_value * -1;
			base_grid_value = setCeil(difference_value);
		}
		else
		{
			base_grid_value = setCeil(difference_value);
		}

		// setCeil returns 0 for a difference of 0, such as equal min and max, so the step is
		// raised to 1 to keep the later division by grid_value defined.
		if(base_grid_value <= 0)
		{
			base_grid_value = 1;
		}

		Debug.Log("base _set_grid_value: " + base_grid_value);

		long setted_min_value = min;

		// A negative minimum is pushed one whole step further down even when it is already a
		// multiple: with step 50, -130 becomes -150 and -100 also becomes -150.
		if(min < 0)
		{
			setted_min_value = setted_min_value * -1; 
			setted_min_value = -(((setted_min_value / base_grid_value) + 1) * base_grid_value);
		}
		else
		{
			// A nonnegative minimum within one step of 0 snaps to 0; otherwise it is floored to a
			// multiple of the step, so 450 with step 200 becomes 400.
			if(setted_min_value - base_grid_value <= 0)
			{
				setted_min_value = 0;
			}
			else
			{
				setted_min_value = (setted_min_value / base_grid_value) * base_grid_value;
			}
		}

		y_grid_min_value = setted_min_value;

		// If the rounded range still falls short of max, the step moves to the next rounded value,
		// for example setCeil(201) gives 250, until the minimum plus y_grid_points_num steps
		// reaches max.
		while(y_grid_min_value + (base_grid_value * y_grid_points_num) < max)
		{
			base_grid_value = setCeil(base_grid_value + 1);
		}

		Debug.Log("y_grid_min_value : " + y_grid_min_value);


		// A grid starting at 0 uses the bottom edge as its baseline, so only the top margin is
		// removed; any other minimum keeps a margin at both ends, matching how the draw methods
		// place ticks and points.
		if(y_grid_min_value == 0)
		{
			y_grid_height = graph_frame_height - y_grid_gap;
		}
		else
		{
			y_grid_height = graph_frame_height - (y_grid_gap * 2);
		}

		grid_value = base_grid_value;
		Debug.Log("grid_value : " + grid_value);



		y_grid_offset = y_grid_height / y_grid_points_num;

		// The grid maximum is always exactly y_grid_points_num steps above the grid minimum, so
		// the top label is a round value.
		y_grid_max_value = y_grid_min_value + (base_grid_value * y_grid_points_num); 

		Debug.Log("y_grid_max_value : " + y_grid_max_value);

		//Offset 값을 구한다.
		value_offset = y_grid_offset / grid_value;
	}

	private long setCeil(long value)
	{
		// Grows range by powers of ten until it is at least value, then returns range/5, range/4,
		// range/2 or range, taking the first limit value does not exceed. A value of 0 returns 0,
		// and 1 returns 1.
		long range = 1;

		while(value > range)
		{
			range *= 10;
		}

		// With range 100 the steps are 20, 25, 50 and 100, so 15 gives 20, 37 gives 50 and 60
		// gives 100; integer division makes range/4 equal 2 when range is 10, leaving steps 2, 5
		// and 10.
		if(value <= range/5)
		{
			value = (((value + range - 1) / range) * range) / 5;
		}
		else if(value <= range/4)
		{
			value = (((value + range - 1) / range) * range) / 4;
		}
		else if(value <= range/2)
		{
			value = (((value + range - 1) / range) * range) / 2;
		}
		else
		{
			value = ((value + range - 1) / range) * range;
		}

		return value;
	}

	private long setFloor(long value)
	{
		if(value >= 1000000000000000000)
		{
			value = (value / 1000000000) * 1000000000;
		}
		else if(value >= 1000000000000000)
		{
			value = (value / 1000000) * 1000000;
		}
		else if(value >= 1000000000000)
		{
			value = (value / 1000000) * 1000000;
		}
		else if(value >= 1000000000)
		{
			value = (value / 1000000) * 1000000;
		}
		else if(value >= 1000000)
		{
			value = (value / 1000000) * 1000000;
		}
		else if(value >= 1000)
		{
			value = (value / 1000) * 1000;
		}
		else
		{
			value = (value / 10) * 10;
		}

		return value;
	}

	/// <summary>
	/// min, max에 대한 기준점 설정
	/// </summary>
	/// <param name="min">long</param>
	/// <param name="max">long</param>
	private void setGridValueAndMaxValue(long min, long max)
	{
		float _grid_ceil = (float)(max - min) / (float)(y_grid_points_num - 1);
		long grid_ceil = (long)Mathf.CeilToInt(_grid_ceil);

		grid_ceil = setCeil(grid_ceil);
		

		grid_value = grid_ceil;
		grid_value = Mathf.Ceil(grid_value);

		Debug.Log("Grid value : " + grid_ceil);

		//Grid의 MAX값 설정
		y_grid_max_value = (min + (grid_ceil  * (y_grid_points_num - 1)));
		Debug.Log("y_grid_max_value : " + y_grid_max_value);

		//Offset을 구한다.
		value_offset = y_grid_height / (y_grid_max_value - y_grid_min_value);	
	}

	/// <summary>
 	/// int[] 배열을 기준으로 그래프 설정
	/// </summary>
	/// <param name="_values">int[]</param>
	public void setDefaultGraphValue(int _x_grid_num, int _y_grid_num, int[] _values)
	{
		// Same scan as the long[] overload after widening each int to long; it also needs at least
		// one element.
		x_grid_points_num = _x_grid_num;
		y_grid_points_num = _y_grid_num;

		//Frame RectTransform Size 받아오기
		graph_frame_width = _RectGraphFrame.rect.width;
		graph_frame_height = _RectGraphFrame.rect.height;
	
		//Data 값의 Min, Max 계산
		int value_length = _values.Length;

		y_grid_min_value = _values[0];
		y_grid_max_value = 0;

		for(int i = 0; i < value_length; i++)
		{
			if(_values[i] < y_grid_min_value)
			{
				y_grid_min_value = _values[i];
			}
			else if(_values[i] > y_grid_max_value)
			{
				y_grid_max_value = _values[i];
			}
		}

		is_non_data = false;
		is_one_data = false;

		if(y_grid_min_value == 0 && y_grid_max_value == 0)
		{
			is_non_data = true;
		}
		else if(y_grid_min_value != 0)
		{
			if(y_grid_min_value == y_grid_max_value)
			{
				is_one_data = true;
			}
		}

		//X 라인
		x_grid_width =  graph_frame_width - (x_grid_gap * 2);
		x_grid_offset = x_grid_width / (x_grid_points_num - 1);

		//Y 라인
		setMinMaxBaseValue(y_grid_min_value, y_grid_max_value);
	}

	/// <summary>
	/// GraphFrame 과 XYGrdie 그리기
	/// </summary>
	public void drawDefaultGraphFrame()
	{
		// Needs a setter to have run first, since every position and label comes from fields they
		// fill. Each call starts a new line_list; lines and labels from earlier calls are not
		// removed here.
		int line_count = 0;

		//기존 라인 비우기
		line_list = new List<VectorLine>();

		// One point list is reused for every line built below.
		List<Vector2> line_points = new List<Vector2>();
		//X 축
		if(!_HideXGridLine)
		{
			line_points.Add(Vector2.zero);
			line_points.Add(new Vector2(graph_frame_width, 0));
			line_list.Add(new VectorLine("Frame Line X", line_points, null, frame_width, LineType.Continuous));
		}

		//Y 축
		line_points.Add(Vector2.zero);
		line_points.Add(new Vector2(0, graph_frame_height));
		line_list.Add(new VectorLine("Frame Line Y", line_points, null, frame_width, LineType.Continuous));

	
		// Each axis line is drawn, then parented to the frame and anchored at its bottom-left
		// corner, so point coordinates count from that corner.
		for(int i = 0; i < line_list.Count; i++)
		{
			line_list[i].SetColor(frame_color);
			line_list[i].Draw();

			line_list[i].rectTransform.SetParent(_RectGraphFrame.transform);
			line_list[i].rectTransform.localScale = Vector2.one;

			line_list[i].rectTransform.anchorMin = Vector2.zero;
			line_list[i].rectTransform.anchorMax = Vector2.zero;
			line_list[i].rectTransform.anchoredPosition = Vector2.zero;
		}

		//X, Y 그리드 전에 라인 개수 얻기
		line_count = line_list.Count;


		if(!_HideXGridLine)
		{
			//X 라인
			int start_year = currentYear - 10;

			// The 40-point labels begin ten years before currentYear, and start_year advances
			// after each fourth quarter.
			textXGrid = new Text[x_grid_points_num];

			for(int i = 0; i < x_grid_points_num; i++)
			{
				line_points.Clear();

				// Tick i sits at x_grid_gap + i * x_grid_offset, the same x that drawGraph uses
				// for value i.
				line_points.Add(new Vector2(x_grid_gap + i * x_grid_offset, 0));
				line_points.Add(new Vector2(x_grid_gap + i * x_grid_offset, xGridHeight));

				line_list.Add(new VectorLine("X Grid", line_points, null, 2, LineType.Continuous));

				// Indexing with line_count + i holds because exactly one line is added per
				// iteration after line_count was taken.
				line_list[line_count + i].SetColor(frame_color);
				line_list[line_count + i].Draw();

				line_list[line_count + i].rectTransform.SetParent(_RectGraphFrame.transform);
				line_list[line_count + i].rectTransform.localScale = Vector2.one;

				line_list[line_count + i].rectTransform.anchorMin = Vector2.zero;
				line_list[line_count + i].rectTransform.anchorMax = Vector2.zero;
				line_list[line_count + i].rectTransform.anchoredPosition = Vector2.zero;

				//Text Prefab 생성
				GameObject textObject = Instantiate(_TextObject);
				textObject.name = string.Format("x grid {0}", i);

				textObject.transform.SetParent(_RectGraphFrame.transform);

				textXGrid[i] = textObject.GetComponent<Text>();

				textXGrid[i].rectTransform.localScale = Vector2.one;

				textXGrid[i].rectTransform.anchorMin = Vector2.zero;
				textXGrid[i].rectTransform.anchorMax = Vector2.zero;
				textXGrid[i].rectTransform.pivot = new Vector2(0.5f, 1);
				// The label's top-centre pivot is placed at the tick's base, so the text hangs
				// below the axis.
				textXGrid[i].rectTransform.anchoredPosition = line_points[0];
				textXGrid[i].alignment = TextAnchor.MiddleCenter;

				//X축 좌표값으로 Text를 표기한다.
				if(x_grid_points_num == 12)
				{
					// Twelve points label the twelve months ending at currentMonth, wrapping below
					// 1: with currentMonth 3, i = 0 gives 3 - 11 = -8, shown as 4, and i = 11
					// shows 3.
					int calculate_month = currentMonth - (11 - i);
					if(calculate_month < 1)
					{
						textXGrid[i].text = (12 + calculate_month).ToString();
					}
					else
					{
						textXGrid[i].text = calculate_month.ToString();
					}
				}
				else if(x_grid_points_num == 4)
				{
					// Four points label quarters as q/4; with currentMonth 5 the base is 4 / 3 - 4
					// = -3, so the labels read 2/4, 3/4, 4/4, 1/4.
					int calculate_month = ((currentMonth-1) / 3) - 4 + i;
					if(calculate_month < 0)
					{
						textXGrid[i].text = string.Format("{0}/{1}", 4 + calculate_month + 1, 4);
					}
					else
					{
						textXGrid[i].text = string.Format("{0}/{1}", calculate_month + 1, 4);
					}
				}
				else if(x_grid_points_num == 40)
				{
					// Forty points repeat that quarter cycle through i % 4 and print a two-digit
					// year only at i = 0 and at each quarter 1. With currentMonth 5, i = 0 shows
					// start_year, i = 2 is quarter 4 and bumps the year, and i = 3 shows the new
					// year.
					int calculate_month = ((currentMonth-1) / 3) - 4 + (i % 4);

					if(calculate_month < 0)
					{
						if(i == 0 || 4 + calculate_month + 1 == 1)
						{
							textXGrid[i].text = string.Format("'{0:d2}", start_year % 100);
						}
						else
						{
							textXGrid[i].text = string.Empty;
						}

						//이전 년도
						if(4 + calculate_month + 1 == 4)
						{
							start_year += 1;
						}
					}
					else
					{
						if(i == 0 || calculate_month + 1 == 1)
						{
							textXGrid[i].text = string.Format("'{0:d2}", start_year % 100);
						}
						else
						{
							textXGrid[i].text = string.Empty;
						}

						//이전 년도
						if(calculate_month + 1 == 4)
						{
							start_year += 1;
						}
					}
				}
			}
		}

		// Taken again so Y tick indexing starts after any X lines, or right after the axes when X
		// is hidden.
		line_count = line_list.Count;

		//Y 라인
		textYGrid = new Text[y_grid_points_num+1];

		// One tick per step boundary, y_grid_points_num + 1 in all, running from the grid minimum
		// to the grid maximum.
		for(int i = 0; i < y_grid_points_num + 1; i++)
		{
			line_points.Clear();
			// Float mode tests the float minimum; both branches put the bottom tick on the axis
			// for a zero minimum and y_grid_gap above it otherwise, matching y_grid_height.
			if(is_float_type)
			{
				if(y_grid_min_value_float == 0)
				{
					line_points.Add(new Vector2(0, i * y_grid_offset));
					line_points.Add(new Vector2(yGridWidth, i * y_grid_offset));
				}
				else
				{
					line_points.Add(new Vector2(0, y_grid_gap + i * y_grid_offset));
					line_points.Add(new Vector2(yGridWidth, y_grid_gap + i * y_grid_offset));
				}
			}
			else
			{
				if(y_grid_min_value == 0)
				{
					line_points.Add(new Vector2(0, i * y_grid_offset));
					line_points.Add(new Vector2(yGridWidth, i * y_grid_offset));
				}
				else
				{
					line_points.Add(new Vector2(0, y_grid_gap + i * y_grid_offset));
					line_points.Add(new Vector2(yGridWidth, y_grid_gap + i * y_grid_offset));
				}
			}

			line_list.Add(new VectorLine("Y Grid", line_points, null, 2, LineType.Continuous));

			line_list[line_count + i].SetColor(frame_color);
			line_list[line_count + i].Draw();

			line_list[line_count + i].rectTransform.SetParent(_RectGraphFrame.transform);
			line_list[line_count + i].rectTransform.localScale = Vector2.one;              

			line_list[line_count + i].rectTransform.anchorMin = Vector2.zero;
			line_list[line_count + i].rectTransform.anchorMax = Vector2.zero;
			line_list[line_count + i].rectTransform.anchoredPosition = Vector2.zero;


			//Text Prefab 생성
			GameObject textObject = Instantiate(_TextObject);
			textObject.name = string.Format("y grid {0}", i);

			textObject.transform.SetParent(_RectGraphFrame.transform);

			textYGrid[i] = textObject.GetComponent<Text>();

			textYGrid[i].rectTransform.localScale = Vector2.one;

			textYGrid[i].rectTransform.anchorMin = Vector2.zero;
			textYGrid[i].rectTransform.anchorMax = Vector2.zero;
			textYGrid[i].rectTransform.pivot = new Vector2(1, 0.5f);
			// Labels are right-aligned, with their right edge 10 pixels left of the axis at the
			// tick's height.
			textYGrid[i].rectTransform.anchoredPosition = line_points[0] + (Vector2.left * 10);

			textYGrid[i].alignment = TextAnchor.MiddleRight;


			//max 값의 기준에서 Y축 좌표값으로 Text를 표기한다.
			if(is_non_data)	//설정 1) 그래프에 아무런 데이터도 없는 경우
			{
				// With no data only the bottom label shows 0 and the rest stay empty.
				if(i == 0)
				{
					textYGrid[i].text = "0";
				}
				else
				{
					textYGrid[i].text = string.Empty;
				}

			}
			else if(is_one_data) //설정 2) 그래프에 값이 같은 데이터만 있는 경우
			{
				// Only the bottom label is written; because i is 0 it shows the grid minimum
				// itself.
				if(i == 0)
				{
					if(is_float_type)
					{
						textYGrid[i].text = string.Format("{0:0.0}", y_grid_min_value_float + (i * grid_value));
					}
					else
					{
						if(grid_value >= 1000)
						{
							textYGrid[i].text = string.Format("{0}", Currency.currencyLK((long)(y_grid_min_value + (i * grid_value))));
						}
						else
						{
							textYGrid[i].text = string.Format("{0}", Currency.currencyL((long)(y_grid_min_value + (i * grid_value))));
						}
					}
				}
				else
				{
					textYGrid[i].text = string.Empty;
				}
			}
			else	//일반 설정
			{
				if(is_float_type)
				{
					// Float labels show one decimal: minimum 0 and grid_value 0.5 give 0.0, 0.5,
					// 1.0 and so on.
					textYGrid[i].text = string.Format("{0:0.0}", y_grid_min_value_float + (i * grid_value));
				}
				else
				{
					// Integer labels use Currency.currencyLK when a step is 1000 or more and
					// Currency.currencyL otherwise, on the minimum plus i steps, for example 0 + 3
					// * 200 = 600.
					if(grid_value >= 1000)
					{
						textYGrid[i].text = string.Format("{0}", Currency.currencyLK((long)(y_grid_min_value + (i * grid_value))));
					}
					else
					{
						textYGrid[i].text = string.Format("{0}", Currency.currencyL((long)(y_grid_min_value + (i * grid_value))));
					}
				}
			}
		}
	}

	/// <summary>
	/// long[] 배열로 그래프 그리기
	/// </summary>
	/// <param name="">long[] array values.</param>
	/// <param name="">Color</param>
	public void drawGraph(long[] _values, Color _line_color)
	{
		// Values are reversed before plotting, so _values[0] lands on the rightmost point: {10,
		// 20, 30} is drawn as 30, 20, 10 from left to right.
		int value_length = _values.Length;

		long[] value_reverse = new long[value_length];
		for(int i = 0; i < value_length; i++)
		{
			value_reverse[value_length - 1 - i] = _values[i];
		}

		graph_value_num = value_length;

		List<Vector2> line_points = new List<Vector2>();

		// A point's x depends only on its index, so with more values than X points the line runs
		// past the last tick.
		for(int i = 0; i < graph_value_num; i++)
		{
			// Height is value_offset times the distance above the grid minimum, plus y_grid_gap
			// when that minimum is nonzero. With step 200 and value_offset = y_grid_offset / 200,
			// a value of 500 sits two and a half ticks up.
			if(y_grid_min_value == 0)
			{
				if(value_reverse[i] == 0)
				{
					line_points.Add(new Vector2(x_grid_gap + i * x_grid_offset, 0));
				}
				else
				{
					line_points.Add(new Vector2(x_grid_gap + i * x_grid_offset, value_offset * (value_reverse[i] - y_grid_min_value)));
				}

			}
			else
			{
				line_points.Add(new Vector2(x_grid_gap + i * x_grid_offset, y_grid_gap + value_offset * (value_reverse[i] - y_grid_min_value)));
			}
		}

		// Parenting and anchoring the same way as the frame lines keeps the series in the tick
		// coordinate space.
		VectorLine graph_point = new VectorLine("graph point", line_points, null, line_width, LineType.Continuous);
		graph_point.SetColor(_line_color);

		graph_point.rectTransform.SetParent(_RectGraphFrame.transform);
		graph_point.rectTransform.localScale = Vector2.one;

		graph_point.rectTransform.anchorMin = Vector2.zero;
		graph_point.rectTransform.anchorMax = Vector2.zero;
		graph_point.rectTransform.anchoredPosition = Vector2.zero;

		graph_point.Draw();

	}

	/// <summary>
 	/// int[] 배열로 그래프 그리기
	/// </summary>
	/// <param name="">int[] array values.</param>
	/// <param name="">Color</param>
	public void drawGraph(int[] _values, Color _line_color)
	{
		// Widens the ints to long and plots them exactly as the long[] overload does.
		int value_length = _values.Length;

		long[] value_reverse = new long[value_length];

		for(int i = 0; i < value_length; i++)
		{
			value_reverse[value_length - 1 - i] = _values[i];
		}

		graph_value_num = value_length;

		List<Vector2> line_points = new List<Vector2>();

		for(int i = 0; i < graph_value_num; i++)
		{
			if(y_grid_min_value == 0)
			{
				if(value_reverse[i] == 0)
				{
					line_points.Add(new Vector2(x_grid_gap + i * x_grid_offset, 0));
				}
				else
				{
					line_points.Add(new Vector2(x_grid_gap + i * x_grid_offset, value_offset * (value_reverse[i] - y_grid_min_value)));
				}
			}
			else
			{
				line_points.Add(new Vector2(x_grid_gap + i * x_grid_offset, y_grid_gap + value_offset * (value_reverse[i] - y_grid_min_value)));
			}
		}

		VectorLine graph_point = new VectorLine("graph point", line_points, null, line_width, LineType.Continuous);
		graph_point.SetColor(_line_color);

		graph_point.rectTransform.SetParent(_RectGraphFrame.transform);
		graph_point.rectTransform.localScale = Vector2.one;

		graph_point.rectTransform.anchorMin = Vector2.zero;
		graph_point.rectTransform.anchorMax = Vector2.zero;
		graph_point.rectTransform.anchoredPosition = Vector2.zero;

		graph_point.Draw();
	}

	/// <summary>
	///  float로 그래프 적용
	/// </summary>
	/// <param name="_x_grid_num">X軸等分数.</param>
	/// <param name="_y_grid_num">Y軸等分数.</param>
	/// <param name="_min">最小float値.</param>
	/// <param name="_max">最大float値.</param>
	public void setDefaultGraphMinMaxValue(int _x_grid_num, int _y_grid_num, float _min, float _max)
	{
		// Float mode makes drawDefaultGraphFrame use the float fields and decimal labels; only the
		// float setters set it, and nothing in this class clears it.
		is_float_type = true;

		x_grid_points_num = _x_grid_num;
		y_grid_points_num = _y_grid_num;

		//Frame RectTransform Size 받아오기
		graph_frame_width = _RectGraphFrame.rect.width;
		graph_frame_height = _RectGraphFrame.rect.height;

		y_grid_min_value_float = _min;
		y_grid_max_value_float = _max;

		is_non_data = false;
		is_one_data = false;

		if(y_grid_min_value_float == 0 && y_grid_max_value_float == 0)
		{
			is_non_data = true;
		}
		else if(y_grid_min_value_float != 0)
		{
			if(y_grid_min_value_float == y_grid_max_value_float)
			{
				is_one_data = true;
			}
		}


		//X 라인
		x_grid_width =  graph_frame_width - (x_grid_gap * 2);
		x_grid_offset = x_grid_width / (x_grid_points_num - 1);


		//Y 라인
		if(y_grid_min_value_float == 0)
		{
			y_grid_height = graph_frame_height - y_grid_gap;
		}
		else
		{
			y_grid_height = graph_frame_height - (y_grid_gap * 2);
		}

		// The float path divides by y_grid_points_num, so its labels run from min to max
		// exactly. The integer path divides by y_grid_points_num and rounds the step instead.
		y_grid_offset = y_grid_height / y_grid_points_num;

		// Equal minimum and maximum give a zero scale, so every point sits on the lowest tick.
		// The labels handle that case through is_one_data.
		value_offset = (y_grid_max_value_float == y_grid_min_value_float) ? 0 : y_grid_height / (y_grid_max_value_float - y_grid_min_value_float);	

		// The step is the exact range split evenly, so the top tick equals the maximum: 0 to 2.5
		// over 5 steps gives 0.5, and with a height of 200 value_offset is 80 pixels per unit.
		grid_value = (y_grid_max_value_float - y_grid_min_value_float) / y_grid_points_num;
	}

	/// <summary>
	/// float values에 대한 그래프 값 설정
	/// </summary>
	/// <param name="_x_grid_num">X軸等分数.</param>
	/// <param name="_y_grid_num">Y軸等分数.</param>
	/// <param name="_values">float値配列.</param>
	public void setDefaultGraphValue(int _x_grid_num, int _y_grid_num, float[] _values)
	{
		// Uses the same min/max scan as the integer overloads, seeded from _values[0] and 0, so it
		// needs at least one element and the maximum never falls below 0.
		is_float_type = true;

		x_grid_points_num = _x_grid_num;
		y_grid_points_num = _y_grid_num;

		//Frame RectTransform Size 받아오기
		graph_frame_width = _RectGraphFrame.rect.width;
		graph_frame_height = _RectGraphFrame.rect.height;

		//Data 값의 Min, Max 계산
		int value_length = _values.Length;

		y_grid_min_value_float = _values[0];
		y_grid_max_value_float = 0;

		for(int i = 0; i < value_length; i++)
		{
			if(_values[i] < y_grid_min_value_float)
			{
				y_grid_min_value_float = _values[i];

			}
			else if(_values[i] > y_grid_max_value_float)
			{
				y_grid_max_value_float = _values[i];
			}
		}

		is_non_data = false;
		is_one_data = false;

		if(y_grid_min_value_float == 0 && y_grid_max_value_float == 0)
		{
			is_non_data = true;
		}
		else if(y_grid_min_value_float != 0)
		{
			if(y_grid_min_value_float == y_grid_max_value_float)
			{
				is_one_data = true;
			}
		}

		//X 라인
		x_grid_width =  graph_frame_width - (x_grid_gap * 2);
		x_grid_offset = x_grid_width / (x_grid_points_num - 1);

		//Y 라인
		if(y_grid_min_value_float == 0)
		{
			y_grid_height = graph_frame_height - y_grid_gap;
		}
		else
		{
			y_grid_height = graph_frame_height - (y_grid_gap * 2);
		}

		y_grid_offset = y_grid_height / y_grid_points_num;

		//Offset
		value_offset = (y_grid_max_value_float == y_grid_min_value_float) ? 0 : y_grid_height / (y_grid_max_value_float - y_grid_min_value_float);	

		grid_value = (y_grid_max_value_float - y_grid_min_value_float) / y_grid_points_num;

	}

	/// <summary>
	/// float values로 그래프 그리기
	/// </summary>
	/// <param name="_values">float値配列.</param>
	/// <param name="_line_color">Line color.</param>
	public void drawGraph(float[] _values, Color _line_color)
	{
		// Plots like the integer overloads, but against the float minimum and the value_offset
		// from a float setter; it also logs each point's coordinates.
		int value_length = _values.Length;

		float[] value_reverse = new float[value_length];

		for(int i = 0; i < value_length; i++)
		{
			value_reverse[value_length - 1 - i] = _values[i];
		}


		graph_value_num = value_length;

		List<Vector2> line_points = new List<Vector2>();

		for(int i = 0; i < graph_value_num; i++)
		{
			if(y_grid_min_value_float == 0)
			{
				if(value_reverse[i] == 0)
				{
					line_points.Add(new Vector2(x_grid_gap + i * x_grid_offset, 0));	
				}
				else
				{
					line_points.Add(new Vector2(x_grid_gap + i * x_grid_offset, value_offset * (value_reverse[i] - y_grid_min_value_float)));
				}
			}
			else
			{
				line_points.Add(new Vector2(x_grid_gap + i * x_grid_offset, y_grid_gap + value_offset * (value_reverse[i] - y_grid_min_value_float)));
			}

			Debug.Log("Line x/y: " + (x_grid_gap + i * x_grid_offset) + " / " + (y_grid_gap + value_offset * (value_reverse[i] - y_grid_min_value_float)));
		}

		VectorLine graph_point = new VectorLine("graph point", line_points, null, line_width, LineType.Continuous);
		graph_point.SetColor(_line_color);
		graph_point.Draw();

		graph_point.rectTransform.SetParent(_RectGraphFrame.transform);
		graph_point.rectTransform.localScale = Vector2.one;

		graph_point.rectTransform.anchorMin = Vector2.zero;
		graph_point.rectTransform.anchorMax = Vector2.zero;
		graph_point.rectTransform.anchoredPosition = Vector2.zero;
	}

	/// <summary>
	/// Y축 기준 값을 그래프 최대값에 따라 변환
	/// B, M, K 단위로 변환
	/// </summary>
	/// <param name="value">long.</param>
	private string getConversionValue(long value)
	{
		string _currency;

		if(y_grid_max_value >= 1000000000000)
		{
			_currency = Currency.currency((int)(value / 1000000000)) + "B";
		}
		else if(y_grid_max_value >= 1000000000)
		{
			_currency = Currency.currency((int)(value / 1000000)) + "M";
		}
		else if(y_grid_max_value >= 1000000)
		{
			_currency = Currency.currency((int)(value / 1000)) + "K";
		}
		else
		{
			_currency = Currency.currency((int)(value));
		}

		return _currency;
	}

	public void OnDestroy()
	{
		removeGraph();

		Debug.Log("Remove Vector Canvas [Remove Line]");
	}

	public void removeGraph()
	{

		// Clearing the list drops references only; lines and labels parented under _RectGraphFrame
		// are not destroyed by this.
		if(line_list != null)
		{
			line_list.Clear();
		}

		//Hierarchy의 VectorCanvas 오브젝트를 찾아 제거한다.
		GameObject vectorCanvas = GameObject.Find("VectorCanvas");

		// GameObject.Find matches only active objects and returns the first one with that name;
		// Destroy takes effect at the end of the frame.
		if(vectorCanvas != null)
		{
			Destroy(vectorCanvas);
		}
	}

}
