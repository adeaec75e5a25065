/*
 * Drives the top-down orthographic map camera from touch input. Every frame, Update runs the
 * one-finger began/moved/ended handlers and the two-finger pinch handler. They all change the
 * shared camera_position and orthographic_size, and MoveAndZoomCamera clamps those and applies
 * them. A short tap raises a port, ship or nothing event to listeners added through the
 * Add…Listener methods. A drag pans the view, keeps gliding after release and slows to a stop.
 * Following a ship overrides that glide and lerps toward the selected ship. The position and zoom
 * are saved in static fields when the camera is destroyed and restored in Awake;
 * InitCameraTransform resets them.
 */
using UnityEngine;
using UnityEngine.Events;

public class CameraManager : MonoBehaviour
{
    /* << 줌 레벨 >> */
    const float Min_Zoom = 12.0f;
    const float Max_Zoom = 80.0f;
    /// <summary>
    /// Equal to Max_Zoom, so tap selection is off only when the view is fully zoomed out.
    /// </summary>
    const float Selection_Enable_Zoom = 80.0f;  // 이 값보다 작을 때만 터치로 개체를 선택할 수 있습니다.

    /* << 터치 관련 상수 >> */
    const float Raycast_Length = 45.0f;

    /* << Instance variables >> */
    static private float saved_orthographic_size;
    static private Vector3 saved_camera_position;

    /* << Instance References >> */
    public GameMainManager gm_mgr;
    public ShipList ship_list;

    private Transform tr;
    private Camera _camera;

    /* << Flags >> */
    private bool is_zooming;
    private bool is_following_ship;          // 선박 추적 여부

    /// <summary>
    /// Set when follow mode starts. It is cleared once FollowShip gets close enough to call
    /// ShowShipSelectionUI, so that happens once per follow.
    /// </summary>
    private bool check_distance_trigger;     // 카메라 위치가 배의 위치와 비슷해지면 간단히 클릭 효과를 낼지 여부를 결정합니다.

    /* << Touch related variables >> */
    private Vector3 prev_ship_list_touch_pos;
    private float ship_list_swipe_threshold;

    private Ray _ray;
    private RaycastHit[] _hits;
    private int touch_layer_mask;

    private Vector3 camera_position;
    private float orthographic_size;

    private Vector2 touch_pos;
    private Vector2 prev_touch_pos;
    private Vector2 touch_start_pos;

    private Vector2 touch_vec;

    /// <summary>
    /// World units per screen pixel: 2 × orthographic size / screen height. It is also reused by
    /// the glide in Update.
    /// </summary>
    private float view2screen;
    private float ortho_zoom_speed;
    private float drag_threshold;

    private bool touch_entity;
    private bool touch_end;

    private TouchEntityEvent touch_port_event;
    private TouchEntityEvent touch_ship_event;
    private TouchNothingEvent touch_nothing_event;

    [SerializeField]
    class TouchEntityEvent : UnityEvent<int>
    {
    }

    [SerializeField]
    class TouchNothingEvent : UnityEvent
    {
    }


    /*#########################################
     *
     * 초기 루틴
     *
     *########################################*/
    public static void InitCameraTransform()
    {
        // Restores the start view: camera at the ray-length height above the origin, fully zoomed
        // out.
        saved_camera_position = new Vector3(0f, Raycast_Length, 0f);
        saved_orthographic_size = 80f;
    }


    void InitTouch()
    {
        _ray = new Ray();
        // The raycasts only hit colliders on the "Entity" layer.
        touch_layer_mask = 1 << LayerMask.NameToLayer("Entity");

        // A tap must move less than 1% of the screen width. For example, on a 1080-pixel-wide
        // screen that is 10.8 pixels.
        drag_threshold = Screen.width * 0.01f;
        touch_vec = Vector2.zero;

        camera_position = saved_camera_position;
        orthographic_size = saved_orthographic_size;
        ortho_zoom_speed = 6.0f;

        touch_port_event = new TouchEntityEvent();
        touch_ship_event = new TouchEntityEvent();
        touch_nothing_event = new TouchNothingEvent();
    }

    public void AddTouchPortListener(UnityAction<int> func)
    {
        touch_port_event.AddListener(func);
    }

    public void AddTouchShipListener(UnityAction<int> func)
    {
        touch_ship_event.AddListener(func);
    }

    public void AddTouchNothingListener(UnityAction func)
    {
        touch_nothing_event.AddListener(func);
    }

    public Camera MainCamera
    {
        get {
            return _camera;
        }
    }

    public float OrthographicSize
    {
        get {
            return orthographic_size;
        }
    }

    /*#########################################
     *
     * 터치 이벤트 함수
     *
     *########################################*/
    void TouchBegan()
    {
        // This runs only for a single finger that has just touched down.
        if (Input.touchCount != 1) {
            return;
        }
        if (Input.GetTouch(0).phase != TouchPhase.Began) {
            return;
        }

        touch_end = false;

        /* << 배 목록 스크롤 시작 >> */
        if (IsInShipList(Input.mousePosition)) {
            prev_ship_list_touch_pos = Input.mousePosition;
            ship_list.IsSwiping = true;
        }

        /* << UGUI에 의한 화면 터치 여부 >> */
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
            return;
        }

        /* << 광선으로 주변 개체 처리하기 >> */
        _ray = _camera.ScreenPointToRay(Input.GetTouch(0).position);
        touch_pos = Input.GetTouch(0).position;

        touch_vec.Set(0f, 0f);
        prev_touch_pos = touch_start_pos = touch_pos;

        _ray = _camera.ScreenPointToRay(touch_pos);
        // Whether anything was hit is recorded now, and TouchEnded uses it and _hits when the
        // finger lifts.
        _hits = Physics.RaycastAll(_ray, Raycast_Length, touch_layer_mask);

        if (_hits.Length > 0) {
            touch_entity = true;
        } else {
            touch_entity = false;
        }

        // 함대 추적
        is_following_ship = false;
    }


    void TouchMoved()
    {
        if (Input.touchCount != 1) {
            return;
        }

        if (Input.GetTouch(0).phase != TouchPhase.Moved) {
            return;
        }

        touch_pos = Input.GetTouch(0).position;

        // Over UI the previous position still moves along, so the camera does not jump once the
        // finger leaves the UI.
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
            prev_touch_pos = touch_pos;
            return;
        }

        // For example, a size of 40 on an 800-pixel-tall screen gives 0.1 units per pixel, so a
        // 50-pixel drag moves the camera 5 units. The camera moves opposite to the finger, and
        // screen y maps to world z.
        view2screen = (orthographic_size * 2.0f / Screen.height);
        touch_vec = touch_pos - prev_touch_pos;

        if (touch_vec.sqrMagnitude > float.Epsilon) {
            camera_position.x -= touch_vec.x * view2screen;
            camera_position.z -= touch_vec.y * view2screen;
            MoveAndZoomCamera();
        }

        prev_touch_pos = touch_pos;
    }


    void TouchEnded()
    {
        if (Input.touchCount != 1) {
            return;
        }

        /* ### TouchPhase.Canceled 취소 이벤트는 화면 끄기에 의해 가로 채질 수도 있으므로주의하십시오. ### */
        if (Input.GetTouch(0).phase != TouchPhase.Ended) {
            return;
        }

        touch_end = true;

        Vector2 last_touch_pos = Input.GetTouch(0).position;

        // 스와이프 레이어 목록이 감지되고 이동 후 화면에서 벗어 났는지 확인합니다.
        if (ship_list.IsShowing && ship_list.IsSwiping &&
            IsInShipList(last_touch_pos) && !g.gl.TutorialOn &&
            prev_ship_list_touch_pos.x - last_touch_pos.x > ship_list_swipe_threshold &&
            Mathf.Abs(prev_ship_list_touch_pos.y - last_touch_pos.y) < ship_list_swipe_threshold)
        {
            ship_list.ShowList(false);
        }

        /* << UGUI에 의한 화면 터치 여부 >> */
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
            return;
        }

        // Measured from the touch-down point, so a drag that comes back near its start still
        // counts as a tap.
        float displacement = Vector2.Distance(touch_start_pos, last_touch_pos);
        if (displacement < drag_threshold) {
            // 광선의 카메라 반경 내 충돌체가 있는지 여부로 등록된 함수가 실행됩니다.
            if (orthographic_size < Selection_Enable_Zoom && touch_entity && _hits.Length > 0) {
                bool hit_port = false;
                // Sorted nearest first. Ports win over ships. A port's index comes from its
                // collider name, and a ship's index comes from the name of the nearest hit's
                // parent.
                SortRaycastHitArray(_hits);
                for (int i = 0; i < _hits.Length; i++) {
                    if (_hits[i].collider.CompareTag("Port")) {
                        hit_port = true;
                        int selected_idx = int.Parse(_hits[i].collider.name);
                        touch_port_event.Invoke(selected_idx);
                        break;
                    }
                }

                if (!hit_port) {
                    Transform ship_tr = _hits[0].transform.parent;
                    int selected_idx = int.Parse(ship_tr.gameObject.name);
                    touch_ship_event.Invoke(selected_idx);

                    // 터치 한 콘텐츠는 배입니다. 선박 추적 모드를 표시합니다.
                    is_following_ship = true;
                }
            } else {
                touch_nothing_event.Invoke();
            }
        }
    }


    void MultiTouch()
    {
        // Only runs with exactly two touches. The midpoint of the fingers stands in for the
        // single-touch position.
        if (Input.touchCount != 2) {
            return;
        }

        Touch touch0 = Input.touches[0];
        Touch touch1 = Input.touches[1];

        touch_end = false;

        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch0.fingerId) ||
            UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch1.fingerId)) {
            prev_touch_pos = (touch0.position + touch1.position) / 2;
            return;
        }

        if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began) {
            touch_end = false;
            prev_touch_pos = (touch0.position + touch1.position) / 2;
        }

        if (touch0.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Moved) {
            view2screen = (orthographic_size * 2.0f / Screen.height);

            float prev_osize = orthographic_size;
            float current_length = Vector2.Distance(touch0.position, touch1.position);
            float previous_length = Vector2.Distance(touch0.position - touch0.deltaPosition, touch1.position - touch1.deltaPosition);
            float delta = current_length - previous_length;
            if (Mathf.Abs(delta) > float.Epsilon) {
                // For example, spreading the fingers by 20 pixels at size 40 with 0.1 units per
                // pixel shrinks the size by 20 × 0.1 × 6 = 12, to 28.
                orthographic_size -= delta * view2screen * ortho_zoom_speed;
                orthographic_size = Mathf.Clamp(orthographic_size, Min_Zoom, Max_Zoom);
            }

            Vector2 current_midpoint = (touch0.position + touch1.position) / 2;
            touch_vec = current_midpoint - prev_touch_pos;
            if (touch_vec.sqrMagnitude > float.Epsilon) {
                camera_position.x -= touch_vec.x * view2screen;
                camera_position.z -= touch_vec.y * view2screen;
                prev_touch_pos = current_midpoint;
            }

            // Shifts the camera toward the pinch midpoint in proportion to the change in zoom, so
            // the view zooms around the fingers rather than the screen centre.
            float ratio = prev_osize / orthographic_size;
            Vector3 delta_cam_pos;
            delta_cam_pos.x = (current_midpoint.x - Screen.width * 0.5f) * (ratio - 1f) * view2screen;
            delta_cam_pos.z = (current_midpoint.y - Screen.height * 0.5f) * (ratio - 1f) * view2screen;
            delta_cam_pos.y = 0;
            camera_position += delta_cam_pos;

            MoveAndZoomCamera();
        }

        if (touch0.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Ended) {
            // When one finger lifts, the pan continues from the remaining finger so the camera
            // does not jump.
            if (touch0.phase == TouchPhase.Ended) {
                prev_touch_pos = touch1.position;
            } else if (touch1.phase == TouchPhase.Ended) {
                prev_touch_pos = touch0.position;
            }
        }

        // Clearing this keeps a pinch from being taken as a tap on an entity.
        touch_entity = false;
    }


    RaycastHit[] SortRaycastHitArray(RaycastHit[] arr)
    {
        if (arr.Length <= 1) {
            return arr;
        }

        Vector3 ray_origin = _ray.origin;
        // Distances are taken at the first hit's height, so ranking depends on horizontal distance
        // from the ray origin. The array is sorted in place, and the same array is returned.
        ray_origin.y = arr[0].transform.position.y;
        for (int i = 0; i < arr.Length - 1; i++) {
            for (int j = i + 1; j < arr.Length; j++) {
                if (Vector3.SqrMagnitude(ray_origin - arr[i].transform.position) > Vector3.SqrMagnitude(ray_origin - arr[j].transform.position)) {
                    RaycastHit temp = arr[i];
                    arr[i] = arr[j];
                    arr[j] = temp;
                }
            }
        }

        return arr;
    }

    
    /*#########################################
     *
     * Monobehaviour 루틴
     *
     *########################################*/
    void Awake() {
        tr = transform;
        _camera = GetComponent<Camera>();

        // 80 pixels at a 1280-pixel width, scaled with the screen. For example, 1920 gives 120.
        ship_list_swipe_threshold = Screen.width * 80.0f / 1280.0f;

        InitTouch();
        MoveAndZoomCamera();
    }


    void OnDestroy()
    {
        // The events are created in InitTouch. The null checks cover destruction before that has
        // run.
        if (touch_port_event != null) {
            touch_port_event.RemoveAllListeners();
        }
        if (touch_ship_event != null) {
            touch_ship_event.RemoveAllListeners();
        }
        if (touch_nothing_event != null) {
            touch_nothing_event.RemoveAllListeners();
        }

        // These become the start view for the next instance through InitTouch.
        saved_camera_position = camera_position;
        saved_orthographic_size = orthographic_size;
    }


    void Update()
    {
        TouchBegan();
        TouchMoved();
        TouchEnded();
        MultiTouch();

        // Following takes priority over the glide. After release, touch_vec shrinks by 15% each
        // frame until its length is 1 pixel or less. For example, 20 pixels takes 19 frames.
        if (is_following_ship && g.gl.SelectedShipIdx >= 0)
        {
            FollowShip();
        }
        else if (touch_end && touch_vec.sqrMagnitude > 1f)
        {
            touch_vec *= 0.85f;
            camera_position.x -= touch_vec.x * view2screen;
            camera_position.z -= touch_vec.y * view2screen;
            MoveAndZoomCamera();
        }
    }


    void MoveAndZoomCamera()
    {
        orthographic_size = Mathf.Clamp(orthographic_size, Min_Zoom, Max_Zoom);

        float width_size = orthographic_size * _camera.aspect;

        // Horizontally the view wraps: an edge past ±267.8 shifts x by 267.8. For example, at size
        // 40 and aspect 1.5 the half-width is 60, so x = -210 has its left edge at -270 and
        // becomes 57.8.
        if (camera_position.x - width_size < -267.8f) {
            camera_position.x += 267.8f;
        } else if (camera_position.x + width_size > 267.8f) {
            camera_position.x -= 267.8f;
        }

        // Vertically the view is clamped so it stays within z = ±80. For example, at size 40 the
        // centre stays in [-40, 40].
        if (camera_position.z - orthographic_size < -80f) {
            camera_position.z = -80f + orthographic_size;
        } else if (camera_position.z + orthographic_size > 80f) {
            camera_position.z = 80f - orthographic_size;
        }

        _camera.orthographicSize = orthographic_size;
        tr.position = camera_position;
    }


    public void ZoomOut()
    {
        // is_zooming blocks a second zoom until the coroutine has finished.
        if (!is_zooming) {
            is_zooming = true;
            float target_orthographic_size = orthographic_size * 2.5f;
            StartCoroutine("ZoomInOut", target_orthographic_size);
        }
    }


    System.Collections.IEnumerator ZoomInOut(float target_orthographic_size)
    {
        target_orthographic_size = Mathf.Clamp(target_orthographic_size, Min_Zoom, Max_Zoom);
        float transition_time = 0.2f;

        float start_time = Time.realtimeSinceStartup;
        // The per-frame step assumes 0.2 / deltaTime frames. For example, going from 20 to 50 at
        // 1/60 seconds per frame gives 12 frames of 2.5 each. The loop itself is timed by real
        // time.
        float size_delta = (target_orthographic_size - orthographic_size) / (transition_time / Time.deltaTime);
        while (Time.realtimeSinceStartup - start_time < transition_time) {
            orthographic_size += size_delta;
            MoveAndZoomCamera();

            yield return null;
        }

        is_zooming = false;
    }


    public void SetFollowShipMode(bool follow)
    {
        if (follow) {
            // Starting to follow from nearly fully zoomed out first zooms in to 40.
            if (orthographic_size > 76.0) {
                orthographic_size = 40f;
            }

            is_following_ship = true;
            check_distance_trigger = true;
        } else {
            is_following_ship = false;
            check_distance_trigger = false;
        }

        // Stops any ongoing glide so it does not fight the follow.
        touch_end = false;
        touch_vec.Set(0f, 0f);
    }


    void FollowShip()
    {
        Vector3 target_camera_position = gm_mgr.GetSelectedShipPosition();
        if (ship_list.IsShowing) {
            // When the ship list is showing, the target moves by 20% of the size toward -x.
            target_camera_position.x -= 0.2f * orthographic_size;
        }

        // 카메라의 위치가 맵을 넘어가면, 반대편 맵 위치로 카메라 이동(대상 카메라 위치 변경)
        float cam_x_dist = target_camera_position.x - camera_position.x;
        // Chooses whichever copy of the target is nearest across the wrap. For example, with the
        // camera at x = 250 and the ship at -10, the target becomes 257.8.
        if (Mathf.Abs(cam_x_dist) > Mathf.Abs(cam_x_dist + 267.8f)) {
            target_camera_position.x += 267.8f;
        } else if (Mathf.Abs(cam_x_dist) > Mathf.Abs(cam_x_dist - 267.8f)) {
            target_camera_position.x -= 267.8f;
        }

        if (target_camera_position.z - orthographic_size < -80f) {
            target_camera_position.z = -80f + orthographic_size;
        } else if (target_camera_position.z + orthographic_size > 80f) {
            target_camera_position.z = 80f - orthographic_size;
        }

        target_camera_position.y = camera_position.y;

        camera_position = Vector3.Lerp(camera_position, target_camera_position, 10 * Time.deltaTime);

        // Compared with the squared distance. The threshold grows with game speed, from 1 upward,
        // so a faster-moving ship still counts as reached.
        float dist_thr = 0.05f * Mathf.Max(1f, GameTimer.GetGameSpeed());
        if (check_distance_trigger) {
            if ((camera_position - target_camera_position).sqrMagnitude < dist_thr) {
                check_distance_trigger = false;
                gm_mgr.ShowShipSelectionUI(true, g.gl.SelectedShipIdx);
            }
        }

        MoveAndZoomCamera();

    }


    public void FocusEntity(Vector3 pos)
    {
        // Jumps straight to the entity without lerping, zooming in the same way as
        // SetFollowShipMode.
        if (orthographic_size > 76.0) {
            orthographic_size = 40f;
        }

        pos.y = camera_position.y;
        camera_position = pos;

        MoveAndZoomCamera();
    }


    public Vector3 GetPosition()
    {
        return tr.position;
    }
    #region 유틸리티 메소드
    private bool IsInShipList(Vector2 input_pos)
    {
        // Flips y from bottom-left screen coordinates to top-left ones, to match ScreenRect.
        input_pos.y = Screen.height - input_pos.y;
        return ship_list.ScreenRect.Contains(input_pos);
    }
    #endregion
}
