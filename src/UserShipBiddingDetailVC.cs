/*
 * Detail window for bidding on one used ship: it shows the ship's data and the auction countdown,
 * lets the user pick a price in fixed steps, and sends new bids, price changes and cancellations
 * to the server. Start takes the ship either from the bidding list or from the buy-ship list, as
 * chosen by g.gl.UsedShipBidDetailByUsedShipBidList, derives the price step and limits, then fills
 * the labels. Handlers check limits locally, then either post a request or open a confirm message
 * whose OK callback posts it; request_idx tells ResponseFromServer how to read the reply before
 * the window closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class UserShipBiddingDetailVC : NetworkObject
{
    public Text textTitle;
    public Text textCompanyName;
    public Text textShipTypeText;
    public Text textShipType;
    public Text textDWTText;
    public Text textDWT;
    public Text textLifeTimeText;
    public Text textLifeTime;
    public Text textValueText;
    public Text textValue;
    public Text textMinBidPriceText;
    public Text textMinBidPrice;
    public Text textBidderText;
    public Text textBidder;
    public Text textAvgBidPriceText;
    public Text textAvgBidPrice;
    public Text textRemainTimeText;
    public Text textRemainTime;

    public Text textPrice;
    public Text textPricePer;
    public Slider sliderPrice;
    public Button buttonMinus;
    public Button buttonPlus;

    public Button buttonCancelBidding;
    public Text textButtonCancelBidding;

    public Button buttonBidding;
    public Text textButtonBidding;

    /// <summary>
    /// Price currently chosen, in currency units; the plus and minus buttons move it by
    /// change_price.
    /// </summary>
    int set_price = 0;

    /// <summary>
    /// Server idx of the ship, sent as the second field of every request.
    /// </summary>
    int bidding_idx = 0;
    /// <summary>
    /// True when the user already holds a bid on this ship, which switches the bid button into
    /// change mode.
    /// </summary>
    bool check_requested_bid = false;

    /// <summary>
    /// Allowed range: 80% of the raw value rounded up to a step, and 120% of the step-rounded
    /// value; the slider bounds are these divided by change_price.
    /// </summary>
    int limitMinPrice = 0;
    int limitMaxPrice = 0;

    /// <summary>
    /// Ship value rounded down to a multiple of change_price, used as the base of the percentage
    /// label.
    /// </summary>
    int used_ship_value = 0;

    /// <summary>
    /// Price step: 10,000 below 10,000,000, 100,000 from 10,000,000, and 1,000,000 from
    /// 100,000,000.
    /// </summary>
    int change_price = 10000;

    /// <summary>
    /// Seconds before the auction end when bidding, changing and cancelling are refused; the same
    /// 60 also serves as seconds per minute in the countdown text.
    /// </summary>
    const long request_limit_time = 60L;
    /// <summary>
    /// Most active bids the user may hold on ships of one type before a new first bid is refused.
    /// </summary>
    const int maxUsedShipBidNum = 2;

    /// <summary>
    /// Position of this ship's entry in g.gl.UsedShipBid; stays 0 when no entry matches.
    /// </summary>
    int user_bid_array_idx = 0;

    int model_idx = 0;



    /// <summary>
    /// Which request is in flight; set just before RequestToServer and read in ResponseFromServer.
    /// </summary>
    private enum REQUEST
    {
        BIDDING,
        BIDDING_CHANGE,
        CANCEL_BIDDING,
    }

    Global.used_ship tempUsedShip;
    REQUEST request_idx;

    // Use this for initialization
    void Start()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        // Registers this window globally; OnClose clears the reference again.
        g.used_ship_bidding_detail_vc = this;
        tempUsedShip = new Global.used_ship();

        // Opened from the bidding list: the ship comes from the list's selection and carries the
        // user's bid price.
        if (g.gl.UsedShipBidDetailByUsedShipBidList)
        {
            check_requested_bid = true;

            tempUsedShip = g.used_ship_bidding_list_vc.selectedUsedShip;

            used_ship_value = tempUsedShip.value;

            // Example: value 12,345,678 gives step 100,000, used_ship_value 12,300,000, a minimum
            // of 9,900,000 (80% is about 9,876,542, rounded up) and a maximum of 14,760,000, so
            // the slider runs from 99 to 147.
            if (used_ship_value >= 100000000)
                change_price = 1000000;
            else if (used_ship_value >= 10000000)
                change_price = 100000;
            else
                change_price = 10000;


            used_ship_value = used_ship_value - used_ship_value % change_price;

            // Rounds 80% of the raw value up to the next multiple of change_price; an exact
            // multiple is kept unchanged.
            limitMinPrice = (int)(tempUsedShip.value * 0.8f) % change_price > 0 ? (int)(tempUsedShip.value * 0.8f) - (int)(tempUsedShip.value * 0.8f) % change_price + change_price : (int)(tempUsedShip.value * 0.8f);

            limitMaxPrice = (int)(used_ship_value * 1.2f);

            sliderPrice.minValue = limitMinPrice / change_price;
            sliderPrice.maxValue = limitMaxPrice / change_price;

            // Starts from the existing bid rather than the minimum.
            set_price = tempUsedShip.bid_price;

            bidding_idx = tempUsedShip.idx;

            for (int i = 0; i < g.gl.UsedShipBid.Count; i++)
            {
                if (g.gl.UsedShipBid[i].idx == bidding_idx)
                {
                    user_bid_array_idx = i;
                    break;
                }
            }
        }
        else
        {
            // Opened from the buy-ship list: the selection indices on buy_ship_vc pick the ship.
            tempUsedShip = g.buy_ship_vc.usedShipsList[g.buy_ship_vc.selected_used_ship_type][g.buy_ship_vc.selected_used_ship_idx];

            used_ship_value = tempUsedShip.value;

            if (used_ship_value >= 100000000)
                change_price = 1000000;
            else if (used_ship_value >= 10000000)
                change_price = 100000;
            else
                change_price = 10000;


            used_ship_value = used_ship_value - used_ship_value % change_price;

            limitMinPrice = (int)(tempUsedShip.value * 0.8f) % change_price > 0 ? (int)(tempUsedShip.value * 0.8f) - (int)(tempUsedShip.value * 0.8f) % change_price + change_price : (int)(tempUsedShip.value * 0.8f);

            limitMaxPrice = (int)(used_ship_value * 1.2f);

            sliderPrice.minValue = limitMinPrice / change_price;
            sliderPrice.maxValue = limitMaxPrice / change_price;

            // Default for a new bid, replaced below if the user already has a bid entry for this
            // ship.
            set_price = limitMinPrice;

            bidding_idx = tempUsedShip.idx;

            for (int i = 0; i < g.gl.UsedShipBid.Count; i++)
            {
                if (g.gl.UsedShipBid[i].idx == bidding_idx)
                {
                    set_price = g.gl.UsedShipBid[i].bid_price;
                    check_requested_bid = true;
                    user_bid_array_idx = i;
                    break;
                }
            }
        }

        // setLang must run first, because updateView overwrites some of the same labels
        // (remain-time header, cancel button).
        setLang();

        updateView();
    }

    void setLang()
    {
        textTitle.text = g.sub_lang.getString("used_ship_bidding_detail_title");
        textShipTypeText.text = g.sub_lang.getString("ship_type");
        textDWTText.text = g.sub_lang.getString("dwt");
        textLifeTimeText.text = g.sub_lang.getString("lifetime");
        textValueText.text = g.sub_lang.getString("value");
        textMinBidPriceText.text = g.sub_lang.getString("min_bid_price");
        textBidderText.text = g.sub_lang.getString("bidder");
        textAvgBidPriceText.text = g.sub_lang.getString("avg_bid_price");
        textRemainTimeText.text = g.sub_lang.getString("remain_time");
        textButtonCancelBidding.text = g.sub_lang.getString("cancel");
        textButtonBidding.text = g.sub_lang.getString("bidding");
    }

    void updateView()
    {
        textTitle.text = g.sub_lang.getString("used_ship_bidding_detail_title");

        // Swaps the shared ship model view to this ship's model.
        g.ship_model_view.changeShipModel(tempUsedShip.model, 5);
        textCompanyName.text = tempUsedShip.company_name;

        textShipType.text = g.sub_lang.getString(string.Format("ship_type_{0}", g.gl.ShipInfo[tempUsedShip.model].type));

        textDWT.text = string.Format("{0} t", Currency.currency(g.gl.ShipInfo[tempUsedShip.model].dwt));
        textLifeTime.text = string.Format("{0:0.0}", tempUsedShip.lifetime);
        textValue.text = Currency.currencyS(tempUsedShip.value);

        textMinBidPrice.text = Currency.currencyS(limitMinPrice);

        textBidder.text = string.Format("{0}", tempUsedShip.bid_count);
        textAvgBidPrice.text = Currency.currencyS(tempUsedShip.avg_bid_price);

        // Three states: more than 60 s left is normal; 1 to 60 s left shows the time with a
        // finishing note and hides bid and cancel; 0 or less shows the end text and also hides
        // plus and minus.
        long diffTime = DateFunc.getTimeInterval(g.gl.CurrentServerTime, tempUsedShip.bid_end_time);
        if (diffTime > request_limit_time)
        {
            // Formats seconds as hh:mm:ss; for example 3725 s gives 3725/3600 = 1, 125/60 = 2 and
            // 125%60 = 5, shown as 01:02:05.
            textRemainTime.text = string.Format("{0:00}:{1:00}:{2:00}", diffTime / 3600, (diffTime % 3600) / request_limit_time, (diffTime % 3600) % request_limit_time);
        }
        else if (diffTime <= request_limit_time && diffTime > 0)
        {
            textRemainTime.text = string.Format("{0:00}:{1:00}:{2:00}", diffTime / 3600, (diffTime % 3600) / request_limit_time, (diffTime % 3600) % request_limit_time);
            textRemainTimeText.text = string.Format("{0} ({1})", g.sub_lang.getString("remain_time"), g.sub_lang.getString("bidding_finish"));
            buttonCancelBidding.gameObject.SetActive(false);
            buttonBidding.gameObject.SetActive(false);
        }
        else
        {
            textRemainTime.text = g.sub_lang.getString("bidding_ned");
            textRemainTime.color = Color.white;

            buttonMinus.gameObject.SetActive(false);
            buttonPlus.gameObject.SetActive(false);
            buttonCancelBidding.gameObject.SetActive(false);
            buttonBidding.gameObject.SetActive(false);
        }

        textPrice.text = string.Format("{0}", Currency.currencyS(set_price));

        // Percentage of the rounded value; for example 9,900,000 / 12,300,000 shows 80.49%.
        float price_per_ship = (float)set_price / used_ship_value;

        textPricePer.text = string.Format("{0:f2}%", price_per_ship * 100);

        // The slider holds step counts, not currency; integer division drops any remainder.
        sliderPrice.value = set_price / change_price;

        textButtonCancelBidding.text = g.sub_lang.getString("cancel_bidding");

        // The user's own listing: every price control and button is hidden.
        if (g.gl.User.user_idx == tempUsedShip.user_idx)
        {
            buttonMinus.gameObject.SetActive(false);
            buttonPlus.gameObject.SetActive(false);
            buttonBidding.gameObject.SetActive(false);
            buttonCancelBidding.gameObject.SetActive(false);
            sliderPrice.gameObject.SetActive(false);

        }
        else if (check_requested_bid)
        {
            bool check_blanck = false;

            // An existing entry with bid_price 0 is treated as having no live bid, so the controls
            // are hidden.
            if (g.gl.UsedShipBid[user_bid_array_idx].bid_price == 0)
                check_blanck = true;

            if (check_blanck)
            {
                buttonMinus.gameObject.SetActive(false);
                buttonPlus.gameObject.SetActive(false);
                buttonBidding.gameObject.SetActive(false);
                buttonCancelBidding.gameObject.SetActive(false);
                sliderPrice.gameObject.SetActive(false);
            }
            else
            {
                textButtonBidding.text = g.sub_lang.getString("bidding_change");
                buttonCancelBidding.gameObject.SetActive(true);
                // Change mode: cancel is shown and the bid button moves right to sit beside it.
                buttonBidding.GetComponent<RectTransform>().anchoredPosition = new Vector2(130.0f, 54.0f);
            }


        }
        else
        {
            // New bid: the bid button is centred, or hidden in the last 60 seconds.
            buttonCancelBidding.gameObject.SetActive(false);

            diffTime = DateFunc.getTimeInterval(g.gl.CurrentServerTime, tempUsedShip.bid_end_time);

            if (diffTime > request_limit_time)
            {
                textButtonBidding.text = g.sub_lang.getString("bidding");
                buttonBidding.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 54.0f);

            }
            else
                buttonBidding.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes only the countdown, with the same three time states as updateView.
    /// </summary>
    public void updateTimer()
    {
        long diffTime = DateFunc.getTimeInterval(g.gl.CurrentServerTime, tempUsedShip.bid_end_time);
        if (diffTime > request_limit_time)
        {
            textRemainTime.text = string.Format("{0:00}:{1:00}:{2:00}", diffTime / 3600, (diffTime % 3600) / request_limit_time, (diffTime % 3600) % request_limit_time);
        }
        else if (diffTime <= request_limit_time && diffTime > 0)
        {
            textRemainTime.text = string.Format("{0:00}:{1:00}:{2:00}", diffTime / 3600, (diffTime % 3600) / request_limit_time, (diffTime % 3600) % request_limit_time);
            textRemainTimeText.text = string.Format("{0} ({1})", g.sub_lang.getString("remain_time"), g.sub_lang.getString("bidding_finish"));
            buttonCancelBidding.gameObject.SetActive(false);
            buttonBidding.gameObject.SetActive(false);
        }
        else
        {
            textRemainTime.text = g.sub_lang.getString("bidding_end");
            textRemainTime.color = Color.white;

            buttonMinus.gameObject.SetActive(false);
            buttonPlus.gameObject.SetActive(false);
            buttonCancelBidding.gameObject.SetActive(false);
            buttonBidding.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Syncs both labels and the slider to set_price after a button change.
    /// </summary>
    public void updatePrice()
    {
        textPrice.text = string.Format("{0}", Currency.currencyS(set_price));

        float price_per_ship = (float)set_price / used_ship_value;

        textPricePer.text = string.Format("{0:f2}%", price_per_ship * 100);

        sliderPrice.value = set_price / change_price;
    }

    public void OnMinus()
    {
        // Refuses to go below limitMinPrice; nothing happens, and no sound plays, on refusal.
        if (set_price - change_price >= limitMinPrice)
        {
            g.gl.PlayEffect(SFX.NUMBER);

            set_price -= change_price;

            updatePrice();
        }
    }

    public void OnPlus()
    {
        g.gl.PlayEffect(SFX.NUMBER);

        set_price += change_price;

        updatePrice();
    }

    public void OnSliderSetPrice()
    {
        // The slider value is in steps, so it is multiplied back to currency; the slider is not
        // set again here because it is the source.
        set_price = (int)(sliderPrice.value * change_price);

        float price_per_ship = (float)set_price / used_ship_value;

        textPricePer.text = string.Format("{0:f2}%", price_per_ship * 100);
        textPrice.text = string.Format("{0}", Currency.currencyS(set_price));
    }



    public void OnCancelBidding()
    {
        g.gl.PlayEffect(SFX.NORMAL_BUTTON);

        // Opens a confirm; the cancel request itself is sent from CloseMessage_Ok when OK is
        // pressed.
        ShowMessageBox(3, 125);
    }

    public void OnBidding()
    {
        g.gl.PlayEffect(SFX.NORMAL_BUTTON);

        // Required license: types 0 and 1 need levels 0 and 1, and types from 2 up need one more
        // than the type (type 2 needs 3).
        int ship_license_type = g.gl.ShipInfo[tempUsedShip.model].type;

        if (g.gl.ShipInfo[tempUsedShip.model].type >= 2)
            ship_license_type++;

        if (g.gl.User.license < ship_license_type)
        {
            ShowMessageBox(1, (int)Global.MESSAGE.LACK_LICENSE_LEVEL);
            return;
        }

        // Checks only the chosen price against current cash.
        if (set_price > g.gl.User.company_cash)
        {
            ShowMessageBox(1, 30);
            return;
        }


        int requested_bid = 0;

        // A bid counts as active when its price is positive and its auction end is still after the
        // current server time.
        for (int i = 0; i < g.gl.UsedShipBid.Count; i++)
        {
            if (g.gl.UsedShipBid[i].bid_price > 0 && g.gl.UsedShipBid[i].bid_end_time > g.gl.CurrentServerTime)
                requested_bid++;
        }

        // Owned ships plus active bids may not reach 100; the limit is also passed as the message
        // text.
        if (g.gl.User.ship_num + requested_bid >= 100)
        {
            ShowMessageBox(1, 83, 100.ToString());
            return;
        }

        long diffTime;

        // Opened from the bidding list, so only a price change is sent.
        if (g.gl.UsedShipBidDetailByUsedShipBidList)
        {

            diffTime = DateFunc.getTimeInterval(g.gl.CurrentServerTime, tempUsedShip.bid_end_time);
            if (diffTime > request_limit_time)
            {
                request_idx = REQUEST.BIDDING_CHANGE;
                string post_data = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), bidding_idx, set_price, g.gl.UserID, g.gl.Passwd);

                RequestToServer("ship/change_usedship_bid_price.php", post_data);
            }
            else
                ShowMessageBox(1, 124);

        }
        else
        {


            diffTime = DateFunc.getTimeInterval(g.gl.CurrentServerTime, tempUsedShip.bid_end_time);
            if (diffTime > request_limit_time)
            {
                // A first bid goes through a confirm while the user has fewer than
                // maxUsedShipBidNum active bids on ships of the same type; its OK sends
                // bid_used_ship from CloseMessage_Ok.
                if (check_requested_bid == false)
                {
                    int requested_bid_num = 0;
                    for (int i = 0; i < g.gl.UsedShipBid.Count; i++)
                    {
                        if (g.gl.ShipInfo[g.gl.UsedShipBid[i].model].type == g.gl.ShipInfo[tempUsedShip.model].type && g.gl.UsedShipBid[i].bid_price > 0 && g.gl.UsedShipBid[i].bid_end_time > g.gl.CurrentServerTime)
                            requested_bid_num++;
                    }

                    if (requested_bid_num < maxUsedShipBidNum)
                    {
                        ShowMessageBox(3, 85);
                    }
                    else
                    {
                        ShowMessageBox(1, 86);
                    }
                }
                else
                {
                    // An existing bid opened from the buy list has its price changed directly.
                    request_idx = REQUEST.BIDDING_CHANGE;
                    string post_data = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), bidding_idx, set_price, g.gl.UserID, g.gl.Passwd);

                    RequestToServer("ship/change_usedship_bid_price.php", post_data);
                }
            }
            else
                ShowMessageBox(1, 124);
        }

    }


    /// <summary>
    /// The base closes the current message first; without that, message_vc would still be set and
    /// the ShowMessageBox calls below would be ignored. The remaining time is checked again because
    /// it may have run down while the confirm was open.
    /// </summary>
    protected override void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);

        if (message_index == 85)
        {
            long diffTime = DateFunc.getTimeInterval(g.gl.CurrentServerTime, tempUsedShip.bid_end_time);

            if (diffTime > request_limit_time)
            {
                request_idx = REQUEST.BIDDING;
                string post_data = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), bidding_idx, set_price, g.gl.UserID, g.gl.Passwd);

                RequestToServer("ship/bid_used_ship.php", post_data);
            }
            else
                ShowMessageBox(1, 124);

        }
        else if (message_index == 125)
        {
            long diffTime = DateFunc.getTimeInterval(g.gl.CurrentServerTime, tempUsedShip.bid_end_time);
            if (diffTime > request_limit_time)
            {


                request_idx = REQUEST.CANCEL_BIDDING;
                // Cancel sends g.gl.CurrentTime in the slot where the other requests send the
                // price.
                string post_data = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), bidding_idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);

                RequestToServer("ship/cancel_usedship_bid.php", post_data);

            }
            else
                ShowMessageBox(1, 124);
        }

        else if (message_index == 31)
        {
            g.game_mgr.LoadInAppVC();
        }
    }


    /// <summary>
    /// Replies are split on the backtick-space separator: the last field is the status word, and
    /// the first two are parsed as integers (an amount of cash and the average bid price). Other
    /// replies are compared against the whole content.
    /// </summary>
    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.BIDDING)
        {
            string[] contentString = Regex.Split(content, "` ");
            if (contentString[contentString.Length - 1].Equals("bid_used_ship_ok"))
            {
                int ret_company_cash = int.Parse(contentString[0]);
                int ret_avg_bid_price = int.Parse(contentString[1]);

                tempUsedShip.bid_price = ret_company_cash;
                tempUsedShip.win = 0;


                // Records the new bid locally, so later limit counts and the bidding list include
                // it.
                Global.used_ship_bid bidding = new Global.used_ship_bid();
                bidding.idx = tempUsedShip.idx;
                bidding.lifetime = tempUsedShip.lifetime;
                bidding.model = tempUsedShip.model;
                bidding.value = tempUsedShip.value;
                bidding.bid_price = set_price;
                bidding.bid_count = tempUsedShip.bid_count + 1;
                bidding.bid_end_time = tempUsedShip.bid_end_time;
                bidding.bid_end_play_time = 0;
                bidding.win = 0;
                bidding.company_name = tempUsedShip.company_name;
                bidding.color0 = tempUsedShip.color0;
                bidding.color1 = tempUsedShip.color1;
                bidding.avg_bid_price = ret_avg_bid_price;

                g.gl.UsedShipBid.Add(bidding);

                if (g.buy_ship_vc != null)
                {
                    g.buy_ship_vc.usedShipsList[g.buy_ship_vc.selected_used_ship_type][g.buy_ship_vc.selected_used_ship_idx].bid_count++;
                    g.buy_ship_vc.usedShipsList[g.buy_ship_vc.selected_used_ship_type][g.buy_ship_vc.selected_used_ship_idx].avg_bid_price = ret_avg_bid_price;

                    g.buy_ship_vc.updateShipInfo();
                }

                // Subtracts the amount returned by the server from cash, not set_price.
                g.gl.User.company_cash -= ret_company_cash;
                g.money_vc.UpdateValue();

                ShowMessageBox(1, 87, g.gl.BiddingUsedShipCredit.ToString());

                OnClose();
            }
            else if (content.Equals("cancelled_bid"))
            {
                ShowMessageBox(1, 126);
            }
            else
                ShowNetworkErrorMessage(content);



        }
        else if (request_idx == REQUEST.BIDDING_CHANGE)
        {
            string[] contentString = Regex.Split(content, "` ");
            if (contentString[contentString.Length - 1].Equals("change_usedship_bid_price_ok"))
            {
                int ret_company_cash = int.Parse(contentString[0]);
                int ret_avg_bid_price = int.Parse(contentString[1]);


                // Adds the amount returned by the server to cash, so the server decides the size
                // and sign of the adjustment.
                g.gl.User.company_cash += ret_company_cash;
                g.money_vc.UpdateValue();

                g.gl.UsedShipBid[user_bid_array_idx].bid_price = set_price;
                g.gl.UsedShipBid[user_bid_array_idx].avg_bid_price = ret_avg_bid_price;


                if (g.used_ship_bidding_list_vc != null)
                {
                    // If the bidding list is open, its selected row is patched so it shows the new
                    // price without reloading.
                    g.used_ship_bidding_list_vc.UserUsedShipsList[g.used_ship_bidding_list_vc.selected_tab_idx][g.used_ship_bidding_list_vc.selected_used_ship_idx].bid_price = set_price;
                    g.used_ship_bidding_list_vc.UserUsedShipsList[g.used_ship_bidding_list_vc.selected_tab_idx][g.used_ship_bidding_list_vc.selected_used_ship_idx].avg_bid_price = ret_avg_bid_price;

                    g.used_ship_bidding_list_vc.UpdateScrollView();
                }

                OnClose();
            }
            else if (content.Equals("already_finished"))
            {
                ShowMessageBox(1, 124);

                // The server reports the auction over; the local end time is replaced with a value
                // that DateFunc.getTimeSince derives from the current server time.
                long time = DateFunc.getTimeSince(g.gl.CurrentServerTime, 1);
                g.gl.UsedShipBid[user_bid_array_idx].bid_end_time = time;

                OnClose();
            }
            else
                ShowNetworkErrorMessage(content);



        }
        else if (request_idx == REQUEST.CANCEL_BIDDING)
        {
            string[] contentString = Regex.Split(content, "` ");
            if (contentString[contentString.Length - 1].Equals("cancel_usedship_bid_ok"))
            {
                int ret_company_cash = int.Parse(contentString[0]);
                int ret_avg_bid_price = int.Parse(contentString[1]);

                g.gl.User.company_cash += ret_company_cash;
                g.money_vc.UpdateValue();

                // Zeroing bid_price keeps the entry in UsedShipBid; the counting loops in
                // OnBidding skip entries whose price is 0.
                tempUsedShip.bid_price = 0;
                tempUsedShip.bid_count--;

                g.gl.UsedShipBid[user_bid_array_idx].bid_price = 0;
                g.gl.UsedShipBid[user_bid_array_idx].bid_count--;
                g.gl.UsedShipBid[user_bid_array_idx].avg_bid_price = ret_avg_bid_price;

                // Refreshes whichever list opened this window.
                if (g.gl.UsedShipBidDetailByUsedShipBidList)
                {
                    g.used_ship_bidding_list_vc.UpdateScrollView();
                }
                else
                {
                    g.buy_ship_vc.updateShipInfo();
                }

                if (g.game_main_vc != null)
                {
                    g.game_main_vc.UpdateUsedShipBidNum();
                    g.game_main_vc.UpdateView();
                }

                OnClose();
            }
            else if (content.Equals("already_finished"))
            {
                ShowMessageBox(1, 124);
                long time = DateFunc.getTimeSince(g.gl.CurrentServerTime, 1);
                g.gl.UsedShipBid[user_bid_array_idx].bid_end_time = time;

                OnClose();
            }
            else
                ShowNetworkErrorMessage(content);
        }
    }

    /// <summary>
    /// Clears the global reference set in Start, then destroys the window's GameObject.
    /// </summary>
    public void OnClose()
    {
        g.used_ship_bidding_detail_vc = null;

        Destroy(this.gameObject);
    }

    public void OnHelp()
    {
        g.gl.HelpIdx = 7;
        g.game_mgr.LoadHelpVC();
    }
}
