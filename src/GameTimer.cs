/*
 * Runs the game clock. Update adds up real time and calls Timer every 0.08 s, and Timer moves
 * g.gl.CurrentTime forward one tick per unit of game_speed, running the ship, contract, event and
 * monthly checks in a fixed order. CurrentTime packs year, month, day and a 0-99 tick count into
 * one long, so a game day is 100 ticks, and AddOneSecond carries days into months and years. Many
 * checks pause the clock with StopTimer and send a server request; the matching ResponseFromServer
 * branch applies the reply and, for some requests, restarts the clock or clears a flag that blocks
 * Timer. Scene loads, the play/pause and speed buttons, and app pause/focus decide when the clock
 * runs, and StopTimer(1) saves play time so server_play_time follows the last time the server
 * confirmed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;
using System.Linq;
using DG.Tweening;


/// <summary>
/// Uses the NetworkObject request helpers. Every RequestToServer call passes a REQUEST value, which
/// comes back as request_idx in ResponseFromServer or ResponseErrorFromServer.
/// </summary>
public class GameTimer : NetworkObject
{
	/// <summary>
	/// Static so it outlives scene changes. Only the first Awake after start, or after Title resets
	/// it to 0, sets up the timer and subscribes to sceneLoaded.
	/// </summary>
	private static int awake_count = 0;

	private const int Max_Speed = 4;
	public Image imagePlayPause;
	public Button buttonPlayPause;
	public Button buttonMiunsSpeed;
	public Button buttonPlusSpeed;
	public Sprite[] spritePlayPause;

	/// <summary>
	/// The current tick multiplier. 0 means paused; the speed buttons only step it between 1, 2 and
	/// Max_Speed (4) by doubling and halving.
	/// </summary>
	public static int game_speed = 0;
	/// <summary>
	/// The CurrentTime that the server last confirmed. UpdatePlayTime and the exit helpers compare
	/// against it to skip a save when nothing has changed.
	/// </summary>
	private long server_play_time = 0;
	/// <summary>
	/// The speed in effect when the monthly company-data stop happened. The UPDATE_COMPANY_DATA
	/// response passes it to SetGameSpeed to resume.
	/// </summary>
	private int prev_game_speed = 0;
	/// <summary>
	/// Reset at the start of every tick iteration. The regular-operation code sets it so the ship
	/// list, money and contract views refresh once at the end of that tick.
	/// </summary>
	private bool ship_status_change = false;
	/// <summary>
	/// Tells the UPDATE_PLAY_TIME response what to do once the save succeeds: 1 logs out via the
	/// exit button, 2 relogs, 3 quits, 0 does nothing.
	/// </summary>
	private int exit_type = 0;
	private string pre_scene_name = string.Empty;
	/// <summary>
	/// Starts true so the first ProcessRegularOperationDelay pass tries to plan departures for
	/// every anchored regular ship, even ones not flagged navigate_ready. It is cleared after each
	/// pass and set again when a contract year rolls over or SetIsLongContractUpdated is called.
	/// </summary>
	private bool is_long_contract_updated = true;


	bool is_playing = false;
	/// <summary>
	/// While either flag is set, Update skips Timer entirely, so game time freezes until the
	/// alliance or transfer server reply clears it.
	/// </summary>
	bool is_processing_alliance_contract = false;
	bool is_checking_transfer_contract = false;

	/// <summary>
	/// Real seconds carried over between frames. Each 0.08 s taken out of it becomes one Timer
	/// call.
	/// </summary>
	private float elapsed_time = 0f;
	/// <summary>
	/// Set by StopTimer to the speed at the moment of stopping. ResumeTimer only restarts when it
	/// is above 0, and then clears it.
	/// </summary>
	int saved_game_speed = 0;
	/// <summary>
	/// The last nonzero speed. The play button and scene reloads resume at this speed, with a floor
	/// of 1.
	/// </summary>
	int playing_game_speed = 1;

	CanvasGroup cg_btn_play_pause;
	CanvasGroup cg_btn_minus;
	CanvasGroup cg_btn_plus;


	/// <summary>
	/// Registers this instance as g.game_timer and hooks scene loads. CheckNewLicense runs once
	/// here so the license flag is right before the first tick.
	/// </summary>
	void Awake()
	{
		// A second instance created while one is active skips all setup: it never sets
		// g.game_timer and never subscribes.
		if (awake_count > 0) return;
		awake_count++;

		g.game_timer = this;

		cg_btn_play_pause = buttonPlayPause.GetComponent<CanvasGroup>();
		cg_btn_minus = buttonMiunsSpeed.GetComponent<CanvasGroup>();
		cg_btn_plus = buttonPlusSpeed.GetComponent<CanvasGroup>();

		SceneManager.sceneLoaded += OnSceneLoaded;
		// Treats the loaded CurrentTime as already saved, so UpdatePlayTime sends nothing until
		// the clock has moved.
		server_play_time = g.gl.CurrentTime;

		saved_game_speed = 0;
		playing_game_speed = 1;

		CheckNewLicense();
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/// <summary>
	/// Runs only while the component is enabled; StopTimer sets enabled to false, which stops these
	/// calls until StartTimer enables it again.
	/// </summary>
	void Update()
	{
		if (is_playing && (game_speed > 0) && !is_processing_alliance_contract && !is_checking_transfer_contract) {
			if (g.gm_mgr != null) {
				// Ship positions update every frame for smooth motion, while game logic below
				// moves in whole ticks.
				g.gm_mgr.UpdateShipPosition();
				g.gm_mgr.UpdateSpaceUserShipPosition();
			}

			// Fixed 0.08 s steps keep the tick rate independent of frame rate. At speed 1 that is
			// 12.5 ticks a second, about 8 real seconds per 100-tick day; at speed 4, about 2
			// seconds.
			elapsed_time += Time.deltaTime;

			while (elapsed_time >= 0.08f)  {
				elapsed_time -= 0.08f;

				// Checked again inside the loop because a Timer call in this same frame may have
				// started an alliance or transfer request.
				if (!is_processing_alliance_contract && !is_checking_transfer_contract)
					Timer();
			}
		}
	}

	/// <summary>
	/// Sets the clock state for the scene that just loaded. pre_scene_name tells a first entry into
	/// GameMain (from Title or at start) apart from a return from another scene.
	/// </summary>
	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name.Equals("GameMain")) {
			// Only on first entry are pending ship actions rebuilt from saved ship statuses, so
			// that returning from Port or BuyShip does not add them to the action list twice.
			if (string.IsNullOrEmpty(pre_scene_name) || pre_scene_name.Equals("Title")) {
				if (!g.gl.IsGameEnd) {
					// 남겨진 선박 행동이 있는 지 점검한다.
					InitShipAction();
				}
			}

			// Any pending action, manually managed anchored ship or open ship event needs the
			// player, so any of them keeps the clock from auto-starting.
			bool is_ship_action_exist = g.ship_action_list_vc.IsActionExist();
			// 관리 선박의 상태를 점검한다.
			bool is_anchor_ship_exist = CheckAnchorShipExist();
			// 선박 이벤트 발생 여부 점검
			bool is_ship_event = CheckShipEventTriggered();

			// Auto-play happens only if the player enabled it or a tutorial is running.
			bool is_timer_auto_play = g.gl.AutoTimePlay || g.gl.TutorialOn;

			// 선박보유, 게임 시간 만료 점검
			// 선박 행동 리스트나 계류 선박이 있으면 타이머를 작동시키지 않는다.
			if (g.gl.CurrentTime < g.gl.ChannelProceedTime &&
			    !is_ship_action_exist &&
			    !is_anchor_ship_exist && !is_ship_event && is_timer_auto_play &&
			    g.gl.User.ship_num > 0 && !g.gl.IsGameEnd) {
				// 처음 진입
				if (string.IsNullOrEmpty(pre_scene_name) || pre_scene_name.Equals("Title")) {
					// Set directly before StartTimer because StartTimer does not touch game_speed.
					game_speed = 1;
					StartTimer();
				}
				// 다른 창에서 왔다면 단순하게 시간 속도만 복구
				else {
					if (game_speed == 0) {
						// Coming back from another scene resumes at the last running speed.
						// SetGameSpeed only starts the timer if the scene is GameMain and time
						// remains.
						int speed = Mathf.Max(1, playing_game_speed);
						SetGameSpeed(speed);
					}
				}
			}
			else {
				// 처음 진입
				if (string.IsNullOrEmpty(pre_scene_name) || pre_scene_name.Equals("Title")) {
					// First entry that must stay paused sets the speed without StopTimer, so no
					// play-time save is sent.
					game_speed = 0;
				}
				// 다른 창에서 왔다면 단순하게 시간 속도만 복구
				else {
					// Coming back paused goes through SetGameSpeed(0), which calls StopTimer(1)
					// and saves play time.
					if (game_speed > 0) {
						SetGameSpeed(0);
					}
				}

				if (!g.gl.IsGameEnd) {
					// 관리 선박의 상태를 점검한다.
					CheckShipStatus();
				}
			}

			// The speed buttons show only in GameMain; Port and BuyShip hide them.
			ShowChangeTimeSpeedButton(true);

			if (g.water_animator != null) {
				if (game_speed > 0) {
					g.water_animator.SetWaveSpeed(game_speed);
				}
				else {
					g.water_animator.Pause();
				}
			}

			UpdateView();

			if (g.game_main_vc != null) {
				g.game_main_vc.UpdateShipList ();
			}

			// 선박 행동 리스트 컴포넌트
			bool is_action_list_visible = !g.gl.IsLoginBonus || g.gl.TutorialOn;
			if (g.ship_action_list_vc != null) {
				g.ship_action_list_vc.SetVisible(is_action_list_visible);
			}

			// 게임 종료됐는 지 확인
			if (g.gl.IsGameEnd) {
				SetTimeControlButtonEnable(false);
			}
		}
		else if (scene.name.Equals("Port")) {
			// Port pauses without saving play time (StopTimer(0)). playing_game_speed keeps the
			// speed so GameMain can restore it on return.
			if (game_speed > 0) {
				StopTimer(0);
			}

			ShowChangeTimeSpeedButton(false);
		}
		else if (scene.name.Equals("BuyShip")) {
			ShowChangeTimeSpeedButton(false);
		}
		else if (scene.name.Equals("Title")) {
			// Lets the next instance created after Title run its full Awake setup again.
			awake_count = 0;
		}

		UpdateView();

		// Recorded last, so every branch above still sees the scene that was active before this
		// load.
		pre_scene_name = scene.name;
	}

	/// <summary>
	/// Saves game time to the server when the app goes to the background, if it changed since the
	/// last confirmed save.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		// 앱이 가려질 때
		if (pause) {
			UpdatePlayTime();
		}
	}

	void OnApplicationFocus(bool focus)
	{
		// 앱이 다시 돌아왔을 때
		if (focus) {
			// 서버 시간 갱신
			string request_data =  string.Format(
				"{0}` {1}",
				g.gl.UserID, g.gl.Passwd);

			// Server time and channel limit are refreshed on focus; the GET_SERVER_TIME response
			// writes both back into g.gl. Fields in every request are joined by a backtick and a
			// space.
			RequestToServer("info/get_server_time.php", request_data, true, (int)REQUEST.GET_SERVER_TIME);
		}
	}

	/// <summary>
	/// Refreshes the play/pause sprite and the enabled state and alpha of the three time buttons
	/// from game_speed and is_time_ctrl_btn_enabled.
	/// </summary>
	void UpdateView()
	{
		// Sprite 0 is shown while running, sprite 1 while paused.
		int showing_idx = (game_speed > 0) ? 0 : 1;

		imagePlayPause.sprite = spritePlayPause[showing_idx];

		// Kills any running scale tween and resets the scale first, so repeated calls never stack
		// pulsing loops.
		imagePlayPause.transform.DOKill();
		imagePlayPause.transform.localScale = Vector3.one;

		if (showing_idx == 1) {
			if (SceneManager.GetActiveScene().name.Equals("GameMain") && g.gl.CurrentTime < g.gl.ChannelProceedTime && !g.gl.IsGameEnd) {
				// The paused icon pulses forever (yoyo loop) only in GameMain while game time
				// remains and the game has not ended, to show play is available.
				imagePlayPause.transform.DOScale(1.16f, 0.5f).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);
			}
		}

		// 시간 조절 버튼
		buttonPlayPause.interactable = is_time_ctrl_btn_enabled;
		cg_btn_play_pause.alpha = is_time_ctrl_btn_enabled ? 1f : 0.5f;

		// Minus is disabled at speed 1 or below because halving stops at 1.
		if (game_speed <= 1 || !is_time_ctrl_btn_enabled) {
			buttonMiunsSpeed.interactable = false;
			cg_btn_minus.alpha = 0.5f;
		}
		else {
			buttonMiunsSpeed.interactable = true;
			cg_btn_minus.alpha = 1f;
		}

		// Plus is disabled at Max_Speed; at 0 it stays enabled because OnChangeGameSpeed can start
		// from 0.
		if (game_speed == Max_Speed || !is_time_ctrl_btn_enabled) {
			buttonPlusSpeed.interactable = false;
	    	cg_btn_plus.alpha = 0.5f;
		}
		else {
			buttonPlusSpeed.interactable = true;
		    cg_btn_plus.alpha = 1f;
		}
	}

	/// <summary>
	/// Set to false when the game has ended; UpdateView then disables all three buttons at half
	/// alpha.
	/// </summary>
	bool is_time_ctrl_btn_enabled = true;
	public void SetTimeControlButtonEnable(bool enable)
	{
		is_time_ctrl_btn_enabled = enable;
		UpdateView();
	}

	/// <summary>
	/// Hides only the minus and plus buttons; the play/pause button stays visible in every scene.
	/// </summary>
	void ShowChangeTimeSpeedButton(bool show)
	{
		buttonMiunsSpeed.gameObject.SetActive(show);
		buttonPlusSpeed.gameObject.SetActive(show);
	}

	/// <summary>
	/// Applies a new speed and handles the start/stop transitions. A change between two nonzero
	/// speeds only swaps the multiplier; the running timer is kept.
	/// </summary>
	void SetGameSpeed(int speed)
	{
		int prev_speed = game_speed;
		game_speed = speed;

		// Nothing starts or stops when the speed is unchanged, but the water and views below are
		// still refreshed.
		if (prev_speed != game_speed) {
			// 일시 정지
			if (game_speed == 0) {
				// game_speed is already 0 here, so StopTimer records saved_game_speed as 0 and
				// leaves playing_game_speed unchanged, then saves play time.
				StopTimer(1);
			}
			// 다시 실행
			else if (prev_speed == 0) {
				// Restart from pause is refused, with the speed put back to 0, when channel time
				// is used up or the scene is not GameMain.
				if (g.gl.CurrentTime < g.gl.ChannelProceedTime) {
					if (SceneManager.GetActiveScene().name.Equals("GameMain")) {
						StartTimer();
					}
					else {
						game_speed = 0;
					}
				}
				else {
					game_speed = 0;
				}
			}
		}

		// Wave speed follows game_speed; a paused clock pauses the water.
		if (g.water_animator != null) {
			if (game_speed > 0) {
				g.water_animator.SetWaveSpeed(game_speed);
			}
			else {
				g.water_animator.Pause();
			}
		}

		UpdateView();

		if (g.game_main_vc != null) {
			g.game_main_vc.UpdateShipList ();
		}
	}

	public static int GetGameSpeed()
	{
		return game_speed;
	}

	/// <summary>
	/// Lets other code record a play time the server has already stored, so UpdatePlayTime does not
	/// resend it.
	/// </summary>
	public void SetServerPlayTime(long play_time)
	{
		server_play_time = play_time;
	}

	/// <summary>
	/// Does nothing if already playing, so repeated calls do not reset the accumulated time or
	/// rerun the per-second checks.
	/// </summary>
	public void StartTimer()
	{
		if (!is_playing) {
			is_playing = true;
			// The first tick comes a full 0.08 s after starting rather than at once.
			elapsed_time = 0f;

			// Re-enables the component so Unity calls Update again after StopTimer disabled it.
			enabled = true;

			// The screen stays awake while the clock runs; StopTimer restores the system setting.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			// Runs the per-second checks once at the current time, so a ship already due is
			// handled before any tick advances.
			DoAtEverySecond();
		}
	}

	/// <summary>
	/// Pauses the clock and refreshes dependent views. update_play_time 1 also sends the current
	/// time to the server; 0 is used when a server request or dialog follows at once.
	/// </summary>
	public void StopTimer(int update_play_time)
	{
		is_playing = false;
		// Called while running, this keeps the stopping speed for ResumeTimer; called from
		// SetGameSpeed(0) it records 0.
		saved_game_speed = game_speed;

		if (game_speed > 0) {
			// Keeps the last nonzero speed for later resumes; stopping an already paused clock
			// leaves it alone.
			playing_game_speed = game_speed;
		}
		game_speed = 0;

		enabled = false;

		UpdateView();

		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		if (g.water_animator != null) {
			g.water_animator.Pause();
		}

		if (g.game_main_vc != null) {
			g.game_main_vc.UpdateShipList ();
		}

		// Only the 1 path saves; the exit helpers rely on it to trigger the save whose reply
		// finishes logout or quit.
		if (update_play_time == 1) {
			UpdatePlayTime();
		}
	}

	/// <summary>
	/// Restarts after a StopTimer that happened while running, typically once a dialog closes.
	/// force_play overrides the auto-play setting; every other condition must still hold.
	/// </summary>
	public void ResumeTimer(bool force_play)
	{
		bool should_play = g.gl.AutoTimePlay || force_play;

		if (SceneManager.GetActiveScene().name.Equals("GameMain") &&
		    should_play &&
		    saved_game_speed > 0 &&
		    g.gl.User.ship_num > 0 &&
		    !g.game_mgr.IsSubviewExist()) {
			SetGameSpeed(playing_game_speed);
			// Cleared so a second ResumeTimer call does nothing until another running stop records
			// a speed.
			saved_game_speed = 0;
		}
	}


	/// <summary>
	/// Request ids sent with each server call and returned as request_idx, so one response handler
	/// can dispatch on them.
	/// </summary>
	private enum REQUEST : int
	{
		UPDATE_PLAY_TIME,
		UPDATE_COMPANY_DATA,
		NAVIGATE_DONE,
		MAINTAIN_DONE,

		GET_SERVER_TIME,
		TRIGGER_EVENT,
		MAKE_EVENT,
		LOAD_ALLIANCE_CONTRACT,
		CHECK_TRANSFER_CONTRACT,
	}


	/// <summary>
	/// Step counter for each tick's server checks: 0 allows the transfer check, 1 means it already
	/// ran this tick, 2 means the alliance check also ran, and the next pass resets it to 0 and
	/// advances time.
	/// </summary>
	int check_request_contract = 0;

	/// <summary>
	/// Runs game_speed ticks. Each tick runs the contract server checks, regular-ship departures,
	/// the one-tick advance, daily and 10-tick work, arrivals, per-second checks, other ships and
	/// the end-of-channel check, in that order. Leaves early when a server check or a stop needs
	/// the player.
	/// </summary>
	void Timer()
	{
		for (int i = 0; i < game_speed; i++) {
			// 양도 계약 확인
			if (g.gl.CurrentTime % 99 == 0 && check_request_contract == 0 && CheckTransferContract()) {
				// The transfer check runs only on ticks whose CurrentTime is divisible by 99.
				// Because time does not advance before the return, the counter keeps the same tick
				// from asking again when Timer resumes.
				check_request_contract = 1;
				is_checking_transfer_contract = true;

				// Returns before time advances. Update then blocks Timer until the
				// CHECK_TRANSFER_CONTRACT reply clears the flag, and the next call moves on to the
				// alliance check with the counter at 1.
				return;
			}

			// 제휴조선업계약 확인 및 갱신요청
			if (check_request_contract < 2 && CheckLoadAllianceContract()) {
				// Checked before ProcessRegularOperationDelay so the one-shot navigate_ready flags
				// from the last tick are still set for CheckLoadAllianceContract to read.
				check_request_contract = 2;
				is_processing_alliance_contract = true;

				return;
			}

			// Both checks have had their turn for this tick, so the next tick may run them again.
			check_request_contract = 0;

			// 선박 상태가 변했는 지 체크하여 선박 리스트를 갱신할 지 결정한다.
			ship_status_change = false;

			// Departures and maintenance starts for anchored regular ships use the time before
			// this tick's advance; their server timestamps use AddOneSecond to match the time
			// about to be reached.
			ProcessRegularOperationDelay();

			// 시간을 1초 진행시킴
			g.gl.CurrentTime = AddOneSecond(g.gl.CurrentTime);

			// Every Day
			if (g.gl.CurrentTime % 100 == 0) {
				// Runs when the tick count has just wrapped to 00, the first tick of a new day.
				g.money_vc.UpdateDate();

				// Although named currentMonth, this reads the day digits (time % 10000 / 100), so
				// the branch runs on day 1 of each month.
				long currentMonth = (g.gl.CurrentTime % 10000) / 100L;

				// Every 1st Day of Montn
				if (currentMonth == 1) {
					// The monthly stop skips the play-time save; the UPDATE_COMPANY_DATA reply
					// stores server_play_time and resumes at this speed.
					prev_game_speed = game_speed;
					StopTimer(0);
					UpdateCompanyData();
				}

				// Every day
				ProcessLongContract();

				// Contract views refresh after ProcessLongContract may have changed contract
				// status or penalties.
				if (g.long_term_contract_list_vc != null) {
					g.long_term_contract_list_vc.UpdateScrollView();
				}

				if (g.long_term_contract_detail_vc != null) {
					g.long_term_contract_detail_vc.updateView();
				}

				// The license flag is re-evaluated daily because experience and trust change
				// during play.
				CheckNewLicense();

				if (g.money_vc != null) {
				    g.money_vc.UpdateViewAtEveryDay();
				}

				if (g.game_main_vc != null) {
					g.game_main_vc.UpdateShipList ();
				}

				// 새로운 뉴스 확인
				g.game_mgr.CheckNewNewsAlarm();

				// 항로 개척 확인
				if (g.gl.PlayMode == (int)Global.PLAY_MODE.RANKING)  {
					// New-port checks happen only in ranking mode; the port dots redraw only when
					// one was found.
					bool is_new_port = g.game_mgr.CheckNewPort();

					if (is_new_port && g.gm_mgr != null) {
						g.gm_mgr.UpdatePortDots();
					}
				}
			}

			// Every 10 Seconds
			if (g.gl.CurrentTime % 10 == 0) {
				// Every 10 ticks ships wear: lifetime, maintenance and fuel drop, and maintenance
				// views redraw with the new values.
				UpdateShipLifetimeAndMaintenance();

				if (g.ship_detail1_vc != null) {
					g.ship_detail1_vc.UpdateView();
				}

				if (g.drill_ship_vc != null) {
					g.drill_ship_vc.UpdateView();
				}

				if (g.port_vc != null && g.port_vc._ShipInfo != null && g.port_vc._ShipInfo.gameObject.activeSelf) {
					g.port_vc._ShipInfo.updateMaintenanceState();
				}
			}

			// Arrivals and finished maintenance for regular ships are settled after the advance,
			// so a ship due at this tick is handled in the same tick.
			ProcessRegularOperation();

			// Manual ship arrivals, maintenance, orders and events are checked after every tick.
			DoAtEverySecond();

			ProcessSpaceUserShip();

			// At the channel's time limit the clock stops with a save, and a message box whose
			// index depends on play mode and PlayEndTime is shown.
			if (g.gl.CurrentTime >= g.gl.ChannelProceedTime) {
				StopTimer(1);

				if (g.gl.PlayMode == (int)Global.PLAY_MODE.STANDARD) {
					if (g.gl.CurrentTime >= g.gl.PlayEndTime) {
						ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 46);
					}
					else {
						ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 41);
					}
				}
				else {
					if (g.gl.CurrentTime < g.gl.PlayEndTime) {
						ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 47);
					}
				}
			}

			// 선박 상태가 변했는 지 체크하여 선박 리스트를 갱신
			if (ship_status_change) {
				// One refresh per tick, however many regular ships changed state.
				g.money_vc.UpdateValue();

				if (g.game_main_vc != null) {
					g.game_main_vc.UpdateShipList ();
				}

				// 컨테이너 계약 현황 갱신
				if (g.long_term_contract_list_vc != null) {
					g.long_term_contract_list_vc.updateView();
				}
				if (g.long_term_contract_detail_vc != null) {
					g.long_term_contract_detail_vc.updateView();
				}
			}


			if (g.gm_mgr != null) {
				g.gm_mgr.UpdateShipWakeEffect();
				g.gm_mgr.UpdateSpaceUserShipWakeEffect();
			}

			// A stop during this tick (event, alarm, monthly update, arrival) drops the remaining
			// speed iterations of this batch.
			if (!is_playing) {
				return;
			}
		}
	}

	/// <summary>
	/// Rebuilds action-list entries for ships whose saved status still needs the player, so they
	/// show again after login. Returns whether any were found.
	/// </summary>
	bool InitShipAction()
	{
		bool exist = false;

		for (int i = 0; i < g.gl.User.ship_num; i++) {
			if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.DONE_NAVIGATE) {
				ShowShipAction(g.gl.UserShip[i].idx, ShipActionListUnit.ShipActionType.NavigationDone);
				exist = true;
			}
			else if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ORDER_DONE) {
				// A finished order whose lifetime is below 10000000 is listed as UsedShip instead
				// of OrderDone.
				if (g.gl.UserShip[i].int_lifetime < 10000000) {
					ShowShipAction(g.gl.UserShip[i].idx, ShipActionListUnit.ShipActionType.UsedShip);
				} else {
					ShowShipAction(g.gl.UserShip[i].idx, ShipActionListUnit.ShipActionType.OrderDone);
				}

				exist = true;
			}
			else if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.USED_SHIP) {
				ShowShipAction(g.gl.UserShip[i].idx, ShipActionListUnit.ShipActionType.UsedShip);
				exist = true;
			}
		}

		return exist;
	}

	/// <summary>
	/// True when an anchored ship is managed manually (regular_operation 0); such a ship waits for
	/// orders, so the clock must not auto-start.
	/// </summary>
	bool CheckAnchorShipExist()
	{
		bool exist = false;

		for (int i = 0; i < g.gl.User.ship_num; i++) {
			if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ANCHOR &&
				g.gl.UserShip[i].regular_operation == 0) {
				exist = true;
				break;
			}
		}

		return exist;
	}


	/// <summary>
	/// Per-tick work: clock display, manual ship status checks, ship events and the storm icon.
	/// </summary>
	void DoAtEverySecond()
	{
		g.money_vc.UpdateColock();

		CheckShipStatus();

		CheckShipEvent();

		if (g.gm_mgr != null) {
			g.gm_mgr.UpdateStormIcon();
		}
	}

	/// <summary>
	/// Checks orders, arrivals, maintenance and drill ships in that order; each may stop the clock
	/// and some send server requests.
	/// </summary>
	void CheckShipStatus()
	{
		// 수주 선박이 인수할 지 확인하여 통보
		CheckOrderShipDone();

		// 항해 완료했는 지 확인
		CheckShipNavigateDone();

		// 수리 완료했는 지 확인
		CheckShipMaintainDone();

		// 탐사선 완료했는 지 확인
		CheckDrillShip();
	}


	/// <summary>
	/// The break handles at most one finished order per tick; any others are found on later ticks.
	/// </summary>
	private void CheckOrderShipDone()
	{
		for (int i = 0; i < g.gl.User.ship_num; i++) {
			if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ORDERING &&
			    g.gl.UserShip[i].arrival_time != 0L &&
			    g.gl.CurrentTime >= g.gl.UserShip[i].arrival_time) {
					ShowShipAction(g.gl.UserShip[i].idx, ShipActionListUnit.ShipActionType.OrderDone);
				StopTimer(1);
			    break;
			}
		}
	}

	/// <summary>
	/// Handles arrivals of manually managed ships (regular_operation 0). A strike at the
	/// destination pushes arrival back; otherwise the server settles the voyage and the clock waits
	/// for its reply.
	/// </summary>
	private void CheckShipNavigateDone()
	{
		for (int i = 0; i < g.gl.User.ship_num; i++) {
			if (g.gl.UserShip[i].IsOnRoute() &&
				g.gl.UserShip[i].regular_operation == 0 &&
				g.gl.UserShip[i].arrival_time != 0L &&
				g.gl.UserShip[i].arrival_time <= g.gl.CurrentTime)
			{
				// Stays -1 unless the ship is NAVIGATING; a ship already delayed by a strike
				// (PROCEEDING) is not checked for a strike again.
				int strike_news_idx = -1;

				// 항구 파업
				if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.NAVIGATING) {
					// port[1] is the destination port; CheckPortStrike returns the index of a
					// strike news item for it, or a negative value.
					strike_news_idx = g.game_mgr.CheckPortStrike(g.gl.UserShip[i].port[1]);
				}

				// 항구 파업 발생하여 파업 일수만큼 도착 날짜를 지연시킴
				if (strike_news_idx >= 0) {
					// The new arrival time is the old one plus the strike news' arg[3] seconds.
					// Switching to PROCEEDING makes the next arrival settle normally instead of
					// being checked for a strike again.
					g.gl.UserShip[i].status = (int)Global.SHIP_STATUS.PROCEEDING;
					g.gl.UserShip[i].arrival_time = DateFunc.addSecToDate(g.gl.UserShip[i].arrival_time, (int)g.gl.News[strike_news_idx].arg[3]);
					g.gl.UserShip[i].event_type = (int)Global.SHIP_EVENT.STRIKE;
					g.gl.UserShip[i].event_time = g.gl.UserShip[i].arrival_time;
					g.gl.UserShip[i].event_period = (int)g.gl.News[strike_news_idx].arg[3];
					g.gl.UserShip[i].event_arg0 = (int)g.gl.News[strike_news_idx].arg[2];

					// A loaded ship stops the clock and opens the strike event view; an empty ship
					// only updates its marker and the ship list.
					if (g.gl.UserShip[i].loads > 0) {
						StopTimer(0);
						LoadEventVC(g.gl.UserShip[i].event_type, i);
					}
					else {
						if (g.gm_mgr != null) {
							g.gm_mgr.SetShipStatus(i);
						}

						if (g.game_main_vc != null) {
							g.game_main_vc.UpdateShipList ();
						}
					}
				}
				// 향해 완료했다면 화물 적하 시키고 운송 수입을 계산한다.
				else {
					// The clock stays stopped while the server settles; the NAVIGATE_DONE reply
					// unloads cargo and sets DONE_NAVIGATE. There is no break, so several ships
					// arriving on one tick each send a request.
					StopTimer(0);

					// Request fields: request id, ship idx, lifetime, maintenance, fuel, current
					// time and credentials, joined by a backtick and a space.
					string request_data =  string.Format(
						"{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}",
						Global.GetRequestID(),
						g.gl.UserShip[i].idx, g.gl.UserShip[i].int_lifetime, g.gl.UserShip[i].int_maintenance, g.gl.UserShip[i].int_fuel_level,
						g.gl.CurrentTime,
						g.gl.UserID, g.gl.Passwd);

					RequestToServer("ship/navigate_done_2.php", request_data, true, (int)REQUEST.NAVIGATE_DONE);
				}
			}
		}
	}

	/// <summary>
	/// Manual ships whose maintenance end time has passed are reported to the server; the
	/// MAINTAIN_DONE reply sets the new maintenance value and anchors the ship.
	/// </summary>
	private void CheckShipMaintainDone()
	{
		for (int i = 0; i < g.gl.User.ship_num; i++) {
			if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE &&
			    g.gl.UserShip[i].regular_operation == 0 &&
				g.gl.UserShip[i].maintenance_end_time != 0L &&
				g.gl.UserShip[i].maintenance_end_time <= g.gl.CurrentTime)
			{
				StopTimer(0);

				string request_data =  string.Format(
					"{0}` {1}` {2}` {3}` {4}",
					Global.GetRequestID(),
					g.gl.UserShip[i].idx, g.gl.CurrentTime,
					g.gl.UserID, g.gl.Passwd);

				RequestToServer("ship/maintain_done_1.php", request_data, true, (int)REQUEST.MAINTAIN_DONE);
			}
		}
	}

	/// <summary>
	/// Drill ships whose exploration time has passed change to EXPLORING_DONE locally. That change
	/// keeps the same ship from firing again on later ticks.
	/// </summary>
	private void CheckDrillShip()
	{
		for (int i = 0; i < g.gl.User.ship_num; i++) {
			if (g.gl.UserShip[i].model == (int)Global.SHIP_KIND.DRILL &&
			    g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.EXPLORING &&
			    g.gl.UserShip[i].arrival_time <= g.gl.CurrentTime) {
				g.gl.UserShip[i].status = (int)Global.SHIP_STATUS.EXPLORING_DONE;

				StopTimer(0);

				ShowShipAction(g.gl.UserShip[i].idx, ShipActionListUnit.ShipActionType.ExploreDone);

				// Unlike the other checks this calls game_main_vc with no null check, so it needs
				// GameMain's view to exist.
				g.game_main_vc.UpdateShipList();
			}
		}
	}

	/// <summary>
	/// Runs timed events. Piracy and storm on a NAVIGATING ship are confirmed by the server. On a
	/// PROCEEDING ship they end at event_time and the ship goes back to NAVIGATING; a
	/// PIRACY_REVERSE event only clears itself locally.
	/// </summary>
	void CheckShipEvent()
	{
		for (int i = 0; i < g.gl.User.ship_num; i++) {
			if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.NAVIGATING) {
				// 해적
				if (g.gl.UserShip[i].event_type == (int)Global.SHIP_EVENT.PIRACY && g.gl.UserShip[i].event_time <= g.gl.CurrentTime) {
					// The clock stops until the TRIGGER_EVENT reply sets EVENT status and opens
					// the event view.
					StopTimer(0);
					string request_data =  string.Format(
						"{0}` {1}` {2}` {3}` {4}",
						Global.GetRequestID(),
						g.gl.UserShip[i].idx, g.gl.CurrentTime,
						g.gl.UserID, g.gl.Passwd);

					RequestToServer("ship/trigger_event.php", request_data, true, (int)REQUEST.TRIGGER_EVENT);
				}
				// 폭풍
				else if (g.gl.UserShip[i].event_type == (int)Global.SHIP_EVENT.STORM && g.gl.UserShip[i].event_time <= g.gl.CurrentTime) {
					StopTimer(0);
					string request_data =  string.Format(
						"{0}` {1}` {2}` {3}` {4}",
						Global.GetRequestID(),
						g.gl.UserShip[i].idx, g.gl.CurrentTime,
						g.gl.UserID, g.gl.Passwd);

					RequestToServer("ship/trigger_event.php", request_data, true, (int)REQUEST.TRIGGER_EVENT);
				}
				// 해적 지나감
				else if (g.gl.UserShip[i].event_type == (int)Global.SHIP_EVENT.PIRACY_REVERSE && g.gl.UserShip[i].event_time <= g.gl.CurrentTime) {
					// Clears all four event fields so the event cannot fire again.
					g.gl.UserShip[i].event_type = 0;
					g.gl.UserShip[i].event_time = 0L;
					g.gl.UserShip[i].event_period = 0;
					g.gl.UserShip[i].event_arg0 = 0;

					if (g.game_main_vc != null && i == g.gl.SelectedShipIdx) {
						g.game_main_vc.UpdateShipSimple(i);
					}
				}
			}
			else if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.PROCEEDING) {
				// 해적
				if (g.gl.UserShip[i].event_type == (int)Global.SHIP_EVENT.PIRACY && g.gl.UserShip[i].event_time <= g.gl.CurrentTime) {
					// The event period is over: the ship sails on, and its route and marker are
					// redrawn.
					g.gl.UserShip[i].status = (int)Global.SHIP_STATUS.NAVIGATING;
					g.gl.UserShip[i].event_type = 0;
					g.gl.UserShip[i].event_time = 0L;
					g.gl.UserShip[i].event_period = 0;
					g.gl.UserShip[i].event_arg0 = 0;

					if (g.gm_mgr != null) {
						g.gm_mgr.SetShipNavigation(i);
						g.gm_mgr.SetShipStatus(i);
					}

					if (g.game_main_vc != null) {
						g.game_main_vc.UpdateShipList ();

						if (i == g.gl.SelectedShipIdx) {
							g.game_main_vc.UpdateShipSimple(i);
						}
					}
				}
				// 폭풍
				else if (g.gl.UserShip[i].event_type == (int)Global.SHIP_EVENT.STORM && g.gl.UserShip[i].event_time <= g.gl.CurrentTime) {
					g.gl.UserShip[i].status = (int)Global.SHIP_STATUS.NAVIGATING;
					g.gl.UserShip[i].event_type = 0;
					g.gl.UserShip[i].event_time = 0L;
					g.gl.UserShip[i].event_period = 0;
					g.gl.UserShip[i].event_arg0 = 0;

					if (g.gm_mgr != null) {
						g.gm_mgr.SetShipNavigation(i);
						g.gm_mgr.SetShipStatus(i);
					}

					if (g.game_main_vc != null) {
						g.game_main_vc.UpdateShipList ();

						if (i == g.gl.SelectedShipIdx) {
							g.game_main_vc.UpdateShipSimple(i);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Reopens the event view for any ship left in EVENT status, for example after a reload.
	/// Returns true so OnSceneLoaded keeps the clock paused.
	/// </summary>
	bool CheckShipEventTriggered()
	{
		bool triggered = false;

		for (int i = 0; i < g.gl.User.ship_num; i++) {
			if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.EVENT) {
				triggered = true;

				LoadEventVC(g.gl.UserShip[i].event_type, i);
			}
		}

		return triggered;
	}

	/// <summary>
	/// Runs every 10 ticks. Wear depends on status: anchored ships lose a fixed amount, ships under
	/// way lose by speed level with a penalty for poor maintenance at departure, exploring ships
	/// lose less, and all values are clamped at 0.
	/// </summary>
	void UpdateShipLifetimeAndMaintenance()
	{
		// 항해 시 선박 수명 감소량 (10초 기준)
		int[] lifetime_reduct_on_navigating = new int[] {212, 221, 235, 251, 276, 326};
		// 항해 시 선박 정비도 감소량 (10초 기준)
		int[] manintenance_reduct_on_navigating = new int[] {2100, 2300, 2600, 3000, 4500, 7000};

		// The alarm sound plays only if this pass turns IsNewAlarm from false to true, so many
		// alarms still give one sound.
		bool prev_is_new_alarm = g.gl.IsNewAlarm;

		for (int i = 0; i < g.gl.User.ship_num; i++) {
			// 정박 또는 항해 완료 선박은 수명 감소
			if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ANCHOR ||
			    g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.DONE_NAVIGATE) {
				if (g.gl.UserShip[i].int_lifetime > 0) {
					// Anchored or just-arrived ships lose 200 lifetime per 10 ticks.
					g.gl.UserShip[i].int_lifetime -= 200;
					if (g.gl.UserShip[i].int_lifetime <= 0) {
						g.game_mgr.AddNewAlarm(0L, Global.ALARM_TYPE.SHIP_LIFETIME_OVER, g.gl.CurrentTime, g.gl.UserShip[i].idx, 0, 0);
						LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.SHIP_LIFETIME_OVER, i);
						// A ship whose lifetime runs out while anchored drops out of regular
						// operation and loses its pending ready flags.
						g.gl.UserShip[i].regular_operation = 0;
						g.gl.UserShip[i].every_port_stop = 0;
						g.gl.UserShip[i].navigate_ready = false;
						g.gl.UserShip[i].maintain_ready = false;
					}
				}
			}
			// 항해 중인 선박은 누적거리 + 정비도에 따른 가중치가 적용됨
			else if (g.gl.UserShip[i].IsOnRoute()) {
				// 감소량을 읽고
				if (g.gl.UserShip[i].int_lifetime > 0) {
					// The loss comes from the table indexed by the ship's speed level.
					g.gl.UserShip[i].int_lifetime -= lifetime_reduct_on_navigating[g.gl.UserShip[i].speed];

					// 출항시 정비도가 부족할 경우 운항 수명 감소가 촉진됨.
					if (g.gl.UserShip[i].int_depart_maintenance < 6000000) {
						// Extra loss grows linearly below 6000000 departure maintenance. For
						// example, 4000000 gives (2000000 × 0.01) / 100000 = 0.2, so at speed 0
						// the ship loses 212 + 42 = 254.
						float mul_factor =
							(((float)(6000000 - g.gl.UserShip[i].int_depart_maintenance)) * 0.01f) / 100000.0f;
						g.gl.UserShip[i].int_lifetime -= (int)(lifetime_reduct_on_navigating[g.gl.UserShip[i].speed] * mul_factor);
					}

					if (g.gl.UserShip[i].int_lifetime <= 0) {
						g.game_mgr.AddNewAlarm(0L, Global.ALARM_TYPE.SHIP_LIFETIME_OVER, g.gl.CurrentTime, g.gl.UserShip[i].idx, 0, 0);
						LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.SHIP_LIFETIME_OVER, i);
					}
				}

				// 정비도 감소
				if (g.gl.UserShip[i].int_maintenance > 0) {
					g.gl.UserShip[i].int_maintenance -= manintenance_reduct_on_navigating[g.gl.UserShip[i].speed];
				}

				// 운항 연료 소비
				if (g.gl.UserShip[i].int_fuel_level > 0) {
					// Fuel burn scales with load: the factor is 0.1 + 0.9 × loads / dwt (float
					// division), so an empty ship uses 10% and a full ship 100% of the speed-based
					// rate, all times 0.1.
					g.gl.UserShip[i].int_fuel_level -=
						(int)(g.gl.UserShip[i].int_fuel_consumption * g.gl.ShipUsedFuelBySpeed[g.gl.UserShip[i].speed] * (0.1f + 0.9f * g.gl.UserShip[i].loads / g.gl.UserShip[i].dwt) * 0.1f);
				}
			}
			else if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.EXPLORING ||
			         			g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.EXPLORING_DONE) {
				// 수명 감소
				if (g.gl.UserShip[i].int_lifetime > 0) {
					// Exploring ships lose a flat 91 lifetime per 10 ticks.
					g.gl.UserShip[i].int_lifetime -= 91;
					if (g.gl.UserShip[i].int_lifetime <= 0) {
						g.game_mgr.AddNewAlarm(0L, Global.ALARM_TYPE.SHIP_LIFETIME_OVER, g.gl.CurrentTime, g.gl.UserShip[i].idx, 0, 0);
						LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.SHIP_LIFETIME_OVER, i);
					}
				}
			}

			// 값의 정규화
			if (g.gl.UserShip[i].int_lifetime < 0) {
				// Subtractions can overshoot, so all three values are clamped at 0 to keep them
				// non-negative.
				g.gl.UserShip[i].int_lifetime = 0;
			}

			if (g.gl.UserShip[i].int_maintenance < 0) {
				g.gl.UserShip[i].int_maintenance = 0;
			}

			if (g.gl.UserShip[i].int_fuel_level < 0) {
				g.gl.UserShip[i].int_fuel_level = 0;
			}
		}

		if (!prev_is_new_alarm && g.gl.IsNewAlarm) {
			g.gl.PlayEffect(SFX.NEW_ALARM);
		}
	}

	/// <summary>
	/// Sends CurrentTime only when it differs from the last confirmed server_play_time; the reply
	/// stores it as the new confirmed time.
	/// </summary>
	private void UpdatePlayTime()
	{
		if (g.gl.CurrentTime != server_play_time) {
			var request_data =  string.Format(
				"{0}` {1}` {2}",
				g.gl.CurrentTime,
				g.gl.UserID, g.gl.Passwd);

			RequestToServer("company/update_play_time.php", request_data, true, (int)REQUEST.UPDATE_PLAY_TIME);
		}
	}

	/// <summary>
	/// If play time is unsaved, exit_type 1 and StopTimer(1) send the save, and the reply logs out;
	/// otherwise it logs out at once. The relogin and quit variants below work the same way with
	/// exit_type 2 and 3.
	/// </summary>
	public void UpdatePlayTimeAndExit()
	{
		if (g.gl.CurrentTime != server_play_time) {
			exit_type = 1;
			StopTimer(1);
		}
		else {
			g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.EXIT_BUTTON);
		}
	}

	public void UpdatePlayTimeAndRelogin()
	{
		if (g.gl.CurrentTime != server_play_time) {
			exit_type = 2;
			StopTimer(1);
		}
		else {
			g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.RELOGIN);
		}
	}

	public void UpdatePlayTimeAndQuit()
	{
		if (g.gl.CurrentTime != server_play_time) {
			exit_type = 3;
			StopTimer(1);
		}
		else {
			Application.Quit ();
		}
	}

	/// <summary>
	/// Sent once a month; the clock stays stopped until the UPDATE_COMPANY_DATA reply resumes it.
	/// </summary>
	private void UpdateCompanyData()
	{
		string request_data =  string.Format(
			"{0}` {1}` {2}` {3}",
			Global.GetRequestID(),
			g.gl.CurrentTime,
			g.gl.UserID, g.gl.Passwd);

		RequestToServer("company/update_company_data_2.php", request_data, true, (int)REQUEST.UPDATE_COMPANY_DATA);
	}


	/// <summary>
	/// Settles regular-operation ships (regular_operation 1) locally with no server request. At
	/// arrival it pays out cargo and contract progress and anchors the ship with maintain_ready; at
	/// the end of maintenance it raises maintenance and sets navigate_ready. Both flags are read by
	/// the next ProcessRegularOperationDelay.
	/// </summary>
	private void ProcessRegularOperation()
	{
		bool prev_is_new_alarm = g.gl.IsNewAlarm;

		// 정기 항로 선박 처리
		for (int i = 0; i < g.gl.User.ship_num; i++) {
			if (g.gl.UserShip[i].regular_operation == 1) {
				// 항해 완료했다면 화물 적하 시키고 운송 수입을 계산한다.
				if (g.gl.UserShip[i].IsOnRoute()) {
					// 도착
					if (g.gl.UserShip[i].arrival_time != 0L && g.gl.UserShip[i].arrival_time <= g.gl.CurrentTime) {
						int strike_news_idx = -1;

						// 항구 파업
						if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.NAVIGATING) {
							// The strike handling matches the manual-ship path, but an empty ship
							// only sets ship_status_change instead of refreshing views directly.
							strike_news_idx = g.game_mgr.CheckPortStrike(g.gl.UserShip[i].port[1]);
						}

						// 항구 파업 발생하여 파업 일수만큼 도착 날짜를 지연시킴
						if (strike_news_idx >= 0) {
							g.gl.UserShip[i].status = (int)Global.SHIP_STATUS.PROCEEDING;
							g.gl.UserShip[i].arrival_time = DateFunc.addSecToDate(g.gl.UserShip[i].arrival_time, (int)g.gl.News[strike_news_idx].arg[3]);
							g.gl.UserShip[i].event_type = (int)Global.SHIP_EVENT.STRIKE;
							g.gl.UserShip[i].event_time = g.gl.UserShip[i].arrival_time;
							g.gl.UserShip[i].event_period = (int)g.gl.News[strike_news_idx].arg[3];
							g.gl.UserShip[i].event_arg0 = (int)g.gl.News[strike_news_idx].arg[2];

							if (g.gl.UserShip[i].loads > 0) {
								StopTimer(0);
								LoadEventVC(g.gl.UserShip[i].event_type, i);
							}
							else {
								ship_status_change = true;

								if (g.gm_mgr != null) {
								    g.gm_mgr.SetShipStatus(i);
								}
							}
						}
						// 항해 완료했다면 화물 적하 시키고 운송 수입을 계산한다.
						else {
							// 수입 계산
							int user_sales = 0;
							// Kept because loads is cleared below but still needed for the strike
							// fee and volume statistics.
							int prev_loads = g.gl.UserShip[i].loads;

							// Shipment
							if (g.gl.UserShip[i].loads > 0) {
								// shipments[0] and profit[0] hold the current month; the monthly
								// server reply shifts them down.
								g.gl.UserShip[i].shipments[0] += g.gl.UserShip[i].loads;

								// Toll fare
								user_sales += g.gl.UserShip[i].regular_fare;

								// Contract Progress
								for (int j = 0; j < g.gl.UserShip[i].contract_num; j++) {
									// Contract slots are scanned in order and the scan stops at
									// the first slot that is empty or not a long contract.
									if (g.gl.UserShip[i].contract_item[j] > 0 && g.gl.UserShip[i].contract_type[j] == (int)Global.CONTRACT_TYPE.LONG) {
										for (int k = 0; k < g.gl.UserLongContractNum; k++) {
											if (g.gl.UserLongContract[k].idx == g.gl.UserShip[i].contract_id[j]) {
												if (g.gl.UserLongContract[k].status == (int)Global.LT_STATUS.EXECUTING) {
													// Delivered weight is credited to the matching
													// executing contract. Reaching weight_year sends a
													// year-end alarm if more periods remain, or
													// completes the contract on its final period.
													g.gl.UserLongContract[k].complete_weight += g.gl.UserShip[i].contract_weight[j];

													// 이행 완료
													if (g.gl.UserLongContract[k].complete_weight >= g.gl.UserLongContract[k].weight_year) {
														// 차년도가 남음
														if (g.gl.UserLongContract[k].current_period < g.gl.UserLongContract[k].period) {
															// 알림
															if (g.gl.LongContractCompleteAlarm) {
																LoadLongTermContractAlarmVC(
																	LongTermContractAlarmVC.Type.YEAR_END,  	// LongTermContractAlarmVCType
																	k);                                  // Contract Info Index
															}
														}
														// 더 남은 차년도 없음
														else {
															g.gl.UserLongContract[k].status = (int)Global.LT_STATUS.COMPLETED;
															// 알림
															if (g.gl.LongContractCompleteAlarm) {
																LoadLongTermContractAlarmVC(
																	LongTermContractAlarmVC.Type.END,  		// LongTermContractAlarmVCType
																	k);                                 	// Contract Info Index
															}

															if (g.game_main_vc != null) {
																g.game_main_vc.UpdateBiddingAndLongContractNum();
															}
														}
													}
												}

												break;
											}
										}
									}
									else {
										break;
									}
								}
							}

							// Docking Fee
							int dock_fee = (int)(
								g.gl.ShipInfo[g.gl.UserShip[i].model].daily_cost *
								DateFunc.getDayInterval(g.gl.UserShip[i].depart_time, g.gl.UserShip[i].arrival_time));

							// 항구 파업 발생
							if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.PROCEEDING &&
							    g.gl.UserShip[i].event_type == (int) Global.SHIP_EVENT.STRIKE) {
								// A strike adds 10% of loads × event_arg0; for example, 1000 tons
								// with event_arg0 5 adds 500.
								dock_fee += (int)(prev_loads * g.gl.UserShip[i].event_arg0 * 0.1f);
							}

							// Port Entry Fee
							int entry_fee = g.gl.ShipInfo[g.gl.UserShip[i].model].entry_fee;

							// Ship Asset Loss
							int asset_loss = (int) ((g.gl.UserShip[i].int_depart_lifetime - g.gl.UserShip[i].int_lifetime) / 100000f * g.gl.ShipInfo[g.gl.UserShip[i].model].price / 103f);

							// Fuel Cost
							int fuel_cost = (int)(((g.gl.UserShip[i].int_depart_fuel_level - g.gl.UserShip[i].int_fuel_level) / 100000f) * g.gl.UserShip[i].avg_fuel_cost);

							// Only this profit changes company cash and value. Fuel was already
							// paid at refuelling, and asset_loss and fuel_cost only reduce the
							// ship's own profit statistics.
							int profit = user_sales - dock_fee - entry_fee;

							// 적하 후 초기화
							g.gl.UserShip[i].loads = 0;
							g.gl.UserShip[i].regular_fare = 0;
							g.gl.UserShip[i].contract_num = 0;
							// All 6 contract slots are cleared after unloading so the next
							// departure starts empty.
							for (int j = 0; j < 6; j++) {
								g.gl.UserShip[i].contract_id[j] = 0;
								g.gl.UserShip[i].contract_type[j] = 0;
								g.gl.UserShip[i].contract_item[j] = 0;
								g.gl.UserShip[i].contract_weight[j] = 0;
								g.gl.UserShip[i].contract_fare[j] = 0;
							}

							// 선박 수명 고갈
							if (g.gl.UserShip[i].int_lifetime <= 0) {
								// An exhausted ship leaves regular operation; with maintain_ready
								// unset, ProcessRegularOperationDelay does not restart it.
								g.gl.UserShip[i].status = (int)Global.SHIP_STATUS.ANCHOR;
								g.gl.UserShip[i].regular_operation = 0;
								g.gl.UserShip[i].every_port_stop = 0;
								g.gl.UserShip[i].maintain_ready = false;
								g.gl.UserShip[i].navigate_ready = false;
								ship_status_change = true;
							}
							// 다음 항구에서 정지
							else if (g.gl.UserShip[i].next_port_stop_time > 0L ||
							         g.gl.UserShip[i].every_port_stop == 1) {
								// A requested stop (one-off or at every port) lists the ship as
								// RegularDone and stops the clock with a save.
								g.gl.UserShip[i].status = (int)Global.SHIP_STATUS.ANCHOR;
								g.gl.UserShip[i].maintain_ready = true;

								ShowShipAction(g.gl.UserShip[i].idx, ShipActionListUnit.ShipActionType.RegularDone);
								StopTimer(1);
								ship_status_change = true;
							}
							else {
								// The normal case: anchor and let the next tick's
								// ProcessRegularOperationDelay decide on maintenance and
								// departure.
								g.gl.UserShip[i].status = (int)Global.SHIP_STATUS.ANCHOR;
								g.gl.UserShip[i].maintain_ready = true;
							}

							// The ship's monthly profit includes the asset and fuel costs that the
							// company cash above leaves out.
							g.gl.UserShip[i].profit[0] += profit - asset_loss - fuel_cost;
							g.gl.UserShip[i].next_port_stop_time = 0L;

							g.gl.UserShip[i].event_type = 0;
							g.gl.UserShip[i].event_time = 0L;
							g.gl.UserShip[i].event_period = 0;
							g.gl.UserShip[i].event_arg0 = 0;

							// port[0] and port[1] are the leg just sailed, so the distance
							// statistics use that leg.
							int distance = (int)(g.gl.RouteDistance[g.gl.UserShip[i].port[0], g.gl.UserShip[i].port[1]]);

							// Stat - Total volume, Total distance
							g.gl.UserShip[i].total_volume += prev_loads;
							g.gl.UserShip[i].total_distance += distance;
							g.gl.User.total_volume += prev_loads;
							g.gl.User.total_distance += distance;


							// 회사 가치 동기화
							g.gl.User.company_cash += profit;
							// Company value moves with cash by the same voyage profit.
							g.gl.User.company_value += profit;

							if (i == g.gl.SelectedShipIdx && g.gm_mgr != null) {
								g.gm_mgr.ShowShipSelectionUI(true, i);
							}

							if (g.gm_mgr != null) {
								g.gm_mgr.SetShipStatus(i);
							}

							if (user_sales > 0) {
								if (g.long_term_contract_list_vc != null) {
									g.long_term_contract_list_vc.UpdateScrollView();
								}

								if (g.long_term_contract_detail_vc != null) {
									g.long_term_contract_detail_vc.updateView();
								}
							}
						}
					}
				}
				// 정비 완료
				else if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE &&
				         g.gl.UserShip[i].maintenance_end_time != 0L &&
				         g.gl.UserShip[i].maintenance_end_time <= g.gl.CurrentTime) {

					// 정비도가 80만 이상에서 정비를 할 경우 만점에서 시작
					int limit_mainten;
					// At lifetime 8000000 or more maintenance is restored to the full 10000000.
					// Below that the cap drops by a quarter of the gap; for example, lifetime
					// 6000000 gives 10000000 − 500000 = 9500000.
					if (g.gl.UserShip[i].int_lifetime >= 8000000) {
						limit_mainten = 10000000;
					}
					else {
						// 정비도가 80만 미만에서 정비를 할 경우 남은 수명의 1/4 을 보충해줌
						limit_mainten = 10000000 - (int)((8000000 - g.gl.UserShip[i].int_lifetime) * 0.25f);
					}

					// Maintenance is only ever raised, never lowered to the cap.
					if (g.gl.UserShip[i].int_maintenance < limit_mainten) {
						g.gl.UserShip[i].int_maintenance = limit_mainten;
					}

					g.gl.UserShip[i].maintenance_end_time = 0L;
					g.gl.UserShip[i].status = (int)Global.SHIP_STATUS.ANCHOR;
					// navigate_ready lets the next ProcessRegularOperationDelay plan this ship's
					// departure.
					g.gl.UserShip[i].navigate_ready = true;
				}
			}
		}

		if (!prev_is_new_alarm && g.gl.IsNewAlarm) {
			g.gl.PlayEffect(SFX.NEW_ALARM);
		}
	}

	/// <summary>
	/// Handles anchored regular-operation ships before each tick advances: starts maintenance when
	/// maintain_ready and below the cap, then loads contract cargo, refuels and departs when ready.
	/// Every ship's ready flags are cleared at the end, so each flag acts for one pass only.
	/// </summary>
	private void ProcessRegularOperationDelay()
	{
		for (int i = 0; i < g.gl.User.ship_num; i++) {
			// Only regular ships at anchor are handled; the flags are still cleared for every ship
			// at the bottom of the loop.
			if (g.gl.UserShip[i].regular_operation == 1 && g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ANCHOR) {

				// maintain_ready is set only by ProcessRegularOperation on arrival.
				if (g.gl.UserShip[i].maintain_ready) {
					// 정비도가 80만 이상이면 정비 안해도 됨
					int limit_mainten;
					// Uses the same cap as maintenance completion, with integer /4 here in place
					// of × 0.25f.
					if (g.gl.UserShip[i].int_lifetime >= 8000000) {
						limit_mainten = 10000000;
					}
					else {
						// 남은 수명의 1/4 까지 불필요한 정비가 필요없음.
						limit_mainten = 10000000 - ((8000000 - g.gl.UserShip[i].int_lifetime) / 4);
					}

					// Already at or above the cap, the ship skips maintenance and goes straight to
					// departure planning.
					if (g.gl.UserShip[i].int_maintenance >= limit_mainten) {
						g.gl.UserShip[i].maintain_ready = false;
						g.gl.UserShip[i].navigate_ready = true;
					}
					else {
						// 계류 -> 정비중
						g.gl.UserShip[i].status = (int) Global.SHIP_STATUS.UNDER_MAINTENANCE;

						// 정비 비용 계산
						float tmp_factor = 1.0f;
						// The tech level is the hundreds digit of upgrade. Level 1 adds 0.2 or
						// 0.15 to the cost factor depending on ChannelVersion.
						int user_tech_level = (g.gl.UserShip[i].upgrade / 100) % 10;
						if (user_tech_level == 1) {
							if (g.gl.ChannelVersion == 0) {
								tmp_factor += 0.2f;
							}
							else {
								tmp_factor += 0.15f;
							}
						}
						
						// A workshop at the current port (port[1]) takes 0.5 off the cost factor.
						if (g.gl.UserPort[g.gl.UserShip[i].port[1]].workshop > 0) {
							tmp_factor -= 0.5f;
						}

						// Cost is price × (gap / 100000) × 0.0002 × factor, and duration is gap ×
						// 30 / 100000 ticks. For example, price 1000000 with gap 2000000 costs
						// 4000 at factor 1 and takes 600 ticks, six days.
						int maintenance_cost = (int)(g.gl.ShipInfo[g.gl.UserShip[i].model].price *
							((limit_mainten - g.gl.UserShip[i].int_maintenance)/100000f) * 0.0002f * tmp_factor);

						// 정비 소요 시간
						int consume_time = ((limit_mainten - g.gl.UserShip[i].int_maintenance) * 30 / 100000);

						// 선박 비용 반영, 정비 기준값 설정
						g.gl.UserShip[i].int_depart_maintenance = g.gl.UserShip[i].int_maintenance;

						// 출발 날짜 기록
						g.gl.UserShip[i].depart_time = g.gl.CurrentTime;
						// ProcessRegularOperation's maintenance branch finishes the job once this
						// time passes.
						g.gl.UserShip[i].maintenance_end_time = DateFunc.addSecToDate(g.gl.CurrentTime, consume_time);
						// Maintenance is paid at once from cash and company value and charged to
						// the ship's monthly profit.
						g.gl.UserShip[i].profit[0] -= maintenance_cost;
						// 손익계산업데이트
						// 회사 가치 동기화
						g.gl.User.company_cash -= maintenance_cost;
						g.gl.User.company_value -= maintenance_cost;

						ship_status_change = true;
					}
				}

				// 새로운 장기 계약 또는 계류 선박이 새로 추가될 경우
				if (g.gl.UserShip[i].navigate_ready || is_long_contract_updated) {
					// Runs on navigate_ready or on a global contract update. A ship that stays
					// anchored with nothing to carry is only tried again when
					// is_long_contract_updated is next set.
					if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ANCHOR &&
						g.gl.UserShip[i].int_lifetime > 0) {
						// 가져올 화물
						bool is_permanent_port = true;
						// 해당 화물을 이미 공급하고 있는 지
						bool is_supply_item = false;

						// 항로 2항구 계산
						int from_port_idx = -1;
						// port[1] is where the ship lies; port[2..5] is its rotation, with port[4]
						// and port[5] below 0 when unused. The next stop follows 2→3→4→5→2,
						// skipping unused slots, and a ship outside its rotation heads for
						// port[2].
						int to_port_idx = -1;
						// from_port_idx and third_port_idx are the legs after to_port_idx, used to
						// check for later cargo. On a two-port route from_port_idx is the current
						// port, since the next leg comes back here.
						int third_port_idx = -1;

						// 현재 항구 설정
						int current_port_idx = g.gl.UserShip[i].port[1];

						// 시계방향
						if (current_port_idx == g.gl.UserShip[i].port[2]) {
							to_port_idx = g.gl.UserShip[i].port[3];
						}
						// 시계방향 + 6항구 루트
						else if (current_port_idx == g.gl.UserShip[i].port[3]) {
							if (g.gl.UserShip[i].port[4] >= 0) {
								to_port_idx = g.gl.UserShip[i].port[4];
							}
							else {
								to_port_idx = g.gl.UserShip[i].port[2];
							}
						}
						else if (current_port_idx == g.gl.UserShip[i].port[4]) {
							if (g.gl.UserShip[i].port[5] >= 0) {
								to_port_idx = g.gl.UserShip[i].port[5];
							}
							else {
								to_port_idx = g.gl.UserShip[i].port[2];
							}
						}
						else if (current_port_idx == g.gl.UserShip[i].port[5]) {
							to_port_idx = g.gl.UserShip[i].port[2];
						}
						else {
							// Being outside the rotation makes the ship sail to port[2] even with
							// no cargo.
							is_permanent_port = false;
							to_port_idx = g.gl.UserShip[i].port[2];
						}

						// 6항구 시 다음 루트 설정
						if (g.gl.UserShip[i].port[4] >= 0) {
							// 시계방향
							if (to_port_idx == g.gl.UserShip[i].port[2]) {
								from_port_idx = g.gl.UserShip[i].port[3];
								third_port_idx = g.gl.UserShip[i].port[4];
							}
							else if (to_port_idx == g.gl.UserShip[i].port[3]) {
								from_port_idx = g.gl.UserShip[i].port[4];

								if (g.gl.UserShip[i].port[5] >= 0) {
									third_port_idx = g.gl.UserShip[i].port[5];
								}
								else {
									third_port_idx = g.gl.UserShip[i].port[2];
								}
							}
							else if (to_port_idx == g.gl.UserShip[i].port[4]) {
								if (g.gl.UserShip[i].port[5] >= 0) {
									from_port_idx = g.gl.UserShip[i].port[5];
									third_port_idx = g.gl.UserShip[i].port[2];
								}
								else {
									from_port_idx = g.gl.UserShip[i].port[2];
									third_port_idx = g.gl.UserShip[i].port[3];
								}
							}
							else {
								from_port_idx = g.gl.UserShip[i].port[2];
								third_port_idx = g.gl.UserShip[i].port[3];
							}
						}
						// 시계 반대방향
						else if (is_permanent_port) {
							// Two-port example: ports A and B, lying at A, so to is B and from is
							// A, the B→A return leg.
							from_port_idx = current_port_idx;
						}

						// 초기화
						g.gl.UserShip[i].loads = 0;
						// loads, contract count and fare are reset before up to four contract
						// slots are filled.
						g.gl.UserShip[i].contract_num = 0;
						g.gl.UserShip[i].regular_fare = 0;

						for (int k = 0; k < 4; k++) {
							// 장기 계약 중 동일출발, 도착항 계약을 찾아 보자
							int contract_index = -1;
							// Among matching long contracts the one with the fewest days left to
							// its year deadline wins, so the most urgent one is served first.
							int contract_remain_day = int.MaxValue;
							for (int j = 0; j < g.gl.UserLongContractNum; j++) {
								// 계약 잔여 용량
								int contract_remain = g.gl.UserLongContract[j].weight_year - g.gl.UserLongContract[j].shipment_weight;
								// 특대로 특수 화물 중 선박에 해당 성상 업그레이드가 없으면 다음 계약으로
								bool is_upgraded = true;
								// Radiation and refrigeration cargo need the matching ship
								// upgrade; otherwise the contract is skipped.
								if (Function.IsBlockingRadiationItem(g.gl.UserLongContract[j].item) &&
								    !g.gl.UserShip[i].IsBlockingRadiationUpgraded()) {
									is_upgraded = false;
								}
								if (Function.IsRefrigerationItem(g.gl.UserLongContract[j].item) && !g.gl.UserShip[i].IsRefrigerationUpgraded()) {
									is_upgraded = false;
								}

								// (유효 계약 수주 대기 중 또는 운송 중 계약) && (출발, 도착항 일치) && (선박이 공급 가능한 화물) && (계약 미이행 화물이 남아있음(여유가 있다)) && (계약이 보류됐는 지)
								if (g.gl.UserLongContract[j].status <= (int)Global.LT_STATUS.EXECUTING &&
								    g.gl.UserLongContract[j].port_from == current_port_idx &&
								    g.gl.UserLongContract[j].port_to == to_port_idx &&
								    Function.IsValidShipment(g.gl.UserShip[i].model, g.gl.UserLongContract[j].item) &&
								    contract_remain > 0 && g.gl.UserLongContract[j].hold == 0 &&
								    is_upgraded) {
									// A contract already put in an earlier slot on this departure
									// is not picked again.
									bool ignore = false;

									for (int m = 0; m < k; m++) {
										if (g.gl.UserShip[i].contract_id[m] == g.gl.UserLongContract[j].idx) {
											ignore = true;
											break;
										}
									}

									if (!ignore) {
										long base_date;
										int added_years;

										// 수주 대기 - 체결일 이후 1년을 채워야 한다.
										int add_day = 0;
										if (g.gl.UserLongContract[j].status == (int)Global.LT_STATUS.WAITING_EXECUTION) {
											base_date = g.gl.UserLongContract[j].contract_time;
											// A waiting contract's deadline is one year from
											// signing, plus 366 bonus days, so executing contracts
											// rank ahead of ones not yet started.
											added_years = 1;

											// 수주에 대한 대기는 향후 1년을 지키기 위한 것이므로
											// 전체계약중 가장 시간여유가 많은 것을 선택하기 위해
											// 유휴시간에 1년의 날짜를 가산해준다.
											add_day += 366;
										}
										// 수주 완료 - 차년 계약 기산일로 부터 1년을 채워야 한다.
										else {
											base_date = g.gl.UserLongContract[j].start_time;
											added_years = g.gl.UserLongContract[j].current_period;
										}

										// An executing contract's deadline is start_time plus
										// current_period years; contracts already past their
										// deadline are left out.
										long target_date = DateFunc.addYearToDate(base_date, added_years);
										// 아직 기간이 소진되지 않은 계약 중 잔여기간이 최소인 계약
										if (g.gl.CurrentTime < target_date) {
											add_day += (int)DateFunc.getDayInterval(g.gl.CurrentTime, target_date);

											if (add_day < contract_remain_day) {
												contract_remain_day = add_day;
												contract_index = j;
											}
										}
									}
								}
							}

							// 제휴조선업 체크
							int alcontract_index1 = -1;
							// Alliance contracts are only tried when no long contract matched this
							// slot; the first match is taken, with its hold read from the
							// UserAllianceContract entry at the same index.
							if (g.gl.User.alliance_id > 0 && contract_index == -1) {
								for (int j = 0; j < g.gl.AllianceContractNum; j++) {
									// 특대로 특수 화물 중 선박에 해당 성상 업그레이드가 없으면 다음 계약으로
									bool is_upgraded = true;
									if (Function.IsRefrigerationItem(g.gl.AllianceContract[j].item) && !g.gl.UserShip[i].IsRefrigerationUpgraded()) {
										is_upgraded = false;
									}

									// Only completed (agreed) alliance contracts still before
									// their server end time, on this leg, with weight still to
									// ship, qualify.
									if (g.gl.AllianceContract[j].status == (int)Global.LT_STATUS.COMPLETED &&
										g.gl.AllianceContract[j].end_time > g.gl.CurrentServerTime &&
										g.gl.AllianceContract[j].port_from == current_port_idx &&
										g.gl.AllianceContract[j].port_to == to_port_idx &&
										Function.IsValidShipment(g.gl.UserShip[i].model, g.gl.AllianceContract[j].item) &&
										g.gl.AllianceContract[j].complete_weight < g.gl.AllianceContract[j].weight && g.gl.UserAllianceContract[j].hold == 0 &&
									    is_upgraded) {
										alcontract_index1 = j;
										break;
									}
								}
							}

							// Add Contract
							if (contract_index >= 0) {
								// 수주일로부터 1년 이내에 이행할 경우에는 상태를 [이행 중]으로 변경
								if (g.gl.UserLongContract[contract_index].status == (int)Global.LT_STATUS.WAITING_EXECUTION) {
									// The first cargo taken for a waiting contract starts year 1
									// at the start of today (CurrentTime minus its tick digits).
									g.gl.UserLongContract[contract_index].status = (int)Global.LT_STATUS.EXECUTING;
									g.gl.UserLongContract[contract_index].current_period = 1;
									g.gl.UserLongContract[contract_index].start_time = g.gl.CurrentTime - g.gl.CurrentTime % 100;

									// 알림
									if (g.gl.LongContractStartAlarm) {
										LoadLongTermContractAlarmVC(
											LongTermContractAlarmVC.Type.YEAR_START,  	// LongTermContractAlarmVCType
											contract_index);                         	 	// Contract Info Index
									}
								}

								// 이행해야 할 화물
								int remain_shipment = g.gl.UserLongContract[contract_index].weight_year - g.gl.UserLongContract[contract_index].shipment_weight;
								int add_shipment = 0;
								// The load is the smaller of the contract's unshipped remainder
								// and the ship's free capacity dwt − loads.
								if (remain_shipment > g.gl.UserShip[i].dwt - g.gl.UserShip[i].loads) {
									add_shipment = g.gl.UserShip[i].dwt - g.gl.UserShip[i].loads;
								}
								else {
									add_shipment = remain_shipment;
								}

								g.gl.UserShip[i].contract_id[k] = g.gl.UserLongContract[contract_index].idx;
								g.gl.UserShip[i].contract_type[k] = (int)Global.CONTRACT_TYPE.LONG;
								g.gl.UserShip[i].contract_item[k] = g.gl.UserLongContract[contract_index].item;
								g.gl.UserShip[i].contract_weight[k] = add_shipment;

								// Fare is prorated by weight; for example, fare_year 120000 over
								// weight_year 12000 pays 30000 for 3000 tons. The contract's
								// shipment_weight then grows by the loaded amount so other ships
								// see less remaining.
								g.gl.UserShip[i].contract_fare[k] = (int)(((float)g.gl.UserLongContract[contract_index].fare_year/(float)g.gl.UserLongContract[contract_index].weight_year) * add_shipment);

								g.gl.UserShip[i].loads += add_shipment;
								g.gl.UserShip[i].contract_num++;
								g.gl.UserShip[i].regular_fare += g.gl.UserShip[i].contract_fare[k];

								// 장기 계약 수송 중량 동기화
								g.gl.UserLongContract[contract_index].shipment_weight += add_shipment;
							}
							else if (alcontract_index1 >= 0) {
								// 이행해야 할 화물
								int remain_shipment = g.gl.AllianceContract[alcontract_index1].weight - g.gl.AllianceContract[alcontract_index1].complete_weight;

								// 수송 가능량
								int add_shipment = 0;
								if (remain_shipment > g.gl.UserShip[i].dwt - g.gl.UserShip[i].loads) {
									add_shipment = g.gl.UserShip[i].dwt - g.gl.UserShip[i].loads;
								}
								else {
									add_shipment = remain_shipment;
								}

								g.gl.UserShip[i].contract_id[k] = g.gl.AllianceContract[alcontract_index1].idx;
								g.gl.UserShip[i].contract_type[k] = (int)Global.CONTRACT_TYPE.ALLIANCE_OWNER;
								g.gl.UserShip[i].contract_item[k] = g.gl.AllianceContract[alcontract_index1].item;
								g.gl.UserShip[i].contract_weight[k] = add_shipment;
								g.gl.UserShip[i].contract_fare[k] = (int)(((float)g.gl.AllianceContract[alcontract_index1].fare/(float)g.gl.AllianceContract[alcontract_index1].weight) * add_shipment);
								g.gl.UserShip[i].loads += add_shipment;
								g.gl.UserShip[i].contract_num++;
								g.gl.UserShip[i].regular_fare += g.gl.UserShip[i].contract_fare[k];

								// Alliance progress counts weight as complete when it is loaded,
								// in both the shared and the user copy.
								g.gl.AllianceContract[alcontract_index1].complete_weight += add_shipment;
								g.gl.UserAllianceContract[alcontract_index1].complete_weight += add_shipment;
							}
							else {
								// No candidate for this slot means none for later slots either, so
								// loading stops.
								break;
							}

							// 다음 계약은 화물칸을 초과할 경우
							if (g.gl.UserShip[i].loads >= g.gl.UserShip[i].dwt ||
							    g.gl.UserShip[i].contract_num >= 4) {
								// Loading stops once the hold is full or four contracts are
								// aboard.
								break;
							}
						}

						// 실을 화물이 없으면 다음 항로의 화물 공급 여부 확인
						if (is_permanent_port && g.gl.UserShip[i].contract_num <= 0) {
							// A rotation ship with nothing to load still departs if a later leg of
							// its route has cargo, so it moves into position instead of idling.
							for (int j = 0; j < g.gl.UserLongContractNum; j++) {
								// 계약 잔여 용량
								int contract_remain = g.gl.UserLongContract[j].weight_year - g.gl.UserLongContract[j].shipment_weight;
								// 특대로 특수 화물 중 선박에 해당 성상 업그레이드가 없으면 다음 계약으로
								bool is_upgraded = true;
								if (Function.IsBlockingRadiationItem(g.gl.UserLongContract[j].item) &&
								    !g.gl.UserShip[i].IsBlockingRadiationUpgraded()) {
									is_upgraded = false;
								}
								if (Function.IsRefrigerationItem(g.gl.UserLongContract[j].item) && !g.gl.UserShip[i].IsRefrigerationUpgraded()) {
									is_upgraded = false;
								}

								// (유효 계약 수주 대기 중 또는 운송 중 계약) && (선박이 공급 가능한 화물) && (계약 미이행 화물이 남아있음(여유가 있다)) && (계약이 보류됐는 지)
								if (g.gl.UserLongContract[j].status <= (int)Global.LT_STATUS.EXECUTING &&
								    Function.IsValidShipment(g.gl.UserShip[i].model, g.gl.UserLongContract[j].item) &&
								    contract_remain > 0 && g.gl.UserLongContract[j].hold == 0 &&
								    is_upgraded) {
									// 다음 항로
									if (g.gl.UserLongContract[j].port_from == to_port_idx &&
									    g.gl.UserLongContract[j].port_to == from_port_idx) {
										is_supply_item = true;
										break;
									}
									// 6항구 그 다음 항로
									else if (g.gl.UserShip[i].port[4] >= 0 &&
									    g.gl.UserLongContract[j].port_from == from_port_idx &&
									    g.gl.UserLongContract[j].port_to == third_port_idx) {
										is_supply_item = true;
										break;
									}
									// 6항구 현재 항구로 돌아오는 항로
									else if (g.gl.UserShip[i].port[5] >= 0 &&
									    g.gl.UserLongContract[j].port_from == third_port_idx &&
									    g.gl.UserLongContract[j].port_to == current_port_idx) {
										is_supply_item = true;
										break;
									}
								}
							}

							// Alliance contracts are checked for later legs only when no long
							// contract supplies one.
							if (!is_supply_item && g.gl.User.alliance_id > 0) {
								for (int j = 0; j < g.gl.AllianceContractNum; j++) {
									// 특대로 특수 화물 중 선박에 해당 성상 업그레이드가 없으면 다음 계약으로
									bool is_upgraded = true;
									if (Function.IsRefrigerationItem(g.gl.AllianceContract[j].item) && !g.gl.UserShip[i].IsRefrigerationUpgraded()) {
										is_upgraded = false;
									}

									if (g.gl.AllianceContract[j].status == (int)Global.LT_STATUS.COMPLETED &&
										g.gl.AllianceContract[j].end_time > g.gl.CurrentServerTime &&
										Function.IsValidShipment(g.gl.UserShip[i].model, g.gl.AllianceContract[j].item) &&
										g.gl.AllianceContract[j].complete_weight < g.gl.AllianceContract[j].weight && g.gl.UserAllianceContract[j].hold == 0 &&
									    is_upgraded)
									{
										// 다음 항로
										if (g.gl.AllianceContract[j].port_from == to_port_idx &&
											g.gl.AllianceContract[j].port_to == from_port_idx) {
											is_supply_item = true;
											break;
										}
										// 6항구 그 다음 항로
										else if (g.gl.UserShip[i].port[4] >= 0 &&
											g.gl.AllianceContract[j].port_from == from_port_idx &&
											g.gl.AllianceContract[j].port_to == third_port_idx) {
											is_supply_item = true;
											break;
										}
										// 6항구 현재 항구로 돌아오는 항로
										else if (g.gl.UserShip[i].port[5] >= 0 &&
											g.gl.AllianceContract[j].port_from == third_port_idx &&
											g.gl.AllianceContract[j].port_to == current_port_idx) {
											is_supply_item = true;
											break;
										}
									}
								}
							}
						}

						// Departs if outside the rotation, loaded, or cargo waits on a later leg;
						// otherwise the ship stays anchored and its flags are cleared below.
						if (!is_permanent_port || g.gl.UserShip[i].contract_num > 0 || is_supply_item) {
							// 기항지에서 연료가 보충되어 뜬다. (보충 비용은 실제 연료만큼 넣어줌)

							// 용량 확인
							long load_fuel_level = g.gl.ShipInfo[g.gl.UserShip[i].model].int_fuel_tank - g.gl.UserShip[i].int_fuel_level;

							// 계류 중이었던 항구 확인
							// 보충 비용 계산
							float fuel_discount = 1.0f;
							// 항구 연료 탱크 시설 보유
							if (g.gl.UserPort[current_port_idx].fuel_tank > 0) {
								// A port fuel tank gives a 10% discount; the alliance level
								// discount, in percent, is taken off as well.
								fuel_discount = 0.9f;
							}

							// 제휴조선업 할인
							if (g.gl.User.alliance_level > 0) {
								fuel_discount -= g.gl.AllianceLevelInfo[g.gl.User.alliance_level].fuel_price_discount * 0.01f;
							}

							// Refuelling to a full tank costs missing units / 100000 × the port's
							// current fuel price × discount.
							int fuel_cost = Mathf.RoundToInt(load_fuel_level / 100000f * g.gl.PortInfo[current_port_idx].fuel_price[0] * fuel_discount);

							// 평균 연료 단가 계산
							float avg_fuel = (g.gl.UserShip[i].int_fuel_level * g.gl.UserShip[i].avg_fuel_cost + fuel_cost * 100000) / g.gl.ShipInfo[g.gl.UserShip[i].model].int_fuel_tank;

							// 연료 보충 후 항차 시작
							g.gl.UserShip[i].avg_fuel_cost = avg_fuel;
							// avg_fuel_cost becomes a weighted average of old and new fuel.
							// Example: tank 1000000 holding 400000 at 50, refill cost 360 →
							// (400000×50 + 360×100000) / 1000000 = 56.
							g.gl.UserShip[i].int_fuel_level = g.gl.ShipInfo[g.gl.UserShip[i].model].int_fuel_tank;
							g.gl.UserShip[i].int_depart_fuel_level = g.gl.UserShip[i].int_fuel_level;

							// 도킹 비용
							float stopover_day = 0;
							// Docking is charged per day between last arrival and now, and only
							// when a past arrival time exists.
							if (g.gl.UserShip[i].arrival_time > 0L && g.gl.UserShip[i].arrival_time < g.gl.CurrentTime) {
								stopover_day = DateFunc.getDayInterval(g.gl.UserShip[i].arrival_time, g.gl.CurrentTime);
							}
							int docking_fee = (int)(stopover_day * g.gl.ShipInfo[g.gl.UserShip[i].model].docking_fee);

							// 출항 항구, 도착 항구 설정
							g.gl.UserShip[i].port[0] = current_port_idx;
							// The new leg is current → to_port_idx; port[0] and port[1] always
							// describe the current leg.
							g.gl.UserShip[i].port[1] = to_port_idx;

							// 연료비, 도킹 비용 공제
							g.gl.User.company_cash -= fuel_cost + docking_fee;
							// Fuel and docking come straight out of cash and company value at
							// departure.
							g.gl.User.company_value -= fuel_cost + docking_fee;

							// 항로중
							g.gl.UserShip[i].status = (int)Global.SHIP_STATUS.NAVIGATING;
							// 출발 날짜 기록
							g.gl.UserShip[i].depart_time = g.gl.CurrentTime;
							// 출발 전 수명 및 정비도 기준값 설정
							g.gl.UserShip[i].int_depart_lifetime = g.gl.UserShip[i].int_lifetime;
							// Departure snapshots: the voyage's asset loss and the lifetime
							// penalty are measured against these.
							g.gl.UserShip[i].int_depart_maintenance = g.gl.UserShip[i].int_maintenance;

							// 도착 시간 계산
							int travel_sec = (int)g.gl.RouteDistance[current_port_idx, to_port_idx] * 10000 / (g.gl.UserShip[i].regular_speed * g.gl.ShipSpeedLevel_Int[g.gl.UserShip[i].speed] * 24);
							// travel_sec = distance × 10000 / (regular_speed × speed level × 24)
							// in integer math; for example, 4800 with regular_speed 20 and level
							// value 100 gives 1000 ticks, ten days.
							g.gl.UserShip[i].arrival_time = DateFunc.addSecToDate(g.gl.CurrentTime, travel_sec);

							// 이벤트 발생 여부
							bool is_event_made = g.game_mgr.MakeShipEvent(i, current_port_idx, to_port_idx, travel_sec * 0.01f);

							if (is_event_made) {
								// The server gets the time of the tick about to be reached,
								// because this runs before Timer advances CurrentTime.
								long current_time =  AddOneSecond(g.gl.CurrentTime);

								// 통신 후 서버에서 확인
								string request_data =  string.Format(
									"{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}` {8}",
									Global.GetRequestID(),
									g.gl.UserShip[i].idx, g.gl.UserShip[i].tmp_event_type, g.gl.UserShip[i].tmp_event_time,
									g.gl.UserShip[i].tmp_event_period, g.gl.UserShip[i].tmp_event_arg0,
									current_time, g.gl.UserID, g.gl.Passwd);

								// The MAKE_EVENT reply copies the tmp_event fields into the live
								// event fields; until then no event is active on the ship.
								RequestToServer("ship/make_event.php", request_data, true, (int)REQUEST.MAKE_EVENT);
							}

							if (g.gm_mgr != null) {
								g.gm_mgr.SetShipNavigation(i);

								if (g.game_main_vc != null && g.game_main_vc.IsPortSimpleInfoActive() &&
								    g.gl.SelectedPortIdx == current_port_idx && g.gl.SelectedShipIdx == i) {
									g.gm_mgr.ShowShipSelectionUI(true, i);
									// Once the ship selection UI is shown for the departing ship,
									// the port selection is cleared.
									g.gl.SelectedPortIdx = -1;
								}
							}

							if (g.gl.UserShip[i].contract_num > 0) {
								// 컨테이너 계약 현황 갱신
								if (g.long_term_contract_list_vc != null) {
									g.long_term_contract_list_vc.UpdateScrollView();
								}
								if (g.long_term_contract_detail_vc != null) {
									g.long_term_contract_detail_vc.updateView();
								}
							}
						}

						ship_status_change = true;
					}
				}
			}

			// Flags are one-shot: whatever was not used in this pass is dropped, including for
			// ships not handled above.
			g.gl.UserShip[i].maintain_ready = false;
			g.gl.UserShip[i].navigate_ready = false;
		}

		// The global re-plan applies to one pass only.
		is_long_contract_updated = false;
	}


	/// <summary>
	/// Decides whether the server must refresh the two alliance contracts, which this code expects
	/// at indexes 0 and 1. It returns true, and sends the request, when a ready regular ship's
	/// current or upcoming legs match an unfinished contract.
	/// </summary>
	private bool CheckLoadAllianceContract()
	{
		// 제휴조선업자가 아니면
		if (g.gl.User.alliance_id <= 0) {
			return false;
		}

		// 계약이 없으면
		if (g.gl.AllianceContractNum <= 0) {
			return false;
		}

		// 계약이 성립되지 않았으면
		if (g.gl.AllianceContract[0].status != (int)Global.LT_STATUS.COMPLETED) {
			return false;
		}

		// 화물을 다 실어보냈으면
		if (g.gl.AllianceContract[0].complete_weight >= g.gl.AllianceContract[0].weight &&
		    g.gl.AllianceContract[1].complete_weight >= g.gl.AllianceContract[1].weight) {
			return false;
		}

		// 만료일자가 지났으면
		if (g.gl.AllianceContract[0].end_time < g.gl.CurrentServerTime) {
			return false;
		}

		// 가동 보류이면 확인할 필요가 없다.
		if (g.gl.UserAllianceContract[0].hold == 1) {
			return false;
		}

		// The early returns above cover no alliance, no contracts, an unagreed or expired contract
		// 0, both contracts fully shipped, or a hold.
		bool required = false;

		for (int i = 0; i < 2; i++) {
			// 화물을 다 실어보냈으면
			if (g.gl.AllianceContract[i].complete_weight >= g.gl.AllianceContract[i].weight) {
				continue;
			}

			// 보유 선단 확인
			for (int j = 0; j < g.gl.User.ship_num; j++) {
				// 대리 운영중이고 계류 또는 유효한 선박
				if (g.gl.UserShip[j].regular_operation == 1 &&
				    g.gl.UserShip[j].status == (int)Global.SHIP_STATUS.ANCHOR &&
				    g.gl.UserShip[j].int_lifetime > 0) {

					// Uses the same readiness rule as ProcessRegularOperationDelay and is called
					// before it in the same tick, so these flags are still set.
					if (g.gl.UserShip[j].navigate_ready || is_long_contract_updated) {
						// 대상 선박이 해당 성상을 취급할 수 없으면
						if (!Function.IsValidShipment(g.gl.UserShip[j].model,
						                              g.gl.AllianceContract[i].item)) {
							continue;
						}

						// 대상 화물이 성상 업그레이드가 되어 있지 않으면 건너뜀
						if (Function.IsRefrigerationItem(g.gl.AllianceContract[i].item) &&
						    !g.gl.UserShip[j].IsRefrigerationUpgraded()) {
							continue;
						}

						// 가져올 화물
						bool is_permanent_port = true;

						// 항로 2항구 계산
						int from_port_idx = -1;
						int to_port_idx = -1;
						int third_port_idx = -1;

						// 현재 항구 설정
						int current_port_idx = g.gl.UserShip[j].port[1];

						// 시계방향
						if (current_port_idx == g.gl.UserShip[j].port[2]) {
							to_port_idx = g.gl.UserShip[j].port[3];
						}
						// 시계방향 + 6항구 루트
						else if (current_port_idx == g.gl.UserShip[j].port[3]) {
							if (g.gl.UserShip[j].port[4] >= 0) {
								to_port_idx = g.gl.UserShip[j].port[4];
							}
							else {
								to_port_idx = g.gl.UserShip[j].port[2];
							}
						}
						else if (current_port_idx == g.gl.UserShip[j].port[4]) {
							if (g.gl.UserShip[j].port[5] >= 0) {
								to_port_idx = g.gl.UserShip[j].port[5];
							}
							else {
								to_port_idx = g.gl.UserShip[j].port[2];
							}
						}
						else if (current_port_idx == g.gl.UserShip[j].port[5]) {
							to_port_idx = g.gl.UserShip[j].port[2];
						}
						else {
							is_permanent_port = false;
							to_port_idx = g.gl.UserShip[j].port[2];
						}

						// 6항구 시 다음 루트 설정
						if (g.gl.UserShip[j].port[4] >= 0) {
							// 시계방향
							if (to_port_idx == g.gl.UserShip[j].port[2]) {
								from_port_idx = g.gl.UserShip[j].port[3];
								third_port_idx = g.gl.UserShip[j].port[4];
							}
							else if (to_port_idx == g.gl.UserShip[j].port[3]) {
								from_port_idx = g.gl.UserShip[j].port[4];

								if (g.gl.UserShip[j].port[5] >= 0) {
									third_port_idx = g.gl.UserShip[j].port[5];
								}
								else {
									third_port_idx = g.gl.UserShip[j].port[2];
								}
							}
							else if (to_port_idx == g.gl.UserShip[j].port[4]) {
								if (g.gl.UserShip[j].port[5] >= 0) {
									from_port_idx = g.gl.UserShip[j].port[5];
									third_port_idx = g.gl.UserShip[j].port[2];
								}
								else {
									from_port_idx = g.gl.UserShip[j].port[2];
									third_port_idx = g.gl.UserShip[j].port[3];
								}
							}
							else {
								from_port_idx = g.gl.UserShip[j].port[2];
								third_port_idx = g.gl.UserShip[j].port[3];
							}
						}
						// 시계 반대방향
						else if (is_permanent_port) {
							from_port_idx = current_port_idx;
						}

						// 제휴 계약 체크
						if (g.gl.AllianceContract[i].port_from == current_port_idx &&
						    g.gl.AllianceContract[i].port_to == to_port_idx) {
							// A match counts on the current leg, the following leg, or, on longer
							// routes, the two after it.
							required = true;
						}
						else if (g.gl.AllianceContract[i].port_from == to_port_idx &&
						         g.gl.AllianceContract[i].port_to == from_port_idx) {
							required = true;
						}
						else if (g.gl.UserShip[j].port[4] >= 0 &&
						         g.gl.AllianceContract[i].port_from == from_port_idx &&
						         g.gl.AllianceContract[i].port_to == third_port_idx) {
							required = true;
						}
						else if (g.gl.UserShip[j].port[5] >= 0 &&
						         g.gl.AllianceContract[i].port_from == third_port_idx &&
						         g.gl.AllianceContract[i].port_to == current_port_idx) {
							required = true;
						}

						if (required) {
							break;
						}
					}
				}
			}

			if (required) {
				break;
			}
		}

		if (required) {
			// 이행 요청
			long current_time =  AddOneSecond(g.gl.CurrentTime);
			// Asks the server to refresh both contracts; Timer returns and stays blocked until the
			// LOAD_ALLIANCE_CONTRACT reply clears is_processing_alliance_contract.
			string request_data =  string.Format(
				"{0}` {1}` {2}` {3}` {4}` {5}",
				Global.GetRequestID(),
				g.gl.AllianceContract[0].idx, g.gl.AllianceContract[1].idx,
				current_time, g.gl.UserID, g.gl.Passwd);

			RequestToServer("alliance/load_alliance_contract.php", request_data, true, (int)REQUEST.LOAD_ALLIANCE_CONTRACT);
		}

		return required;
	}

	/// <summary>
	/// Runs each game day. It moves waiting contracts to executing after a year, closes executing
	/// years with a penalty or a renewal, and raises shortfall warnings on fixed days of the
	/// contract year.
	/// </summary>
	private void ProcessLongContract()
	{
		bool prev_is_new_alarm = g.gl.IsNewAlarm;
		// Set when a penalty is charged, so the money view refreshes once at the end.
		bool vc_is_opened = false;

		long temp_time;
		for (int i = 0; i < g.gl.UserLongContractNum; i++) {
			// 대기 중 또는 운송 중인 컨테이너
			if (g.gl.UserLongContract[i].status <= (int)Global.LT_STATUS.EXECUTING) {
				long base_date;
				int added_years;

				if (g.gl.UserLongContract[i].status == (int)Global.LT_STATUS.WAITING_EXECUTION) {
					base_date = g.gl.UserLongContract[i].contract_time;
					added_years = 1;
				}
				else {
					base_date = g.gl.UserLongContract[i].start_time;
					added_years = g.gl.UserLongContract[i].current_period;
				}

				// Deadline: one year after signing for a waiting contract, or start_time plus
				// current_period years for an executing one.
				long target_date = DateFunc.addYearToDate(base_date, added_years);

				// 해당 계약의 체결일로 부터 1년이 지났는 지 계산.
				if (g.gl.CurrentTime >= target_date) {
					// A contract with no cargo shipped in its first year starts executing anyway,
					// and any alliance link and hold are removed.
					if (g.gl.UserLongContract[i].status == (int)Global.LT_STATUS.WAITING_EXECUTION) {
						// 수행 단계로 변경
						g.gl.UserLongContract[i].status = (int)Global.LT_STATUS.EXECUTING;
						g.gl.UserLongContract[i].current_period = 1;
						g.gl.UserLongContract[i].start_time = g.gl.CurrentTime - g.gl.CurrentTime % 100;

						// 제휴조선 해제
						if (g.gl.UserLongContract[i].alliance_id != 0) {
							g.gl.UserLongContract[i].alliance_id = 0;
							g.gl.UserLongContract[i].hold = 0;
						}

						// 알림
						if (g.gl.LongContractStartAlarm) {
							LoadLongTermContractAlarmVC(
								LongTermContractAlarmVC.Type.YEAR_START,  	// LongTermContractAlarmVCType
								i);                                   	 		// Contract Info Index
						}
					}
					else {
						// 계약 이행
						int remain_weight = g.gl.UserLongContract[i].weight_year - g.gl.UserLongContract[i].complete_weight;

						// 미이행 시 연간 수입의 20% 또는 미이행 비율의 200% 중 적은 금액만큼 보상 비용 반영
						if (remain_weight > 0) {
							// The penalty is the smaller of 20% of fare_year and twice the
							// unshipped share of fare_year. For example, fare_year 100000, weight
							// 10000, 500 short: 20000 against 10000, so 10000.
							int plan_1 = (int)(g.gl.UserLongContract[i].fare_year * 0.2f);
							int plan_2 = (int)((g.gl.UserLongContract[i].fare_year * 2f * remain_weight)/g.gl.UserLongContract[i].weight_year);

							// temp_time holds the money penalty here and a date further below.
							temp_time = Mathf.Min(plan_1, plan_2);

							// 우선 필요한 만큼만 가져오고 파산 여부는 로그인시 확인한다.
							g.gl.User.company_cash -= temp_time;
							g.gl.User.company_value -= temp_time;

							g.game_mgr.AddNewAlarm(0L, Global.ALARM_TYPE.NOT_ENOUGH_SHIPMENT, g.gl.CurrentTime,
							                       g.gl.UserLongContract[i].idx, 0, 0);

							// 종료 대화상자
							LoadLongTermContractAlarmVC(
								LongTermContractAlarmVC.Type.NOT_ENOUGH_SHIPMENT,  	// LongTermContractAlarmVCType
								i);                                 	// Contract Info Index

							// 미이행 설정
							g.gl.UserLongContract[i].status = (int)Global.LT_STATUS.DISCONTINUED;

							// 버튼 여부 갱신
							if (g.game_main_vc != null) {
								g.game_main_vc.UpdateBiddingAndLongContractNum ();
							}

							// A shortfall blocks bidding for 6 months from today, or adds 6 months
							// to a block still running.
							if (g.gl.User.bid_block_time < g.gl.CurrentTime) {
								g.gl.User.bid_block_time = DateFunc.addMonthToDate(g.gl.CurrentTime, 6);
							}
							else {
								g.gl.User.bid_block_time = DateFunc.addMonthToDate(g.gl.User.bid_block_time, 6);
							}

							vc_is_opened = true;
						}
						// 이행 완료했음, 연속 연수에 따른 계속 계약 처리
						else {
							// 계속 계약 진행
							if (g.gl.UserLongContract[i].current_period < g.gl.UserLongContract[i].period) {
								// Next contract year: both weight counters restart and the re-plan
								// flag makes idle regular ships look for this cargo again.
								g.gl.UserLongContract[i].current_period++;
								g.gl.UserLongContract[i].shipment_weight = 0;
								g.gl.UserLongContract[i].complete_weight = 0;

								// 알림
								if (g.gl.LongContractStartAlarm) {
									LoadLongTermContractAlarmVC(
										LongTermContractAlarmVC.Type.YEAR_START,  	// LongTermContractAlarmVCType
										i);                                   	 		// Contract Info Index
								}

								is_long_contract_updated = true;
							}
							// 모든 계약기간 완료
							else {
								g.gl.UserLongContract[i].status = (int)Global.LT_STATUS.COMPLETED;
							}
						}
					}
				} else {
					// 미이행 경보
					if (g.gl.UserLongContract[i].status == (int)Global.LT_STATUS.EXECUTING) {
						// temp_time here is the start of the current contract year.
						temp_time = DateFunc.addYearToDate(g.gl.UserLongContract[i].start_time, g.gl.UserLongContract[i].current_period - 1);

						// 한해의 183일, 292, 362째 날자를 구한다.
						long day_183 = DateFunc.getDateSince(temp_time, 183);
						long day_292 = DateFunc.getDateSince(temp_time, 292);
						long day_362 = DateFunc.getDateSince(temp_time, 362);

						// Exact equality, so a warning can only fire on the daily call that lands
						// on day 183, 292 or 362 of the contract year.
						if (day_183 == g.gl.CurrentTime ||
						    day_292 == g.gl.CurrentTime ||
						    day_362 == g.gl.CurrentTime) {
							float complete_rate = (float) g.gl.UserLongContract[i].complete_weight / (float) g.gl.UserLongContract[i].weight_year;
							float shipment_rate = (float) g.gl.UserLongContract[i].shipment_weight / (float) g.gl.UserLongContract[i].weight_year;

							// Day 183 warns below 50% delivered and 60% loaded, day 292 below 80%
							// and 90%, day 362 on any shortfall.
							if ((day_183 == g.gl.CurrentTime && complete_rate < 0.50f && shipment_rate < 0.60f) ||
							    (day_292 == g.gl.CurrentTime && complete_rate < 0.80f && shipment_rate < 0.90f) ||
							    (day_362 == g.gl.CurrentTime && g.gl.UserLongContract[i].complete_weight < g.gl.UserLongContract[i].weight_year)) {
								// 이행 경계 시간
								g.game_mgr.AddNewAlarm(0L, Global.ALARM_TYPE.NOT_ENOUGH_SHIPMENT_WARNING, g.gl.CurrentTime,
									g.gl.UserLongContract[i].idx, 0, 0);

								if (g.gl.LongContractDelayAlarm) {
									LoadLongTermContractAlarmVC(
										LongTermContractAlarmVC.Type.NOT_ENOUGH_SHIPMENT_WARNING,  	// LongTermContractAlarmVCType
										i);                                 							// Contract Info Index
								}
							}
						}
					}
				}
			}
		}

		if (vc_is_opened) {
			g.money_vc.UpdateValue();
		}

		if (!prev_is_new_alarm && g.gl.IsNewAlarm) {
			g.gl.PlayEffect(SFX.NEW_ALARM);
		}
	}

	/// <summary>
	/// Returns true and asks the server which alliance-linked contracts remain once any linked
	/// waiting contract is a year past signing. The CHECK_TRANSFER_CONTRACT reply removes the rest.
	/// </summary>
	private bool CheckTransferContract()
	{
		// Compares against the next tick's time, since this runs before Timer advances.
		long current_time =  AddOneSecond(g.gl.CurrentTime);

		for (int i = 0; i < g.gl.UserLongContractNum; i++) {
			if (g.gl.UserLongContract[i].alliance_id > 0 &&
			    g.gl.UserLongContract[i].status == (int)Global.LT_STATUS.WAITING_EXECUTION) {

				long contract_time = DateFunc.addYearToDate(g.gl.UserLongContract[i].contract_time, 1);
				if (current_time >= contract_time) {
					string request_data =  string.Format(
						"{0}` {1}` {2}` {3}",
						Global.GetRequestID(),
						current_time,
						g.gl.UserID, g.gl.Passwd);

					RequestToServer("alliance/check_transfer_contract.php", request_data, true, (int)REQUEST.CHECK_TRANSFER_CONTRACT);

					// Only one request is sent per check, however many contracts qualify.
					return true;
				}
			}
		}

		return false;
	}


	/// <summary>
	/// Moves SpaceUserShip entries locally: arrival leads to a stop of maintenance_sec ticks, then
	/// the ship sails back and forth between port[2] and port[3].
	/// </summary>
	private void ProcessSpaceUserShip()
	{
		for (int i = 0; i < g.gl.SpaceUserShipNum; i++) {
			if (g.gl.SpaceUserShip[i].status == (int)Global.SHIP_STATUS.NAVIGATING &&
			    g.gl.SpaceUserShip[i].arrival_time <= g.gl.CurrentTime) {
					// The same ship is picked up by the else branch once the stop time passes.
					g.gl.SpaceUserShip[i].status = (int)Global.SHIP_STATUS.UNDER_MAINTENANCE;
					g.gl.SpaceUserShip[i].maintenance_end_time = DateFunc.addSecToDate(g.gl.CurrentTime, g.gl.SpaceUserShip[i].maintenance_sec);
			}
			else if (g.gl.SpaceUserShip[i].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE &&
			         g.gl.SpaceUserShip[i].maintenance_end_time <= g.gl.CurrentTime) {
				// 다시 항해로
				g.gl.SpaceUserShip[i].status = (int)Global.SHIP_STATUS.NAVIGATING;

				// 정거장 변경
				int current_port_idx = g.gl.SpaceUserShip[i].port[1];
				int to_port_idx;
				// At port[2] the next stop is port[3]; anywhere else, port[2].
				if (current_port_idx == g.gl.SpaceUserShip[i].port[2]) {
					to_port_idx = g.gl.SpaceUserShip[i].port[3];
				}
				else if (current_port_idx == g.gl.SpaceUserShip[i].port[3]) {
					to_port_idx = g.gl.SpaceUserShip[i].port[2];
				}
				else {
					to_port_idx = g.gl.SpaceUserShip[i].port[2];
				}

				g.gl.SpaceUserShip[i].port[0] = current_port_idx;
				g.gl.SpaceUserShip[i].port[1] = to_port_idx;

				// 도착 시간 계산
				float duration_days = g.gl.RouteDistance[current_port_idx, to_port_idx] / (g.gl.SpaceUserShip[i].regular_speed * g.gl.ShipSpeedLevel[g.gl.SpaceUserShip[i].speed] * 24f);
				// Days = distance / (speed × level × 24), then × 100 ticks and rounded. For
				// example, 4800 / (20 × 1.0 × 24) = 10 days, 1000 ticks.
				int travel_sec = Mathf.RoundToInt(duration_days * 100f);
				g.gl.SpaceUserShip[i].arrival_time = DateFunc.addSecToDate(g.gl.CurrentTime, travel_sec);

				// 우주 선박 정보뷰 갱신
				if (g.gm_mgr != null) {
					g.gm_mgr.SetSpaceUserShipNavigation(i);
				}
			}
		}
	}

	/// <summary>
	/// Plays the action sound and adds an entry to the action list; the sound plays even if no list
	/// view exists.
	/// </summary>
	public void ShowShipAction (int ship_idx, ShipActionListUnit.ShipActionType type)
	{
		g.gl.PlayEffect(SFX.ACTION_LIST);

		if (g.ship_action_list_vc != null) {
			g.ship_action_list_vc.AddShipAction (ship_idx, type);
		}
	}

	/// <summary>
	/// Opens a long-term contract alarm dialog for a contract or ship index and registers it as a
	/// subview. It always pauses the clock without saving play time.
	/// </summary>
	private void LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type type, int idx)
	{
		g.gl.PlayEffect(SFX.OPEN_WINDOW);

		GameObject vc = (GameObject)Instantiate((GameObject)Resources.Load("Subview/Port/LongTermContractAlarmVC"));
		LongTermContractAlarmVC cmp = vc.GetComponent<LongTermContractAlarmVC>();
		cmp.UpdateView (type, idx);

		// Registering the instance id lets g.game_mgr know a subview is open, which ResumeTimer
		// checks.
		g.game_mgr.AddSubviewId(vc.GetInstanceID());

		StopTimer(0);
	}


	/// <summary>
	/// Opens the event dialog for a ship array index. It does not stop the clock; callers stop it
	/// when needed.
	/// </summary>
	private void LoadEventVC(int event_type, int ship_ary_idx)
	{
	    g.gl.PlayEffect(SFX.OPEN_WINDOW);

		GameObject vc = (GameObject)Instantiate((GameObject)Resources.Load("Subview/Misc/EventVC"));
		EventVC cmp = vc.GetComponent<EventVC> ();
		cmp.showEvent (event_type, ship_ary_idx);

		g.game_mgr.AddSubviewId(vc.GetInstanceID());
	}

	/// <summary>
	/// Makes the next ProcessRegularOperationDelay re-plan every anchored regular ship and the next
	/// alliance check consider them.
	/// </summary>
	public void SetIsLongContractUpdated()
	{
		is_long_contract_updated = true;
	}

	/// <summary>
	/// Sets IsNewLicense when the player meets the threshold of their current license level, or
	/// meets the LicenseValue[5] trust bar with trust_reward's last digit at 0 and a paid account
	/// or at least 3 in-app purchases.
	/// </summary>
	public void CheckNewLicense()
	{
		g.gl.IsNewLicense = false;
		for (int i = 0; i < 5; i++) {
			// Only the index equal to the current license is tested; the TRUST level compares
			// trust, the others compare experience.
			if (i == g.gl.User.license) {
				if ((i != (int)Global.LICENSE_TYPE.TRUST && g.gl.User.experience >= g.gl.LicenseValue[i]) ||
				    (i == (int)Global.LICENSE_TYPE.TRUST && g.gl.User.trust >= g.gl.LicenseValue[i])) {
					g.gl.IsNewLicense = true;
					break;
				}
			}
		}

		int achievement = g.gl.User.trust_reward % 10;

		if (achievement == 0 && g.gl.User.trust >= g.gl.LicenseValue[5]) {
			if (g.gl.User.paid_account == 1 || g.gl.User.in_app_sum >= 3) {
				g.gl.IsNewLicense = true;
			}
		}
	}


	/// <summary>
	/// Adds one tick to the packed time year×1000000 + month×10000 + day×100 + tick. A tick count
	/// of 100 carries into the day, and a day past the month's end carries into the month and year.
	/// </summary>
	private long AddOneSecond (long time)
	{
		time++;

		// Only when the tick digits wrap to 00 does the day change, since the +1 already rolled 99
		// into the day digits.
		if (time % 100 == 0) {
			long year = time / 1000000;
			long month = (time % 1000000) / 10000L;
			long day = (time % 10000)/100L;

			// February's length comes from DateFunc.getDayForMonth for the year. Example: year 5,
			// January 31, tick 99 is 5013199; +1 gives 5013200, day 32, so the result is 5020100.
			if ((month==1 || month==3 || month==5 || month==7 || month==8 || month==10 || month==12 ) && day >= 32
				|| (month==4 || month==6 || month==9 || month==11 ) && day >= 31
				|| (month==2 && day >= DateFunc.getDayForMonth((int)month, (int)year)+1)) {

				day = 1;
				month++;
				if (month == 13) {
					month = 1;
					year++;
				}
			}

			// Rebuilt with tick 00, the first tick of the new day.
			time = year * 1000000L + month * 10000L + day * 100L;
		}

		return time;
	}

	/// <summary>
	/// Toggles the clock. Starting resumes at the last running speed, with a floor of 1, through
	/// SetGameSpeed; stopping saves play time. Blocked during tutorials.
	/// </summary>
	public void OnPlayPause()
	{
		if (g.gl.TutorialOn) {
		    return;
		}

		int prev_speed = game_speed;

		bool isStop = game_speed > 0;

		// After the flip, true means the clock was paused and should start.
		isStop = !isStop;

		if (isStop)
		{
			int speed = Mathf.Max(1, playing_game_speed);
			SetGameSpeed(speed);
		}
		else
		{
			StopTimer(1);
		}

		UpdateView();

		// Start and stop sounds play only when the speed really changed.
		if (prev_speed != game_speed) {
			if (isStop) {
				g.gl.PlayEffect(SFX.TIME_START);
			}
			else {
			    g.gl.PlayEffect(SFX.TIME_STOP);
			}
		}

		// 자동으로 메세지박스를 표시하는 데 튜토리얼 진행시에는 필요 없다.
		if (prev_speed == 0 && game_speed == 0) {
			// A start that stayed at 0 explains why: channel time exhausted in GameMain, or a
			// scene where play cannot start.
			string scene_name = SceneManager.GetActiveScene().name;

			if (scene_name.Equals("GameMain") && g.gl.CurrentTime >= g.gl.ChannelProceedTime) {
				if (g.gl.PlayMode == (int)Global.PLAY_MODE.STANDARD) {
					if (g.gl.CurrentTime >= g.gl.PlayEndTime) {
						ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 46);
					}
					else {
						ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 41);
					}
				}
				else {
					if (g.gl.CurrentTime < g.gl.PlayEndTime) {
						ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 47);
					}
				}
			}
			else if (scene_name.Equals("Port")) {
				ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 42);
			}
			else if (scene_name.Equals("BuyShip")) {
				ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 43);
			}
		}
	}

	/// <summary>
	/// Doubles or halves the speed within 1..Max_Speed, starting at 1 from a pause if time remains.
	/// During a tutorial only one step allows it.
	/// </summary>
	public void OnChangeGameSpeed (int plus)
	{
		if (g.gl.TutorialOn && g.gl.TutorialIdx != 58) {
		    return;
		}

		int prev_speed = GetGameSpeed();
		int new_speed = prev_speed;

		if (plus == 1) {
			// 완전 정지 상태에서 시작
			if (new_speed == 0)
			{
				if (g.gl.CurrentTime < g.gl.ChannelProceedTime) {
					new_speed = 1;
				}
			}
			else
			{
				if (new_speed < Max_Speed) {
					// Doubling gives 1 → 2 → 4; 4 is Max_Speed so it stops there.
					new_speed <<= 1;
				}
			}
		}
		else {
			if (new_speed > 1) {
				// Halving never goes below 1; pausing needs the play button.
				new_speed >>= 1;
			}
		}

		// SetGameSpeed may refuse a start from 0 and leave the speed at 0; the message below then
		// explains the end of channel time.
		if (new_speed != prev_speed) {
			SetGameSpeed(new_speed);
		}

		// 자동으로 메세지박스를 표시하는 데 튜토리얼 진행시에는 필요 없다.
		if (prev_speed == 0 && game_speed == 0 && g.gl.CurrentTime >= g.gl.ChannelProceedTime) {
			if (g.gl.PlayMode == (int)Global.PLAY_MODE.STANDARD) {
				if (g.gl.CurrentTime >= g.gl.PlayEndTime) {
					ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 46);
				}
				else {
					ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 41);
				}
			}
			else {
				if (g.gl.CurrentTime < g.gl.PlayEndTime) {
					ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 47);
				}
			}
		}
		
		g.gl.PlayEffect(SFX.TIME_CONTROL);
	}


	/// <summary>
	/// Closing message 2, the network error box this file shows, relogs. Closing message 45, shown
	/// when cash falls below the game-over level, starts bankruptcy.
	/// </summary>
	protected override void ChangeViewByMessageClose (int message_index)
	{
		base.ChangeViewByMessageClose(message_index);

		// 네트워크 오류
		if (message_index == 2) {
			g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.RELOGIN);
		}
		// 파산 처리
		else if (message_index == 45) {
			g.game_mgr.RequestBankrupt();
		}
	}

	/// <summary>
	/// Failures of company data, navigate-done and alliance loading show message 2, which relogs
	/// when closed. Other failures go to the base handler.
	/// </summary>
	protected override void ResponseErrorFromServer (string error, int request_idx)
	{
		if (request_idx == (int)REQUEST.UPDATE_COMPANY_DATA ||
		    request_idx == (int)REQUEST.NAVIGATE_DONE ||
		    request_idx == (int)REQUEST.LOAD_ALLIANCE_CONTRACT) {
			ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 2, null, true);
		}
		else {
			if (request_idx == (int)REQUEST.UPDATE_PLAY_TIME) {
				// A failed save clears exit_type so a later ordinary save does not log out or
				// quit.
				exit_type = 0;
			}

			base.ResponseErrorFromServer(error);
		}
	}

	/// <summary>
	/// Handles server replies. Replies are split on a backtick and a space, the last token is the
	/// status, and values are read in order by a running idx.
	/// </summary>
	protected override void ResponseFromServer (string content, int request_idx)
	{
		if (request_idx == (int)REQUEST.UPDATE_PLAY_TIME) {
			if (content.Equals("update_play_time_ok")) {
				// The save is confirmed, so the pending exit action, if any, runs now.
				server_play_time = g.gl.CurrentTime;

				if (exit_type == 1) {
					g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.EXIT_BUTTON);
				}
				else if (exit_type == 2) {
					g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.RELOGIN);
				}
				else if (exit_type == 3) {
					Application.Quit ();
				}
			}
			else {
				ShowNetworkErrorMessage(content);
			}
			// Cleared after success or error so only the save started by the exit helper triggers
			// an exit.
			exit_type = 0;
		}
		else if (request_idx == (int)REQUEST.UPDATE_COMPANY_DATA) {
			int idx = 0;
			string[] tmp = Regex.Split(content, "` ");

			// The field order here must follow the server reply exactly; each read moves idx
			// forward.
			if (tmp[tmp.Length - 1].Equals("update_company_data_ok")) {
				g.gl.ChannelProceedTime = long.Parse(tmp[idx++]);
				// When 1, last month's statement values move from [1] to [2] and the server's new
				// month fills [1]; when 0, the statement block is absent from the reply.
				int company_new_month = int.Parse(tmp[idx++]);

				g.gl.User.company_cash = long.Parse(tmp[idx++]);
				g.gl.User.company_value = long.Parse(tmp[idx++]);

				// 달이 넘어 갔으면 손익계산 업데이트
				if (company_new_month == 1)
				{
					// 전월 손익계산서 이월
					g.gl.User.freight_income[2] = g.gl.User.freight_income[1];
					g.gl.User.subsidiary_income[2] = g.gl.User.subsidiary_income[1];
					g.gl.User.port_income[2] = g.gl.User.port_income[1];
					g.gl.User.operation_exp[2] = g.gl.User.operation_exp[1];
					g.gl.User.docking_exp[2] = g.gl.User.docking_exp[1];
					g.gl.User.sailing_exp[2] = g.gl.User.sailing_exp[1];
					g.gl.User.fuel_exp[2] = g.gl.User.fuel_exp[1];
					g.gl.User.maintenance_exp[2] = g.gl.User.maintenance_exp[1];
					g.gl.User.depreciation_exp[2] = g.gl.User.depreciation_exp[1];
					g.gl.User.asset_sales_loss[2] = g.gl.User.asset_sales_loss[1];
					g.gl.User.contract_penalty_exp[2] = g.gl.User.contract_penalty_exp[1];

					g.gl.User.freight_income[1] = long.Parse(tmp[idx++]);
					g.gl.User.subsidiary_income[1] = long.Parse(tmp[idx++]);
					g.gl.User.port_income[1] = long.Parse(tmp[idx++]);
					g.gl.User.operation_exp[1] = long.Parse(tmp[idx++]);
					g.gl.User.docking_exp[1] = long.Parse(tmp[idx++]);
					g.gl.User.sailing_exp[1] = long.Parse(tmp[idx++]);
					g.gl.User.fuel_exp[1] = long.Parse(tmp[idx++]);
					g.gl.User.maintenance_exp[1] = long.Parse(tmp[idx++]);
					g.gl.User.depreciation_exp[1] = long.Parse(tmp[idx++]);
					g.gl.User.asset_sales_loss[1] = long.Parse(tmp[idx++]);

					g.gl.User.contract_penalty_exp[1] = long.Parse(tmp[idx++]);
					// These four are only written to [1]; their earlier value is not carried to
					// [2].
					g.gl.User.sellship_income[1] = long.Parse(tmp[idx++]);
					g.gl.User.sellasset_income[1] = long.Parse(tmp[idx++]);
					g.gl.User.buyship_exp[1] = long.Parse(tmp[idx++]);
					g.gl.User.buyasset_exp[1] = long.Parse(tmp[idx++]);

					// 자산가치 / 해운량 이력 관리
					for (int i = 39; i >= 1; i--) {
						// History entries 1..39 move to 2..40 (the old 40 is dropped), index 0 is
						// untouched, and index 1 gets the new month.
						g.gl.User.value_history[i+1] = g.gl.User.value_history[i];
						g.gl.User.volume_history[i+1] = g.gl.User.volume_history[i];
					}

					g.gl.User.value_history[1] = long.Parse(tmp[idx++]);
					g.gl.User.volume_history[1] = long.Parse(tmp[idx++]);


					// 항구 월별 정산 리셋
					int user_port_num = int.Parse(tmp[idx++]);
					// Only ports listed in the reply get their monthly facility figures replaced.
					for (int i = 0; i < user_port_num; i++) {
						int port_idx = int.Parse(tmp[idx++]);
						g.gl.UserPort [port_idx].workshop_save [1] = long.Parse (tmp [idx++]);
						g.gl.UserPort [port_idx].fuel_tank_save [1] = long.Parse (tmp [idx++]);
						g.gl.UserPort [port_idx].trailer_income [1] = long.Parse (tmp [idx++]);
						g.gl.UserPort [port_idx].warehouse_income [1] = long.Parse (tmp [idx++]);
					}

					for (int i = 0; i < g.gl.User.ship_num; i++) {
						// 사이에 있는 값을 전부 한칸씩 땡김
						for (int j = 11; j >= 0; j--) {
							// Per-ship entries 0..11 move to 1..12 and index 0 restarts at 0 for
							// the new month.
							g.gl.UserShip[i].shipments[j+1] = g.gl.UserShip[i].shipments[j];
							g.gl.UserShip[i].profit[j+1] = g.gl.UserShip[i].profit[j];
						}

						g.gl.UserShip[i].shipments[0] = 0L;
						g.gl.UserShip[i].profit[0] = 0L;
					}
				}


				// Every port's fuel history shifts too: entries 0..10 move to 1..11, and index 0
				// takes the new price used at refuelling.
				for (int i = 0; i < Global.PortNum; i++) {
					for (int j = 11; j > 0; j--) {
						g.gl.PortInfo[i].fuel_price[j] = g.gl.PortInfo[i].fuel_price[j-1];
					}

					g.gl.PortInfo[i].fuel_price[0] = int.Parse(tmp[idx++]);
				}

				bool new_port = false;
				// News arrives as six values each: type, four args and insert time.
				int new_news_num = int.Parse(tmp[idx++]);
				for (int i = 0; i < new_news_num; i++) {
					int news_type = int.Parse(tmp[idx++]);
					long arg0 = long.Parse(tmp[idx++]);
					long arg1 = long.Parse(tmp[idx++]);
					long arg2 = long.Parse(tmp[idx++]);
					long arg3 = long.Parse(tmp[idx++]);
					long insert_time = long.Parse(tmp[idx++]);
					g.game_mgr.AddNewNews (news_type, insert_time, (int)Global.NEWS_DURATION.DAILY, arg0, arg1, arg2, arg3);

					// A RECEIVE_PORT news item marks port arg0 as existing and triggers a port-dot
					// redraw below.
					if (news_type == (int)Global.NEWS_INDEX.RECEIVE_PORT) {
						long port_idx = arg0;
						g.gl.PortInfo[port_idx].exist = 1;
						new_port = true;
					}
				}

				// UserNews keeps at most 10 items; the oldest are dropped first. For example, 8
				// held plus 5 new drops 3.
				int prev_user_news_num = g.gl.UserNews.Count;
				int new_user_news_num = int.Parse(tmp[idx++]);

				if (prev_user_news_num + new_user_news_num > 10) {
					int numToDelete = (prev_user_news_num + new_user_news_num) - 10;

					for (int i = 0; i < numToDelete; i++) {
						g.gl.UserNews.Dequeue ();
					}
				}

				for (int i = 0; i < new_user_news_num; i++) {
					var news = new Global.user_news ();
					news.company_name = tmp [idx++];
					news.news_idx = int.Parse (tmp [idx++]);
					news.args = new int[2];
					news.args [0] = int.Parse (tmp [idx++]);
					news.args [1] = int.Parse (tmp [idx++]);

					g.gl.UserNews.Enqueue (news);
				}

				int user_ship_num = int.Parse(tmp[idx++]);
				for (int i = 0; i < user_ship_num; i++) {
					int ship_idx = int.Parse (tmp [idx++]);
					// Ship ids in the reply are mapped to array positions with UserShipArrayIndex.
					int array_idx = g.gl.UserShipArrayIndex [ship_idx];

					g.gl.UserShip [array_idx].profit [0] = long.Parse (tmp [idx++]);
					g.gl.UserShip [array_idx].profit [1] = long.Parse (tmp [idx++]);
				}

				if (new_news_num > 0) {
					g.gl.IsNewNews = true;

					g.gl.PlayEffect(SFX.NEW_NEWS);
				}

				// 경영 보고를 수신했으면 기함 현황도에 표시
				if (g.game_main_vc != null) {
					if (company_new_month == 1) {
						g.gl.PlayEffect(SFX.NEW_REPORT);

						g.game_main_vc.ShowNewReportMark(true);
					}

					if (prev_user_news_num <= 0 && new_user_news_num > 0) {
						g.game_main_vc.UpdateUserNews();
					}
				}

				if (new_port) {
					if (g.gm_mgr != null) {
						g.gm_mgr.UpdatePortDots ();
					}
				}

				// The server stored the current time with this update, so it counts as saved.
				server_play_time = g.gl.CurrentTime;
				g.money_vc.UpdateValue();
				g.money_vc.UpdateDate();

				// 게임 종료 검사
				if (g.gl.PlayMode == (int)Global.PLAY_MODE.RANKING &&
				    g.gl.CurrentTime == g.gl.PlayEndTime &&
				    g.gl.CurrentTime >= g.gl.ChannelProceedTime) {
					// A ranking game that reaches its end time records the server time as its own
					// end and does not resume.
					g.gl.ChannelEndTime = g.gl.CurrentServerTime;	// 자신의 종료 시간을 기록한다.
				}
				else {
					// 잔고 확인
					if (g.gl.User.company_cash < g.game_mgr.GetGameOverCash()) {
						// 파산 신청
						ShowMessageBox((int) Global.MSGBOX_TYPE.OK, 45, null, true);
					}
					else if (g.gl.User.company_cash < 0L) {
						// Negative cash above the game-over level (which was checked first) only
						// warns and resumes at the speed saved before the monthly stop.
						ShowMessageBox ((int)Global.MSGBOX_TYPE.OK, 44,
							Currency.currencyLS(g.game_mgr.GetGameOverCash()));

						SetGameSpeed (prev_game_speed);
					}
					else {
						SetGameSpeed(prev_game_speed);
					}
				}
			}
			else {
				// On a bad status the clock stays stopped and message 2 relogs when closed.
				ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 2, null, true);
			}
		}
		else if (request_idx == (int)REQUEST.NAVIGATE_DONE) {
			int idx = 0;
			string[] tmp = Regex.Split(content, "` ");

			if (tmp[tmp.Length - 1].Equals("navigate_done_ok")) {
				int ship_idx = int.Parse(tmp[idx++]);
				int ary_idx = g.gl.UserShipArrayIndex[ship_idx];

				// The status changes only after the server settles the voyage.
				g.gl.UserShip[ary_idx].status = (int)Global.SHIP_STATUS.DONE_NAVIGATE;

				// 도착 항구로 가는 화물을 내린다
				int[][] slots = {
					g.gl.UserShip[ary_idx].contract_id, g.gl.UserShip[ary_idx].contract_type, g.gl.UserShip[ary_idx].contract_item,
					g.gl.UserShip[ary_idx].contract_weight, g.gl.UserShip[ary_idx].contract_fare, g.gl.UserShip[ary_idx].contract_port_from,
					g.gl.UserShip[ary_idx].contract_port_to, g.gl.UserShip[ary_idx].contract_earn_trust, g.gl.UserShip[ary_idx].contract_earn_exp };
				// Removes the slots whose cargo goes to the arrival port (port[1]) and packs the
				// rest toward slot 0. For example, destinations [X, Y, X] arriving at X leave Y in
				// slot 0 and contract_num 1.
				int kept = 0;
				for (int j = 0; j < g.gl.UserShip[ary_idx].contract_num; j++) {
					// Unloaded weight comes off loads, and the slot is not copied.
					if (g.gl.UserShip[ary_idx].contract_port_to[j] == g.gl.UserShip[ary_idx].port[1]) {
						g.gl.UserShip[ary_idx].loads -= g.gl.UserShip[ary_idx].contract_weight[j];
						continue;
					}
					// The slots array holds references to the ship's own int arrays, so these
					// writes change the ship's data directly; contract_deadline is a long array
					// and is copied separately.
					foreach (int[] slot in slots) {
						slot[kept] = slot[j];
					}
					g.gl.UserShip[ary_idx].contract_deadline[kept++] = g.gl.UserShip[ary_idx].contract_deadline[j];
				}
				// Slots after the packed ones are zeroed up to the old count.
				for (int j = kept; j < g.gl.UserShip[ary_idx].contract_num; j++) {
					foreach (int[] slot in slots) {
						slot[j] = 0;
					}
					g.gl.UserShip[ary_idx].contract_deadline[j] = 0L;
				}
				g.gl.UserShip[ary_idx].contract_num = kept;

				ShowShipAction(g.gl.UserShip[ary_idx].idx, ShipActionListUnit.ShipActionType.NavigationDone);

				if (g.game_main_vc != null) {
					g.game_main_vc.ShowShipSimple(false);
					g.game_main_vc.UpdateShipList ();
				}

				// The tutorial moves on when its arrival step finishes.
				if (g.gl.TutorialOn && g.gl.TutorialIdx == 58) {
				    g.tutorial_mgr.updateNextTutorial();
				}

				server_play_time = g.gl.CurrentTime;
			}
			else {
				ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 2, null, true);
			}
		}
		else if (request_idx == (int)REQUEST.MAINTAIN_DONE) {
			int idx = 0;
			string[] tmp = Regex.Split(content, "` ");
			if (tmp[tmp.Length - 1].Equals("maintain_done_ok")) {
				int ship_idx = int.Parse(tmp[idx++]);
				int ary_idx = g.gl.UserShipArrayIndex[ship_idx];

				g.gl.UserShip[ary_idx].status = (int)Global.SHIP_STATUS.ANCHOR;
				// The maintenance value comes from the server, not from the local cap rules.
				g.gl.UserShip[ary_idx].int_maintenance = int.Parse(tmp[idx++]);
				g.gl.UserShip[ary_idx].maintenance_end_time = 0L;

				ShowShipAction(g.gl.UserShip[ary_idx].idx, ShipActionListUnit.ShipActionType.MaintainDone);

				if (ary_idx == g.gl.SelectedShipIdx && g.port_vc != null && g.port_vc._ShipInfo != null) {
					g.port_vc._ShipInfo.updateView();
				}

				if (g.game_main_vc != null) {
					g.game_main_vc.UpdateShipList();
				}

				server_play_time = g.gl.CurrentTime;
			}
			else {
				ShowNetworkErrorMessage(content);
			}
		}
		else if (request_idx == (int)REQUEST.GET_SERVER_TIME) {
			string[] temp = Regex.Split(content, "` ");
			if (temp[temp.Length - 1].Equals("get_server_time_ok")) {
				// Updates server time and the channel time limit that the clock checks every tick.
				g.gl.CurrentServerTime = long.Parse(temp[0]);
				g.gl.ChannelProceedTime = long.Parse(temp[1]);

				g.money_vc.UpdateDate();
			}
			else {
				ShowNetworkErrorMessage(content);
			}
		}
		else if (request_idx == (int)REQUEST.TRIGGER_EVENT) {
			string[] tmp = Regex.Split(content, "` ");
			if (tmp[tmp.Length - 1].Equals("trigger_event_ok")) {
				int ship_idx = int.Parse(tmp[0]);
				int ary_idx = g.gl.UserShipArrayIndex[ship_idx];

			    // The ship's stored event type decides which event view opens; the status becomes
			    // EVENT until the player deals with it.
			    if (g.gl.UserShip[ary_idx].event_type == (int)Global.SHIP_EVENT.PIRACY) {
					g.gl.UserShip[ary_idx].status = (int)Global.SHIP_STATUS.EVENT;
			        LoadEventVC((int)Global.SHIP_EVENT.PIRACY, ary_idx);
			    }
			    else if (g.gl.UserShip[ary_idx].event_type == (int)Global.SHIP_EVENT.STORM) {
			        g.gl.UserShip[ary_idx].status = (int)Global.SHIP_STATUS.EVENT;

			        LoadEventVC((int)Global.SHIP_EVENT.STORM, ary_idx);

					// 폭풍 마커 생성
					if (g.gm_mgr != null) {
						g.gm_mgr.MakeStormIcon(ary_idx);
					}
			    }

				if (g.game_main_vc != null) {
					g.game_main_vc.UpdateShipList();
				}


				// 폭풍 조난 메세지인 경우 선박 선택을 유도한다.
				if (g.gm_mgr != null) {
					g.gm_mgr.ForceToSelectShip(ary_idx);
				}
			}
			else {
				ShowNetworkErrorMessage(content);
			}
		}
		else if (request_idx == (int)REQUEST.MAKE_EVENT) {
			string[] tmp = Regex.Split(content, "` ");
			if (tmp[tmp.Length - 1].Equals("make_event_ok")) {
				int ship_idx = int.Parse(tmp[0]);
				int ary_idx = g.gl.UserShipArrayIndex[ship_idx];

				// The server accepted the event rolled at departure, so the tmp_ values become
				// live and CheckShipEvent will fire them at event_time.
				g.gl.UserShip[ary_idx].event_type = g.gl.UserShip[ary_idx].tmp_event_type;
				g.gl.UserShip[ary_idx].event_time = g.gl.UserShip[ary_idx].tmp_event_time;
				g.gl.UserShip[ary_idx].event_period = g.gl.UserShip[ary_idx].tmp_event_period;
				g.gl.UserShip[ary_idx].event_arg0 = g.gl.UserShip[ary_idx].tmp_event_arg0;
			}
			else {
				ShowNetworkErrorMessage(content);
			}
		}
		else if (request_idx == (int)REQUEST.LOAD_ALLIANCE_CONTRACT) {
			int idx = 0;
			string[] tmp = Regex.Split(content, "` ");
			if (tmp[tmp.Length - 1].Equals("load_alliance_contract_ok")) {
				// Each entry is idx, status, complete_weight, matched against the two local
				// contracts by idx.
				int size = int.Parse(tmp[idx++]);
				for (int i = 0; i < size; i++) {
					int idxAllianceContract = int.Parse(tmp[idx++]);
					int statusAllianceContract = int.Parse(tmp[idx++]);
					int completeWeightAllianceContract = int.Parse(tmp[idx++]);

					for (int j = 0; j < 2; j++) {
						if (g.gl.AllianceContract[j].idx == idxAllianceContract) {
							g.gl.AllianceContract [j].status = statusAllianceContract;
							g.gl.AllianceContract [j].complete_weight = completeWeightAllianceContract;
							break;
						}
					}
				}

				// Counts are only updated when contracts already existed locally.
				if (g.gl.AllianceContractNum > 0) {
					g.gl.AllianceContractNum = size;
					g.gl.UserAllianceContractNum = size;
				}

				// Clearing the flag unblocks Timer; with check_request_contract at 2, the next
				// call advances time.
				is_processing_alliance_contract = false;
			}
			else if (content.Equals("not_alliance_member")) {
				// The player is no longer in an alliance, so all alliance contracts are dropped
				// and Timer is unblocked.
				g.gl.User.alliance_id = 0;
				g.gl.AllianceContractNum = 0;
				g.gl.UserAllianceContractNum = 0;
				is_processing_alliance_contract = false;
			}
			else {
				// The flag stays set, so Timer remains blocked while message 2 is shown; closing
				// it relogs.
				ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 2, null, true);
			}
		}
		else if (request_idx == (int)REQUEST.CHECK_TRANSFER_CONTRACT) {
			int idx = 0;
			string[] tmp = Regex.Split(content, "` ");
			if (tmp[tmp.Length - 1].Equals("check_transfer_contract_ok")) {
				// The reply lists the ids of alliance-linked contracts that remain; any other
				// linked contract is removed locally.
				int remainSize = int.Parse(tmp[idx++]);
				int[] remainList = new int[remainSize];
				for (int i = 0; i < remainSize; i++) {
					remainList[i] = int.Parse(tmp[idx++]);
				}

				int prevLongContractSize = g.gl.UserLongContractNum;
				// Walking backwards keeps removals from skipping the next contract as the array
				// shifts down.
				for (int i = g.gl.UserLongContractNum - 1; i >= 0; i--) {
					if (g.gl.UserLongContract[i].alliance_id > 0) {
						bool remove = true;

						for (int j = 0; j < remainSize; j++) {
							if (g.gl.UserLongContract[i].idx == remainList[j]) {
								remove = false;
								break;
							}
						}

						if (remove) {
							// 관련 알림 제거
							for (int j = g.gl.Alarm.Count - 1; j >= 0; j--) {
								// Alarms with msg_index up to 6 whose arg[0] is the removed
								// contract's idx are deleted along with it.
								if (g.gl.Alarm[j].msg_index <= 6) {
									if (g.gl.Alarm[j].arg[0] == g.gl.UserLongContract[i].idx) {
										g.gl.Alarm.RemoveAt(j);
									}
								}
							}

							// Later contracts shift down one slot and the count drops; the old
							// last slot keeps a stale copy outside the count.
							for (int j = i; j < g.gl.UserLongContractNum - 1; j++) {
								g.gl.UserLongContract[j] = g.gl.UserLongContract[j+1];
							}
							g.gl.UserLongContractNum--;
						}
					}
				}

				if (prevLongContractSize != g.gl.UserLongContractNum && g.long_term_contract_list_vc != null) {
					g.long_term_contract_list_vc.updateAllView();
				}

				is_checking_transfer_contract = false;
			}
			else if (content.Equals("not_alliance_member")) {
				g.gl.User.alliance_id = 0;
				for (int i = 0; i < g.gl.UserLongContractNum; i++) {
					if (g.gl.UserLongContract[i].alliance_id > 0) {
						// Negating alliance_id keeps the value but makes every check for
						// alliance_id > 0 skip these contracts.
						g.gl.UserLongContract[i].alliance_id = -g.gl.UserLongContract[i].alliance_id;
					}
				}
				is_checking_transfer_contract = false;
			}
			else {
				// Timer stays blocked by the transfer flag until message 2 is closed and the
				// player relogs.
				ShowMessageBox((int)Global.MSGBOX_TYPE.OK, 2, null, true);
			}
		}
	}
}
