/*
 * Drives the main game screen's HUD, which covers bottom and top menu buttons, "new" badges, bid
 * and contract counters, the channel end countdown, a sliding company news ticker and a settings
 * drawer. Awake registers the instance in g.game_main_vc, captures the ticker text's start
 * position, and then runs the InitView, UpdateView and counter refreshes in order. Later state
 * changes come from outside callers through the public Update/Show methods. Button handlers open
 * prefab subviews or send a server request. Most subviews also stop the game timer.
 * ResponseFromServer routes each reply by its REQUEST index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System;
using DG.Tweening;

public class GameMainVC : NetworkObject {
	public GameMainManager gm_mgr;
	public CameraManager camera_mgr;
	public ShipList ship_list;
	public BranchList branch_list;
	public ShipSimple ship_simple;
	public PortSimpleInfo port_simple_info;

	public Button[] buttonBottom;
	public Button buttonWithdraw;
	public Button buttonContinue;
	public Button buttonShowBranchList;

	public Text textUserNews;
	public Text textUnregularAnchorShipNum;
	public Text textRegularAnchorShipNum;
	public Text textChannelEndTime;
	public Text textPlayTimeChargeTime;

	public GameObject objBiddingNumBg;
	public GameObject objLongContractNumBg;
	public GameObject objUsedShipBiddingNumBg;

	public Text[] textBottomButtons;
	public Image imageSettingBg;
	public Animator animatorSettingBg;
	public GameObject objNewAnnounce;
	public GameObject objNewReport;
	public GameObject objNewNews;
	public GameObject objNewMail;
	public GameObject objNewAlliancePost;
	public RectTransform rectTrUserNews;

	public Sprite[] spriteSetting;

	/// <summary>
	/// Static, so the unread-report flag outlives this component across scene reloads; InitView
	/// reapplies it to the badge.
	/// </summary>
	public static bool is_new_report = false;

	enum  REQUEST
	{
		GET_SHIPYARD_DATA,
		WITHDRAW_FROM_CHANNEL,
		CONTINUE_SINGLE_PLAY,
	};

	/// <summary>
	/// Tracks whether the settings drawer is open; OnTouchSetting flips it and HideSettingButtons
	/// reads it.
	/// </summary>
	bool is_setting_visible = false;

	private RectTransform rect_tr_text_user_news;
	/// <summary>
	/// Resting position of the ticker text, cached once in Awake because UpdateUserNews moves the
	/// text and needs this as the reset point and scroll origin.
	/// </summary>
	private Vector2 original_text_user_news_pos;

	// Use this for initialization
	void Awake () {
		// Without global state nothing below can be populated, so the component stays unregistered
		// and inert.
		if( g.gl == null )
			return ;

		g.game_main_vc = this;
		rect_tr_text_user_news = textUserNews.rectTransform;
		// Must be captured before UpdateUserNews runs, since that call may move the text off its
		// resting position.
		original_text_user_news_pos = rect_tr_text_user_news.anchoredPosition;

		InitView ();
		UpdateView ();

		UpdateUserNews ();
		UpdateChannelEndTime ();
		UpdateBiddingAndLongContractNum ();
		UpdateUsedShipBidNum ();
		UpdatePlayTimeChargeTime ();

		if (g.gl.TutorialOn) {
			CheckTutorial ();
		}

		if(g.gl.IsGameEnd){
			DisableButtonsForEnding();
		}
	}

	void OnDestroy(){
		g.game_main_vc = null;
	}

	void InitView(){
		textBottomButtons [0].text = g.sub_lang.getString ("regular_list");
		textBottomButtons [1].text = g.sub_lang.getString ("buy_ship");
		textBottomButtons [2].text = g.sub_lang.getString ("report");
		textBottomButtons [3].text = g.sub_lang.getString ("news");
		textBottomButtons [4].text = g.sub_lang.getString ("store");
		textBottomButtons [5].text = g.sub_lang.getString ("bidding_list_simple");
		textBottomButtons [6].text = g.sub_lang.getString ("usedship_bidding_list_simple");
		textBottomButtons [7].text = g.sub_lang.getString ("alliance");

		UpdateNewMark ();
		ShowNewReportMark (is_new_report);

		// The countdown box is shown only while a positive end time lies in the future;
		// UpdateChannelEndTime can hide it again later but never re-shows it.
		if (g.gl.ChannelEndTime > 0 && g.gl.CurrentServerTime < g.gl.ChannelEndTime) {
			textChannelEndTime.transform.parent.gameObject.SetActive(true);
		} else {
			textChannelEndTime.transform.parent.gameObject.SetActive(false);
		}

		// Same window test as UpdatePlayTimeChargeTime, so the box starts out in the state that
		// method will keep it in.
		if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY &&
		    g.gl.CurrentTime >= g.gl.ChannelProceedTime &&
		    g.gl.CurrentTime < g.gl.PlayEndTime) {
			textPlayTimeChargeTime.transform.parent.gameObject.SetActive(true);
		} else {
			textPlayTimeChargeTime.transform.parent.gameObject.SetActive(false);
		}

		// At game end the withdraw button is offered in every mode, and continue only in single
		// play.
		if (g.gl.IsGameEnd) {
			buttonWithdraw.gameObject.SetActive (true);
			buttonWithdraw.GetComponentInChildren<Text> ().text = g.sub_lang.getString ("withdraw");

			if (g.gl.PlayMode == (int)Global.PLAY_MODE.SINGLE_PLAY) {
				buttonContinue.gameObject.SetActive (true);
				buttonContinue.GetComponentInChildren<Text> ().text = g.sub_lang.getString ("continue");
			} else {
				buttonContinue.gameObject.SetActive (false);
			}
		} else {
			buttonWithdraw.gameObject.SetActive (false);
			buttonContinue.gameObject.SetActive (false);
		}
	}

	public void UpdateView(){
		//입찰한 중고선 경매 있는지 확인
		bool on_used_ship_bid = false;
		// A used-ship bid counts as live when it is not won, not expired and has a positive price;
		// after game end the market button stays hidden whatever bids remain.
		if (g.gl.IsGameEnd == false) {
			for (int i = 0; i < g.gl.UsedShipBid.Count ; i++) {
				if (g.gl.UsedShipBid [i].win == 0
					&& g.gl.UsedShipBid [i].bid_end_time > g.gl.CurrentServerTime
					&& g.gl.UsedShipBid [i].bid_price > 0) {
					on_used_ship_bid = true;
					break;
				}
			}
		}

		buttonBottom [(int)Global.MAINBOTTOMBUTTON.USED_SHIP_MARKET].gameObject.SetActive (on_used_ship_bid);

		if (g.gl.PlayMode == (int)Global.PLAY_MODE.SINGLE_PLAY) {
			buttonBottom [(int)Global.MAINBOTTOMBUTTON.ALLIANCE].gameObject.SetActive (false);
		} else {
			buttonBottom [(int)Global.MAINBOTTOMBUTTON.ALLIANCE].gameObject.SetActive (true);
		}

		// Branch UI requires license level 2 or higher; when hidden, its close button is hidden
		// too so no stray control is left on screen.
		bool show_branch_list = g.gl.User.license > 1;
		branch_list.gameObject.SetActive (show_branch_list);
		buttonShowBranchList.gameObject.SetActive (show_branch_list);
		if (!show_branch_list) {
			branch_list.buttonCloseBiddingList.gameObject.SetActive (false);
		}
	}

	public void UpdateShipList(){
		ship_list.UpdateScrollView ();

		int unregular_anchor_ship_num = 0;
		int regular_anchor_ship_num = 0;
		// Walks the first ship_num entries of UserShip and splits ships in ANCHOR status by
		// whether regular_operation is zero; ships in other statuses are not counted.
		for (int i = 0; i < g.gl.User.ship_num; i++) {
			if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ANCHOR) {
				if (g.gl.UserShip [i].regular_operation == 0) {
					unregular_anchor_ship_num++;
				} else {
					regular_anchor_ship_num++;
				}
			}
		}

		textUnregularAnchorShipNum.text = unregular_anchor_ship_num.ToString ();
		textRegularAnchorShipNum.text = regular_anchor_ship_num.ToString ();
	}

	public void HightShipUnitOnShipList(int ship_idx){
		ship_list.HighlightShipUnit (ship_idx);
	}

	public void CancelSelectionOnShipList(){
		ship_list.CancelSelection ();
	}

	public void UpdateBranchList(){
		branch_list.UpdateScrollView ();
	}

	public void ShowShipSimple(bool show = true){
		if (show) {
			// The panel is refreshed and repositioned for the current selection before being
			// activated, so it never appears with stale data.
			ship_simple.UpdateView (g.gl.SelectedShipIdx);
			ship_simple.UpdatePosition ();
		}

		ship_simple.gameObject.SetActive (show);
	}

	public void ShowPortSimpleInfo(bool show = true){
		if (show) {
			port_simple_info.UpdateView (g.gl.SelectedPortIdx);
			port_simple_info.UpdatePosition ();
		}
		
		port_simple_info.gameObject.SetActive (show);
	}

	public void UpdateShipSimple(int ship_idx){
		// Updates are ignored while the panel is hidden; ShowShipSimple refreshes it anyway when
		// it is next shown.
		if (ship_simple.gameObject.activeSelf) {
			ship_simple.UpdateView (ship_idx);
		}
	}

	public void LoadDrillShipVC(){
		g.gl.PlayEffect (SFX.OPEN_WINDOW);
		Instantiate(Resources.Load<GameObject>("Subview/GameMain/DrillShipVC"));
	}

	public void UpdateNewMark(){
		// One badge covers both notices and alarms, so it stays lit until both flags are cleared.
		objNewAnnounce.SetActive (g.gl.IsNewNotice || g.gl.IsNewAlarm);
		objNewNews.SetActive (g.gl.IsNewNews);
		objNewMail.SetActive (g.gl.IsNewMail);
		objNewAlliancePost.SetActive (g.gl.IsNewAlliancePost);
	}

	public void UpdateUserNews(){
		// An empty queue hides the ticker and ends the chain started by OnCompleteUpdateUserNews.
		if (g.gl.UserNews.Count <= 0) {
			rectTrUserNews.gameObject.SetActive(false);
			return ;
		} else {
			rectTrUserNews.gameObject.SetActive(true);
		}

		// Peek leaves the item at the queue head while it is displayed; OnCompleteUpdateUserNews
		// dequeues it only after the slide-out finishes.
		Global.user_news user_news = g.gl.UserNews.Peek ();
		string message_text = string.Empty;
		int ship_type;
		int args;
		// Each news_idx picks a localized template; args[0] indexes ShipInfo for idx 1 and 6 and
		// PortInfo for idx 2 and 3. Any other idx leaves message_text empty, yet the panel still
		// slides in and out.
		switch (user_news.news_idx) {
		case 1 :
			args = user_news.args[0];
			ship_type = g.gl.ShipInfo[args].type;
			
			message_text = string.Format(g.sub_lang.getString("user_news_new_ship")
			                             , user_news.company_name
			                             , Currency.currency(g.gl.ShipInfo[args].dwt)
			                             , g.sub_lang.getString("ship_type_" + ship_type.ToString()));
			break;
		case 2 :
			args = user_news.args[0];
			message_text = string.Format(g.sub_lang.getString("user_news_open_branch")
			                             , user_news.company_name
			                             , g.gl.PortInfo[args].name);
			break;
		case 3 :
			args = user_news.args[0];
			message_text = string.Format(g.sub_lang.getString("user_news_buy_port")
			                             , user_news.company_name
			                             , g.gl.PortInfo[args].name);
			break;
		case 4 :
			int license_type = user_news.args[0];
			
			int ship_type_license;
			// License levels above 1 map down by one to a ship type, so 3 gives ship_type_2 while
			// 1 stays ship_type_1.
			if (license_type > 1) {
				ship_type_license = license_type - 1;
			} else {
				ship_type_license = license_type;
			}
			
			message_text = string.Format(g.sub_lang.getString("user_news_get_license")
			                             , user_news.company_name
			                             , g.sub_lang.getString("ship_type_" + ship_type_license.ToString()));
			break;
		case 5 :
			message_text = string.Format(g.sub_lang.getString("user_news_regular_operation_license")
			                             , user_news.company_name);
			break;
		case 6 :
			args = user_news.args[0];
			ship_type = g.gl.ShipInfo[args].type;
			
			message_text = string.Format(g.sub_lang.getString("user_news_new_drill_ship")
			                             , user_news.company_name
			                             , g.sub_lang.getString("ship_type_" + ship_type.ToString()));
			break;
		default:
			break;
		}
		
		textUserNews.text = message_text;
		// Stops any scroll still running from the previous item before the text is repositioned.
		rect_tr_text_user_news.DOKill();
		
		// Text that fits inside its rect sits still at the cached position; longer text scrolls.
		if(textUserNews.preferredWidth < textUserNews.rectTransform.sizeDelta.x){
			rect_tr_text_user_news.anchoredPosition = original_text_user_news_pos;
		} else {
			// Long text starts half the panel width to the right of its resting point.
			rect_tr_text_user_news.anchoredPosition = original_text_user_news_pos + new Vector2(rectTrUserNews.sizeDelta.x*0.5f, 0);

			float target_x = original_text_user_news_pos.x;
			// The end point puts the text's whole width plus a 10-unit gap to the left of the
			// start, for example x 0 and width 400 give a target of -410.
			target_x -= (textUserNews.preferredWidth + 10f);
			// DOAnchorPosX takes a duration, so 14 is the number of seconds the scroll lasts,
			// starting after a 1.5-second delay.
			float speed = 14f;
			rect_tr_text_user_news.DOAnchorPosX(target_x, speed, false).SetDelay(1.5f);
		}

		// Kills the previous slide sequence so its OnComplete cannot dequeue a second item.
		rectTrUserNews.DOKill();
		Vector2 hide_pos = rectTrUserNews.anchoredPosition;
		// Parks the panel just below the visible area at minus its height minus 10 before the
		// slide-in.
		hide_pos.y = -rectTrUserNews.sizeDelta.y-10;
		rectTrUserNews.anchoredPosition = hide_pos;
		
		Sequence seq = DOTween.Sequence();
		// The timeline is: wait 1 s, slide up 0.5 s, hold 5 s, slide back 0.5 s, for 7 s in all.
		// Then the finished item is dequeued and the next one is shown.
		seq.AppendInterval(1f)
		   .Append(rectTrUserNews.DOAnchorPosY(0, 0.5f, false))
		   .AppendInterval(5f)
		   .Append(rectTrUserNews.DOAnchorPosY(hide_pos.y, 0.5f, false))
			.OnComplete(OnCompleteUpdateUserNews);
	}

	public void UpdateBiddingAndLongContractNum(){
		int bidding_num = 0;
		int long_conract_num = 0;

		// Contract bids use the same live-bid test as used ships. Each badge is hidden at zero and
		// otherwise shows its count in its child Text.
		for (int i = 0; i < g.gl.ContractBidNum; i++) {
			if(g.gl.ContractBid[i].win == 0 && g.gl.ContractBid[i].bid_end_time > g.gl.CurrentServerTime && g.gl.ContractBid[i].bid_price > 0){
				bidding_num++;
			}
		}

		for (int i = 0; i < g.gl.UserLongContractNum; i++) {
			if(g.gl.UserLongContract[i].status <= 1){			// ongoing, cancelling
				long_conract_num++;
			}
		}

		if (bidding_num == 0) {
			objBiddingNumBg.SetActive(false);
		} else {
			objBiddingNumBg.SetActive(true);
			objBiddingNumBg.GetComponentInChildren<Text>().text = bidding_num.ToString();
		}

		if (long_conract_num == 0) {
			objLongContractNumBg.SetActive(false);
		} else {
			objLongContractNumBg.SetActive(true);
			objLongContractNumBg.GetComponentInChildren<Text>().text = long_conract_num.ToString();
		}
	}

	public void UpdateUsedShipBidNum(){
		int usedship_bidding_num = 0;
		
		for (int i = 0; i < g.gl.UsedShipBid.Count; i++) {
			if(g.gl.UsedShipBid[i].win == 0 && g.gl.UsedShipBid[i].bid_end_time > g.gl.CurrentServerTime && g.gl.UsedShipBid[i].bid_price > 0){
				usedship_bidding_num++;
			}
		}
		
		if (usedship_bidding_num == 0) {
			objUsedShipBiddingNumBg.SetActive(false);
		} else {
			objUsedShipBiddingNumBg.SetActive(true);
			objUsedShipBiddingNumBg.GetComponentInChildren<Text>().text = usedship_bidding_num.ToString();
		}
	}

	void OnCompleteUpdateUserNews(){
		// Removes the item that UpdateUserNews only peeked; if more remain, the ticker immediately
		// restarts with the next one.
		g.gl.UserNews.Dequeue ();
		
		if (g.gl.UserNews.Count > 0) {
			UpdateUserNews();
		}
	}

	public void ShowNewReportMark(bool show = true){
		is_new_report = show;
		objNewReport.SetActive (show);
	}

	void LoadBuyShipScene(){
		UnityEngine.SceneManagement.SceneManager.LoadScene("BuyShip");
	}

	void GetShipyardData(){
		// Request fields are joined with a backquote followed by a space, the same separator
		// ResponseFromServer splits replies on.
		string request_str = string.Format ("{0}` {1}` {2}` {3}", Global.GetRequestID(), g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
		RequestToServer ("port/get_shipyard_data.php", request_str, true, (int)REQUEST.GET_SHIPYARD_DATA);
	}

	public bool IsPortSimpleInfoActive(){
		return port_simple_info.gameObject.activeSelf;
	}

	void CheckTutorial(){
		// At these three tutorial steps, arriving on this screen advances the tutorial.
		if (g.gl.TutorialIdx == 20 || g.gl.TutorialIdx == 56 || g.gl.TutorialIdx == 64)
		{
			g.tutorial_mgr.updateNextTutorial ();
		}
	}

	public void HideSettingButtons(){
		// Routes through the toggle so the flag, sprite and animator stay consistent.
		if (is_setting_visible) {
			OnTouchSetting ();
		}
	}

	public void UpdateChannelEndTime(){
		if (g.gl.ChannelEndTime > 0 && g.gl.CurrentServerTime < g.gl.ChannelEndTime && g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
			// The remaining seconds are split into days, hours and minutes, for example 93784 s
			// gives 1 day (remainder 7384), 2 hours (remainder 184) and 3 minutes. Leading zero
			// units are dropped from the text.
			int time_interval = (int)DateFunc.getTimeInterval (g.gl.CurrentServerTime, g.gl.ChannelEndTime);
			int day = time_interval / 86400;
			int hour = (time_interval % 86400)/3600;
			int minute = (time_interval % 3600)/60;
			
			if( day > 0 ){
				textChannelEndTime.text = string.Format ("{0} : {1}{2} {3}{4} {5}{6}", g.sub_lang.getString ("game_end"), day, g.sub_lang.getString ("day2"), hour, g.sub_lang.getString ("hour"), minute, g.sub_lang.getString ("minute"));
			} else if( hour > 0 ) {
				textChannelEndTime.text = string.Format ("{0} : {1}{2} {3}{4}", g.sub_lang.getString ("game_end"), hour, g.sub_lang.getString ("hour"), minute, g.sub_lang.getString ("minute"));
			} else {
				textChannelEndTime.text = string.Format ("{0} : {1}{2}", g.sub_lang.getString ("game_end"), minute, g.sub_lang.getString ("minute"));
			}
		} else {
			// Once the end time passes, or the mode is not multiplayer, the box is hidden; only
			// InitView on a reload shows it again.
			textChannelEndTime.transform.parent.gameObject.SetActive(false);
		}
	}

	public void UpdatePlayTimeChargeTime(){
		if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY &&
		    g.gl.CurrentTime >= g.gl.ChannelProceedTime &&
		    g.gl.CurrentTime < g.gl.PlayEndTime) {
			textPlayTimeChargeTime.transform.parent.gameObject.SetActive(true);
			
			// Reads the two-digit group above the last two digits of the server time as min and
			// the last two digits as sec.
			long min = (g.gl.CurrentServerTime/100) % 100 ;
			long sec = g.gl.CurrentServerTime % 100;
			
			// Displays 1 minus the parity of min and 60 minus sec, for example min 14 and sec 5
			// give "01:55" and min 15 and sec 30 give "00:30".
			textPlayTimeChargeTime.text = string.Format("{0:00}:{1:00}", 1-(min%2), 60-sec);
		} else {
			textPlayTimeChargeTime.transform.parent.gameObject.SetActive(false);
		}
	}

	void DisableButtonsForEnding(){
		// These four buttons are disabled rather than hidden once the game has ended; Awake calls
		// this after UpdateView.
		SetGui.SetButtonDisable (buttonBottom [(int)Global.MAINBOTTOMBUTTON.STORE]);		//주식상점
		SetGui.SetButtonDisable (buttonBottom [(int)Global.MAINBOTTOMBUTTON.LIVE_MARKET]);	//공개경매
		SetGui.SetButtonDisable (buttonBottom [(int)Global.MAINBOTTOMBUTTON.USED_SHIP_MARKET]);	//중고선 경매
		SetGui.SetButtonDisable (buttonBottom [(int)Global.MAINBOTTOMBUTTON.ALLIANCE]);		//연합
	}

	public void OnZoomOut(){
		camera_mgr.ZoomOut ();
	}

	public void OnShowShipList( bool show ){
		ship_list.ShowList (show);
	}

	public void OnShowBranchList( bool show){
		branch_list.ShowList (show);
	}

	public void OnLoadShipDetail1VC(){
		g.gl.PlayEffect (SFX.OPEN_WINDOW);
		GameObject detail_obj = Instantiate(Resources.Load<GameObject>("Subview/GameMain/ShipDetail1VC"));
		ShipDetail1VC detail_tmp = detail_obj.GetComponent<ShipDetail1VC>();
		detail_tmp.Load();
	}

	public void OnHideShipSimple(){
		g.gl.PlayEffect (SFX.NORMAL_BUTTON);
		ShowShipSimple (false);
	}

	public void OnTouchBottomButton(int idx){
		switch (idx) {
		case (int)Global.MAINBOTTOMBUTTON.LONG_CONTRACT_LIST://정기용선계약한
			// Falling short of the operations-office license shows a message box and opens
			// nothing.
			if(g.gl.User.license < (int)Global.LICENSE.OPERATIONS_OFFICE){
				ShowMessageBox(1, (int)Global.MESSAGE.LACK_LICENSE_LEVEL, null);
				break;
			}
			
			// The false value tells the opened list to show contracts that are not filtered by
			// port.
			g.gl.LongTermContractListByPort = false;
			Instantiate(Resources.Load<GameObject>("Subview/Port/LongTermContractListVC"));
			break;
		case (int)Global.MAINBOTTOMBUTTON.BUY_SHIP://조선소
			// The shipyard is fetched only at normal game speed; otherwise a warning is shown, and
			// accepting it in CloseMessage_Ok stops the timer and fetches anyway.
			if( GameTimer.GetGameSpeed() == (int)Global.TIME_SPEED.NORMAL_SPEED ){
				GetShipyardData();
			} else {
				ShowMessageBox(3, (int)Global.MESSAGE.WARNING_WHILE_FAST_FORWARDING, null);
			}
			break;
		case (int)Global.MAINBOTTOMBUTTON.REPORT://보고서
			ShowNewReportMark(false);
			Instantiate(Resources.Load<GameObject>("Subview/GameMain/ReportVC"));
			break;
		case (int)Global.MAINBOTTOMBUTTON.NEWS://회사동향
			if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
				// Stores the current time divided by 100 as the last news check, under a separate
				// key for each play mode, and then clears the news badge.
				PlayerPrefs.SetString ("CHECK_NEWS_DATE", (g.gl.CurrentTime / 100).ToString ());
			} else {
				PlayerPrefs.SetString ("CHECK_NEWS_DATE_S", (g.gl.CurrentTime / 100).ToString ());
			}
			
			g.gl.IsNewNews = false;
			UpdateNewMark();
			
			Instantiate(Resources.Load<GameObject>("Subview/GameMain/NewsVC"));
			break;
		case (int)Global.MAINBOTTOMBUTTON.STORE://상점
			g.game_mgr.LoadInAppVC(-1);
			break;
		case (int)Global.MAINBOTTOMBUTTON.LIVE_MARKET://공개경매
			if(g.gl.User.license < (int)Global.LICENSE.OPERATIONS_OFFICE){
				ShowMessageBox(1, (int)Global.MESSAGE.LACK_LICENSE_LEVEL, null);
				break;
			}
			
			g.gl.BiddingListByPort = false;
			Instantiate(Resources.Load<GameObject>("Subview/Port/BiddingListVC"));
			break;
		case (int)Global.MAINBOTTOMBUTTON.USED_SHIP_MARKET:   //중고선 경매
			Instantiate(Resources.Load<GameObject>("Subview/BuyShip/UsedShipBiddingListVC"));
			break;
		case (int)Global.MAINBOTTOMBUTTON.ALLIANCE://연합회
			if(g.gl.User.license < (int)Global.LICENSE.OPERATIONS_OFFICE){
				ShowMessageBox(1, (int)Global.MESSAGE.LACK_LICENSE_LEVEL, null);
				break;
			} else {
				GameObject subview_id;
				if(g.gl.User.alliance_id == 0){
					subview_id = Instantiate(Resources.Load<GameObject>("Subview/Alliance/AllianceListVC"));
				} else {
					// A nonzero alliance_id opens that alliance by its absolute value; zero opens
					// the alliance list instead.
					g.gl.SelectedAllianceIdx = System.Math.Abs(g.gl.User.alliance_id);
					subview_id = Instantiate(Resources.Load<GameObject>("Subview/Alliance/AllianceVC"));
				}
				
				// Registering the instance id lets the game manager track this subview, and the
				// game timer is stopped only on this path, not after the license refusal.
				g.game_mgr.AddSubviewId(subview_id.GetInstanceID());
			}
			g.game_timer.StopTimer(0);
			break;
		default:
			break;
		}
	}

	protected override void CloseMessage_Ok(int message_index){
		base.CloseMessage_Ok (message_index);

		// Confirming the return-to-title dialog records play time and exits; confirming the
		// fast-forward warning pauses time and loads the shipyard.
		if (message_index == (int)Global.MESSAGE.MOVE_TO_FIRST_SCENE) {
			g.game_timer.UpdatePlayTimeAndExit ();
		} else if (message_index == (int)Global.MESSAGE.WARNING_WHILE_FAST_FORWARDING) {
			g.game_timer.StopTimer (0);
			GetShipyardData ();
		}
	}

	protected override void CloseMessage_Cancel(int message_index){
		base.CloseMessage_Cancel (message_index);
		
		// Cancelling the return-to-title dialog closes the placeholder subview id -1 that
		// OnTouchSettingButton case 3 registered.
		if (message_index == (int)Global.MESSAGE.MOVE_TO_FIRST_SCENE) {
			g.game_mgr.OnSubviewClose(-1,true);
		}
	}

	public void OnTouchUpperButton(int idx){
		switch (idx) {
		case (int)Global.MAINUPPERBUTTON.RANK:
			GameObject subview_id = Instantiate(Resources.Load<GameObject>("Subview/GameMain/RankVC"));
			g.game_mgr.AddSubviewId(subview_id.GetInstanceID());
			g.game_timer.StopTimer(0);
			break;
		case (int)Global.MAINUPPERBUTTON.ANNOUNCE_AND_ALARM:
			// The alarm check time is saved with a mode-specific key, and both the alarm and
			// notice flags are cleared so the shared badge goes off.
			if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
				PlayerPrefs.SetString ("CHECK_ALARM_DATE", g.gl.CurrentTime.ToString());
			} else {
				PlayerPrefs.SetString ("CHECK_ALARM_DATE_S", g.gl.CurrentTime.ToString());
			}
			g.gl.IsNewAlarm = false;
			g.gl.IsNewNotice = false;
			UpdateNewMark();
			
			subview_id = Instantiate(Resources.Load<GameObject>("Subview/GameMain/AlarmVC"));
			g.game_mgr.AddSubviewId(subview_id.GetInstanceID());
			g.game_timer.StopTimer(0);
			break;
		case (int)Global.MAINUPPERBUTTON.MAIL:
			g.gl.IsNewMail = false;
			UpdateNewMark();
			
			subview_id = Instantiate(Resources.Load<GameObject>("Subview/Mail/MailVC"));
			g.game_mgr.AddSubviewId(subview_id.GetInstanceID());
			g.game_timer.StopTimer(0);
			break;
		default:
			break;
		}
	}

	public void OnTouchSetting(){
		is_setting_visible = !is_setting_visible;

		if (is_setting_visible) {
			g.gl.PlayEffect (SFX.SLIDING_WINDOW);
		}
				
		// Sprite 0 is used while the drawer is open and sprite 1 while it is closed.
		int i = is_setting_visible ? 0 : 1;
		imageSettingBg.sprite = spriteSetting[i];

		// Both triggers are reset first, so a trigger left from a quick earlier toggle cannot fire
		// after the new one.
		animatorSettingBg.ResetTrigger ("Close");
		animatorSettingBg.ResetTrigger ("Show");
		if (is_setting_visible) {
			animatorSettingBg.SetTrigger ("Show");
		}
		else {
			animatorSettingBg.SetTrigger ("Close");
		}
	}

	public void OnTouchSettingButton(int idx){
		switch (idx) {
		case 0:
			g.gl.PlayEffect(SFX.OPEN_WINDOW);
			GameObject subview_obj = Instantiate(Resources.Load<GameObject>("Subview/Option/CompanyProfile"));
			g.game_mgr.AddSubviewId(subview_obj.GetInstanceID());
			g.game_timer.StopTimer(0);
			break;
		case 1:
			g.gl.PlayEffect(SFX.OPEN_WINDOW);
			subview_obj = Instantiate(Resources.Load<GameObject>("Subview/Option/OptionVC"));
			g.game_mgr.AddSubviewId(subview_obj.GetInstanceID());
			g.game_timer.StopTimer(0);
			break;
		case 2:
			g.gl.PlayEffect(SFX.OPEN_WINDOW);
			subview_obj = Instantiate(Resources.Load<GameObject>("Subview/Option/UserProfileVC"));
			
			g.game_mgr.AddSubviewId(subview_obj.GetInstanceID());
			g.game_timer.StopTimer(0);
			break;
		case 3:
			// No subview object is created here, so -1 is registered to keep the game manager's
			// subview tracking and the paused timer in step with the dialog.
			ShowMessageBox (3, (int)Global.MESSAGE.MOVE_TO_FIRST_SCENE, null);
			g.game_mgr.AddSubviewId (-1);
			g.game_timer.StopTimer (0);
			break;
		}
	}

	public void OnGoPort(){
		g.gl.PlayEffect (SFX.SHIP_PORT_SELECT);
		g.game_timer.StopTimer (0);
		g.game_mgr.GoPort ();
	}

	public void OnWithdrawFromChannel(){
		// Withdrawal happens only after the double-confirm dialog calls back into
		// OnConfirmFromDoubleConfirmMessage.
		GameObject obj = Instantiate(Resources.Load<GameObject>("SubView/Misc/DoubleConfirmMessageVC"));
		DoubleConfirmMessageVC dcm_vc = obj.GetComponent<DoubleConfirmMessageVC>();
		dcm_vc.UpdateView (1);
		dcm_vc.AddCofirmListener (OnConfirmFromDoubleConfirmMessage);
	}

	public void OnContinueGame(){
		string request_str;
		request_str = string.Format ("{0}` {1}` {2}", Global.GetRequestID(), g.gl.UserID, g.gl.Passwd);
		// A success reply logs the user out with RELOGIN.
		RequestToServer ("change_user_info/continue_single_play.php", request_str, true, (int)GameMainVC.REQUEST.CONTINUE_SINGLE_PLAY);
	}

	//--서버 통신 부분
	//확인 클릭
	public void OnConfirmFromDoubleConfirmMessage(){
		string request_str;
		// The first field is the literal 2 rather than a generated request id as in the other
		// requests.
		request_str = string.Format ("{0}` {1}` {2}", 2, g.gl.UserID, g.gl.Passwd);
		RequestToServer ("change_user_info/remove_userinfo_in_channel_1.php", request_str, true, (int)GameMainVC.REQUEST.WITHDRAW_FROM_CHANNEL);
	}
	
	protected override void ResponseFromServer(string content, int request_idx){
		if (request_idx == (int)REQUEST.GET_SHIPYARD_DATA) {
			// Replies are backquote-space separated; the success marker is the last token and the
			// used-ship count is the first.
			string[] words = Regex.Split (content, "` ");
			
			if (words [words.Length - 1].Equals ("get_shipyard_data_ok")) {
				g.gl.UsedShipNum = int.Parse (words [0]);
				LoadBuyShipScene ();
			} else {
				ShowNetworkErrorMessage (content);
			}
		} else if (request_idx == (int)REQUEST.WITHDRAW_FROM_CHANNEL) {
			// This reply must match the whole marker exactly; on success local data is reset
			// before logging out.
			if (content.Equals ("remove_userinfo_in_channel_ok")) {
				//logout
				g.game_mgr.ResetLocalData ();
				g.game_mgr.LogOut (GameManager.LOGOUT_TYPE.REMOVE_USREINFO);
			} else {
				ShowNetworkErrorMessage (content);
			}
		} else if (request_idx == (int)REQUEST.CONTINUE_SINGLE_PLAY) {
			if (content.Equals ("continue_single_play_ok")) {
				//logout
				g.game_mgr.LogOut (GameManager.LOGOUT_TYPE.RELOGIN);
			} else {
				ShowNetworkErrorMessage (content);
			}
		}
	}
}
