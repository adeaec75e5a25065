/*
 * Walks the port screens that concern the port itself, not one ship: entering, port details and
 * fuel prices, wharf upgrades, buying the port, branches, facilities and businesses, bidding and
 * long-term lists, and a cargo detail. Each test logs in, picks a port or ship on the main map and
 * uses GoPort to wait for the Port scene. It then calls UI handlers and checks the client's global
 * state, the scene objects and the fake server's world. The world is reset for each test but not
 * between several EnterPort calls within one test, so purchases carry over.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Game")]
public class PortTests
{
    readonly GameFixture game;

    public PortTests(GameFixture game)
    {
        this.game = game;
        // A fresh world per test keeps cash, credits and ownership at their starting values for
        // the sums asserted below.
        game.ResetWorld();
    }

    // The port of the selected port or ship, as PortSimpleInfo's Go-Port opens it.
    void GoPort()
    {
        // Marked before opening, so the port's own data request is among the recorded requests.
        game.MarkRequests();
        game.Find<GameMainVC>().OnGoPort();
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Port" && g.port_vc != null, 10), "the port did not open: " + string.Join("\n", game.Log));
        // Gives the port scene a second to build its ships and panels before anything is checked.
        Engine.Run(1);
    }

    void EnterPort(int port)
    {
        game.StartAtMainScreen();
        game.Find<GameMainManager>().SelectPort(port);
        GoPort();
        // Marked again after the port loads, so later checks cover only the test's own actions.
        game.MarkRequests();
    }

    [Fact]
    public void EnterAPort()
    {
        // Sea Pioneer (UserShip 0) lies at Busan (port 0) with Morning Calm and a rival's Sakura Maru.
        game.StartAtMainScreen();
        // Running the game clock for 10 s moves the in-game date forward, so the saved date
        // differs from the starting one.
        game.Find<GameTimer>().OnPlayPause();
        Engine.Run(10);
        game.Find<GameMainManager>().SelectShipOnMap(0);
        GoPort();
        long date = g.gl.CurrentTime;

        Assert.Contains(game.Requests, r => r.StartsWith("port/get_port_data_3.php"));
        Assert.Equal("Busan", g.port_vc._PortInfo.textPortName.text);
        Assert.Equal("Sea Pioneer (1/2)", g.port_vc._ShipInfo.textShipName.text);
        Assert.NotNull(GameObject.Find("PortManager/ship_model_1"));
        // Ship models are named by server ship index: 1 and 13 for the player's ships, 16 for the
        // rival's.
        Assert.NotNull(GameObject.Find("PortManager/ship_model_13"));
        Assert.Equal("Sakura Maru", g.gl.OtherUserShipInPort[3].name);
        Assert.NotNull(GameObject.Find("PortManager/other_company_ship_model_16"));
        Assert.Equal(2, g.port_vc.totalShipNum);

        // Previous / next ship go round the player's ships in the port.
        g.port_vc._ShipInfo.buttonNextShip.onClick.Invoke();
        Assert.Equal("Morning Calm (2/2)", g.port_vc._ShipInfo.textShipName.text);
        Assert.Equal(5, g.gl.SelectedShipIdx);
        g.port_vc._ShipInfo.buttonNextShip.onClick.Invoke();
        Assert.Equal("Sea Pioneer (1/2)", g.port_vc._ShipInfo.textShipName.text);
        g.port_vc._ShipInfo.buttonPreviousShip.onClick.Invoke();
        Assert.Equal("Morning Calm (2/2)", g.port_vc._ShipInfo.textShipName.text);

        g.port_vc.OnWorldMap();
        // Leaving the port is what saves the date captured above.
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.port_vc == null, 5));

        // A new login after the visit keeps the date the visit saved.
        game.StartAtMainScreen(same_device: true);
        Assert.Equal(date, g.gl.CurrentTime);
    }

    [Fact]
    public void EnterAPortWithNoShipSelected()
    {
        // Busan chosen on the map: Sea Pioneer (bulk) lies there unselected.
        EnterPort(0);

        // Entering from a port rather than a ship leaves no ship selected, which is -1, and every
        // ship panel hidden.
        Assert.Equal(-1, g.gl.SelectedShipIdx);
        Assert.NotNull(GameObject.Find("PortManager/ship_model_1"));
        Assert.Equal("Busan", g.port_vc._PortInfo.textPortName.text);
        Assert.False(g.port_vc._ContractList.gameObject.activeSelf);
        Assert.False(g.port_vc._CastOff.gameObject.activeSelf);
        Assert.False(g.port_vc._ShipInfo.gameObject.activeSelf);
    }

    [Fact]
    public void PortInformationAndDetail()
    {
        EnterPort(0);

        g.port_vc._PortInfo.OnPortDetail();
        Engine.Run(1);
        PortDetailVC detail = game.Find<PortDetailVC>();
        Assert.Equal("Owned by Haneul Shipping", detail.textOwner.text);
        Assert.Equal("$450 /ton", detail.textFuelPrice.text);
        // Index 2 of the wharf levels reads level 2 of a possible 2.
        Assert.Equal("Lv 2/2", detail.textWharfLevel[2].text);

        detail.OnFuelGraph();
        Engine.Run(1);
        Assert.Equal("$450 /ton", game.Find<FuelGraphVC>().textCurrentPrice.text);
    }

    [Fact]
    public void UpgradeAWharfAndBuyThePort()
    {
        // Incheon (port 1) is the player's with its bulk pier at level 3; Rotterdam (38) is a rival's.
        game.Server.World.Player.Credit = 400;
        EnterPort(1);
        g.port_vc._PortInfo.OnPortDetail();
        Engine.Run(1);

        game.Find<PortDetailVC>().OnUpgradeWharf(0);
        Engine.Run(1);
        game.Find<WharfUpgradeVC>().OnUpgrade();
        Engine.Run(1);

        Assert.Contains(game.Requests, r => r.StartsWith("port/upgrade_wharf.php"));
        Assert.Equal(4, g.gl.PortInfo[1].pier_level[0]);
        Assert.Equal(4, game.Server.World.Ports[1].Pier[0]);
        // The wharf upgrade costs 40,000,000 in cash.
        Assert.Equal(250000000 - 40000000, g.gl.User.company_cash);
        Assert.Equal("Lv 4/4", game.Find<PortDetailVC>().textWharfLevel[0].text);
        Assert.Equal("The Bulk Pier has been upgraded.", game.Find<BuyPortCompleteVC>().textMessage.text);

        // EnterPort logs in again but keeps the world, so the upgraded pier and spent cash carry
        // over.
        EnterPort(38);
        g.port_vc._PortInfo.OnPortDetail();
        Engine.Run(1);
        game.Find<PortDetailVC>().OnBuyPort();
        Engine.Run(1);
        game.Find<BuyPortConfirmVC>().OnBuy();
        Engine.Run(1);

        Assert.Equal(game.Server.World.Player.UserIdx, game.Server.World.Ports[38].OwnerIdx);
        // Buying Rotterdam takes 300 credits: 400 down to 100.
        Assert.Equal(100, g.gl.User.credit);
        Assert.Equal("Haneul Shipping", g.port_vc._PortInfo.textPortOwner.text);
        Assert.Equal("Haneul Shipping now owns the port of Rotterdam.", game.Find<BuyPortCompleteVC>().textMessage.text);
    }

    [Fact]
    public void OpenAndCloseABranch()
    {
        EnterPort(1);
        g.port_vc.OnPortSubBuilding();
        g.port_vc._PortSubBuildingInfo.OnBranch();
        Engine.Run(1);
        game.Find<BranchOpenVC>().OnOpen();
        Engine.Run(1);

        Assert.Contains(game.Requests, r => r.StartsWith("port/open_branch_1.php"));
        // After opening, the port's branch value is 2.
        Assert.Equal(2, g.gl.UserPort[1].branch);
        Assert.Equal(250000000 - 5000000, g.gl.User.company_cash);
        Assert.True(g.port_vc._PortManager._ParticleBranchOpen.activeSelf);
        // The opening particle effect turns itself off within 6 s.
        Engine.Run(6);
        Assert.False(g.port_vc._PortManager._ParticleBranchOpen.activeSelf);
        Assert.Equal("A new branch has opened in Incheon.", game.Find<BuyPortCompleteVC>().textMessage.text);

        // The next login's company news ticker tells of it.
        game.StartAtMainScreen();
        Assert.Equal("Haneul Shipping has opened a branch in Incheon.", g.game_main_vc.textUserNews.text);

        // Los Angeles (67) is a branch with no facilities.
        EnterPort(67);
        g.port_vc.OnPortSubBuilding();
        g.port_vc._PortSubBuildingInfo.OnBranch();
        Engine.Run(1);
        Assert.Equal(game.Message(132), game.Find<MessageVC>().textMessage.text);
        // Confirming the message is what sends the request to close the empty branch.
        game.PressOk();

        Assert.Contains(game.Requests, r => r.StartsWith("port/close_branch.php"));
        Assert.Equal(0, g.gl.UserPort[67].branch);
        Assert.DoesNotContain(game.Server.World.Branches, b => b.UserIdx == game.Server.World.Player.UserIdx && b.Port == 67);
    }

    [Fact]
    public void BranchNeedsTheLicenceAndTheCash()
    {
        // A licence of 1 on the server is too low to open a branch.
        game.Server.World.Player.License = 1;
        EnterPort(1);
        g.port_vc.OnPortSubBuilding();
        g.port_vc._PortSubBuildingInfo.OnBranch();
        Engine.Run(1);
        Assert.Equal(game.Message(133), game.Find<MessageVC>().textMessage.text);
        Assert.Null(game.Find<BranchOpenVC>());

        // Only the client copy is raised here, so the next refusal must come from the cash check,
        // not the licence.
        g.gl.User.license = 4;
        g.gl.User.company_cash = 1000;
        g.port_vc._PortSubBuildingInfo.OnBranch();
        Engine.Run(1);
        game.Find<BranchOpenVC>().OnOpen();
        Engine.Run(1);
        Assert.Equal(game.Message(30), game.Find<MessageVC>().textMessage.text);
        // 1,000 in cash is too little, so message 30 is shown and no request is sent.
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("port/open_branch_1.php"));
    }

    [Fact]
    public void BuildAFacilityAndOpenASubsidiaryBusiness()
    {
        // Shanghai (2) is a branch with no facilities.
        EnterPort(2);
        g.port_vc.OnPortSubBuilding();
        g.port_vc._PortSubBuildingInfo.OnSubBuilding(1);
        Engine.Run(1);
        game.Find<PortFacilityVC>().OnBuild();
        Engine.Run(1);
        // Dismisses the message the build leaves open, so the next window can be used.
        game.PressOk();

        Assert.Contains(game.Requests, r => r.StartsWith("port/build_facility.php"));
        Assert.Equal(1, g.gl.UserPort[2].workshop);
        // The facility costs 100 of the starting 120 credits.
        Assert.Equal(120 - 100, g.gl.User.credit);
        Assert.True(g.port_vc._PortManager._PortBuidings[1].activeSelf);

        g.port_vc._PortSubBuildingInfo.OnSubBuilding(3);
        Engine.Run(1);
        game.Find<SubsidiaryBusinessVC>().OnBuy();
        Engine.Run(1);

        Assert.Contains(game.Requests, r => r.StartsWith("port/buy_subsidiary_business.php"));
        Assert.Equal(1, g.gl.UserPort[2].warehouse);
        // The business's price is read from the port table, so the sum follows whatever that table
        // holds.
        Assert.Equal(250000000 - g.gl.PortInfo[2].warehouse_price, g.gl.User.company_cash);
        Assert.True(g.port_vc._PortManager._PortBuidings[3].activeSelf);
    }

    [Fact]
    public void ThePortsOwnContractLists()
    {
        // Busan offers contracts 901 (to Shanghai) and 902 (to Singapore) for bidding.
        EnterPort(0);
        g.port_vc.OnBiddingList();
        Engine.Run(0.5f);
        // The flag makes the bidding list show only this port's contracts, so Busan is the origin
        // of the first row.
        Assert.True(g.gl.BiddingListByPort);
        Assert.NotNull(game.Find<BiddingListUnit>());
        Assert.Equal("Busan", game.Find<BiddingListUnit>().textFromPort.text);
        Assert.False(g.port_vc._PortInfo.gameObject.activeSelf);
        game.Find<BiddingListVC>().OnClose();
        Engine.Run(0.2f);
        // The port info panel hides while a list is open and comes back when it closes.
        Assert.True(g.port_vc._PortInfo.gameObject.activeSelf);

        g.port_vc.OnLongTermContractList();
        Engine.Run(0.5f);
        Assert.True(g.gl.LongTermContractListByPort);
        Assert.NotNull(game.Find<LongTermContractListVC>());
        Assert.False(g.port_vc._PortInfo.gameObject.activeSelf);
        game.Find<LongTermContractListVC>().OnClose();
        Engine.Run(0.2f);
        Assert.True(g.port_vc._PortInfo.gameObject.activeSelf);
    }

    [Fact]
    public void AContractsDetailInThePort()
    {
        game.StartAtMainScreen();
        // Sea Pioneer carries one contract, as loading cargo leaves it.
        g.gl.UserShip[0].contract_item[0] = 5;
        g.gl.UserShip[0].contract_weight[0] = 8000;
        g.gl.UserShip[0].contract_fare[0] = 400000;
        g.gl.UserShip[0].contract_port_to[0] = 2;
        g.gl.UserShip[0].contract_num = 1;
        game.Find<GameMainManager>().SelectShipOnMap(0);
        GoPort();

        GameObject cargo = GameObject.Find("PortManager/ContractObjects/0/Item");
        Input.TapObject(cargo.GetComponent<Collider>());
        Engine.Run(0.2f);

        ContractDetailVC detail = game.Find<ContractDetailVC>();
        // The detail window takes the item's display name from the language table under "item_5".
        Assert.Equal(g.sub_lang.getString("item_5"), detail.textItem.text);
        Assert.Equal("Shanghai", detail.textToPort.text);
        Assert.Equal("8,000 t", detail.textWeight.text);
    }
}
