/*
 * Fills one row of the long-term contract bidding list from shared game state in g.gl, reading the
 * contract at PortLongContract[SelectedLongContractShipType, main_idx]. UpdateUnit writes every
 * label, picks one of three timing states from the seconds left until bid_end_time, and then lays
 * out bid, result and delete controls by mode: BiddingListByPort true shows a port's contracts and
 * looks up the player's bid in ContractBid, while false shows the player's own bids from the
 * contract's bid_price. The button handlers pass main_idx to the BiddingListVC controller, so
 * UpdateUnit must run first to set main_idx and time_over.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BiddingListUnit : ScrollViewUnit
{
    public Image imageBackground;
    public Image frameItem;
    public Image imageItem;
    public Text textItem;
    public Image imageFromPort;
    public Text textFromPort;
    public Image imageToPort;
    public Text textToPort;
    public Text textContractTime;
    public Text textWeight;
    public Text textWeightPerShipping;
    public Text textCost;
    public Text textDistance;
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
    public Button buttonBranch;
    public Image imageButtonBranch;

    public Sprite[] spriteBackground;
    public Sprite[] spriteResult;

    /// <summary>
    /// Set by UpdateUnit: false only while more than request_limit_time seconds remain, true in the
    /// closing window and after the end; OnSelectUnit reads it to block selection.
    /// </summary>
    bool time_over = false;
    /// <summary>
    /// Threshold in seconds, compared with the result of DateFunc.getTimeInterval, below which a
    /// contract counts as closing.
    /// </summary>
    long request_limit_time = 60;
    /// <summary>
    /// Slot 0 is never set here; slots 1 to 4 are written on each UpdateUnit call and are divided
    /// into the round-trip distance to get hours at sea.
    /// </summary>
    float[] speed_by_ship_type = new float[5];
    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;

        speed_by_ship_type[1] = 21;
        speed_by_ship_type[2] = 13;
        speed_by_ship_type[3] = 19;
        speed_by_ship_type[4] = 22;

        // Groups items in bands of 30, with items from 70 up shifted one band: item 45 gives 45 /
        // 30 = 1, while item 75 gives 2 + 1 = 3. The same index picks the speed further down.
        Int32 wharf_index = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].item / 30;
        if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].item >= 70)
        {
            wharf_index += 1;
        }
        frameItem.color = g.gl.Color_Wharfs[wharf_index];

        // The item number indexes the small sprite array and also builds the localisation key, so
        // item 12 reads "item_12".
        imageItem.sprite = g.gl.ContractItemSmall[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].item];
        textItem.text = g.sub_lang.getString(string.Format("item_{0}", g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].item));

        imageFromPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_from].country_idx);
        textFromPort.text = g.gl.PortInfo[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_from].name;
        imageToPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_to].country_idx);
        textToPort.text = g.gl.PortInfo[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_to].name;

        textContractTime.text = string.Format("{0} {1}", g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].period, g.sub_lang.getString("year"));
        textWeight.text = string.Format("{0}t /{1}", Currency.currency(g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].weight_year), g.sub_lang.getString("year"));

        float distance = 0;
        // RouteDistance is read with the lower port index first, so from 7 to 3 and from 3 to 7
        // both read RouteDistance[3, 7].
        if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_to > g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_from)
        {
            distance = g.gl.RouteDistance[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_from, g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_to];
        }
        else
        {
            distance = g.gl.RouteDistance[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_to, g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_from];
        }
        textDistance.text = string.Format("{0} nm", Currency.currency((Int32)distance));

        Int32 ship_type = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].item / 30;
        if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].item >= 70)
        {
            ship_type += 1;
        }
        // Round-trip hours converted to days with a 1.1 factor: distance 2000 at speed 21 gives
        // 4000 / 21 = 190.5 h, / 24 = 7.94, x 1.1 = 8.73 days, so per_day = floor(365 / 8.73) = 41
        // sailings a year.
        float day = distance * 2 / speed_by_ship_type[ship_type] / 24 * 1.1f;
        Int32 per_day = (Int32)Mathf.Floor(365 / day);
        Int32 per_capacity = (Int32)((float)g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].weight_year / (float)per_day);
        // Rounds the load per sailing up to the next hundred by integer division: 500000 / 41 =
        // 12195 becomes 12200, and a value already on a hundred, such as 12200, still becomes
        // 12300.
        per_capacity = ((per_capacity + 100) / 100) * 100;
        textWeightPerShipping.text = string.Format("{0} t x {1}{2} /{3}", Currency.currency(per_capacity), per_day, g.sub_lang.getString("sail_count"),g.sub_lang.getString("year"));

        textBidding.text = g.sub_lang.getString("bidding");

        // Seconds left until bidding closes; above 60 the contract is open, from 1 to 60 it is
        // closing, and at 0 or below it has ended.
        long remain_time = DateFunc.getTimeInterval(g.gl.CurrentServerTime, g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].bid_end_time);
        textRemainTime.gameObject.SetActive(true);
        if (remain_time > request_limit_time)
        {
            imageBidding.gameObject.SetActive(true);
            if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].bid_count <= 0)
            {
                imageBidderNum.gameObject.SetActive(false);
            }
            else
            {
                textBidderNum.text = string.Format("{0}", g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].bid_count);
                imageBidderNum.gameObject.SetActive(true);
            }

            imageRemainTime.gameObject.SetActive(true);

            // Splits seconds into hours, minutes and seconds, each padded to two digits: 3725
            // shows as 01:02:05.
            textRemainTime.text = string.Format("{0:00}:{1:00}:{2:00}", remain_time / 3600, (remain_time % 3600) / 60, (remain_time % 3600) % 60);
            textBiddingFinish.text = string.Empty;

            time_over = false;
        }
        else if (remain_time <= request_limit_time && remain_time > 0)
        {
            // In the closing window the countdown stays visible but the bidding badge is hidden
            // and the row is marked time_over, so it can no longer be selected.
            imageBidding.gameObject.SetActive(false);

            imageRemainTime.gameObject.SetActive(true);
            textRemainTime.text = string.Format("{0:00}:{1:00}:{2:00}", remain_time / 3600, (remain_time % 3600) / 60, (remain_time % 3600) % 60);
            textBiddingFinish.text = g.sub_lang.getString("bidding_finish");

            time_over = true;
        }
        else
        {
            imageBidding.gameObject.SetActive(false);

            imageRemainTime.gameObject.SetActive(false);

            if (g.gl.BiddingListByPort == true)
            {
                textRemainTime.text = " ";
            }
            else
            {
                // The last two digits are dropped, then the value is printed as the digits above
                // ten thousand and two two-digit groups joined by dots, so 1234567800 becomes
                // 1234.56.78.
                Int64 end_days = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].bid_end_play_time / 100;
                textRemainTime.text = string.Format("{0}.{1:00}.{2:00}", end_days / 10000, (end_days % 10000) / 100, end_days % 100);
            }

            textBiddingFinish.text = g.sub_lang.getString("bidding_end");

            time_over = true;
        }

        // Hidden here so a reused row shows no stale result; only the branches below turn it back
        // on.
        imageResult.gameObject.SetActive(false);
        if (g.gl.BiddingListByPort == true)
        {
            // 계약입찰시 분할된 포트에 대한 일감입찰 정보 표시

            int i = -1;
            // Linear scan of the first 400 ContractBid entries for the one with this contract's
            // idx; i stays -1 when the player has no entry.
            for (int w = 0; w < 400; ++w)
            {
                if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].idx == g.gl.ContractBid[w].idx)
                {
                    i = w;
                    break;
                }
            }

            if (i >= 0)
            {
                // A stored bid price of 0 is shown as a cancelled bid, with no cost text.
                if (g.gl.ContractBid[i].bid_price == 0)
                {
                    textBiddingFinish.text = g.sub_lang.getString("cancel_bidding");
                    textCost.text = string.Empty;

                    imageBidding.gameObject.SetActive(false);
                }
                else
                {
                    textCost.color = new Color32(255, 129, 68, 255);
                    // Shows the bid and its share of max_bid_price to one decimal: a bid of 900
                    // against a maximum of 1200 shows 75.0%.
                    textCost.text = string.Format("${0} ({1:f1}%) /{2}", Currency.currency(g.gl.ContractBid[i].bid_price), (float)g.gl.ContractBid[i].bid_price / (float)g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].max_bid_price * 100.0f, g.sub_lang.getString("year"));
                    imageBidding.gameObject.SetActive(false);

                    // A result badge appears only once bidding has ended and win is non-zero; win
                    // is used directly as the index into spriteResult.
                    if (remain_time <= 0 && g.gl.ContractBid[i].win != 0)
                    {
                        imageResult.sprite = spriteResult[g.gl.ContractBid[i].win];
                        imageResult.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                // With no bid from the player, the row shows the contract's maximum price in a
                // yellow tone instead of the orange used for placed bids.
                textCost.color = new Color32(255, 195, 34, 255);
                textCost.text = string.Format("${0} /{1}", Currency.currency(g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].max_bid_price), g.sub_lang.getString("year"));
                imageResult.gameObject.SetActive(false);
            }
            buttonDelete.gameObject.SetActive(false);
        }
        else
        {
            // Own-bids mode: the contract's own bid_price holds the player's bid, and a delete
            // button can appear.
            if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].bid_price == 0)
            {
                // This text is overwritten straight away two lines below, and then again in the
                // branch below.
                textBiddingFinish.text = g.sub_lang.getString("cancel_bidding");
                textCost.text = string.Empty;

                textBiddingFinish.text = string.Empty;
                imageBidding.gameObject.SetActive(false);
                buttonDelete.gameObject.SetActive(true);
                textButtonDelete.text = g.sub_lang.getString("delete");
                imageRemainTime.gameObject.SetActive(true);
                // After the end, the clock icon is disabled, the remaining-time text becomes the
                // cancel message and deletion is offered; before the end the cancel message goes
                // in textBiddingFinish and delete stays hidden.
                if (remain_time <= 0)
                {
                    imageRemainTime.enabled = false;
                    textRemainTime.text = g.sub_lang.getString("cancel_bidding");
                    textBiddingFinish.text = string.Empty;

                    buttonDelete.gameObject.SetActive(true);
                    textButtonDelete.text = g.sub_lang.getString("delete");
                }
                else
                {
                    imageRemainTime.enabled = true;
                    textBiddingFinish.text = g.sub_lang.getString("cancel_bidding");

                    buttonDelete.gameObject.SetActive(false);
                }
            }
            else
            {
                textCost.color = new Color32(255, 129, 68, 255);
                textCost.text = string.Format("${0} ({1:f1}%) /{2}", Currency.currency(g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].bid_price), (float)g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].bid_price / (float)g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].max_bid_price * 100.0f, g.sub_lang.getString("year"));
                imageBidding.gameObject.SetActive(false);

                // The win flag lives in ContractBid, so the same 400-entry scan is repeated; a
                // null sprite for that win value hides the badge instead of showing an empty
                // image.
                if (remain_time <= 0)
                {
                    int i = -1;
                    for (int w = 0; w < 400; ++w)
                    {
                        if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].idx == g.gl.ContractBid[w].idx)
                        {
                            i = w;
                            break;
                        }
                    }
                    if (i >= 0 && g.gl.ContractBid[i].win != 0)
                    {
                        if (spriteResult[g.gl.ContractBid[i].win] != null)
                        {
                            imageResult.sprite = spriteResult[g.gl.ContractBid[i].win];
                            imageResult.gameObject.SetActive(true);
                        }
                        else
                        {
                            imageResult.gameObject.SetActive(false);
                        }
                    }

                    imageRemainTime.gameObject.SetActive(false);

                    textBiddingFinish.text = string.Empty;

                    // Delete is offered only once bidding has ended; while it is still running the
                    // button is hidden.
                    buttonDelete.gameObject.SetActive(true);
                    textButtonDelete.text = g.sub_lang.getString("delete");
                }
                else
                {
                    buttonDelete.gameObject.SetActive(false);
                }
            }
        }

        // 가지항 활성화
        textToPort.color = Color.white;
        // Starts from a disabled branch button and white destination label, then the branches
        // below decide the final state.
        imageButtonBranch.enabled = false;
        SetGui.SetButtonDisable(buttonBranch);
        // Outside port mode, or with no branch list, the branch button stays disabled and each
        // port label turns cyan when the player has a branch at that port.
        if (g.branch_list == null || g.gl.BiddingListByPort == false)
        {
            imageButtonBranch.enabled = false;
            SetGui.SetButtonDisable(buttonBranch);
            if (g.gl.UserPort[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_from].branch > 0)
            {
                textFromPort.color = Color.cyan;
            }
            else
            {
                textFromPort.color = Color.white;
            }
            if (g.gl.UserPort[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_to].branch > 0)
            {
                textToPort.color = Color.cyan;
            }
            else
            {
                textToPort.color = Color.white;
            }
        }
        else
        {
            // In port mode only the destination port is checked: a branch there turns its label
            // cyan and enables the branch button.
            if (g.gl.UserPort[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].port_to].branch > 0)
            {
                textToPort.color = Color.cyan;
                imageButtonBranch.enabled = true;
                SetGui.SetButtonEnable(buttonBranch);
            }
            else
            {
                textToPort.color = Color.white;
                imageButtonBranch.enabled = false;
                SetGui.SetButtonDisable(buttonBranch);
            }
        }
    }

    public void OnSelectUnit()
    {
        // Rows in the closing window or already ended ignore taps, based on the time_over value
        // set by the last UpdateUnit.
        if (time_over == false)
        {
            ((BiddingListVC)unit_controller).SelectContractUnit(main_idx);
        }
    }

    public void OnDeleteUnit()
    {
        ((BiddingListVC)unit_controller).DeleteContractUnit(main_idx);
    }

    public void OnBranch()
    {
        ((BiddingListVC)unit_controller).BranchUnit(main_idx);
    }

    public override void Selected(bool selected)
    {
        // The base handling runs first, then the background sprite is swapped: index 1 when
        // selected, index 0 otherwise, so spriteBackground needs at least two entries.
        base.Selected(selected);

        if (selected == true)
        {
            imageBackground.sprite = spriteBackground[1];
        }
        else
        {
            imageBackground.sprite = spriteBackground[0];
        }
    }
}
