/*
 * xUnit tests that drive the game client through GameFixture against a server whose world they
 * seed and read directly, covering registration, company creation, play mode choice, the tutorial,
 * Google Play sign-in checks and renames. Each test waits with game.RunUntil for a scene or window
 * and moves time with Engine.Run, then checks three things: the client's globals under g, the
 * server world, and game.Requests, where each request is the php path followed by its fields, each
 * after "` ". RegisterNewPlayer then CreateCompany take a new install to the main screen and must
 * run in that order. SeedPlayer and StartSignedIn set up the sign-in cases.
 */
extern alias server;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ServerPlayer = server::Server.Player;

/// <summary>
/// xUnit shares the GameFixture across the "Game" collection and runs those tests one at a time. It
/// builds a new AccountTests for every test, so this constructor gives each test a freshly reset
/// world.
/// </summary>
[Collection("Game")]
public class AccountTests
{
    readonly GameFixture game;

    public AccountTests(GameFixture game)
    {
        this.game = game;
        game.ResetWorld();
    }

    bool InScene(string name)
    {
        return SceneManager.GetActiveScene().name == name;
    }

    /// <summary>
    /// Gives null when no server player has that id, which SeedPlayer relies on to decide whether
    /// to add one.
    /// </summary>
    ServerPlayer ServerPlayerOf(string user_id)
    {
        return game.Server.World.Players.Find(p => p.UserId == user_id);
    }

    // A new install registers the nickname and reaches the CompanyProfile scene.
    void RegisterNewPlayer(string nickname)
    {
        game.StartGame(new_install: true);
        // The number is RunUntil's limit. A false result fails the Assert, and where the client
        // log is joined into the message it shows how far the client got.
        Assert.True(game.RunUntil(() => game.Find<RegisterNicknameVC>() != null, 20), "no nickname window");
        game.Find<RegisterNicknameVC>().inputFieldName.text = nickname;
        game.Find<RegisterNicknameVC>().OnRegister();
        // The company profile counts as open only when the scene has switched and its view object
        // exists, since either can come first.
        Assert.True(game.RunUntil(() => InScene("CompanyProfile") && game.Find<CompanyProfile>() != null, 20), "no company profile: " + string.Join("\n", game.Log));
    }

    // Names the new company, picks port 3 as headquarters and waits for the main screen.
    void CreateCompany(string company_name)
    {
        game.Find<CompanyProfile>().inputFieldCompanyName.text = company_name;
        game.Find<CompanyProfile>().OnColor(0);
        game.Find<CompanyProfile>().OnOk();
        Assert.True(game.RunUntil(() => InScene("Headquarter") && game.Find<WorldMapVC>() != null, 20), "no headquarter map");
        Engine.Run(0.5f);
        // Port 3 becomes the headquarters, which the company test later finds as main_port on the
        // client and MainPort on the server.
        game.Find<WorldMapVC>().OnTouchPort(3);
        game.Find<WorldMapVC>().OnConfirm();
        // The main screen counts as ready once the GameMain scene is active and g.money_vc is set.
        Assert.True(game.RunUntil(() => InScene("GameMain") && g.money_vc != null, 30), "the main screen did not open: " + string.Join("\n", game.Log));
        Engine.Run(1);
    }

    [Fact]
    public void EmptyOrTakenNicknameIsRefusedAndNothingIsStored()
    {
        game.StartGame(new_install: true);
        Assert.True(game.RunUntil(() => game.Find<RegisterNicknameVC>() != null, 20), "no nickname window");
        RegisterNicknameVC vc = game.Find<RegisterNicknameVC>();

        // A name of only spaces is refused on the client with message 4, before any register
        // request goes out.
        vc.inputFieldName.text = "  ";
        vc.OnRegister();
        Engine.Run(1);
        Assert.Equal(game.Message(4), game.Find<MessageVC>().textMessage.text);
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("account/register_user.php"));
        game.Find<MessageVC>().OnClose();
        Engine.Run(1);

        // This name passes the client's check but the server refuses it. Message 5 comes back, no
        // user id is stored and the nickname window stays open.
        vc.inputFieldName.text = "Hans";
        vc.OnRegister();
        Assert.True(game.RunUntil(() => game.Find<MessageVC>() != null, 10), "no refusal");
        Assert.Equal(game.Message(5), game.Find<MessageVC>().textMessage.text);
        Assert.Equal(string.Empty, PlayerPrefs.GetString("CHECK_USER_ID", string.Empty));
        Assert.NotNull(game.Find<RegisterNicknameVC>());
    }

    [Fact]
    public void PaidAccountChoosesThePlayModeAndLogsInInIt()
    {
        ServerPlayer p = game.Server.World.Player;
        // With PaidAccount 1 and PlayMode -1 the login stops at the play mode window instead of
        // going straight to the main screen.
        p.PaidAccount = 1;
        p.PlayMode = -1;
        game.StartGame();
        Assert.True(game.RunUntil(() => game.Find<SelectPlayModeVC>() != null, 20), "no play mode window");
        Assert.Equal(1, g.gl.User.paid_account);
        game.Find<SelectPlayModeVC>().OnSelectMode(1);
        Assert.True(game.RunUntil(() => InScene("GameMain") && g.money_vc != null, 30), "the main screen did not open");

        Assert.Equal(1, g.gl.PlayMode);
        // The chosen mode 1 is the first field of select_play_mode, and the login that follows
        // sends 0, 1 and 7 as its first three fields.
        Assert.Contains(game.Requests, r => r.StartsWith("login/select_play_mode.php` 1` "));
        Assert.Contains(game.Requests, r => r.StartsWith("login/check_login_3.php` 0` 1` 7` "));
    }

    [Fact]
    public void NewCompanyGetsItsProfileAndHeadquartersThenTheMainScreen()
    {
        RegisterNewPlayer("Captain Park");
        string user_id = PlayerPrefs.GetString("CHECK_USER_ID");
        ServerPlayer p = ServerPlayerOf(user_id);
        // The new id is ten characters, the same length as seeded ids such as ST00000001.
        Assert.Equal(10, user_id.Length);
        Assert.Equal(p.Password, PlayerPrefs.GetString("CHECK_USER_PW"));
        Assert.Equal("Captain Park", p.Nickname);
        Assert.Contains(game.Requests, r => r.StartsWith("account/register_user.php` Captain Park"));
        // The login ends with the new id and password as its last two fields.
        Assert.Contains(game.Requests, r => r.StartsWith("login/check_login_3.php") && r.EndsWith(user_id + "` " + p.Password));

        CreateCompany("Park Lines");
        Assert.Equal("Park Lines", g.gl.User.company_name);
        Assert.Equal("Park Lines", g.money_vc.textCompanyName.text);
        Assert.Equal(3, g.gl.User.main_port);
        Assert.Equal(3, p.MainPort);
        Assert.Equal(game.Server.World.SettingLong("start_credit"), g.gl.User.credit);
        // The server keeps the ship colour as one integer, with the first component lowest. For
        // example, components 10, 20 and 30 give 10 + 20*256 + 30*65536 = 1971210.
        Assert.Equal(p.Color0, g.gl.User.company_ship_color[0, 0] + g.gl.User.company_ship_color[0, 1] * 256 + g.gl.User.company_ship_color[0, 2] * 65536);

        // The same view in game, from the settings panel.
        g.game_main_vc.OnTouchSettingButton(0);
        Engine.Run(0.5f);
        // Only the name changes here. OK must close the profile and update both the server's
        // CompanyName and the main screen label.
        game.Find<CompanyProfile>().inputFieldCompanyName.text = "Park Ocean Lines";
        game.Find<CompanyProfile>().OnOk();
        Assert.True(game.RunUntil(() => game.Find<CompanyProfile>() == null, 10), "the profile did not close");
        Assert.Equal("Park Ocean Lines", p.CompanyName);
        Assert.Equal("Park Ocean Lines", g.money_vc.textCompanyName.text);
    }

    [Fact]
    public void TutorialRunsToItsEndAndTheNextLoginStartsWithoutIt()
    {
        // On these steps OnNext does not advance; they wait for updateNextTutorial from the screen
        // that sees the action. Step 72 is the last of them, and the run ends there.
        int[] action_steps = { 10, 16, 18, 20, 22, 24, 26, 32, 38, 40, 42, 44, 52, 56, 58, 64, 66, 68, 72 };
        RegisterNewPlayer("Captain Choi");
        CreateCompany("Choi Lines");
        Assert.NotNull(g.tutorial_mgr);
        Assert.True(g.gl.TutorialOn);

        // Notes go on by the Next button; the screens that see an action step call updateNextTutorial.
        while (g.gl.TutorialOn)
        {
            int step = g.gl.TutorialIdx;
            if (action_steps.Contains(step))
            {
                // Pressing Next on an action step leaves the index unchanged, which the Assert
                // checks, and updateNextTutorial then moves it on.
                g.tutorial_mgr.OnNext();
                Assert.Equal(step, g.gl.TutorialIdx);
                g.tutorial_mgr.updateNextTutorial();
            }
            else
            {
                g.tutorial_mgr.OnNext();
            }
            // Every pass must raise the index or end the tutorial, so a stuck step fails here
            // instead of looping forever.
            Assert.True(g.gl.TutorialIdx > step || !g.gl.TutorialOn);
        }
        Assert.Equal(72, g.gl.TutorialIdx);
        Assert.True(game.RunUntil(() => g.tutorial_mgr == null, 10), "the tutorial did not close");
        Assert.True(g.gl.TutorialDone);
        // The finished flag is stored on the server player too, which is why the re-login below
        // does not start the tutorial again.
        Assert.True(ServerPlayerOf(g.gl.UserID).TutorialDone);

        // A relogin passes through the Title scene before GameMain opens again.
        g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.RELOGIN);
        Assert.True(game.RunUntil(() => InScene("Title"), 10));
        Assert.True(game.RunUntil(() => InScene("GameMain") && g.money_vc != null, 30), "no re-login");
        Engine.Run(1);
        Assert.Null(g.tutorial_mgr);
        Assert.False(g.gl.TutorialOn);
    }

    [Fact]
    public void ANewShipArrivesInPortThroughTheTutorialsPortSteps()
    {
        RegisterNewPlayer("Captain Seo");
        CreateCompany("Seo Lines");
        // Steps below 10 are plain notes that OnNext alone advances; 10 is the first action step
        // in the list the tutorial test uses.
        while (g.gl.TutorialIdx < 10)
        {
            g.tutorial_mgr.OnNext();
        }

        // The shipyard, and a rush order paid from the start credit.
        g.game_main_vc.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.BUY_SHIP);
        Engine.Run(0.5f);
        // A message may come up when the shipyard button is pressed; it is confirmed only when it
        // is there.
        if (game.Find<MessageVC>() != null)
        {
            game.PressOk();
        }
        Assert.True(game.RunUntil(() => game.Find<BuyShipVC>() != null, 10), "no shipyard");
        g.tutorial_mgr.OnNext();
        g.tutorial_mgr.OnNext();
        game.Find<BuyShipVC>().OnBuy();
        game.Find<BuyShipVC>().OnConfirmBuy(1);
        // WaitForMessage returns the message window with that number, which is closed through its
        // button's listener so the click path runs.
        game.WaitForMessage(82).buttonClose.onClick.Invoke();
        game.Find<BuyShipVC>().OnWorldMap();
        // Leaving the shipyard by the world map returns to GameMain, and by then the tutorial has
        // reached step 22.
        Assert.True(game.RunUntil(() => InScene("GameMain") && g.gl.TutorialIdx == 22, 10), "not back on the main screen");

        // Its delivery notice opens the deployment map; the headquarters port takes it.
        Assert.True(game.RunUntil(() => game.Find<ShipActionListUnit>() != null, 10), "no delivery notice");
        game.Find<ShipActionListUnit>().buttonConfirm.onClick.Invoke();
        Engine.Run(0.5f);
        game.Find<WorldMapVC>().OnTouchPort(3);
        game.Find<WorldMapVC>().OnConfirm();
        Assert.True(game.RunUntil(() => InScene("Port") && g.port_vc != null, 10), "the port did not open");
        Engine.Run(0.5f);
        // The port opened is 3, the headquarters picked in CreateCompany, and it is the first
        // field of the port data request.
        Assert.Contains(game.Requests, r => r.StartsWith("port/get_port_data_3.php` 3` 1` "));
        Assert.Equal(28, g.gl.TutorialIdx);
        Assert.Equal(0, g.gl.SelectedShipIdx);
        Assert.False(g.port_vc._ShipInfo.gameObject.activeSelf);
        Assert.Null(game.Find<RegisterNicknameVC>());

        // Notes 28 and 30, then step 32 asks the name.
        g.tutorial_mgr.OnNext();
        g.tutorial_mgr.OnNext();
        game.Rename("Seo Star");
        // Seven and a half seconds of engine time pass before the checks; by then the rename has
        // moved the tutorial to 34 and the completion window names the ship.
        Engine.Run(7.5f);
        Assert.Equal(34, g.gl.TutorialIdx);
        Assert.Equal("The 10,000 t Bulk Carrier Seo Star has been delivered.", game.Find<BuyPortCompleteVC>().textMessage.text);
        Assert.Equal("Seo Star", g.port_vc._ShipInfo.textShipName.text);
        Assert.Equal((int)Global.SHIP_STATUS.ANCHOR, g.gl.UserShip[0].status);
        Assert.Equal((int)Global.SHIP_STATUS.ANCHOR, game.Server.World.Ships.Find(s => s.Name == "Seo Star").Status);
    }

    // A second player of the seeded world, with a company, for the sign-in cases.
    ServerPlayer SeedPlayer(string user_id, string social_id)
    {
        ServerPlayer p = ServerPlayerOf(user_id);
        if (p == null)
        {
            // UserIdx grows with the player count, so seeds in one test get different indices. For
            // example, with 4 players the first seed gets 3004 and the next 3005. An existing
            // player is reused and only its SocialId is reset.
            p = new ServerPlayer { UserId = user_id, Password = "pw" + user_id, UserIdx = 3000 + game.Server.World.Players.Count, Nickname = "Nick " + user_id, CompanyName = "Lines " + user_id, MainPort = 0, TutorialDone = true, CurrentTime = 2025031500, Cash = 1000000, Value = 1000000 };
            game.Server.World.Players.Add(p);
        }
        p.SocialId = social_id;
        return p;
    }

    /// <summary>
    /// The stored id and password are written after StartGame has begun the new install, and the
    /// sign-in cases below rely on the login finding them. A null user_id leaves none, which is the
    /// no_userid case.
    /// </summary>
    void StartSignedIn(string user_id, string player_id)
    {
        game.StartGame(new_install: true, player_id: player_id);
        if (user_id != null)
        {
            PlayerPrefs.SetString("CHECK_USER_ID", user_id);
            PlayerPrefs.SetString("CHECK_USER_PW", ServerPlayerOf(user_id).Password);
        }
    }

    [Fact]
    public void GooglePlayAccountIsCheckedAtLogin()
    {
        // check_account_ok: the seeded player's own account.
        game.StartGame(player_id: "player-0001");
        Assert.True(game.RunUntil(() => InScene("GameMain") && g.money_vc != null, 30), "no login");
        // The check sends the signed-in player id and then the id of the account on this device.
        Assert.Contains(game.Requests, r => r.StartsWith("login/check_account.php` 1` player-0001` ST00000001"));

        // exist_social_id on a device with another account: confirm 12, then the typed "yes".
        SeedPlayer("ST00009001", "");
        StartSignedIn("ST00009001", "player-0001");
        game.WaitForMessage(12).buttonOk.onClick.Invoke();
        Assert.True(game.RunUntil(() => game.Find<DoubleConfirmMessageVC>() != null, 5), "no double confirm");
        DoubleConfirmMessageVC confirm = game.Find<DoubleConfirmMessageVC>();
        // The confirm button stays disabled for any text but "yes", which is checked both ways.
        confirm.inputFieldConfirm.text = "ok";
        confirm.OnInputEditEnd();
        Assert.False(confirm.buttonOk.enabled);
        confirm.inputFieldConfirm.text = "yes";
        confirm.OnInputEditEnd();
        Assert.True(confirm.buttonOk.enabled);
        confirm.buttonOk.onClick.Invoke();
        Assert.True(game.RunUntil(() => InScene("GameMain") && g.money_vc != null, 30), "no login after the copy");
        // After the copy, the device holds ST00000001, the account already tied to player-0001,
        // instead of ST00009001.
        Assert.Equal("ST00000001", PlayerPrefs.GetString("CHECK_USER_ID"));
        Assert.Contains(game.Requests, r => r.StartsWith("account/copy_social_account.php` 1` player-0001"));

        // empty_social: confirm 13 links the account.
        ServerPlayer linked = SeedPlayer("ST00009002", "");
        StartSignedIn("ST00009002", "player-9002");
        game.WaitForMessage(13).buttonOk.onClick.Invoke();
        // The link is made on the server by register_social_1, so the test waits on the server
        // player's SocialId.
        Assert.True(game.RunUntil(() => linked.SocialId == "player-9002", 10), "not linked");
        Assert.Contains(game.Requests, r => r.StartsWith("account/register_social_1.php` 1` player-9002` 0` ST00009002"));

        // Declined: SOCIAL_REJECTED is kept and the login goes on without the account.
        SeedPlayer("ST00009003", "");
        StartSignedIn("ST00009003", "player-9003");
        game.WaitForMessage(13).buttonCancel.onClick.Invoke();
        Assert.True(game.RunUntil(() => InScene("GameMain") && g.money_vc != null, 30), "no login after declining");
        // SOCIAL_REJECTED is stored as 1, and the server player's SocialId stays empty.
        Assert.Equal(1, PlayerPrefs.GetInt("SOCIAL_REJECTED", 0));
        Assert.Equal("", ServerPlayerOf("ST00009003").SocialId);

        // no_userid: a new install registers with the signed-in account.
        StartSignedIn(null, "player-9004");
        Assert.True(game.RunUntil(() => game.Find<RegisterNicknameVC>() != null, 20), "no nickname window");
        game.Find<RegisterNicknameVC>().inputFieldName.text = "Captain Yoon";
        game.Find<RegisterNicknameVC>().OnRegister();
        Assert.True(game.RunUntil(() => InScene("CompanyProfile"), 20), "no company profile");
        // The account made by this registration carries the signed-in player id as its SocialId.
        Assert.Equal("player-9004", ServerPlayerOf(PlayerPrefs.GetString("CHECK_USER_ID")).SocialId);
    }

    [Fact]
    public void RenamesGoThroughTheNameWindow()
    {
        game.StartAtMainScreen();
        ServerPlayer p = game.Server.World.Player;
        // InitView(4): the nickname, from the user profile, whose listener shows it. (InitView(2) is in
        // ShipyardTests' drill ship delivery, USE_CASE.AllianceName in AllianceTests' rename.)
        g.game_main_vc.OnTouchSettingButton(2);
        Engine.Run(0.5f);
        game.Find<UserProfileVC>().OnChangeNickname();
        game.Rename("Admiral Kim");
        Assert.Equal("Admiral Kim", game.Find<UserProfileVC>().textNickname.text);
        Assert.Equal("Admiral Kim", p.Nickname);
        Assert.Equal("Admiral Kim", g.gl.User.nickname);

        // InitView(3): a ship, from its detail window, whose listener shows the name.
        g.gl.SelectedShipIdx = 0;
        g.game_main_vc.OnLoadShipDetail1VC();
        Engine.Run(0.5f);
        game.Find<ShipDetail1VC>().OnChangeShipName();
        game.Rename("Sea Dragon");
        Assert.Equal("Sea Dragon", game.Find<ShipDetail1VC>().textName.text);
        Assert.Equal("Sea Dragon", g.gl.UserShip[0].name);
        // The server ship is looked up by owner and index so that only the player's own renamed
        // ship is checked.
        Assert.Equal("Sea Dragon", game.Server.World.Ships.Find(s => s.OwnerIdx == p.UserIdx && s.Idx == g.gl.UserShip[0].idx).Name);
        // The ship index and the new name must be consecutive fields of the rename request.
        Assert.Contains(game.Requests, r => r.StartsWith("ship/change_ship_name.php") && r.Contains("` " + g.gl.UserShip[0].idx + "` Sea Dragon` "));
    }
}
