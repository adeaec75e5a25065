/*
 * xUnit tests of the client's alliance screens against a seeded server world, in which the player
 * belongs to alliance 7 as master. Each test changes the world first, then opens the screens
 * through OpenOwnAlliance or OpenAllianceButton and presses their handlers. It then checks the
 * labels, the client's globals under g, the server's Alliance data and, through Sent, the requests
 * the client sent. SeedPlayerWithoutAlliance must run before the client starts for the player to
 * come in without an alliance. Confirm prompts are checked by message number with ShownMessage and
 * answered with PressOk.
 */
extern alias server;
using System.Linq;
using UnityEngine;
using Xunit;
using Alliance = server::Server.Alliance;
using AllianceMember = server::Server.AllianceMember;
using World = server::Server.World;

[Collection("Game")]
public class AllianceTests
{
    readonly GameFixture game;
    readonly World world;

    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own reset world, and Union
    /// reads from it.
    /// </summary>
    public AllianceTests(GameFixture game)
    {
        this.game = game;
        world = game.ResetWorld();
    }

    Alliance Union
    {
        // Looked up on every read, so it always follows the world of the current test.
        get { return world.FindAlliance(7); }
    }

    // The seeded player leaves alliance 7 (Nordsee Lines takes it over), so the player has none.
    void SeedPlayerWithoutAlliance()
    {
        // Setting the player's AllianceId to 0 alone is not enough: the player's member row is
        // also removed, and the master and sub-master move to 1002 and 1003, so alliance 7 no
        // longer names the player anywhere.
        world.Player.AllianceId = 0;
        Union.Members.RemoveAll(m => m.UserIdx == world.Player.UserIdx);
        Union.MasterIdx = 1002;
        Union.SubMasterIdx = 1003;
    }

    void OpenAllianceButton()
    {
        g.game_main_vc.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.ALLIANCE);
        Engine.Run(1);
    }

    AllianceVC OpenOwnAlliance()
    {
        game.StartAtMainScreen();
        OpenAllianceButton();
        AllianceVC vc = game.Find<AllianceVC>();
        // The alliance panel must be shown; on failure the client log is printed.
        Assert.True(vc.Panel.activeSelf, string.Join("\n", game.Log));
        return vc;
    }

    // A request to that php whose body holds those fields (after the request id, where there is one).
    bool Sent(string php, string fields = "")
    {
        // The prefix pins the php path, and the fields must appear as whole, consecutive fields
        // after it. For example, Sent("alliance/get_alliance_data_1.php", "8` ") matches a request
        // holding "` 8` " but not "` 18` ". With no fields, any request to that php matches.
        return game.Requests.Any(r => r.StartsWith(php + "` ") && r.Contains("` " + fields));
    }

    // The member row a player taps, by company name.
    void TapMember(string company_name)
    {
        // Only rows shown in the hierarchy count. First throws when no shown row has that company
        // name, which fails the test there.
        Engine.Objects.Select(o => o.GetComponent<AllianceMemberListUnit>()).First(u => u != null && u.gameObject.activeInHierarchy && u.textCompanyName.text == company_name).OnShowMember();
        Engine.Run(1);
    }

    [Fact]
    public void BrowseAndSearchAlliancesThenOpenOne()
    {
        // A second alliance of the same kind makes the list total 2, so the search has something
        // to filter out.
        Alliance fleet = new Alliance { Id = 8, Name = "Sakura Fleet", MasterIdx = 1004, Language = 6, Level = 2, Notice = "Ganbarou" };
        fleet.Members.Add(new AllianceMember { UserIdx = 1004, Accepted = 1 });
        world.Alliances.Add(fleet);
        OpenOwnAlliance().OnAllianceList();
        Engine.Run(1);

        AllianceListVC list = game.Find<AllianceListVC>();
        Assert.True(Sent("alliance/get_alliance_list.php"));
        Assert.Equal("2", list.textTotalAlliance.text);
        list.textSearchAlliance.text = "Sakura";
        list.OnSearchAlliance();
        Assert.Equal(new[] { "Sakura Fleet" }, list.SearchAlliance.Select(a => a.name));
        AllianceListUnit row = game.Find<AllianceListUnit>();
        Assert.Equal("Sakura Fleet", row.textAlliance.text);
        Assert.Equal("日本語", row.textLanguage.text);

        row.OnShowAlliance();
        Engine.Run(1);
        Assert.True(Sent("alliance/get_alliance_data_1.php", "8` "));
        Assert.Equal("Sakura Fleet", game.Find<AllianceVC>().textAllianceName.text);
        // Opening another alliance from the list hides the list but leaves the player's own
        // alliance id at 7.
        Assert.False(list.gameObject.activeSelf);
        Assert.Equal(7, g.gl.User.alliance_id);
    }

    [Fact]
    public void ViewAllianceShowsLevelPointsDiscountsNoticeMembersAndContracts()
    {
        // Alliances[0] is alliance 7 here, as the Lv 3 on the player's own view confirms.
        world.Alliances[0].Level = 3;
        AllianceVC vc = OpenOwnAlliance();

        Assert.True(Sent("alliance/get_alliance_data_1.php", "7` "));
        Assert.Equal("Lv 3", vc.textAllianceLevel.text);
        Assert.Equal("300", vc.textAlliancePoint.text);
        Assert.Equal("2%", vc.textShipDiscount.text);
        Assert.Equal("2%", vc.textFuelDiscount.text);
        Assert.Equal("Keep the Busan-Rotterdam line running.", vc.textNotice.text);
        Assert.Equal("3 / 7", vc.textMember.text);
        Assert.Equal("1", vc.textWaitingMember.text);
        // Position 3 goes with being master, as the create test shows for a player who has just
        // become MasterIdx.
        Assert.Equal(3, vc.user_position);
        Assert.Equal(new[] { "Haneul Shipping", "Nordsee Lines", "Atlantica Shipping", "Southern Cross Freight" },
            Engine.Objects.Select(o => o.GetComponent<AllianceMemberListUnit>()).Where(u => u != null).Select(u => u.textCompanyName.text));
        Assert.True(vc.frameRunningState.activeSelf);
        // The running contracts are the pair 801 and 802, with Busan and Rotterdam as the first
        // one's cities.
        Assert.Equal(2, g.gl.AllianceContractNum);
        Assert.Equal(801, g.gl.AllianceContract[0].idx);
        Assert.Equal("Busan", vc.textContract0City[0].text);
        Assert.Equal("Rotterdam", vc.textContract0City[1].text);
        Assert.Equal("1", vc.textPassContractNum.text);
    }

    [Fact]
    public void ApplyToJoinAnAllianceThenCancelTheApplication()
    {
        SeedPlayerWithoutAlliance();
        game.StartAtMainScreen();
        OpenAllianceButton();
        game.Find<AllianceListUnit>().OnShowAlliance();
        Engine.Run(1);
        AllianceVC vc = game.Find<AllianceVC>();
        Assert.True(vc.buttonJoinAllinace.gameObject.activeSelf);

        vc.OnJoinAlliance();
        Assert.Equal(game.Message(227), game.ShownMessage());
        game.PressOk();
        Assert.True(Sent("alliance/join_alliance.php"));
        // While the application waits, with Accepted 0 on the server, the client holds the
        // alliance id as -7.
        Assert.Equal(-7, g.gl.User.alliance_id);
        Assert.Equal(0, Union.Members.Find(m => m.UserIdx == world.Player.UserIdx).Accepted);

        game.Find<MessageVC>().OnClose();
        vc.OnClose();
        Engine.Run(1);
        // With the application pending, the list's create button opens alliance 7's view again at
        // position 0. There the join button withdraws the application with message 228 and removes
        // the member row.
        game.Find<AllianceListVC>().OnCreateAlliance();
        Engine.Run(1);
        vc = game.Find<AllianceVC>();
        Assert.Equal(0, vc.user_position);
        vc.OnJoinAlliance();
        Assert.Equal(game.Message(228), game.ShownMessage());
        game.PressOk();
        Assert.True(Sent("alliance/withdraw_alliance.php"));
        Assert.Equal(0, g.gl.User.alliance_id);
        Assert.Null(Union.Members.Find(m => m.UserIdx == world.Player.UserIdx));
        Assert.True(game.Find<AllianceListVC>().gameObject.activeSelf);
    }

    [Fact]
    public void CreateAnAllianceThenRenameIt()
    {
        SeedPlayerWithoutAlliance();
        game.StartAtMainScreen();
        OpenAllianceButton();
        game.Find<AllianceListVC>().OnCreateAlliance();
        Engine.Run(1);
        CreateAllianceVC create = game.Find<CreateAllianceVC>();
        create.inputAllianceName.text = "Haneul Union";
        create.OnCreate();
        Engine.Run(1);

        Alliance created = world.Alliances.Find(a => a.Name == "Haneul Union");
        Assert.True(Sent("alliance/create_alliance.php", "Haneul Union` "));
        Assert.Equal(created.Id, g.gl.User.alliance_id);
        Assert.Equal(world.Player.UserIdx, created.MasterIdx);
        // Creating the alliance costs 100 from the player's credit of 120.
        Assert.Equal(120 - 100, g.gl.User.credit);
        AllianceVC vc = game.Find<AllianceVC>();
        Assert.Equal("Haneul Union", vc.textAllianceName.text);
        Assert.Equal(3, vc.user_position);
        Assert.Null(game.Find<CreateAllianceVC>());
        // With no contract running, the server clock keeps ticking.
        long server_time = g.gl.CurrentServerTime;
        Engine.Run(3);
        Assert.True(g.gl.CurrentServerTime >= DateFunc.getTimeSince(server_time, 2));
        // With no contract running, the contract timer text stays hidden.
        Assert.False(vc.textTimer.gameObject.activeInHierarchy);

        vc.OnChangeAllianceName();
        game.Rename("Haneul Alliance");
        Assert.Equal("Haneul Alliance", vc.textAllianceName.text);
        Assert.Equal("Haneul Alliance", created.Name);
    }

    [Fact]
    public void LeaveTheAlliance()
    {
        AllianceVC vc = OpenOwnAlliance();
        vc.OnWithDraw();
        Assert.Equal(game.Message(225), game.ShownMessage());
        // Message 225 is the confirm prompt, and 226 reports the result once the view has closed.
        game.PressOk();

        Assert.True(Sent("alliance/withdraw_alliance.php"));
        Assert.Equal(0, g.gl.User.alliance_id);
        Assert.Equal(0, g.gl.AllianceContractNum);
        Assert.Equal(game.Message(226), game.ShownMessage());
        Assert.Null(game.Find<AllianceVC>());
        Assert.Equal(0, world.Player.AllianceId);
        // With a sub-master present, a master may leave, and the mastership goes to member 1002.
        // AllianceRefusals shows the refusal when there is no sub-master.
        Assert.Equal(1002, Union.MasterIdx);
    }

    [Fact]
    public void ChangeTheAllianceLanguageAndEditItsNotice()
    {
        AllianceVC vc = OpenOwnAlliance();
        vc.OnSetAllianceLanguage();
        Assert.True(vc.FrameSelectLanguage.activeSelf);
        // Language 3 is shown as Deutsch and stored on the server alliance.
        vc.OnSelectAllianceLanguage(3);
        Engine.Run(1);
        Assert.True(Sent("alliance/change_alliance_language.php"));
        Assert.Equal("Deutsch", vc.textAllianceLanguage.text);
        Assert.Equal(3, Union.Language);

        vc.OnEditAllianceNotice();
        Engine.Run(1);
        AllianceNoticeVC notice = game.Find<AllianceNoticeVC>();
        Assert.Equal("Keep the Busan-Rotterdam line running.", notice.inputNotice.text);
        notice.inputNotice.text = "Meeting in Rotterdam on Friday.";
        notice.OnConfirm();
        Engine.Run(1);
        Assert.True(Sent("alliance/change_alliance_notice.php"));
        Assert.Equal("Meeting in Rotterdam on Friday.", vc.textNotice.text);
        Assert.Equal("Meeting in Rotterdam on Friday.", Union.Notice);
        Assert.Null(game.Find<AllianceNoticeVC>());
    }

    [Fact]
    public void AcceptOneApplicantAndRejectAnother()
    {
        // A second applicant, 1004, is added, so two applications wait.
        Union.Members.Add(new AllianceMember { UserIdx = 1004, Accepted = 0 });
        AllianceVC vc = OpenOwnAlliance();
        Assert.Equal("2", vc.textWaitingMember.text);

        TapMember("Southern Cross Freight");
        AllianceMemberDetailVC detail = game.Find<AllianceMemberDetailVC>();
        Assert.True(detail.buttonAccept.gameObject.activeSelf);
        detail.OnAccept();
        Assert.Equal(game.Message(222), game.ShownMessage());
        game.PressOk();
        // Southern Cross Freight is the seeded applicant 1005. Approving it moves the member count
        // from 3 to 4.
        Assert.True(Sent("alliance/approve_new_member.php", "1005` "));
        Assert.Equal(1, Union.Members.Find(m => m.UserIdx == 1005).Accepted);
        Assert.Equal("4 / 7", vc.textMember.text);

        TapMember("Sakura Kaiun");
        game.Find<AllianceMemberDetailVC>().OnReject();
        Assert.Equal(game.Message(223), game.ShownMessage());
        game.PressOk();
        // The applicant added above is shown as Sakura Kaiun. Denying it removes its entry
        // entirely, which leaves no one waiting.
        Assert.True(Sent("alliance/deny_new_member.php", "1004` "));
        Assert.Null(Union.Members.Find(m => m.UserIdx == 1004));
        Assert.Equal("0", vc.textWaitingMember.text);
        Assert.Null(game.Find<AllianceMemberDetailVC>());
    }

    [Fact]
    public void ManageAMemberPositionPermissionsAndExpel()
    {
        AllianceVC vc = OpenOwnAlliance();
        TapMember("Atlantica Shipping");
        AllianceMemberManagementVC manage = game.Find<AllianceMemberManagementVC>();
        manage.OnSetMemberPosition();
        manage.OnSelectedMemberPosition(2);
        // Ticking the "delete posts" box: the toggle flips and tells the window.
        manage.toggleSetPermission[5].isOn = !manage.toggleSetPermission[5].isOn;
        manage.OnSetPermission(5);
        manage.OnConfirm();
        Engine.Run(1);
        // The option request carries the member index, the new position and the permission value,
        // matching the server's SubMasterIdx 1003 and Permission 35.
        Assert.True(Sent("alliance/set_alliance_option.php", "1003` 2` 35` "));
        Assert.Equal(1003, Union.SubMasterIdx);
        Assert.Equal(35, Union.Permission);
        Assert.Equal(2, vc.AllianceMembers.Find(m => m.user_idx == 1003).position);
        Assert.Equal(1, vc.AllianceMembers.Find(m => m.user_idx == 1002).position);
        Assert.Equal(1, vc.sub_master_permission[5]);

        TapMember("Nordsee Lines");
        // Expelling asks with message 224, and afterwards the member leaves both the server list
        // and the client list, which brings the count to 2 / 7.
        game.Find<AllianceMemberManagementVC>().OnExplusion();
        Assert.Equal(game.Message(224), game.ShownMessage());
        game.PressOk();
        Assert.True(Sent("alliance/ban_alliance_member.php", "1002` "));
        Assert.Null(Union.Members.Find(m => m.UserIdx == 1002));
        Assert.DoesNotContain(vc.AllianceMembers, m => m.user_idx == 1002);
        Assert.Equal("2 / 7", vc.textMember.text);
    }

    [Fact]
    public void AllianceBoardReadWriteAndDeletePosts()
    {
        OpenOwnAlliance().OnAllianceBoard();
        Engine.Run(1);
        AllianceBoardVC board = game.Find<AllianceBoardVC>();
        Assert.True(Sent("alliance/get_alliance_board.php"));
        // The board lists higher idx first, and a new post goes to the front.
        Assert.Equal(new long[] { 2, 1 }, board.AllianceMemo.Select(m => m.idx));

        board.OnWrite();
        Engine.Run(1);
        AllianceMemoVC memo = game.Find<AllianceMemoVC>();
        memo.inputMemo.text = "Fuel is cheap in Singapore.";
        memo.OnWrite();
        Engine.Run(1);
        Assert.True(Sent("alliance/write_alliance_post.php", "Fuel is cheap in Singapore.` "));
        Assert.Equal(3, board.AllianceMemo.Count);
        Assert.Equal("Fuel is cheap in Singapore.", board.AllianceMemo[0].memo);
        long written = board.AllianceMemo[0].idx;

        // The shown rows are collected once before any are checked, so the lookups by text see the
        // same rows.
        AllianceBoardUnit[] rows = Engine.Objects.Select(o => o.GetComponent<AllianceBoardUnit>()).Where(u => u != null && u.gameObject.activeInHierarchy).ToArray();
        rows.First(r => r.textMemo.text == "Welcome aboard, everyone.").OnCheckMemo();
        rows.First(r => r.textMemo.text == "Fuel is cheap in Singapore.").OnCheckMemo();
        board.OnDeleteCheckedMemo();
        Assert.Equal(game.Message(229), game.ShownMessage());
        game.PressOk();
        Assert.True(Sent("alliance/delete_alliance_post.php", "2` 0," + written + ",1` "));
        // Checking two posts sends one delete request. The post left is idx 2, so "Welcome aboard,
        // everyone." was idx 1.
        Assert.Equal(new long[] { 2 }, board.AllianceMemo.Select(m => m.idx));

        game.Find<AllianceBoardUnit>().OnDeleteMemo();
        Assert.Equal(game.Message(230), game.ShownMessage());
        game.PressOk();
        Assert.True(Sent("alliance/delete_alliance_post.php", "1` 2` "));
        // Deleting the last post through its own row empties both the client list and the server's
        // Posts.
        Assert.Empty(board.AllianceMemo);
        Assert.Empty(Union.Posts);
    }

    [Fact]
    public void PickAnAllianceContractPair()
    {
        // With every contract at status 3 the view shows its waiting frame, and bidding is
        // enabled.
        Union.Contracts.ForEach(c => c.Status = 3);
        AllianceVC vc = OpenOwnAlliance();
        Assert.True(vc.frameWaitingState.activeSelf);
        Assert.True(vc.buttonBiddingAllianceContract.enabled);

        vc.OnBiddingAllianceContract();
        Engine.Run(1);
        AllianceContractListVC list = game.Find<AllianceContractListVC>();
        Assert.True(Sent("alliance/get_alliance_contract.php"));
        // Each of the two ship type tabs holds one offer.
        Assert.Equal(new[] { 1, 1 }, list.AllianceContractList.Select(tab => tab.Count));
        list.SelectedShipType(1);
        game.Find<AllianceContractListUnit>().OnSelectUnit();
        Assert.Equal(game.Message(231), game.ShownMessage());
        game.PressOk();

        // Selecting 821 loads its pair 822 too. The view switches to its running frame, the list
        // closes, and the server marks 821 with status 2.
        Assert.True(Sent("alliance/select_alliance_contract.php", "821` "));
        Assert.Equal(2, g.gl.AllianceContractNum);
        Assert.Equal(821, g.gl.AllianceContract[0].idx);
        Assert.Equal(822, g.gl.AllianceContract[1].idx);
        Assert.Equal(67, g.gl.AllianceContract[1].port_from);
        Assert.True(vc.frameRunningState.activeSelf);
        Assert.Equal(g.gl.PortInfo[17].name, vc.textContract0City[0].text);
        Assert.Null(game.Find<AllianceContractListVC>());
        Assert.Contains(Union.Contracts, c => c.Idx == 821 && c.Status == 2);
    }

    [Fact]
    public void AllianceContractStatusContributionsPauseAndTimerChecks()
    {
        // A ship in regular operation at Busan on the alliance route, and an own contract passed
        // to the alliance over a year ago, which a rival then takes over.
        server::Server.Ship ship = world.FindShip(world.Player.UserIdx, 2);
        ship.Status = (int)Global.SHIP_STATUS.ANCHOR;
        ship.RegularOperation = 1;
        ship.Port = new[] { 0, 0, 0, 38, -1, -1 };
        server::Server.LongContract passed = world.LongContracts.Find(c => c.Idx == 702);
        passed.AllianceId = 7;
        passed.ContractTime = 2024010100;
        game.StartAtMainScreen();
        int long_contracts = g.gl.UserLongContractNum;
        // This change is made only after the client has loaded 702 as its own contract.
        // check_transfer_contract then finds 702 gone, and the count drops by one.
        passed.UserIdx = 1002;
        // This is also set after the start, so the 50000 reaches the client only through
        // load_alliance_contract.
        Union.Contracts[0].CompleteWeight = 50000;
        g.game_timer.OnPlayPause();
        // Game time runs only after OnPlayPause, and up to 120 of it may pass before both requests
        // have gone out.
        Assert.True(game.RunUntil(() => Sent("alliance/load_alliance_contract.php", "801` 802` ") && Sent("alliance/check_transfer_contract.php"), 120));
        Engine.Run(1);
        // The server's 50000 t, plus what the ship then loads for the contract.
        Assert.InRange(g.gl.AllianceContract[0].complete_weight, 50000, 50000 + 40000);
        Assert.Equal(long_contracts - 1, g.gl.UserLongContractNum);

        OpenAllianceButton();
        AllianceVC vc = game.Find<AllianceVC>();
        vc.OnAllianceContractState();
        Engine.Run(1);
        AllianceContractStateVC state = game.Find<AllianceContractStateVC>();
        Assert.True(Sent("alliance/get_alliance_contract_detail.php"));
        // The contribution list is ordered with the rival company first.
        Assert.Equal(new[] { "Nordsee Lines", "Haneul Shipping", "Atlantica Shipping" }, state.RunningContractStateList.Select(m => m.company_name));

        state.OnContractPause();
        Engine.Run(1);
        Assert.True(Sent("port/hold_long_term_contract.php", "1` 801` 1` "));
        // Pausing sets hold to 1 on the client's contract and on the player's server member row.
        Assert.Equal(1, g.gl.UserAllianceContract[0].hold);
        Assert.Equal(1, Union.Members.Find(m => m.UserIdx == world.Player.UserIdx).Hold);
    }

    [Fact]
    public void TakeOverAndWithdrawContractsPassedToTheAlliance()
    {
        server::Server.LongContract own = world.LongContracts.Find(c => c.Idx == 702);
        own.AllianceId = 7;
        // At 499 points, one takeover brings the alliance to 500, which the asserts below tie to
        // level 2.
        Union.Point = 499;
        AllianceVC vc = OpenOwnAlliance();
        int long_contracts = g.gl.UserLongContractNum;
        vc.OnPassContractList();
        Engine.Run(1);
        AlliancePassContractListVC list = game.Find<AlliancePassContractListVC>();
        Assert.True(Sent("alliance/get_transfer_contract.php"));
        // Tab 0 holds a rival's passed contract, 751, and tab 1 holds the player's own, 702.
        Assert.Equal(751, list.PassContractList[0].Single().idx);
        Assert.Equal(702, list.PassContractList[1].Single().idx);

        list.SelectedShipType(0);
        AlliancePassContractListUnit row = game.Find<AlliancePassContractListUnit>();
        Assert.Equal("Nordsee Lines", row.textCompanyName.text);
        row.OnSelectUnit();
        game.WaitForMessage(239);
        game.PressOk();
        Assert.True(Sent("alliance/takeover_contract.php", "751` "));
        Assert.Equal(long_contracts + 1, g.gl.UserLongContractNum);
        // The taken-over contract is added after the player's existing long contracts.
        Assert.Equal(751, g.gl.UserLongContract[long_contracts].idx);
        Assert.Equal(world.Player.UserIdx, world.LongContracts.Find(c => c.Idx == 751).UserIdx);
        Assert.Equal(500, Union.Point);
        Assert.Equal(2, Union.Level);
        Assert.Equal(game.Message(236), game.ShownMessage());
        game.Find<MessageVC>().OnClose();
        Engine.Run(1);

        list.SelectedShipType(1);
        game.Find<AlliancePassContractListUnit>().OnSelectUnit();
        Assert.Equal(game.Message(241), game.ShownMessage());
        game.PressOk();
        // Selecting the player's own passed contract withdraws it after message 241. Its
        // AllianceId returns to 0 and the pass count to 0.
        Assert.True(Sent("alliance/cancel_transfer_contract.php", "702` "));
        Assert.Equal(0, own.AllianceId);
        Assert.Empty(list.PassContractList[1]);
        Assert.Equal(0, vc.pass_contract_num);
    }

    [Fact]
    public void LevelUpPopupShowsWhenTheAllianceLevelRises()
    {
        game.StartAtMainScreen();
        // The level is raised on the server only after the client has loaded, so opening the
        // alliance is where the client meets the rise. The popup shows the ship discount before
        // and after, and ALLIANCE_LEVEL then holds 3.
        Union.Level = 3;
        OpenAllianceButton();

        AllianceLevelUpVC popup = game.Find<AllianceLevelUpVC>();
        Assert.NotNull(popup);
        Assert.Equal(3, g.gl.User.alliance_level);
        Assert.Equal("1%", popup.textShipDiscountPrevious.text);
        Assert.Equal("2%", popup.textShipDiscountNext.text);
        Assert.Equal(3, PlayerPrefs.GetInt("ALLIANCE_LEVEL", 0));
    }

    [Fact]
    public void AllianceRefusals()
    {
        // Leaving: a master with members and no sub-master must hand over first.
        Union.SubMasterIdx = 0;
        OpenOwnAlliance().OnWithDraw();
        Assert.Equal(game.Message(237), game.ShownMessage());

        // Joining needs JoinAllianceTrust, creating needs StartAllianceExperience and Trust.
        SeedPlayerWithoutAlliance();
        // A trust of 50 is below the 100 in message 244, so both creating and joining are refused.
        world.Player.Trust = 50;
        game.StartAtMainScreen();
        OpenAllianceButton();
        AllianceListVC list = game.Find<AllianceListVC>();
        list.OnCreateAlliance();
        // Message 221 is filled with 5000 and 300, and no create window opens.
        Assert.Equal(string.Format(game.Message(221), 5000, 300), game.ShownMessage());
        Assert.Null(game.Find<CreateAllianceVC>());
        game.Find<MessageVC>().OnClose();
        Engine.Run(1);
        game.Find<AllianceListUnit>().OnShowAlliance();
        Engine.Run(1);
        game.Find<AllianceVC>().OnJoinAlliance();
        Assert.Equal(string.Format(game.Message(244), 100), game.ShownMessage());
    }
}
