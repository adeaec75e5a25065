/*
 * A popup that presents one of three ship events (1 breakdown, 2 maintenance, 3 hurricane) and
 * applies the user's choice. showEvent must run first, because it sets event_idx, the ship index
 * and the cost that every later handler reads. OK and Cancel either send a confirm_event request
 * or, for type 2, update the ship locally and close. ResponseFromServer accepts a reply only when
 * its last field is "confirm_event_ok". It then changes the ship's status, times, maintenance or
 * the company cash in g.gl, refreshes the open views and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class EventVC : NetworkObject
{
	/// <summary>
	/// The request index passed to RequestToServer and matched again in ResponseFromServer.
	/// </summary>
	enum REQUEST : int { CONFIRM_EVENT = 0 }
	
	public Image imageEvent;

	public Text textEventMsg;
	public Text textEventSubMsg;
	public Image imageCost;
	public Text textCost;
	public Button buttonCancel;
	public Text textButtonCancel;
	public Button buttonOk;
	public Text textButtonOk;
	public Sprite[] spriteEvents;

	private int event_idx;
	private int event_ship_array_idx;
	private int event_cost;
	/// <summary>
	/// The third request field for a hurricane: OnCancel sends 0 and OnOk sends 1.
	/// </summary>
	private const int storm_cancel_sail = 0;
	private const int storm_start_sail = 1;
	/// <summary>
	/// Records which button was pressed. The type-3 branch of ResponseFromServer reads it to choose
	/// how the ship is updated.
	/// </summary>
	private bool isOK;
	
	public void showEvent(int event_type, int event_arg_0)
	{
		event_idx = event_type;
		// Event types are 1-based, so type 1 uses element 0. A type of 0, or one past the array
		// length, throws.
		imageEvent.sprite = spriteEvents [event_type-1];

		switch (event_type) {
		case 1: // 고장.
			// The key is built from the type, for example "event_msg_1", and is filled with the
			// ship's name.
			textEventMsg.text = string.Format(g.sub_lang.getString(string.Format("event_msg_{0}", event_type)), g.gl.UserShip[event_arg_0].name);
			event_ship_array_idx = event_arg_0;
			// The breakdown cost is the ship's event_arg0 as it stands. OnOk sends it to the
			// server, and a successful reply subtracts it from cash.
			event_cost = g.gl.UserShip[event_arg_0].event_arg0;
			textEventSubMsg.text = g.sub_lang.getString(string.Format("event_sub_msg_{0}",event_type));
			imageCost.gameObject.SetActive(true);
			textCost.text = Currency.currency(event_cost);
			// Breakdown and maintenance show only the OK button.
			buttonCancel.gameObject.SetActive(false);
			textButtonOk.text = g.sub_lang.getString("repair_request");
			break;
		case 2: // 유지보수.
			// The key also carries regular_operation, for example "event_msg_2_1". The second
			// argument is the name of the port at index port[1].
			textEventMsg.text = string.Format(g.sub_lang.getString(string.Format("event_msg_{0}_{1}",event_type, g.gl.UserShip[event_arg_0].regular_operation)), g.gl.UserShip[event_arg_0].name, g.gl.PortInfo[g.gl.UserShip[event_arg_0].port[1]].name);
			event_ship_array_idx = event_arg_0;
			//event_arg0 = maintenance per 1 tonno loads
			event_cost = (int)(g.gl.UserShip[event_arg_0].loads * g.gl.UserShip[event_arg_0].event_arg0 * 0.1f);
			textEventSubMsg.text = g.sub_lang.getString(string.Format("event_sub_msg_{0}",event_type));
			imageCost.gameObject.SetActive(true);
			textCost.text = Currency.currency(event_cost);
			buttonCancel.gameObject.SetActive(false);
			textButtonOk.text = g.sub_lang.getString("ok");
			break;
		case 3: // 허리케인.
			textEventMsg.text = string.Format(g.sub_lang.getString(string.Format("event_msg_{0}", event_type)), g.gl.UserShip[event_arg_0].name);
			event_ship_array_idx = event_arg_0;
			textEventSubMsg.text = g.sub_lang.getString(string.Format("event_sub_msg_{0}",event_type));
			// The sub message is widened to 450 and left-aligned for the hurricane text. This
			// layout change stays on this instance.
			RectTransform rt = textEventSubMsg.GetComponent<RectTransform>();
			Vector2 size = rt.sizeDelta;
			size.x = 450;
			rt.sizeDelta = size;
			textEventSubMsg.alignment = TextAnchor.MiddleLeft;
			// The hurricane shows no cost. Cancel is left active and relabelled as the second
			// choice.
			imageCost.gameObject.SetActive(false);
			textButtonCancel.text = g.sub_lang.getString("resume_navigation");
			textButtonOk.text = g.sub_lang.getString("waiting");
			break;
		default: 
			break;
		}
	}

	/// <summary>
	/// Opens the detail view for the event's ship and replaces any detail view already open.
	/// SelectedShipIdx is set before Load, and the sort order is one above this canvas so the new
	/// view draws on top.
	/// </summary>
	public void OnLoadShipDetail1VC() {
		g.gl.PlayEffect (SFX.OPEN_WINDOW);

		if (g.ship_detail1_vc != null)
			Destroy (g.ship_detail1_vc.gameObject);
		
		g.gl.SelectedShipIdx = event_ship_array_idx;
		GameObject ship_detail1_vc_object = (GameObject)Instantiate(Resources.Load("Subview/GameMain/ShipDetail1VC"));
		ShipDetail1VC tmp_ship_detail1_vc = ship_detail1_vc_object.GetComponent<ShipDetail1VC> ();
		int currnet_sortOrder = GetComponent<Canvas>().sortingOrder + 1;
		ship_detail1_vc_object.GetComponent<Canvas>().sortingOrder = currnet_sortOrder;
		tmp_ship_detail1_vc.Load ();
	}
	
	/// <summary>
	/// Only the hurricane sends a request from Cancel. For other types this just clears isOK.
	/// </summary>
	public void OnCancel() {
		switch (event_idx) {
		case 3: // 허리케인.
			string str = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
			                           Global.GetRequestID(),
			                           g.gl.UserShip[event_ship_array_idx].idx,
			                           storm_cancel_sail,
			                           g.gl.CurrentTime,
			                           g.gl.UserID,
			                           g.gl.Passwd
			                           );
			RequestToServer("ship/confirm_event.php", str, true, (int)REQUEST.CONFIRM_EVENT);
			break;
		default: 
			break;
		}

		isOK = false;
	}

	// start
	public void OnOk() {
		switch (event_idx) {
		case 1: // 고장.
			// Fields are joined by "` " in this order: request id, ship idx, a type-specific value
			// (here the cost), current time, user id, and g.gl.Passwd.
			string str = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
			                           Global.GetRequestID(),
			                           g.gl.UserShip[event_ship_array_idx].idx,
			                           event_cost,
			                           g.gl.CurrentTime,
			                           g.gl.UserID,
			                           g.gl.Passwd
			                           );
			RequestToServer("ship/confirm_event.php", str, true, (int)REQUEST.CONFIRM_EVENT);
			break;
		case 2: // 유지보수.
			// Maintenance needs no server round trip. It refreshes the ship status and list
			// locally and closes at once.
			if (g.gm_mgr != null)
				g.gm_mgr.SetShipStatus (event_ship_array_idx);

			if (g.game_main_vc != null)
				g.game_main_vc.UpdateShipList ();

			Close ();
			break;
		case 3: // 허리케인.
			string str2 = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
			                           Global.GetRequestID(),
			                           g.gl.UserShip[event_ship_array_idx].idx,
			                           storm_start_sail,
			                           g.gl.CurrentTime,
			                           g.gl.UserID,
			                           g.gl.Passwd
			                           );
			RequestToServer("ship/confirm_event.php", str2, true, (int)REQUEST.CONFIRM_EVENT);
			break;
		default: 
			break;
		}
		isOK = true;
	}

	void Close()
	{
		// Tells game_mgr that this subview is closing, keyed by its instance id, and then destroys
		// it.
		g.game_mgr.OnSubviewClose (this.gameObject.GetInstanceID(), false);
		Destroy(gameObject);
	}

	protected override void ResponseFromServer(string content, int request_idx)
	{
		if(request_idx == (int)REQUEST.CONFIRM_EVENT) {
			// Only the last field of the split reply is checked. Any other ending shows the whole
			// content as a network error.
			string[] ret_val = Regex.Split(content,"` ");
			
			if(ret_val[ret_val.Length -1].Equals("confirm_event_ok")) {
				switch (event_idx) {
				case 1: // 고장.
					// Status 5 is repair in the state list further down. Both event_time and
					// arrival_time are then pushed later by event_period seconds.
					g.gl.UserShip[event_ship_array_idx].status = 5; // 수리 선박 상태로 변경.
					//배 수정에서 바로 업데이트 되도록 arrival_time 수정
					g.gl.UserShip[event_ship_array_idx].event_time = DateFunc.addSecToDate(
						g.gl.UserShip[event_ship_array_idx].event_time, g.gl.UserShip[event_ship_array_idx].event_period);
					
					g.gl.UserShip[event_ship_array_idx].arrival_time = DateFunc.addSecToDate(
						g.gl.UserShip[event_ship_array_idx].arrival_time, g.gl.UserShip[event_ship_array_idx].event_period);
					
					// The cost is deducted locally from both cash and company value, and then the
					// money display is refreshed.
					g.gl.User.company_cash -= event_cost;
					g.gl.User.company_value -= event_cost;
					g.money_vc.UpdateValue();
					
					//배 수정에서 바로 업데이트 되도록
					if(g.game_main_vc!=null)
					{
						// IsConfirmEvent is true only while the list refreshes run. It is reset
						// below even when game_main_vc is null.
						g.gl.IsConfirmEvent = true;
						
						g.game_main_vc.UpdateShipList();
						g.game_main_vc.UpdateShipSimple(event_ship_array_idx);
					}
					
					if (g.gm_mgr != null)
						g.gm_mgr.SetShipStatus (event_ship_array_idx);

					g.gl.IsConfirmEvent = false;

					Close ();
					break;
				case 2: // 유지보수.
					break;
				case 3: // 허리케인.
					// If OK was pressed, the ship goes to status 5 and its arrival and event times
					// are shifted by event_period. Otherwise it takes the branch that resumes
					// sailing.
					if(isOK == true)
					{
						g.gl.UserShip[event_ship_array_idx].status = 5;
						//배 수정에서 바로 업데이트 되도록 arrival_time 수정
						g.gl.UserShip[event_ship_array_idx].arrival_time = DateFunc.addSecToDate(
							g.gl.UserShip[event_ship_array_idx].arrival_time, g.gl.UserShip[event_ship_array_idx].event_period);
						
						g.gl.UserShip[event_ship_array_idx].event_time = DateFunc.addSecToDate(
							g.gl.UserShip[event_ship_array_idx].event_time,  g.gl.UserShip[event_ship_array_idx].event_period);
						
						if (g.gm_mgr != null)
							g.gm_mgr.SetShipStatus (event_ship_array_idx);
					}
					else
					{
						g.gl.UserShip[event_ship_array_idx].status = 1; // 정박 선박 상태로 변경.
						//0<국제 해역 대기><중>
						//1<국제 해역 운항><중>
						//2<귀항중><중>
						//3<교역중><중>
						//4<유지보수중><중>
						//5<수리중><중>
						//6<왕실순항><중>
						//7<답사중><중>

						g.gl.UserShip[event_ship_array_idx].int_maintenance -= g.gl.UserShip[event_ship_array_idx].event_arg0; // 정비도 감소.

						// Maintenance falls by event_arg0 and is clamped at zero. For example, 10
						// − 15 gives −5, which becomes 0.
						if (g.gl.UserShip[event_ship_array_idx].int_maintenance < 0)
							g.gl.UserShip[event_ship_array_idx].int_maintenance = 0;

						// The event type is negated, for example 3 becomes −3. In this branch only
						// event_time is shifted, not arrival_time.
						g.gl.UserShip[event_ship_array_idx].event_type = -(g.gl.UserShip[event_ship_array_idx].event_type);
						g.gl.UserShip[event_ship_array_idx].event_time = DateFunc.addSecToDate(
							g.gl.UserShip[event_ship_array_idx].event_time,
							g.gl.UserShip[event_ship_array_idx].event_period); // 허리케인 끝난 시간으로 갱신.

						if (g.gm_mgr != null)
							g.gm_mgr.SetShipNavigation (event_ship_array_idx);
					}

					// Both hurricane branches refresh the ship views and then close.
					if(g.game_main_vc!=null)
					{
						g.game_main_vc.UpdateShipList();
						g.game_main_vc.UpdateShipSimple(event_ship_array_idx);
					}
					
					Close();
					break;
				default: 
					break;
				}
			} else {
				ShowNetworkErrorMessage (content);
			}
		}
	}
}
