/*
 * Drives the in-app store through the client's UI handlers and checks three things together: the
 * requests the client sent, the server-side Player record reached through the server alias, and
 * the client's g.gl.User copy. Each test gets a fresh world from the constructor. OpenStore starts
 * the game clock before opening the store. That makes the zero speed in OpenTheStore, and the
 * normal speed after closing in StoreHelpAndClose, evidence that the store itself pauses and
 * resumes the clock.
 */
extern alias server;
using System.Linq;
using UnityEngine;
using Xunit;
using Player = server::Server.Player;

[Collection("Game")]
public class StoreTests
{
    readonly GameFixture game;
    readonly Player player;

    public StoreTests(GameFixture game)
    {
        this.game = game;
        // ResetWorld returns the world whose Player the assertions compare against, so every test
        // reads the record as it is after the reset.
        player = game.ResetWorld().Player;
    }

    // With the game clock running, the STORE button, up to the prices shown.
    InAppVC OpenStore()
    {
        game.StartAtMainScreen();
        game.Find<GameTimer>().OnPlayPause();
        // Marking here means later request checks see only traffic from opening the store onward,
        // not the requests made while reaching the main screen.
        game.MarkRequests();
        g.game_main_vc.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.STORE);
        // The window exists before billing prices arrive, so the wait is on the first price label
        // being filled. On failure the fixture log is attached to show where it stopped.
        Assert.True(game.RunUntil(() => game.Find<InAppVC>() != null && game.Find<InAppVC>().textCost[0].text != "", 10), "no prices: " + string.Join("\n", game.Log));
        Engine.Run(1);
        return game.Find<InAppVC>();
    }

    [Fact]
    public void OpenTheStore()
    {
        InAppVC store = OpenStore();

        Assert.Contains(game.Requests, r => r.StartsWith("in_app/get_cash_credit.php"));
        // Both credit values fetched by get_cash_credit must match the server record exactly.
        Assert.Equal(player.Credit, g.gl.User.credit);
        Assert.Equal(player.RewardCredit, g.gl.User.reward_credit);
        Assert.Equal("$0.99", store.textCost[0].text);
        Assert.Equal("$99.99", store.textCost[5].text);
        Assert.All(store.buttonBuys, b => Assert.True(b.enabled));
        Assert.False(g.gl.IsInAppPurchase);
        Assert.Equal("You can exchange up to 1000 credits.", store.textMaxCredits.text);
        Assert.Equal(0, GameTimer.GetGameSpeed());
    }

    [Fact]
    public void StoreWithNoAnswerFromBillingShowsTheTimeoutBoxAfter40Seconds()
    {
        game.StartAtMainScreen();
        g.game_main_vc.OnTouchBottomButton((int)Global.MAINBOTTOMBUTTON.STORE);
        // The billing activity answers the object named InAppVC; renamed, no answer reaches it.
        InAppVC store = game.Find<InAppVC>();
        store.gameObject.name = "InAppVC (no answer)";

        // Per the test name these runs are seconds: at 39 there is still no box, and by 41 the
        // 40-second timeout has fired.
        Engine.Run(39);
        Assert.Null(game.Find<MessageVC>());
        Engine.Run(2);

        Assert.Contains("No response", game.Find<MessageVC>().textMessage.text);
        // With no billing answer the prices stay blank and every buy button stays disabled.
        Assert.Equal("", store.textCost[0].text);
        Assert.All(store.buttonBuys, b => Assert.False(b.enabled));
    }

    [Fact]
    public void BuyACreditPack()
    {
        InAppVC store = OpenStore();
        int credit = player.Credit;

        // As the billing stand-in is, the purchase comes back unpaid.
        store.OnBuyCredit(2);
        // After an unpaid result, closing message 183 must re-enable the buttons, with no save_try
        // request and no credit change.
        game.WaitForMessage(183).OnClose();
        Assert.All(store.buttonBuys, b => Assert.True(b.enabled));
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("in_app/save_try_to_buy_android.php"));
        Assert.Equal(credit, player.Credit);

        // Paid: the receipt carries the buyer's user id as its payload.
        AndroidJavaObject.SucceedNextPurchase("sig-1` data-1` " + player.UserId);
        store.OnBuyCredit(2);
        game.WaitForMessage(182);
        Engine.Run(1);

        // Request strings join fields with a back-tick and a space, so the third field here must
        // be 2, matching OnBuyCredit(2).
        Assert.Contains(game.Requests, r => r.StartsWith("in_app/save_try_to_buy_android.php` ") && r.Split("` ")[2] == "2");
        Assert.Contains(game.Requests, r => r.StartsWith("in_app/verify_receipt_android.php` ") && r.Contains("` sig-1` data-1` "));
        // Buying pack 2 must raise the server credit by 440 + 44 = 484, and the client copy must
        // follow.
        Assert.Equal(credit + 440 + 44, player.Credit);
        Assert.Equal(player.Credit, g.gl.User.credit);
        Assert.All(store.buttonBuys, b => Assert.True(b.enabled));

        // A receipt the server cannot check is tried three times more, then message 184.
        game.Find<MessageVC>().OnClose();
        game.MarkRequests();
        credit = player.Credit;
        // Unlike the paid case above, the payload is not this player's user id.
        AndroidJavaObject.SucceedNextPurchase("sig-2` data-2` someone-else");
        store.OnBuyCredit(0);
        game.WaitForMessage(184);
        // One attempt plus three retries gives four verify requests, counted only after the
        // MarkRequests call above.
        Assert.Equal(4, game.Requests.Count(r => r.StartsWith("in_app/verify_receipt_android.php")));
        Assert.Equal(credit, player.Credit);
        Assert.All(store.buttonBuys, b => Assert.True(b.enabled));
    }

    [Fact]
    public void ExchangeCreditsForCash()
    {
        // Setting the credit before OpenStore lets the store load it. The expected figures work
        // out to 10000 per credit: 4 credits add 40000 to both cash and company value.
        player.Credit = 42;
        InAppVC store = OpenStore();
        long cash = g.gl.User.company_cash;
        long value = g.gl.User.company_value;
        int credit = player.Credit;

        store.OnPlus();
        store.OnPlus();
        store.OnPlus();
        store.OnMinus();
        Assert.Equal("4", store.textExchangeCredits.text);
        store.OnExchange();
        // Message 181 has to be accepted through its OK button, and message 180 follows once the
        // exchange completes.
        game.WaitForMessage(181).buttonOk.onClick.Invoke();
        game.WaitForMessage(180);
        Engine.Run(1);

        Assert.Contains(game.Requests, r => r.StartsWith("in_app/exchange_credit.php` ") && r.Split("` ")[2] == "4");
        Assert.Equal(cash + 40000, g.gl.User.company_cash);
        Assert.Equal(value + 40000, g.gl.User.company_value);
        Assert.Equal(credit - 4, player.Credit);
        Assert.Equal(credit - 4, player.RewardCredit);
        Assert.Equal(player.Credit, g.gl.User.credit);
        // After a successful exchange the selector returns to 0.
        Assert.Equal("0", store.textExchangeCredits.text);
    }

    [Fact]
    public void PlusStopsAtTheCreditHeldAndTheExchangeLimit()
    {
        // With 5 credits held, three presses stop at 4 and disable plus. With 997 already
        // exchanged against the 1000 limit the store shows, two presses stop at 2.
        player.Credit = 5;
        InAppVC store = OpenStore();
        store.OnPlus();
        store.OnPlus();
        store.OnPlus();
        Assert.Equal("4", store.textExchangeCredits.text);
        Assert.False(store.buttonPlus.enabled);

        player.Credit = 100;
        player.ExchangedCredit = 997;
        // The store is opened again so it loads the changed Player values.
        store = OpenStore();
        store.OnPlus();
        store.OnPlus();
        Assert.Equal("2", store.textExchangeCredits.text);
        Assert.False(store.buttonPlus.enabled);
    }

    [Fact]
    public void StoreHelpAndClose()
    {
        InAppVC store = OpenStore();

        store.OnHelp();
        Engine.Run(1);
        Assert.NotNull(game.Find<HelpVC>());
        // Help must open at the IN_APP index stored in g.gl.HelpIdx.
        Assert.Equal((int)Global.HELP_IDX.IN_APP, g.gl.HelpIdx);
        game.Find<HelpVC>().OnClose();
        Engine.Run(1);

        store.OnClose();
        Engine.Run(1);
        Assert.Null(game.Find<InAppVC>());
        // Closing the store restores normal speed, undoing the pause checked in OpenTheStore.
        Assert.Equal((int)Global.TIME_SPEED.NORMAL_SPEED, GameTimer.GetGameSpeed());
    }
}
