/*
 * Runs the game's session lifecycle as one persistent MonoBehaviour: startup version check and
 * social sign-in, login, entering the main and port scenes, logout and re-login. Once play starts,
 * a one-second server timer coroutine drives periodic polling: mail checks, detecting when
 * contract and used-ship auctions end, refreshing whichever views are open, maintenance notices
 * and channel end. Requests go out through RequestToServer with a REQUEST index.
 * ResponseFromServer and ResponseErrorFromServer dispatch on that index and parse backtick-space
 * separated replies into the shared g.gl state. Starting popups chain through message-close
 * callbacks. A list of open subview ids decides when the game timer may resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using Random = UnityEngine.Random;

/// <summary>
/// Kept alive across scene loads and registered as g.game_mgr, so other views call back into it for
/// popups, alarms and logout.
/// </summary>
public class GameManager : NetworkObject {
    /// <summary>
    /// Chooses what Exit shows after returning to Title: an update prompt, a maintenance notice or
    /// a duplicate-login notice. RELOGIN additionally triggers an automatic login once Title loads.
    /// </summary>
    public enum LOGOUT_TYPE {
        EXIT_BUTTON,
        SERVER_CONNECTION_FAILED,
        REMOVE_USREINFO,
        RELOGIN,
        SERVER_MAINTENANCE,
        APP_UPDATE,
        DUPLICATE_LOGIN
    }

    /// <summary>
    /// Passed as the request index to RequestToServer and handed back to the response and error
    /// overrides, which branch on it; the order fixes the int values used in those comparisons.
    /// </summary>
    private enum REQUEST {
        GET_PORT_DATA,
        GET_CONTRACT_BIDDING_RESULT,
        CHECK_MESSAGE,
        CHECK_SERVER_0,
        CHECK_SERVER_1,
        REMOVE_USERINFO_IN_CHANNEL,
        GET_OWNER_USED_BIDDING_RESULT,
        GET_BIDDER_USED_BIDDING_RESULT
    }

    /// <summary>
    /// Static, so the path set through SetFileDirectory is shared by every instance and reachable
    /// without a reference to the manager.
    /// </summary>
    public static string file_directory = null;

    /// <summary>
    /// Server time at which the maintenance notice pops up; set through MaintenanceTime or from
    /// each mail-check reply, and compared for exact equality every timer tick.
    /// </summary>
    private long maintenance_time;
    private Login login;
    private WaitForSeconds server_timer_duration;
    /// <summary>
    /// Set by LogOut for RELOGIN and consumed by OnSceneLoaded when Title finishes loading, which
    /// then starts login again.
    /// </summary>
    private bool re_login;
    private GameObject inapp_vc;
    /// <summary>
    /// Port chosen in GoPort, kept here because the port-data reply and LoadPortScene apply it
    /// later, after the request round trip.
    /// </summary>
    private int selected_port_idx = -1;
    /// <summary>
    /// Instance ids of subviews currently open; while any remain, OnSubviewClose keeps the game
    /// timer stopped. Cleared on every scene load.
    /// </summary>
    private List<int> subview_ids;
    /// <summary>
    /// Version string from the latest mail-check reply; compared against the client's version and
    /// passed to the update message box.
    /// </summary>
    private string server_version;
    /// <summary>
    /// Counts server timer ticks from 0 to 119 and wraps, so with one-second ticks CheckNewMail
    /// fires once per 120 ticks, at the tick equal to mail_check_time_offset.
    /// </summary>
    private int mail_timer;
    /// <summary>
    /// Picked once in Start from 100 to 119 inclusive, so clients poll mail at different points of
    /// the 120-tick cycle.
    /// </summary>
    private int mail_check_time_offset;
    /// <summary>
    /// Holds the quit dialog so the back/escape key toggles it: the first press creates it, the
    /// next press destroys it.
    /// </summary>
    private GameObject quit_vc;
    /// <summary>
    /// Loading overlay shown while port name textures are captured; the null checks stop a second
    /// overlay from stacking.
    /// </summary>
    private GameObject local_connecting_vc;

    public long MaintenanceTime {
        set { maintenance_time = value; }
    }

    /// <summary>
    /// Days skipped while away; ShowStartingPopup reports it with one decimal and then zeroes it.
    /// </summary>
    public float SkippedDays {
        get;
        set;
    }

    /// <summary>
    /// Set in StartGame_Coroutine and consumed one at a time by ShowStartingPopup, each flag
    /// cleared when its popup is shown so it appears once per game start.
    /// </summary>
    private bool show_bankrupt_caution;
    private bool show_play_time_end;
    private bool show_time_pass_caution;

    private bool show_alliance_level_up;

    /// <summary>
    /// Static count shared by every copy of this component; only the first copy to wake survives.
    /// </summary>
    private static int awake_count;

    /// <summary>
    /// Later copies, such as one placed in a scene that is loaded again, destroy themselves before
    /// touching any global, so g.game_mgr and the sceneLoaded handler are registered only once.
    /// </summary>
    private void Awake() {
        if (awake_count > 0) {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        awake_count++;

        g.game_mgr = this;
        subview_ids = new List<int>();
        NotificationManager.Initialize();
        // Unhooked in OnDestroy; the duplicate that returns early never subscribes, so its
        // destruction removes nothing.
        SceneManager.sceneLoaded += OnSceneLoaded;

        Application.targetFrameRate = 30;
    }

    /// <summary>
    /// Runs after Awake, so the Login component on the same object is available. The version check
    /// starts as CHECK_SERVER_0; if it fails, ResponseErrorFromServer retries it as CHECK_SERVER_1.
    /// </summary>
    private void Start() {
        login = gameObject.GetComponent<Login>();
        server_timer_duration = new WaitForSeconds(1.0f);
        mail_timer = 0;
        mail_check_time_offset = Random.Range(100, 120);
        g.gl.PlayBGM(0, false);

        AuthenticateSocial();
        RequestToServer("login/check_version.php", string.Empty, true, (int) REQUEST.CHECK_SERVER_0);
    }

    private void OnDestroy() {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// The quit dialog is created only through this key check, so quit_vc is null when no dialog is
    /// open.
    /// </summary>
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (quit_vc == null) {
                quit_vc = Instantiate(Resources.Load<GameObject>("Subview/Misc/QuitVC"));
            }
            else {
                Destroy(quit_vc);
            }
        }
    }

    /// <summary>
    /// On pause it stores the wall-clock second and schedules the local notification. On resume it
    /// cancels that notification and compares times: for example, leaving at 1000 and returning at
    /// 1008 is more than 5 seconds, so the session logs out and logs in again. Title scene and
    /// in-app purchase flows are exempt, because purchases pause the app.
    /// </summary>
    private void OnApplicationPause(bool pause) {
        var scene_name = SceneManager.GetActiveScene().name;
        if (pause) {
            if (!scene_name.Equals("Title") && !g.gl.IsInAppPurchase) {
                PlayerPrefs.SetString("BACKGROUND_TIME", UnixTimeNow().ToString());
                NotificationManager.addLocalNotification();
            }
        }
        else {
            NotificationManager.cancelLocalNotification();
            if (!scene_name.Equals("Title") && !g.gl.IsInAppPurchase) {
                // With no stored time the default "0" makes the gap huge, so a resume without a
                // recorded pause forces re-login.
                var leaved_time = long.Parse(PlayerPrefs.GetString("BACKGROUND_TIME", "0"));
                var current_time = UnixTimeNow();
                if (current_time - leaved_time > 5) {
                    LogOut(LOGOUT_TYPE.RELOGIN);
                }
            }
        }
    }

    /// <summary>
    /// Every scene change clears subview_ids, since subviews from the old scene are gone. Reaching
    /// Title with re_login set (from LogOut RELOGIN) starts login once and clears the flag first,
    /// so later Title loads do not repeat it.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        subview_ids.Clear();
        if (scene.name.Equals("Title")) {
            if (re_login) {
                re_login = false;
                RequestLogin(true);
            }
        }
    }

    /// <summary>
    /// Resets per-session selections to -1 and empties the cached long-term contracts, four classes
    /// for every port, so a re-login does not show data from the previous session.
    /// </summary>
    private void InitSetting() {
        CameraManager.InitCameraTransform();
        PortSimpleInfo.saved_active = false;
        GameMainVC.is_new_report = false;
        SkippedDays = 0;
        g.gl.SelectedPortIdx = -1;
        g.gl.SelectedShipIdx = -1;
        g.gl.SelectedShipIdxInLongTermContractDetail = -1;
        g.gl.NavigationStartShipIdx = -1;
        g.gl.AllPortLongContractDownloadTime = 0;
        for (var port_idx = 0; port_idx < Global.PortNum; port_idx++) {
            for (var class_idx = 0; class_idx < 4; class_idx++) {
                g.gl.AllPortLongContract[port_idx, class_idx].Clear();
            }
        }
    }

    /// <summary>
    /// The flag is passed to Login.CheckVersion after local state is reset; OnSceneLoaded passes
    /// true for automatic re-login.
    /// </summary>
    public void RequestLogin(bool re_login = false) {
        InitSetting();
        login.CheckVersion(re_login);
    }

    public void StartGame() {
        StartCoroutine("StartGame_Coroutine");
    }

    /// <summary>
    /// Order matters: name textures are captured before GameMain loads so its ships can use them,
    /// alarms are added before the main view builds, and the server timer starts only after the
    /// scene switch. Exactly one of tutorial, game-complete or the starting popup chain follows.
    /// </summary>
    private IEnumerator StartGame_Coroutine() {
        yield return StartCoroutine(CreateNameTexture());
        if (g.gl.PlayMode == (int)Global.PLAY_MODE.SINGLE_PLAY) {
            CheckNewPort();
        }

        AddLongContractWarningAlarm();

        LoadGameMainScene(0);
        yield return new AsyncOperation();
        StartServerTimer();
        if (!g.gl.TutorialDone) {
            g.gl.TutorialOn = true;
            g.gl.TutorialIdx = 0;
            Instantiate(Resources.Load<GameObject>("Subview/Misc/TutorialManager"));
        }
        else if (g.gl.IsGameEnd) {
            g.gl.TutorialOn = false;
            Instantiate(Resources.Load<GameObject>("Subview/GameMain/GameCompleteVC"));
        }
        else {
            g.gl.TutorialOn = false;
            show_bankrupt_caution = g.gl.User.company_cash < 0;
            // The play-time-end notice only applies in multiplayer, once the player's game time
            // has reached PlayEndTime.
            show_play_time_end = g.gl.CurrentTime >= g.gl.PlayEndTime && g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY;
            show_time_pass_caution = false;
            // Values below 2007010100 are ignored. Otherwise the caution shows when the channel
            // has advanced more than two years beyond the player's current time: CurrentTime
            // pushed forward 2 years by DateFunc.addYearToDate is still less than
            // ChannelProceedTime.
            if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY && g.gl.ChannelProceedTime >= (long) 2007010100) {
                var channel_proceed_date = DateFunc.addYearToDate(g.gl.CurrentTime, 2);
                if (channel_proceed_date < g.gl.ChannelProceedTime) {
                    show_time_pass_caution = true;
                }
            }

            if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
                // The level last seen is stored locally, so the level-up popup appears once per
                // increase: stored 2 and server 3 shows it and stores 3. Level 1 never triggers
                // it.
                var alliance_level = PlayerPrefs.GetInt("ALLIANCE_LEVEL", 0);
                show_alliance_level_up = g.gl.User.alliance_level > alliance_level && g.gl.User.alliance_level > 1;
                PlayerPrefs.SetInt("ALLIANCE_LEVEL", g.gl.User.alliance_level);
            }

            ShowStartingPopup();
            CheckNewNewsAlarm();
        }

        PlayerPrefs.SetInt("IN_APP_SUM", g.gl.User.in_app_sum);
        g.gl.PlayBGM(1, true);
        // Only one notification sound plays, in the priority order alarm or notice, then news,
        // then mail.
        if (g.gl.IsNewAlarm || g.gl.IsNewNotice) {
            g.gl.PlayEffect(SFX.NEW_ALARM);
        }
        else if (g.gl.IsNewNews) {
            g.gl.PlayEffect(SFX.NEW_NEWS);
        }
        else if (g.gl.IsNewMail) {
            g.gl.PlayEffect(SFX.NEW_MAIL);
        }

        ReportScoreToGameCenter(g.gl.User.company_value);
    }

    /// <summary>
    /// Stops the server timer before leaving so no more polling requests fire during the scene
    /// change. Also destroys the Vectrosity line canvas. RELOGIN skips the logout sound and arms
    /// re_login for OnSceneLoaded.
    /// </summary>
    public void LogOut(LOGOUT_TYPE type) {
        StopServerTimer();
        Destroy(Vectrosity.VectorLine.canvas.gameObject);

        if (type == LOGOUT_TYPE.RELOGIN) {
            re_login = true;
        }
        else {
            g.gl.PlayEffect(SFX.LOG_OUT);
        }

        StartCoroutine("Exit", type);
    }

    /// <summary>
    /// Waits until Title has fully loaded before showing the message, so the box belongs to the new
    /// scene. Background music is paused for RELOGIN, since login restarts at once, and switched to
    /// track 0 otherwise.
    /// </summary>
    private IEnumerator Exit(LOGOUT_TYPE type) {
        var async_oper = SceneManager.LoadSceneAsync("Title");
        while (!async_oper.isDone) {
            yield return null;
        }

        if (type == LOGOUT_TYPE.APP_UPDATE) {
            ShowMessageBox(3, 10, server_version, false);
        }
        else if (type == LOGOUT_TYPE.SERVER_MAINTENANCE) {
            ShowMessageBox(1, 11, null, false);
        }
        else if (type == LOGOUT_TYPE.DUPLICATE_LOGIN) {
            ShowMessageBox(1, 213, null, false);
        }

        if (type == LOGOUT_TYPE.RELOGIN) {
            g.gl.PauseBGM();
        }
        else {
            g.gl.PlayBGM(0, true);
        }
    }

    public void NextFromIntroVC() {
        login.StartRequestLoadUserData();
    }

    public void LoadGameMainScene(int type) {
        SceneManager.LoadScene("GameMain");
    }

    /// <summary>
    /// Shows the connecting overlay while the textures for the four pier ships are captured, then
    /// commits the selected port and switches to Port.
    /// </summary>
    public IEnumerator LoadPortScene() {
        loadLocalConnectingVC();

        yield return StartCoroutine(CreatePierShipNameTexture());

        g.gl.SelectedPortIdx = selected_port_idx;

        SceneManager.LoadScene("Port");
        closeLocalConnectingVC();
    }

    public void StartServerTimer() {
        StartCoroutine("ServerTimer");
    }

    private void StopServerTimer() {
        StopCoroutine("ServerTimer");
    }

    /// <summary>
    /// Each pass waits the cached one-second WaitForSeconds, advances the local copy of server
    /// time, and checks everything that depends on it. Most end checks compare times for exact
    /// equality, so they rely on this one-step advance to land on each value. The loop runs until
    /// StopServerTimer or channel end.
    /// </summary>
    private IEnumerator ServerTimer() {
        while (true) {
            yield return server_timer_duration;

            g.gl.CurrentServerTime = DateFunc.getTimeSince(g.gl.CurrentServerTime, 1);
            mail_timer++;
            if (mail_timer >= 120) {
                mail_timer = 0;
            }

            if (mail_timer == mail_check_time_offset) {
                CheckNewMail();
            }

            CheckContractBiddingEnd();
            if (g.bidding_list_vc != null) {
                g.bidding_list_vc.UpdateScrollView();
            }

            if (g.bidding_detail_vc != null) {
                g.bidding_detail_vc.updateTimer();
            }

            if (g.buy_ship_vc != null && g.buy_ship_vc.FrameShipInfo.activeSelf) {
                g.buy_ship_vc.updateTimer();
            }

            if (g.used_ship_bidding_list_vc != null) {
                g.used_ship_bidding_list_vc.UpdateScrollView();
            }

            if (g.used_ship_bidding_detail_vc != null) {
                g.used_ship_bidding_detail_vc.updateTimer();
            }

            if (g.alliance_vc != null) {
                g.alliance_vc.updateContractDueTimer();
            }

            if (g.long_term_contract_list_vc != null) {
                if (g.gl.AllianceContract[0].idx > 0 && g.long_term_contract_list_vc.toggleAllianceContract.isOn) {
                    g.long_term_contract_list_vc.updateAllianceContractState();
                }
            }

            if (g.alliance_contract_state_vc != null) {
                if (g.alliance_contract_state_vc.selected_tab == 0) {
                    g.alliance_contract_state_vc.updateContractState();
                }
            }

            // Channel clock display, used-ship auctions and play-time charge checks only exist in
            // multiplayer.
            if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
                if (g.game_main_vc != null) {
                    g.game_main_vc.UpdateChannelEndTime();
                    g.game_main_vc.UpdatePlayTimeChargeTime();
                    g.game_main_vc.UpdateShipList();
                }

                //개인 중고선박 경매 종료
                CheckOwnerUsedShipBiddingEnd();
                CheckBidderUsedShipBiddingEnd();

                // Play-time charge checks stop once the player's time has reached PlayEndTime.
                if (g.gl.CurrentTime < g.gl.PlayEndTime) {
                    CheckPlayTimeChargeTime();
                }
            }

            CheckMaintenanceTime();

            // Channel end fires once: the timer stops itself and game_timer is stopped with 1
            // before the processing view opens. IsGameEnd keeps it from firing for a player whose
            // game has already ended.
            if (g.gl.ChannelEndTime > 0 && g.gl.CurrentServerTime >= g.gl.ChannelEndTime && !g.gl.IsGameEnd) {
                StopServerTimer();
                g.game_timer.StopTimer(1);
                Instantiate(Resources.Load<GameObject>("Subview/GameMain/GameEndProcessingVC"));
            }
        }
    }

    /// <summary>
    /// Shows at most one popup per call. Closing messages 16, 19, 44 or 46, or the alliance
    /// level-up view, calls this again, which walks down the list until CheckLoginBonus ends the
    /// chain. Negative company value comes first; closing its message 45 leads to the bankrupt
    /// request, not to the next popup.
    /// </summary>
    public void ShowStartingPopup() {
        if (g.gl.User.company_value < 0) {
            ShowMessageBox(1, 45, null, true);
        }
        else if (SkippedDays > float.Epsilon) {
            ShowMessageBox(1, 16, $"{SkippedDays:0.0}", true);
            SkippedDays = 0;
            show_time_pass_caution = false;
        }
        else if (show_time_pass_caution) {
            ShowMessageBox(1, 19, null, true);
            show_time_pass_caution = false;
        }
        else if (show_bankrupt_caution) {
            ShowMessageBox(1, 44, Currency.currencyLS(g.game_mgr.GetGameOverCash()), true);
            show_bankrupt_caution = false;
        }
        else if (show_play_time_end) {
            ShowMessageBox(1, 46, null, true);
            show_play_time_end = false;
        }
        else if (show_alliance_level_up) {
            var obj = Instantiate(Resources.Load<GameObject>("SubView/Alliance/AllianceLevelUpVC"));
            var subview = obj.GetComponent<AllianceLevelUpVC>();
            subview.AddCloseListener(ShowStartingPopup);
            show_alliance_level_up = false;
        }
        else {
            CheckLoginBonus();
        }
    }

    /// <summary>
    /// The tutorial flags a first entry only at step 26. The reply is handled in the GET_PORT_DATA
    /// branch of ResponseFromServer, which then loads the Port scene.
    /// </summary>
    public void GoPort() {
        selected_port_idx = g.gl.SelectedPortIdx;
        var first_enter = 0;
        if (g.gl.TutorialOn && g.gl.TutorialIdx == 26) {
            first_enter = 1;
        }

        var request_message =
            $"{selected_port_idx}` " +
            $"{first_enter}` " +
            $"{g.gl.CurrentTime}` " +
            $"{g.gl.UserID}` " +
            $"{g.gl.Passwd}";
        RequestToServer("port/get_port_data_3.php", request_message, true, (int) REQUEST.GET_PORT_DATA);
    }

    /// <summary>
    /// Shows the credit bonus once per login and stops game timer 0 while it is open;
    /// OnCreditBonusClosed may open the daily bonus next.
    /// </summary>
    public void CheckLoginBonus() {
        if (g.gl.IsLoginBonus) {
            g.gl.IsLoginBonus = false;
            var obj = Instantiate(Resources.Load<GameObject>("Subview/GameMain/CreditBonusVC"));
            var subview = obj.GetComponent<CreditBonusVC>();
            subview.UpdateView(0);
            g.game_timer.StopTimer(0);
        }
    }

    public void OnCreditBonusClosed(int view_type) {
        if (view_type == 0) {
            if (g.gl.DailyBonusType > 0) {
                Instantiate(Resources.Load<GameObject>("Subview/GameMain/DailyBonusVC"));
            }
        }
    }

    public void AddSubviewId(int instance_id) {
        subview_ids.Add(instance_id);
    }

    /// <summary>
    /// Removes only the first matching id, so an id added twice needs two closes. The timer resumes
    /// only when no subview remains and the tutorial is off; an unknown id removes nothing but
    /// still allows the resume check.
    /// </summary>
    public void OnSubviewClose(int instance_id, bool force_to_play_time) {
        for (var i = 0; i < subview_ids.Count; i++) {
            if (subview_ids[i] == instance_id) {
                subview_ids.RemoveAt(i);
                break;
            }
        }

        if (subview_ids.Count <= 0 && !g.gl.TutorialOn) {
            g.game_timer.ResumeTimer(force_to_play_time);
        }
    }

    /// <summary>
    /// Queued ship actions in the action list count as open views too, even when no subview id is
    /// registered.
    /// </summary>
    public bool IsSubviewExist() {
        var ret = subview_ids.Count > 0;
        if (g.ship_action_list_vc != null) {
            ret = ret || g.ship_action_list_vc.IsActionExist();
        }

        return ret;
    }

    /// <summary>
    /// A bid is resolved only on the exact tick its end time equals server time, only if the player
    /// bid (price above 0) and only while its result is still unknown (win 0). Each match sends its
    /// own request. Game timer 0 stops while any result is pending.
    /// </summary>
    private void CheckContractBiddingEnd() {
        var exist = false;
        for (var i = 0; i < g.gl.ContractBidNum; i++) {
            if (g.gl.ContractBid[i].bid_end_time == g.gl.CurrentServerTime && g.gl.ContractBid[i].bid_price > 0 &&
                g.gl.ContractBid[i].win == 0) {
                var request_message = $"{Global.GetRequestID()}` " +
                                      $"{g.gl.ContractBid[i].idx}` " +
                                      $"{g.gl.CurrentTime}` " +
                                      $"{g.gl.UserID}` " +
                                      $"{g.gl.Passwd}";
                RequestToServer("port/get_contract_bidding_result_1.php", request_message, true,
                    (int) REQUEST.GET_CONTRACT_BIDDING_RESULT);
                exist = true;
            }
        }

        if (exist) {
            g.game_timer.StopTimer(0);
        }
    }

    /// <summary>
    /// Looks at the player's own ships listed for auction (status 6). The third request field is 1
    /// here and 0 in the bidder-side request to the same endpoint.
    /// </summary>
    private void CheckOwnerUsedShipBiddingEnd() {
        var exist = false;
        for (var i = 0; i < g.gl.User.ship_num; i++) {
            if (g.gl.UserShip[i].status == 6 &&
                g.gl.UserShip[i].bid_end_time == g.gl.CurrentServerTime) {
                var request_message = $"{Global.GetRequestID()}` " +
                                      $"{g.gl.UserShip[i].db_idx}` " +
                                      $"{1}` " +
                                      $"{g.gl.CurrentTime}` " +
                                      $"{g.gl.UserID}` " +
                                      $"{g.gl.Passwd}";
                RequestToServer("ship/get_usedship_bidding_result.php", request_message, true,
                    (int) REQUEST.GET_OWNER_USED_BIDDING_RESULT);
                exist = true;
            }
        }

        if (exist) {
            g.game_timer.StopTimer(0);
        }
    }

    /// <summary>
    /// Mirrors CheckContractBiddingEnd for used-ship bids the player placed, matched on the exact
    /// end tick with a positive price and an unresolved result.
    /// </summary>
    private void CheckBidderUsedShipBiddingEnd() {
        var exist = false;
        for (var i = 0; i < g.gl.UsedShipBid.Count; i++) {
            if (g.gl.UsedShipBid[i].bid_end_time == g.gl.CurrentServerTime && g.gl.UsedShipBid[i].bid_price > 0 &&
                g.gl.UsedShipBid[i].win == 0) {
                var request_message = $"{Global.GetRequestID()}` " +
                                      $"{g.gl.UsedShipBid[i].idx}` " +
                                      $"{0}` " +
                                      $"{g.gl.CurrentTime}` " +
                                      $"{g.gl.UserID}` " +
                                      $"{g.gl.Passwd}";
                RequestToServer("ship/get_usedship_bidding_result.php", request_message, true,
                    (int) REQUEST.GET_BIDDER_USED_BIDDING_RESULT);
                exist = true;
            }
        }

        if (exist) {
            g.game_timer.StopTimer(0);
        }
    }

    /// <summary>
    /// Captures only names whose cached texture is missing or whose name differs from the one
    /// stored under NAME_0 or NAME_{ship idx}. The company uses key "0" and ships use their idx.
    /// Nothing is instantiated when every texture is current.
    /// </summary>
    private IEnumerator CreateNameTexture() {
        var dict = new Dictionary<string, string>();
        var texture_company_name = PlayerPrefs.GetString("NAME_0");
        if (!g.gl.User.company_name.Equals(texture_company_name) || !TextCapture.IsNameTextureExist(0)) {
            dict.Add("0", g.gl.User.company_name);
        }

        for (var i = 0; i < g.gl.User.ship_num; i++) {
            var texture_ship_name = PlayerPrefs.GetString($"NAME_{g.gl.UserShip[i].idx}");
            if (!g.gl.UserShip[i].name.Equals(texture_ship_name) ||
                !TextCapture.IsNameTextureExist(g.gl.UserShip[i].idx)) {
                dict.Add(g.gl.UserShip[i].idx.ToString(), g.gl.UserShip[i].name);
            }
        }

        if (dict.Count > 0) {
            var text_capture_obj = Instantiate(Resources.Load<GameObject>("Subview/Misc/CaptureCanvas"));
            var text_capture = text_capture_obj.GetComponent<TextCapture>();
            yield return StartCoroutine(text_capture.CaptureMultipleName(dict));
        }
    }

    /// <summary>
    /// Only pier slots with a model of 0 or more get textures, using keys pier_ship_i and
    /// pier_company_i for the four slots.
    /// </summary>
    private IEnumerator CreatePierShipNameTexture() {
        var dict = new Dictionary<string, string>();
        for (var i = 0; i < 4; i++) {
            if (g.gl.OtherUserShipInPort[i].model >= 0) {
                dict.Add($"pier_ship_{i}", g.gl.OtherUserShipInPort[i].name);
                dict.Add($"pier_company_{i}", g.gl.OtherUserShipInPort[i].company_name);
            }
        }

        if (dict.Count > 0) {
            var text_capture_obj = Instantiate(Resources.Load<GameObject>("Subview/Misc/CaptureCanvas"));
            var text_capture = text_capture_obj.GetComponent<TextCapture>();
            yield return StartCoroutine(text_capture.CaptureMultipleName(dict));
        }
    }

    /// <summary>
    /// Adds warning alarms with idx 0 and the contract idx as arg0. Status 0 gets message 1 once
    /// nine months have passed since signing. Status 1 gets message 3 when, halfway or later into
    /// the current contract year, the delivered share lags the elapsed share: for example 200 days
    /// gives 0.55 elapsed, and 40 of 100 weight gives 0.4, so it warns.
    /// </summary>
    private void AddLongContractWarningAlarm() {
        for (var i = 0; i < g.gl.UserLongContractNum; i++) {
            if (g.gl.UserLongContract[i].status <= 1) {
                if (g.gl.UserLongContract[i].status == 0) {
                    var limit_date = DateFunc.addMonthToDate(g.gl.UserLongContract[i].contract_time, 9);
                    if (g.gl.CurrentTime >= limit_date) {
                        AddNewAlarm(0, 1, g.gl.CurrentTime,
                            g.gl.UserLongContract[i].idx);
                    }
                }
                else if (g.gl.UserLongContract[i].status == 1) {
                    var period_start_date = DateFunc.addYearToDate(g.gl.UserLongContract[i].start_time,
                        g.gl.UserLongContract[i].current_period - 1);
                    float progress_day = DateFunc.getDayInterval(period_start_date, g.gl.CurrentTime);
                    var progress_ratio_by_date = progress_day / 365f;
                    var complete_ratio = (float) g.gl.UserLongContract[i].complete_weight /
                                         g.gl.UserLongContract[i].weight_year;

                    if (progress_ratio_by_date >= 0.5f &&
                        complete_ratio < progress_ratio_by_date &&
                        g.gl.UserLongContract[i].complete_weight < g.gl.UserLongContract[i].weight_year) {
                        AddNewAlarm(0, 3, g.gl.CurrentTime,
                            g.gl.UserLongContract[i].idx);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rolls a random event for a departing ship into its tmp_event fields and returns true if one
    /// was set. A maintenance-based event on routes over 500 is tried first. The second event type
    /// is tried only when the first did not fire.
    /// </summary>
    public bool MakeShipEvent(int ary_idx, int port_from, int port_to, float sail_time) {
        g.gl.UserShip[ary_idx].tmp_event_type = 0;
        g.gl.UserShip[ary_idx].tmp_event_time = 0;
        g.gl.UserShip[ary_idx].tmp_event_period = 0;
        g.gl.UserShip[ary_idx].tmp_event_arg0 = 0;

        if (g.gl.UserShip[ary_idx].int_maintenance < 6000000
            && g.gl.RouteDistance[port_from, port_to] > 500.0f) {
            // Chance is out of 1000: for example int_maintenance 5,000,000 on a 1000 route gives
            // ((7,000,000 - 5,000,000) / 500,000)^2 * (1000 / 500) = 16 * 2 = 32. The test ran_0
            // <= p accepts 0 to 32, which is 33 of 1000 values.
            var p = Mathf.Pow((7000000 - g.gl.UserShip[ary_idx].int_maintenance) / 500000.0f, 2) *
                    (g.gl.RouteDistance[port_from, port_to] / 500.0f);
            var ran_0 = Random.Range(0, 1000);

            if (ran_0 <= p) {
                // The event happens between 20% and 80% of sail_time * 100 seconds, e.g. sail_time
                // 10 gives 200 to 800. The period is 50 to 200 rounded down to a multiple of 10.
                // arg0 is price * period * 0.0004, e.g. price 1,000,000 and period 100 gives
                // 40,000.
                var sec_0 = (int) (sail_time * 100 * 0.2f);
                var sec_1 = (int) (sail_time * 100 * 0.8f);
                var ran_1 = Random.Range(sec_0, sec_1 + 1);
                var ran_2 = Random.Range(50, 201);
                ran_2 -= ran_2 % 10;

                g.gl.UserShip[ary_idx].tmp_event_type = 1;
                g.gl.UserShip[ary_idx].tmp_event_time = DateFunc.addSecToDate(g.gl.CurrentTime, ran_1);
                g.gl.UserShip[ary_idx].tmp_event_period = ran_2;
                g.gl.UserShip[ary_idx].tmp_event_arg0 =
                    (int) (g.gl.ShipInfo[g.gl.UserShip[ary_idx].model].price *
                           g.gl.UserShip[ary_idx].tmp_event_period * 0.01f * 0.04f);
            }
        }
       
        if (g.gl.UserShip[ary_idx].tmp_event_type == 0) {
            //환경단체선박 출현 확률	
            var day = (g.gl.CurrentTime / (long) 10000) % (long) 100;
            var del_group_num = 0;
            for (var i = 0; i < g.gl.User.ship_num; i++) {
                if (g.gl.UserShip[i].event_type == 3) {
                    del_group_num++;
                }
            }

            var ran_3 = Random.Range(0, 100);
            if (day == 7 || day == 8) {
                //7, 8일
                if (g.gl.RouteDistance[port_from, port_to] > 2000 && ran_3 < 5
                                                                  && del_group_num < 3) {
                    //출항 hour, min기준  (배 항해시간(시간단위) x 100) x 정해진 시간(20%~80%) 하루 중 임의의 출항시간 발생
                    var sec_0 = (int) (sail_time * 100 * 0.2f);
                    var sec_1 = (int) (sail_time * 100 * 0.8f);
                    var ran_1 = Random.Range(sec_0, sec_1 + 1);

                    g.gl.UserShip[ary_idx].tmp_event_type = 3;
                    g.gl.UserShip[ary_idx].tmp_event_time = DateFunc.addSecToDate(g.gl.CurrentTime, ran_1);
                    g.gl.UserShip[ary_idx].tmp_event_period = 200;
                    g.gl.UserShip[ary_idx].tmp_event_arg0 = Random.Range(25, 36) * 100000;
                }
            }
        }

        return g.gl.UserShip[ary_idx].tmp_event_type > 0;
    }

    /// <summary>
    /// Returns the index of the first news item with message 13 whose window from date up to arg[1]
    /// contains the current short time / 100 and whose arg[0] is port_to, or -1 when there is none.
    /// </summary>
    public int CheckPortStrike(int port_to) {
        var id = -1;
        for (var i = 0; i < g.gl.News.Count; i++) {
            if (g.gl.News[i].msg_index == 13) {
                if (g.gl.GetShortCurrentTime() / 100 >= g.gl.News[i].date &&
                    g.gl.GetShortCurrentTime() / 100 < g.gl.News[i].arg[1]) {
                    if (g.gl.News[i].arg[0] == port_to) {
                        id = i;
                        break;
                    }
                }
            }
        }

        return id;
    }

    /// <summary>
    /// Scans news from newest to oldest and collects at most three items that become due now.
    /// Inserting at index 0 keeps the collected indices in ascending order for the alarm popups.
    /// Multiplayer items with message 10 or lower are matched when their date has passed and they
    /// are unread, and are marked read. Others are matched when their shifted start date equals the
    /// current time exactly.
    /// </summary>
    public void CheckNewNewsAlarm() {
        var check_new_alarm = false;
        var dep_list = new List<int>();
        for (var i = g.gl.News.Count - 1; i >= 0; i--) {
            var found = false;
            if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY && g.gl.News[i].msg_index <= 10) {
                if (g.gl.News[i].read == 0 && g.gl.News[i].date <= g.gl.CurrentTime / (long) 100) {
                    g.gl.News[i].read = 1;
                    found = true;
                }
            }
            else {
                //시작일 (최초 30일까지는 해당날짜, 31일부터는 +300000)
                var start_date = g.gl.News[i].date;
                if (g.gl.CurrentTime / 1000000 >= 2030 && g.gl.News[i].msg_index != 1 &&
                    g.gl.News[i].msg_index != 15) {
                    //게임 30데이 이후에 등록된 뉴스는 300000을 계속 더해준다.
                    var div = ((g.gl.CurrentTime / 1000000 - 2000) / 30);
                    if (g.gl.News[i].date > g.gl.GetShortCurrentTime() / 100) {
                        div--;
                    }

                    start_date += div * 300000;
                }

                if (start_date * 100 == g.gl.CurrentTime) {
                    found = true;
                    if (g.gl.News[i].msg_index == 13 ||
                        g.gl.News[i].msg_index == 14) {
                        check_new_alarm = true;
                    }
                }
            }

            if (found) {
                dep_list.Insert(0, i);
                if (dep_list.Count >= 3) {
                    break;
                }
            }
        }

        // During the tutorial nothing pops up, but due items are still consumed (multiplayer ones
        // are marked read) and the news view is still refreshed.
        if (!g.gl.TutorialOn) {
            for (var i = 0; i < dep_list.Count; i++) {
                g.news_alarm_vc.NewNewsAlarm(dep_list[i]);
            }
        }

        if (check_new_alarm && g.gm_mgr != null) {
            g.gm_mgr.UpdateStrikePortDot();
        }

        if (dep_list.Count > 0 && g.news_vc != null) {
            g.news_vc.updateNews();
        }
    }

    /// <summary>
    /// An exist value above 1 holds the time a port opens; once CurrentTime / 100 reaches it the
    /// port is set to 1, meaning open. Returns whether any port opened on this call.
    /// </summary>
    public bool CheckNewPort() {
        var found = false;
        for (var i = 0; i < Global.PortNum; i++) {
            if (g.gl.PortInfo[i].exist > 1 &&
                g.gl.PortInfo[i].exist <= g.gl.CurrentTime / (long) 100) {
                g.gl.PortInfo[i].exist = 1;
                found = true;
            }
        }

        return found;
    }

    /// <summary>
    /// Sent without the flag that the other requests set. Any error reply is ignored in
    /// ResponseErrorFromServer, since the next cycle retries.
    /// </summary>
    public void CheckNewMail() {
        var request_message =
            $"{Global.GetRequestID()}` " +
            $"{g.gl.CurrentTime}` " +
            $"{g.gl.UserID}` " +
            $"{g.gl.Passwd}";
        RequestToServer("message/check_message_1.php", request_message, false, (int) REQUEST.CHECK_MESSAGE);
    }

    private void CheckMaintenanceTime() {
        if (g.gl.CurrentServerTime == maintenance_time) {
            ShowMessageBox(1, 17, null, false);
        }
    }

    /// <summary>
    /// Splits the server time into minutes and hours: 4200 gives min 42 and hour 0, so mail is
    /// polled. The test has no seconds term, so every tick of an even minute in hour 0 sends a
    /// request.
    /// </summary>
    private void CheckPlayTimeChargeTime() {
        var min = (g.gl.CurrentServerTime / 100) % 100;
        var hour = g.gl.CurrentServerTime / 10000;

        if (min % 2 == 0 && hour == 0) {
            CheckNewMail();
        }
    }

    /// <summary>
    /// New alarms go to the front of the list, so index 0 is the most recent. The new-mark flag is
    /// set and the main view's badge is refreshed if that view is open.
    /// </summary>
    public void AddNewAlarm(long idx, int msg_index, long date, int arg0 = 0, int arg1 = 0, int arg2 = 0) {
        var alarm = new Global.alarm();
        alarm.idx = idx;
        alarm.msg_index = msg_index;
        alarm.date = date;
        alarm.arg = new int[3];
        alarm.arg[0] = arg0;
        alarm.arg[1] = arg1;
        alarm.arg[2] = arg2;
        g.gl.Alarm.Insert(0, alarm);
        g.gl.IsNewAlarm = true;
        if (g.game_main_vc != null) {
            g.game_main_vc.UpdateNewMark();
        }
    }

    /// <summary>
    /// News is appended, unlike alarms, so CheckNewNewsAlarm's reverse scan meets the newest items
    /// first.
    /// </summary>
    public void AddNewNews(int msg_idx, long date, int read, long arg0, long arg1, long arg2, long arg3) {
        var news = new Global.news();
        news.msg_index = msg_idx;
        news.date = date;
        news.arg = new long[4];
        news.arg[0] = arg0;
        news.arg[1] = arg1;
        news.arg[2] = arg2;
        news.arg[3] = arg3;
        news.read = read;
        g.gl.News.Add(news);
    }

    /// <summary>
    /// Opens a single in-app store view; while it exists further calls do nothing. Game timer 1 is
    /// stopped and the view is registered as a subview, so the timer resumes only after it closes
    /// through OnSubviewClose.
    /// </summary>
    public void LoadInAppVC(int sorting_order = -1) {
        if (inapp_vc == null) {
            g.gl.PlayEffect(SFX.OPEN_WINDOW);
            g.game_timer.StopTimer(1);
            inapp_vc = Instantiate(Resources.Load<GameObject>("Subview/GameMain/InAppVC"));
            AddSubviewId(inapp_vc.GetInstanceID());
            if (sorting_order >= 0) {
                var subview = inapp_vc.GetComponent<Canvas>();
                subview.sortingOrder = sorting_order;
            }

            var subview_comp = inapp_vc.GetComponent<InAppVC>();
            subview_comp.Load();
        }
    }

    /// <summary>
    /// Sorting order is applied only when greater than 0 and the prefab has a Canvas; LoadInAppVC
    /// accepts 0.
    /// </summary>
    public void LoadHelpVC(int sorting_order = -1) {
        g.gl.PlayEffect(SFX.HELP);
        var help = Instantiate(Resources.Load<GameObject>("Subview/Misc/HelpVC"));
        if (sorting_order > 0) {
            var canvas = help.GetComponent<Canvas>();
            if (canvas != null) {
                canvas.sortingOrder = sorting_order;
            }
        }
    }

    private void loadLocalConnectingVC() {
        if (local_connecting_vc == null) {
            local_connecting_vc = Instantiate(Resources.Load<GameObject>("Subview/Misc/ConnectingVC"));
        }
    }

    private void closeLocalConnectingVC() {
        if (local_connecting_vc != null) {
            Destroy(local_connecting_vc);
            local_connecting_vc = null;
        }
    }

    /// <summary>
    /// Returns the bankruptcy cash threshold as a negative number: the larger of the fixed
    /// GameOverCash and a percentage of company value. For example, value 10,000,000 at 20 percent
    /// gives 2,000,000; with GameOverCash 1,000,000 the result is -2,000,000.
    /// </summary>
    public long GetGameOverCash() {
        return -Math.Max(g.gl.GameOverCash, (long) (g.gl.User.company_value * 0.01f * g.gl.GameOverValuePercent));
    }

    /// <summary>
    /// Leading field 1 goes to the remove-from-channel request; a matching ok reply resets local
    /// data and logs out.
    /// </summary>
    public void RequestBankrupt() {
        var request_message =
            $"{1}` " +
            $"{g.gl.UserID}` " +
            $"{g.gl.Passwd}";

        RequestToServer("change_user_info/remove_userinfo_in_channel_1.php", request_message, true, (int) REQUEST.REMOVE_USERINFO_IN_CHANNEL);
    }

    public long UnixTimeNow() {
        var timeSpan = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
        return (long) timeSpan.TotalSeconds;
    }

    /// <summary>
    /// Multiplayer and single play keep separate local keys (the _S suffix), so resetting one mode
    /// leaves the other's saved state alone.
    /// </summary>
    public void ResetLocalData() {
        if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
            PlayerPrefs.SetString("CHECK_ALARM_DATE", "0");
            PlayerPrefs.SetString("CHECK_NEWS_DATE", "0");
            PlayerPrefs.SetInt("CHECK_ENDING", 0);
            PlayerPrefs.SetInt("ALLIANCE_LEVEL", 0);
        }
        else {
            PlayerPrefs.SetString("CHECK_ALARM_DATE_S", "0");
            PlayerPrefs.SetString("CHECK_NEWS_DATE_S", "0");
            PlayerPrefs.SetInt("CHECK_ENDING_S", 0);
        }
    }

    public void UpdateApp() {
        Application.OpenURL("market://details?id=com.sysatec.shiptycoon");
    }

    /// <summary>
    /// Activates Google Play Games as the Social platform and stores the signed-in user's id in
    /// Global.SocialID; a failed sign-in only logs, and the game continues.
    /// </summary>
    private void AuthenticateSocial() {
        PlayGamesPlatform.DebugLogEnabled = false;
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(success => {
            if (success) {
                Global.SocialID = Social.localUser.id;
            }
            else {
                Debug.Log("AuthenticateSocial was failed");
            }
        });
    }

    private void ReportScoreToGameCenter(long score) {

    }

    public void SetFileDirectory(string _file_directory) {
        file_directory = _file_directory;
    }

    /// <summary>
    /// Runs the base handling first, then routes by message index: 2 forces re-login, the
    /// starting-popup messages continue the ShowStartingPopup chain, and 45 (negative company
    /// value) sends the bankrupt request.
    /// </summary>
    protected override void ChangeViewByMessageClose(int message_index) {
        base.ChangeViewByMessageClose(message_index);
        if (message_index == 2) {
            LogOut(LOGOUT_TYPE.RELOGIN);
        }
        else if (message_index == 16 ||
                 message_index == 19 ||
                 message_index == 44 ||
                 message_index == 46) {
            ShowStartingPopup();
        }
        else if (message_index == 45) {
            RequestBankrupt();
        }
    }

    /// <summary>
    /// Only the OK on the update prompt (message 10) opens the store page.
    /// </summary>
    protected override void CloseMessage_Ok(int message_index) {
        base.CloseMessage_Ok(message_index);
        if (message_index == 10) {
            UpdateApp();
        }
    }

    /// <summary>
    /// A failed first version check switches Global.IP to the GAME_SERVER_URL environment value or
    /// a built-in fallback and retries as CHECK_SERVER_1. If that also fails, the IP is set once
    /// more and the base error handling runs. A failed contract-bid result shows message 2, which
    /// leads to re-login when closed.
    /// </summary>
    protected override void ResponseErrorFromServer(string error, int _request_idx) {
        if (_request_idx == (int) REQUEST.CHECK_MESSAGE) {
            //pass
        }
        else if (_request_idx == (int) REQUEST.CHECK_SERVER_0) {
            Global.IP = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://203.0.113.10:8286/ShipTycoon/";
            RequestToServer("login/check_version.php", string.Empty, true, (int) REQUEST.CHECK_SERVER_1);
        }
        else if (_request_idx == (int) REQUEST.CHECK_SERVER_1) {
            Global.IP = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://game-server.example:8286/ShipTycoon/";
            base.ResponseErrorFromServer(error, _request_idx);
        }
        else if (_request_idx == (int) REQUEST.GET_CONTRACT_BIDDING_RESULT) {
            ShowMessageBox(1, 2, null, true);
        }
        else {
            base.ResponseErrorFromServer(error, _request_idx);
        }
    }

    /// <summary>
    /// Every reply is split on backtick-space and must end with the request's ok token; otherwise a
    /// network error message is shown. Fields are read in a fixed order by advancing p, so any
    /// field added or removed on the server shifts every later read.
    /// </summary>
    protected override void ResponseFromServer(string content, int request_idx) {
        if (request_idx == (int) REQUEST.GET_PORT_DATA) {
            var p = 0;
            var split = Regex.Split(content, "` ");
            if (split[split.Length - 1].Equals("get_port_data_ok")) {
                g.gl.SelectedPortIdx = selected_port_idx;
                g.gl.CurrentServerTime = long.Parse(split[p++]);
                g.gl.ChannelProceedTime = long.Parse(split[p++]);
                g.money_vc.UpdateDate();

                // Reads value, owner index, owner name, four pier levels, five income totals and a
                // 4 x 5 pier volume grid for the selected port.
                var i = g.gl.SelectedPortIdx;
                g.gl.PortInfo[i].value = int.Parse(split[p++]);
                g.gl.PortInfo[i].owner_idx = int.Parse(split[p++]);
                g.gl.PortInfo[i].owner = split[p++];
                for (var k = 0; k < 4; k++) {
                    g.gl.PortInfo[i].pier_level[k] = int.Parse(split[p++]);
                }

                for (var k = 0; k < 5; k++) {
                    g.gl.PortInfo[i].total_income[k] = long.Parse(split[p++]);
                }

                for (var j = 0; j < 4; j++) {
                    for (var k = 0; k < 5; k++) {
                        g.gl.PortInfo[i].pier_volume[j, k] = long.Parse(split[p++]);
                    }
                }

                // Per-pier counters are zeroed first because each parsed contract is stored at its
                // pier's current count, which then increments.
                for (var j = 0; j < 4; j++) {
                    g.gl.PortContractNum[j] = 0;
                }

                var port_contract_num = int.Parse(split[p++]);
                for (var j = 0; j < port_contract_num; j++) {
                    var pier_idx = int.Parse(split[p++]);
                    var ware_num = g.gl.PortContractNum[pier_idx];
                    g.gl.PortContract[pier_idx, ware_num].idx = int.Parse(split[p++]);
                    g.gl.PortContract[pier_idx, ware_num].item = int.Parse(split[p++]);
                    g.gl.PortContract[pier_idx, ware_num].weight = int.Parse(split[p++]);
                    g.gl.PortContract[pier_idx, ware_num].fare = int.Parse(split[p++]);
                    g.gl.PortContract[pier_idx, ware_num].port_from = g.gl.SelectedPortIdx;
                    g.gl.PortContract[pier_idx, ware_num].port_to = int.Parse(split[p++]);
                    g.gl.PortContract[pier_idx, ware_num].earn_trust = int.Parse(split[p++]);
                    g.gl.PortContract[pier_idx, ware_num].earn_exp = int.Parse(split[p++]);
                    g.gl.PortContract[pier_idx, ware_num].deadline = long.Parse(split[p++]);
                    g.gl.PortContract[pier_idx, ware_num].active = int.Parse(split[p++]);
                    g.gl.PortContract[pier_idx, ware_num].active_time = long.Parse(split[p++]);
                    g.gl.TempPortContract[pier_idx, ware_num] = g.gl.PortContract[pier_idx, ware_num];
                    g.gl.PortContractNum[pier_idx]++;
                }

                g.gl.SelectedContractListNum = 0;
                for (var j = 0; j < 4; j++) {
                    g.gl.PortLongContractNum[j] = 0;
                    g.gl.AllPortLongContract[g.gl.SelectedPortIdx, j].Clear();
                }

                port_contract_num = int.Parse(split[p++]);
                for (var j = 0; j < port_contract_num; j++) {
                    var item = int.Parse(split[p++]);
                    var port_to = int.Parse(split[p++]);
                    // Maps the item code to a class: 45 gives 0, 65 gives 1, 75 gives 2 (70 and up
                    // get one added), and 95 gives 3.
                    var class_idx = item / 30 - 1;
                    if (item >= 70) {
                        class_idx++;
                    }

                    // A contract is kept only when both ports are open and, for classes 1 to 3,
                    // both have the needed pier level; otherwise its eight remaining fields are
                    // skipped with p += 8 so the reads stay aligned.
                    if (g.gl.PortInfo[g.gl.SelectedPortIdx].exist == 1 &&
                        g.gl.PortInfo[port_to].exist == 1) {
                        if (class_idx == 0
                            || ((class_idx == 1 || class_idx == 2) && g.gl.PortInfo[g.gl.SelectedPortIdx].pier_level[2] > 0 &&
                                g.gl.PortInfo[port_to].pier_level[2] > 0)
                            || ((class_idx == 3) && g.gl.PortInfo[g.gl.SelectedPortIdx].pier_level[3] > 0 &&
                                g.gl.PortInfo[port_to].pier_level[3] > 0)) {
                            var pier_contract_idx = g.gl.PortLongContractNum[class_idx];
                            g.gl.PortLongContract[class_idx, pier_contract_idx].idx = int.Parse(split[p++]);
                            g.gl.PortLongContract[class_idx, pier_contract_idx].item = item;
                            g.gl.PortLongContract[class_idx, pier_contract_idx].port_from = g.gl.SelectedPortIdx;
                            g.gl.PortLongContract[class_idx, pier_contract_idx].port_to = port_to;
                            g.gl.PortLongContract[class_idx, pier_contract_idx].period = int.Parse(split[p++]);
                            g.gl.PortLongContract[class_idx, pier_contract_idx].weight_year = int.Parse(split[p++]);
                            g.gl.PortLongContract[class_idx, pier_contract_idx].max_bid_price = int.Parse(split[p++]);
                            g.gl.PortLongContract[class_idx, pier_contract_idx].bid_end_time =
                                long.Parse(split[p++]) * (long) 100;
                            g.gl.PortLongContract[class_idx, pier_contract_idx].win_company_num = int.Parse(split[p++]);
                            g.gl.PortLongContract[class_idx, pier_contract_idx].bid_count = int.Parse(split[p++]);
                            g.gl.PortLongContract[class_idx, pier_contract_idx].earn_experience = int.Parse(split[p++]);
                            g.gl.PortLongContract[class_idx, pier_contract_idx].bid_price = 0;
                            g.gl.PortLongContract[class_idx, pier_contract_idx].win = 0;
                            g.gl.PortLongContractNum[class_idx]++;
                            // Copies the fresh bid count into the player's matching bid record so
                            // the bid list shows current numbers.
                            for (var k = 0; k < g.gl.ContractBidNum; k++) {
                                if (g.gl.ContractBid[k].idx == g.gl.PortLongContract[class_idx, pier_contract_idx].idx) {
                                    g.gl.ContractBid[k].bid_count = g.gl.PortLongContract[class_idx, pier_contract_idx].bid_count;
                                    break;
                                }
                            }

                            var contract = g.gl.PortLongContract[class_idx, pier_contract_idx];
                            g.gl.AllPortLongContract[g.gl.SelectedPortIdx, class_idx].Add(contract);
                        }
                        else {
                            p += 8;
                        }
                    }
                    else {
                        p += 8;
                    }
                }

                for (var j = 0; j < 4; j++) {
                    g.gl.OtherUserShipInPort[j].model = int.Parse(split[p++]);
                    g.gl.OtherUserShipInPort[j].name = split[p++];
                    g.gl.OtherUserShipInPort[j].company_name = split[p++];
                    for (var k = 0; k < 2; k++) {
                        // Each colour is one packed integer with red in the lowest byte, green in
                        // the next and blue in the third; 32768 gives red 0, green 128/255, blue
                        // 0.
                        var color = int.Parse(split[p++]);
                        g.gl.OtherUserShipInPort[j].color[k].r = (float) (color % 256) / (float) 255.0;
                        g.gl.OtherUserShipInPort[j].color[k].g = (float) ((color / 256) % 256) / (float) 255.0;
                        g.gl.OtherUserShipInPort[j].color[k].b = (float) ((color / 65536) % 256) / (float) 255.0;
                        g.gl.OtherUserShipInPort[j].color[k].a = 1.0f;
                    }
                }

                // Ends by syncing the play timer and starting the coroutine that captures pier
                // names and switches to Port.
                g.game_timer.SetServerPlayTime(g.gl.CurrentTime);
                StartCoroutine(LoadPortScene());
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int) REQUEST.GET_CONTRACT_BIDDING_RESULT) {
            var p = 0;
            var split = Regex.Split(content, "` ");
            if (split[split.Length - 1].Equals("get_contract_bidding_result_ok")) {
                var contract_idx = int.Parse(split[p++]);
                // Only an unresolved bid (win 0) for the returned contract is updated, so a
                // duplicate reply for a bid already decided is dropped silently.
                var bid_idx = -1;
                for (var i = 0; i < g.gl.ContractBidNum; i++) {
                    if (g.gl.ContractBid[i].idx == contract_idx && g.gl.ContractBid[i].win == 0) {
                        bid_idx = i;
                        break;
                    }
                }

                if (bid_idx >= 0) {
                    var is_winner_user = false;
                    var result = new ContractBiddingResultVC.contract_bidding_result();
                    result.port = new int[2];
                    result.winner_name = new string[5];
                    result.win_price = new long[5];
                    result.port[0] = int.Parse(split[p++]);
                    result.port[1] = int.Parse(split[p++]);
                    result.item = int.Parse(split[p++]);
                    result.period = int.Parse(split[p++]);
                    result.weight_year = int.Parse(split[p++]);
                    result.bidders_num = int.Parse(split[p++]);
                    result.winner_num = 0;
                    // The player wins if the company name equals any of the five winner names;
                    // winners are counted by their positive prices.
                    for (var i = 0; i < 5; i++) {
                        result.winner_name[i] = split[p++];
                        if (result.winner_name[i].Equals(g.gl.User.company_name)) {
                            is_winner_user = true;
                        }
                    }

                    for (var i = 0; i < 5; i++) {
                        result.win_price[i] = int.Parse(split[p++]);
                        if (result.win_price[i] > 0) {
                            result.winner_num++;
                        }
                    }

                    // With no winners the result is treated as an error: message 2 is shown and
                    // the bid stays unresolved.
                    if (result.winner_num == 0) {
                        ShowMessageBox(1, 2, null, true);
                        return;
                    }

                    g.gl.ContractBid[bid_idx].bid_end_play_time = g.gl.CurrentTime;
                    // Only a winning reply carries two more fields, the stowage index and the
                    // experience; the new long-term contract is appended with status 0 and the bid
                    // price as its yearly fare.
                    if (is_winner_user) {
                        var shipment_stowage_idx = int.Parse(split[p++]);
                        var earn_experience = int.Parse(split[p++]);
                        g.gl.ContractBid[bid_idx].win = 1;
                        var li_cup = g.gl.UserLongContractNum;
                        g.gl.UserLongContract[li_cup].idx = shipment_stowage_idx;
                        g.gl.UserLongContract[li_cup].contract_time = g.gl.CurrentTime;
                        g.gl.UserLongContract[li_cup].item = result.item;
                        g.gl.UserLongContract[li_cup].port_from = result.port[0];
                        g.gl.UserLongContract[li_cup].port_to = result.port[1];
                        g.gl.UserLongContract[li_cup].status = 0;
                        g.gl.UserLongContract[li_cup].period = result.period;
                        g.gl.UserLongContract[li_cup].weight_year = result.weight_year;
                        g.gl.UserLongContract[li_cup].fare_year = g.gl.ContractBid[bid_idx].bid_price;
                        g.gl.UserLongContract[li_cup].start_time = 0;
                        g.gl.UserLongContract[li_cup].current_period = 0;
                        g.gl.UserLongContract[li_cup].shipment_weight = 0;
                        g.gl.UserLongContract[li_cup].complete_weight = 0;
                        g.gl.UserLongContract[li_cup].earn_experience = earn_experience;
                        g.gl.UserLongContract[li_cup].hold = 0;
                        g.gl.UserLongContract[li_cup].alliance_id = 0;
                        g.gl.UserLongContract[li_cup].transfer_cnt = 0;
                        g.gl.UserLongContractNum++;
                        if (g.game_timer != null) {
                            g.game_timer.SetIsLongContractUpdated();
                        }
                    }
                    else {
                        // Win 1 marks a won bid and 2 a lost one; both count as resolved in the
                        // end checks.
                        g.gl.ContractBid[bid_idx].win = 2;
                    }

                    var obj = Instantiate(Resources.Load<GameObject>("SubView/GameMain/ContractBiddingResultVC"));
                    var subview = obj.GetComponentInChildren<ContractBiddingResultVC>();
                    subview.UpdateView(result);

                    if (g.bidding_list_vc != null) {
                        g.bidding_list_vc.UpdateScrollView();
                    }

                    if (g.game_main_vc != null) {
                        g.game_main_vc.UpdateBiddingAndLongContractNum();
                    }

                    if (is_winner_user) {
                        g.gl.PlayEffect(SFX.BID_RESULT_SUCCESS);
                    }
                    else {
                        g.gl.PlayEffect(SFX.BID_RESULT_FAIL);
                    }
                }
            }
            else {
                ShowMessageBox(1, 2, null, true);
            }
        }
        else if (request_idx == (int) REQUEST.GET_OWNER_USED_BIDDING_RESULT) {
            var p = 0;
            var split = Regex.Split(content, "` ");
            if (split[split.Length - 1].Equals("get_usedship_bidding_result_ok")) {
                var ship_db_idx = int.Parse(split[p++]);
                var ship_idx = -1;
                for (var i = 0; i < g.gl.User.ship_num; i++) {
                    if (g.gl.UserShip[i].db_idx == ship_db_idx) {
                        ship_idx = i;
                        break;
                    }
                }

                // The sold ship is removed by shifting later ships down one slot.
                // UserShipArrayIndex, which maps ship idx to array slot, is rebuilt. A selection
                // at or after the removed slot moves down one, so selecting slot 3 and removing 3
                // leaves 2.
                if (ship_idx >= 0) {
                    for (var i = ship_idx; i < g.gl.User.ship_num - 1; i++) {
                        g.gl.CopyUserShipData(i, i + 1);
                    }

                    g.gl.User.ship_num--;
                    g.gl.UserShipArrayIndex.Clear();
                    for (var i = 0; i < g.gl.User.ship_num; i++) {
                        g.gl.UserShipArrayIndex.Add(g.gl.UserShip[i].idx, i);
                    }

                    if (g.gl.SelectedShipIdx >= ship_idx) {
                        g.gl.SelectedShipIdx--;
                    }

                    if (g.gm_mgr != null) {
                        g.gm_mgr.RemoveShipObject(ship_idx);
                    }

                    if (g.game_main_vc != null) {
                        g.game_main_vc.ship_list.ResetShipListUnit();
                    }

                    if (g.ship_detail1_vc != null) {
                        g.ship_detail1_vc.ResetShipIdx(ship_idx);
                    }

                    if (g.drill_ship_vc != null) {
                        g.drill_ship_vc.ResetShipIdx(ship_idx);
                    }

                    var result = new UsedShipBiddingResultVC.usedship_bidding_result();
                    result.model = int.Parse(split[p++]);
                    // Lifetime arrives as an integer scaled by 100000 and is divided back to a
                    // fraction.
                    result.lifetime = int.Parse(split[p++]) / 100000.0f;
                    result.value = int.Parse(split[p++]);
                    result.winner_company_name = split[p++];
                    result.winner_bid_price = int.Parse(split[p++]);
                    result.win = 0;
                    result.ship_id = -1;
                    var obj = Instantiate(Resources.Load<GameObject>("SubView/BuyShip/UsedShipBiddingResultVC"));
                    var subview = obj.GetComponent<UsedShipBiddingResultVC>();
                    // Mode 0 shows the result from the seller's side, and ship_id -1 means no ship
                    // to open.
                    subview.updateView(result, 0);
                }
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int) REQUEST.GET_BIDDER_USED_BIDDING_RESULT) {
            var p = 0;
            var split = Regex.Split(content, "` ");
            if (split[split.Length - 1].Equals("get_usedship_bidding_result_ok")) {
                // The bid idx and the player's price come first; the rest is read only when an
                // unresolved bid with that idx exists.
                var bid_idx = int.Parse(split[p++]);
                var user_bid_price = int.Parse(split[p++]);
                var bid_row = -1;
                for (var i = 0; i < g.gl.UsedShipBid.Count; i++) {
                    if (g.gl.UsedShipBid[i].idx == bid_idx && g.gl.UsedShipBid[i].win == 0) {
                        bid_row = i;
                        break;
                    }
                }

                if (bid_row >= 0) {
                    g.gl.UsedShipBid[bid_row].bid_end_play_time = g.gl.CurrentTime;
                    var result = new UsedShipBiddingResultVC.usedship_bidding_result();
                    result.model = int.Parse(split[p++]);
                    result.lifetime = int.Parse(split[p++]) / 100000.0f;
                    result.value = int.Parse(split[p++]);
                    result.winner_company_name = split[p++];
                    result.winner_bid_price = int.Parse(split[p++]);
                    result.user_bid_price = user_bid_price;
                    result.win = int.Parse(split[p++]);
                    // A win appends the bought ship at index ship_num, after InitUserShip clears
                    // that slot, then rebuilds the idx-to-slot map so lookups find it.
                    if (result.win == 1) {
                        g.gl.UsedShipBid[bid_row].win = 1;
                        var new_ship_ary_idx = g.gl.User.ship_num;
                        g.gl.InitUserShip(new_ship_ary_idx);
                        g.gl.UserShip[new_ship_ary_idx].db_idx = int.Parse(split[p++]);
                        g.gl.UserShip[new_ship_ary_idx].idx = int.Parse(split[p++]);
                        g.gl.UserShip[new_ship_ary_idx].model = int.Parse(split[p++]);
                        g.gl.UserShip[new_ship_ary_idx].name = split[p++];
                        g.gl.UserShip[new_ship_ary_idx].int_lifetime = int.Parse(split[p++]);
                        g.gl.UserShip[new_ship_ary_idx].value = int.Parse(split[p++]);
                        g.gl.UserShip[new_ship_ary_idx].dwt = int.Parse(split[p++]);
                        g.gl.UserShip[new_ship_ary_idx].regular_speed = int.Parse(split[p++]);
                        g.gl.UserShip[new_ship_ary_idx].int_fuel_consumption = int.Parse(split[p++]);
                        g.gl.UserShip[new_ship_ary_idx].status = int.Parse(split[p++]);
                        g.gl.UserShip[new_ship_ary_idx].speed = int.Parse(split[p++]);
                        g.gl.UserShip[new_ship_ary_idx].int_fuel_level = int.Parse(split[p++]);
                        g.gl.UserShip[new_ship_ary_idx].int_maintenance = int.Parse(split[p++]);
                        g.gl.User.ship_num++;
                        g.gl.UserShipArrayIndex.Clear();
                        for (var i = 0; i < g.gl.User.ship_num; i++) {
                            g.gl.UserShipArrayIndex.Add(g.gl.UserShip[i].idx, i);
                        }

                        result.ship_id = g.gl.UserShip[new_ship_ary_idx].idx;
                        if (g.game_main_vc != null) {
                            g.game_main_vc.ship_list.ResetShipListUnit();
                        }

                        g.gl.PlayEffect(SFX.BID_RESULT_SUCCESS);
                    }
                    else {
                        result.ship_id = -1;
                        g.gl.UsedShipBid[bid_row].win = 2;
                        g.gl.PlayEffect(SFX.BID_RESULT_FAIL);
                    }

                    if (g.game_main_vc != null) {
                        g.game_main_vc.UpdateUsedShipBidNum();
                        g.game_main_vc.UpdateView();
                    }

                    var obj = Instantiate(Resources.Load<GameObject>("SubView/BuyShip/UsedShipBiddingResultVC"));
                    var subview = obj.GetComponent<UsedShipBiddingResultVC>();
                    subview.updateView(result, 1);
                }
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int) REQUEST.CHECK_MESSAGE) {
            var p = 0;
            var split = Regex.Split(content, "` ");
            if (split[split.Length - 1].Equals("check_message_ok")) {
                // Each mail check also resyncs server time, the channel clock, mail and post
                // flags, server version, maintenance time and alliance level.
                g.gl.CurrentServerTime = long.Parse(split[p++]);
                g.gl.ChannelProceedTime = long.Parse(split[p++]);
                g.gl.IsNewMail = int.Parse(split[p++]) > 0;
                g.gl.IsNewAlliancePost = int.Parse(split[p++]) > 0;
                server_version = split[p++];
                maintenance_time = long.Parse(split[p++]);
                g.gl.User.alliance_level = int.Parse(split[p++]);

                var my_contract_cup = int.Parse(split[p++]);
                var tmp_my_contract_list = new int[my_contract_cup];
                for (var i = 0; i < my_contract_cup; i++) {
                    tmp_my_contract_list[i] = int.Parse(split[p++]);
                }

                {
                    // Alliance long-term contracts that the server no longer lists for this player
                    // are removed along with their alarms (messages 6 and below whose arg0 is the
                    // contract idx). Iterating backwards keeps the shift-down removal from
                    // skipping entries.
                    var old_long_term_contract_num = g.gl.UserLongContractNum;
                    for (var i = g.gl.UserLongContractNum - 1; i >= 0; i--) {
                        if (g.gl.UserLongContract[i].alliance_id > 0) {
                            var no_longer_listed = true;
                            for (var j = 0; j < my_contract_cup; j++) {
                                if (g.gl.UserLongContract[i].idx == tmp_my_contract_list[j]) {
                                    no_longer_listed = false;
                                    break;
                                }
                            }

                            if (no_longer_listed) {
                                for (var j = g.gl.Alarm.Count - 1; j >= 0; j--) {
                                    if (g.gl.Alarm[j].msg_index <= 6) {
                                        if (g.gl.Alarm[j].arg[0] == g.gl.UserLongContract[i].idx) {
                                            g.gl.Alarm.RemoveAt(j);
                                        }
                                    }
                                }

                                for (var j = i; j < g.gl.UserLongContractNum - 1; j++) {
                                    g.gl.UserLongContract[j] = g.gl.UserLongContract[j + 1];
                                }

                                g.gl.UserLongContractNum--;
                            }
                        }
                    }

                    if (old_long_term_contract_num != g.gl.UserLongContractNum && g.long_term_contract_list_vc != null) {
                        g.long_term_contract_list_vc.updateAllView();
                    }
                }

                // Alarms already held with the same idx are skipped, so a repeated poll does not
                // add duplicates.
                var new_alarm_cup = int.Parse(split[p++]);
                for (var i = 0; i < new_alarm_cup; i++) {
                    var alarm_idx = long.Parse(split[p++]);
                    var msg_index = int.Parse(split[p++]);
                    var arg0 = int.Parse(split[p++]);
                    var arg1 = int.Parse(split[p++]);
                    var arg2 = int.Parse(split[p++]);
                    var date = long.Parse(split[p++]);
                    var already_recv = false;
                    for (var j = 0; j < g.gl.Alarm.Count; j++) {
                        if (g.gl.Alarm[j].idx == alarm_idx) {
                            already_recv = true;
                            break;
                        }
                    }

                    if (!already_recv) {
                        AddNewAlarm(alarm_idx, msg_index, date, arg0, arg1, arg2);
                    }
                }

                g.money_vc.UpdateDate();
                if (SceneManager.GetActiveScene().name.Equals("GameMain")) {
                    if (g.game_main_vc != null) {
                        g.game_main_vc.UpdateNewMark();
                    }
                }

                // Only a five-character version is checked. One that sorts after the client's
                // built-in version logs out for update, and "0.0.0" logs out for maintenance.
                if (server_version.Length == 5) {
                    if (string.Compare("1.8.2", server_version) < 0) {
                        LogOut(LOGOUT_TYPE.APP_UPDATE);
                    }
                    else if (string.Compare(server_version, "0.0.0") == 0) {
                        LogOut(LOGOUT_TYPE.SERVER_MAINTENANCE);
                    }
                }
            }
        }
        else if (request_idx == (int) REQUEST.REMOVE_USERINFO_IN_CHANNEL) {
            // This reply is compared whole, with no split or data fields.
            if (content.Equals("remove_userinfo_in_channel_ok")) {
                ResetLocalData();
                LogOut(LOGOUT_TYPE.REMOVE_USREINFO);
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
    }
}
