/*
 * Drives ships at sea against the in-process server, one scenario per test. Each test edits the
 * server's seeded world (ship status, cargo, events, news), starts the client at its main screen,
 * switches the game clock with Play and steps the engine until a condition holds. It then checks
 * the client's ship copies, the open views and the server world against each other. The requests
 * made since the game started or MarkRequests was last called show which server calls the client
 * made. Ship finds a ship by server idx through UserShipArrayIndex, so it works only for ships the
 * client still holds.
 */
extern alias server;
using System.Linq;
using UnityEngine;
using Xunit;
using News = server::Server.News;
using ServerShip = server::Server.Ship;
using ShortContract = server::Server.ShortContract;
using World = server::Server.World;

/// <summary>
/// Shares the one GameFixture with every class in the Game collection; xUnit runs such tests one
/// after another, which the static engine, input and game state need.
/// </summary>
[Collection("Game")]
public class ShipsAtSeaTests
{
    readonly GameFixture game;
    readonly World world;

    public ShipsAtSeaTests(GameFixture game)
    {
        this.game = game;
        // xUnit builds a new instance for each test, so every test starts from a world loaded
        // afresh from the seed files and edits it before StartAtMainScreen.
        world = game.ResetWorld();
    }

    // The seeded player's ship with that server idx: 1 Sea Pioneer, 2 Blue Horizon (at sea, Shanghai to Singapore),
    // 4 Pacific Bridge (at sea), 5 Deep Explorer (drill ship).
    ServerShip WorldShip(int idx)
    {
        return world.FindShip(world.Player.UserIdx, idx);
    }

    // Blue Horizon made a liner between Busan (0) and Shanghai (2), anchored at Busan.
    ServerShip SeedLinerAtBusan()
    {
        ServerShip s = WorldShip(2);
        s.RegularOperation = 1;
        s.Status = (int)Global.SHIP_STATUS.ANCHOR;
        s.Loads = 0;
        // The Port slots as the route test reads them: 0 is the port the ship lies at or left, 1
        // the port it heads for, and 2 to 5 the route, with -1 for unused slots; here it lies at
        // Busan with Busan next.
        s.Port = new int[] { 0, 0, 0, 2, -1, -1 };
        // Int values carry five decimals: 10000000 reads as 100, a new and fully maintained ship
        // (MaintenanceEnds uses 4000000 for a lifetime of 40 and expects 9000000 for a maintenance
        // of 90).
        s.IntLifetime = 10000000;
        s.IntMaintenance = 10000000;
        return s;
    }

    // The client's copy of the ship with that server idx.
    Global.user_ship Ship(int idx)
    {
        // UserShipArrayIndex maps the server idx to a slot in UserShip; a sold ship loses its key,
        // so Ship must not be called for it.
        return g.gl.UserShip[g.gl.UserShipArrayIndex[idx]];
    }

    // The play/pause button: the timer does not start by itself while tramps lie at anchor.
    void Play()
    {
        // The tests use this as a switch: one call starts the clock and the next stops it, so each
        // test keeps track of how often it has pressed.
        game.Find<GameTimer>().OnPlayPause();
    }

    string Sub(string key)
    {
        return g.sub_lang.getString(key);
    }

    [Fact]
    public void ShipDetail()
    {
        // A liner anchored at Busan sails off by itself once the clock runs; RunUntil steps 1/30 s
        // frames, so 10 seconds allows at most 300 steps.
        SeedLinerAtBusan();
        game.StartAtMainScreen();
        Play();
        Assert.True(game.RunUntil(() => Ship(2).status == (int)Global.SHIP_STATUS.NAVIGATING, 10), "the liner did not leave Busan");
        // Stopping the clock holds the arrival time still while the panel and the rename are
        // checked.
        Play();
        // SelectedShipIdx takes the slot in UserShip, not the server idx.
        g.gl.SelectedShipIdx = g.gl.UserShipArrayIndex[2];
        game.Find<GameMainVC>().OnLoadShipDetail1VC();
        Engine.Run(0.5f);
        ShipDetail1VC detail = game.Find<ShipDetail1VC>();

        Assert.Equal("Blue Horizon", detail.textName.text);
        Assert.Equal(Sub("regular_operation"), detail.textOperationType.text);
        // The second route name is Shanghai, PortInfo index 2, which is the route's second port.
        Assert.Equal(g.gl.PortInfo[2].name, detail.textRegularPortName[1].text);
        Assert.Equal(Sub("item_35"), detail.contract_item_pointers[0].textContractItem.text);
        Assert.True(detail.contract_item_pointers[0].gameObject.activeSelf);

        // Renamed at sea, the liner keeps its voyage.
        long arrival = Ship(2).arrival_time;
        detail.OnChangeShipName();
        game.Rename("Blue Star");
        Assert.Equal((int)Global.SHIP_STATUS.NAVIGATING, Ship(2).status);
        Assert.Equal(arrival, Ship(2).arrival_time);

        // Marked here so that the count of update_next_port_stop requests below covers only the
        // two stop buttons.
        game.MarkRequests();
        detail.OnStopNextPort();
        Engine.Run(0.5f);
        // Stop at next port stores the current game time, on the client and, through the request,
        // on the server.
        Assert.Equal(g.gl.CurrentTime, Ship(2).next_port_stop_time);
        Assert.True(detail.imageStopNextPortCheck.gameObject.activeSelf);
        Assert.Equal(g.gl.CurrentTime, WorldShip(2).NextPortStopTime);
        // Stop at every port clears the next-port time to 0, so the two settings never hold
        // together.
        detail.OnStopEveryPort();
        Engine.Run(0.5f);
        Assert.Equal(1, Ship(2).every_port_stop);
        Assert.Equal(0, Ship(2).next_port_stop_time);
        Assert.Equal(1, WorldShip(2).EveryPortStop);
        Assert.Equal(2, game.Requests.Count(r => r.StartsWith("ship/update_next_port_stop.php")));

        // Slider 5 asks for 1.3 times the regular speed, and client and server then agree on the
        // new arrival time; the label shows one decimal, so a regular speed of 20 would read 26.0
        // kn.
        detail.sliderSpeed.value = 5;
        detail.OnChangeSpeed();
        detail.OnUpdateSliderSpeed();
        Engine.Run(0.5f);
        Assert.Contains(game.Requests, r => r.StartsWith("ship/change_speed_1.php"));
        Assert.Equal(5, Ship(2).speed);
        Assert.Equal(WorldShip(2).ArrivalTime, Ship(2).arrival_time);
        Assert.Equal(string.Format("{0:0.0} kn", Ship(2).regular_speed * 1.3f), detail.textSpeed.text);

        detail.OnShowShipStatistics();
        Engine.Run(0.5f);
        Assert.NotNull(game.Find<ShipStatistics>());

        // Refused (the ship gone from the server, as a new game on another device leaves it), the clock plays on.
        Play();
        // With the ship gone, the server refuses the change with an answer ending in [no_ship];
        // the client shows it and keeps speed 5.
        world.Ships.Remove(WorldShip(2));
        detail.sliderSpeed.value = 3;
        detail.OnUpdateSliderSpeed();
        Engine.Run(0.5f);
        Assert.EndsWith("[no_ship]", game.ShownMessage());
        Assert.Equal(5, Ship(2).speed);
        Assert.Equal((int)Global.TIME_SPEED.NORMAL_SPEED, GameTimer.GetGameSpeed());
    }

    [Fact]
    public void ShipDetail_SpeedChangeAtSeaIsRefusedWhenTheFuelIsShort()
    {
        // A short tank is set on the server before the start loads it. The speed change is refused
        // before any request is sent: message 107 appears, the slider goes back to 3 and the speed
        // stays 3.
        WorldShip(2).IntFuelLevel = 100000;
        game.StartAtMainScreen();
        g.gl.SelectedShipIdx = g.gl.UserShipArrayIndex[2];
        game.Find<GameMainVC>().OnLoadShipDetail1VC();
        Engine.Run(0.5f);
        ShipDetail1VC detail = game.Find<ShipDetail1VC>();

        game.MarkRequests();
        detail.sliderSpeed.value = 5;
        detail.OnUpdateSliderSpeed();
        Engine.Run(0.5f);

        Assert.Equal(game.Message(107), game.Find<MessageVC>().textMessage.text);
        Assert.Equal(3, detail.sliderSpeed.value);
        Assert.Equal(3, Ship(2).speed);
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("ship/change_speed_1.php"));
    }

    [Fact]
    public void DrillShipPanel()
    {
        game.StartAtMainScreen();
        long cash = g.gl.User.company_cash;
        // SelectShipUnit takes the UserShip slot; the panel may need a few frames, hence the wait.
        game.Find<ShipList>().SelectShipUnit(g.gl.UserShipArrayIndex[5]);
        Assert.True(game.RunUntil(() => game.Find<DrillShipVC>() != null, 5), "the drill ship panel did not open");
        Engine.Run(0.5f);
        DrillShipVC panel = game.Find<DrillShipVC>();
        Assert.Equal("Deep Explorer", panel.textName.text);
        // The sell price of 160000000 is formatted by Currency.currencyS; the same figure shows on
        // the confirm box and is added to cash after the sale.
        Assert.Equal(Currency.currencyS(160000000), panel.textSellPrice.text);
        Assert.Equal("100.0", panel.textLifetime.text);

        panel.OnShowShipStatistics();
        Assert.NotNull(game.Find<ShipStatistics>());
        // Deactivated so it no longer counts as open; Find looks only at active objects.
        game.Find<ShipStatistics>().gameObject.SetActive(false);

        panel.OnChangeShipName();
        game.Rename("Deep Finder");
        Assert.Equal("Deep Finder", panel.textName.text);

        panel.OnSellShip();
        Engine.Run(0.5f);
        SellShipConfirmVC confirm = game.Find<SellShipConfirmVC>();
        Assert.Equal(Currency.currencyS(160000000), confirm.textSellPrice.text);
        game.MarkRequests();
        confirm.OnYes();
        Engine.Run(0.5f);

        Assert.Contains(game.Requests, r => r.StartsWith("ship/sell_ship.php"));
        Assert.Null(game.Find<DrillShipVC>());
        Assert.Null(game.Find<SellShipConfirmVC>());
        // Cash rises by the full sell price and equals the server's; the ship leaves the client's
        // count, its index map and the server world.
        Assert.Equal(cash + 160000000, g.gl.User.company_cash);
        Assert.Equal(world.Player.Cash, g.gl.User.company_cash);
        Assert.Equal(5, g.gl.User.ship_num);
        Assert.False(g.gl.UserShipArrayIndex.ContainsKey(5));
        Assert.Null(WorldShip(5));
    }

    [Fact]
    public void TrampVoyageEnds()
    {
        // Blue Horizon's 32,000 t: cargo for Singapore, where it arrives, and for Rotterdam.
        ServerShip s = WorldShip(2);
        s.ArrivalTime = 2025031510;
        // Pacific Bridge's arrival is set later than Blue Horizon's, so Blue Horizon's is the
        // arrival the test waits for.
        WorldShip(4).ArrivalTime = 2025041050;
        // Contract 3101 goes to port 17 (Singapore) and 3102 to 38 (Rotterdam): 20000 t plus 12000
        // t make the 32000 t load. Only 3101's trust 3, experience 40 and fare 600000 are earned
        // at Singapore.
        s.Cargo.Add(new ShortContract { Port = 2, Idx = 3101, Item = 5, Weight = 20000, Fare = 600000, To = 17, Trust = 3, Exp = 40 });
        s.Cargo.Add(new ShortContract { Port = 2, Idx = 3102, Item = 7, Weight = 12000, Fare = 400000, To = 38, Trust = 2, Exp = 30 });
        s.Loads = 32000;
        long cash = world.Player.Cash;
        int trust = world.Player.Trust;
        int experience = world.Player.Experience;
        game.StartAtMainScreen();
        Play();
        Assert.True(game.RunUntil(() => Ship(2).status == (int)Global.SHIP_STATUS.DONE_NAVIGATE, 10), "Blue Horizon did not arrive");
        Engine.Run(0.5f);

        Assert.Contains(game.Requests, r => r.StartsWith("ship/navigate_done_2.php"));
        Assert.Equal("Blue Horizon has arrived at Singapore.", game.Find<ShipActionListUnit>().textMessage.text);

        // The Singapore cargo is unloaded: its fare comes with the next monthly report.
        Assert.Equal(3102, s.Cargo.Single().Idx);
        // 32000 t less the 20000 t unloaded leaves 12000 t, while trust and experience rise on the
        // server at once.
        Assert.Equal(12000, s.Loads);
        Assert.Equal(trust + 3, world.Player.Trust);
        Assert.Equal(experience + 40, world.Player.Experience);
        Assert.Equal(1, Ship(2).contract_num);
        Assert.Equal(3102, Ship(2).contract_id[0]);
        Assert.Equal(12000, Ship(2).loads);

        // A new login right after the arrival keeps the date.
        long date = g.gl.CurrentTime;
        // The same device keeps the saved data, so the game time read before the restart comes
        // back unchanged.
        game.StartAtMainScreen(same_device: true);
        Assert.Equal(date, g.gl.CurrentTime);
        // The clock is set ahead before play resumes; the wait passes only when cash rises by
        // exactly 3101's fare of 600000.
        g.gl.CurrentTime = 2025033199;
        Play();
        Assert.True(game.RunUntil(() => g.gl.User.company_cash == cash + 600000, 5), "the fare was not booked");
    }

    [Fact]
    public void TrampVoyageEnds_PortStrikeDelaysTheArrival()
    {
        WorldShip(2).ArrivalTime = 2025031510;
        WorldShip(2).Loads = 32000;
        // Strike news (Msg 13) for port 17, Singapore, Blue Horizon's destination. Arg3 150 moves
        // the arrival from 2025031510 to 2025031660, and Arg2 5 sets the cost at 32000 t * 5 / 10
        // = 16000.
        world.News.Add(new News { Msg = 13, Arg0 = 17, Arg1 = 20250320, Arg2 = 5, Arg3 = 150, Date = 20250301 });
        game.StartAtMainScreen();
        Play();
        Assert.True(game.RunUntil(() => game.Find<EventVC>() != null, 10), "no strike notice");

        Assert.Equal((int)Global.SHIP_STATUS.PROCEEDING, Ship(2).status);
        Assert.Equal(2025031660, Ship(2).arrival_time);
        Assert.Equal(Currency.currency(32000 * 5 / 10), game.Find<EventVC>().textCost.text);
        game.Find<EventVC>().OnOk();
        Engine.Run(0.5f);
        Assert.Null(game.Find<EventVC>());
        // The delay is settled in the client: neither the arrival request nor an event
        // confirmation goes to the server.
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("ship/navigate_done_2.php") || r.StartsWith("ship/confirm_event.php"));
    }

    [Fact]
    public void MaintenanceEnds()
    {
        // At lifetime 40 the maintenance reaches 90.
        ServerShip s = WorldShip(1);
        s.IntLifetime = 4000000;
        // Maintenance and lifetime both start at 4000000 (40); after maintain_done_1 the client
        // holds 9000000, that is 90, with no end time left.
        s.Status = (int)Global.SHIP_STATUS.UNDER_MAINTENANCE;
        s.IntMaintenance = 4000000;
        s.MaintenanceEndTime = 2025031510;
        game.StartAtMainScreen();
        Play();
        Assert.True(game.RunUntil(() => Ship(1).status == (int)Global.SHIP_STATUS.ANCHOR, 10), "the maintenance did not end");
        Engine.Run(0.5f);

        Assert.Contains(game.Requests, r => r.StartsWith("ship/maintain_done_1.php"));
        Assert.Equal(9000000, Ship(1).int_maintenance);
        Assert.Equal(0, Ship(1).maintenance_end_time);
        Assert.Equal(ShipActionListUnit.ShipActionType.MaintainDone, game.Find<ShipActionListUnit>().ActionType);
    }

    [Fact]
    public void Incidents()
    {
        ServerShip s = WorldShip(2);
        // A piracy event at 2025031505, lasting 50 and costing 300000; reaching it at sea makes
        // the client send trigger_event and show the cost.
        s.EventType = (int)Global.SHIP_EVENT.PIRACY;
        s.EventTime = 2025031505;
        s.EventPeriod = 50;
        s.EventArg0 = 300000;
        game.StartAtMainScreen();
        long cash = g.gl.User.company_cash;
        Play();
        Assert.True(game.RunUntil(() => game.Find<EventVC>() != null, 10), "no breakdown notice");
        Assert.Contains(game.Requests, r => r.StartsWith("ship/trigger_event.php"));
        Assert.Equal((int)Global.SHIP_STATUS.EVENT, Ship(2).status);
        Assert.Equal(Currency.currency(300000), game.Find<EventVC>().textCost.text);

        game.Find<EventVC>().OnOk();
        Engine.Run(0.5f);

        Assert.Null(game.Find<EventVC>());
        // Request fields are separated by a backquote and a space, so the cost 300000 appears
        // framed by them.
        Assert.Contains(game.Requests, r => r.StartsWith("ship/confirm_event.php") && r.Contains("` 300000` "));
        Assert.Equal(cash - 300000, g.gl.User.company_cash);
        Assert.Equal(world.Player.Cash, g.gl.User.company_cash);
        // The event ends at 2025031505 + 50 = 2025031555; the client's arrival matches the
        // server's, and the server keeps the ship in EVENT.
        Assert.Equal(2025031555, Ship(2).event_time);
        Assert.Equal(2025031779, Ship(2).arrival_time);
        Assert.Equal(s.ArrivalTime, Ship(2).arrival_time);
        Assert.Equal((int)Global.SHIP_STATUS.EVENT, s.Status);
    }

    [Fact]
    public void Incidents_StormWaitOrResume()
    {
        // Two storms of length 200 costing 3000000: Blue Horizon meets its storm at 2025031505,
        // first, and Pacific Bridge at 2025031520, second.
        foreach (int idx in new int[] { 2, 4 })
        {
            ServerShip s = WorldShip(idx);
            s.EventType = (int)Global.SHIP_EVENT.STORM;
            s.EventTime = idx == 2 ? 2025031505 : 2025031520;
            s.EventPeriod = 200;
            s.EventArg0 = 3000000;
        }
        game.StartAtMainScreen();
        Play();
        Assert.True(game.RunUntil(() => game.Find<EventVC>() != null, 10), "no storm notice");
        // OnOk waits the storm out: the event ends at 2025031505 + 200 = 2025031705, and the
        // arrival moves out with it, matching the server.
        game.Find<EventVC>().OnOk();
        Engine.Run(0.5f);
        Assert.Equal((int)Global.SHIP_STATUS.EVENT, Ship(2).status);
        Assert.Equal(2025031705, Ship(2).event_time);
        Assert.Equal(2025031929, Ship(2).arrival_time);
        Assert.Equal(WorldShip(2).ArrivalTime, Ship(2).arrival_time);

        // The clock may be left stopped after the first notice; Play is pressed only when the
        // speed reads 0, because a press while it runs would stop it.
        if (GameTimer.GetGameSpeed() == 0)
        {
            Play();
        }
        Assert.True(game.RunUntil(() => game.Find<EventVC>() != null, 10), "no second storm notice");
        int maintenance = Ship(4).int_maintenance;
        // OnCancel sails on through the storm: the ship keeps navigating, its event type is stored
        // negated, and it loses 3000000 of maintenance (30).
        game.Find<EventVC>().OnCancel();
        Engine.Run(0.5f);
        Assert.Equal((int)Global.SHIP_STATUS.NAVIGATING, Ship(4).status);
        Assert.Equal(-(int)Global.SHIP_EVENT.STORM, Ship(4).event_type);
        Assert.Equal(maintenance - 3000000, Ship(4).int_maintenance);
        Assert.Equal((int)Global.SHIP_STATUS.NAVIGATING, WorldShip(4).Status);
        // One confirmation per storm, whichever choice was made.
        Assert.Equal(2, game.Requests.Count(r => r.StartsWith("ship/confirm_event.php")));
    }

    [Fact]
    public void LinerRouteRunsByItself()
    {
        // Blue Horizon, a liner, comes back loaded from Shanghai to Busan; Pacific Bridge, a worn-out liner
        // anchored at Rotterdam, off its Busan-Shanghai route, leaves at once for Busan.
        ServerShip s = SeedLinerAtBusan();
        // Blue Horizon sails from Shanghai (Port[0] = 2) back to Busan with 20000 t and a regular
        // fare of 5000000.
        s.Status = (int)Global.SHIP_STATUS.NAVIGATING;
        s.Port[0] = 2;
        s.Loads = 20000;
        s.RegularFare = 5000000;
        s.DepartTime = 2025031300;
        s.ArrivalTime = 2025031510;
        ServerShip worn = WorldShip(4);
        worn.RegularOperation = 1;
        worn.Status = (int)Global.SHIP_STATUS.ANCHOR;
        worn.Loads = 0;
        // Pacific Bridge lies at Rotterdam (38), with the Busan-Shanghai route in slots 2 and 3
        // and no maintenance left.
        worn.Port = new int[] { 38, 38, 0, 2, -1, -1 };
        worn.IntMaintenance = 0;
        game.StartAtMainScreen();
        long volume = g.gl.User.total_volume;
        Play();
        // The turn at Busan shows as 20000 t in the ship's total volume while the ship is
        // navigating again.
        Assert.True(game.RunUntil(() => Ship(2).total_volume == 20000 && Ship(2).status == (int)Global.SHIP_STATUS.NAVIGATING, 10), "the liner did not turn round at Busan");
        // An event rolled for Pacific Bridge after it sails shows as an event_type above 0.
        Assert.True(game.RunUntil(() => Ship(4).event_type > 0, 5), "no event rolled");
        // Stops the clock so the state read below no longer moves.
        Play();
        Engine.Run(0.5f);

        // At Busan: the voyage booked, contract 701 (Busan to Shanghai) picked, the tank filled, off to Shanghai.
        Assert.Equal(volume + 20000, g.gl.User.total_volume);
        Assert.Equal(20000, Ship(2).shipments[0]);
        Assert.Equal(701, Ship(2).contract_id[0]);
        Assert.Equal(40000, Ship(2).loads);
        Assert.Equal(g.gl.ShipInfo[Ship(2).model].int_fuel_tank, Ship(2).int_fuel_level);
        Assert.Equal(0, Ship(2).port[0]);
        Assert.Equal(2, Ship(2).port[1]);
        Assert.True(Ship(2).arrival_time > g.gl.CurrentTime);
        // Unlike the tramp's arrival, the liner's turn at Busan sends no navigate_done_2 request.
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("ship/navigate_done_2.php"));

        Assert.Equal((int)Global.SHIP_STATUS.NAVIGATING, Ship(4).status);
        // Pacific Bridge heads for Busan (0), the first port of its route, and not for Rotterdam.
        Assert.Equal(0, Ship(4).port[1]);
        Assert.Contains(game.Requests, r => r.StartsWith("ship/make_event.php"));
        // The rolled event reached the server through make_event: its type, time and first
        // argument match on both sides.
        Assert.Equal(Ship(4).event_type, worn.EventType);
        Assert.Equal(Ship(4).event_time, worn.EventTime);
        Assert.Equal(Ship(4).event_arg0, worn.EventArg0);
    }
}
