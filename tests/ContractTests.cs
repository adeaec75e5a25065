/*
 * Checks long-term contracts between the client screens and the in-process server, asserting both
 * the client arrays and the server's World after each action. Private helpers repeat a player's
 * taps: open a port's bidding list, find a contract's row by its index, open its detail, set a
 * price through the slider, or open one of the player's contracts. Rows and array positions are
 * looked up again at each use, because lists shrink and reorder when bids or contracts are
 * removed. Tests add offers, bids, contracts and ships to World before StartAtMainScreen so the
 * client loads them, or change World afterwards so only the server's answer differs.
 */
extern alias server;
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using World = server::Server.World;
using ContractOffer = server::Server.ContractOffer;
using ContractBid = server::Server.ContractBid;
using LongContract = server::Server.LongContract;
using ServerShip = server::Server.Ship;

/// <summary>
/// Long-term contracts: the contracts on offer, bidding, auction results, the contract list,
/// each contract's actions and the contract alarms.
/// </summary>
[Collection("Game")]
public class ContractTests
{
    /// <summary>
    /// The shared fixture; unlike the company tests no player is kept, and tests reach it through
    /// world.Player.
    /// </summary>
    readonly GameFixture game;

    public ContractTests(GameFixture game)
    {
        this.game = game;
        // Runs before every test, as xUnit builds a new instance for each.
        game.ResetWorld();
    }

    /// <summary>
    /// Read from the fixture at each use, so it is always the world the current test reset and
    /// seeded.
    /// </summary>
    World world
    {
        get { return game.Server.World; }
    }

    /// <summary>The branch list's row for a port, selected as a player taps it; the bidding list opens.</summary>
    BiddingListVC OpenBranchContracts(int port)
    {
        // branch_ary_idx_list maps a port to its row in the branch list, so the port is found by
        // value rather than by position.
        g.branch_list.SelectBranchUnit(g.branch_list.branch_ary_idx_list.IndexOf(port));
        // On failure the message carries the game log to show why the list never opened.
        Assert.True(game.RunUntil(() => game.Find<BiddingListVC>() != null, 5), "no bidding list: " + string.Join("\n", game.Log));
        Engine.Run(1);
        return game.Find<BiddingListVC>();
    }

    /// <summary>
    /// Scans only the first PortLongContractNum rows for the ship type and returns -1 when the
    /// contract is absent, which tests use to assert a contract is not in the list, such as Row(0,
    /// 907).
    /// </summary>
    static int Row(int ship_type, int contract_idx)
    {
        for (int i = 0; i < g.gl.PortLongContractNum[ship_type]; i++)
        {
            if (g.gl.PortLongContract[ship_type, i].idx == contract_idx)
            {
                return i;
            }
        }
        return -1;
    }

    BiddingDetailVC OpenDetail(BiddingListVC list, int contract_idx)
    {
        // Uses the ship type currently selected in the list, so a caller that switched tabs finds
        // the row in that tab.
        list.SelectContractUnit(Row(g.gl.SelectedLongContractShipType, contract_idx));
        Engine.Run(1);
        // A bidding notice may open before the detail; it is closed so the detail is on top.
        if (game.Find<BiddingNoticeVC>() != null)
        {
            game.Find<BiddingNoticeVC>().OnClose();
            Engine.Run(0.1f);
        }
        return game.Find<BiddingDetailVC>();
    }

    static void SetPrice(BiddingDetailVC detail, int price)
    {
        // The slider counts in units of 10000: 20000000 sets 2000, and integer division drops any
        // remainder below 10000.
        detail.sliderPrice.value = price / 10000;
        detail.OnSliderSetPrice();
    }

    /// <summary>
    /// Position in the player's contract array, or -1 once the contract is gone from it, as
    /// asserted after deletions.
    /// </summary>
    static int LongContractIndex(int idx)
    {
        for (int i = 0; i < g.gl.UserLongContractNum; i++)
        {
            if (g.gl.UserLongContract[i].idx == idx)
            {
                return i;
            }
        }
        return -1;
    }

    LongTermContractDetailVC OpenContractDetail(int idx)
    {
        LongTermContractListVC list = game.Find<LongTermContractListVC>();
        // The contract is chosen by setting the list's selectedContractIdx to its array position,
        // and the row handler is then called with 0, the same pairing used before
        // DeleteContractUnit(0).
        list.selectedContractIdx = LongContractIndex(idx);
        list.SelectContractUnit(0);
        Engine.Run(0.5f);
        return game.Find<LongTermContractDetailVC>();
    }

    [Fact]
    public void ContractsOnOfferAtABranchPort()
    {
        game.StartAtMainScreen();
        // MarkRequests before opening the list, so the Single assert below checks one
        // contract-info request for this opening.
        game.MarkRequests();

        BiddingListVC list = OpenBranchContracts(0);

        Assert.Single(game.Requests, r => r.StartsWith("port/get_all_contract_info.php"));
        // Opened from a branch, so the list is by port; port 0 offers contracts 901 and 902 for
        // ship type 0, and one row leads to port 17.
        Assert.True(g.gl.BiddingListByPort);
        Assert.Equal(2, g.gl.PortLongContractNum[0]);
        Assert.True(Row(0, 901) >= 0 && Row(0, 902) >= 0);
        Assert.Equal("2", list.textContractNum[0].text);
        Assert.Contains(Engine.Objects, o => o.activeInHierarchy && o.GetComponent<BiddingListUnit>() != null && o.GetComponent<BiddingListUnit>().textToPort.text == g.gl.PortInfo[17].name);
    }

    [Fact]
    public void AuctionListAndMyBids()
    {
        game.StartAtMainScreen();
        // From the live market tab the list is not tied to a port.
        g.game_main_vc.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.LIVE_MARKET);
        Engine.Run(1);
        BiddingListVC list = game.Find<BiddingListVC>();
        Assert.False(g.gl.BiddingListByPort);

        list.SelectedShipType(4);
        // The array holds two rows for ship type 4, while the tab's count shows "1".
        Assert.Equal(2, g.gl.PortLongContractNum[4]);
        Assert.Equal("1", list.textContractNum[4].text);
        list.OnChangeSortBy(5);
        // The sort choice is saved to prefs, and its label changes to bidding_end_time.
        Assert.Equal(5, PlayerPrefs.GetInt("SAVE_USER_CONTRACT_BID_TYPE", -1));
        Assert.Equal(g.sub_lang.getString("bidding_end_time"), list.textSortBy.text);

        list.SelectContractUnit(Row(4, 901));
        Engine.Run(1);
        // The detail of 901 shows its price in the short currency format.
        Assert.Equal(Currency.currencyS(25000000), game.Find<BiddingDetailVC>().textPrice.text);
        game.Find<BiddingDetailVC>().OnClose();

        game.MarkRequests();
        // Deleting the row of bid 907 sends one delete_bid carrying 907; the server drops the bid
        // and the client list keeps one row.
        list.DeleteContractUnit(Row(4, 907));
        Engine.Run(1);
        Assert.Single(game.Requests, r => r.StartsWith("port/delete_bid.php") && r.Contains("` 907` "));
        Assert.DoesNotContain(world.Bids, b => b.ContractIdx == 907);
        Assert.Equal(1, g.gl.PortLongContractNum[4]);

        list.OnBiddingInfo();
        Engine.Run(1);
        BiddingNoticeVC notice = game.Find<BiddingNoticeVC>();
        // The notice's toggle starts off; checking it stores 0 so the notice stays hidden.
        Assert.False(notice.toggleButton.isOn);
        notice.toggleButton.isOn = true;
        notice.OnCheck();
        Assert.Equal(0, PlayerPrefs.GetInt("BIDDING_NOTICE_SHOW", -1));
    }

    [Fact]
    public void BidOnAContract()
    {
        world.Player.BidBlockTime = 2025040100;
        game.StartAtMainScreen();
        BiddingListVC list = OpenBranchContracts(0);

        // A new bid while bidding is banned offers the ban reset first.
        BiddingDetailVC detail = OpenDetail(list, 902);
        SetPrice(detail, 20000000);
        detail.OnBidding();
        // Message 161 is the ban-reset offer; its OK clears the ban on both sides and leaves 100
        // credit.
        game.WaitForMessage(161);
        game.PressOk();
        Assert.Equal(0, g.gl.User.bid_block_time);
        Assert.Equal(100, g.gl.User.credit);
        Assert.Equal(0, world.Player.BidBlockTime);

        // Now unbanned, the same bid gets message 121, and its OK stores 20000000 on the server
        // and closes the detail.
        detail.OnBidding();
        game.WaitForMessage(121);
        game.PressOk();
        Assert.Equal(20000000, world.Bids.Single(b => b.ContractIdx == 902).Price);
        Assert.Null(game.Find<BiddingDetailVC>());

        detail = OpenDetail(list, 902);
        // Lowering an existing bid sends at once with no message, and the server keeps the new
        // price.
        SetPrice(detail, 18000000);
        detail.OnBidding();
        Engine.Run(1);
        Assert.Equal(18000000, world.Bids.Single(b => b.ContractIdx == 902).Price);
        Assert.Equal(-1, Row(0, 907));

        detail = OpenDetail(list, 902);
        detail.OnCancelBidding();
        // Message 125 confirms the cancel; the server drops the bid, while the client keeps the
        // contract's entry with bid price 0.
        game.WaitForMessage(125);
        game.PressOk();
        Assert.DoesNotContain(world.Bids, b => b.ContractIdx == 902);
        Assert.Equal(0, g.gl.ContractBid[Enumerable.Range(0, g.gl.ContractBidNum).First(i => g.gl.ContractBid[i].idx == 902)].bid_price);

        // In the last three hours a contract not yet bid on can be taken by a special bid.
        g.branch_list.OnCloseBiddingList();
        Engine.Run(0.1f);
        list = OpenBranchContracts(38);
        // Port 38 offers 905, which shows the special bid button; message 162's OK takes credit
        // from 100 to 50 and books 20000000.
        detail = OpenDetail(list, 905);
        Assert.True(detail.buttonSpecialBidding.gameObject.activeSelf);
        detail.OnSpecialBidding();
        game.WaitForMessage(162);
        game.PressOk();
        Assert.Equal(50, g.gl.User.credit);
        Assert.Equal(20000000, world.Bids.Single(b => b.ContractIdx == 905).Price);
    }

    [Fact]
    public void BidRefusalsShowTheirMessages()
    {
        // 120: the licence is too low for the cargo.
        game.StartAtMainScreen();
        BiddingListVC list = OpenBranchContracts(67);
        list.SelectedShipType(3);
        BiddingDetailVC detail = OpenDetail(list, 906);
        detail.OnBidding();
        game.WaitForMessage(120);

        // 129: the auction ended on the server while the price was being changed.
        game.StartAtMainScreen();
        list = OpenBranchContracts(0);
        detail = OpenDetail(list, 901);
        SetPrice(detail, 24000000);
        // Closed on the server after the detail opened, so the client still offers the bid that
        // the server refuses.
        world.Offers.Single(o => o.Idx == 901).Closed = true;
        detail.OnBidding();
        game.WaitForMessage(129);
        Assert.Equal(-1, Row(0, 907));

        // 123: too many open bids for the fleet (6 ships: 8).
        for (int i = 0; i < 7; i++)
        {
            // Seven more offers, each with a bid from the player, raise the open bid count before
            // the restart.
            world.Offers.Add(new ContractOffer { Idx = 950 + i, From = 2, To = 38, Item = 40, Period = 1, WeightYear = 100000, MaxBidPrice = 30000000, BidEndTime = World.Clock("now+1d"), WinCompanyNum = 1 });
            world.Bids.Add(new ContractBid { UserIdx = world.Player.UserIdx, ContractIdx = 950 + i, Price = 25000000 });
        }
        game.StartAtMainScreen();
        list = OpenBranchContracts(0);
        detail = OpenDetail(list, 902);
        detail.OnBidding();
        game.WaitForMessage(123);

        // 122: 400 contracts and open bids at most.
        for (int i = 0; i < 390; i++)
        {
            // The 390 contracts in status 2, added to those the player already holds, take the
            // total past the limit.
            world.LongContracts.Add(new LongContract { UserIdx = world.Player.UserIdx, Idx = 2000 + i, From = 0, To = 2, Item = 35, Status = 2, Period = 1, WeightYear = 1000, FareYear = 1000, ContractTime = 2024010100, StartTime = 2024020100, CurrentPeriod = 1 });
        }
        game.StartAtMainScreen();
        list = OpenBranchContracts(0);
        detail = OpenDetail(list, 902);
        detail.OnBidding();
        game.WaitForMessage(122);
    }

    [Fact]
    public void AuctionResultWhenItsTimeEnds()
    {
        // The auction ends at the next whole minute at least 15 s away on the server clock: the
        // client's clock gets there before its first mail check sets it back to the server's.
        long end = World.Clock(DateTime.Now.Second < 45 ? "now+1m" : "now+2m");
        world.Offers.Add(new ContractOffer { Idx = 960, From = 0, To = 2, Item = 36, Period = 2, WeightYear = 150000, MaxBidPrice = 30000000, BidEndTime = end, WinCompanyNum = 2, EarnExperience = 250 });
        // A bid from the player on the new offer, which has two winners and earns 250 experience.
        world.Bids.Add(new ContractBid { UserIdx = world.Player.UserIdx, ContractIdx = 960, Price = 21000000 });
        game.StartAtMainScreen();

        // Waits up to 100 while the game clock runs to the end time; on failure the log is shown.
        Assert.True(game.RunUntil(() => game.Find<ContractBiddingResultVC>() != null, 100), "no result: " + string.Join("\n", game.Log));

        Assert.Contains(game.Requests, r => r.StartsWith("port/get_contract_bidding_result_1.php") && r.Contains("` 960` "));
        // The server gives the won contract its own index, so it is found by player, origin and
        // item.
        LongContract won = world.LongContracts.Single(c => c.UserIdx == world.Player.UserIdx && c.From == 0 && c.Item == 36);
        int k = LongContractIndex(won.Idx);
        Assert.True(k >= 0);
        // The won contract's yearly fare is the bid price, it starts in status 0, and it carries
        // the offer's experience.
        Assert.Equal(21000000, g.gl.UserLongContract[k].fare_year);
        Assert.Equal(0, g.gl.UserLongContract[k].status);
        Assert.Equal(250, g.gl.UserLongContract[k].earn_experience);
        Engine.Run(2);
        ContractBiddingResultVC result = game.Find<ContractBiddingResultVC>();
        // The player's company is shown as the first winner, with the price in the long currency
        // format.
        Assert.Equal(g.gl.User.company_name, result.textWinnerName[0].text);
        Assert.Equal(Currency.currencyL(21000000), result.textWinPrice[0].text);
        result.OnConfirm();
        Engine.Run(0.1f);
        Assert.Null(game.Find<ContractBiddingResultVC>());
    }

    [Fact]
    public void LongTermContractList()
    {
        game.StartAtMainScreen();
        // Port 38 is selected before the list opens.
        g.gm_mgr.SelectPort(38);
        g.game_main_vc.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.LONG_CONTRACT_LIST);
        Engine.Run(1);
        LongTermContractListVC list = game.Find<LongTermContractListVC>();
        Assert.Equal(3, list.userLongContractNumByShipType[0]);

        list.SelectedShipType(1);
        Assert.Equal(2, list.userLongContractNumByShipType[1]);
        // The sort choice is saved to prefs.
        list.OnChangeSortBy(2);
        Assert.Equal(2, PlayerPrefs.GetInt("SAVE_ALL_LONG_CONTRACT_TYPE", -1));

        list.OnShowAllianceContract();
        // Showing alliance contracts opens their panel, moves the scroll content by 180 and saves
        // 1.
        Assert.True(list.rectAllianceContract.gameObject.activeSelf);
        Assert.Equal(180, list.scrollView.ContentLayerOffset);
        Assert.Equal(1, PlayerPrefs.GetInt("SAVE_SHOW_ALLIANCE_CONTRACT", -1));

        // The search narrows ship type 0 from 3 contracts to 2.
        list.OnSearchContract();
        Assert.Equal(2, list.userLongContractNumByShipType[0]);

        game.MarkRequests();
        list.selectedContractIdx = LongContractIndex(703);
        // Deleting 703 sends one request carrying it; it leaves the client array and the server,
        // and type 0 drops to 1.
        list.DeleteContractUnit(0);
        Engine.Run(1);
        Assert.Single(game.Requests, r => r.StartsWith("port/delete_long_term_contract.php") && r.Contains("` 703` "));
        Assert.Equal(-1, LongContractIndex(703));
        Assert.DoesNotContain(world.LongContracts, c => c.Idx == 703);
        Assert.Equal(1, list.userLongContractNumByShipType[0]);
    }

    [Fact]
    public void ContractActions()
    {
        // A liner between Busan and Shanghai serves contract 701.
        world.Ships.Add(new ServerShip { OwnerIdx = world.Player.UserIdx, DbIdx = 5090, Idx = 90, Model = 6, Name = "Liner One", RegularOperation = 1, Port = new[] { 0, 0, 0, 2, -1, -1 }, Speed = 3, IntLifetime = 9000000, IntMaintenance = 9000000, Dwt = 40000, RegularSpeed = 20, IntFuelLevel = 100000000, Value = 16000000 });
        game.StartAtMainScreen();
        // The game clock is paused so no time passes while the contract actions run.
        game.Find<GameTimer>().OnPlayPause();
        g.game_main_vc.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.LONG_CONTRACT_LIST);
        Engine.Run(1);

        LongTermContractDetailVC detail = OpenContractDetail(701);
        Assert.False(detail.textNoneShip.gameObject.activeSelf);
        // The liner on the contract's route is listed in the detail.
        Assert.Equal("Liner One", g.gl.UserShip[detail.shipListByRoute[0]].name);

        long start = g.gl.UserLongContract[LongContractIndex(701)].start_time;
        detail.OnContractTimeAdd();
        // Message 116 confirms the extension; its OK moves the start 15 days later on both sides
        // and leaves 90 credit.
        game.WaitForMessage(116);
        game.PressOk();
        Assert.Equal(DateFunc.getDateSince(start, 15), g.gl.UserLongContract[LongContractIndex(701)].start_time);
        Assert.Equal(g.gl.UserLongContract[LongContractIndex(701)].start_time, world.LongContracts.Single(c => c.Idx == 701).StartTime);
        Assert.Equal(90, g.gl.User.credit);

        // Pause toggles: hold goes to 1 and the second call returns it to 0 on the server.
        detail.OnContractPause();
        Engine.Run(1);
        Assert.Equal(1, g.gl.UserLongContract[LongContractIndex(701)].hold);
        Assert.Equal(1, world.LongContracts.Single(c => c.Idx == 701).Hold);
        detail.OnContractPause();
        Engine.Run(1);
        Assert.Equal(0, world.LongContracts.Single(c => c.Idx == 701).Hold);
        detail.OnClose();

        detail = OpenContractDetail(702);
        detail.OnContractPass();
        // Message 233 confirms passing contract 702 to alliance 7.
        game.WaitForMessage(233);
        game.PressOk();
        // The game clock, stopped while the hand-over was sent, runs again.
        Assert.Equal((int)Global.TIME_SPEED.NORMAL_SPEED, GameTimer.GetGameSpeed());
        Assert.Equal(7, g.gl.UserLongContract[LongContractIndex(702)].alliance_id);
        Assert.Equal(7, world.LongContracts.Single(c => c.Idx == 702).AllianceId);

        detail = OpenContractDetail(702);
        detail.OnContractPass();
        // Passing it again brings message 241 and takes it back: the alliance id returns to 0.
        game.WaitForMessage(241);
        game.PressOk();
        Assert.Equal(0, g.gl.UserLongContract[LongContractIndex(702)].alliance_id);
        Assert.Equal(0, world.LongContracts.Single(c => c.Idx == 702).AllianceId);

        detail.OnContractCancel();
        // Message 115 confirms the cancel; its OK removes 702, takes credit from 90 to 40 and
        // closes the detail.
        game.WaitForMessage(115);
        game.PressOk();
        Assert.Equal(-1, LongContractIndex(702));
        Assert.DoesNotContain(world.LongContracts, c => c.Idx == 702);
        Assert.Equal(40, g.gl.User.credit);
        Assert.Null(game.Find<LongTermContractDetailVC>());
    }

    LongTermContractAlarmVC[] Alarms()
    {
        // Only active alarms are counted; their order follows Engine.Objects, which the indexed
        // asserts below rely on.
        return Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<LongTermContractAlarmVC>()).Where(c => c != null).ToArray();
    }

    [Fact]
    public void ContractAlarms()
    {
        // Waiting a year since it was won: the contract year starts. Executing a year short of
        // its shipments: it fails. 183 days into its year and behind: the warning.
        world.LongContracts.Add(new LongContract { UserIdx = world.Player.UserIdx, Idx = 721, From = 0, To = 2, Item = 35, Status = 0, Period = 1, WeightYear = 100000, FareYear = 10000000, ContractTime = 2024031400 });
        world.LongContracts.Add(new LongContract { UserIdx = world.Player.UserIdx, Idx = 722, From = 0, To = 17, Item = 45, Status = 1, Period = 1, WeightYear = 100000, FareYear = 10000000, ContractTime = 2024020100, StartTime = 2024031400, CurrentPeriod = 1, CompleteWeight = 50000 });
        world.LongContracts.Add(new LongContract { UserIdx = world.Player.UserIdx, Idx = 723, From = 2, To = 38, Item = 40, Status = 1, Period = 1, WeightYear = 100000, FareYear = 10000000, ContractTime = 2024080100, StartTime = World.AddDays(2025031600, -183), CurrentPeriod = 1 });
        // 150 lifetime wears out within the first wait below, giving the ship alarm before the
        // contract alarms.
        world.Ships.Single(s => s.Idx == 1).IntLifetime = 150;
        game.StartAtMainScreen();
        g.game_timer.OnPlayPause();
        Lang sub = g.sub_lang;

        // The ship anchored in Busan wears out within ten seconds of game time.
        Assert.True(game.RunUntil(() => game.Find<LongTermContractAlarmVC>() != null, 30), "no alarm");
        Assert.Equal(string.Format(sub.getString("ship_lifetime_over"), "Sea Pioneer"), game.Find<LongTermContractAlarmVC>().textMessage.text);
        game.Find<LongTermContractAlarmVC>().OnClose();

        // At the next day's start the three contract alarms open together.
        Assert.True(game.RunUntil(() => Alarms().Length == 3, 200), "no contract alarms");
        LongTermContractAlarmVC[] alarms = Alarms();
        // Alarm order follows the three contracts seeded above: 721 moves to status 1, and 722
        // fails with status 3 while its text continues after a line break.
        Assert.Equal(string.Format(sub.getString("long_term_contract_year_start"), 1), alarms[0].textMessage.text);
        Assert.StartsWith(string.Format(sub.getString("long_term_contract_not_enough_shipment"), 1) + "\n", alarms[1].textMessage.text);
        Assert.Equal(sub.getString("long_term_contract_not_enough_shipment_warning"), alarms[2].textMessage.text);
        Assert.Equal(1, g.gl.UserLongContract[LongContractIndex(721)].status);
        Assert.Equal(3, g.gl.UserLongContract[LongContractIndex(722)].status);
        alarms[0].OnClose();
        alarms[1].OnClose();

        // The warning offers the term extension; its reply is booked.
        LongTermContractAlarmVC alarm = alarms[2];
        Assert.True(alarm.buttonContractTimeAdd.gameObject.activeSelf);
        long start = g.gl.UserLongContract[LongContractIndex(723)].start_time;
        // The warning's extension asks for message 116, and its OK closes the alarm, leaves 90
        // credit and moves the start 15 days on both sides.
        alarm.OnContractTimeAdd();
        game.WaitForMessage(116);
        game.PressOk();
        Assert.Null(game.Find<LongTermContractAlarmVC>());
        Assert.Equal(90, g.gl.User.credit);
        Assert.Equal(DateFunc.getDateSince(start, 15), g.gl.UserLongContract[LongContractIndex(723)].start_time);
        Assert.Equal(World.AddDays(start, 15), world.LongContracts.Single(c => c.Idx == 723).StartTime);

        // At a contract's end, closing the alarm grants its experience.
        int experience = g.gl.User.experience;
        int k = LongContractIndex(703);
        // The end alarm is built directly from its resource and set to END for contract 703, so
        // the test does not wait for the contract to end.
        LongTermContractAlarmVC end = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Subview/Port/LongTermContractAlarmVC")).GetComponent<LongTermContractAlarmVC>();
        end.UpdateView(LongTermContractAlarmVC.Type.END, k);
        Assert.Equal(sub.getString("long_term_contract_end"), end.textMessage.text);
        // Closing it adds the contract's 150 experience.
        end.OnClose();
        Assert.Equal(experience + 150, g.gl.User.experience);
    }
}
