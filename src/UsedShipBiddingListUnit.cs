/*
 * Renders one row of the used-ship bidding list from the list controller's current tab. It reads
 * the ship model's data, the remaining bid time and the player's bid price to decide which badges,
 * texts and delete button appear. The layout turns on two things: the time left compared with a
 * 60-second request window, and whether bid_price is zero. The time_over flag set during
 * UpdateUnit gates OnSelectUnit, so UpdateUnit must run before a tap is handled. Taps and deletes
 * go to the owning UsedShipBiddingListVC with the row's main_idx.
 */
using UnityEngine;
using UnityEngine.UI;

public class UsedShipBiddingListUnit : ScrollViewUnit {

    // Main //
    public Image imageBackground;
    public Image frameShipIcon;
    public Image imageShipIcon;
    public Text textClass;
    public Text textDWT;
    public Text textValue;
    public Text textLifeTime;
    public Text textCost;
    public Image imageRemainTime;
    public Text textRemainTime;
    public Image imageBidding;
    public Text textBidding;
    public Image imageResult;
    public Button buttonUnit;
    public Image imageBidderNum;
    public Text textBidderNum;
    public Button buttonDelete;
    public Text textButtonDelete;
    public Text textBiddingFinish;

    public Sprite[] spriteBackground;
    public Sprite[] spriteResult;

    /// <summary>
    /// Set to true once the bid has request_limit_time seconds or less left, or has ended; while
    /// true, tapping the row does nothing.
    /// </summary>
    bool time_over = false;
    /// <summary>
    /// Window in seconds before bid_end_time; rows with 60 seconds or less left are drawn as
    /// closing.
    /// </summary>
    long request_limit_time = 60;

    /// <summary>
    /// _main_idx is a position in the selected tab's list after GetOrder has sorted it in place, so
    /// rows follow the same order as the controller.
    /// </summary>
    public override void UpdateUnit(int _main_idx) {
        main_idx = _main_idx;
        // An empty tab has no entry to read, so the row keeps whatever it showed before.
        if(g.used_ship_bidding_list_vc.UserUsedShipsList[g.used_ship_bidding_list_vc.selected_tab_idx].Count == 0) {
            return;
        }
        Global.used_ship used_ship = new Global.used_ship();
        used_ship = g.used_ship_bidding_list_vc.UserUsedShipsList[g.used_ship_bidding_list_vc.selected_tab_idx][_main_idx];

        // The model's type picks both the icon sprite and the localized class key; for example,
        // type 2 and class 3 give the key "ship_class_2_3".
        imageShipIcon.sprite = g.used_ship_bidding_list_vc.spriteShipIcon[g.gl.ShipInfo[used_ship.model].type];
        textClass.text = g.sub_lang.getString(string.Format("ship_class_{0}_{1}", g.gl.ShipInfo[used_ship.model].type, g.gl.ShipInfo[used_ship.model]._class));
        textDWT.text = string.Format("{0} t", Currency.currency(g.gl.ShipInfo[used_ship.model].dwt));
        
        textLifeTime.text = string.Format("{0:0.0}", used_ship.lifetime);
        textValue.text = Currency.currency(used_ship.value);
        textCost.text = Currency.currency(used_ship.bid_price);

        textBidding.text = g.sub_lang.getString("bidding");

        // Used as the seconds left until the bid ends; the branches below treat zero or less as
        // ended.
        long time_interval = DateFunc.getTimeInterval(g.gl.CurrentServerTime, used_ship.bid_end_time);
        // 정상 //
        textRemainTime.gameObject.SetActive(true);
        // More than 60 seconds left: the bidding badge shows, and the bidder count badge appears
        // only when bid_count is positive.
        if (time_interval > request_limit_time) {
            imageBidding.gameObject.SetActive(true);
            if(used_ship.bid_count <= 0) {
                imageBidderNum.gameObject.SetActive(false);
            } else {
                textBidderNum.text = string.Format("{0}", used_ship.bid_count);
                imageBidderNum.gameObject.SetActive(true);
            }
            imageRemainTime.gameObject.SetActive(true);
            // Splits seconds into hh:mm:ss; for example, 3725 gives 01:02:05 (3725/3600 = 1,
            // 125/60 = 2, 125%60 = 5).
            textRemainTime.text = string.Format("{0:00}:{1:00}:{2:00}", time_interval / 3600, (time_interval % 3600) / 60, (time_interval % 3600) % 60);
            textBiddingFinish.text = string.Empty;
            time_over = false;
        }
        // 요청가능시간 이전 //
        else if (time_interval <= request_limit_time && time_interval > 0) {
            imageBidding.gameObject.SetActive(false);
            imageRemainTime.gameObject.SetActive(true);
            textRemainTime.text = string.Format("{0:00}:{1:00}:{2:00}", time_interval / 3600, (time_interval % 3600) / 60, (time_interval % 3600) % 60);
            textBiddingFinish.text = g.sub_lang.getString("bidding_finish");
            time_over = true;
        }
        // 기간 만료 //
        else {
            imageBidding.gameObject.SetActive(false);
            imageRemainTime.gameObject.SetActive(false);
            textRemainTime.text = string.Empty;
            textBiddingFinish.text = g.sub_lang.getString("bidding_end");
            time_over = true;
        }

        imageResult.gameObject.SetActive(false);
        // A zero bid_price overrides the time-based labels set above: the cost text is cleared and
        // the cancel text is used instead of a price.
        if(used_ship.bid_price == 0) {
            textBiddingFinish.text = g.sub_lang.getString("cancel_bidding");
            textCost.text = string.Empty;
            textBiddingFinish.text = string.Empty;
            imageBidding.gameObject.SetActive(false);
            buttonDelete.gameObject.SetActive(true);
            textButtonDelete.text = g.sub_lang.getString("delete");

            imageRemainTime.gameObject.SetActive(true);
            // After the end time, the cancel text moves into the timer slot with its image
            // disabled and delete becomes available; before that, delete stays hidden.
            if (time_interval <= 0) {
                imageRemainTime.enabled = false;
                textRemainTime.text = g.sub_lang.getString("cancel_bidding");
                textBiddingFinish.text = string.Empty;
                buttonDelete.gameObject.SetActive(true);
                textButtonDelete.text = g.sub_lang.getString("delete");
            } else {
                imageRemainTime.enabled = true;
                textBiddingFinish.text = g.sub_lang.getString("cancel_bidding");
                buttonDelete.gameObject.SetActive(false);
            }
        }
        else {
            textCost.color = new Color32(255, 129, 68, 255);
            // Shows the bid and its ratio to the ship's value to one decimal; for example, a bid
            // of 1200 on a value of 1000 gives (120.0%). The float casts keep the fraction.
            textCost.text = string.Format("${0} ({1:f1}%)", Currency.currency(used_ship.bid_price), ((float)used_ship.bid_price / (float)used_ship.value) * 100);
            imageBidding.gameObject.SetActive(false);
            if (time_interval <= 0) {
                // After the end time, the matching entry in g.gl.UsedShipBid is found by idx, and
                // its win value indexes spriteResult; a null sprite hides the result image.
                int idx = -1;
                for(int i = 0; i < g.gl.UsedShipBid.Count; i++) {
                    if(used_ship.idx == g.gl.UsedShipBid[i].idx) {
                        idx = i;
                        break;
                    }
                }
                if (used_ship.win != 0) {
                    if (spriteResult[g.gl.UsedShipBid[idx].win] != null) {
                        imageResult.sprite = spriteResult[g.gl.UsedShipBid[idx].win];
                        imageResult.gameObject.SetActive(true);
                    } else {
                        imageResult.gameObject.SetActive(false);
                    }
                }
                // Ended rows that had a bid show no timer and can be deleted.
                imageRemainTime.gameObject.SetActive(false);
                textBiddingFinish.text = string.Empty;
                buttonDelete.gameObject.SetActive(true);
                textButtonDelete.text = g.sub_lang.getString("delete");
            }
            else {
                buttonDelete.gameObject.SetActive(false);
            }
            
        }
    }
    /// <summary>
    /// Ignored once time_over is set, so closing or ended auctions never open the detail view.
    /// </summary>
    public void OnSelectUnit() {
        if (!time_over) {
            (unit_controller as UsedShipBiddingListVC).OnSelectUnit(main_idx);
        }
    }
    /// <summary>
    /// Forwarded without a time check; the delete button is only made visible on ended or cancelled
    /// rows.
    /// </summary>
    public void OnDeleteUnit() {
        (unit_controller as UsedShipBiddingListVC).OnDeleteUnit(main_idx);
    }
    /// <summary>
    /// spriteBackground[1] is the selected background and [0] the normal one.
    /// </summary>
    public override void Selected(bool selected) {
        base.Selected(selected);
        if (selected) {
            imageBackground.sprite = spriteBackground[1];
        }
        else {
            imageBackground.sprite = spriteBackground[0];
        }
    }
}
