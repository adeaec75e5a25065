/*
 * Exercises buying and selling ships through the client against a freshly reset server world: the
 * shipyard scene, new-ship orders and their refusals, the used-ship auction (browsing, bidding,
 * its limits and the bidder's own list), selling at auction, cancelling an order and taking
 * delivery. Helpers write server records first (AddListing for auction listings, SeedOrder for
 * ships under construction), then the test logs in, opens the shipyard through the main screen's
 * bottom button and answers message boxes with Ok. WaitForResult moves the client's server clock
 * up to an auction's end so its result window appears without real waiting. Assertions compare the
 * client's state, the server world and the request log.
 */
extern alias server;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ServerShip = server::Server.Ship;
using UsedShipBid = server::Server.UsedShipBid;
using World = server::Server.World;

/// <summary>
/// The shipyard and the used-ship market.
/// </summary>
[Collection("Game")]
public class ShipyardTests
{
    readonly GameFixture game;
    readonly World world;

    public ShipyardTests(GameFixture game)
    {
        this.game = game;
        world = game.ResetWorld();
    }

    MessageVC Box()
    {
        // Returns null when no message box is open, which several tests assert.
        return game.Find<MessageVC>();
    }

    // The confirm box's OK, or closing an alarm box, then a second for the reply.
    void Ok()
    {
        MessageVC box = Box();
        // Confirm boxes are told apart by their object name: a confirm's OK runs the action, while
        // other boxes are only closed.
        if (box.name.StartsWith("ConfirmMessageVC"))
        {
            box.buttonOk.onClick.Invoke();
        }
        else
        {
            box.OnClose();
        }
        // Running a full second lets the request complete and any reply box open, which is why
        // tests often call Ok twice in a row.
        Engine.Run(1);
    }

    void OpenShipyard()
    {
        game.Find<GameMainVC>().OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.BUY_SHIP);
        // One step is enough for a warning box to appear before it is checked for.
        Engine.Step();
        if (Box() != null)
        {
            // The warning while the game is not at normal speed.
            Box().buttonOk.onClick.Invoke();
        }
        // Both the scene name and the shipyard controller are awaited, since the controller is
        // used as soon as this returns.
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "BuyShip" && g.buy_ship_vc != null, 10), "the shipyard did not open");
        Engine.Run(1);
    }

    /// <summary>
    /// Lists a used ship for auction in the world: owned by owner_idx, of that model, with status 6
    /// (the status the listing count and a registered sale carry), and auction ending at
    /// bid_end_time. Both ids come from world.NewId, so listings never clash with seeded ships.
    /// </summary>
    ServerShip AddListing(int owner_idx, int model, long bid_end_time)
    {
        ServerShip s = new ServerShip { OwnerIdx = owner_idx, DbIdx = world.NewId(), Idx = world.NewId(), Model = model, Name = "Listed", Status = 6, IntLifetime = 6000000, IntMaintenance = 7000000, Speed = 3, BidEndTime = bid_end_time };
        // Priced at 60% of the new price, multiplied before dividing so integer arithmetic keeps
        // precision: a price of 12345 gives 740700 / 100 = 7407.
        s.Value = world.Models[model].Price * 60 / 100;
        s.Dwt = world.Models[model].Dwt;
        s.RegularSpeed = world.Models[model].Speed;
        // Current port and destination are both 38, so the listed ship lies still at one port.
        s.Port[0] = s.Port[1] = 38;
        world.Ships.Add(s);
        return s;
    }

    // A ship of that model under construction until that game time, as an order leaves it.
    ServerShip SeedOrder(int model, long arrival_time)
    {
        ServerShip s = new ServerShip { OwnerIdx = world.Players[0].UserIdx, DbIdx = world.NewId(), Idx = world.NewId(), Model = model, Name = "Building", Status = (int)Global.SHIP_STATUS.ORDERING, Value = world.Models[model].Price, IntLifetime = 10000000, IntMaintenance = 10000000, Dwt = world.Models[model].Dwt, RegularSpeed = world.Models[model].Speed, IntFuelConsumption = world.Models[model].IntFuelConsumption, Speed = 3, ArrivalTime = arrival_time };
        // All six port slots start at -1: the ship has no port until delivery deploys it, as
        // TakeDeliveryAndDeploy then finds port 0 in slot 1.
        for (int i = 0; i < 6; i++)
        {
            s.Port[i] = -1;
        }
        world.Ships.Add(s);
        return s;
    }

    // The client's server clock jumps to a few seconds before the auction ends (its day passes);
    // again if the mail check puts the clock back to the server's in between.
    UsedShipBiddingResultVC WaitForResult(long bid_end_time)
    {
        // Stops as soon as the result window exists, and tries at most three times; the assert
        // below fails the test if none of them worked.
        for (int i = 0; i < 3 && game.Find<UsedShipBiddingResultVC>() == null; i++)
        {
            g.gl.CurrentServerTime = DateFunc.getTimeSince(bid_end_time, -3);
            game.RunUntil(() => game.Find<UsedShipBiddingResultVC>() != null, 5);
        }
        Assert.True(game.Find<UsedShipBiddingResultVC>() != null, "no auction result");
        return game.Find<UsedShipBiddingResultVC>();
    }

    /// <summary>
    /// The slot in UserShip of the ship with that server idx.
    /// </summary>
    int ShipSlot(int idx)
    {
        return g.gl.UserShipArrayIndex[idx];
    }

    [Fact]
    public void OpenAndLeaveTheShipyard()
    {
        game.StartAtMainScreen();

        OpenShipyard();

        Assert.Contains(game.Requests, r => r.StartsWith("port/get_shipyard_data.php"));
        // The shipyard data reports every ship with status 6 in the world, seeded or added.
        Assert.Equal(world.Ships.Count(s => s.Status == 6), g.gl.UsedShipNum);
        BuyShipVC vc = g.buy_ship_vc;
        Assert.Equal(g.sub_lang.getString("buy_ship_title"), vc.textTitle.text);
        Assert.Equal(0, vc.selected_ship_model);
        // Type 1 opens on model 5; Next goes to 6, and two Previous go 6 to 5 and then wrap round
        // to 8, the type's other end.
        vc.OnSelectedShipType(1);
        Assert.Equal(5, vc.selected_ship_model);
        vc.OnNext();
        Assert.Equal(6, vc.selected_ship_model);
        Assert.Equal(Currency.currency(world.Models[6].Price), vc.textPrice.text);
        vc.OnPrevious();
        vc.OnPrevious();
        Assert.Equal(8, vc.selected_ship_model);
        Vector3 ship_view = vc._BuyShipCamera.transform.position;
        // Type 5 holds model 21, and switching type also moves the ship camera.
        vc.OnSelectedShipType(5);
        Assert.Equal(21, vc.selected_ship_model);
        Assert.NotEqual(ship_view, vc._BuyShipCamera.transform.position);

        vc.OnWorldMap();
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.game_main_vc != null, 10));
        // Leaving the shipyard clears the controller reference to null.
        Assert.Null(g.buy_ship_vc);
    }

    [Fact]
    public void OrderANewShip()
    {
        game.StartAtMainScreen();
        int ships = g.gl.User.ship_num;
        long cash = g.gl.User.company_cash;
        int credit = g.gl.User.credit;
        OpenShipyard();
        BuyShipVC vc = g.buy_ship_vc;
        // Marked here so the order requests listed at the end are exactly the three made below.
        game.MarkRequests();

        // Normal, with the coupon.
        vc.OnBuy();
        Assert.True(vc.BuyShipConfirmWindow.activeSelf);
        vc.toggleCoupon.isOn = true;
        vc.OnSetCoupon();
        // Argument 0 is a normal order and 1 an urgent one.
        vc.OnConfirmBuy(0);
        Engine.Run(1);
        Assert.Equal(game.Message(81, world.Models[0].Delivery), Box().textMessage.text);
        Ok();
        // The coupon price in long arithmetic: a price of 20000000 at a rate of 10 gives 20000000
        // × 90 / 100 = 18000000, and the single coupon is used up.
        long discounted = world.Models[0].Price * (100L - g.gl.DiscountRateOfBuyShipCostCoupon) / 100;
        Assert.Equal(cash - discounted, g.gl.User.company_cash);
        Assert.Equal(0, g.gl.User.buy_ship_cost_discount_coupon);
        Assert.Equal(ships + 1, g.gl.User.ship_num);
        // The new ship takes the slot after the last one, named "Building" and ORDERING on the
        // client and on the server.
        Assert.Equal((int)Global.SHIP_STATUS.ORDERING, g.gl.UserShip[ships].status);
        Assert.Equal("Building", g.gl.UserShip[ships].name);
        Assert.Equal((int)Global.SHIP_STATUS.ORDERING, world.Ships.Find(s => s.Idx == g.gl.UserShip[ships].idx).Status);

        // Urgent, for credit.
        vc.toggleCoupon.isOn = false;
        vc.OnSetCoupon();
        vc.OnBuy();
        vc.OnConfirmBuy(1);
        Engine.Run(1);
        Assert.Equal(game.Message(82), Box().textMessage.text);
        Ok();
        // An urgent order is charged in credit, the model's UrgentBuyCredit.
        Assert.Equal(credit - world.Models[0].UrgentBuyCredit, g.gl.User.credit);

        // Two ships are building: the third takes the extra slot after box 154.
        vc.OnBuy();
        vc.OnConfirmBuy(0);
        // Only one step: box 154 asks about the extra slot before anything is sent.
        Engine.Step();
        Assert.Equal(game.Message(154, g.gl.AddOrderShipCredit), Box().textMessage.text);
        // The first Ok accepts the extra slot and the second closes the reply box.
        Ok();
        Ok();
        // Credit has now lost both the urgent order's charge and the extra slot's charge.
        Assert.Equal(credit - world.Models[0].UrgentBuyCredit - g.gl.AddOrderShipCredit, g.gl.User.credit);
        Assert.Equal(ships + 3, g.gl.User.ship_num);
        List<string> orders = game.Requests.Where(r => r.StartsWith("ship/order_ship_2.php")).ToList();
        // Fields 2 to 4 of each order request, split on "` " and in sending order, differ exactly
        // where the three orders differ: with the coupon, urgent, and taking the extra slot.
        Assert.Equal(new[] { "0` 0` 1", "0` 1` 0", "0` 2` 0" }, orders.Select(r => string.Join("` ", r.Split("` ").Skip(2).Take(3))));
        Assert.Equal(world.Players[0].Cash, g.gl.User.company_cash);
    }

    [Fact]
    public void OrderRefusalsShowTheirMessageAndSendNothing()
    {
        game.StartAtMainScreen();
        OpenShipyard();
        BuyShipVC vc = g.buy_ship_vc;
        game.MarkRequests();

        // Each refusal changes state, presses OnBuy, and restores the state before the engine
        // steps, so the check sees the changed values but later cases start clean; the box must
        // show that message with args.
        void Refused(int message, Action setup, Action undo, params object[] args)
        {
            setup();
            vc.OnBuy();
            undo();
            Engine.Step();
            Assert.Equal(game.Message(message, args), Box().textMessage.text);
            Box().OnClose();
            Engine.Step();
        }

        int license = g.gl.User.license;
        // Without the license, type 1 is refused with message 80.
        Refused(80, () => { g.gl.User.license = 0; vc.OnSelectedShipType(1); }, () => g.gl.User.license = license);
        long cash = g.gl.User.company_cash;
        // 1000 in cash cannot pay for model 0, giving message 30.
        Refused(30, () => { g.gl.User.company_cash = 1000; vc.OnSelectedShipType(0); }, () => g.gl.User.company_cash = cash);
        int ships = g.gl.User.ship_num;
        // With 100 ships the order is refused with message 83, which names that count.
        Refused(83, () => g.gl.User.ship_num = 100, () => g.gl.User.ship_num = ships, 100);
        int[] models = Enumerable.Range(0, 14).Select(i => g.gl.UserShip[i].model).ToArray();
        int count = g.gl.User.ship_num;
        // Fourteen ships of model 21, with type 5 selected, give message 84 naming 14; the models
        // are put back afterwards.
        Refused(84, () => { g.gl.User.ship_num = 14; for (int i = 0; i < 14; i++) g.gl.UserShip[i].model = 21; vc.OnSelectedShipType(5); },
            () => { g.gl.User.ship_num = count; for (int i = 0; i < 14; i++) g.gl.UserShip[i].model = models[i]; }, 14);

        int credit = g.gl.User.credit;
        vc.OnSelectedShipType(0);
        vc.OnBuy();
        // The credit is zeroed only around the urgent confirm, so the credit check gives message
        // 31.
        g.gl.User.credit = 0;
        vc.OnConfirmBuy(1);
        g.gl.User.credit = credit;
        Engine.Step();
        Assert.Equal(game.Message(31), Box().textMessage.text);

        // None of the refused orders reached the server.
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("ship/order_ship_2.php"));
    }

    [Fact]
    public void BrowseUsedShipsForSale()
    {
        AddListing(1003, 6, World.Clock("now-1m"));
        game.StartAtMainScreen();
        OpenShipyard();
        BuyShipVC vc = g.buy_ship_vc;

        vc.OnUsedMarket();
        Engine.Run(1);

        Assert.Contains(game.Requests, r => r.StartsWith("ship/get_used_ship.php"));
        Assert.Equal(g.sub_lang.getString("used_ship_title"), vc.textTitle.text);
        // The first status-6 world ship of type 1 is the one the market shows first under that
        // type.
        ServerShip listed = world.Ships.Find(s => s.Status == 6 && world.Models[s.Model].Type == 1);
        vc.OnSelectedShipType(1);
        Assert.Equal(listed.Model, vc.selected_ship_model);
        Assert.Equal(listed.Idx, vc.usedShipsList[1][0].idx);
        Assert.Equal(Currency.currency(listed.Value), vc.textPrice.text);
        Assert.True(vc.buttonBidding.gameObject.activeSelf);

        // An ended auction hides the bid button; the next listing, still open, shows it again.
        vc.OnNext();
        Engine.Run(1);
        Assert.False(vc.buttonBidding.gameObject.activeSelf);
        vc.OnNext();
        Engine.Run(1);
        Assert.True(vc.buttonBidding.gameObject.activeSelf);
    }

    [Fact]
    public void BidChangeAndCancelABidOnAUsedShip()
    {
        ServerShip listed = AddListing(1002, 6, World.Clock("now+6h"));
        // A rival bid at the listing's value, so the average bid below mixes two prices.
        world.UsedShipBids.Add(new UsedShipBid { UserIdx = 1003, ShipIdx = listed.Idx, Price = listed.Value });
        game.StartAtMainScreen();
        OpenShipyard();
        BuyShipVC vc = g.buy_ship_vc;
        vc.OnUsedMarket();
        Engine.Run(1);
        vc.OnSelectedShipType(1);
        while (vc.usedShipsList[1][vc.selected_used_ship_idx].idx != listed.Idx)
        {
            vc.OnNext();
        }
        long cash = g.gl.User.company_cash;

        vc.OnBidding();
        Engine.Step();
        UserShipBiddingDetailVC detail = game.Find<UserShipBiddingDetailVC>();
        // The first bid defaults to 80% of the value: a value of 6000000 gives a bid of 4800000.
        detail.OnBidding();
        Engine.Step();
        Assert.Equal(game.Message(85), Box().textMessage.text);
        Ok();
        int min_price = (int)(listed.Value * 0.8f);
        Assert.Contains(game.Requests, r => r.StartsWith("ship/bid_used_ship.php") && r.Contains("` " + listed.Idx + "` " + min_price + "` "));
        // The bid is taken out of cash at once.
        Assert.Equal(cash - min_price, g.gl.User.company_cash);
        Assert.Equal(min_price, g.gl.UsedShipBid.Last().bid_price);
        // The average bid is the mean of this bid and the rival's: (4800000 + 6000000) / 2 =
        // 5400000.
        Assert.Equal((min_price + listed.Value) / 2, g.gl.UsedShipBid.Last().avg_bid_price);
        Ok();

        vc.OnBidding();
        Engine.Step();
        detail = game.Find<UserShipBiddingDetailVC>();
        // OnPlus raises the bid by one step of 10000; changing the bid uses its own endpoint and
        // takes only the difference from cash.
        detail.OnPlus();
        detail.OnBidding();
        Engine.Run(1);
        int step = 10000;
        Assert.Contains(game.Requests, r => r.StartsWith("ship/change_usedship_bid_price.php") && r.Contains("` " + (min_price + step) + "` "));
        Assert.Equal(cash - min_price - step, g.gl.User.company_cash);
        Assert.Equal(min_price + step, world.UsedShipBids.Find(b => b.ShipIdx == listed.Idx && b.UserIdx == world.Players[0].UserIdx).Price);

        vc.OnBidding();
        Engine.Step();
        // Cancelling the bid shows message 125, returns all the held cash and leaves the bid price
        // at 0.
        game.Find<UserShipBiddingDetailVC>().OnCancelBidding();
        Engine.Step();
        Assert.Equal(game.Message(125), Box().textMessage.text);
        Ok();
        Assert.Contains(game.Requests, r => r.StartsWith("ship/cancel_usedship_bid.php"));
        Assert.Equal(cash, g.gl.User.company_cash);
        Assert.Equal(0, g.gl.UsedShipBid.Last().bid_price);
    }

    [Fact]
    public void BidChecksRefuseWithTheirMessage()
    {
        ServerShip own = AddListing(world.Players[0].UserIdx, 5, World.Clock("now+6h"));
        ServerShip first = AddListing(1002, 6, World.Clock("now+6h"));
        ServerShip second = AddListing(1003, 7, World.Clock("now+6h"));
        // Models 5 to 8 are all of type 1, so every listing sits in usedShipsList[1].
        ServerShip third = AddListing(1004, 8, World.Clock("now+6h"));
        game.StartAtMainScreen();
        OpenShipyard();
        BuyShipVC vc = g.buy_ship_vc;
        vc.OnUsedMarket();
        Engine.Run(1);
        vc.OnSelectedShipType(1);
        UserShipBiddingDetailVC Open(ServerShip s)
        {
            // Opens a listing by its index in the type-1 list instead of stepping with Next.
            vc.selected_used_ship_idx = vc.usedShipsList[1].FindIndex(u => u.idx == s.Idx);
            vc.OnBidding();
            Engine.Step();
            return game.Find<UserShipBiddingDetailVC>();
        }

        // Not on one's own listing.
        Assert.False(Open(own).buttonBidding.gameObject.activeSelf);
        game.Find<UserShipBiddingDetailVC>().OnClose();
        Engine.Step();

        // Not more than the cash.
        long cash = g.gl.User.company_cash;
        // The cash is lowered only around the bid press, so the cash check gives message 30.
        g.gl.User.company_cash = 1000;
        Open(first).OnBidding();
        g.gl.User.company_cash = cash;
        Engine.Step();
        Assert.Equal(game.Message(30), Box().textMessage.text);
        Box().OnClose();
        game.Find<UserShipBiddingDetailVC>().OnClose();
        Engine.Step();

        // Two live bids a ship type at most.
        foreach (ServerShip s in new[] { first, second })
        {
            Open(s).OnBidding();
            Engine.Step();
            Ok();
            Ok();
        }
        Open(third).OnBidding();
        Engine.Step();
        // A third live bid within one type is refused with message 86.
        Assert.Equal(game.Message(86), Box().textMessage.text);
        Box().OnClose();
        game.Find<UserShipBiddingDetailVC>().OnClose();
        Engine.Step();

        // Not in the last minute.
        vc.usedShipsList[1].Find(u => u.idx == third.Idx).bid_end_time = DateFunc.getTimeSince(g.gl.CurrentServerTime, 30);
        UserShipBiddingDetailVC last = Open(third);
        Assert.False(last.buttonBidding.gameObject.activeSelf);
        last.OnBidding();
        Engine.Step();
        Assert.Equal(game.Message(124), Box().textMessage.text);

        // Only the two accepted bids were sent.
        Assert.Equal(2, game.Requests.Count(r => r.StartsWith("ship/bid_used_ship.php")));
    }

    [Fact]
    public void MyUsedShipBids()
    {
        ServerShip open = AddListing(1002, 6, World.Clock("now+6h"));
        ServerShip closed = AddListing(1003, 2, World.Clock("now-1h"));
        world.UsedShipBids.Add(new UsedShipBid { UserIdx = world.Players[0].UserIdx, ShipIdx = open.Idx, Price = open.Value });
        // Win 2 is the value a lost bid carries in TheBiddersResultWhenAnAuctionEnds.
        world.UsedShipBids.Add(new UsedShipBid { UserIdx = world.Players[0].UserIdx, ShipIdx = closed.Idx, Price = closed.Value, Win = 2 });
        game.StartAtMainScreen();

        game.Find<GameMainVC>().OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.USED_SHIP_MARKET);
        Engine.Run(1);
        UsedShipBiddingListVC list = game.Find<UsedShipBiddingListVC>();
        // List 0 holds every bid the player has, here the open one and the closed one.
        Assert.Equal(2, list.UserUsedShipsList[0].Count);
        list.SelectedShipType(2);
        // Of these two bids, list 2 holds only the open one, and list 1 the closed one.
        Assert.Equal(open.Idx, list.UserUsedShipsList[2].Single().idx);
        UsedShipBiddingListUnit row = game.Find<UsedShipBiddingListUnit>();
        row.OnSelectUnit();
        Engine.Step();
        Assert.Equal(Currency.currencyS(open.Value), game.Find<UserShipBiddingDetailVC>().textValue.text);
        game.Find<UserShipBiddingDetailVC>().OnClose();
        Engine.Step();

        list.SelectedShipType(1);
        row = game.Find<UsedShipBiddingListUnit>();
        // Only a finished auction's row offers deletion.
        Assert.True(row.buttonDelete.gameObject.activeSelf);
        row.OnDeleteUnit();
        Engine.Run(1);

        // Deleting removes the bid from the request's target, the client list, the bid view and
        // the server, without any message box.
        Assert.Contains(game.Requests, r => r.StartsWith("ship/delete_usedship_bid.php") && r.Contains("` " + closed.Idx + "` "));
        Assert.DoesNotContain(g.gl.UsedShipBid, b => b.idx == closed.Idx);
        Assert.Empty(list.UserUsedShipsList[1]);
        Assert.DoesNotContain(world.UsedShipBids, b => b.ShipIdx == closed.Idx);
        Assert.Null(Box());
    }

    [Fact]
    public void SellAShipAtAuctionAndTheSellersResult()
    {
        ServerShip seeded = world.Ships.Find(s => s.Name == "Morning Calm");
        seeded.IntLifetime = 7000000;
        game.StartAtMainScreen();
        int slot = ShipSlot(seeded.Idx);
        int ships = g.gl.User.ship_num;
        // The first touch selects the ship, the second opens its port's info.
        game.Find<ShipList>().SelectShipUnit(slot);
        game.Find<ShipList>().SelectShipUnit(slot);
        game.Find<GameMainVC>().OnGoPort();
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Port" && g.port_vc != null, 10), "the port did not open");
        Engine.Run(1);
        game.Find<ShipInfo>().OnShipStatus();
        Engine.Step();
        ShipStatusVC status = game.Find<ShipStatusVC>();
        // The market button must be enabled for this ship before registering it.
        Assert.True(status.buttonMarket.enabled);
        long cash = g.gl.User.company_cash;

        status.OnRegisterMarket();
        Engine.Step();
        Assert.Equal(game.Message(95), Box().textMessage.text);
        Ok();

        // The request carries the ship's idx and its IntLifetime of 7000000.
        Assert.Contains(game.Requests, r => r.StartsWith("ship/register_used_ship.php") && r.Contains("` " + seeded.Idx + "` 7000000` "));
        Assert.Equal(6, g.gl.UserShip[slot].status);
        // Registering costs 1% of the value: a value of 30000000 costs 300000.
        Assert.Equal(cash - seeded.Value / 100, g.gl.User.company_cash);
        Assert.Equal(6, seeded.Status);

        g.port_vc.OnWorldMap();
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.game_main_vc != null, 10));
        // Cash is read again after registering, so the final check sees only the sale.
        cash = g.gl.User.company_cash;
        UsedShipBiddingResultVC result = WaitForResult(g.gl.UserShip[slot].bid_end_time);

        // The seller's result request carries the ship's DbIdx and 1; the bidder's request carries
        // the listing idx and 0.
        Assert.Contains(game.Requests, r => r.StartsWith("ship/get_usedship_bidding_result.php") && r.Contains("` " + seeded.DbIdx + "` 1` "));
        Assert.Equal(ships - 1, g.gl.User.ship_num);
        Assert.False(g.gl.UserShipArrayIndex.ContainsKey(seeded.Idx));
        result.OnClose();
        // The sale value reaches cash only once the result window is closed.
        Assert.Equal(cash + seeded.Value, g.gl.User.company_cash);
    }

    [Fact]
    public void TheBiddersResultWhenAnAuctionEnds()
    {
        ServerShip listed = AddListing(1002, 6, World.Clock("now+6h"));
        ServerShip lost = AddListing(1002, 6, World.Clock("now+7h"));
        world.UsedShipBids.Add(new UsedShipBid { UserIdx = world.Players[0].UserIdx, ShipIdx = listed.Idx, Price = listed.Value });
        world.UsedShipBids.Add(new UsedShipBid { UserIdx = world.Players[0].UserIdx, ShipIdx = lost.Idx, Price = lost.Value });
        // The rival outbids the player by 100000 on the second listing only.
        world.UsedShipBids.Add(new UsedShipBid { UserIdx = 1003, ShipIdx = lost.Idx, Price = lost.Value + 100000 });
        game.StartAtMainScreen();
        int ships = g.gl.User.ship_num;
        int credit = g.gl.User.credit;

        UsedShipBiddingResultVC result = WaitForResult(g.gl.UsedShipBid.Single(b => b.idx == listed.Idx).bid_end_time);

        Assert.Contains(game.Requests, r => r.StartsWith("ship/get_usedship_bidding_result.php") && r.Contains("` " + listed.Idx + "` 0` "));
        Assert.Equal(g.sub_lang.getString("bid_success"), result.textSubtitle.text);
        Assert.Equal(ships + 1, g.gl.User.ship_num);
        // The won ship is appended at the slot after the last one, with status USED_SHIP.
        Assert.Equal(listed.Idx, g.gl.UserShip[ships].idx);
        Assert.Equal((int)Global.SHIP_STATUS.USED_SHIP, g.gl.UserShip[ships].status);
        result.OnClose();
        Engine.Step();
        // Closing the result window charges BiddingUsedShipCredit and leaves a ship action
        // pending.
        Assert.Equal(credit - g.gl.BiddingUsedShipCredit, g.gl.User.credit);
        Assert.True(g.ship_action_list_vc.IsActionExist());

        // A lost bid comes back.
        long cash = g.gl.User.company_cash;
        result = WaitForResult(g.gl.UsedShipBid.Single(b => b.idx == lost.Idx).bid_end_time);
        Assert.Equal(g.sub_lang.getString("bid_fail"), result.textSubtitle.text);
        Assert.Equal("Atlantica Shipping", result.textWinnerCompanyName.text);
        Assert.Equal(ships + 1, g.gl.User.ship_num);
        // The lost bid is marked with win 2, and closing the window returns its held lost.Value to
        // cash.
        Assert.Equal(2, g.gl.UsedShipBid.Single(b => b.idx == lost.Idx).win);
        result.OnClose();
        Assert.Equal(cash + lost.Value, g.gl.User.company_cash);
    }

    [Fact]
    public void CancelAShipUnderConstruction()
    {
        game.StartAtMainScreen();
        long cash = g.gl.User.company_cash;
        long value = g.gl.User.company_value;
        int credit = g.gl.User.credit;
        int ships = g.gl.User.ship_num;
        // Ordered at the coupon price: the cancel gives back what was paid and the value the discount added.
        OpenShipyard();
        g.buy_ship_vc.OnBuy();
        g.buy_ship_vc.toggleCoupon.isOn = true;
        g.buy_ship_vc.OnSetCoupon();
        g.buy_ship_vc.OnConfirmBuy(0);
        Engine.Run(1);
        Ok();
        // The coupon order took cash, so the equal cash after cancelling shows a real refund.
        Assert.NotEqual(cash, g.gl.User.company_cash);
        g.buy_ship_vc.OnWorldMap();
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.game_main_vc != null, 10));
        Engine.Run(1);
        // The order sits in the slot after the last one, which was the count before ordering.
        int order = g.gl.UserShip[ships].idx;
        GameTimer timer = game.Find<GameTimer>();
        timer.OnPlayPause();
        // The clock is running before the touch, so the last assert shows the cancel dialog
        // resumes it.
        Assert.True(GameTimer.GetGameSpeed() > 0);

        // Touching a ship under construction offers its cancellation with message 155, which names
        // the CancelOrderShipCredit.
        game.Find<ShipList>().SelectShipUnit(ShipSlot(order));
        Engine.Step();
        Assert.Equal(game.Message(155, g.gl.CancelOrderShipCredit), Box().textMessage.text);
        Ok();

        Assert.Contains(game.Requests, r => r.StartsWith("ship/cancel_order_ship_1.php"));
        Assert.Equal(ships, g.gl.User.ship_num);
        Assert.EndsWith("(" + ships + ")", game.Find<ShipList>().textTitle.text);
        Assert.Equal(cash, g.gl.User.company_cash);
        // Cash and company value both return to their values before the coupon order.
        Assert.Equal(value, g.gl.User.company_value);
        Assert.Equal(world.Players[0].Cash, g.gl.User.company_cash);
        Assert.Equal(credit - g.gl.CancelOrderShipCredit, g.gl.User.credit);
        // The cancelled order is removed from the server, not just marked.
        Assert.DoesNotContain(world.Ships, s => s.Idx == order);
        Assert.True(GameTimer.GetGameSpeed() > 0, "the timer did not resume");
    }

    [Fact]
    public void TakeDeliveryAndDeploy()
    {
        ServerShip order = DeployDelivered(0);
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Port" && g.port_vc != null, 10), "the port did not open");

        // The deploy request carries the order's idx and the touched port 0.
        Assert.Contains(game.Requests, r => r.StartsWith("ship/deploy_new_ship.php") && r.Contains("` " + order.Idx + "` 0` "));
        Assert.Equal((int)Global.SHIP_STATUS.ORDER_DONE, g.gl.UserShip[ShipSlot(order.Idx)].status);
        Assert.Equal(0, g.gl.UserShip[ShipSlot(order.Idx)].port[1]);
        Assert.Equal(0, g.gl.SelectedPortIdx);
        Assert.Equal(0, order.Port[1]);
    }

    [Fact]
    public void ADrillShipIsDeployedToAnOilFieldAndNamed()
    {
        ServerShip rig = DeployDelivered(21);
        Assert.True(game.RunUntil(() => game.Find<RegisterNicknameVC>() != null, 5), "no naming window");

        Assert.Contains(game.Requests, r => r.StartsWith("ship/deploy_new_ship.php") && r.Contains("` " + rig.Idx + "` 0` "));
        // The drill ship is deployed to oil field 0, which takes status 1, and its slot 0 port is
        // 0.
        Assert.Equal(1, g.gl.UserOilField[0].status);
        Assert.Equal(0, g.gl.UserShip[ShipSlot(rig.Idx)].port[0]);
        Assert.Equal(g.sub_lang.getString("ship_name_text"), game.Find<RegisterNicknameVC>().textTitle.text);
        game.Rename("Deep Digger");
        Assert.Equal("Deep Digger", g.gl.UserShip[ShipSlot(rig.Idx)].name);

        // Named, it explores its field for the world's exploration days from its deployment.
        Assert.Equal((int)Global.SHIP_STATUS.EXPLORING, rig.Status);
        // Once named, it explores for the world setting "exploration_days" counted from
        // DepartTime, and the client copies the status and both times.
        Assert.Equal(World.AddDays(rig.DepartTime, world.SettingLong("exploration_days")), rig.ArrivalTime);
        Assert.Equal(rig.Status, g.gl.UserShip[ShipSlot(rig.Idx)].status);
        Assert.Equal(rig.DepartTime, g.gl.UserShip[ShipSlot(rig.Idx)].depart_time);
        Assert.Equal(rig.ArrivalTime, g.gl.UserShip[ShipSlot(rig.Idx)].arrival_time);
    }

    // A finished order of that model: its notice's confirm, then port (or oil field) 0 on the world map.
    ServerShip DeployDelivered(int model)
    {
        // Due at the player's current time, so the delivery notice appears soon after the clock
        // starts.
        ServerShip order = SeedOrder(model, world.Players[0].CurrentTime);
        game.StartAtMainScreen();
        game.Find<GameTimer>().OnPlayPause();
        Assert.True(game.RunUntil(() => game.Find<ShipActionListUnit>() != null, 5), "no delivery notice");

        // Confirming the notice opens the world map so a port can be chosen.
        g.ship_action_list_vc.OnCofirmUnit();
        Engine.Step();
        WorldMapVC map = game.Find<WorldMapVC>();
        map.OnTouchPort(0);
        // Returns right after the confirm; each caller waits for its own outcome, the port scene
        // or the naming window.
        map.OnConfirm();
        return order;
    }
}
