/*
 * Drives the ranking, mail and company report screens against a server world that the shared
 * fixture resets before each test, and compares on-screen text with the world's seeded figures.
 * The helpers press a main-screen button and run the engine for one second, so the server reply
 * has landed before the view is read. Server calls are checked in the fixture's request log, where
 * each entry is the script path followed by its arguments, each set off by a backtick and a space.
 * The player's company is user 1001.
 */
extern alias server;
using System.Linq;
using UnityEngine;
using Xunit;
using World = server::Server.World;

[Collection("Game")]
public class InfoTests
{
    readonly GameFixture game;
    readonly World world;

    public InfoTests(GameFixture game)
    {
        this.game = game;
        world = game.ResetWorld();
    }

    /// <summary>
    /// Logs in to the main screen first, unlike OpenRank, which expects the main screen to be up
    /// already.
    /// </summary>
    ReportVC OpenReport()
    {
        game.StartAtMainScreen();
        g.game_main_vc.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.REPORT);
        Engine.Run(1);
        return game.Find<ReportVC>();
    }

    RankVC OpenRank()
    {
        g.game_main_vc.OnTouchUpperButton((int)Global.MAINUPPERBUTTON.RANK);
        Engine.Run(1);
        return game.Find<RankVC>();
    }

    // The index of a company's row in the ranking reply (tab 0, by value).
    static int RowOf(RankVC rank, int user_idx)
    {
        // Only the first 100 rows are searched, and First throws when none of them belongs to
        // user_idx, which fails the test.
        return Enumerable.Range(0, 100).First(i => rank.rankInfo[0, i].user_idx == user_idx);
    }

    static RankUnit OwnRow()
    {
        // Finds the player's row by its displayed company name among active rows only, and First
        // throws if that row isn't shown.
        return Engine.Objects.Select(o => o.GetComponent<RankUnit>()).First(u => u != null && u.gameObject.activeSelf && u.textName.text == "Haneul Shipping");
    }

    [Fact]
    public void Rankings()
    {
        // Set before login, so the ranking that the server sends already carries the player's
        // traffic.
        world.Player.TotalVolume = 4500;
        game.StartAtMainScreen();
        RankVC rank = OpenRank();
        Assert.Contains(game.Requests, r => r.StartsWith("info/get_rank_1.php` "));

        // By value: Nordsee 1,250M and Atlantica 960M are ahead of the player's 780M.
        Assert.Equal("3", rank.textMyRank.text);
        Assert.Equal("Haneul Shipping", rank.textMyName.text);
        Assert.Equal("780,000K", rank.textMyValue.text);
        Assert.Equal("6 / 350,000 ton", rank.textMyShips.text);
        Assert.Equal("3", OwnRow().textRank.text);
        Assert.Equal("2", OwnRow().textFinish.text);

        // By traffic: only Nordsee's 5,200 t is ahead of the player's 4,500 t.
        rank.OnChangeSortBy(1);
        Engine.Run(1);
        Assert.Equal("2", rank.textMyRank.text);
        // 4,500 t reads as 4K, so the thousands are cut off rather than rounded.
        Assert.Equal("4K ton", rank.textMyTraffic.text);
        Assert.Equal("2", OwnRow().textRank.text);
        Assert.Equal(new Vector2(440f, -4f), rank.rectSelectedButton.anchoredPosition);
    }

    [Fact]
    public void Mail()
    {
        game.StartAtMainScreen();
        // The seeded world has unread mail, so the flag and its marker are up right after login.
        Assert.True(g.gl.IsNewMail);
        Assert.True(g.game_main_vc.objNewMail.activeSelf);

        g.game_main_vc.OnTouchUpperButton((int)Global.MAINUPPERBUTTON.MAIL);
        Engine.Run(1);
        MailVC mail = game.Find<MailVC>();
        Assert.Same(mail, g.mail_vc);
        // Opening the mail box clears both the marker here and the NewMail flag in the server
        // world.
        Assert.False(g.game_main_vc.objNewMail.activeSelf);
        Assert.False(world.Player.NewMail);
        Assert.Equal(new[] { "Sakura Kaiun", "Nordsee Lines" }, mail.MailList.Select(m => m.company_name));
        Assert.Contains(Engine.Objects.Select(o => o.GetComponent<MailListUnit>()), u => u != null && u.textMessage.text == "Shall we share the Yokohama contract?");
        mail.OnClose();
        Engine.Run(1);
        Assert.Null(g.mail_vc);

        RankVC rank = OpenRank();
        // RowOf maps user 1002 to its row, because the row order depends on the ranking.
        rank.OnResendMail(RowOf(rank, 1002));
        Engine.Run(1);
        SendMailVC send = game.Find<SendMailVC>();
        Assert.Equal("Nordsee Lines (Hans)", send.textReceiver.text);
        send.inputMessage.text = "Thank you, Hans.";
        send.OnSend();
        Engine.Run(1);
        // The server stores the mail from the player (1001) to user 1002 with the typed text, and
        // the send window then closes itself.
        Assert.Contains(world.Mails, m => m.ReceiverIdx == 1002 && m.SenderIdx == 1001 && m.Message == "Thank you, Hans.");
        Assert.Null(game.Find<SendMailVC>());
        // After a mail to one receiver, the client's credit is expected to read 120; in the
        // send-to-all test, MailToAllCredit is deducted instead.
        Assert.Equal(120, g.gl.User.credit);
    }

    [Fact]
    public void MailToAllCostsCreditsOrIsRefused()
    {
        // Ten credits are too few for a mail to all.
        world.Player.Credit = 10;
        game.StartAtMainScreen();
        RankVC rank = OpenRank();
        rank.OnResendMail(0);
        Engine.Run(1);
        SendMailVC send = game.Find<SendMailVC>();
        send.toggleToAll.isOn = true;
        send.inputMessage.text = "Season's greetings.";
        game.MarkRequests();
        send.OnSend();
        Engine.Run(1);
        Assert.StartsWith("You don't have enough credits", game.Find<MessageVC>().textMessage.text);
        // The refusal happens in the client, because no send request reaches the server.
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("message/send_mail.php"));
        game.Find<MessageVC>().OnClose();

        world.Player.Credit = 100;
        // Both copies are raised, since the client checks its own credit before anything is sent.
        g.gl.User.credit = 100;
        send.OnSend();
        Engine.Run(1);
        Assert.Equal(100 - g.gl.MailToAllCredit, g.gl.User.credit);
        // One mail for each company in the seeded world, four in all, each from the player.
        Assert.Equal(4, world.Mails.Count(m => m.SenderIdx == 1001 && m.Message == "Season's greetings." && world.Companies.Any(c => c.UserIdx == m.ReceiverIdx)));
    }

    [Fact]
    public void CompanyReport()
    {
        ReportVC report = OpenReport();

        // Financial: last quarter against the one before (world.txt's account book).
        Assert.Equal("57,000K", report.textTotalProfit.text);
        Assert.Equal("+ 6,500K", report.textTotalProfitChange.text);
        Assert.Equal("39,000K", report.textTotalExpense.text);
        // Profit is income less expense: 57,000K - 39,000K = 18,000K.
        Assert.Equal("18,000K", report.textProfit.text);
        Assert.Equal("+ 4,500K", report.textProfitChange.text);
        Assert.Equal("760,000K", report.textProfitCompanyValue.text);
        Assert.Equal("$45,000K", report.textBuyShip.text);

        report.OnTab(1);
        // Cast to long before summing, so the total ship value cannot overflow int.
        long ships_value = world.Ships.Where(s => s.OwnerIdx == 1001).Sum(s => (long)s.Value);
        Assert.Equal("$" + ships_value.ToString("N0"), report.textShipsValue.text);
        Assert.Equal("780,000,000", report.textTotalCompanyValue.text);
        Assert.Equal("6", report.textShips.text);
        Assert.Equal(world.Branches.Count(b => b.UserIdx == 1001).ToString(), report.textBranch.text);

        report.OnTab(2);
        Assert.True(report.FrameSubWindow[2].activeSelf);
        Assert.False(report.FrameSubWindow[0].activeSelf);
        ReportFrameWorldEconomy economy = game.Find<ReportFrameWorldEconomy>();
        Assert.Equal("106", economy.textWorldEconomy.text);
        Assert.Equal("112", economy.textLocalEconomys[0].textEconomy.text);
        Assert.Equal("87", economy.textLocalEconomys[5].textEconomy.text);
    }

    [Fact]
    public void Graphs()
    {
        ReportVC report = OpenReport();
        report.OnTab(2);
        game.Find<ReportFrameWorldEconomy>().OnEconomyGraph(3);
        Engine.Run(1);
        WorldEconomyGraphVC economy = game.Find<WorldEconomyGraphVC>();
        // One line a region on one scale from the lowest (0.875) to the highest (1.125) level.
        Assert.Equal(8, economy._EconomyGraph._RectGraphFrame.GetComponentsInChildren<RectTransform>().Count(t => t.name == "graph point"));
        // The axis runs from 85 to 115, the multiples of five just outside 87.5 and 112.5.
        Assert.Equal("85", economy._EconomyGraph.textYGrid.First().text);
        Assert.Equal("115", economy._EconomyGraph.textYGrid.Last().text);
        economy.OnClose();

        report.OnCompanyGraph();
        Engine.Run(1);
        CompanyGraphVC company = game.Find<CompanyGraphVC>();
        Assert.Equal("780,000,000", company.textValue.text);
        Assert.Equal("120,000", company.textWeight.text);
        Assert.Equal(1, company._ValueGraph._RectGraphFrame.GetComponentsInChildren<RectTransform>().Count(t => t.name == "graph point"));
        Assert.Equal("500,000K", company._ValueGraph.textYGrid.First().text);
        Assert.Equal("800,000K", company._ValueGraph.textYGrid.Last().text);
        // Volume bars, oldest left: the last quarter (410,000 t) is the rightmost and tallest.
        float[] bars = company._TonGraph.stickGraph.Select(b => b.rectTransform.sizeDelta.y).ToArray();
        Assert.Equal(40, bars.Length);
        // The failure message lists every bar height. Bar 34 must have some height while bar 33 is
        // flat, which marks where the volume history starts from the left.
        Assert.True(bars[39] > bars[38] && bars[38] > bars[37] && bars[34] > 0, string.Join(",", bars));
        Assert.Equal(0f, bars[33]);
    }
}
