/*
 * Shows the outcome of a used-ship auction and settles the player's money when it is closed.
 * updateView must be called first, because it stores the result and the bidder flag that OnClose
 * later reads; it also fills the texts and shows the ship model. With bidder 0, the player's own
 * subtitle, bid and particles are hidden, and closing adds the winner's price to company cash.
 * Otherwise, a win (win == 1) plays particles, deducts the bidding credit on close and opens the
 * new ship's action view, while a loss refunds the player's bid to company cash.
 */
using UnityEngine;
using UnityEngine.UI;

public class UsedShipBiddingResultVC : MonoBehaviour {

    public RectTransform rectTrSubtitleUnderLine;

    public Text textTitle;

    public Text textSubtitle;
    public Text textShipInfoText;
    public Text textModelName;
    public Text textLifetime;
    public Text textShipValue;
    public Text textWinCompanyText;

    public Text textWinnerCompanyName;
    public Text textWinnerBidPrice;

    public Text textUserBidInfoText;
    public Text textUserBidPrice;

    public Button buttonOK;

    public GameObject[] objParticles;

    int win;
    int bidder;
    /// <summary>
    /// Set to -1 when there is no won ship to show after closing.
    /// </summary>
    int bidder_ship_id = -1;

    usedship_bidding_result bid_result;
    public struct usedship_bidding_result {
        public int model;
        public int value;
        public float lifetime;
        public string winner_company_name;
        public int winner_bid_price;
        public int user_bid_price;
        public int win;
        public int ship_id;
        public Color color0;
        public Color color1;
    }

    public void updateView(usedship_bidding_result bid_result, int bidder) {
        this.bid_result = bid_result;
        this.bidder = bidder;

        textTitle.text = g.sub_lang.getString("used_ship_bidding_result");

        textShipInfoText.text = g.sub_lang.getString("ship_status_title");
        textModelName.text = g.sub_lang.getString(string.Format("ship_class_{0}_{1}", g.gl.ShipInfo[bid_result.model].type, g.gl.ShipInfo[bid_result.model]._class));
        textLifetime.text = string.Format("{0:0.0}", bid_result.lifetime);
        textShipValue.text = Currency.currency(bid_result.value);
        textWinCompanyText.text = g.sub_lang.getString("win_company");

        textWinnerCompanyName.text = bid_result.winner_company_name;
        textWinnerBidPrice.text = Currency.currency(bid_result.winner_bid_price);

        buttonOK.GetComponentInChildren<Text>().text = g.sub_lang.getString("ok");

        // The underline is sized to the subtitle's preferred width plus 20; for example, a
        // 180-unit wide text gives 200.
        rectTrSubtitleUnderLine.sizeDelta = new Vector2(textSubtitle.preferredWidth + 20, rectTrSubtitleUnderLine.sizeDelta.y);

        // Reset on each call so a reused view does not keep a previous win.
        bidder_ship_id = -1;
        win = 0;

        if (bidder == 0) {
            textSubtitle.gameObject.SetActive(false);
            textUserBidInfoText.gameObject.SetActive(false);
            textUserBidPrice.transform.parent.gameObject.SetActive(false);

            for (int i = 0; i < objParticles.Length; i++) {
                objParticles[i].SetActive(false);
            }
        }
        else {
            if(bid_result.win == 1) {
                win = 1;
                textSubtitle.text = g.sub_lang.getString("bid_success");
                bidder_ship_id = bid_result.ship_id;
            }
            else {
                textSubtitle.text = g.sub_lang.getString("bid_fail");
            }
            textUserBidInfoText.text = g.sub_lang.getString("bid_price");
            textUserBidPrice.text = Currency.currency(bid_result.user_bid_price);

            for (int i = 0; i < objParticles.Length; i++) {
                objParticles[i].SetActive(bid_result.win == 1);
            }
        }

        g.ship_model_view.changeShipModel(bid_result.model, 6);
    }

    public void OnClose() {
        if(bidder == 0) {
            // With bidder 0, the winner's bid price is credited to company cash.
            g.gl.User.company_cash += bid_result.winner_bid_price;
        } else {
            if(bid_result.win == 1) {
                // 중고선박경매 입찰비 차감 //
                g.gl.User.credit -= g.gl.BiddingUsedShipCredit;
                // The fee comes off both credit and reward_credit; only reward_credit is clamped
                // at zero.
                g.gl.User.reward_credit -= g.gl.BiddingUsedShipCredit;
                if(g.gl.User.reward_credit < 0) {
                    g.gl.User.reward_credit = 0;
                }
            } else {
                g.gl.User.company_cash += bid_result.user_bid_price;
            }
        }
        // The money display is refreshed after the balances change.
        g.money_vc.UpdateValue();
        if(win == 1) {
            // Only a win has a ship ID to open in the action view.
            g.game_timer.ShowShipAction(bidder_ship_id, ShipActionListUnit.ShipActionType.UsedShip);
        }
        g.game_timer.StopTimer(0);
        Destroy(gameObject);
    }
}
