/*
 * Runs the client's startup sequence against server scripts: a version check, an optional
 * social-account check or link, the credential check, then five chained user-data loads that fill
 * the shared state in g.gl before the game starts. Every request sets request_idx just before
 * RequestToServer, and ResponseFromServer branches on that one field, so only one request is
 * tracked at a time and each reply is read as the answer to the last one sent. Request and reply
 * payloads are fields joined by a backtick and a space, read strictly by position, and most
 * replies end with a status marker. Message-box and double-confirm callbacks choose the next
 * request from the message index, while a single loading overlay is created, advanced and
 * destroyed along the way.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Globalization;

public class Login : NetworkObject {
    /// <summary>
    /// The one loading overlay this object owns; it is null whenever none is shown. LoadLoadingVC
    /// creates it only when it is null, and CloseLoadingVC destroys and clears it. RequestUserData
    /// dereferences it for stages 2 to 5 without creating it, so stage 1 must run first.
    /// </summary>
    private LoadingVC loading_vc = null;
    /// <summary>
    /// Records which double-confirm dialog is open: 0 after message 12 (copy the social account)
    /// and 2 after message 18 (register the social link). OnConfirmFromDoubleConfirmMessage and
    /// OnCancelFromDoubleConfirmMessage branch on it.
    /// </summary>
    private int double_confirm_type = 0;

    /// <summary>
    /// Names the request whose reply is awaited. Values count up from 95, so UPDATE_USER_DATA is
    /// 100 and LOAD_USER_DATA_1 to _5 are 101 to 105. RequestUserData relies on that contiguous run
    /// to compute loading progress.
    /// </summary>
    enum REQUEST {
        CHECK_VERSION  = 95,
        CHECK_ACCOUNT,
        CHECK_LOGIN,
        COPY_SOCIAL_ACCOUNT,
        REGISTER_SOCIAL,
        UPDATE_USER_DATA,
        LOAD_USER_DATA_1,
        LOAD_USER_DATA_2,
        LOAD_USER_DATA_3,
        LOAD_USER_DATA_4,
        LOAD_USER_DATA_5
    };

    /// <summary>
    /// Set just before every RequestToServer call. ResponseFromServer uses it to decide how to read
    /// the reply, so setting it late, or to the wrong value, sends the reply into the wrong parsing
    /// branch.
    /// </summary>
    private REQUEST request_idx;

    public Login() {
    }

    /// <summary>
    /// Public entry to the login sequence. re_login is passed to the overlay as its
    /// background-image flag, which only takes effect if no overlay exists yet. The version request
    /// carries an empty payload, and its reply is handled in the CHECK_VERSION branch.
    /// </summary>
    public void CheckVersion(bool re_login) {
        LoadLoadingVC(re_login);
        request_idx = REQUEST.CHECK_VERSION;
        RequestToServer("login/check_version.php", string.Empty);
    }

    /// <summary>
    /// Sends the credential check. The fields are, in order, the developer-login flag, the play
    /// mode, the constant 7, the user id and the password. The last field of the reply selects the
    /// next step in the CHECK_LOGIN branch.
    /// </summary>
    private void CheckLogin() {
        this.request_idx = REQUEST.CHECK_LOGIN;
        string content = string.Format("{0}` {1}` {2}` {3}` {4}",
                                        g.gl.DeveloperLogin,
                                        g.gl.PlayMode,
                                        7,
                                        g.gl.UserID,
                                        g.gl.Passwd);
        RequestToServer("login/check_login_3.php", content);
    }

    /// <summary>
    /// Sends one stage of the five-stage user-data load and advances the progress bar. Stage 1
    /// creates the overlay and resets progress to 0. Later stages set progress to (idx -
    /// UPDATE_USER_DATA) / 6: LOAD_USER_DATA_3 is 103 - 100 = 3, giving 0.5, and stage 5 gives
    /// about 0.83. ResponseFromServer sets 1.0 once stage 5 succeeds.
    /// </summary>
    private void RequestUserData(REQUEST idx) {
        if (idx == REQUEST.LOAD_USER_DATA_1) {
            LoadLoadingVC();
            loading_vc.updateLoadingProgress(0.0f);
        }
        else {
            loading_vc.updateLoadingProgress((int)(idx - REQUEST.UPDATE_USER_DATA) / 6.0f);
        }

        // Recorded before the payload is built, so the reply is routed to the matching
        // LoadUserData branch.
        this.request_idx = idx;
        // Every stage ends with the user id and password; stages 1 and 2 put extra fields in front
        // of them.
        string content = string.Format("{0}` {1}",
                                        g.gl.UserID,
                                        g.gl.Passwd);

        // Stage 1 prefixes a launcher flag of 1, a 0, the language and the developer-login flag.
        if (this.request_idx == REQUEST.LOAD_USER_DATA_1) {
            int is_launcher = 1;
            content = string.Format("{0}` {1}` {2}` {3}` {4}",
                                            is_launcher,
                                            0,
                                            g.gl.Language,
                                            g.gl.DeveloperLogin,
                                            content);
            RequestToServer("login/load_user_data1_10.php", content);
        } else if (this.request_idx == REQUEST.LOAD_USER_DATA_2) {
            // Stage 2 sends the locally held route-points version. LoadUserData reads the route
            // block of the reply only when the version that comes back differs from this one.
            content = string.Format("{0}` {1}",
                                            g.gl.RoutePointsVersion,
                                            content);
            RequestToServer("login/load_user_data2_5.php", content);
        } else if (this.request_idx == REQUEST.LOAD_USER_DATA_3) {
            RequestToServer("login/load_user_data3_13.php", content);
        } else if (this.request_idx == REQUEST.LOAD_USER_DATA_4) {
            RequestToServer("login/load_user_data4_3.php", content);
        } else if (this.request_idx == REQUEST.LOAD_USER_DATA_5) {
            RequestToServer("login/load_user_data5_8.php", content);
        }
    }

    /// <summary>
    /// Parses one stage's reply into g.gl and returns true only when the last field is load_ok.
    /// Fields are consumed in order through the cursor i, so each branch must read exactly the
    /// fields the reply holds, in the same order; one missing or extra field shifts every later
    /// value. A field that is not a number throws from int.Parse, long.Parse or float.Parse, and
    /// nothing here catches it. When the marker is missing, the reply is shown as a network error
    /// and false is returned.
    /// </summary>
    private bool LoadUserData(string content, REQUEST req_idx) {
        int i = 0;
        // The separator contains no regex metacharacters, so this is a plain split on backtick
        // plus space.
        string[] split = Regex.Split(content, "` ");
        // Only the last field is checked here. Data is read from the front, so the marker itself
        // is never parsed as a value.
        if (split[split.Length - 1].Equals("load_ok")) {
            if (req_idx == REQUEST.LOAD_USER_DATA_1) {                
                // Flags arrive as integers, and only the value 1 counts as true.
                g.gl.TutorialDone = int.Parse(split[i++]) == 1 ? true : false;
                g.gl.SocialRegistered = int.Parse(split[i++]) == 1 ? true : false;

                // user
                g.gl.User.star = int.Parse(split[i++]);
                g.gl.User.paid_account = int.Parse(split[i++]);
                g.gl.User.in_app_sum = int.Parse(split[i++]);

                g.gl.CurrentServerTime = long.Parse(split[i++]);

                g.gl.SpaceNum = int.Parse(split[i++]);
                g.gl.ChannelNum = int.Parse(split[i++]);
                g.gl.ChannelVersion = int.Parse(split[i++]);
                g.gl.Reward = int.Parse(split[i++]);
                g.gl.ChannelProceedTime = long.Parse(split[i++]);
                g.gl.ChannelEndTime = long.Parse(split[i++]);
                // ChannelEndTime arrives unscaled and is multiplied by 100 here, so 1234 becomes
                // 123400. Several other end and start times in this method are scaled the same
                // way.
                g.gl.ChannelEndTime *= 100;
                g.gl.User.alliance_id = int.Parse(split[i++]);
                g.gl.User.alliance_level = int.Parse(split[i++]);
                // Any positive count marks new alliance posts.
                g.gl.IsNewAlliancePost = int.Parse(split[i++]) > 0;
                g.gl.SlowChannel = int.Parse(split[i++]);
                g.gl.PlayEndTime = long.Parse(split[i++]);

                g.gl.User.user_idx = int.Parse(split[i++]);

                g.gl.User.nickname = split[i++];
                g.gl.User.company_name = split[i++];
                g.gl.User.company_cash = long.Parse(split[i++]);
                g.gl.User.company_value = long.Parse(split[i++]);

                g.gl.User.credit = int.Parse(split[i++]);
                g.gl.User.reward_credit = int.Parse(split[i++]);

                g.gl.User.main_port = int.Parse(split[i++]);

                g.gl.User.total_volume = long.Parse(split[i++]);
                g.gl.User.total_distance = long.Parse(split[i++]);

                // Each of the two company colors arrives as one integer packing three 8-bit
                // channels. For 1193046 (hex 123456) the channels are 1193046 % 256 = 86, then
                // 4660 % 256 = 52, then 18.
                for (int j = 0; j < 2; j++) {
                    int color = int.Parse(split[i++]);
                    g.gl.User.company_ship_color[j, 0] = color % 256;
                    g.gl.User.company_ship_color[j, 1] = (color / 256) % 256;
                    g.gl.User.company_ship_color[j, 2] = (color / 65536) % 256;
                }

                g.gl.CurrentTime = long.Parse(split[i++]);

                g.gl.User.experience = int.Parse(split[i++]);
                g.gl.User.trust = int.Parse(split[i++]);
                g.gl.User.license = int.Parse(split[i++]);
                g.gl.User.trust_reward = int.Parse(split[i++]);
                g.gl.User.bid_block_time = long.Parse(split[i++]);

                // shop
                g.gl.User.buy_ship_cost_discount_coupon = int.Parse(split[i++]);
                g.gl.User.fuel_price_discount_coupon = int.Parse(split[i++]);
                g.gl.User.maintenance_cost_discount_coupon = int.Parse(split[i++]);

                // account book
                for (int j = 0; j < 3; j++)
                    g.gl.User.freight_income[j] = long.Parse(split[i++]);
                // This loop and the other account-book loops that start at j = 1 fill only indices
                // 1 and 2. Index 0 of those arrays is not written by this parse and keeps whatever
                // it held.
                for (int j = 1; j < 3; j++)
                    g.gl.User.subsidiary_income[j] = long.Parse(split[i++]);
                for (int j = 0; j < 3; j++)
                    g.gl.User.port_income[j] = long.Parse(split[i++]);
                for (int j = 1; j < 3; j++)
                    g.gl.User.operation_exp[j] = long.Parse(split[i++]);
                for (int j = 0; j < 3; j++)
                    g.gl.User.docking_exp[j] = long.Parse(split[i++]);
                for (int j = 0; j < 3; j++)
                    g.gl.User.sailing_exp[j] = long.Parse(split[i++]);
                for (int j = 0; j < 3; j++)
                    g.gl.User.fuel_exp[j] = long.Parse(split[i++]);
                for (int j = 0; j < 3; j++)
                    g.gl.User.maintenance_exp[j] = long.Parse(split[i++]);
                for (int j = 1; j < 3; j++)
                    g.gl.User.depreciation_exp[j] = long.Parse(split[i++]);
                for (int j = 0; j < 3; j++)
                    g.gl.User.asset_sales_loss[j] = long.Parse(split[i++]);
                for (int j = 0; j < 3; j++)
                    g.gl.User.contract_penalty_exp[j] = long.Parse(split[i++]);
             
                // The ship and asset sale and purchase totals carry two entries each, where most
                // entries above carry three.
                for (int j = 0; j < 2; j++)
                    g.gl.User.sellship_income[j] = long.Parse(split[i++]);
                for (int j = 0; j < 2; j++)
                    g.gl.User.sellasset_income[j] = long.Parse(split[i++]);
                for (int j = 0; j < 2; j++)
                    g.gl.User.buyship_exp[j] = long.Parse(split[i++]);
                for (int j = 0; j < 2; j++)
                    g.gl.User.buyasset_exp[j] = long.Parse(split[i++]);

                g.gl.IsNewMail = int.Parse(split[i++]) > 0;

                // Exactly 41 entries are read for each of the value and volume histories.
                for (int j = 0; j < 41; j++)
                    g.gl.User.value_history[j] = long.Parse(split[i++]);
                for (int j = 0; j < 41; j++)
                    g.gl.User.volume_history[j] = long.Parse(split[i++]);
                g.gl.IsLoginBonus = int.Parse(split[i++]) == 1;
                g.gl.DailyBonusType = int.Parse(split[i++]);
                g.gl.DailyBonusAmount = int.Parse(split[i++]);
                g.gl.User.rank = int.Parse(split[i++]);
                g.gl.User.pre_rank = int.Parse(split[i++]);
                // The two game-end reward fields follow only when this flag is 1, so the length of
                // the stage-1 reply depends on it.
                g.gl.IsGameEnd = (int.Parse(split[i++]) == 1);
                if (g.gl.IsGameEnd) {
                    g.gl.GameEndRewardCredit = int.Parse(split[i++]);
                    g.gl.GameEndStarPoint = int.Parse(split[i++]);
                }
            } else if (req_idx == REQUEST.LOAD_USER_DATA_2) {
                // 항로 정보
                int version = int.Parse(split[i++]);
                // Route geometry is rebuilt only when the returned version differs from the cached
                // one. When the versions match, the parser reads none of the route fields and
                // moves straight on to the contract-bid count.
                if (g.gl.RoutePointsVersion != version) {
                    // Clears only the pairs with j < k. Points are then appended at [p0, p1]
                    // exactly as the reply gives the pair.
                    for (int j = 0; j < Global.PortNum - 1; j++) {
                        for (int k = j+1; k < Global.PortNum; k++)
                            g.gl.RoutePoints[j, k].Clear();
                    }

                    int route_count = int.Parse(split[i++]);
                    for (int j = 0; j < route_count; j++) {
                        int p0 = int.Parse(split[i++]);
                        int p1 = int.Parse(split[i++]);
                        Vector2 v;
                        v.x = float.Parse(split[i++], CultureInfo.InvariantCulture);
                        v.y = float.Parse(split[i++], CultureInfo.InvariantCulture);
                        // Points are appended, which relies on the clear above so that each pair
                        // starts empty.
                        g.gl.RoutePoints[p0, p1].Add(v);
                    }

                    int distance_count = int.Parse(split[i++]);
                    for (int j = 0; j < distance_count; j++) {
                        int p0 = int.Parse(split[i++]);
                        int p1 = int.Parse(split[i++]);
                        // Each distance is stored in both directions, so [p1, p0] equals [p0, p1]
                        // for every pair in the reply.
                        g.gl.RouteDistance[p0, p1] = float.Parse(split[i++], CultureInfo.InvariantCulture);
                        g.gl.RouteDistance[p1, p0] = g.gl.RouteDistance[p0, p1];
                    }

                    // The new version is recorded and saved through TextFileMgr only after both
                    // lists are read. A reply that throws midway leaves the old version in place.
                    g.gl.RoutePointsVersion = version;
                    TextFileMgr.SaveRouteInfo(version);
                }

                // 배송계약 입찰
                g.gl.ContractBidNum = int.Parse(split[i++]);
                // The waiting count is reset, then counts the bids whose win is 0. Three bids with
                // win values 0, 1, 0 give 2.
                g.gl.ContractBidWaitingNum = 0;
                for (int j = 0; j < g.gl.ContractBidNum; j++) {
                    g.gl.ContractBid[j].idx = int.Parse(split[i++]);
                    g.gl.ContractBid[j].port_from = int.Parse(split[i++]);
                    g.gl.ContractBid[j].port_to = int.Parse(split[i++]);
                    g.gl.ContractBid[j].item = int.Parse(split[i++]);
                    g.gl.ContractBid[j].bid_price = int.Parse(split[i++]);
                    g.gl.ContractBid[j].bid_end_play_time = long.Parse(split[i++]);
                    g.gl.ContractBid[j].win = int.Parse(split[i++]);
                    g.gl.ContractBid[j].period = int.Parse(split[i++]);
                    g.gl.ContractBid[j].weight_year = int.Parse(split[i++]);
                    g.gl.ContractBid[j].max_bid_price = int.Parse(split[i++]);
                    // Scaled by 100, like the other end times.
                    g.gl.ContractBid[j].bid_end_time = long.Parse(split[i++]) * 100;
                    g.gl.ContractBid[j].win_company_num = int.Parse(split[i++]);
                    g.gl.ContractBid[j].bid_count = int.Parse(split[i++]);
                    g.gl.ContractBid[j].earn_experience = int.Parse(split[i++]);
                    if (g.gl.ContractBid[j].win == 0)
                        g.gl.ContractBidWaitingNum++;
                }

                // 장기일감 계약내역
                g.gl.UserLongContractNum = int.Parse(split[i++]);
                // Only the first UserLongContractNum slots are overwritten; slots past the count
                // keep their earlier values.
                for (int j = 0; j < g.gl.UserLongContractNum; j++) {
                    g.gl.UserLongContract[j].idx = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].port_from = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].port_to = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].item = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].status = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].period = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].weight_year = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].fare_year = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].contract_time = long.Parse(split[i++]);
                    g.gl.UserLongContract[j].start_time = long.Parse(split[i++]);
                    g.gl.UserLongContract[j].current_period = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].shipment_weight = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].complete_weight = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].earn_experience = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].hold = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].alliance_id = int.Parse(split[i++]);
                    g.gl.UserLongContract[j].transfer_cnt = int.Parse(split[i++]);
                }

                // 연합 계약
                for (int j = 0; j < g.gl.AllianceContract.Length; j++) {
                    // Both alliance arrays are reset to idx 0 across their full length, so slots
                    // past the new count read as empty rather than holding stale contracts.
                    g.gl.AllianceContract[j].idx = 0;
                }
                for (int j = 0; j < g.gl.UserAllianceContract.Length; j++) {
                    g.gl.UserAllianceContract[j].idx = 0;
                }
                // One count serves both arrays. Each entry carries the contract block followed by
                // three fields for the user's part in it.
                g.gl.AllianceContractNum = g.gl.UserAllianceContractNum = int.Parse(split[i++]);
                for (int j = 0; j < g.gl.AllianceContractNum; j++) {
                    g.gl.AllianceContract[j].idx = int.Parse(split[i++]);
                    g.gl.AllianceContract[j].port_from = int.Parse(split[i++]);
                    g.gl.AllianceContract[j].port_to = int.Parse(split[i++]);
                    g.gl.AllianceContract[j].item = int.Parse(split[i++]);
                    g.gl.AllianceContract[j].status = int.Parse(split[i++]);
                    g.gl.AllianceContract[j].period = int.Parse(split[i++]);
                    g.gl.AllianceContract[j].weight = int.Parse(split[i++]);
                    g.gl.AllianceContract[j].fare = int.Parse(split[i++]);
                    // start_time is scaled by 100 before end_time is derived from it.
                    g.gl.AllianceContract[j].start_time = long.Parse(split[i++]) * 100;
                    g.gl.AllianceContract[j].complete_weight = int.Parse(split[i++]);
                    // end_time comes from DateFunc.getTimeSince, given the scaled start time and
                    // period * 86400; a period of 7 passes 604800.
                    g.gl.AllianceContract[j].end_time = DateFunc.getTimeSince(g.gl.AllianceContract[j].start_time, g.gl.AllianceContract[j].period * 86400);

                    g.gl.UserAllianceContract[j].idx = int.Parse(split[i++]);
                    g.gl.UserAllianceContract[j].complete_weight = int.Parse(split[i++]);
                    g.gl.UserAllianceContract[j].hold = int.Parse(split[i++]);
                }
            } else if (req_idx == REQUEST.LOAD_USER_DATA_3) {
                // All 22 ship-type slots are set to -1 first, so types absent from the reply stay
                // -1. UserShipArrayIndex is emptied so it can be rebuilt from this reply.
                for (int j = 0; j < 22; j++)
                    g.gl.ShipInfo[j].type = -1;
                g.gl.UserShipArrayIndex.Clear();

                // 배 종류
                int m = int.Parse(split[i++]);
                // Each ship-type entry starts with its slot index, so entries can arrive in any
                // order.
                for (int j = 0; j < m; j++) {
                    int idx = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].type = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx]._class = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].price = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].dwt = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].speed = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].int_fuel_tank = long.Parse(split[i++]);
                    g.gl.ShipInfo[idx].int_fuel_consumption = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].daily_cost = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].entry_fee = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].docking_fee = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].length = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].width = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].delivery = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].release_date = long.Parse(split[i++]);
                    g.gl.ShipInfo[idx].urgent_buy_credit = int.Parse(split[i++]);
                    g.gl.ShipInfo[idx].upgrade_credit = int.Parse(split[i++]);
                }

                // 유저 배
                g.gl.User.ship_num = int.Parse(split[i++]);
                // User ships fill slots 0 to ship_num - 1 in reply order. Slots past ship_num are
                // not touched.
                for (int j = 0; j < g.gl.User.ship_num; j++) {
                    g.gl.UserShip[j].db_idx = int.Parse(split[i++]);
                    g.gl.UserShip[j].idx = int.Parse(split[i++]);
                    g.gl.UserShip[j].model = int.Parse(split[i++]);
                    g.gl.UserShip[j].name = split[i++];
                    g.gl.UserShip[j].value = int.Parse(split[i++]);
                    g.gl.UserShip[j].int_lifetime = int.Parse(split[i++]);
                    g.gl.UserShip[j].int_depart_lifetime = int.Parse(split[i++]);
                    g.gl.UserShip[j].dwt = int.Parse(split[i++]);
                    g.gl.UserShip[j].regular_speed = int.Parse(split[i++]);
                    g.gl.UserShip[j].int_fuel_consumption = int.Parse(split[i++]);
                    g.gl.UserShip[j].upgrade = int.Parse(split[i++]);
                    g.gl.UserShip[j].status = int.Parse(split[i++]);
                    g.gl.UserShip[j].regular_operation = int.Parse(split[i++]);
                    // Each ship has six port entries. Below, it also has 13 shipment and 13 profit
                    // entries and six entries for each contract array.
                    for (int k = 0; k < 6; k++)
                        g.gl.UserShip[j].port[k] = int.Parse(split[i++]);
                    g.gl.UserShip[j].speed = int.Parse(split[i++]);
                    g.gl.UserShip[j].loads = int.Parse(split[i++]);
                    g.gl.UserShip[j].regular_fare = int.Parse(split[i++]);
                    g.gl.UserShip[j].int_fuel_level = long.Parse(split[i++]);
                    g.gl.UserShip[j].int_depart_fuel_level = long.Parse(split[i++]);
                    g.gl.UserShip[j].avg_fuel_cost = float.Parse(split[i++], CultureInfo.InvariantCulture);
                    g.gl.UserShip[j].int_maintenance = int.Parse(split[i++]);
                    g.gl.UserShip[j].maintenance_end_time = long.Parse(split[i++]);
                    g.gl.UserShip[j].int_depart_maintenance = int.Parse(split[i++]);
                    g.gl.UserShip[j].depart_time = long.Parse(split[i++]);
                    g.gl.UserShip[j].arrival_time = long.Parse(split[i++]);
                    g.gl.UserShip[j].next_port_stop_time = long.Parse(split[i++]);
                    g.gl.UserShip[j].every_port_stop = int.Parse(split[i++]);
                    g.gl.UserShip[j].event_type = int.Parse(split[i++]);
                    g.gl.UserShip[j].event_time = long.Parse(split[i++]);
                    g.gl.UserShip[j].event_period = int.Parse(split[i++]);
                    g.gl.UserShip[j].event_arg0 = int.Parse(split[i++]);
                    g.gl.UserShip[j].maintain_ready = (int.Parse(split[i++]) == 1) ? true : false;
                    g.gl.UserShip[j].navigate_ready = (int.Parse(split[i++]) == 1) ? true : false;
                    g.gl.UserShip[j].total_volume = long.Parse(split[i++]);
                    g.gl.UserShip[j].total_distance = long.Parse(split[i++]);
                    for (int k = 0; k < 13; k++)
                        g.gl.UserShip[j].shipments[k] = long.Parse(split[i++]);
                    for (int k = 0; k < 13; k++)
                        g.gl.UserShip[j].profit[k] = long.Parse(split[i++]);
                    for (int k = 0; k < 6; k++)
                        g.gl.UserShip[j].contract_item[k] = int.Parse(split[i++]);
                    for (int k = 0; k < 6; k++)
                        g.gl.UserShip[j].contract_weight[k] = int.Parse(split[i++]);
                    for (int k = 0; k < 6; k++)
                        g.gl.UserShip[j].contract_fare[k] = int.Parse(split[i++]);
                    for (int k = 0; k < 6; k++)
                        g.gl.UserShip[j].contract_port_from[k] = int.Parse(split[i++]);
                    for (int k = 0; k < 6; k++)
                        g.gl.UserShip[j].contract_port_to[k] = int.Parse(split[i++]);
                    for (int k = 0; k < 6; k++)
                        g.gl.UserShip[j].contract_deadline[k] = long.Parse(split[i++]);
                    for (int k = 0; k < 6; k++)
                        g.gl.UserShip[j].contract_earn_trust[k] = int.Parse(split[i++]);
                    for (int k = 0; k < 6; k++)
                        g.gl.UserShip[j].contract_earn_exp[k] = int.Parse(split[i++]);
                    for (int k = 0; k < 6; k++)
                        g.gl.UserShip[j].contract_id[k] = int.Parse(split[i++]);
                    for (int k = 0; k < 6; k++)
                        g.gl.UserShip[j].contract_type[k] = int.Parse(split[i++]);
                    // Scaled by 100, like the other end times.
                    g.gl.UserShip[j].bid_end_time = long.Parse(split[i++]) * 100;

                    // The tmp_event fields are not in the reply and are zeroed on every load.
                    g.gl.UserShip[j].tmp_event_type = 0;
                    g.gl.UserShip[j].tmp_event_time = 0;
                    g.gl.UserShip[j].tmp_event_period = 0;
                    g.gl.UserShip[j].tmp_event_arg0 = 0;

                    // contract_num counts the leading contract_item entries that are positive and
                    // stops at the first one that is not. Items 3, 5, 0, 7, 0, 0 give 2.
                    g.gl.UserShip[j].contract_num = 0;
                    for (int k = 0; k < 6; k++) {
                        if (g.gl.UserShip[j].contract_item[k] > 0)
                            g.gl.UserShip[j].contract_num++;
                        else
                            break;
                    }

                    // Maps the ship's idx to its array slot j. The map starts empty, having been
                    // cleared above.
                    g.gl.UserShipArrayIndex.Add(g.gl.UserShip[j].idx, j);
                }

                // 컨테이너 우주방
                g.gl.SpaceUserShipNum = int.Parse(split[i++]);

                // used ship bid
                g.gl.UsedShipBid.Clear();
                // Used-ship bids are rebuilt from an empty list, in reply order.
                m = int.Parse(split[i++]);
                for (int k = 0; k < m; k++) {
                    Global.used_ship_bid b = new Global.used_ship_bid();
                    b.idx = int.Parse(split[i++]);
                    b.model = int.Parse(split[i++]);
                    b.value = int.Parse(split[i++]);
                    b.int_lifetime = int.Parse(split[i++]);
                    b.bid_price = int.Parse(split[i++]);
                    b.bid_end_time = long.Parse(split[i++]) * 100;
                    b.bid_end_play_time = long.Parse(split[i++]);
                    b.win = int.Parse(split[i++]);
                    b.company_name = split[i++];
                    // Both colors use the same packing as the company colors. Here each channel is
                    // divided by 255 to give 0 to 1, so a channel of 255 gives 1.0 and 51 gives
                    // 0.2.
                    int c0 = int.Parse(split[i++]);
                    int c1 = int.Parse(split[i++]);
                    b.avg_bid_price = int.Parse(split[i++]);
                    b.bid_count = int.Parse(split[i++]);
                    b.color0 = default(Color);
                    b.color0.r = (c0 % 256) / 255.0f;
                    b.color0.g = ((c0 / 256) % 256) / 255.0f;
                    b.color0.b = ((c0 / 65536) % 256) / 255.0f;
                    b.color1 = default(Color);
                    b.color1.r = (c1 % 256) / 255.0f;
                    b.color1.g = ((c1 / 256) % 256) / 255.0f;
                    b.color1.b = ((c1 / 65536) % 256) / 255.0f;
                    g.gl.UsedShipBid.Add(b);
                }

                // All 14 oil-field statuses are cleared. Then each drill ship with a non-negative
                // port[0] sets the status at that index to 1, so port[0] serves as the oil-field
                // index for drill ships.
                for (int j = 0; j < 14; j++)
                    g.gl.UserOilField[j].status = 0;
                for (int j = 0; j < g.gl.User.ship_num; j++) {
                    if((g.gl.UserShip[j].model == (int)Global.SHIP_KIND.DRILL)
                        && (g.gl.UserShip[j].port[0] >= 0))
                        g.gl.UserOilField[g.gl.UserShip[j].port[0]].status = 1;
                }
            } else if (req_idx == REQUEST.LOAD_USER_DATA_4) {
                // For every port, the existence flag, pier levels and the company's facilities and
                // incomes are zeroed first, so ports missing from the lists below read as empty.
                for (int j = 0; j < Global.PortNum; j++) {
                    g.gl.PortInfo[j].exist = 0;
                    for (int k = 0; k < 4; k++)
                        g.gl.PortInfo[j].pier_level[k] = 0;
                    g.gl.UserPort[j].branch = 0;
                    g.gl.UserPort[j].trailer = 0;
                    g.gl.UserPort[j].warehouse = 0;
                    g.gl.UserPort[j].workshop = 0;
                    g.gl.UserPort[j].fuel_tank = 0;
                    for (int k = 0; k < 2; k++) {
                        g.gl.UserPort[j].trailer_income[k] = 0;
                        g.gl.UserPort[j].warehouse_income[k] = 0;
                        g.gl.UserPort[j].workshop_save[k] = 0;
                        g.gl.UserPort[j].fuel_tank_save[k] = 0;
                    }
                }

                // 항구
                int port_num = int.Parse(split[i++]);
                // Each port entry starts with its port index.
                for (int j = 0; j < port_num; j++) {
                    int p = int.Parse(split[i++]);
                    g.gl.PortInfo[p].exist = int.Parse(split[i++]);
                    g.gl.PortInfo[p].value = long.Parse(split[i++]);
                    for (int k = 0; k < 4; k++)
                        g.gl.PortInfo[p].pier_level[k] = int.Parse(split[i++]);
                    g.gl.PortInfo[p].trailer_price = int.Parse(split[i++]);
                    g.gl.PortInfo[p].warehouse_price = int.Parse(split[i++]);
                }

                // 항구 관련 보너스
                port_num = int.Parse(split[i++]);
                // The bonus list has its own count and port indices, so it need not cover the same
                // ports as the list above.
                for (int j = 0; j < port_num; j++) {
                    int p = int.Parse(split[i++]);
                    g.gl.PortInfo[p].region_idx = int.Parse(split[i++]);
                    g.gl.PortInfo[p].business_level = int.Parse(split[i++]);
                    for (int k = 0; k < 10; k++)
                        g.gl.PortInfo[p].export_items[k] = int.Parse(split[i++]);
                }

                // 항구 유가
                for (int j = 0; j < Global.PortNum; j++) {
                    // Unlike the other lists, this one has no count. Exactly PortNum entries are
                    // read, each a port index followed by 12 prices.
                    int o = int.Parse(split[i++]);
                    for (int k = 0; k < 12; k++)
                        g.gl.PortInfo[o].fuel_price[k] = int.Parse(split[i++]);
                }

                // 회사 항구
                int user_port_num = int.Parse(split[i++]);
                // Each entry holds the five facility values, then two entries each for workshop
                // savings, fuel-tank savings, trailer income and warehouse income, in that order.
                for (int j = 0; j < user_port_num; j++) {
                    int p = int.Parse(split[i++]);
                    g.gl.UserPort[p].branch = int.Parse(split[i++]);
                    g.gl.UserPort[p].workshop = int.Parse(split[i++]);
                    g.gl.UserPort[p].fuel_tank = int.Parse(split[i++]);
                    g.gl.UserPort[p].trailer = int.Parse(split[i++]);
                    g.gl.UserPort[p].warehouse = int.Parse(split[i++]);
                    for (int k = 0; k < 2; k++)
                        g.gl.UserPort[p].workshop_save[k] = long.Parse(split[i++]);
                    for (int k = 0; k < 2; k++)
                        g.gl.UserPort[p].fuel_tank_save[k] = long.Parse(split[i++]);
                    for (int k = 0; k < 2; k++)
                        g.gl.UserPort[p].trailer_income[k] = long.Parse(split[i++]);
                    for (int k = 0; k < 2; k++)
                        g.gl.UserPort[p].warehouse_income[k] = long.Parse(split[i++]);
                }

                // 지역 경제 정보
                int region_num = int.Parse(split[i++]);
                // Each region entry holds two trend values and 40 economy values, parsed as
                // invariant-culture floats.
                for (int j = 0; j < region_num; j++) {
                    int p = int.Parse(split[i++]);
                    g.gl.RegionEconomy[p].trend[0] = int.Parse(split[i++]);
                    g.gl.RegionEconomy[p].trend[1] = int.Parse(split[i++]);
                    for (int k = 0; k < 40; k++)
                        g.gl.RegionEconomy[p].value[k] = float.Parse(split[i++], CultureInfo.InvariantCulture);
                }
            } else if (req_idx == REQUEST.LOAD_USER_DATA_5) {
                // 뉴스
                long last_check_news_date;
                // The last-read news date comes from PlayerPrefs under a key that depends on the
                // play mode, so multi-play and the other mode keep separate read state. A missing
                // key reads as 0, so every dated item counts as new.
                if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
                    last_check_news_date = long.Parse(PlayerPrefs.GetString("CHECK_NEWS_DATE", "0"));
                } else {
                    last_check_news_date = long.Parse(PlayerPrefs.GetString("CHECK_NEWS_DATE_S", "0"));
                }
                // The flag and list are reset before filling, so a reload does not duplicate news.
                g.gl.IsNewNews = false;
                g.gl.News.Clear();
				int m = int.Parse(split[i++]);
				for (int j = 0; j < m; j++)
                    {
                        // Each news entry holds a type, four role values, a date and a port
                        // number.
                        int p = int.Parse(split[i++]);
                        long news_role = long.Parse(split[i++]);
                        long news_app_role = long.Parse(split[i++]);
                        long news_link_role = long.Parse(split[i++]);
                        long news_link_app_role = long.Parse(split[i++]);
                        long date = long.Parse(split[i++]);
                        int port_num = int.Parse(split[i++]);
                        g.game_mgr.AddNewNews(p, date, port_num, news_role, news_app_role, news_link_role, news_link_app_role);
                        // The date used for the new-news check can be shifted forward for types
                        // other than 1 and 15. For example, with CurrentTime / 1000000 = 2065,
                        // add_sec = (2065 - 2000) / 30 = 2, or 1 when the news date is after
                        // GetShortCurrentTime() / 100. update_date then grows by 300000 per step:
                        // 600000 or 300000. Below 2030, no shift happens.
                        long update_date = date;
                        if (g.gl.CurrentTime / 1000000 >= 2000 + 30) {
                            if (p != 1 && p != 15) {
                                long add_sec = (g.gl.CurrentTime / 1000000 - 2000) / 30;
                                if (date > (g.gl.GetShortCurrentTime() / 100))
                                    add_sec--;
                                update_date += 3000 * 100 * add_sec;
                            }
                        }
                        // An item counts as new only when it is later than the last check and not
                        // after CurrentTime / 100.
                        if ((last_check_news_date < update_date) && (update_date <= (g.gl.CurrentTime/100)))
                            g.gl.IsNewNews = true;
				}

                // Adds a type-15 news item for each of the 22 ship types whose release date is
                // positive and greater than CurrentTime / 100 - 50000, passing the ship index j as
                // an argument. Release dates set the new-news flag with the same window as the
                // server news.
                for (int j = 0; j < 22; j++) {
                    if (g.gl.ShipInfo[j].release_date > 0) {
                        if (g.gl.ShipInfo[j].release_date > (g.gl.CurrentTime / 100) - 500 * 100)
                        {
                            g.game_mgr.AddNewNews(15, g.gl.ShipInfo[j].release_date, 0, j, 0, 0, 0);
                        }
                        if ((last_check_news_date < g.gl.ShipInfo[j].release_date) && (g.gl.ShipInfo[j].release_date <= (g.gl.CurrentTime / 100)))
                            g.gl.IsNewNews = true;
                    }
				}

				// 알람
				long last_check_alarm_date;
				// Alarm read state is kept under a separate key per play mode, in the same way as
				// news.
				if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
					last_check_alarm_date = long.Parse(PlayerPrefs.GetString("CHECK_ALARM_DATE", "0"));
				}
				else {
					last_check_alarm_date = long.Parse(PlayerPrefs.GetString("CHECK_ALARM_DATE_S", "0"));
				}
				g.gl.IsNewAlarm = false;
				g.gl.Alarm.Clear();
				m = int.Parse (split [i++]);
				for (int j = 0; j < m; j++) {
					Global.alarm a;
					a = new Global.alarm ();
					a.idx = long.Parse (split [i++]);
					a.msg_index = int.Parse (split [i++]);
					a.arg = new int[3];
					a.arg [0] = int.Parse (split [i++]);
					a.arg [1] = int.Parse (split [i++]);
					a.arg [2] = int.Parse (split [i++]);
					a.date = long.Parse (split [i++]);

					// Inserting at the front stores the alarms in the reverse of reply order.
					g.gl.Alarm.Insert (0, a);
					// Any alarm dated after the last check sets the flag.
					if (a.date > last_check_alarm_date)
						g.gl.IsNewAlarm = true;
				}

                // 공지사항
                long last_check_notice_date = long.Parse(PlayerPrefs.GetString("NOTICE_DATE", "0"));
                // The notice read date uses one key for every play mode.
                g.gl.IsNewNotice = false;
                g.gl.Notice.Clear();
                m = int.Parse(split[i++]);
                for (int j = 0; j < m; j++) {
                    Global.notice n;
                    n = new Global.notice();
                    n.title = split[i++];
                    n.msg = split[i++];
                    n.date = long.Parse(split[i++]);
                    // Only notices dated above 2017 are kept. The others are still read, so the
                    // cursor stays aligned.
                    if (n.date > 2017) {
                        g.gl.Notice.Add(n);
                        if (last_check_notice_date < n.date)
                            g.gl.IsNewNotice = true;
                    }
                }

                // User news are queued in reply order.
                g.gl.UserNews.Clear();
                m = int.Parse(split[i++]);
                for (int j = 0; j < m; j++) {
                    Global.user_news n;
                    n = new Global.user_news();
                    n.company_name = split[i++];
                    n.news_idx = int.Parse(split[i++]);
                    n.args = new int[2];
                    n.args[0] = int.Parse(split[i++]);
                    n.args[1] = int.Parse(split[i++]);
                    g.gl.UserNews.Enqueue(n);
                }

                g.gl.ShipUpgradeDwtRatio = int.Parse(split[i++]);
                g.gl.ShipUpgradeFuelConsumptionRatio = int.Parse(split[i++]);
                g.gl.ShipUpgradeSpeedRatio = int.Parse(split[i++]);

                int port_index_num = int.Parse(split[i++]);
                // Each entry names both indices of the two tables it fills.
                for (int j = 0; j < port_index_num; j++) {
                    int i1 = int.Parse(split[i++]);
                    int i2 = int.Parse(split[i++]);
                    g.gl.MaxShipDWTByWharfLevel[i1, i2] = int.Parse(split[i++]);
                    g.gl.WharfValueRatio[i1, i2] = float.Parse(split[i++], CultureInfo.InvariantCulture);
                }

                int alliance_level_num = int.Parse(split[i++]);
                // Each alliance-level entry names its own slot.
                for (int j = 0; j < alliance_level_num; j++) {
                    int idx = int.Parse(split[i++]);
                    g.gl.AllianceLevelInfo[idx].point = int.Parse(split[i++]);
                    g.gl.AllianceLevelInfo[idx].ship_price_discount = int.Parse(split[i++]);
                    g.gl.AllianceLevelInfo[idx].fuel_price_discount = int.Parse(split[i++]);
                    g.gl.AllianceLevelInfo[idx].point_descrease = int.Parse(split[i++]);
                }

                // The constants from here to the end are read in fixed order with no count, so
                // adding or removing one shifts all that follow.
                g.gl.BuyPortCredit = int.Parse(split[i++]);
                g.gl.CancelOrderShipCredit = int.Parse(split[i++]);
                g.gl.BuyFuelTankCredit = int.Parse(split[i++]);
                g.gl.BuyWorkshopCredit = int.Parse(split[i++]);
                g.gl.ChangeNameCredit = int.Parse(split[i++]);
                g.gl.AddOrderShipCredit = int.Parse(split[i++]);
                g.gl.MonthlyFuelTankOperationCost = int.Parse(split[i++]);
                g.gl.MonthlyWorkshopOperationCost = int.Parse(split[i++]);
                g.gl.ResetBidBlockTimeCredit = int.Parse(split[i++]);
                g.gl.SpecialBidCredit = int.Parse(split[i++]);
                g.gl.GetLicenseCredit = int.Parse(split[i++]);
                g.gl.LoginBonusCredit = int.Parse(split[i++]);
                g.gl.DiscountRateOfBuyShipCostCoupon = int.Parse(split[i++]);
                g.gl.DiscountRateOfFuelPriceCoupon = int.Parse(split[i++]);
                g.gl.DiscountRateOfMaintenanceCostCoupon = int.Parse(split[i++]);
                g.gl.DailyBonusTryAgainCredit = int.Parse(split[i++]);
                g.gl.MailToAllCredit = int.Parse(split[i++]);
                g.gl.OpenBranchCost = int.Parse(split[i++]);
                g.gl.BranchOperationCost = int.Parse(split[i++]);

                // Exactly six license values are read.
                for (int j = 0; j < 6; j++) {
                    g.gl.LicenseValue[j] = int.Parse(split[i++]);
                }

                g.gl.TrustRewardcredit = int.Parse(split[i++]);
                g.gl.GameOverCash = long.Parse(split[i++]);
                g.gl.GameOverValuePercent = int.Parse(split[i++]);
                g.gl.BiddingUsedShipCredit = int.Parse(split[i++]);
                g.gl.LongContractCancelCredit = int.Parse(split[i++]);
                g.gl.LongContractTimeAddCredit = int.Parse(split[i++]);
                g.gl.StartAllianceExperience = int.Parse(split[i++]);
                g.gl.StartAllianceTrust = int.Parse(split[i++]);
                g.gl.StartAllianceCredit = int.Parse(split[i++]);
                g.gl.JoinAllianceTrust = int.Parse(split[i++]);
                g.gl.MaxAllianceMemberNum = int.Parse(split[i++]);
            }

            // Reached only when the marker matched and every field parsed.
            return true;
        }

        // A reply without load_ok is passed whole as the error text.
        ShowNetworkErrorMessage(content);
        return false;
    }

    /// <summary>
    /// Handles the reply to the request named by request_idx. Each branch reads the reply and then
    /// does one of four things: sends the next request (setting request_idx again), opens a message
    /// box whose close callback continues the flow, changes the view, or shows a network error,
    /// which also closes the overlay.
    /// </summary>
    protected override void ResponseFromServer(string content) {
        if (request_idx == REQUEST.CHECK_VERSION) {
            string[] split = Regex.Split(content, "` ");
            // The version reply must have exactly two fields, the server version and the
            // maintenance time; any other shape shows message 11.
            if (split.Length == 2) {
                string version = split[0];
                g.game_mgr.MaintenanceTime = long.Parse(split[1]);

                // Only 5-character versions are compared; other lengths show message 11.
                // string.Compare orders the two as text, so "1.8.3" sorts after "1.8.2" and shows
                // confirm message 10, whose OK calls UpdateApp. "1.8.2" and "1.8.1" continue on.
                if (version.Length == 5) {
                    if (string.Compare("1.8.2", version) < 0) {
                        CloseLoadingVC();
                        ShowMessageBox(MessageBoxCategory.CONFIRM, 10, version);
                    }
                    else if (string.Compare(version, "0.0.0") == 0) {
                        CloseLoadingVC();
                        ShowMessageBox(MessageBoxCategory.OK, 11, null);
                    }
                    else {
                        // check social id
                        string user_id = PlayerPrefs.GetString("CHECK_USER_ID");
                        int social_rejected = PlayerPrefs.GetInt("SOCIAL_REJECTED", 0);

                        if (g.gl.DeveloperLogin > 0) {
                            this.CheckLogin();
                        }
                        else if (Global.SocialID.Length > 0 && social_rejected == 0) {
                            // A leading 1 is sent with the social id, user id and password.
                            // Copying the social account later uses the same shape.
                            int index = 1;
                            string req= string.Format("{0}` {1}` {2}` {3}",
                                                    index, Global.SocialID, g.gl.UserID, g.gl.Passwd);
                            request_idx = REQUEST.CHECK_ACCOUNT;
                            RequestToServer("login/check_account.php", req);
                        }
                        else if (user_id.Length != 10) {
                            CloseLoadingVC();
                            GameObject go = GameObject.Find("TitleVC");
                            // DontRequireReceiver makes SendMessage ignore the call when TitleVC
                            // has no LoadRegisterNicknameVC method. false is passed as the
                            // argument here.
                            go.SendMessage("LoadRegisterNicknameVC", false, SendMessageOptions.DontRequireReceiver);
                        }
                        else {
                            this.CheckLogin();
                        }
                    }
                }
                else {
                    CloseLoadingVC();
                    ShowMessageBox(MessageBoxCategory.OK, 11, null);
                }
            }
            else {
                CloseLoadingVC();
                ShowMessageBox(MessageBoxCategory.OK, 11, null);
            }
        }
        else if (request_idx == REQUEST.CHECK_ACCOUNT) {
            string[] split = Regex.Split(content, "` ");
            // Exact replies are matched first. exist_social_id is recognized by the last field,
            // and the first field holds the nickname shown in confirm message 12.
            if (content.Equals("check_account_ok")) {
                this.CheckLogin();
            }
            else if (split[split.Length-1].Equals("exist_social_id")) {
                CloseLoadingVC();
                string nickname = split[0];
                ShowMessageBox(MessageBoxCategory.CONFIRM, 12, nickname);
            }
            else if (content.Equals("empty_social")) {
                // Confirm message 13 offers to register the social link, and its OK and Cancel
                // handlers continue from there.
                CloseLoadingVC();
                string type = "GooglePlay";
                ShowMessageBox(MessageBoxCategory.CONFIRM, 13, type);
            }
            else if (content.Equals("no_userid")) {
                CloseLoadingVC();
                GameObject go = GameObject.Find("TitleVC");
                // true is passed here, unlike the non-social path in the version branch.
                go.SendMessage("LoadRegisterNicknameVC", true, SendMessageOptions.DontRequireReceiver);
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.COPY_SOCIAL_ACCOUNT) {
            string[] split = Regex.Split(content, "` ");
            // The copied account's user id is the first field. It is stored under CHECK_USER_ID
            // and saved at once, so later version checks take the stored-id path. The credential
            // check is then rerun under a fresh overlay.
            if (split[split.Length-1].Equals("copy_social_account_ok")) {
                g.gl.UserID = split[0];
                PlayerPrefs.SetString("CHECK_USER_ID", g.gl.UserID);
                PlayerPrefs.Save();
                LoadLoadingVC();
                this.CheckLogin();
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.REGISTER_SOCIAL) {
            // Success shows OK message 14 with an extra true argument. ChangeViewByMessageClose
            // resumes the login when message 14 closes.
            if (content.Equals("register_social_ok")) {
                string type = "GooglePlay";
                ShowMessageBox(MessageBoxCategory.OK, 14, type, true);
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.CHECK_LOGIN) {
            string[] split = Regex.Split(content, "` ");
            // Replies with more than one field carry the marker in the last field and a value in
            // the second: the paid-account flag for login_ok, and the play mode for the
            // login_ok_ch variants.
            if (split.Length > 1) {
                if (split[split.Length - 1].Equals("login_ok")) {
                    g.gl.User.paid_account = int.Parse(split[1]);
                    CloseLoadingVC();
                    // The overlay is closed, then the play-mode selection view is instantiated
                    // from Resources.
                    GameObject prefab = Resources.Load<GameObject>("Subview/Title/SelectPlayModeVC");
                    GameObject clone = Instantiate(prefab);
                }
                else if (split[split.Length - 1].Equals("login_ok_ch")) {
                    g.gl.PlayMode = int.Parse(split[1]);
                    CloseLoadingVC();
                    SceneManager.LoadScene("CompanyProfile");
                }
                else if (split[split.Length - 1].Equals("login_ok_ch_co")) {
                    g.gl.PlayMode = int.Parse(split[1]);
                    CloseLoadingVC();
                    SceneManager.LoadScene("Headquarter");
                }
                else if (split[split.Length - 1].Equals("login_ok_ch_hq")) {
                    // Of the login markers, only login_ok_ch_hq continues to data loading. It
                    // sends the update request with a fresh request id, and the UPDATE_USER_DATA
                    // reply starts the five-stage load.
                    g.gl.PlayMode = int.Parse(split[1]);
                    this.request_idx = REQUEST.UPDATE_USER_DATA;
                    string req = string.Format("{0}` {1}` {2}` {3}",
                                                Global.GetRequestID(),
                                                g.gl.DeveloperLogin,
                                                g.gl.UserID, g.gl.Passwd);
                    RequestToServer("login/update_user_data_4.php", req);
                }
                else if (split[split.Length - 1].Equals("no_userid")) {
                    CloseLoadingVC();
                    // The stored id is cleared, so later version checks take the registration path
                    // unless a social id is present. TitleVC is null-checked before it is
                    // messaged.
                    PlayerPrefs.SetString("CHECK_USER_ID", string.Empty);

                    GameObject go = GameObject.Find("TitleVC");
                    if (go != null) {
                        go.SendMessage("UpdateView", SendMessageOptions.DontRequireReceiver);
                        bool is_social = Global.SocialID.Length > 0;
                        go.SendMessage("LoadRegisterNicknameVC", is_social, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else {
                    ShowNetworkErrorMessage(content);
                }
            }
            else {
                // Single-field replies: server_busy shows message 3, and anything else is shown as
                // a network error.
                if (content.Equals("server_busy")) {
                    CloseLoadingVC();
                    ShowMessageBox(MessageBoxCategory.OK, 3, null);
                }
                else {
                    ShowNetworkErrorMessage(content);
                }
            }
        }
        else if (request_idx == REQUEST.UPDATE_USER_DATA) {
            string[] split = Regex.Split(content, "` ");
            // The first field is the skipped-days value, parsed as an invariant-culture float.
            // Stage 1 of the load then begins.
            if (split[split.Length - 1].Equals("update_user_data_ok")) {
                g.game_mgr.SkippedDays = float.Parse(split[0], CultureInfo.InvariantCulture);
                RequestUserData(REQUEST.LOAD_USER_DATA_1);
            }
            else {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_1) {
            // Each stage, once parsed, requests the next in the order 1, 2, 3, 4, 5. A failed
            // stage shows the error and stops the chain.
            if (this.LoadUserData(content, request_idx))
                this.RequestUserData(REQUEST.LOAD_USER_DATA_2);
            else
                ShowNetworkErrorMessage(content);
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_2) {
            if (this.LoadUserData(content, request_idx))
                this.RequestUserData(REQUEST.LOAD_USER_DATA_3);
            else
                ShowNetworkErrorMessage(content);
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_3) {
            if (this.LoadUserData(content, request_idx))
                this.RequestUserData(REQUEST.LOAD_USER_DATA_4);
            else
                ShowNetworkErrorMessage(content);
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_4) {
            if (this.LoadUserData(content, request_idx))
                this.RequestUserData(REQUEST.LOAD_USER_DATA_5);
            else
                ShowNetworkErrorMessage(content);
        }
        else if (request_idx == REQUEST.LOAD_USER_DATA_5) {
            // After stage 5 parses, the bar is set to full and the game is started.
            if (this.LoadUserData(content, request_idx)) {
                loading_vc.updateLoadingProgress(1.0f);
                g.game_mgr.StartGame();
            }
            else
                ShowNetworkErrorMessage(content);
        }
    }

    /// <summary>
    /// Continues the flow after OK on a message raised here; the base handling runs first. Message
    /// 10 starts the app update, 12 copies or links the social account, 13 registers it and 18 asks
    /// for a second confirmation.
    /// </summary>
    protected override void CloseMessage_Ok(int message_index) {
        base.CloseMessage_Ok(message_index);

        if (message_index == 10) {
            g.game_mgr.UpdateApp();
        }
        else if (message_index == 12) {
            // Without a stored 10-character user id, the social account is copied at once. With
            // one, double-confirm view 0 is shown first, because a successful copy replaces the
            // stored id.
            string user_id = PlayerPrefs.GetString("CHECK_USER_ID");
            if (user_id.Length != 10) {
                int index = 1;
                string req = string.Format("{0}` {1}` {2}` {3}",
                                            index, Global.SocialID, g.gl.UserID, g.gl.Passwd);
                this.request_idx = REQUEST.COPY_SOCIAL_ACCOUNT;
                RequestToServer("account/copy_social_account.php", req, true);
            }
            else {
                GameObject prefab = Resources.Load<GameObject>("SubView/Misc/DoubleConfirmMessageVC");
                GameObject clone = Instantiate(prefab);
                DoubleConfirmMessageVC double_confirm_message_vc = clone.GetComponent<DoubleConfirmMessageVC>();
                double_confirm_message_vc.UpdateView(0);
                double_confirm_message_vc.AddCofirmListener(OnConfirmFromDoubleConfirmMessage);
                double_confirm_message_vc.AddCancelListener(OnCancelFromDoubleConfirmMessage);
                // Set so that the dialog's listener callbacks know which action to run.
                this.double_confirm_type = 0;
            }
        }
        else if (message_index == 13) {
            int index = 1;
            // The third field is 0 here. The request sent after the double confirmation in
            // OnConfirmFromDoubleConfirmMessage uses 1.
            string req = string.Format("{0}` {1}` {2}` {3}` {4}",
                                        index, Global.SocialID, 0, g.gl.UserID, g.gl.Passwd);
            request_idx = REQUEST.REGISTER_SOCIAL;
            RequestToServer("account/register_social_1.php", req, true);
        }
        else if (message_index == 18) {
            // Message 18 opens view 2 of the double-confirm dialog, with the same listeners.
            GameObject prefab = Resources.Load<GameObject>("SubView/Misc/DoubleConfirmMessageVC");
            GameObject clone = Instantiate(prefab);
            DoubleConfirmMessageVC double_confirm_message_vc = clone.GetComponent<DoubleConfirmMessageVC>();
            double_confirm_message_vc.UpdateView(2);
            double_confirm_message_vc.AddCofirmListener(OnConfirmFromDoubleConfirmMessage);
            double_confirm_message_vc.AddCancelListener(OnCancelFromDoubleConfirmMessage);
            this.double_confirm_type = 2;
        }
    }

    /// <summary>
    /// On cancelling message 12: with no stored id, nickname registration opens with false; with
    /// one, confirm message 18 offers to register the social link instead. Cancelling 13 or 18
    /// stores SOCIAL_REJECTED = 1 and saves it, so later version checks skip the social-account
    /// check. It then refreshes TitleVC and reruns the credential check.
    /// </summary>
    protected override void CloseMessage_Cancel(int message_index) {
        base.CloseMessage_Cancel(message_index);

        if (message_index == 12) {
            string user_id = PlayerPrefs.GetString("CHECK_USER_ID");
            if (user_id.Length != 10) {
                CloseLoadingVC();
                GameObject go = GameObject.Find("TitleVC");
                go.SendMessage("LoadRegisterNicknameVC", false, SendMessageOptions.DontRequireReceiver);
            }
            else {
                string type = "GooglePlay";
                ShowMessageBox(MessageBoxCategory.CONFIRM, 18, type);
            }
        }
        else if ((message_index == 13) || (message_index == 18)) {
            PlayerPrefs.SetInt("SOCIAL_REJECTED", 1);
            PlayerPrefs.Save();
            GameObject go = GameObject.Find("TitleVC");
            if (go != null)
                go.SendMessage("UpdateView", SendMessageOptions.DontRequireReceiver);
            LoadLoadingVC();
            this.CheckLogin();
        }
    }
    /// <summary>
    /// Message 14, shown after a successful social registration, resumes the login by rerunning the
    /// credential check under a fresh overlay.
    /// </summary>
    protected override void ChangeViewByMessageClose(int message_index) {
        base.ChangeViewByMessageClose(message_index);
        if (message_index == 14) {
            LoadLoadingVC();
            this.CheckLogin();
        }
    }

    /// <summary>
    /// Runs the action behind the open double-confirm dialog. Type 0 copies the social account, and
    /// type 2 registers the social link with a third field of 1. Any other value does nothing.
    /// </summary>
    public void OnConfirmFromDoubleConfirmMessage() {
        if (this.double_confirm_type == 0) {
            int index = 1;
            string req = string.Format("{0}` {1}` {2}` {3}",
                                        index, Global.SocialID, g.gl.UserID, g.gl.Passwd);
            this.request_idx = REQUEST.COPY_SOCIAL_ACCOUNT;
            RequestToServer("account/copy_social_account.php", req, true);
        }
        else if (this.double_confirm_type == 2) {
            int index = 1;
            string req = string.Format("{0}` {1}` {2}` {3}` {4}",
                                        index, Global.SocialID, 1, g.gl.UserID, g.gl.Passwd);
            request_idx = REQUEST.REGISTER_SOCIAL;
            RequestToServer("account/register_social_1.php", req, true);
        }
    }
    /// <summary>
    /// Cancelling either dialog type skips the social step and goes on to the credential check.
    /// </summary>
    public void OnCancelFromDoubleConfirmMessage() {
        if ((this.double_confirm_type == 0) || (this.double_confirm_type == 2)) {
            LoadLoadingVC();
            this.CheckLogin();
        }
    }

    /// <summary>
    /// Starts the five-stage load at stage 1 directly, without the UPDATE_USER_DATA request. Stage
    /// 1 creates the overlay if needed.
    /// </summary>
    public void StartRequestLoadUserData() {
        this.RequestUserData(REQUEST.LOAD_USER_DATA_1);
    }

    /// <summary>
    /// Closes the overlay after the base class shows its message, so a failed connection does not
    /// leave the overlay on screen.
    /// </summary>
    protected override void ShowNotConnectedMessage(string error, bool change_view) {
        base.ShowNotConnectedMessage(error, change_view);
        CloseLoadingVC();
    }

    /// <summary>
    /// Closes the overlay after the base message. LoadUserData and the stage branches in
    /// ResponseFromServer both reach this on a failed stage.
    /// </summary>
    protected override void ShowNetworkErrorMessage(string error) {
        base.ShowNetworkErrorMessage(error);
        CloseLoadingVC();
    }

    /// <summary>
    /// Creates the overlay only when none exists, so repeated calls reuse it, and
    /// show_background_img applies only at creation.
    /// </summary>
    private void LoadLoadingVC(bool show_background_img = false) {
        if (loading_vc == null) {
            GameObject prefab = Resources.Load<GameObject>("Subview/Misc/LoadingVC");
            GameObject clone = Instantiate(prefab);
            loading_vc = clone.GetComponent<LoadingVC>();
            loading_vc.Init(show_background_img);
        }
    }

    /// <summary>
    /// Destroys the overlay's GameObject and clears the reference, so the next LoadLoadingVC builds
    /// a new overlay. When no overlay exists, the call does nothing.
    /// </summary>
    private void CloseLoadingVC() {
        if (loading_vc != null) {
            Destroy(loading_vc.gameObject);
            loading_vc = null;
        }
    }
}
