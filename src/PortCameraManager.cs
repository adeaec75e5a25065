/*
 * Drives the port scene's camera. It has a pivot transform (_CameraObject) whose orientation
 * one-finger drags change, and a camera whose local z offset serves as zoom, which two-finger
 * pinches change. Each frame Update runs the began, moved, ended and two-finger handlers in that
 * order, then keeps rotating with the last drag vector shrunk by 0.9 per frame for inertia. A
 * short tap raycasts from where the finger went down and, by the object hit and the open port
 * panel, opens contract details, starts shipping or closes a panel. Public methods jump or tween
 * to preset views; backup fields hold the view to return to after contract-list or sub-building
 * views.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PortCameraManager : MonoBehaviour
{
	public PortManager _PortManager;
	public PortVC _PortVC;
	
	/// <summary>
	/// Pivot whose position and euler angles define the view; rotation and preset views are applied
	/// here, while zoom is the camera's local z.
	/// </summary>
	public Transform _CameraObject;
	/// <summary>
	/// Scratch transform: CameraRotate applies a candidate rotation here and clamps it before
	/// copying the angles to _CameraObject.
	/// </summary>
	public Transform _TempCameraObject;
	public Camera _MainCamera;
	/// <summary>
	/// Set by FinishSetShipNameAnimation and destroyed by SetDefaultShipCamera.
	/// </summary>
	private GameObject _particle;
	public Vector3 temp_ship_pos;

	/// <summary>
	/// Last drag delta in screen pixels; besides the immediate rotation it feeds the per-frame
	/// inertia in Update until it decays below one pixel.
	/// </summary>
	private Vector2 touch_vec = Vector2.zero;
	
	Vector2 touchPos0,touchPos1;

	/// <summary>
	/// Pitch is kept between 40 and 80 degrees. Unity reports eulerAngles in 0..360, so a pitch
	/// above 245 is read as a wrapped negative angle (-10 reads as 350) and snaps to the minimum.
	/// </summary>
	float limitCameraMinAngle = 40;
	float limitCameraMaxAngle = 80;
	float limitCameraOppositeCenter = 245;

	const float minPinchDistance = 0;

	/// <summary>
	/// Yaw is held within 45 degrees of 180, that is 135..225.
	/// </summary>
	float limitCameraRotateAngle = 45;

	Ray _ray;
	RaycastHit _hit;

	/// <summary>
	/// Zoom range for the camera's local z; more negative is farther from the pivot.
	/// </summary>
	float minZoom = -300 ;
	float maxZoom = -100 ;

	float sensitivity;

	float pinchDistanceDelta ;
	float pinchDistance ;
	/// <summary>
	/// Set to 5 in Awake. Calculate multiplies the raw pinch delta by it, then MultiTouch applies
	/// perspectiveZoomSpeed: a 10 px spread gives 10 * 5 * 0.125 = 6.25 units closer.
	/// </summary>
	float pinchRatio ;
	const float perspectiveZoomSpeed = 0.125f;
	const float orthoZoomSpeed = 0.125f;

	Vector2 touch_pos;
	Vector2 past_touch_pos ;
	Vector2 start_touch_pos ;
	bool is_camera_rotate ;
	/// <summary>
	/// -1 means no pending tap, 1 a touch that began on "Item", 2 on "ShippingArrowObject", 3 on
	/// anything else or nothing. TouchEnded resets it after each single-finger release.
	/// </summary>
	int touch_event_type = -1;

	Vector3 defaultCameraPosition = new Vector3(50f, 29f, 950f);
	Vector3 defaultCameraRotation = new Vector3(40f, 180f, 0f);

	Vector3 FullViewCameraPosition = new Vector3(400f, 240f, 1200f);
	Vector3 FullViewCameraRotation = new Vector3(25f, 220f, 0f);

	Vector3 BranchCameraPosition = new Vector3(-245f, 130, 600);
	Vector3 BranchCameraRotation = new Vector3(-30f, 210f, 0);
	float BranchOpenCameraZoom = -155;

	/// <summary>
	/// Saved view to return to. A backup counts as present while backupCameraRotation.x &gt; 0, and
	/// restoring zeroes it.
	/// </summary>
	Vector3 backupCameraPosition = Vector3.zero;
	Vector3 backupCameraRotation = Vector3.zero;
	float backupCameraZoom;

	bool isFullView = false;
	bool isAnimationPlay = false;

	/// <summary>
	/// Last contract id tapped while the cast-off panel is open; tapping the same id again opens
	/// its details instead of reselecting it.
	/// </summary>
	[HideInInspector]public int pre_contract_idx = 0;

	void Awake()
	{
		touch_pos = new Vector2 ();
		past_touch_pos = new Vector2 ();
		start_touch_pos = new Vector2 ();
		_ray = new Ray ();
		_hit = new RaycastHit ();

		
		// Starts the scratch transform in sync with the pivot; CameraRotate resyncs it on every
		// call.
		_TempCameraObject.position = _CameraObject.position;
		_TempCameraObject.eulerAngles = _CameraObject.eulerAngles;
		
		pinchRatio = 5;
	}

    void Update()
    {
		// Input is ignored entirely during the full-port view, timed animations and sub-building
		// screens.
		if (isFullView || isAnimationPlay)
			return;

		if(g.port_vc != null)
		{
			if(g.port_vc.show_port_sub_building)
				return;
		}
			
        // Rotation rate scales with frame time and field of view: at 60 fps and fov 40, 1.5 *
        // 0.0167 * 1 ≈ 0.025 degrees per pixel, and a narrower fov turns more slowly.
        sensitivity = 1.5f * Time.deltaTime * (_MainCamera.fieldOfView/40);

		// The order matters: TouchBegan stores the ray and start position that TouchEnded later
		// reads in the same or a later frame.
		TouchBegan ();
		TouchMoved();
		TouchEnded();
		
		MultiTouch();
        
        // Inertia: once the finger stops feeding new deltas, the vector shrinks by 10% per frame.
        // A 20 px drag falls below 1 px, where isCameraMoving's int cast stops it, after 29
        // frames.
        if (isCameraMoving())
        {
            touch_vec *= 0.9f;
            CameraRotate(touch_vec.x, touch_vec.y);
        }
	}

	void TouchBegan()
	{
		bool is_pointer_on_ui = false;
		
		if (Input.touchCount != 1) return;
		if (Input.GetTouch(0).phase != TouchPhase.Began) return;

		touch_pos = Input.GetTouch (0).position;
		
		// A touch that starts over UI returns here without storing a new ray or type, so its
		// release cannot trigger a scene tap.
		if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
			is_pointer_on_ui = true;
						}
		
		if (is_pointer_on_ui)
			return;

		touch_vec = Vector2.zero;
		// The ray is built from the touch-down point, and TouchEnded casts this same ray, so a tap
		// resolves to what was under the finger when it went down.
		_ray = _MainCamera.ScreenPointToRay ((Vector3)touch_pos);
		past_touch_pos = touch_pos; 
		start_touch_pos = touch_pos;
		is_camera_rotate = true;
		
		if (Physics.Raycast (_ray, out _hit, Mathf.Infinity)) {
			if (_hit.collider.gameObject.name.CompareTo("Item") == 0)
				touch_event_type = 1;
			else if (_hit.collider.gameObject.name.CompareTo("ShippingArrowObject") == 0)
				touch_event_type = 2;
			else
				touch_event_type = 3;
		} else {
			touch_event_type = 3;
		}
	}
	
	void TouchMoved()
	{
		// While the tutorial is on, one-finger drags do not rotate the camera.
		if(g.gl != null)
		{
		if(g.gl.TutorialOn)
			return;
		}
		
		bool is_pointer_on_ui= false;
		
		if (Input.touchCount != 1) return;
		if (Input.GetTouch(0).phase != TouchPhase.Moved) return;
		
		touch_pos = Input.GetTouch (0).position;
		
		if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
			is_pointer_on_ui = true;
		}
		
		if (is_pointer_on_ui)
			return;
		
		// is_camera_rotate is set by a touch that began off UI or by MultiTouch, and cleared on
		// release.
		if (is_camera_rotate) {
            touch_vec = touch_pos - past_touch_pos;
			// A zero delta leaves past_touch_pos unchanged so the next move measures from the last
			// real position.
			if (touch_vec.magnitude == 0) {
				return;
			}
            CameraRotate(touch_vec.x, touch_vec.y);
			past_touch_pos = touch_pos;
		}
	}
		
	void TouchEnded()
	{
		bool is_pointer_on_ui= false;
		
		if (Input.touchCount != 1) return;
		if (Input.GetTouch(0).phase != TouchPhase.Ended) return;
		
		// Cleared before the UI check, so a release over UI still ends the drag.
		is_camera_rotate = false;
		touch_pos = Input.GetTouch (0).position;
		
		if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
			is_pointer_on_ui = true;
		}

        Debug.Log("UI Touch : " + is_pointer_on_ui);

        if (is_pointer_on_ui)
			return;
		
		float dx = Vector2.Distance(start_touch_pos,touch_pos);
		// Tap threshold is 1% of screen width, e.g. under 10.8 px on a 1080 px wide screen; longer
		// movements count as drags and do nothing here.
		if (dx < Screen.width * 0.01) {
			// The hit name must agree with the stored type, so a touch whose down was skipped
			// (type -1) never counts as a tap.
			if (Physics.Raycast (_ray, out _hit, Mathf.Infinity)) {
                if (_hit.collider.gameObject.name.CompareTo("Item") == 0 && touch_event_type == 1)
                {
                    Transform temp_contract = _hit.transform.parent;
                    // The contract id comes from the hit object's parent name; int.Parse throws if
                    // that name is not an integer.
                    int temp_id = int.Parse(temp_contract.gameObject.name);

                    g.gl.SelectedContractInShip = temp_id;

                    if (_PortVC.show_contract_list) {
						GameObject aboutContract = Instantiate(Resources.Load<GameObject>("Subview/Port/ContractDetailVC"));
						aboutContract.GetComponent<ContractDetailVC>().updateView(temp_id);
					}
					else if (_PortVC.show_cast_off ) {		

						// The first tap on a contract selects it and refreshes the cast-off panel;
						// a second tap on the same contract opens its detail view.
						if (pre_contract_idx != temp_id) {

							_PortVC._CastOff.updateView( g.gl.UserShip[g.gl.SelectedShipIdx].contract_port_to[temp_id]);
							_PortVC._ShipInfo.ShowChangeShipStateByContract(true);
							_PortManager.ShowSelectedContractPointer(true);
							g.gl.PlayEffect(SFX.SHIP_PORT_SELECT);
						} else {
							GameObject aboutContract = Instantiate(Resources.Load<GameObject>("Subview/Port/ContractDetailVC"));
							aboutContract.GetComponent<ContractDetailVC>().updateView(g.gl.SelectedShipIdx,temp_id);
						}
						pre_contract_idx = temp_id;
					}
					else {
						GameObject aboutContract = Instantiate(Resources.Load<GameObject>("Subview/Port/ContractDetailVC"));
						aboutContract.GetComponent<ContractDetailVC>().updateView(g.gl.SelectedShipIdx,temp_id);

                        if (g.game_tip != null)
                            g.game_tip.OnClose();
                    }
                }
                else if (_hit.collider.gameObject.name.CompareTo("ShippingArrowObject") == 0 && touch_event_type == 2) {
					_PortVC._ContractList.OnShipping();
				}
				else if (g.gl.TutorialOn && g.gl.TutorialIdx == 50) {
					touch_event_type = -1;
				}
                else if (_PortVC.show_contract_list && touch_event_type == 3) {
					g.gl.IsChangedContractList = false;
					g.port_vc.OnCloseContractList();
				}
				else if (_PortVC.show_cast_off && touch_event_type == 3) {				
					g.port_vc._ShipInfo.OnCastOff();
				}
			}
			else {

				if(g.gl.TutorialOn && g.gl.TutorialIdx == 50)
				{
					touch_event_type = -1;
				}
				else
				{
					Debug.Log("Empty Touch");
					if (_PortVC.show_contract_list && touch_event_type == 3) {
						g.gl.IsChangedContractList = false;
						g.port_vc.OnCloseContractList();
					}
					else if (_PortVC.show_cast_off && touch_event_type == 3) {				
						g.port_vc._ShipInfo.OnCastOff();
					}
				}
			}
		}
		// Reached for every single-finger release, including drags and releases over UI.
		touch_event_type = -1;
	}
	
	
	void MultiTouch()
	{
		bool is_pointer_on_ui= false;
		
		if (Input.touchCount != 2) return;
		
		if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
			is_pointer_on_ui = true;
		}
		
		if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(1).fingerId)) {
			is_pointer_on_ui = true;
		}
		
		if (is_pointer_on_ui)
			return;
		
		Touch t0 = Input.touches [0];
		Touch t1 = Input.touches [1];
		
		// Marking rotation active means that when one finger lifts, the remaining finger's moves
		// rotate through TouchMoved.
		is_camera_rotate = true;
		
		// When a finger lands, the two-finger midpoint becomes the baseline, so the first frame
		// gives no jump.
		if (t0.phase == TouchPhase.Began || t1.phase == TouchPhase.Began) {
			touch_vec = Vector2.zero;
			past_touch_pos = (t0.position+t1.position)/2;
		}
		
		Calculate ();

		
		// A positive delta (fingers spreading) raises z toward -100, moving closer. The midpoint
		// shift stored in touch_vec is not applied here; Update's inertia step rotates with it.
		if( Mathf.Abs(pinchDistanceDelta) > 0  ){

            _MainCamera.transform.localPosition = new Vector3(0, 0, _MainCamera.transform.localPosition.z + pinchDistanceDelta * perspectiveZoomSpeed);
            _MainCamera.transform.localPosition = new Vector3(0, 0, Mathf.Clamp(_MainCamera.transform.localPosition.z, minZoom, maxZoom));
            touch_vec = (t0.position + t1.position ) / 2 - past_touch_pos;
			
			if (touch_vec.magnitude != 0) {
				past_touch_pos = (t0.position+t1.position)/2;
			}
		}

		// When one finger lifts, the baseline moves to the other finger so continued one-finger
		// dragging starts from its own position.
		if (t0.phase == TouchPhase.Ended || t1.phase == TouchPhase.Ended ) {
			if (t0.phase == TouchPhase.Ended	) {				
				past_touch_pos = Input.GetTouch(1).position;
			}
			else if (t1.phase == TouchPhase.Ended	) {
				past_touch_pos = Input.GetTouch(0).position;
			}		
		}
	}

	bool isCameraMoving()
	{
		// The int truncation treats components under 1 pixel as stopped, which ends the inertia
		// loop.
		if ((int)Mathf.Abs(touch_vec.x) > 0 || (int)Mathf.Abs(touch_vec.y) > 0)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Clamps input to ±40 px per call, rotates the scratch transform, clamps yaw and pitch, then
	/// copies only the angles to the pivot.
	/// </summary>
	void CameraRotate(float moveX, float moveY)
	{
		_TempCameraObject.position = _CameraObject.position;
		_TempCameraObject.eulerAngles = _CameraObject.eulerAngles;
		
		
		if(moveX > 40)
		{
			moveX = 40;			
		}
		else if(moveX < -40)
		{
			moveX = -40;			
		}
		
		if(moveY > 40)
		{
			moveY = 40;			
		}
		else if(moveY < -40)
		{
			moveY = -40;			
		}

		// Yaw turns about world up and pitch about the transform's own right axis, so pitching
		// does not tilt the horizon.
		_TempCameraObject.Rotate (Vector2.up * moveX * sensitivity, Space.World);
		_TempCameraObject.Rotate (Vector2.right * -moveY * sensitivity, Space.Self);
		
		// The pivot's current yaw picks which bound applies: from 140, a candidate of 130 is set
		// to 135.
		if (_TempCameraObject.eulerAngles.y < 180-limitCameraRotateAngle){
			if(_CameraObject.eulerAngles.y < 180)
			{
				_TempCameraObject.eulerAngles = new Vector3(_TempCameraObject.eulerAngles.x, 180-limitCameraRotateAngle, 0f);
			}
		}
		if (_TempCameraObject.eulerAngles.y > 180+limitCameraRotateAngle){
			if(_CameraObject.eulerAngles.y > 180)
			{
				_TempCameraObject.eulerAngles = new Vector3(_TempCameraObject.eulerAngles.x, 180+limitCameraRotateAngle, 0f);
			}
		}

		// Examples: a candidate pitch of 85 becomes 80, 350 (wrapped -10) becomes 40, and 60 is
		// kept. Roll is forced to 0 in each branch.
		if(_TempCameraObject.eulerAngles.x < limitCameraMinAngle || _TempCameraObject.eulerAngles.x > limitCameraOppositeCenter ){
			_TempCameraObject.eulerAngles = new Vector3(limitCameraMinAngle, _TempCameraObject.eulerAngles.y, 0f);
		} else if (_TempCameraObject.eulerAngles.x > limitCameraMaxAngle){
			if(_TempCameraObject.eulerAngles.x <= limitCameraOppositeCenter)
			{
				_TempCameraObject.eulerAngles = new Vector3(limitCameraMaxAngle, _TempCameraObject.eulerAngles.y, 0f); 	
			}
		}
		
		_CameraObject.eulerAngles = _TempCameraObject.eulerAngles;
	}

	/// <summary>
	/// Tweens the pivot over 1 s to a point 20 units toward -z from the target, and the zoom to the
	/// selected ship's default; the tween leaves isFullView false, so input resumes.
	/// </summary>
	public void CameraMove(Vector3 pos)
	{
		pos += Vector3.forward * -20;
		_CameraObject.DOMove(pos, 1f, false);

		if(g.gl.SelectedShipIdx >= 0)
		{
			_MainCamera.transform.DOLocalMoveZ(g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].default_camera_zoom, 1f, false);
		}

		isFullView = false;
	}

	/// <summary>
	/// Coroutine: raises _alpha by 0.1 every 0.02 s to 1, moves the pivot to temp_ship_pos at the
	/// peak, then lowers it back to 0, about ten steps each way.
	/// </summary>
	private IEnumerator FadeEffect()
	{		
		int ani_state = 0;
		float _alpha = 0.0f;
			
		while(ani_state < 3)
		{
			if(ani_state == 0)
			{
				if(_alpha < 1.0f)
				{
					_alpha += 0.1f;
				}
				else
				{
					ani_state = 1;
				}
			}
			else if(ani_state == 1)
			{
				_CameraObject.position = temp_ship_pos;	
					ani_state = 2;
			}
			else if(ani_state == 2)
			{
				if(_alpha > 0.0f)
				{
					_alpha -= 0.1f;
				}
				else
				{
					ani_state = 3;
				}
			}
				
			yield return new WaitForSeconds(0.02f);
		}
	}

	void Calculate()
	{
		// Reset on every call so a stale delta cannot zoom on frames without finger movement.
		pinchDistance = pinchDistanceDelta = 0;

		if (Input.touchCount == 2)
		{
			Touch touchZero = Input.touches[0];
			Touch touchOne = Input.touches[1];			
			
			if (touchZero.phase == TouchPhase.Moved || touchOne.phase == TouchPhase.Moved)
			{
				pinchDistance = Vector2.Distance(touchZero.position, touchOne.position);
				// The previous distance is rebuilt from each touch's deltaPosition, so the delta
				// is this frame's change in finger spacing.
				float prevTouchDeltaMag = Vector2.Distance(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);
				
				pinchDistanceDelta = pinchDistance - prevTouchDeltaMag;
				
				
				// With minPinchDistance at 0, any nonzero change is scaled by pinchRatio.
				if(Mathf.Abs(pinchDistanceDelta) > minPinchDistance){
					pinchDistanceDelta *= pinchRatio;	
				} else {
					pinchDistance = pinchDistanceDelta = 0;
				}
			}
		}
	}

	public void SetDefaultCameraView(int _case)
	{
		// Yaw is first randomised to 170..189 (integer Random.Range excludes 10); the cases below
		// may override it.
		_CameraObject.eulerAngles = new Vector3 (defaultCameraRotation.x, (float)(180 + Random.Range (-10, 10)), 0);
		switch(_case)
		{	
			case 0:
			{
				FullPortView();
			}
			break;
        case 1:
        {
				// A saved backup wins over the preset; it is consumed by zeroing its rotation.
				if(backupCameraRotation.x > 0)
				{
					_CameraObject.position = backupCameraPosition;
					_CameraObject.eulerAngles = backupCameraRotation;
					_MainCamera.transform.localPosition = new Vector3(0, 0, backupCameraZoom);
					backupCameraRotation = Vector3.zero;
				}
				else
				{
					_CameraObject.position = defaultCameraPosition;
				}

				// Leaving the full-port view resets rotation to the default, even over the backup
				// or the random yaw.
				if(isFullView)
				{
					_CameraObject.eulerAngles = defaultCameraRotation;
				}

				isFullView = false;
			}
			break;
        case 2:
				{
					if(backupCameraRotation.x > 0)
					{
						_CameraObject.position = backupCameraPosition;
						_CameraObject.eulerAngles = backupCameraRotation;
						_MainCamera.transform.localPosition = new Vector3(0, 0, backupCameraZoom);
						backupCameraRotation = Vector3.zero;
					}
					else
					{			
						_CameraObject.position = _PortManager._WharfPosition[_PortVC.selected_ship_type].transform.position + Vector3.forward * -20;
						// This path indexes UserShip with SelectedShipIdx directly, so it needs a
						// valid selected ship.
						_MainCamera.transform.localPosition = new Vector3(0, 0, g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].default_camera_zoom);
					}

					if(isFullView)
					{
						_CameraObject.eulerAngles = defaultCameraRotation;
					}
					
					isFullView = false;
				}
			break;
		}
	}

	/// <summary>
	/// Places pivot, angles and zoom from the selected ship model's new-ship settings; like case 2
	/// above, it needs a valid SelectedShipIdx.
	/// </summary>
	public void NewShipCameraView()
	{
		_CameraObject.position = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].new_ship_camera_pos;
		_CameraObject.eulerAngles = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].new_ship_camera_angle;
		_MainCamera.transform.localPosition = new Vector3(0, 0, g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].new_ship_camera_zoom);
	}

	public void PortSubBuildingCameraView()
	{
		// The backup is the wharf position for the selected ship type, not the current position,
		// so restoring returns to the ship.
		backupCameraPosition = _PortManager._WharfPosition[_PortVC.selected_ship_type].transform.position + Vector3.forward * -20;
		backupCameraRotation = _CameraObject.eulerAngles;
		backupCameraZoom = _MainCamera.transform.localPosition.z;
					
		_CameraObject.position = new Vector3(-347, 166, 749);
		_CameraObject.eulerAngles =  new Vector3(45, 105, 0);
		_MainCamera.transform.localPosition = new Vector3 (0, 0, -150);
	}

	/// <summary>
	/// Blocks input through isAnimationPlay for 7 seconds, spawns the particle 160 up and 100
	/// toward -z from the pivot, then EndSetShipNameAnimation runs through Invoke by name.
	/// </summary>
	public void FinishSetShipNameAnimation()
	{
			isAnimationPlay = true;
			_particle = Instantiate(Resources.Load<GameObject>("Particles/ParticleNewShip"));
			_particle.transform.position = _CameraObject.position + Vector3.up * 160 + Vector3.forward * -100;
			g.gl.CompleteWindowsType = 20; 
			Invoke("EndSetShipNameAnimation", 7f);
	}

	/// <summary>
	/// Restores input, the ship view and the port UI, then shows the purchase-complete view.
	/// </summary>
	public void EndSetShipNameAnimation()
	{
		isAnimationPlay = false;
		SetDefaultShipCamera ();
		g.port_vc.leftButtonObjects.gameObject.SetActive (true);
		g.port_vc.rightButtonObjects.gameObject.SetActive (true);
		g.port_vc._ShipInfo.gameObject.SetActive (true);
		g.port_vc._PortInfo.gameObject.SetActive (true);
		Instantiate(Resources.Load<GameObject>("Subview/Port/BuyPortCompleteVC"));

		if(g.gl.TutorialOn)
		{	
			// Only tutorial step 32 is advanced here.
			if(g.gl.TutorialIdx == 32)
				g.tutorial_mgr.updateNextTutorial();
		}

        if (!g.gl.TutorialOn)
        {
            // Tip 124 is tried first and only when not yet recorded in PlayerPrefs and no tip is
            // open; tip 121 is considered only if 124 was not opened.
            bool show_new_game_tip = false;

            if (g.port_vc.totalShipNum > 0)
            {
                if(g.gl.SelectedShipIdx >= 0)
                {
                    if (PlayerPrefs.GetInt("GAME_TIP_124", 0) == 0)
                    {
                        g.gl.GameTipIdx = 124;

                        if (g.game_tip == null)
                        {
                            Instantiate(Resources.Load<GameObject>("Subview/Misc/GameTipVC"));
                            show_new_game_tip = true;
                        }
                    }
                }
            }
            
            if(!show_new_game_tip)
            {
                if (PlayerPrefs.GetInt("GAME_TIP_121", 0) == 0)
                {
                    int total_dwt = 0;

                    // Sums dwt over the first ship_num ships; tip 121 also needs license above 1,
                    // total dwt above 30000, and no bids or long contracts.
                    for (int idx = 0; idx < g.gl.User.ship_num; idx++)
                        total_dwt += g.gl.UserShip[idx].dwt;

                    if (g.gl.User.license > 1 && total_dwt > 30000 &&
                        g.gl.ContractBidNum == 0 && g.gl.UserLongContractNum == 0)
                    {
                        g.gl.GameTipIdx = 121;

                        if (g.game_tip == null)
                            Instantiate(Resources.Load<GameObject>("Subview/Misc/GameTipVC"));
                    }
                }
            }
        }
	}

	public void SetDefaultShipCamera()
	{
		if (_particle != null)
			Destroy (_particle.gameObject);
		// Lands 20 units toward -z from the wharf of the selected ship type, with default
		// rotation, and uses the ship's zoom only when a ship is selected.
		_CameraObject.position = _PortManager._WharfPosition[_PortVC.selected_ship_type].transform.position + Vector3.forward * -20; 

		_CameraObject.eulerAngles = defaultCameraRotation;
		if (g.gl.SelectedShipIdx >= 0)
			_MainCamera.transform.localPosition = new Vector3(0, 0, g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].default_camera_zoom);
		isFullView = false;

		if (g.gl.SelectedShipIdx != -1)
			g.port_vc._ShipInfo.gameObject.SetActive (true);
	}

	/// <summary>
	/// Hides port UI, jumps to the branch preset, blocks input and shows the branch particle;
	/// FinishOpenBranchAnimation runs after 6 seconds.
	/// </summary>
	public void OpenBranchAnimation()
	{
		if (g.gl.SelectedShipIdx != -1)
			g.port_vc._ShipInfo.gameObject.SetActive (false);

		g.port_vc.leftButtonObjects.SetActive (false);
		g.port_vc.rightButtonObjects.SetActive (false);
		g.port_vc._PortInfo.gameObject.SetActive (false);	
		_CameraObject.position = BranchCameraPosition;
		_CameraObject.eulerAngles = BranchCameraRotation;
		_MainCamera.transform.localPosition = new Vector3(0, 0, BranchOpenCameraZoom);

		isAnimationPlay = true;
		g.port_vc._PortManager._ParticleBranchOpen.SetActive (true);
		g.port_vc._PortSubBuildingInfo.gameObject.SetActive (false);

		Invoke ("FinishOpenBranchAnimation", 6f);
	}

	public void FinishOpenBranchAnimation()
	{
			isAnimationPlay = false;	
			// Same preset as PortSubBuildingCameraView, but without saving a backup.
			_CameraObject.position = new Vector3(-347, 166, 749);
			_CameraObject.eulerAngles =  new Vector3(45, 105, 0);
			_MainCamera.transform.localPosition = new Vector3 (0, 0, -150);
			g.port_vc._PortInfo.gameObject.SetActive (true);
			g.port_vc._PortManager._ParticleBranchOpen.SetActive (false);
			g.port_vc._PortSubBuildingInfo.gameObject.SetActive (true);
			Instantiate(Resources.Load<GameObject>("Subview/Port/BuyPortCompleteVC"));
	}
	
	public void SetContractListMode(bool _show)
	{
		if(_show)
		{
			// The backup saves the wharf position plus the current rotation and zoom; the view
			// then tweens over 1 s to an offset (+60, -30, -40) from the contract object at zoom
			// -170.
			backupCameraPosition = _PortManager._WharfPosition[_PortVC.selected_ship_type].transform.position + Vector3.forward * -20; 
			backupCameraRotation = _CameraObject.eulerAngles;
			backupCameraZoom = _MainCamera.transform.localPosition.z;
			
			Vector3 _position = new Vector3(_PortManager._ContractObject.transform.position.x + 60, _PortManager._ContractObject.transform.position.y - 30 ,_PortManager._ContractObject.transform.position.z - 40);
			
			_CameraObject.DOMove(_position, 1f, false);
			_CameraObject.DORotate(defaultCameraRotation, 1f);
			_MainCamera.transform.DOLocalMoveZ(-170, 1f, false);
		}
		else
		{
			if(g.port_vc.set_delay_camera_move)
			{
				// The delayed variant prepends a 1 s wait, then runs move, rotate and zoom
				// together over 1 s.
				Sequence backCamera = DOTween.Sequence();
				
				backCamera.Append(_CameraObject.DOMove(backupCameraPosition, 1f, false))
					.Join(_CameraObject.DORotate(backupCameraRotation, 1f))
						.Join(_MainCamera.transform.DOLocalMoveZ(backupCameraZoom, 1f, false))
						.PrependInterval(1);
				
				// Zeroing right after starting the tween is safe for the motion, since DORotate
				// already received the Vector3 by value; it marks the backup as used.
				backupCameraRotation = Vector3.zero;
				g.port_vc.set_delay_camera_move = false;
			}
			else
			{
				_CameraObject.DOMove(backupCameraPosition, 1f, false);
				_CameraObject.DORotate(backupCameraRotation, 1f);
				_MainCamera.transform.DOLocalMoveZ(backupCameraZoom, 1f, false);
				backupCameraRotation = Vector3.zero;
			}
		}
	}
	
	public void FullPortView()
	{
		// isFullView makes Update ignore all touch input until another view clears it.
		isFullView = true;
		_CameraObject.position = FullViewCameraPosition;
		_CameraObject.eulerAngles = FullViewCameraRotation;
	}
}
