using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using Vectrosity;

// 세계지도
public class WorldMapVC : NetworkObject
{
    /// <summary>
    /// Set once by Init and read by Start, OnTouchPort, UpdateInfoPosition and OnConfirm to decide
    /// which dots are built, whether taps select anything and what confirm does. DEPLOY_DRILL_SHIP
    /// works on oil-field indices instead of port indices.
    /// </summary>
    public enum MAP_MODE
    {
        SELECT_HEADQUARTER = 0,
        DEPLOY_NEW_SHIP,
        UNREGULAR_DEPARTURE,
        REGULAR_DEPARTURE,
        DEPLOY_DRILL_SHIP
    }

    /// <summary>
    /// Tags the last request sent so that ResponseFromServer knows how to read the reply; the
    /// deploy request is the only one.
    /// </summary>
    private enum REQUEST
    {
        DEPLOY_NEW_SHIP = 0
    }

    /// <summary>
    /// Width and height of the unscaled map in canvas units. The wrap copy of every dot is shifted
    /// by Map_Width, so the map repeats at its left and right edges.
    /// </summary>
    private const float Map_Width = 1280f;
    private const float Map_Height = 800f;

    private const float Selection_Enable_Zoom = 1f;

    /// <summary>
    /// Event carrying the tapped port index. It never carries an oil-field index, because drill
    /// mode returns before the event is raised.
    /// </summary>
    [SerializeField]
    private class TouchEntityEvent : UnityEvent<int> { }

    /// <summary>
    /// Port buttons are instantiated from prefabButtonPort for both ports and oil fields. The two
    /// dot prefabs mark headquarter ports (branch 1) and other branch ports.
    /// </summary>
    public Transform prefabButtonPort;
    public Transform prefabHeadquarterDot;
    public Transform prefabBranchDot;

    public RectTransform rectTrCanvas;
    public RectTransform rectTrWorldMap;
    public RectTransform rectTrVectorLineFrame;
    public RectTransform rectTrRouteDistanceBg;
    public RectTransform rectTrExportItemGroup;

    /// <summary>
    /// Indexed by info slot: slot 0 is the origin port, slot 1 the tapped or destination port, and
    /// slots 2 and 3 the extra stops of a regular route. This array, rectTrFuelPriceBg,
    /// textPortName, imageNationalFlag and textFuelPrice therefore need four entries when a
    /// four-port regular route is shown.
    /// </summary>
    public RectTransform[] rectTrPortInfo;
    /// <summary>
    /// The two pulsing selection rings; Start indexes entries 0 and 1 directly.
    /// </summary>
    public RectTransform[] rectTrPortSelection;
    /// <summary>
    /// rectTrExportItemsBg and imageExportItems are indexed by visible icon position and need ten
    /// entries, because OnTouchPort walks ten export slots.
    /// </summary>
    public RectTransform[] rectTrExportItemsBg;
    public RectTransform[] rectTrFuelPriceBg;

    public Transform trPortContainer;
    public Text textTitle;
    public Text textDescription;
    public Text textShipInfo;
    public Text textRouteDistance;
    public Text[] textPortName;
    public Text[] textFuelPrice;
    public Image[] imageNationalFlag;
    public Image[] imageExportItems;
    public Button buttonConfirm;
    public Button buttonClose;
    public Button buttonLongContractList;

    /// <summary>
    /// Every VectorLine made by CreateVectorLine is kept here so that RemoveRouteLine can destroy
    /// them before a new route is drawn.
    /// </summary>
    private List<VectorLine> route_lines;

    /// <summary>
    /// Touch positions are in screen pixels. prev_touch_pos is the reference for the next pan
    /// delta, and during a pinch it holds the previous midpoint of the two fingers.
    /// </summary>
    private Vector2 touch_pos;
    private Vector2 prev_touch_pos;
    private Vector2 touch_start_pos;
    /// <summary>
    /// Last pan delta in screen pixels. After the finger lifts, Update keeps applying it with decay
    /// to give the map inertia.
    /// </summary>
    private Vector2 touch_vec;
    private float zoom_speed;
    private float drag_threshold;
    private bool touch_end;
    /// <summary>
    /// map_center is the map's anchoredPosition in canvas units and already includes map_scale, so
    /// a map point p sits at the view center when map_center equals -p * map_scale.
    /// </summary>
    private Vector2 map_center;
    private float map_scale;
    /// <summary>
    /// Canvas units per screen pixel, used to turn touch deltas into changes of map_center.
    /// </summary>
    private float canvas2screen_ratio;
    private Vector2 view_size;
    /// <summary>
    /// Shared by TouchBegan, which fills the raycast hits at the touch-down point, and TouchEnded,
    /// which reads those hits to resolve a tap.
    /// </summary>
    private PointerEventData pointer_event_data;
    private List<RaycastResult> raycast_results;

    /// <summary>
    /// Unscaled map positions of the ports shown in each info slot. ShowPortInfo writes them and
    /// UpdateInfoPosition reads them.
    /// </summary>
    private Vector2[] port_info_pos;
    /// <summary>
    /// Full width of the distance badge, captured in Start before TouchPortAnimation shrinks the
    /// badge to zero for its grow-in tween.
    /// </summary>
    private float route_distance_rect_width;

    /// <summary>
    /// True while the long-term contract subview is open; Update ignores touches until
    /// OnSubviewClose clears it.
    /// </summary>
    private bool is_subview_loaded;

    /// <summary>
    /// -1 means no port. port_from is the origin, port_to the destination, and the next two are the
    /// optional extra stops of a regular route, all set by SetPort before Start.
    /// </summary>
    private int port_from = -1, port_to = -1, port_to_next = -1, port_to_next_2 = -1;
    /// <summary>
    /// selected_port is the last accepted tap and is also the deploy target sent by DeployNewShip.
    /// current_port is where the selection rings sit; Start replaces it with port_from in every
    /// mode except REGULAR_DEPARTURE.
    /// </summary>
    private int selected_port = -1, current_port = -1;

    /// <summary>
    /// Oil field chosen in drill mode. It stays -1 until SelectOilField accepts a free field, and
    /// until then UpdateInfoPosition keeps the rings off screen.
    /// </summary>
    private int selected_oil_field = -1;

    /// <summary>
    /// Created in Awake so that callers can add listeners right after Instantiate, and cleared in
    /// OnDestroy.
    /// </summary>
    TouchEntityEvent touch_port_event;
    UnityEvent touch_confirm_event;
    UnityEvent touch_close_event;

    MAP_MODE map_mode;
    REQUEST request_idx;

    /// <summary>
    /// InitTouchVariables recomputes min_scale so that the map always covers the canvas height.
    /// max_scale caps pinch zoom and is the zoom FocusPort uses.
    /// </summary>
    float min_scale = 1f, max_scale = 6f;
    int selected_ship_idx = -1;

    /// <summary>
    /// Init UI variables
    /// </summary>
    void InitTouchVariables()
    {
        // For canvas2screen_ratio, a 1280-wide canvas on a 2560-pixel screen gives 0.5, so a
        // 100-pixel drag moves the map 50 canvas units.
        view_size = rectTrCanvas.sizeDelta;
        canvas2screen_ratio = rectTrCanvas.sizeDelta.x / Screen.width;
        touch_vec = Vector2.zero;
        map_center = Vector2.zero;
        // A 1280x720 canvas gives max(1, 720/800) = 1. A 1280x960 canvas gives 1.2, so the
        // 800-unit-high map still fills the height.
        min_scale = Mathf.Max(1f, rectTrCanvas.sizeDelta.y / Map_Height);
       
        map_scale = min_scale;
        zoom_speed = 6f;
        // A tap may move at most 1% of the screen width; on a 2560-pixel screen that is 25.6
        // pixels.
        drag_threshold = Screen.width * 0.01f;

        pointer_event_data = new PointerEventData(EventSystem.current);
        raycast_results = new List<RaycastResult>();
    }

    /// <summary>
    /// Did start touch
    /// </summary>
    void TouchBegan()
    {
        // Only a single finger touching down starts a pan or a tap; MultiTouch handles pinches.
        if (Input.touchCount != 1)
            return;

        if (Input.GetTouch(0).phase != TouchPhase.Began)
            return;

        // Stops any inertia left over from the previous gesture in Update.
        touch_end = false;

        touch_pos = Input.GetTouch(0).position;
        // The start position is kept so that total movement can be measured when the finger lifts.
        prev_touch_pos = touch_start_pos = touch_pos;

        // All UI hits under the touch-down point are stored now. TouchEnded uses these hits rather
        // than a new raycast to decide which dot was tapped.
        raycast_results.Clear();

        pointer_event_data.position = touch_pos;
        EventSystem.current.RaycastAll(pointer_event_data, raycast_results);
    }

    /// <summary>
    /// Move touched point
    /// </summary>
    void TouchMoved()
    {
        if (Input.touchCount != 1)
            return;

        if (Input.GetTouch(0).phase != TouchPhase.Moved)
            return;

        touch_pos = Input.GetTouch(0).position;
        // The delta is taken against the previous frame's position, not the start, so each frame
        // pans only by its own movement.
        touch_vec = touch_pos - prev_touch_pos;

        // Panning is disabled while the tutorial runs. prev_touch_pos is still advanced below, so
        // panning resumes from the current finger position.
        if (touch_vec.sqrMagnitude > float.Epsilon && !g.gl.TutorialOn)
        {
            map_center += touch_vec * canvas2screen_ratio;
            DrawMap();
            UpdateInfoPosition();
        }

        prev_touch_pos = touch_pos;
    }

    /// <summary>
    /// Finish last touch
    /// </summary>
    void TouchEnded()
    {
        if (Input.touchCount != 1)
            return;

        if (Input.GetTouch(0).phase != TouchPhase.Ended)
            return;

        // Setting touch_end lets Update carry on the last touch_vec as inertia.
        touch_end = true;

        Vector2 touch_end_pos = Input.GetTouch(0).position;

        // A tap counts only if no UI control took the selection, the finger moved less than
        // drag_threshold from where it touched down, and something was hit at touch-down.
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            float touch_move = Vector2.Distance(touch_start_pos, touch_end_pos);

            if (touch_move < drag_threshold && raycast_results.Count > 0)
            {
                int raycast_idx = GetClosestRaycastResultIdx();

                if(raycast_idx >= 0)
                {
                    g.gl.PlayEffect(SFX.SHIP_PORT_SELECT);
                    // InitPortDots and InitOilFieldDots name each dot GameObject with its port or
                    // oil-field index, so the name is parsed back into that index.
                    OnTouchPort(int.Parse(raycast_results[raycast_idx].gameObject.name));
                }
            }
        }
    }

    /// <summary>
    /// Update multi touch
    /// </summary>
    void MultiTouch()
    {
        // With exactly two fingers, the map zooms by the change in distance between them and pans
        // by the movement of their midpoint.
        if (Input.touchCount != 2)
            return;

        Touch touch_0 = Input.touches[0];
        Touch touch_1 = Input.touches[1];

        touch_end = false;

        Vector2 cur_center = (touch_0.position + touch_1.position) / 2f;

        if (touch_0.phase == TouchPhase.Began || touch_1.phase == TouchPhase.Began)
        {
            // When a second finger lands, the pan reference resets to the midpoint so that the
            // pinch starts without a jump.
            prev_touch_pos = (touch_0.position + touch_1.position) / 2f;
        }

        if (touch_0.phase == TouchPhase.Moved || touch_1.phase == TouchPhase.Moved)
        {
            float cur_dist = Vector2.Distance(touch_0.position, touch_1.position);
            // The previous distance is rebuilt from this frame's deltaPosition, so no distance has
            // to be stored between frames.
            float prev_dist = Vector2.Distance(touch_0.position - touch_0.deltaPosition, touch_1.position - touch_1.deltaPosition);
            float delta_distance = cur_dist - prev_dist;

            // Raising the ratio to zoom_speed (6) amplifies the pinch. Fingers moving from 100 to
            // 101 pixels apart give 1.01^6 ≈ 1.06, a 6% zoom step.
            float zoom_factor = Mathf.Pow(cur_dist / prev_dist, zoom_speed);

            if(Mathf.Abs(delta_distance) > float.Epsilon)
            {
                map_scale *= zoom_factor;

                // When the step pushes the scale past a limit, zoom_factor is reset to 1. The
                // anchoring offset below is then zero while the clamp holds the scale at the
                // limit.
                if (map_scale < min_scale || map_scale > max_scale)
                {
                    zoom_factor = 1f;
                }

                map_scale = Mathf.Clamp(map_scale, min_scale, max_scale);
            }

            // Moving the midpoint pans the map like a one-finger drag.
            touch_vec = cur_center - prev_touch_pos;
            if(touch_vec.sqrMagnitude > float.Epsilon)
            {
                map_center += touch_vec * canvas2screen_ratio;
                prev_touch_pos = cur_center;
            }

            Vector2 offset;
            // The map scales around its pivot, so this offset moves map_center by (factor - 1)
            // times its distance from the pinch point in canvas units. That keeps the point under
            // the fingers in place.
            offset.x = (map_center.x - (cur_center.x - Screen.width / 2f) * canvas2screen_ratio) * (zoom_factor - 1f);
            offset.y = (map_center.y - (cur_center.y - Screen.height / 2f) * canvas2screen_ratio) * (zoom_factor - 1f);

            map_center += offset;

            DrawMap();
            UpdateInfoPosition();
        }

        if(touch_0.phase == TouchPhase.Ended || touch_1.phase == TouchPhase.Ended)
        {
            // When one finger lifts, the pan reference jumps to the remaining finger, so
            // TouchMoved continues from it without a sudden shift.
            if(touch_0.phase == TouchPhase.Ended)
            {
                prev_touch_pos = touch_1.position;
            }
            else if(touch_1.phase == TouchPhase.Ended)
            {
                prev_touch_pos = touch_0.position;
            }            
        }
    }

    /// <summary>
    /// Draw world map
    /// </summary>
    void DrawMap()
    {
        // Clamping here also covers callers that set map_scale directly, such as FocusPort and
        // FocusRouteLine.
        map_scale = Mathf.Clamp(map_scale, min_scale, max_scale);

        // Horizontal wrap: once the center passes map width times (scale - 0.5), it jumps by one
        // scaled map width onto the duplicated dots and routes. At scale 2 the limit is ±1920, so
        // a center of 2000 becomes 2000 - 2560 = -560.
        if (map_center.x < -Map_Width * (map_scale - 0.5f))
        {
            map_center.x += Map_Width * map_scale;
        }
        else if (map_center.x > Map_Width * (map_scale - 0.5f))
        {
            map_center.x -= Map_Width * map_scale;
        }

        // Vertical panning is limited to 400 units per unit of zoom above min_scale, so the map
        // cannot move vertically at min_scale. At scale 3 with min_scale 1, the center may range
        // over ±800.
        float y_offset = 400f * (map_scale - min_scale);

        if (map_center.y < -y_offset)
        {
            map_center.y = -y_offset;
        }
        else if (map_center.y > y_offset)
        {
            map_center.y = y_offset;
        }

        // Scale and position together place every child of the map: dots, route lines and labels.
        rectTrWorldMap.localScale = Vector3.one * map_scale;
		rectTrWorldMap.anchoredPosition = map_center;
    }

    /// <summary>
    /// Get nearest raycast result
    /// </summary>
    /// <returns>The closest raycast result index.</returns>
    private int GetClosestRaycastResultIdx()
    {
        // Of all hits tagged Port, the one whose screen position has the smallest squared distance
        // to the touch-down point wins, so overlapping dots resolve to the nearest. Returns -1
        // when no Port was hit.
        int nearest_idx = -1;
        float min_distance = float.MaxValue;

        for(int i=0; i<raycast_results.Count; i++)
        {
            if (raycast_results[i].gameObject.CompareTag("Port"))
            {
                // With no camera, the world position is taken directly as a screen point, which
                // matches a screen-space overlay canvas.
                Vector2 port_position = RectTransformUtility.WorldToScreenPoint(null, raycast_results[i].gameObject.transform.position);
                float distance = (pointer_event_data.position - port_position).sqrMagnitude;

                if (distance < min_distance)
                {
                    nearest_idx = i;
                    min_distance = distance;
                }
            }
        }

        return nearest_idx;
    }

    void Awake()
    {
        // Events and the route list are created at Instantiate time, before a creator calls the
        // Add listener methods and before Start draws any route.
        touch_port_event = new TouchEntityEvent();
        touch_confirm_event = new UnityEvent();
        touch_close_event = new UnityEvent();

        route_lines = new List<VectorLine>();
    }

    void Start()
    {
        // InitTouchVariables must run first, because DrawMap, the dots and all anchor conversions
        // depend on view_size and min_scale.
        InitTouchVariables();

        DrawMap();

		// Drill mode builds oil-field dots, and every other mode except headquarter selection
		// builds port dots. Headquarter selection instead moves the title panel to the anchor
		// origin.
		if (map_mode == MAP_MODE.DEPLOY_DRILL_SHIP)
		{
			InitOilFieldDots();
		}
		else if (map_mode != MAP_MODE.SELECT_HEADQUARTER)
        {
            InitPortDots();
        }
        else
        {
            textTitle.transform.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

		// Every info label and fuel price badge starts hidden; only ShowPortInfo shows them.
		port_info_pos = new Vector2[rectTrPortInfo.Length];
        route_distance_rect_width = rectTrRouteDistanceBg.sizeDelta.x;

        for (int i = 0; i < rectTrPortInfo.Length; i++)
        {
            rectTrPortInfo[i].gameObject.SetActive(false);
            rectTrFuelPriceBg[i].gameObject.SetActive(false);
		}

        rectTrRouteDistanceBg.gameObject.SetActive(false);
        rectTrPortSelection[0].gameObject.SetActive(false);
        rectTrPortSelection[1].gameObject.SetActive(false);

        // The long-term contract button appears only when deploying a new ship, the user's license
        // is at least 2, and the ship's type is above 0.
        if (map_mode == MAP_MODE.DEPLOY_NEW_SHIP && g.gl.User.license >= 2 && selected_ship_idx >= 0 && g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].type > 0)
        {
            buttonLongContractList.gameObject.SetActive(true);
            buttonLongContractList.GetComponentInChildren<Text>().text = g.sub_lang.getString("regular_list");
        }
        else
        {
            rectTrExportItemGroup.gameObject.SetActive(false);
            buttonLongContractList.gameObject.SetActive(false);
        }

        // This overrides the hide above, so the visibility of the export item group depends on the
        // mode alone.
        if (map_mode == MAP_MODE.DEPLOY_NEW_SHIP || map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
        {
            rectTrExportItemGroup.gameObject.SetActive(true);
        }
        else
        {
            rectTrExportItemGroup.gameObject.SetActive(false);
        }

        // Outside regular routes the rings mark the origin port. In REGULAR_DEPARTURE the value
        // from SetCurrentPort is kept.
        if (map_mode != MAP_MODE.REGULAR_DEPARTURE)
        {
            current_port = port_from;
        }

        //선택됐거나 유전개척이라면...
        if (current_port != -1 || map_mode == MAP_MODE.DEPLOY_DRILL_SHIP)
        {
            // Both rings grow from zero to full size and fade out over 3 seconds, looping forever.
            // The second ring starts 1.5 seconds later, so a new pulse leaves every half cycle.
            rectTrPortSelection[0].gameObject.SetActive(true);
            rectTrPortSelection[1].gameObject.SetActive(true);

            rectTrPortSelection[0].localScale = rectTrPortSelection[1].localScale = Vector3.zero;

            if (map_mode == MAP_MODE.DEPLOY_DRILL_SHIP)
            {
                // In drill mode no field is chosen yet, so the rings start far outside the view
                // until SelectOilField moves them.
                rectTrPortSelection[0].anchoredPosition = rectTrPortSelection[1].anchoredPosition = new Vector2(-3000, -3000);
            }
            else
            {
                rectTrPortSelection[0].anchoredPosition = rectTrPortSelection[1].anchoredPosition = GetPortAnchorPosition(current_port);
            }
            
            rectTrPortSelection[0].DOScale(Vector3.one, 3f).SetLoops(-1);
            rectTrPortSelection[1].
                DOScale(Vector3.one, 3f).
                SetDelay(1.5f).
                SetLoops(-1);

            Color fadeout_color = new Color(1f, 1f, 1f, 0f);

            rectTrPortSelection[0].GetComponent<Image>().
                DOColor(fadeout_color, 3f).
                SetEase(Ease.InQuart).
                SetLoops(-1);
            rectTrPortSelection[1].GetComponent<Image>().
                DOColor(fadeout_color, 3f).
                SetEase(Ease.InQuart).
                SetDelay(1.5f).
                SetLoops(-1);
        }

        // A regular route is drawn as a closed loop: origin to destination, then through each
        // extra stop and back to the origin. With only two ports, a single leg is drawn and the
        // view fits those two ports.
        if (map_mode == MAP_MODE.REGULAR_DEPARTURE && port_from >= 0 && port_to >= 0)
        {
            ShowPortInfo(0, port_from);
            ShowPortInfo(1, port_to);

            AddRouteLine(port_from, port_to);

            if (port_to_next < 0)
            {
                FocusRouteLine(port_from, port_to);
            }
            else
            {
                ShowPortInfo(2, port_to_next);

                AddRouteLine(port_to, port_to_next);

                if (port_to_next_2 < 0)
                {
                    AddRouteLine(port_to_next, port_from);
                }
                else
                {
                    ShowPortInfo(3, port_to_next_2);

                    AddRouteLine(port_to_next, port_to_next_2);
                    AddRouteLine(port_to_next_2, port_from);
                }

                FocusRouteLine(port_from, port_to, port_to_next, port_to_next_2);
            }
        }
        else
        {
            if (port_from != -1)
            {
                ShowPortInfo(0, port_from);
            }

            // For a non-regular departure with a known destination, the map fits both ports and
            // the destination is selected as if tapped, which fills in the distance, route and
            // export items.
            if (port_from != -1 && port_to != -1 && map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
            {
                FocusRouteLine(port_from, port_to);
                OnTouchPort(port_to);
            }
        }

        textShipInfo.gameObject.SetActive(false);

        // Deploy modes lock the game's time control; ResponseFromServer unlocks it after a
        // successful deploy.
        if(map_mode == MAP_MODE.DEPLOY_NEW_SHIP || map_mode == MAP_MODE.DEPLOY_DRILL_SHIP)
        {
            if(map_mode == MAP_MODE.DEPLOY_NEW_SHIP && selected_ship_idx >= 0)
            {
                string ship_type_str = g.sub_lang.getString("ship_type_" + g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].type);
                int dwt = g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].dwt;

                textShipInfo.gameObject.SetActive(true);
                // The ship label shows the localized type name and the ship's dwt, formatted by
                // Currency.currency.
                textShipInfo.text = string.Format("{0} - {1} ton", ship_type_str, Currency.currency(dwt));
            }

			if (g.game_timer != null)
			{
				g.game_timer.SetTimeControlButtonEnable(false);
			}
		}

        // At tutorial step 22 the map zooms onto the user's main port and advances the tutorial.
        if (g.gl.TutorialOn && g.gl.TutorialIdx == 22)
        {
            FocusPort(g.gl.User.main_port);
            g.tutorial_mgr.updateNextTutorial();
        }
    }

    void OnDestroy()
    {
        // Removes every listener added through the Add methods once the view is destroyed.
        if(touch_port_event != null)
        {
            touch_port_event.RemoveAllListeners();
        }

        if(touch_confirm_event != null)
        {
            touch_confirm_event.RemoveAllListeners();
        }

        if(touch_close_event != null)
        {
            touch_close_event.RemoveAllListeners();
        }
    }

    void Update()
    {
        // While the contract subview is open, the map ignores touches and inertia.
        if (is_subview_loaded)
            return;

        // Order matters: TouchBegan records the raycast that TouchEnded uses. A two-finger frame
        // is handled only by MultiTouch, because the single-touch methods return when touchCount
        // is not 1.
        TouchBegan();
        TouchMoved();
        TouchEnded();
        MultiTouch();

        // Inertia: each frame the last delta shrinks by 15% and still moves the map, until its
        // squared length falls to 1 or below. A 20-pixel flick lasts about 19 frames (20 × 0.85^19
        // ≈ 0.9).
        if(touch_end && touch_vec.sqrMagnitude > 1f && !g.gl.TutorialOn)
        {
            touch_vec *= 0.85f;
            map_center += touch_vec * canvas2screen_ratio;

            DrawMap();
            UpdateInfoPosition();
        }
    }

    /// <summary>
    /// Init the specified mode.
    /// </summary>
    /// <param name="mode">Mode.</param>
    public void Init(MAP_MODE mode)
    {
        // Init sets only texts and buttons. It must precede Start, because Start reads map_mode.
        map_mode = mode;

        if (mode == MAP_MODE.SELECT_HEADQUARTER)
        {
            textTitle.text = g.sub_lang.getString("headquarter_title");
            textDescription.text = g.sub_lang.getString("select_headquarter");

            buttonConfirm.GetComponentInChildren<Text>().text = g.sub_lang.getString("next");

            // Headquarter selection has no way out, so the close button is hidden.
            rectTrRouteDistanceBg.gameObject.SetActive(false);
			buttonClose.gameObject.SetActive(false);
		}
        else if (mode == MAP_MODE.DEPLOY_NEW_SHIP || mode == MAP_MODE.DEPLOY_DRILL_SHIP)
        {
            if (mode == MAP_MODE.DEPLOY_NEW_SHIP)
            {
                textTitle.text = g.sub_lang.getString("port_selection");
                textDescription.text = g.sub_lang.getString("deploy_new_ship");
            }
            else if (mode == MAP_MODE.DEPLOY_DRILL_SHIP)
            {
                textTitle.text = g.sub_lang.getString("oil_field_selection");
                textDescription.text = g.sub_lang.getString("deploy_drill_ship");
            }

            // Deploy modes also hide close, and confirm stays disabled until OnTouchPort or
            // SelectOilField accepts a target.
            rectTrRouteDistanceBg.gameObject.SetActive(false);

            buttonConfirm.GetComponentInChildren<Text>().text = g.sub_lang.getString("select");

            buttonClose.gameObject.SetActive(false);

            SetGui.SetButtonDisable(buttonConfirm);
        }
        else
        {
            textDescription.gameObject.SetActive(false);    
            // Departure modes use textRouteDistance for the nautical-mile distance, so it starts
            // empty.
            textRouteDistance.text = string.Empty;

            buttonConfirm.GetComponentInChildren<Text>().text = g.sub_lang.getString("ok");

            if (mode == MAP_MODE.REGULAR_DEPARTURE)
            {
                textTitle.text = g.sub_lang.getString("regular_route");

                buttonClose.GetComponentInChildren<Text>().text = g.sub_lang.getString("close");
                // A regular route is only viewed, so it has no confirm button and close is the
                // only exit.
                buttonConfirm.gameObject.SetActive(false);
            }
            else
            {
                textTitle.text = g.sub_lang.getString("port_selection");

				buttonClose.GetComponentInChildren<Text>().text = g.sub_lang.getString("cancel");

                SetGui.SetButtonDisable(buttonConfirm);
            }

            // Departure modes take the ship from g.gl.SelectedShipIdx. In deploy modes,
            // selected_ship_idx keeps whatever SetSelectedShipIdx set, or -1.
            SetSelectedShipIdx(g.gl.SelectedShipIdx);
        }
    }

    public void AddTouchPortListener(UnityAction<int> func)
    {
        // Listeners receive the port index each time OnTouchPort accepts a new port.
        touch_port_event.AddListener(func);
    }

    public void AddTouchConfirmListener(UnityAction func)
    {
        touch_confirm_event.AddListener(func);
    }

	public void AddTouchCloseListener(UnityAction func)
	{
		touch_close_event.AddListener(func);
	}

    // 세계지도에 항구점을 만든다.
    public void InitPortDots()
    {
        // nDraft is the ship type, used as an index into each port's pier_level. Types 3 and above
        // are lowered by one, so type 4 reads pier_level[3]. Without a selected ship it stays -1,
        // which turns the lock check off.
        int nDraft = -1;

        if (map_mode != MAP_MODE.SELECT_HEADQUARTER && selected_ship_idx >= 0)
        {
            nDraft = g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].type;

            // 겹쳐진 선박은 1단계 낮게 평가한다.
            if (nDraft >= 3) 
                nDraft--;
        }

        Color lock_color = new Color(0.5f, 0.5f, 0.5f, 1f);

        // Only ports whose exist flag is 1 get dots. Each gets a main button and a copy one
        // Map_Width away toward the other side, so the dot also appears on the wrapped part of the
        // map.
        for (int i = 0; i < Global.PortNum; i++)
        {
            if (g.gl.PortInfo[i].exist != 1)
                continue;

            Vector2 vecPos = GetPortAnchorPosition(i);

            Transform trPort = Instantiate(prefabButtonPort);
            trPort.SetParent(trPortContainer, false);
            // TouchEnded parses this index-as-name, so both copies carry it.
            trPort.gameObject.name = i.ToString();
            trPort.GetComponent<RectTransform>().anchoredPosition = vecPos;

            Transform trPort_2nd = Instantiate(prefabButtonPort);
            trPort_2nd.SetParent(trPortContainer, false);
            trPort_2nd.gameObject.name = i.ToString();

            if (vecPos.x < 0f)
            {
                trPort_2nd.GetComponent<RectTransform>().anchoredPosition = vecPos + new Vector2(Map_Width, 0f);
            }
            else
            {
                trPort_2nd.GetComponent<RectTransform>().anchoredPosition = vecPos + new Vector2(-Map_Width, 0f);
            }

            // Ports with no pier at the ship's level are drawn grey but can still be tapped;
            // OnTouchPort rejects them with a message.
            if (nDraft >= 0 && g.gl.PortInfo[i].pier_level[nDraft] <= 0)
            {
                trPort.GetChild(0).GetComponent<Image>().color = lock_color;
                trPort_2nd.GetChild(0).GetComponent<Image>().color = lock_color;
            }

            // Branch ports get a marker dot 5.4 units above the port: headquarter for branch 1,
            // plain branch otherwise. The marker is duplicated the same way for wrap-around.
            if (map_mode != MAP_MODE.SELECT_HEADQUARTER && g.gl.UserPort[i].branch > 0)
            {
                Transform prefab_dot;
                if (g.gl.UserPort[i].branch == 1)
                    prefab_dot = prefabHeadquarterDot;
                else
                    prefab_dot = prefabBranchDot;

                Transform trHqDot = Instantiate(prefab_dot);
                trHqDot.SetParent(trPortContainer, false);
                trHqDot.GetComponent<RectTransform>().anchoredPosition = vecPos + new Vector2(0f, 5.4f);

                Transform trHqDot_2nd = Instantiate(prefab_dot);
                trHqDot_2nd.SetParent(trPortContainer, false);
                trHqDot_2nd.gameObject.name = i.ToString();

                if (vecPos.x < 0f)
                {
                    trHqDot_2nd.GetComponent<RectTransform>().anchoredPosition = vecPos + new Vector2(Map_Width, 5.4f);
                }
                else
                {
                    trHqDot_2nd.GetComponent<RectTransform>().anchoredPosition = vecPos + new Vector2(-Map_Width, 5.4f);
                }
            }
        }
    }

    /// <summary>
    /// Must be called before Start. Stops left unspecified stay -1, which Start and FocusRouteLine
    /// treat as absent.
    /// </summary>
    public void SetPort(int _port_from, int _port_to = -1, int _port_to_next = -1, int _port_to_next_2 = -1)
    {
        port_from = _port_from;
        port_to = _port_to;
        port_to_next = _port_to_next;
        port_to_next_2 = _port_to_next_2;
    }

    /// <summary>
    /// Takes effect only in REGULAR_DEPARTURE, because Start overwrites current_port with port_from
    /// in the other modes.
    /// </summary>
    public void SetCurrentPort(int _current_port)
    {
        current_port = _current_port;
    }

    /// <summary>
    /// Add route line from user port.
    /// </summary>
    /// <param name="_port_from">Port from.</param>
    /// <param name="_port_to">Port to.</param>
    private void AddRouteLine(int _port_from, int _port_to)
    {
        // RoutePoints holds each route once, under the lower index first, so the pair is ordered
        // before lookup. The points are drawn as stored, whatever the travel direction.
        int rp_start, rp_end;

        if (_port_from < _port_to)
        {
            rp_start = _port_from;
            rp_end = _port_to;
        }
        else
        {
            rp_end = _port_from;
            rp_start = _port_to;
        }

        List<Vector2> point_list = new List<Vector2>();

        // The route must have at least one point, because its first and last points are read
        // below.
        for (int i = 0; i < g.gl.RoutePoints[rp_start, rp_end].Count; i++)
        {
            Vector2 point = GetAnchorPosition(g.gl.RoutePoints[rp_start, rp_end][i]);
            point_list.Add(point);
        }

        CreateVectorLine(point_list);

        // The raw x of the route's ends decides which wrap copies are needed. An end left of 0
        // adds a copy shifted right by view_size.x, an end right of 0 adds one shifted left, and a
        // route crossing 0 gets both, giving up to three lines.
        float min_x_cord = Mathf.Min(g.gl.RoutePoints[rp_start, rp_end][0].x, g.gl.RoutePoints[rp_start, rp_end][g.gl.RoutePoints[rp_start, rp_end].Count - 1].x);
        float max_x_cord = Mathf.Max(g.gl.RoutePoints[rp_start, rp_end][0].x, g.gl.RoutePoints[rp_start, rp_end][g.gl.RoutePoints[rp_start, rp_end].Count - 1].x);

        if (min_x_cord < 0)
        {
            List<Vector2> point_list_2n = new List<Vector2>();

            for (int i = 0; i < point_list.Count; i++)
            {
                Vector2 cur_point = point_list[i] + new Vector2(view_size.x, 0f);
                point_list_2n.Add(cur_point);
            }

            CreateVectorLine(point_list_2n);
        }
        if (max_x_cord > 0)
        {
            List<Vector2> point_list_2n = new List<Vector2>();

            for (int i = 0; i < point_list.Count; i++)
            {
                Vector2 cur_point = point_list[i] + new Vector2(-view_size.x, 0f);
                point_list_2n.Add(cur_point);
            }

            CreateVectorLine(point_list_2n);
        }
    }

    /// <summary>
    /// Removes the route line.
    /// </summary>
    void RemoveRouteLine()
    {
        // Destroying each line's GameObject removes it from the map. The list is then emptied so
        // that AddRouteLine starts fresh.
        for (int i = route_lines.Count - 1; i >= 0; i--)
        {
            Destroy(route_lines[i].rectTransform.gameObject);
        }

        route_lines.Clear();
    }
    
    private void FocusPort(int port_idx)
    {
        // Zooms to max_scale and centers the port: a port at (100, 50) with max_scale 6 gives
        // map_center (-600, -300).
        map_scale = max_scale;

        Vector2 port_pos = GetPortAnchorPosition(port_idx);
        map_center = -port_pos * map_scale;
        DrawMap();
    }

    /// <summary>
    /// Focuses the route line.
    /// </summary>
    /// <param name="_port_from">Port from.</param>
    /// <param name="_port_to">Port to.</param>
    private void FocusRouteLine(int _port_from, int _port_to, int _port_to_next = -1, int _port_to_next_2 = -1)
    {
        Vector2 point_from = GetPortAnchorPosition(_port_from);
        Vector2 point_to = GetPortAnchorPosition(_port_to);

        // Missing stops fall back to the origin, so they do not widen the bounding box.
        Vector2 point_next;
        if (_port_to_next >= 0)
        {
            point_next = GetPortAnchorPosition(_port_to_next);
        }
        else
        {
            point_next = GetPortAnchorPosition(_port_from);
        }

        Vector2 point_next_2;
        if (_port_to_next_2 >= 0)
        {
            point_next_2 = GetPortAnchorPosition(_port_to_next_2);
        }
        else
        {
            point_next_2 = GetPortAnchorPosition(_port_from);
        }

        float min_x = Mathf.Min(point_from.x, point_to.x, point_next.x, point_next_2.x);
        float max_x = Mathf.Max(point_from.x, point_to.x, point_next.x, point_next_2.x);

        float min_y = Mathf.Min(point_from.y, point_to.y, point_next.y, point_next_2.y);
        float max_y = Mathf.Max(point_from.y, point_to.y, point_next.y, point_next_2.y);

        // The larger side of the bounding box, plus a 100-unit margin, is fitted to the view
        // height. A 300 × 150 span gives size 400, and a 720-high view then yields scale 1.8
        // before clamping.
        float size = Mathf.Max(Mathf.Abs(max_x - min_x), Mathf.Abs(max_y - min_y)) + 100f;

        //Route 크기에 따른 맵 크기 계산
        map_scale = view_size.y / size;
        map_scale = Mathf.Clamp(map_scale, min_scale, max_scale);

        //경로 지점들의 중점 계산
        int[] arrPortIdx = new int[] { _port_from, _port_to, _port_to_next, _port_to_next_2 };

        // n starts at 1 for the first leg's start point. Each leg then adds the last point stored
        // for it, stopping at the first missing stop, and the average becomes the view center.
        int n = 1;
        Vector2 vecCenter = Vector2.zero;

        for (int i = 0; i < arrPortIdx.Length - 1; i++)
        {
            if (arrPortIdx[i + 1] < 0)
                break;

            int rp_start, rp_end;

            if (arrPortIdx[i] < arrPortIdx[i + 1])
            {
                rp_start = arrPortIdx[i];
                rp_end = arrPortIdx[i + 1];
            }
            else
            {
                rp_end = arrPortIdx[i];
                rp_start = arrPortIdx[i + 1];
            }

            if (i == 0)
            {
                Vector2 route_start = GetAnchorPosition(g.gl.RoutePoints[rp_start, rp_end][0]);
                vecCenter += route_start;
            }

            Vector2 route_end = GetAnchorPosition(g.gl.RoutePoints[rp_start, rp_end][g.gl.RoutePoints[rp_start, rp_end].Count - 1]);
            vecCenter += route_end;

            n++;
        }

        vecCenter /= n;
                
        // Uses DrawMap's convention that map_center = -point × map_scale centers a point.
        map_center = -vecCenter * map_scale;
        DrawMap();
        UpdateInfoPosition();
    }

    /// <summary>
    /// Shows the port info.
    /// </summary>
    /// <param name="idx">Info slot index.</param>
    /// <param name="port_idx">Port index.</param>
    void ShowPortInfo(int idx, int port_idx)
    {
        // The slot is reused, so calling this again for the same slot overwrites the name, flag
        // and stored position.
        rectTrPortInfo[idx].gameObject.SetActive(true);

        port_info_pos[idx] = GetPortAnchorPosition(port_idx);

        // 항구 정보를 보여준다.
        textPortName[idx].text = g.gl.PortInfo[port_idx].name;
        imageNationalFlag[idx].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_idx].country_idx);

        // The label is sized to the flag plus the name text, with 30 units of padding, and the
        // name is offset so that the pair is centered in it. The flag sits 6 units left of the
        // name's anchor.
        float info_width = imageNationalFlag[idx].rectTransform.sizeDelta.x +  textPortName[idx].preferredWidth;

        rectTrPortInfo[idx].sizeDelta = new Vector2(info_width + 30f, rectTrPortInfo[idx].sizeDelta.y);

        Vector2 pos = Vector2.zero;

        pos.x = -info_width * 0.5f + imageNationalFlag[idx].rectTransform.sizeDelta.x + 3f;
        textPortName[idx].rectTransform.anchoredPosition = pos;

        pos.x -= 6f;
        imageNationalFlag[idx].rectTransform.anchoredPosition = pos;

        // Outside headquarter selection, a fuel price badge is attached at the label's right edge
        // and shows the first fuel_price entry.
        if (map_mode != MAP_MODE.SELECT_HEADQUARTER)
        {
            rectTrFuelPriceBg[idx].gameObject.SetActive(true);

			rectTrFuelPriceBg[idx].anchoredPosition = new Vector2(rectTrPortInfo[idx].sizeDelta.x, 0f);
            textFuelPrice[idx].text = string.Format("${0} /ton", Currency.currency(g.gl.PortInfo[port_idx].fuel_price[0]));
        }

        // Called at once so that the new label appears at the correct scale and on the correct
        // wrap copy.
        UpdateInfoPosition();
    }

    /// <summary>
    /// Updates the info position.
    /// </summary>
    private void UpdateInfoPosition()
    {
        // Labels live inside the scaled map, so they are scaled by 1 / map_scale to keep a
        // constant on-screen size. They are placed 3 + 2 / map_scale units above the port and
        // shifted to whichever map copy is in view.
        for (int i = 0; i < rectTrPortInfo.Length; i++)
        {
            if (rectTrPortInfo[i].gameObject.activeSelf)
            {
                rectTrPortInfo[i].anchoredPosition = port_info_pos[i] + new Vector2(GetAnchorPosOffsetX(port_info_pos[i].x), 3f + 2 / map_scale);
                rectTrPortInfo[i].localScale = Vector3.one / map_scale;
            }
        }

        // The distance badge sits 40 / map_scale units above the slot-1 label and is moved left by
        // half its scaled width.
        if (rectTrRouteDistanceBg.gameObject.activeSelf)
        {
            rectTrRouteDistanceBg.anchoredPosition = port_info_pos[1] + new Vector2(-route_distance_rect_width * 0.5f / map_scale + GetAnchorPosOffsetX(port_info_pos[1].x), 3f + 40 / map_scale);
            rectTrRouteDistanceBg.localScale = Vector3.one / map_scale;
        }

        // The export item icons also follow slot 1; they sit 5 units higher in non-regular
        // departures.
        if (map_mode == MAP_MODE.DEPLOY_NEW_SHIP || map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
        {
            Vector2 export_items_pos = port_info_pos[1] + new Vector2(GetAnchorPosOffsetX(port_info_pos[1].x), 0.2f + 40 / map_scale);
            if(map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
            {
                export_items_pos.y += 5f;
            }

            rectTrExportItemGroup.anchoredPosition = export_items_pos;
            rectTrExportItemGroup.localScale = Vector3.one / map_scale;
        }

        // Drill mode puts both rings on the chosen oil field, or off screen when none is chosen.
        // Oil field positions are already anchor positions.
        if (map_mode == MAP_MODE.DEPLOY_DRILL_SHIP)
        {
            if(selected_oil_field >= 0)
            {
                Vector2 oil_field_pos = g.gl.OilField[selected_oil_field].position;
                oil_field_pos.x += GetAnchorPosOffsetX(oil_field_pos.x);

                rectTrPortSelection[0].anchoredPosition = rectTrPortSelection[1].anchoredPosition = oil_field_pos;
            }
            else
            {
                rectTrPortSelection[0].anchoredPosition = rectTrPortSelection[1].anchoredPosition = new Vector2(-3000, -3000);
            }

        }
        else if (current_port >= 0 && rectTrPortSelection[0].gameObject.activeSelf)
        {
            Vector2 current_port_pos = GetPortAnchorPosition(current_port);
            current_port_pos.x += GetAnchorPosOffsetX(current_port_pos.x);

            rectTrPortSelection[0].anchoredPosition = rectTrPortSelection[1].anchoredPosition = current_port_pos;
        }
    }

    /// <summary>
    /// Gets the position.
    /// </summary>
    /// <returns>The position.</returns>
    /// <param name="point">Point.</param>
    private Vector2 GetAnchorPosition(Vector2 point)
    {
        Vector2 point_pos;

        // Converts a world map coordinate to unscaled map anchor units by the ratio view_size.x /
        // 267.8, plus a 3-unit x shift. With a 1280-wide view, (10, 20) becomes about (50.8,
        // 95.6).
        point_pos.x = point.x * view_size.x / 267.8f + 3f;
        point_pos.y = point.y * view_size.x / 267.8f;

        return point_pos;
    }

    /// <summary>
    /// Gets the port position.
    /// </summary>
    /// <returns>The port position.</returns>
    /// <param name="port_idx">Port index.</param>
    private Vector2 GetPortAnchorPosition(int port_idx)
    {
        // Port positions are 3D, so their z component serves as the map's y.
        Vector2 port_pos = new Vector2(g.gl.PortInfo[port_idx].position.x, g.gl.PortInfo[port_idx].position.z);

        port_pos = GetAnchorPosition(port_pos);

        return port_pos;
    }

    /// <summary>
    /// Get Anchor position offset by port_info_pos
    /// </summary>
    /// <returns>The anchor position offset.</returns>
    /// <param name="anchor_pos_x">Point position.</param>
    private float GetAnchorPosOffsetX(float anchor_pos_x)
    {
        float offset = 0f;

        // map_center.x / map_scale is how far the view center has shifted, in unscaled units. A
        // point more than half a map width right of the view center uses the left copy
        // (-Map_Width), and one more than half left of it uses the right copy. For example, at
        // scale 2 with map_center.x 800 the shift is 400; a point at 300 reaches 700 > 640, so it
        // gets -1280.
        if (anchor_pos_x + map_center.x / map_scale > Map_Width * 0.5f)
        {
            offset = -Map_Width;
        }
        else if (anchor_pos_x + map_center.x / map_scale < -Map_Width * 0.5f)
        {
            offset = +Map_Width;
        }

        return offset;
    }

    /// <summary>
    /// Creates the vector line.
    /// </summary>
    /// <param name="points">Points.</param>
    private void CreateVectorLine(List<Vector2> points)
    {
        // Lines are green and 1.2 units wide, with filled joins. Each is drawn once, then parented
        // to rectTrVectorLineFrame with unit scale and zero position so that it pans and zooms
        // with the map, and tracked in route_lines for removal.
        float line_width = 1.2f;
        VectorLine vector_line = new VectorLine("Route", points, null, line_width, LineType.Continuous);

        vector_line.color = new Color(20f / 255f, 255f / 255f, 0f / 255f, 1f);
        vector_line.joins = Joins.Fill;
        vector_line.Draw();

        vector_line.rectTransform.SetParent(rectTrVectorLineFrame.transform, false);
        vector_line.rectTransform.localScale = Vector2.one;
        vector_line.rectTransform.localPosition = Vector2.zero;

        route_lines.Add(vector_line);
    }

    /// <summary>
    /// Closes the panel.
    /// </summary>
    public void Close()
    {
        // Destroying the GameObject also runs OnDestroy, which clears the listeners.
        Destroy(gameObject);
    }

    private void TouchPortAnimation(int idx)
    {
        // Any running tween on the label is killed first, so repeated taps restart the pop-in. The
        // label then scales from 20% to its constant-size scale of 1 / map_scale over 0.3 s with
        // an overshoot.
        rectTrPortInfo[idx].DOKill();

        float fScale = 1f / map_scale;

        rectTrPortInfo[idx].localScale = Vector3.one * fScale * 0.2f;
        rectTrPortInfo[idx].DOScale(Vector3.one * fScale, 0.3f).SetEase(Ease.OutBack);

        if (rectTrRouteDistanceBg.gameObject.activeSelf)
        {
            rectTrRouteDistanceBg.DOKill();
            // The distance badge then grows from zero width to its captured full width, starting
            // after the label's 0.3 s pop-in.
            rectTrRouteDistanceBg.sizeDelta = new Vector2(0f, rectTrRouteDistanceBg.sizeDelta.y);
            Vector2 end_v2 = new Vector2(route_distance_rect_width, rectTrRouteDistanceBg.sizeDelta.y);
            rectTrRouteDistanceBg.DOSizeDelta(end_v2, 0.3f).SetDelay(0.3f);
        }
    }

    public void UpdateUserNum(int user_num)
    {
        // Uses the distance text to show a user count; in headquarter selection this text is
        // visible only in multi play.
        textRouteDistance.text = string.Format("{0} {1}", user_num, g.sub_lang.getString("users"));
    }

   
    public void SetSelectedShipIdx(int ship_idx)
    {
        selected_ship_idx = ship_idx;
    }

    public void OnSubviewClose()
    {
        // Hooked to the close_event of the long-term contract subview; resumes map input in
        // Update.
        is_subview_loaded = false;
    }

    private void InitOilFieldDots()
    {
        Color lock_color = new Color(0.5f, 0.5f, 0.5f, 1f);
        
        // A fixed 14 oil fields are built from the port button prefab and named by oil-field
        // index. The tap path in TouchEnded therefore passes oil-field indices to OnTouchPort,
        // which forwards them to SelectOilField.
        for (int idx = 0; idx < 14; idx++)
        {
            Transform trPort = Instantiate(prefabButtonPort);
            trPort.SetParent(trPortContainer, false);
            trPort.gameObject.name = idx.ToString();
            // Oil field positions are used directly as anchor positions, without
            // GetAnchorPosition.
            trPort.GetComponent<RectTransform>().anchoredPosition = g.gl.OilField[idx].position;
            
            Transform trPort2n = Instantiate(prefabButtonPort);
            trPort2n.SetParent(trPortContainer, false);
            trPort2n.gameObject.name = idx.ToString();

            if (g.gl.OilField[idx].position.x < 0f)
            {
                trPort2n.GetComponent<RectTransform>().anchoredPosition = g.gl.OilField[idx].position + new Vector2(Map_Width, 0f);
            }
            else
            {
                trPort2n.GetComponent<RectTransform>().anchoredPosition = g.gl.OilField[idx].position + new Vector2(-Map_Width, 0f);
            }
            
            // Fields whose status is above 0 are drawn grey, and SelectOilField refuses them.
            if (g.gl.UserOilField[idx].status > 0)
            {
                trPort.GetChild(0).GetComponent<Image>().color = lock_color;
                trPort2n.GetChild(0).GetComponent<Image>().color = lock_color;
            }
        }
    }
    
    public void OnTouchPort(int port_idx)
    {
        // Regular routes are view only, and drill mode hands the index on as an oil field.
        if (map_mode == MAP_MODE.REGULAR_DEPARTURE)
            return;

        if (map_mode == MAP_MODE.DEPLOY_DRILL_SHIP)
        {
            SelectOilField(port_idx);
            return;
        }

        // #튜토리얼
        if (g.gl.TutorialOn)
        {
            // At tutorial step 24 only the user's main port is accepted, and it advances the
            // tutorial; at step 26 every tap is ignored.
            if (g.gl.TutorialIdx == 24)
            {
                if (port_idx != g.gl.User.main_port)
                {
                    return;
                }

                g.tutorial_mgr.updateNextTutorial();
            }
            else if(g.gl.TutorialIdx == 26)
            {
                return;
            }
        }
        
        // 접안 가능 레벨체크
        if (map_mode != MAP_MODE.SELECT_HEADQUARTER && selected_ship_idx >= 0)
        {
            int nDraft = -1;

            if (map_mode != MAP_MODE.SELECT_HEADQUARTER && selected_ship_idx >= 0)
            {
                nDraft = g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].type;

                // 겹쳐진 선박은 1단계 낮게 평가한다.
                if (nDraft >= 3)
                    nDraft--;
            }

            if (nDraft >= 0 && g.gl.PortInfo[port_idx].pier_level[nDraft] <= 0)
            {
                ShowMessageBox(1, 140);
                return;
            }
        }

		// Tapping the current selection or the origin port again does nothing. Otherwise listeners
		// hear about the port before the view updates.
		if (selected_port != port_idx && port_from != port_idx)
		{
			selected_port = port_idx;

			touch_port_event.Invoke(port_idx);

			// Confirm is enabled on the first accepted port.
			if (!buttonConfirm.enabled)
			{
				SetGui.SetButtonEnable(buttonConfirm);
			}

			if (map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
			{
                // The error is only logged; the distance lookup below still uses port_from.
                if(port_from < 0)
                {
                    Debug.LogError("port_from must be '>= 0'");
                }

                rectTrRouteDistanceBg.gameObject.SetActive(true);
                // The distance is read from RouteDistance and truncated to an int before
                // formatting. The previous route line is removed, so only the route from the
                // origin to this port is drawn.
                textRouteDistance.text = string.Format("{0} nm", Currency.currency((int)g.gl.RouteDistance[port_from, port_idx]));

                RemoveRouteLine();
				AddRouteLine(port_from, port_idx);
			}
            else if(map_mode == MAP_MODE.SELECT_HEADQUARTER)
            {
                // In headquarter selection, the badge that UpdateUserNum fills is shown only in
                // multi play.
                if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY)
                {
                    rectTrRouteDistanceBg.gameObject.SetActive(true);
                }
                else
                {
                    rectTrRouteDistanceBg.gameObject.SetActive(false);
                }
            }

			if (map_mode == MAP_MODE.DEPLOY_NEW_SHIP || map_mode == MAP_MODE.UNREGULAR_DEPARTURE)
			{
				// Export items are read in order until the first empty (0) entry, ten at most. An
				// item is shown only if Function.IsValidShipment accepts it for the ship model and
				// the port has a pier at level item / 30, so item 65 needs pier_level[2].
				int loadable_item_cnt = 0;

				// 수출등급이 접영가능 레벨인 화물만 출력한다.
				for (int i = 0; i < 10; i++)
				{
					if (g.gl.PortInfo[selected_port].export_items[i] > 0)
					{
                        int item_level = g.gl.PortInfo[selected_port].export_items[i] / 30;
                        if(Function.IsValidShipment(g.gl.UserShip[selected_ship_idx].model, g.gl.PortInfo[selected_port].export_items[i]) && g.gl.PortInfo[selected_port].pier_level[item_level] > 0)
                        {
                            rectTrExportItemsBg[loadable_item_cnt].gameObject.SetActive(true);
                            imageExportItems[loadable_item_cnt].sprite = g.gl.ContractItemSmall[g.gl.PortInfo[selected_port].export_items[i]];
                            loadable_item_cnt++;
                        }
					}
					else
					{
						break;
					}
				}

				// Icons left over from an earlier port are hidden.
				for (int i = loadable_item_cnt; i < 10; i++)
				{
                    rectTrExportItemsBg[i].gameObject.SetActive(false);
				}

                int _active_cont_num = loadable_item_cnt;
                int _icon_width = 50;
                float _icon_padding = 3f;
                Vector2 pos = Vector2.zero;
                // Icons are laid out as a row around x = 0, each 50 units wide with 3 units of
                // padding. For 3 icons the first x is -50 - 3 = -53, giving -53, 0 and 53.
                pos.x = -(_active_cont_num - 1) * _icon_width / 2f - _icon_padding * (_active_cont_num / 2);
				for (int i = 0; i < _active_cont_num; i++)
				{
                    rectTrExportItemsBg[i].anchoredPosition = pos;
                    pos.x += _icon_width + _icon_padding;				
				}
			}            

			// The tapped port takes info slot 1, which the distance badge and the export items
			// follow.
			ShowPortInfo(1, port_idx);
			UpdateInfoPosition();

			TouchPortAnimation(1);
		}
    }
    
    /// <summary>
    /// Selects the oil field.
    /// </summary>
    /// <param name="oil_field_idx">Oil field index.</param>
    public void SelectOilField(int oil_field_idx)
    {
        // An occupied field (status above 0) disables confirm and shows a message, keeping any
        // earlier selected_oil_field. A free field enables confirm, is stored, and has the rings
        // moved onto it.
        if(g.gl.UserOilField[oil_field_idx].status > 0)
        {            
            SetGui.SetButtonDisable(buttonConfirm);
            ShowMessageBox(1, 141);
        }
        else
        {
            SetGui.SetButtonEnable(buttonConfirm);

            selected_oil_field = oil_field_idx;
            UpdateInfoPosition();
        }
    }

    /// <summary>
    /// Ons the confirm.
    /// </summary>
    public void OnConfirm()
    {
        // Deploy modes send the server request instead of raising the confirm event;
        // ResponseFromServer handles the outcome.
        if (map_mode == MAP_MODE.DEPLOY_NEW_SHIP || map_mode == MAP_MODE.DEPLOY_DRILL_SHIP)
        {
            DeployNewShip();
        }
        else
        {
            // For regular routes, the first two ports are handed to g.regular_operation_vc before
            // the listeners run.
            if (map_mode == MAP_MODE.REGULAR_DEPARTURE && g.regular_operation_vc != null)
            {
                if (port_from >= 0 && port_to >= 0)
                {
                    g.regular_operation_vc.temp_port_a = port_from;
                    g.regular_operation_vc.temp_port_b = port_to;
                }
            }

            touch_confirm_event.Invoke();            
        }
    }

    /// <summary>
    /// Ons the close.
    /// </summary>
    public void OnClose()
    {
		// Listeners run before the view is destroyed.
		touch_close_event.Invoke();
		Close();
    }

    /// <summary>
    /// Ons the load long contract list.
    /// </summary>
    public void OnLoadLongContractList()
    {
        g.gl.LongTermContractListByPort = false;

        GameObject goView = Instantiate(Resources.Load<GameObject>("Subview/Port/LongTermContractListVC"));
        // The subview's canvas is sorted one above this canvas, and map input pauses until the
        // subview's close_event calls OnSubviewClose.
        goView.GetComponent<Canvas>().sortingOrder = rectTrCanvas.GetComponent<Canvas>().sortingOrder + 1;
        LongTermContractListVC subview = goView.GetComponent<LongTermContractListVC>();
        subview.close_event.AddListener(OnSubviewClose);
        is_subview_loaded = true;
    }

    /// <summary>
    /// Deploys the new ship.
    /// </summary>
    public void DeployNewShip()
    {
        // request_idx is set first so that ResponseFromServer treats the reply as a deploy result.
        request_idx = REQUEST.DEPLOY_NEW_SHIP;

        string packet;
        // The packet joins the request id, the ship's idx, the target (the port in ship mode, the
        // oil field in drill mode), the current game time and the user's fields, separated by a
        // backtick and a space.
        if(map_mode == MAP_MODE.DEPLOY_NEW_SHIP)
        {
            packet = string.Format("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID(), g.gl.UserShip[selected_ship_idx].idx, selected_port, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        }
        else
        {
            packet = string.Format("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID(), g.gl.UserShip[selected_ship_idx].idx, selected_oil_field, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        }

        RequestToServer("ship/deploy_new_ship.php", packet, true);
    }

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.DEPLOY_NEW_SHIP)
        {
            // Only the exact reply deploy_new_ship_ok counts as success; any other content is
            // shown through ShowNetworkErrorMessage.
            if (content.Equals("deploy_new_ship_ok"))
            {
                // On success the ship is marked ORDER_DONE and time control, which Start locked
                // for deploy modes, is unlocked.
                g.gl.UserShip[selected_ship_idx].status = (int)Global.SHIP_STATUS.ORDER_DONE;

                if (g.game_timer != null)
                {
                    g.game_timer.SetTimeControlButtonEnable(true);
                }

                if(map_mode == MAP_MODE.DEPLOY_NEW_SHIP)
                {
                    // A new ship starts with both port slots at the chosen port, which becomes the
                    // selected port; the ship becomes the selected ship before g.game_mgr.GoPort
                    // is called.
                    g.gl.UserShip[selected_ship_idx].port[0] = g.gl.UserShip[selected_ship_idx].port[1] = selected_port;

                    g.gl.SelectedPortIdx = g.gl.UserShip[selected_ship_idx].port[1];
                    g.gl.SelectedShipIdx = selected_ship_idx;
                    g.game_mgr.GoPort();
                }
                else
                {
                    // A drill ship stores the oil field in port[0] and sets the field's status to
                    // 1, so later drill selections see it as taken. The nickname view then opens
                    // with InitView(2) at sorting order 60, and this map closes.
                    g.gl.UserShip[selected_ship_idx].port[0] = selected_oil_field;
                    g.gl.UserOilField[selected_oil_field].status = 1;

                    g.gm_mgr.UpdateDrillShipPosition(selected_ship_idx);

                    g.gl.SelectedShipIdx = selected_ship_idx;

                    GameObject goView = Instantiate(Resources.Load<GameObject>("Subview/Title/RegisterNicknameVC"));
                    RegisterNicknameVC subview = goView.GetComponent<RegisterNicknameVC>();
                    subview.InitView(2);
                    goView.GetComponent<Canvas>().sortingOrder = 60;

                    Close();
                }                
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }
}
