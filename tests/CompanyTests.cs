/*
 * Drives the client's company screens against the in-process server and checks both sides after
 * each step. It covers licence and trust rewards with the bid-ban reset, the popups and daily
 * bonus chest at start, and the server's refusal of claims that break its rules. It also covers
 * saved settings and a language change, the profile's social link and history, and the ways a
 * company is left, continued or ended. Each test edits the server's player, starts the client at
 * the main screen, calls screen handlers directly, then advances the engine with Engine.Run or
 * game.RunUntil before asserting. Credit is compared with the value read just after start, so each
 * sum counts only this test's rewards and costs.
 */
extern alias server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Player = server::Server.Player;

/// <summary>
/// Tests in the "Game" collection share one GameFixture and do not run in parallel, which they need
/// because every test resets and drives the same game.
/// </summary>
[Collection("Game")]
public class CompanyTests
{
    /// <summary>
    /// The server-side player record; tests change it before StartAtMainScreen so the client loads
    /// the new values, or after it so that only the server sees them.
    /// </summary>
    readonly GameFixture game;
    readonly Player player;

    /// <summary>
    /// xUnit builds a new instance for every test, so ResetWorld runs before each one and no test
    /// sees another's changes.
    /// </summary>
    public CompanyTests(GameFixture game)
    {
        this.game = game;
        // Taken from the world just reset, so edits to player reach the record the server answers
        // from.
        player = game.ResetWorld().Player;
    }

    /// <summary>
    /// Closes whichever message box is on top through its close button, then runs the engine so
    /// that the next popup in a chain can open before the following assert.
    /// </summary>
    void PressClose()
    {
        game.Find<MessageVC>().buttonClose.onClick.Invoke();
        Engine.Run(1);
    }

    [Fact]
    public void CompanyStatusClaimsLicenceTrustRewardAndResetsBidBan()
    {
        // Experience 12000 with InAppSum 3 lets the licence be claimed (a later test shows 11999
        // refused), and Trust 40000 with TrustReward 0 lets the trust reward be claimed (39999
        // refused).
        player.Experience = 12000;
        player.Trust = 40000;
        player.InAppSum = 3;
        player.TrustReward = 0;
        // Any non-zero block time makes the status screen show the bid-ban frame asserted below.
        player.BidBlockTime = 2025040100;
        game.StartAtMainScreen();
        // Read after start, so the expected sums below are credit + 50 for the licence, + 80 once
        // the trust reward adds 30, then + 60 after the ban reset costs 20.
        int credit = g.gl.User.credit;

        g.money_vc.OnLoadCompanyStatusVC();
        Engine.Run(1);
        CompanyStatusVC status = game.Find<CompanyStatusVC>();
        Assert.True(status.FrameBidBlock.activeSelf);
        // The first OnGet claims the licence, because it is earnable, before any trust reward;
        // both client and server then hold licence 5.
        status.OnGet();
        Engine.Run(1);
        Assert.Equal(5, g.gl.User.license);
        Assert.Equal(5, player.License);
        Assert.Equal(g.sub_lang.getString("car_carrier_license"), game.Find<GetLicenseVC>().textLicenseType.text);
        // The licence screen adds its 50 credit only after it has run a little longer.
        Engine.Run(3);
        Assert.Equal(credit + 50, g.gl.User.credit);

        game.Find<GetLicenseVC>().OnClose();
        // With the licence taken, the same button now asks for the trust reward.
        status.OnGet();
        Engine.Run(4);
        Assert.Contains(game.Requests, r => r.StartsWith("company/get_trust_reward.php"));
        Assert.Equal(1, g.gl.User.trust_reward);
        Assert.Equal(credit + 80, g.gl.User.credit);
        // Nothing is left to claim, so the get button hides.
        Assert.False(status.buttonGet.gameObject.activeSelf);

        // The reset only goes ahead after the confirmation's OK; it clears the block time on the
        // client and hides the ban frame.
        status.OnResetBidBlockTime();
        Engine.Run(1);
        game.PressOk();
        Assert.Contains(game.Requests, r => r.StartsWith("company/reset_bid_block_time.php"));
        Assert.Equal(0, g.gl.User.bid_block_time);
        Assert.Equal(credit + 60, g.gl.User.credit);
        Assert.False(status.FrameBidBlock.activeSelf);
    }

    [Fact]
    public void CompanyStatusRefusesTrustRewardToFreeAccountAndBidBanResetWithoutCredit()
    {
        // InAppSum is left unchanged, so this account is treated as free and the get button stays
        // hidden even though trust and TrustReward qualify.
        player.Trust = 40000;
        player.TrustReward = 0;
        // 5 credit is too little for the ban reset, which costs 20 in the test above.
        player.Credit = 5;
        player.BidBlockTime = 2025040100;
        game.StartAtMainScreen();

        g.money_vc.OnLoadCompanyStatusVC();
        Engine.Run(1);
        CompanyStatusVC status = game.Find<CompanyStatusVC>();
        Assert.False(status.buttonGet.gameObject.activeSelf);

        status.OnResetBidBlockTime();
        Engine.Run(1);
        // Confirming the reset brings message 31 instead of a request, and its OK opens the store;
        // the server is never asked.
        game.PressOk();
        Assert.Equal(game.Message(31), game.ShownMessage());
        game.PressOk();
        Assert.NotNull(game.Find<InAppVC>());
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("company/reset_bid_block_time.php"));
    }

    [Fact]
    public void StartingPopupsChainIntoTheDailyBonusChestAndItsRetry()
    {
        // Each seeded value brings its own popup at start, and the asserts fix the order in which
        // they follow one another as each is closed.
        player.SkippedDays = 2.5f;
        player.Cash = -1000;
        player.LoginBonus = true;
        player.DailyBonusType = 1;
        // Type 1 pays this amount as company cash when the chest is opened.
        player.DailyBonusAmount = 3000000;
        game.Server.World.Settings["play_end_time"] = "2025010100";
        game.Server.World.FindAlliance(7).Level = 2;
        game.StartAtMainScreen();
        int credit = g.gl.User.credit;

        // SkippedDays 2.5f is shown with one decimal as "2.5".
        Assert.Equal(string.Format(game.Message(16), "2.5"), game.ShownMessage());
        PressClose();
        // Only the first ten characters of message 44 are compared.
        Assert.StartsWith(game.Message(44).Substring(0, 10), game.ShownMessage());
        PressClose();
        Assert.Equal(game.Message(46), game.ShownMessage());
        PressClose();
        game.Find<AllianceLevelUpVC>().OnClose();
        Engine.Run(1);
        // After the alliance level-up screen closes, the credit bonus shows "+5", and the chest
        // follows within 5.
        Assert.Equal("+5", game.Find<CreditBonusVC>().textCreditNum.text);
        Assert.True(game.RunUntil(() => game.Find<DailyBonusVC>() != null, 5));
        Assert.Equal(credit + 5, g.gl.User.credit);

        DailyBonusVC chest = game.Find<DailyBonusVC>();
        // The waits before and after each tap let the chest open before the cash is read.
        Engine.Run(5);
        chest.OnTouchBox();
        Engine.Run(4);
        // -1000 + 3000000 = 2999000 company cash after the first opening.
        Assert.Equal(-1000 + 3000000, g.gl.User.company_cash);
        // A retry asks for confirmation, and only its OK sends retry_daily_bonus.
        chest.OnTryAgain();
        Engine.Run(1);
        game.PressOk();
        Assert.Contains(game.Requests, r => r.StartsWith("login/retry_daily_bonus.php"));
        Engine.Run(5);
        chest.OnTouchBox();
        Engine.Run(4);
        // The retry draws a new bonus, so the second amount is added only when the client's new
        // bonus type is again 1; this keeps the expected cash right whichever type comes up.
        Assert.Equal(-1000 + 3000000 + (g.gl.DailyBonusType == 1 ? g.gl.DailyBonusAmount : 0), g.gl.User.company_cash);
        // Credit is the start value + 5 from the credit bonus, minus 10 for the retry.
        Assert.Equal(credit + 5 - 10, g.gl.User.credit);
        Assert.Equal(g.gl.User.company_cash, player.Cash);
        // Only one retry is offered; its button hides afterwards.
        Assert.False(chest.buttonTryAgain.gameObject.activeSelf);
    }

    [Fact]
    public void FirstLoginOfARealDayBringsTheDaysAwayTheLoginBonusAndTheChestOnce()
    {
        // Two days before today, in the yyyyMMdd form the login day uses, so the days-away message
        // shows "2.0".
        player.LastLoginDay = long.Parse(DateTime.Now.AddDays(-2).ToString("yyyyMMdd"));
        game.StartAtMainScreen();
        Assert.Equal(string.Format(game.Message(16), "2.0"), game.ShownMessage());
        Assert.Equal(2025031700, g.gl.CurrentTime);
        PressClose();
        Assert.NotNull(game.Find<CreditBonusVC>());
        Assert.True(game.RunUntil(() => game.Find<DailyBonusVC>() != null, 5));

        // A second start on the same real day shows no message and no credit bonus, while the
        // client clock is the same fixed value as after the first start.
        game.StartAtMainScreen();
        Assert.Null(game.ShownMessage());
        Assert.Null(game.Find<CreditBonusVC>());
        Assert.Equal(2025031700, g.gl.CurrentTime);
    }

    [Fact]
    public void StartingPopupsShowTimePassAndSendRetryWithoutCreditToTheStore()
    {
        // 2 credit with no reward credit is too little for the retry.
        player.Credit = 2;
        player.RewardCredit = 0;
        player.LoginBonus = true;
        // Type 2 gives a coupon rather than cash; an amount of 15 is shown as "15% off".
        player.DailyBonusType = 2;
        player.DailyBonusAmount = 15;
        // This setting brings message 19 at start instead of the usual first popup.
        game.Server.World.Settings["channel_proceed_time"] = "2027040100";
        game.StartAtMainScreen();

        Assert.Equal(game.Message(19), game.ShownMessage());
        PressClose();
        Assert.True(game.RunUntil(() => game.Find<DailyBonusVC>() != null, 5));
        DailyBonusVC chest = game.Find<DailyBonusVC>();
        Engine.Run(5);
        chest.OnTouchBox();
        Engine.Run(4);
        Assert.Equal("15% off", chest.textCouponValue.text);
        chest.OnTryAgain();
        Engine.Run(1);
        game.PressOk();
        // As in the bid-ban test, short credit brings message 31, whose OK opens the store without
        // sending the retry.
        Assert.Equal(game.Message(31), game.ShownMessage());
        game.PressOk();
        Assert.NotNull(game.Find<InAppVC>());
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("login/retry_daily_bonus.php"));
    }

    // The server judges each claim by its own figures, here at times lower than the client was shown.
    [Fact]
    public void CreditAndCashAreRefusedPastTheGamesRules()
    {
        player.Experience = 12000;
        player.Trust = 40000;
        player.InAppSum = 3;
        player.TrustReward = 0;
        player.LoginBonus = true;
        player.DailyBonusType = 1;
        player.DailyBonusAmount = 3000000;
        game.StartAtMainScreen();
        // Lowered only on the server after start, so the client still offers every claim while the
        // server's own figures refuse it.
        player.Credit = 5;
        player.Experience = 11999;
        // Kept to prove at the end that no refused claim changed the company's cash.
        long cash = player.Cash;
        // Closes through the view's OnClose rather than its button, then runs the engine so the
        // next tap starts from a clear screen.
        void CloseMessage()
        {
            game.Find<MessageVC>().OnClose();
            Engine.Run(1);
        }

        Assert.True(game.RunUntil(() => game.Find<DailyBonusVC>() != null, 5));
        DailyBonusVC chest = game.Find<DailyBonusVC>();
        Engine.Run(5);
        chest.OnTouchBox();
        Engine.Run(4);
        chest.OnTryAgain();
        Engine.Run(1);
        game.PressOk();
        // A refusal shows the server's reason code in brackets at the end of the message.
        Assert.EndsWith("[not_enough_credit]", game.ShownMessage());
        CloseMessage();
        chest.OnClose();
        Engine.Run(1);

        g.money_vc.OnLoadCompanyStatusVC();
        Engine.Run(1);
        CompanyStatusVC status = game.Find<CompanyStatusVC>();
        status.OnGet();
        Engine.Run(1);
        Assert.EndsWith("[license_not_earned]", game.ShownMessage());
        CloseMessage();
        // A second tap before the reply asks for the same licence again.
        player.Experience = 12000;
        status.OnGet();
        status.OnGet();
        Engine.Run(1);
        Assert.EndsWith("[license_not_earned]", game.ShownMessage());
        CloseMessage();
        // Two taps still give one licence: licence 5 and 5 + 50 credit.
        Assert.Equal(5, player.License);
        Assert.Equal(5 + 50, player.Credit);
        // One short of 40000, so the trust reward is refused and TrustReward stays 0.
        player.Trust = 39999;
        status.OnGet();
        Engine.Run(1);
        Assert.EndsWith("[trust_reward_not_earned]", game.ShownMessage());
        CloseMessage();
        Assert.Equal(0, player.TrustReward);

        g.game_mgr.LoadInAppVC(-1);
        // The store is only used after its first price text is filled, within 10.
        Assert.True(game.RunUntil(() => game.Find<InAppVC>() != null && game.Find<InAppVC>().textCost[0].text != "", 10));
        InAppVC store = game.Find<InAppVC>();
        // Editing credit is a request the server does not know, so it answers unknown_request.
        store.OnEditCredit();
        Engine.Run(1);
        Assert.EndsWith("[unknown_request]", game.ShownMessage());
        CloseMessage();
        store.OnEditCash();
        Engine.Run(1);
        // The cash edit's reply is closed without checking its text; the final cash assert shows
        // it changed nothing.
        CloseMessage();
        player.Credit = 5;
        // Three taps raise the exchange amount above what 5 credit can pay; message 181 is the
        // confirmation before the request.
        store.OnPlus();
        store.OnPlus();
        store.OnPlus();
        store.OnExchange();
        game.WaitForMessage(181).buttonOk.onClick.Invoke();
        Engine.Run(1);
        Assert.EndsWith("[not_enough_credit]", game.ShownMessage());
        CloseMessage();
        player.Credit = 100;
        // With 995 already exchanged, the server refuses with over_exchange_limit even though 100
        // credit would cover the amount.
        player.ExchangedCredit = 995;
        store.OnExchange();
        game.WaitForMessage(181).buttonOk.onClick.Invoke();
        Engine.Run(1);
        Assert.EndsWith("[over_exchange_limit]", game.ShownMessage());

        // No refused request changed the server's credit (100 as last set) or cash.
        Assert.Equal(100, player.Credit);
        Assert.Equal(cash, player.Cash);
    }

    [Fact]
    public void SettingsAreSavedOnCloseReadAtNextStartAndLanguageChangeLogsInAgain()
    {
        game.StartAtMainScreen();
        g.game_main_vc.OnTouchSettingButton(1);
        Engine.Run(1);
        OptionVC option = game.Find<OptionVC>();
        // Each handler changes one option; OnClose at the end is what saves them.
        option.OnGraphic(2);
        option.OnBGM();
        option.sliderEffect.value = 0.5f;
        option.OnEffectVolume();
        option.OnAutoPlay();
        option.OnShowOtherShip();
        option.OnLongContractDelayAlarm();
        // The tip flag is set to 1 first, so reading 0 after restart shows that OnShowGameTip
        // stored a new value.
        PlayerPrefs.SetInt("GAME_TIP_10", 1);
        option.OnShowGameTip();
        option.OnClose();

        // same_device keeps the saved options, which this start then reads back into the client.
        game.StartAtMainScreen(same_device: true);
        Assert.Equal(2, g.gl.GraphicLevel);
        Assert.Equal(0, g.gl.OnBGM);
        Assert.Equal(0.5f, g.gl.VolumeEffect);
        Assert.False(g.gl.AutoTimePlay);
        Assert.False(g.gl.ShowSpaceUserShip);
        Assert.False(g.gl.LongContractDelayAlarm);
        // The start alarm was not touched and stays on, unlike the three toggled options above.
        Assert.True(g.gl.LongContractStartAlarm);
        Assert.Equal(0, PlayerPrefs.GetInt("GAME_TIP_10", -1));

        g.game_main_vc.OnTouchSettingButton(1);
        Engine.Run(1);
        game.MarkRequests();
        Lang texts_before = g.sub_lang;
        // The new texts are loaded at once, then the client logs in again and returns to GameMain,
        // within 30 each.
        game.Find<OptionVC>().OnLanguage(3);
        Assert.NotSame(texts_before, g.sub_lang);
        Assert.True(game.RunUntil(() => game.Requests.Exists(r => r.StartsWith("login/load_user_data5_8.php")), 30));
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.money_vc != null, 30));
        Assert.Equal(3, g.gl.Language);
        Assert.Equal(3, PlayerPrefs.GetInt("CHECK_LANGUAGE", -1));
        // The language is kept on the client and on the server's player.
        Assert.Equal(3, player.Language);
    }

    [Fact]
    public void ProfileShowsTheCompanyLinksGooglePlayAndOpensHistoryAndCredits()
    {
        // Empty and unregistered, so the profile offers the social link button.
        player.SocialId = string.Empty;
        player.SocialRegistered = false;
        game.StartAtMainScreen();
        g.game_main_vc.OnTouchSettingButton(2);
        Engine.Run(1);
        UserProfileVC profile = game.Find<UserProfileVC>();
        Assert.Equal("Captain Kim", profile.textNickname.text);
        Assert.Equal("Haneul Shipping", profile.textCompanyname.text);
        Assert.Equal("2", profile.textStarPoint.text);

        // The client takes the id to register from this environment variable; the request then
        // carries it after the account fields.
        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", "player-0042");
        profile.OnSocialAccount();
        Engine.Run(1);
        game.PressOk();
        Assert.Contains(game.Requests, r => r.StartsWith("account/register_social_1.php` 1` player-0042` 0"));
        Assert.Equal(string.Format(game.Message(14), "GooglePlay"), game.ShownMessage());
        // The server keeps the id, and the link button hides for good.
        Assert.Equal("player-0042", player.SocialId);
        Assert.False(profile.buttonSocialAccount.gameObject.activeSelf);
        PressClose();

        profile.OnLoadFinishHistory();
        Engine.Run(1);
        FinishHistoryVC history = game.Find<FinishHistoryVC>();
        // With no finished games the history shows only its no_history text.
        Assert.True(history.textNoHistory.gameObject.activeSelf);
        Assert.Equal(g.sub_lang.getString("no_history"), history.textNoHistory.text);
        history.OnClose();

        profile.OnCredits();
        Engine.Run(1);
        Assert.Equal(g.sub_lang.getString("credits"), game.Find<CreditVC>().textTitle.text);
    }

    [Fact]
    public void ProfileTellsGooglePlayIdAlreadyTakenAndListsFinishedGames()
    {
        player.SocialId = string.Empty;
        player.SocialRegistered = false;
        player.FinishHistory = new List<server::Server.FinishedGame>
        {
            // One finished game, so the history shows a row instead of the empty text.
            new server::Server.FinishedGame { Space = 2, Channel = 5, CompanyName = "Old Haneul", Rank = 4, Value = 900000000, Ships = 8, Weight = 1200000, Star = 3, Date = 20240301 },
        };
        // Another player already holds this id, so registering it is refused with message 24 and
        // the player's SocialId stays empty.
        game.Server.World.Players.Add(new Player { UserId = "ST00000099", SocialId = "player-0099" });
        game.StartAtMainScreen();
        g.game_main_vc.OnTouchSettingButton(2);
        Engine.Run(1);
        UserProfileVC profile = game.Find<UserProfileVC>();

        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", "player-0099");
        profile.OnSocialAccount();
        Engine.Run(1);
        game.PressOk();
        Assert.Equal(string.Format(game.Message(24), "GooglePlay"), game.ShownMessage());
        Assert.Equal(string.Empty, player.SocialId);
        PressClose();

        profile.OnLoadFinishHistory();
        Engine.Run(1);
        FinishHistoryVC history = game.Find<FinishHistoryVC>();
        Assert.False(history.textNoHistory.gameObject.activeSelf);
        Assert.Equal("Old Haneul", game.Find<FinishHistoryUnit>().textCompany.text);
    }

    // Types "yes" in the double confirmation and presses its OK.
    void ConfirmTwice()
    {
        Engine.Run(1);
        DoubleConfirmMessageVC confirm = game.Find<DoubleConfirmMessageVC>();
        confirm.inputFieldConfirm.text = "yes";
        confirm.OnInputEditEnd();
        confirm.buttonOk.onClick.Invoke();
        // Every confirmed leave ends in the Title scene within 5.
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Title", 5));
    }

    [Fact]
    public void StartOverWithNewGameBankruptcyWithdrawOrContinueAfterTheEnd()
    {
        // Kept so the later parts can give the company its value back after the bankruptcy part.
        long value = player.Value;
        game.StartAtMainScreen();
        g.game_main_vc.OnTouchSettingButton(2);
        Engine.Run(1);
        game.Find<UserProfileVC>().OnNewGame();
        ConfirmTwice();
        // The second field of remove_userinfo_in_channel_1 tells the cases apart: 0 here for a new
        // game, 1 for bankruptcy and 2 for a withdrawal below.
        Assert.Contains(game.Requests, r => r.StartsWith("change_user_info/remove_userinfo_in_channel_1.php` 0` ST00000001"));
        // A new game also resets these client prefs to 0.
        Assert.Equal("0", PlayerPrefs.GetString("CHECK_ALARM_DATE", ""));
        Assert.Equal(0, PlayerPrefs.GetInt("ALLIANCE_LEVEL", -1));
        Assert.False(player.HasCompany);

        player.HasCompany = true;
        // A negative company value brings message 45 at start; closing it goes to Title and sends
        // case 1.
        player.Value = -1;
        game.StartAtMainScreen();
        Assert.Equal(game.Message(45), game.ShownMessage());
        PressClose();
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Contains(game.Requests, r => r.StartsWith("change_user_info/remove_userinfo_in_channel_1.php` 1` ST00000001"));

        player.HasCompany = true;
        player.Value = value;
        // An ended game opens its complete screen at start, and without single play mode the
        // continue button stays hidden.
        player.GameEnd = true;
        game.StartAtMainScreen();
        Assert.NotNull(game.Find<GameCompleteVC>());
        Assert.False(g.game_main_vc.buttonContinue.gameObject.activeSelf);
        g.game_main_vc.OnWithdrawFromChannel();
        ConfirmTwice();
        Assert.Contains(game.Requests, r => r.StartsWith("change_user_info/remove_userinfo_in_channel_1.php` 2` ST00000001"));
        // Withdrawing after the end records the company in the finished history as its only entry.
        Assert.Equal("Haneul Shipping", Assert.Single(player.FinishHistory).CompanyName);

        player.HasCompany = true;
        player.GameEnd = true;
        // Play mode 1 lets an ended game continue: continue_single_play is sent, the client
        // returns to Title and logs in again, and the game is no longer ended.
        player.PlayMode = 1;
        game.StartAtMainScreen();
        Assert.True(g.gl.IsGameEnd);
        g.game_main_vc.OnContinueGame();
        Assert.True(game.RunUntil(() => game.Requests.Exists(r => r.StartsWith("change_user_info/continue_single_play.php")) && SceneManager.GetActiveScene().name == "Title", 5));
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.money_vc != null, 30));
        Assert.False(g.gl.IsGameEnd);
    }

    [Fact]
    public void GameEndsAtChannelEndTimeWithResultsAndEndingThenMainScreenLocked()
    {
        // One minute ahead on the client's clock at start, so the game has not yet ended.
        game.Server.World.Settings["channel_end_time"] = "now+1m";
        game.StartAtMainScreen();
        Assert.False(g.gl.IsGameEnd);
        // By the time the client's clock reaches the end, the server's channel has ended.
        game.Server.World.Settings["channel_end_time"] = "now-1m";

        Assert.True(game.RunUntil(() => game.Find<GameEndProcessingVC>() != null, 65));
        // The processing screen counts down from "0:20" before the results.
        Assert.Equal("0:20", game.Find<GameEndProcessingVC>().textRemainingTime.text);
        Assert.True(game.RunUntil(() => game.Find<GameCompleteVC>() != null, 40));
        Assert.True(g.gl.IsGameEnd);
        // Two user-data loads by then.
        Assert.Equal(2, game.Requests.FindAll(r => r.StartsWith("login/load_user_data1_10.php")).Count);
        Engine.Run(1);
        GameCompleteVC complete = game.Find<GameCompleteVC>();
        Assert.Equal("Haneul Shipping", complete.textCompanyName.text);
        Assert.True(game.RunUntil(() => complete.buttonNext.gameObject.activeSelf, 40));

        // The results lead to the ending in the Port scene, with the money bar hidden until the
        // return to GameMain.
        complete.Next();
        Assert.True(game.RunUntil(() => game.Find<EndingVC>() != null, 5));
        Engine.Run(1);
        Assert.Equal("Port", SceneManager.GetActiveScene().name);
        EndingVC ending = game.Find<EndingVC>();
        Assert.False(g.money_vc.gameObject.activeSelf);
        Assert.True(game.RunUntil(() => ending.buttonNext.gameObject.activeSelf, 60));
        ending.Next();
        Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.game_main_vc != null, 5));
        Engine.Run(1);
        Assert.True(g.money_vc.gameObject.activeSelf);
        // Back on the main screen after the end, the store and alliance buttons and the game
        // clock's play/pause stay locked.
        Assert.False(g.game_main_vc.buttonBottom[(int)Global.MAINBOTTOMBUTTON.STORE].enabled);
        Assert.False(g.game_main_vc.buttonBottom[(int)Global.MAINBOTTOMBUTTON.ALLIANCE].enabled);
        Assert.False(g.game_timer.buttonPlayPause.interactable);
    }
}
