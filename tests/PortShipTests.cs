/*
 * Drives a ship's port screens end to end and checks that the client's values and the server's
 * world agree afterwards. Each test enters a port with EnterPortWith. That helper can first change
 * the server world, then logs in, selects the ship on the main map and waits for the Port scene.
 * The test then presses the same handlers the UI buttons call and advances the engine clock so
 * requests and views can settle. Client UserShip indices and server ship Idx are paired as 0 with
 * 1 and 2 with 3 throughout.
 */
extern alias server;
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ServerShip = server::Server.Ship;

/// <summary>
/// A ship in port: refuel, maintenance, speed, status and its actions, loading and departure, and
/// a regular route. Sea Pioneer (UserShip 0, bulk) lies at Busan; Orient Star (UserShip 2, type 2)
/// at Rotterdam, where long-term contract 702 (Singapore to Rotterdam) fits it.
/// </summary>
[Collection("Game")]
public class PortShipTests
{
    /// <summary>
    /// Shared fixture for the "Game" collection, so tests in that collection run one at a time
    /// against the same engine and fake server.
    /// </summary>
    readonly GameFixture game;

    public PortShipTests(GameFixture game)
    {
        this.game = game;
        // Every test starts from the same server world, so edits made by one test's seed or
        // actions never leak into the next.
        game.ResetWorld();
    }

    /// <summary>
    /// Keeps only the digits and parses them, so "$162,000" gives 162000 and "(20% off)" gives 20.
    /// Any decimal point or minus sign is dropped too, and text with no digits makes long.Parse
    /// throw.
    /// </summary>
    static long Number(string text)
    {
        return long.Parse(new string(text.Where(char.IsDigit).ToArray()));
    }

    /// <summary>
    /// Looks a ship up in the fake server's world by its server Idx and throws if none is left, as
    /// after a sale.
    /// </summary>
    ServerShip ServerShip(int idx)
    {
        return game.Server.World.Ships.First(s => s.Idx == idx);
    }

    // The given ship's port, with that ship selected.
    void EnterPortWith(int ship, Action<server::Server.World> seed = null)
    {
        // The seed runs before the login, so the client loads the changed values rather than the
        // defaults.
        seed?.Invoke(game.Server.World);
        game.StartAtMainScreen();
        game.Find<GameMainManager>().SelectShipOnMap(ship);
        game.Find<GameMainVC>().OnGoPort();
        // On timeout the assertion message carries the fixture's log, which shows why the scene
        // never opened.
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Port" && g.port_vc != null, 10), string.Join("\n", game.Log));
        Engine.Run(1);
        // Called after the port has loaded, so the request checks below see only what the test
        // itself sends.
        game.MarkRequests();
    }

    [Fact]
    public void Refuel()
    {
        EnterPortWith(0);
        FuelVC fuel = game.Open<FuelVC>(g.port_vc._ShipInfo.OnFuel);
        fuel.OnMaxFuel();
        fuel.toggleCoupon.isOn = true;
        // Applying the coupon recomputes the discount, which then stacks with the port's own fuel
        // tank discount.
        fuel.OnSetCoupon();
        // 450 t at $450 less 10% for the coupon and 10% for Busan's fuel tank.
        Assert.Equal("(20% off)", fuel.textSale.text);
        // 450 t × $450 = 202,500; less 20% gives 162,000.
        long cost = Number(fuel.textTotalCost.text);
        Assert.Equal(162000, cost);

        fuel.OnBuyFuel();
        Engine.Run(2);

        Assert.Contains(game.Requests, r => r.StartsWith("port/charge_fuel_2.php"));
        // The charge comes from the shown total, so the window and the server must price the fuel
        // the same way.
        Assert.Equal(250000000 - cost, g.gl.User.company_cash);
        Assert.Equal(1, g.gl.User.fuel_price_discount_coupon);
        // After filling to the maximum, the fuel level equals the tank size of the ship's type.
        Assert.Equal(g.gl.ShipInfo[1].int_fuel_tank, g.gl.UserShip[0].int_fuel_level);
        Assert.Equal("100%", g.port_vc._ShipInfo.textFuel.text);
    }

    [Fact]
    public void Refuel_OnADeviceThatWritesADecimalComma()
    {
        CultureInfo device = CultureInfo.CurrentCulture;
        // German writes 0.1 as "0,1", so this exposes any parse or format that uses the current
        // culture instead of an invariant one.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            EnterPortWith(0);
            // The login's decimals read as the server wrote them.
            Assert.Equal(0.1f, g.gl.WharfValueRatio[0, 1]);
            FuelVC fuel = game.Open<FuelVC>(g.port_vc._ShipInfo.OnFuel);
            fuel.OnPlusFuel();
            long cost = Number(fuel.textTotalCost.text);

            fuel.OnBuyFuel();
            Engine.Run(2);

            // The fraction to fill is sent with a point, so the charge is the window's.
            Assert.Equal(250000000 - cost, g.gl.User.company_cash);
            // The server's averaged fuel cost only matches if the fill fraction reached it with a
            // point as its decimal mark.
            Assert.Equal(ServerShip(1).AvgFuelCost, g.gl.UserShip[0].avg_fuel_cost);
        }
        finally
        {
            // Restored in finally so that a failed assertion cannot leave later tests in the
            // collection running under de-DE.
            CultureInfo.CurrentCulture = device;
        }
    }

    [Fact]
    public void Maintenance()
    {
        // Sea Pioneer at 97: 0.9 day of work.
        EnterPortWith(0, w => w.Ships.First(s => s.Idx == 1).IntMaintenance = 9700000);
        MaintenanceVC maintenance = game.Open<MaintenanceVC>(g.port_vc._ShipInfo.OnMaintenance);
        maintenance.toggleCoupon.isOn = true;
        maintenance.OnSetCoupon();
        // $6,000,000 × 0.0002 × 3 points × (1 − 10% coupon − 50% workshop).
        Assert.Equal("$1,440", maintenance.textCost.text);
        Assert.Equal("(50% off)", maintenance.textSale.text);

        maintenance.OnStartMaintenance();
        Engine.Run(1);

        Assert.Contains(game.Requests, r => r.StartsWith("ship/start_maintenance_2.php"));
        Assert.Equal(250000000 - 1440, g.gl.User.company_cash);
        // Both the client copy and the server ship must switch to maintenance, or the two would
        // disagree at the next login.
        Assert.Equal((int)Global.SHIP_STATUS.UNDER_MAINTENANCE, g.gl.UserShip[0].status);
        Assert.Equal((int)Global.SHIP_STATUS.UNDER_MAINTENANCE, ServerShip(1).Status);
        Assert.Equal(g.sub_lang.getString("running_maintenance"), g.port_vc._ShipInfo.textMaintenanceText.text);
    }

    [Fact]
    public void SpeedInPort()
    {
        // A tramp ship takes the new speed at once, with no request.
        EnterPortWith(0);
        g.port_vc._ShipInfo.sliderSpeed.value = 4;
        g.port_vc._ShipInfo.OnSetShipSpeed();
        Assert.Equal(4, g.gl.UserShip[0].speed);
        Assert.Equal("16.1 kn", g.port_vc._ShipInfo.textSpeed.text);
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("ship/change_speed_1.php"));

        // A liner's change is sent when the slider is let go.
        EnterPortWith(2, w => { ServerShip s = w.Ships.First(x => x.Idx == 3); s.RegularOperation = 1; s.Port[2] = 17; s.Port[3] = 38; });
        ShipInfo info = g.port_vc._ShipInfo;
        info.sliderSpeed.value = 1;
        info.OnSetShipSpeed();
        // For a liner the slider alone does not change the stored speed; it stays at 3 until
        // changeShipSpeedToServer runs.
        Assert.Equal(3, g.gl.UserShip[2].speed);
        info.changeShipSpeedToServer();
        Engine.Run(1);
        Assert.Contains(game.Requests, r => r.StartsWith("ship/change_speed_1.php"));
        Assert.Equal(1, g.gl.UserShip[2].speed);
        Assert.Equal(1, ServerShip(3).Speed);
    }

    [Fact]
    public void ALinersSpeedMustLetAFullTankCoverEachLeg()
    {
        // The same liner route as above, so the fuel check covers the Singapore to Rotterdam leg.
        EnterPortWith(2, w => { ServerShip s = w.Ships.First(x => x.Idx == 3); s.RegularOperation = 1; s.Port[2] = 17; s.Port[3] = 38; });
        // A 600 t tank does not last from Singapore to Rotterdam at full speed.
        g.gl.ShipInfo[11].int_fuel_tank = 600L * 100000;
        ShipInfo info = g.port_vc._ShipInfo;
        info.sliderSpeed.value = 5;
        info.changeShipSpeedToServer();
        Engine.Run(0.5f);

        Assert.Equal(game.Message(107), game.Find<MessageVC>().textMessage.text);
        // A refused speed puts the slider back to the ship's current speed, 3.
        Assert.Equal(3, info.sliderSpeed.value);
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("ship/change_speed_1.php"));
    }

    [Fact]
    public void ShipStatusUpgradeRenameStatisticsAndSell()
    {
        EnterPortWith(0);
        ShipStatusVC status = game.Open<ShipStatusVC>(g.port_vc._ShipInfo.OnShipStatus);
        // The sell price shown here is the amount credited to company cash when the ship is sold
        // at the end.
        Assert.Equal("$4,320,000", status.textSellPrice.text);

        ShipUpgradeVC upgrade = game.Open<ShipUpgradeVC>(status.OnUpgrade);
        game.Open<UpgradeShipConfirmVC>(() => upgrade.OnUpgrade(0)).OnYes();
        Engine.Run(1);
        Assert.Contains(game.Requests, r => r.StartsWith("ship/upgrade_ship_1.php"));
        // The first upgrade costs 30 of the starting 120 credits.
        Assert.Equal(120 - 30, g.gl.User.credit);
        Assert.Equal(1, g.gl.UserShip[0].upgrade);
        // A bulk carrier's 14 kn, +15% as the window shows.
        Assert.Equal("+15%", upgrade.textUpgradeSpeed.text);
        Assert.Equal("16.0 kn", g.port_vc._ShipInfo.textSpeed.text);
        upgrade.OnClose();

        status.OnSetName();
        game.Rename("Sea Queen");
        Assert.Equal("Sea Queen", ServerShip(1).Name);
        Assert.Equal("Sea Queen", status.textShipName.text);
        // The port's ship panel appends the ship's place among the player's ships in this port,
        // here 1 of 2.
        Assert.Equal("Sea Queen (1/2)", g.port_vc._ShipInfo.textShipName.text);

        ShipStatistics statistics = game.Open<ShipStatistics>(g.port_vc._ShipInfo.OnShipStatistics);
        Assert.Equal("0 nm", statistics.textTotalDistance.text);
        statistics.OnClose();
        // Lets the statistics window finish closing before the sale dialog opens over the status
        // window.
        Engine.Run(0.5f);

        game.Open<SellShipConfirmVC>(status.OnSellShip).OnYes();
        Engine.Run(1);
        Assert.Contains(game.Requests, r => r.StartsWith("ship/sell_ship.php"));
        Assert.Equal(250000000 + 4320000, g.gl.User.company_cash);
        // The sale removes the ship on both sides and leaves one ship in Busan; with no ship
        // selected, the ship panel hides.
        Assert.Equal(5, g.gl.User.ship_num);
        Assert.DoesNotContain(game.Server.World.Ships, s => s.Idx == 1);
        Assert.Equal(1, g.port_vc.totalShipNum);
        Assert.False(g.port_vc._ShipInfo.gameObject.activeSelf);
    }

    [Fact]
    public void UpgradeNeedsTheCredits()
    {
        // 20 credits is below the 30 an upgrade costs.
        EnterPortWith(0, w => w.Player.Credit = 20);
        ShipStatusVC status = game.Open<ShipStatusVC>(g.port_vc._ShipInfo.OnShipStatus);
        ShipUpgradeVC upgrade = game.Open<ShipUpgradeVC>(status.OnUpgrade);
        game.Open<UpgradeShipConfirmVC>(() => upgrade.OnUpgrade(0)).OnYes();
        Engine.Run(0.5f);
        Assert.Equal(game.Message(31), game.Find<MessageVC>().textMessage.text);
        // The shortfall is caught on the client: message 31 is shown and no upgrade request is
        // sent.
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("ship/upgrade_ship_1.php"));
    }

    [Fact]
    public void LoadCargoAndDepart()
    {
        EnterPortWith(0);
        ShipInfo info = g.port_vc._ShipInfo;
        info.OnShipping();
        ContractListVC list = g.port_vc._ContractList;
        Assert.True(list.gameObject.activeSelf);
        // Busan's bulk wharf: sugar for Shanghai (contract 3001) and manganese ore for Singapore.
        Assert.Equal(2, g.gl.SelectedContractListNum);
        list.OnSelectContract(0);
        // Selecting a contract shows its weight in the ship panel before anything is loaded.
        Assert.Equal("8,000", info.textWeight.text);
        list.OnShipping();
        Engine.Run(0.5f);

        Assert.False(g.port_vc.show_contract_list);
        Assert.Equal(1, g.gl.UserShip[0].contract_num);
        Assert.Equal(3001, g.gl.UserShip[0].contract_id[0]);
        Assert.Equal(8000, g.gl.UserShip[0].loads);
        // Loading places a cargo box in the port scene under the ship's first contract slot.
        Assert.NotNull(GameObject.Find("PortManager/ContractObjects/0/Item"));

        info.OnCastOff();
        CastOffVC cast_off = g.port_vc._CastOff;
        Assert.True(cast_off.gameObject.activeSelf);
        WorldMapVC map = game.Open<WorldMapVC>(cast_off.OnMap);
        map.OnTouchPort(2);
        Assert.Equal("444 nm", map.textRouteDistance.text);
        map.OnConfirm();
        Engine.Run(0.5f);
        // Confirming a port on the map fills the departure panel's destination.
        Assert.Equal("Shanghai", cast_off.textToPort.text);

        cast_off.OnCastOff();
        Engine.Run(1);

        Assert.Contains(game.Requests, r => r.StartsWith("ship/depart_ship.php"));
        Assert.Equal((int)Global.SHIP_STATUS.NAVIGATING, g.gl.UserShip[0].status);
        Assert.Equal(2, g.gl.UserShip[0].port[1]);
        Assert.Equal((int)Global.SHIP_STATUS.NAVIGATING, ServerShip(1).Status);
        Assert.Equal(2, ServerShip(1).Port[1]);
        // Sailing takes the short contract off the server's open list, so no one else can load it.
        Assert.DoesNotContain(game.Server.World.ShortContracts, c => c.Idx == 3001);
        Assert.False(info.gameObject.activeSelf);
        Assert.Equal(1, g.port_vc.totalShipNum);

        // The ship at sea keeps its cargo through a new login.
        game.StartAtMainScreen(same_device: true);
        Assert.Equal((int)Global.SHIP_STATUS.NAVIGATING, g.gl.UserShip[0].status);
        Assert.Equal(8000, g.gl.UserShip[0].loads);
        Assert.Equal(1, g.gl.UserShip[0].contract_num);
        Assert.Equal(3001, g.gl.UserShip[0].contract_id[0]);
        // The cargo's item type survives the login too, not just its weight and contract id.
        Assert.Equal(5, g.gl.UserShip[0].contract_item[0]);
    }

    [Fact]
    public void CargoAboardIsNotOfferedAgainAndItsBoxShowsIt()
    {
        // Manganese ore for Singapore (contract 3002) loaded, then the port left and entered again before sailing.
        EnterPortWith(0);
        g.port_vc._ShipInfo.OnShipping();
        g.port_vc._ContractList.OnSelectContract(1);
        g.port_vc._ContractList.OnShipping();
        // Leaving for the world map and coming back rebuilds the port from login data, so the
        // loaded contract must come from the ship's own record.
        g.port_vc.OnWorldMap();
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.money_vc != null, 10));
        game.Find<GameMainManager>().SelectShipOnMap(0);
        game.Find<GameMainVC>().OnGoPort();
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Port" && g.port_vc != null, 10));
        Engine.Run(1);

        g.port_vc._ShipInfo.OnShipping();
        Assert.Equal(1, g.gl.SelectedContractListNum);
        // Only sugar (3001) is left on offer, since 3002 is already aboard.
        Assert.Equal(3001, g.gl.SelectedContractList[0].idx);

        // The cargo box with the contract list open shows the cargo.
        Collider cargo = GameObject.Find("PortManager/ContractObjects/0/Item").GetComponent<Collider>();
        Input.TapObject(cargo);
        Engine.Run(0.2f);
        Assert.Equal("Singapore", game.Find<ContractDetailVC>().textToPort.text);
        Assert.Equal("20,000 t", game.Find<ContractDetailVC>().textWeight.text);
        game.Find<ContractDetailVC>().OnClose();
        Engine.Run(0.2f);

        // With the departure panel open, the first tap on the box chooses its port.
        g.port_vc._ShipInfo.OnCastOff();
        Input.TapObject(cargo);
        Engine.Run(0.2f);
        Assert.Equal("Singapore", g.port_vc._CastOff.textToPort.text);
        // In departure mode the tap only sets the destination and no detail window opens.
        Assert.Null(game.Find<ContractDetailVC>());
    }

    [Fact]
    public void ADepartureNeedsFuelForTheVoyage()
    {
        // 5 t does not take the empty ship (3.2 t a day) to Singapore.
        EnterPortWith(0, w => w.Ships.First(s => s.Idx == 1).IntFuelLevel = 5L * 100000);
        g.port_vc._ShipInfo.OnCastOff();
        // Sets the destination to port 17, Singapore, without going through the map.
        g.port_vc._CastOff.updateView(17);
        g.port_vc._CastOff.OnCastOff();
        Engine.Run(0.5f);

        Assert.Equal(game.Message(106), game.Find<MessageVC>().textMessage.text);
        // The refused ship stays at anchor and no departure request is sent.
        Assert.Equal((int)Global.SHIP_STATUS.ANCHOR, g.gl.UserShip[0].status);
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("ship/depart_ship.php"));
    }

    [Fact]
    public void SetARegularRoute()
    {
        EnterPortWith(2);
        RegularOperationConfigurationVC config = game.Open<RegularOperationConfigurationVC>(g.port_vc._ShipInfo.OnSchedule);
        // Only one long-term contract suits this ship type.
        Assert.Single(config.longTermContractList);
        config.SelectContractUnit(0);
        Assert.Equal("Singapore", config.textRoutePort[0].text);
        Assert.Equal("Rotterdam", config.textRoutePort[1].text);

        WorldMapVC map = game.Open<WorldMapVC>(config.OnMap);
        Assert.Equal("Singapore", map.textPortName[0].text);
        Assert.Equal("Rotterdam", map.textPortName[1].text);
        map.OnClose();

        // Confirming sends the route and closes the configuration window; the port panel then
        // marks the ship as scheduled.
        config.OnConfirm();
        Engine.Run(1);

        Assert.Contains(game.Requests, r => r.StartsWith("ship/set_regular_operation.php"));
        Assert.Equal(1, g.gl.UserShip[2].regular_operation);
        Assert.Equal(17, g.gl.UserShip[2].port[2]);
        Assert.Equal(38, g.gl.UserShip[2].port[3]);
        Assert.Equal(1, ServerShip(3).RegularOperation);
        Assert.True(g.port_vc._ShipInfo.FrameScheduled.activeSelf);
        Assert.Null(g.regular_operation_vc);
    }
}
