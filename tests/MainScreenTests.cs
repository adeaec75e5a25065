/*
 * Exercises the main game screen and the windows reached from it, through the fixture's fake
 * server. Each test logs in with StartAtMainScreen, acts on the views, and advances the engine
 * with Engine.Run or RunUntil. It then checks client state, the server world and the request log
 * together. The Game collection keeps these tests from running alongside the other tests that
 * share the same fixture.
 */
extern alias server;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using News = server::Server.News;

[Collection("Game")]
public class MainScreenTests
{
    readonly GameFixture game;

    public MainScreenTests(GameFixture game)
    {
        this.game = game;
        // Each test starts from the seeded world, so changes made by one test don't carry into the
        // next.
        game.ResetWorld();
    }

    [Fact]
    public void GameTime()
    {
        game.StartAtMainScreen();
        GameTimer timer = game.Find<GameTimer>();
        var player = game.Server.World.Player;
        // Raised so the later monthly booking can be seen: the client's cash matches only once the
        // report has been fetched.
        player.Cash += 1000000;
        // Dated the first day of the coming month, so it reaches the client with the month change
        // below and adds one to its news list.
        game.Server.World.News.Add(new News { Msg = 5, Arg0 = 3, Date = 20250401 });
        // Pressing play from the paused start gives the normal speed.
        timer.OnPlayPause();
        Assert.Equal((int)Global.TIME_SPEED.NORMAL_SPEED, GameTimer.GetGameSpeed());
        timer.OnChangeGameSpeed(1);
        timer.OnChangeGameSpeed(1);
        timer.OnChangeGameSpeed(1);
        Assert.Equal(4, GameTimer.GetGameSpeed());
        // Three steps up end at 4 and one step down gives 2, so a step does not change the speed
        // by one.
        timer.OnChangeGameSpeed(-1);
        Assert.Equal(2, GameTimer.GetGameSpeed());
        // From the seeded 03/15/2025, four seconds at speed 2 carry the clock into the next day.
        Engine.Run(4);
        Assert.Equal("03/16/2025", g.money_vc.textDate.text);

        timer.OnPlayPause();
        Engine.Run(1);
        Assert.Equal(0, GameTimer.GetGameSpeed());
        // Pausing reports the play time to the server, with the current clock as the first
        // argument, and the server stores that value.
        Assert.Contains(game.Requests, r => r.StartsWith("company/update_play_time.php` " + g.gl.CurrentTime + "` "));
        Assert.Equal(g.gl.CurrentTime, player.CurrentTime);
        // Pressing play again resumes at the speed held before the pause, not at normal.
        timer.OnPlayPause();
        Assert.Equal(2, GameTimer.GetGameSpeed());

        // The last hour of March: the next tick starts April and its monthly report.
        g.gl.CurrentTime = 2025033199;
        int news = g.gl.News.Count;
        // Fails with the message if the client's cash never matches the server's within 5 seconds.
        Assert.True(game.RunUntil(() => g.gl.User.company_cash == player.Cash, 5), "the monthly report was not booked");
        // The month change sends the company update with 2025040100, the first day of the new
        // month at 00.
        Assert.Contains(game.Requests, r => r.StartsWith("company/update_company_data_2.php") && r.Contains("` 2025040100` "));
        Assert.Equal("04/01/2025", g.money_vc.textDate.text);
        // After the booking, the client's value history, port fuel price and news follow the
        // server.
        Assert.Equal(player.Value, g.gl.User.value_history[1]);
        Assert.Equal(game.Server.World.Ports[0].FuelPrice, g.gl.PortInfo[0].fuel_price[0]);
        Assert.Equal(news + 1, g.gl.News.Count);
        Assert.Equal(20250401, g.gl.News.Last().date);
    }

    [Fact]
    public void TheMap()
    {
        game.StartAtMainScreen();
        GameMainVC main = g.game_main_vc;
        // The index found here also names the ship's object under trShipParent, which the tap
        // below relies on.
        int sailing = Enumerable.Range(0, g.gl.User.ship_num).First(i => g.gl.UserShip[i].IsOnRoute() && g.gl.UserShip[i].model != 21);

        // A tap on its row follows the ship (zooming in); a finger tap on the ship opens its voyage, one on a port dot its info.
        g.gm_mgr.SelectShipOnShipList(sailing);
        // Selecting the ship from the list does not by itself open the voyage panel.
        Assert.False(main.ship_simple.gameObject.activeSelf);
        Input.TapObject(GameObject.Find("GameMainManager/trShipParent/" + sailing + "/ShipClone(Clone)").GetComponent<Collider>());
        Engine.Run(0.2f);
        Assert.True(main.ship_simple.gameObject.activeSelf);
        // The panel shows both ports of the ship's route, port[0] and port[1].
        Assert.Equal(g.gl.PortInfo[g.gl.UserShip[sailing].port[0]].name, main.ship_simple.textPortName[0].text);
        Assert.Equal(g.gl.PortInfo[g.gl.UserShip[sailing].port[1]].name, main.ship_simple.textPortName[1].text);
        main.OnHideShipSimple();
        Assert.False(main.ship_simple.gameObject.activeSelf);

        // Takes the first of the 90 ports that has a first export item and whose pier level,
        // indexed by that item divided by 30, is above zero.
        int port = Enumerable.Range(0, 90).First(p => g.gl.PortInfo[p].export_items[0] > 0 && g.gl.PortInfo[p].pier_level[g.gl.PortInfo[p].export_items[0] / 30] > 0);
        Input.TapObject(GameObject.Find("GameMainManager/worldMaps[1]/" + port).GetComponent<Collider>());
        Engine.Run(0.2f);
        Assert.True(main.port_simple_info.gameObject.activeSelf);
        // Tapping a port clears the ship selection to -1.
        Assert.Equal(-1, g.gl.SelectedShipIdx);
        Assert.Equal(g.gl.PortInfo[port].name, main.port_simple_info.textPortName.text);
        Assert.Equal(string.Format("${0} /ton", Currency.currency(g.gl.PortInfo[port].fuel_price[0])), main.port_simple_info.textFuelPrice.text);
        Assert.Same(g.gl.GetNationalFlagSprite(g.gl.PortInfo[port].country_idx), main.port_simple_info.imageNationalFlag.sprite);
        Assert.Contains(main.port_simple_info.rectTrExportItemsBg, r => r.gameObject.activeSelf);

        // After zooming out, the manager's size grows and the main camera follows it.
        float size = main.camera_mgr.OrthographicSize;
        main.OnZoomOut();
        Engine.Run(1);
        Assert.True(main.camera_mgr.OrthographicSize > size);
        Assert.Equal(main.camera_mgr.OrthographicSize, Camera.main.orthographicSize);
    }

    [Fact]
    public void FleetAndBranchLists()
    {
        game.StartAtMainScreen();
        ShipList list = g.game_main_vc.ship_list;
        list.ShowList(true);
        Engine.Run(0.5f);
        // After half a second the list has slid fully in, to x 0.
        Assert.Equal(0f, list.GetComponent<RectTransform>().anchoredPosition.x);

        ShipListUnit[] Rows()
        {
            // Rows are read top to bottom by descending anchored y, and inactive rows are skipped.
            return Engine.Objects.Select(o => o.GetComponent<ShipListUnit>()).Where(u => u != null && u.gameObject.activeInHierarchy)
                .OrderByDescending(u => u.GetComponent<RectTransform>().anchoredPosition.y).ToArray();
        }
        // Every sort key from 0 to 5 is saved to PlayerPrefs as soon as it is chosen.
        for (int key = 0; key < 6; key++)
        {
            list.OnChangeSortBy(key);
            Assert.Equal(key, PlayerPrefs.GetInt("SAVED_SHIP_LIST_SORT_BY", -1));
        }
        list.OnChangeSortBy(1);
        int Ship(ShipListUnit u)
        {
            // A row carries only the ship's name, so the index is found by name, and Single fails
            // if two ships share a name.
            return Enumerable.Range(0, g.gl.User.ship_num).Single(i => g.gl.UserShip[i].name == u.textShipName.text);
        }
        int[] dwt = Rows().Select(u => g.gl.UserShip[Ship(u)].dwt).ToArray();
        // Key 1 sorts by deadweight, largest first.
        Assert.Equal(dwt.OrderByDescending(d => d), dwt);
        // Toggling the order saves 1 and reverses the rows.
        list.OnChangeSortOrder();
        Assert.Equal(1, PlayerPrefs.GetInt("SAVED_SHIP_LIST_SORT_ORDER", -1));
        Assert.Equal(dwt.Reverse(), Rows().Select(u => g.gl.UserShip[Ship(u)].dwt));

        ShipListUnit row = Rows().First(u => g.gl.UserShip[Ship(u)].status >= 0);
        row.OnSelectUnit();
        Assert.Equal(Ship(row), g.gl.SelectedShipIdx);

        BranchListUnit[] branches = Engine.Objects.Select(o => o.GetComponent<BranchListUnit>()).Where(u => u != null && u.gameObject.activeInHierarchy).ToArray();
        // Branch names are compared after sorting, because only which branches the player owns is
        // checked, not their order.
        var expected = game.Server.World.Branches.Where(b => b.UserIdx == game.Server.World.Player.UserIdx).Select(b => g.gl.PortInfo[b.Port].name).OrderBy(n => n);
        Assert.Equal(expected, branches.Select(b => b.textPortName.text).OrderBy(n => n));
    }

    [Fact]
    public void MainButtonsOpenTheirWindows()
    {
        game.StartAtMainScreen();
        GameMainVC main = g.game_main_vc;
        // Time is started so that the checks below can tell which windows pause it.
        game.Find<GameTimer>().OnPlayPause();

        game.Open<LongTermContractListVC>(() => main.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.LONG_CONTRACT_LIST));
        game.Open<ReportVC>(() => main.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.REPORT));
        game.Open<NewsVC>(() => main.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.NEWS));
        game.Open<BiddingListVC>(() => main.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.LIVE_MARKET));
        game.Open<UsedShipBiddingListVC>(() => main.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.USED_SHIP_MARKET));
        // None of these five windows stopped time.
        Assert.Equal((int)Global.TIME_SPEED.NORMAL_SPEED, GameTimer.GetGameSpeed());

        // Windows registered as subviews pause time until they close.
        AllianceVC alliance = game.Open<AllianceVC>(() => main.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.ALLIANCE));
        Assert.Equal(0, GameTimer.GetGameSpeed());
        alliance.OnClose();
        Engine.Run(0.5f);
        Assert.Equal((int)Global.TIME_SPEED.NORMAL_SPEED, GameTimer.GetGameSpeed());

        RankVC rank = game.Open<RankVC>(() => main.OnTouchUpperButton((int)Global.MAINUPPERBUTTON.RANK));
        // The ranking window pauses time as well.
        Assert.Equal(0, GameTimer.GetGameSpeed());
        rank.OnClose();
        game.Open<AlarmVC>(() => main.OnTouchUpperButton((int)Global.MAINUPPERBUTTON.ANNOUNCE_AND_ALARM)).OnClose();
        game.Open<MailVC>(() => main.OnTouchUpperButton((int)Global.MAINUPPERBUTTON.MAIL));
        game.Open<OptionVC>(() => main.OnTouchSettingButton(1));
        game.Open<UserProfileVC>(() => main.OnTouchSettingButton(2));
        game.Open<InAppVC>(() => main.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.STORE));
    }

    [Fact]
    public void MainButtonsLicenceGateAndFastForwardWarning()
    {
        game.StartAtMainScreen();
        GameMainVC main = g.game_main_vc;
        // At licence level 1, the contract list, live market and alliance buttons show the
        // lack-of-licence box instead of their windows.
        g.gl.User.license = 1;
        foreach (var button in new[] { Global.MAINBOTTOMBUTTON.LONG_CONTRACT_LIST, Global.MAINBOTTOMBUTTON.LIVE_MARKET, Global.MAINBOTTOMBUTTON.ALLIANCE })
        {
            MessageVC box = game.Open<MessageVC>(() => main.OnTouchBottomButton((int)button));
            Assert.Equal(game.Message((int)Global.MESSAGE.LACK_LICENSE_LEVEL), box.textMessage.text);
            box.OnClose();
            // Half a second lets the box close before the next button is pressed.
            Engine.Run(0.5f);
        }
        Assert.Null(game.Find<LongTermContractListVC>());
        Assert.Null(game.Find<BiddingListVC>());
        Assert.Null(game.Find<AllianceListVC>());

        GameTimer timer = game.Find<GameTimer>();
        timer.OnPlayPause();
        // One step above normal speed makes the buy-ship button warn first.
        timer.OnChangeGameSpeed(1);
        game.MarkRequests();
        MessageVC warning = game.Open<MessageVC>(() => main.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.BUY_SHIP));
        Assert.Equal(game.Message((int)Global.MESSAGE.WARNING_WHILE_FAST_FORWARDING), warning.textMessage.text);
        // Nothing is fetched from the shipyard until the warning is confirmed.
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("port/get_shipyard_data.php"));
        warning.buttonOk.onClick.Invoke();
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "BuyShip", 10), "the shipyard did not open");
        // Entering the shipyard leaves time paused.
        Assert.Equal(0, GameTimer.GetGameSpeed());
    }

    [Fact]
    public void Hud()
    {
        game.StartAtMainScreen();
        var player = game.Server.World.Player;
        Assert.Equal(player.CompanyName, g.money_vc.textCompanyName.text);
        // Large sums are formatted with currencyL, and credit is formatted with currency.
        Assert.Equal(Currency.currencyL(player.Cash), g.money_vc.textCompanyCash.text);
        Assert.Equal(Currency.currencyL(player.Value), g.money_vc.textCompanyValue.text);
        Assert.Equal(Currency.currency(player.Credit), g.money_vc.textCredit.text);
        Assert.Equal("03/15/2025", g.money_vc.textDate.text);

        UserCreditVC credit = game.Open<UserCreditVC>(() => g.money_vc.OnLoadUserCreditVC());
        // Purchased credit is the total less the reward part: Credit - RewardCredit.
        Assert.Equal(Currency.currency(player.Credit - player.RewardCredit), credit.textPurchasedCreditValue.text);
        Assert.Equal(Currency.currency(player.RewardCredit), credit.textFreeCreditValue.text);
    }

    [Fact]
    public void AlarmsAndNotices()
    {
        game.StartAtMainScreen();
        int alarms = g.gl.Alarm.Count;
        AlarmVC view = game.Open<AlarmVC>(() => g.game_main_vc.OnTouchUpperButton((int)Global.MAINUPPERBUTTON.ANNOUNCE_AND_ALARM));
        // The seeded notice is newer than this device has seen: the notice tab opens.
        Assert.True(view.frameNotice.activeSelf);
        // Opening the notice tab stores the newest notice's date on the device.
        Assert.Equal(g.gl.Notice[0].date.ToString(), PlayerPrefs.GetString("NOTICE_DATE", ""));
        Assert.Equal(game.Server.World.Notices[0].Title, game.Find<NoticeListUnit>().textMessageTitle.text);

        // Tab 0 is the alarm tab.
        view.OnTab(0);
        Assert.True(view.frameAlarm.activeSelf);
        Assert.False(view.frameNotice.activeSelf);
        // The rows run newest first, as the list is sorted.
        AlarmListUnit row = Engine.Objects.Select(o => o.GetComponent<AlarmListUnit>()).Where(u => u != null && u.gameObject.activeInHierarchy)
            .OrderByDescending(u => u.GetComponent<RectTransform>().anchoredPosition.y).First();
        // The first alarm in the client's list belongs to the top row.
        long idx = g.gl.Alarm[0].idx;
        game.MarkRequests();
        row.OnDeleteUnit();
        Assert.True(game.RunUntil(() => game.Server.World.Alarms.All(a => a.Idx != idx), 5), "the server kept the alarm");
        // The delete request carries the alarm's idx as an argument, and the client drops that
        // alarm from its list.
        Assert.Contains(game.Requests, r => r.StartsWith("info/delete_alarm_1.php` ") && r.Contains("` " + idx + "` "));
        Assert.Equal(alarms - 1, g.gl.Alarm.Count);

        view.OnClose();
        Engine.Run(0.5f);
        view = game.Open<AlarmVC>(() => g.game_main_vc.OnTouchUpperButton((int)Global.MAINUPPERBUTTON.ANNOUNCE_AND_ALARM));
        // The notice has now been seen, so the window reopens on the alarm tab.
        Assert.True(view.frameAlarm.activeSelf);
    }

    [Fact]
    public void News()
    {
        game.StartAtMainScreen();
        // The ticker has slid the seeded news in.
        NewsAlarmVC ticker = game.Find<NewsAlarmVC>();
        Assert.Contains(ticker._NewsAlarmUnits, u => u.gameObject.activeSelf && u.textMsg.text.Length > 0);

        NewsVC view = game.Open<NewsVC>(() => g.game_main_vc.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.NEWS));
        // The list shows news dated up to today and no more than five years back: at 2025031500,
        // that means up to 20250315 and from the year 2020.
        int shown = g.gl.News.Count(n => n.date <= g.gl.CurrentTime / 100 && n.date / 10000 >= g.gl.CurrentTime / 1000000 - 5);
        Assert.True(shown > 0);
        Assert.Equal(shown, Engine.Objects.Count(o => o.activeInHierarchy && o.GetComponent<NewsListUnit>() != null));
        // Opening the list records today's date and clears the new-news flag.
        Assert.Equal((g.gl.CurrentTime / 100).ToString(), PlayerPrefs.GetString("CHECK_NEWS_DATE", ""));
        Assert.False(g.gl.IsNewNews);

        // From 2030 a port's opening is listed on its own date, as the list orders it.
        game.Server.World.Player.CurrentTime = 2031061500;
        game.Server.World.News.Add(new News { Msg = 1, Arg0 = 3, Date = 20310601 });
        // Logging in again loads the moved clock and the added news.
        game.StartAtMainScreen();
        game.Open<NewsVC>(() => g.game_main_vc.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.NEWS));
        Assert.Contains(Engine.Objects, o => o.activeInHierarchy && o.GetComponent<NewsListUnit>() != null && o.GetComponent<NewsListUnit>().textDate.text == "2031.06.01");
    }

    [Fact]
    public void MailAlarmAndVersionPolling()
    {
        var world = game.Server.World;
        game.StartAtMainScreen();
        world.Player.NewMail = true;
        // The new mail and the new alarm appear on the server after login, so only the periodic
        // check can bring them in.
        world.Alarms.Add(new server::Server.Alarm { Idx = 6900, Msg = 9, Arg0 = 35, Date = 2025031500 });
        try
        {
            // The mail check comes within 125 seconds of engine time, and its reply sets the mail
            // flag and brings in the added alarm.
            Assert.True(game.RunUntil(() => game.Requests.Any(r => r.StartsWith("message/check_message_1.php")), 125), "no mail check in 120 s");
            Engine.Run(1);
            Assert.True(g.gl.IsNewMail);
            Assert.True(g.game_main_vc.objNewMail.activeSelf);
            Assert.Contains(g.gl.Alarm, a => a.idx == 6900);

            game.MarkRequests();
            // Regaining focus asks the server for its time.
            Engine.SendApplicationFocus(true);
            Engine.Run(1);
            Assert.Contains(game.Requests, r => r.StartsWith("info/get_server_time.php"));

            // A newer version from the server makes the mail check log out to Title with message
            // 10, formatted with that version.
            game.Server.VersionOverride = "1.8.3";
            g.game_mgr.CheckNewMail();
            Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Title" && game.Find<MessageVC>() != null, 10), "no logout on a newer version");
            Assert.Equal(string.Format(game.Message(10), "1.8.3"), game.Find<MessageVC>().textMessage.text);

            // "0.0.0": the server is under maintenance.
            game.Server.VersionOverride = null;
            game.StartAtMainScreen();
            game.Server.VersionOverride = "0.0.0";
            g.game_mgr.CheckNewMail();
            Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Title" && game.Find<MessageVC>() != null, 10), "no logout on maintenance");
            Assert.Equal(game.Message(11), game.Find<MessageVC>().textMessage.text);
        }
        finally
        {
            // Cleared even when an assertion fails, because the server belongs to the fixture that
            // other tests share.
            game.Server.VersionOverride = null;
        }
    }

    [Fact]
    public void ShipNotices()
    {
        game.StartAtMainScreen();
        GameTimer timer = game.Find<GameTimer>();
        timer.OnPlayPause();
        // Waits up to 60 seconds for a seeded ship to arrive, and the arrival notice pauses time.
        Assert.True(game.RunUntil(() => g.ship_action_list_vc.IsActionExist(), 60), "no ship arrived");
        ShipActionListUnit unit = game.Find<ShipActionListUnit>();
        Assert.Equal(ShipActionListUnit.ShipActionType.NavigationDone, unit.ActionType);
        Assert.Equal(0, GameTimer.GetGameSpeed());

        // Closing the notice lets time run on (the seeded device plays time on its own).
        g.ship_action_list_vc.OnCloseUnit();
        Engine.Run(0.5f);
        Assert.False(g.ship_action_list_vc.IsActionExist());
        Assert.Equal((int)Global.TIME_SPEED.NORMAL_SPEED, GameTimer.GetGameSpeed());

        Assert.True(game.RunUntil(() => g.ship_action_list_vc.IsActionExist(), 60), "no second ship arrived");
        // ShipIdx is mapped through UserShipArrayIndex to the ship's position in UserShip.
        int ship = g.gl.UserShipArrayIndex[game.Find<ShipActionListUnit>().ShipIdx];
        game.MarkRequests();
        // Confirming opens the Port scene for port[1] of that ship and requests that port's data.
        g.ship_action_list_vc.OnCofirmUnit();
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Port", 10), "the port did not open");
        Assert.Equal(g.gl.UserShip[ship].port[1], g.gl.SelectedPortIdx);
        Assert.Contains(game.Requests, r => r.StartsWith("port/get_port_data_3.php` " + g.gl.UserShip[ship].port[1] + "` "));
    }

    [Fact]
    public void HelpAndTips()
    {
        game.StartAtMainScreen();
        // help_msg_1 is formatted with 100 as its only argument.
        g.gl.HelpIdx = 1;
        HelpVC help = game.Open<HelpVC>(() => g.game_mgr.LoadHelpVC());
        Assert.Equal(string.Format(g.sub_lang.getString("help_msg_1"), 100), help.textMessage[0].text);
        help.OnClose();

        g.gl.GameTipIdx = 10;
        // The tip prefab is created straight from Resources and reads GameTipIdx for its text.
        GameTipVC tip = game.Open<GameTipVC>(() => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Subview/Misc/GameTipVC")));
        Assert.Equal(g.sub_lang.getString("game_tip_10"), tip.textMessage.text);
        tip.toggleGameTipShow.isOn = true;
        // Ticking the toggle stores 1 under GAME_TIP_10, keyed by the tip index.
        tip.OnToggle();
        Assert.Equal(1, PlayerPrefs.GetInt("GAME_TIP_10", 0));
    }

    [Fact]
    public void Leaving()
    {
        game.StartAtMainScreen();
        // Moved forward so the play-time request can be matched on a fresh value.
        g.gl.CurrentTime += 5;
        // Setting button 3 asks for confirmation before going back to the first scene.
        MessageVC box = game.Open<MessageVC>(() => g.game_main_vc.OnTouchSettingButton(3));
        Assert.Equal(game.Message((int)Global.MESSAGE.MOVE_TO_FIRST_SCENE), box.textMessage.text);
        game.MarkRequests();
        box.buttonOk.onClick.Invoke();
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Title", 10), "did not leave to Title");
        // Leaving reports play time with the current clock as the first argument.
        Assert.Contains(game.Requests, r => r.StartsWith("company/update_play_time.php` " + g.gl.CurrentTime + "` "));

        // Touch to start logs in again from Title.
        game.Find<TitleVC>().OnTouchStart();
        // The new login may take up to 30 seconds, and the HUD must exist before the test goes on.
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.money_vc != null, 30), "did not log in again");
        Engine.Run(1);
        g.gl.CurrentTime += 5;
        // Escape opens the quit window rather than leaving at once.
        Input.PressKey(KeyCode.Escape);
        Engine.Run(0.5f);
        QuitVC quit = game.Find<QuitVC>();
        Assert.NotNull(quit);
        game.MarkRequests();
        quit.OnQuit();
        // Quitting sets the engine's quit request and also reports play time.
        Assert.True(game.RunUntil(() => Engine.QuitRequested, 10), "the game did not quit");
        Assert.Contains(game.Requests, r => r.StartsWith("company/update_play_time.php"));
    }
}
