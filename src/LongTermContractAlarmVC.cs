/*
 * Shows a popup for one long-term contract alarm, or for a ship whose lifetime is over, by filling
 * texts, progress bars and sprites from the shared state under g.gl. UpdateView must run first,
 * because it stores the alarm type and index that OnClose and the extension request read later. At
 * the low-shipment warning stage a button offers to extend the contract term for credit. The user
 * confirms in a message box handled by CloseMessage_Ok, which checks credit and sends the request.
 * ResponseFromServer then charges the price, moves the contract's time forward and closes the
 * view, and closing an END alarm grants the contract's experience.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class LongTermContractAlarmVC : NetworkObject
{
    public Text textMessage;
    public Text textItem;
    public Text textFareYear;
    public Text textPeriod;
    public Text textWeight;
    public Text textExperience;
    public Text[] textPortName;

    public Image imageItem;
    public Image imageCharacter;
    public Image imageTimeProgress;
    public Image imageShipmentProgress;
    public Image imageWeightProgress;
    public Image imageExperience;
    public Image imageUpperFrameBg;
    public Image[] imageNationalFlag;

    public Button buttonContractTimeAdd;

    public Sprite spriteGoodCharacter;
    public Sprite spriteCaptain;
    public Sprite spriteWarningBg;
    
    public GameObject objBg2;
    public GameObject objBottomGroup;

    /// <summary>
    /// Both fields are set by UpdateView and read later by OnClose and the extension request; for
    /// SHIP_LIFETIME_OVER the stored index points into UserShip rather than UserLongContract.
    /// </summary>
    private Type alarm_type;
    private int user_long_contract_idx;

    private enum REQUEST
    {
        /// <summary>
        /// Passed to RequestToServer as the request index and matched again in ResponseFromServer
        /// to recognise the reply.
        /// </summary>
        EXTEND_LONG_TERM_CONTRACT_TERM = 0,
    }

    public enum Type
    {
        NOT_STARTED_WARNING = 0,
        NOT_STARTED,
        NOT_ENOUGH_SHIPMENT_WARNING,
        NOT_ENOUGH_SHIPMENT,
        YEAR_END,
        YEAR_START,
        END,
        SHIP_LIFETIME_OVER,
    }

    /// <summary>
    /// idx indexes g.gl.UserShip for SHIP_LIFETIME_OVER and g.gl.UserLongContract for every other
    /// type.
    /// </summary>
    public void UpdateView(Type type, int idx)
    {
        alarm_type = type;
        user_long_contract_idx = idx;
        // The ship-lifetime notice hides the second background and the bottom group, so only the
        // message and the warning frame remain.
        if(type == Type.SHIP_LIFETIME_OVER)
        {
            objBg2.SetActive(false);
            objBottomGroup.SetActive(false);
            textMessage.text = string.Format(g.sub_lang.getString("ship_lifetime_over"), g.gl.UserShip[idx].name);
            imageUpperFrameBg.sprite = spriteWarningBg;
        }
        else
        {
            textItem.text = g.sub_lang.getString(string.Format("item_{0}", g.gl.UserLongContract[idx].item));
            imageItem.sprite = g.gl.ContractItemSmall[g.gl.UserLongContract[idx].item];
            textPortName[0].text = g.gl.PortInfo[g.gl.UserLongContract[idx].port_from].name;
            textPortName[1].text = g.gl.PortInfo[g.gl.UserLongContract[idx].port_to].name;
            imageNationalFlag[0].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[idx].port_from].country_idx);
            imageNationalFlag[1].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[idx].port_to].country_idx);

            textFareYear.text = Currency.currencyS(g.gl.UserLongContract[idx].fare_year);
            textPeriod.text = string.Format("{0}/{1} y", g.gl.UserLongContract[idx].current_period, g.gl.UserLongContract[idx].period);

            // A contract whose start_time is 0 measures time from contract_time as period 1. The
            // current year begins current_period - 1 years after the start: period 3 begins two
            // years in, and 146 days into it gives 146/365 = 0.4. The clamp keeps the bar within
            // 0..1 before or after that year.
            long start_time = g.gl.UserLongContract[idx].start_time;            
            int current_period = g.gl.UserLongContract[idx].current_period;
            if(g.gl.UserLongContract[idx].start_time == 0)
            {
                start_time = g.gl.UserLongContract[idx].contract_time;
                current_period = 1;
            }
            long year_check_time = DateFunc.addYearToDate(start_time, current_period - 1);
            imageTimeProgress.fillAmount = Mathf.Clamp01(DateFunc.getDayInterval(year_check_time, g.gl.CurrentTime) / 365.0f);

            // Shipped and completed weights are both shown as fractions of weight_year, clamped to
            // 0..1; e.g. 30 of 100 fills 0.3.
            float value = Mathf.Clamp01((float)g.gl.UserLongContract[idx].shipment_weight / (float)g.gl.UserLongContract[idx].weight_year);
            imageShipmentProgress.fillAmount = value;

            float weight_value = Mathf.Clamp01((float)g.gl.UserLongContract[idx].complete_weight / (float)g.gl.UserLongContract[idx].weight_year);
            imageWeightProgress.fillAmount = weight_value;
            textWeight.text = string.Format("{0}t", Currency.currency(g.gl.UserLongContract[idx].complete_weight));
            // The weight label sits just right of the filled part: a bar 200 wide at fraction 0.5
            // puts it at x = 200 * 0.5 + 4 = 104.
            Vector2 pos = textWeight.rectTransform.anchoredPosition;
            pos.x = (imageWeightProgress.GetComponent<RectTransform>().sizeDelta.x) * weight_value + 4.0f;
            textWeight.rectTransform.anchoredPosition = pos;

            // Not-started alarms tint the time bar red and leave the other two bar colours
            // unchanged. All other types tint it blue and then colour the shipment and weight
            // bars. END and YEAR_END get green. Otherwise the bars turn red-orange when elapsed
            // time runs ahead of completed weight (time 0.5, weight 0.3) and green when weight
            // keeps pace.
            if (type == Type.NOT_STARTED || type == Type.NOT_STARTED_WARNING)
            {
                imageTimeProgress.color = new Color(1.0f, 49.0f / 255.0f, 49.0f / 255.0f, 0.6f);
			}
            else
            {
                imageTimeProgress.color = new Color(84.0f / 255.0f, 174.0f / 255.0f, 1.0f, 0.6f);
                if(type == Type.END || type == Type.YEAR_END)
                {
                    imageShipmentProgress.color = new Color(50.0f / 255.0f, 1.0f, 0.0f, 76.5f / 255.0f);
                    imageWeightProgress.color = new Color(170.0f / 255.0f, 1.0f, 170.0f / 255.0f);
                }
                else if(imageTimeProgress.fillAmount > imageWeightProgress.fillAmount)
                {
                    imageShipmentProgress.color = new Color(1.0f, 50.0f / 255.0f, 0.0f, 76.5f / 255.0f);
                    imageWeightProgress.color = new Color(1.0f, 50.0f / 255.0f, 0.0f);
                }
                else
                {
                    imageShipmentProgress.color = new Color(50.0f / 255.0f, 210.0f / 255.0f, 0.0f, 76.5f / 255.0f);
                    imageWeightProgress.color = new Color(50.0f / 255.0f, 210.0f / 255.0f, 0.0f);
                }
            }

            // Experience is shown only for END, the same case in which OnClose adds it to the
            // user.
            if(type == Type.END)
            {
                textExperience.text = g.gl.UserLongContract[idx].earn_experience.ToString();
            }
            else
            {
                imageExperience.gameObject.SetActive(false);
                textExperience.gameObject.SetActive(false);
            }

            // The term-extension button is offered only at the low-shipment warning; its label is
            // set from the language table each time it is shown.
            if(type == Type.NOT_ENOUGH_SHIPMENT_WARNING)
            {
                buttonContractTimeAdd.gameObject.SetActive(true);
                buttonContractTimeAdd.GetComponentInChildren<Text>().text = g.sub_lang.getString("contract_time_add");
            }
            else
            {
                buttonContractTimeAdd.gameObject.SetActive(false);
            }

            int fail_fee = 0;
            string lang;

            switch (type)
            {
                case Type.NOT_STARTED_WARNING:
                    textMessage.text = g.sub_lang.getString("long_term_contract_not_started_warning");
                    imageUpperFrameBg.sprite = spriteWarningBg;
                    break;
                case Type.NOT_STARTED:
                    // The not-started fee is 20% of the yearly fare, truncated: a fare of 1000
                    // gives 200.
                    fail_fee = (int)(g.gl.UserLongContract[idx].fare_year * 0.2f);
                    textMessage.text = string.Format("{0}\n{1} : {2}", g.sub_lang.getString("long_term_contract_not_started"), g.sub_lang.getString("contract_fail_fee"), Currency.currencyS(fail_fee));
                    imageUpperFrameBg.sprite = spriteWarningBg;
                    break;
                case Type.NOT_ENOUGH_SHIPMENT_WARNING:
                    textMessage.text = g.sub_lang.getString("long_term_contract_not_enough_shipment_warning");
                    imageUpperFrameBg.sprite = spriteWarningBg;
                    break;
                case Type.NOT_ENOUGH_SHIPMENT:
                    // The shortfall fee is the smaller of 20% of the yearly fare and twice the
                    // yearly fare scaled by the missing share of weight_year. With fare 1000,
                    // weight_year 100 and 95 completed: fee1 = 200, fee2 = 1000 * 2 * 5 / 100 =
                    // 100, so 100 is shown.
                    int fee1 = (int)(g.gl.UserLongContract[idx].fare_year * 0.2f);
                    int fee2 = (int)(g.gl.UserLongContract[idx].fare_year * 2.0f * (g.gl.UserLongContract[idx].weight_year - g.gl.UserLongContract[idx].complete_weight) / g.gl.UserLongContract[idx].weight_year);
                    fail_fee = Math.Min(fee1, fee2);

                    lang = string.Format(g.sub_lang.getString("long_term_contract_not_enough_shipment"), current_period);
                    textMessage.text = string.Format("{0}\n{1} : {2}", lang, g.sub_lang.getString("contract_fail_fee"), Currency.currencyS(fail_fee));

                    imageUpperFrameBg.sprite = spriteWarningBg;
                    break;
                case Type.END:
                    textMessage.text = g.sub_lang.getString("long_term_contract_end");
                    imageCharacter.sprite = spriteGoodCharacter;
                    break;
                case Type.YEAR_END:
                    textMessage.text = string.Format(g.sub_lang.getString("long_term_contract_year_end"), current_period);
                    imageCharacter.sprite = spriteCaptain;
                    // YEAR_END and YEAR_START show the captain sprite mirrored by a negative x
                    // scale.
                    imageCharacter.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    break;
                case Type.YEAR_START:
                    textMessage.text = string.Format(g.sub_lang.getString("long_term_contract_year_start"), current_period);
                    imageCharacter.sprite = spriteCaptain;
                    imageCharacter.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Adds the experience here, once, before the view is destroyed, then tells the game manager
    /// that this subview closed. ResponseFromServer also ends in this call after a successful
    /// extension.
    /// </summary>
    public void OnClose()
    {
        if(alarm_type == Type.END)
        {
            g.gl.User.experience += g.gl.UserLongContract[user_long_contract_idx].earn_experience;
            g.money_vc.UpdateExpAndTrust();
        }
        g.game_mgr.OnSubviewClose(this.gameObject.GetInstanceID(), false);
        Destroy(this.gameObject);
    }

    public void OnContractTimeAdd()
    {
        // Shows the extension price in a confirmation box whose index 116 is answered in
        // CloseMessage_Ok.
        ShowMessageBox(3, 116, g.gl.LongContractTimeAddCredit.ToString());
    }

    protected override void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);

        // Index 31 is the box shown when credit is too low, and confirming it opens the in-app
        // view; 116 is the extension confirmation.
        if (message_index == 31)
        {
            g.game_mgr.LoadInAppVC();
        }
        else if (message_index == 116)
        {
            // Credit is checked locally before any request is sent; when it falls short, box 31 is
            // shown instead.
            if (g.gl.User.credit < g.gl.LongContractTimeAddCredit)
            {
                ShowMessageBox(3, 31, null);
            }
            else
            {
                // Timer 0 is stopped before the request. The body joins request id, the contract's
                // server-side idx, current time, user id and password with the "` " separator that
                // the reply is split on too.
                g.game_timer.StopTimer(0);
                string send_body = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.gl.UserLongContract[user_long_contract_idx].idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
                RequestToServer("port/extend_long_term_contract_term.php", send_body, true, (int)REQUEST.EXTEND_LONG_TERM_CONTRACT_TERM);
            }
        }
    }

    protected override void ResponseFromServer(string content, int request_idx)
    {
        if (request_idx == (int)REQUEST.EXTEND_LONG_TERM_CONTRACT_TERM)
        {
            // A reply counts as successful only when its last field is the ok token; the first
            // field holds the price actually charged, and any other reply is shown as a network
            // error.
            string[] words = Regex.Split(content, @"` ");
            if (words[words.Length - 1].Equals("extend_long_term_contract_term_ok"))
            {
                int price = int.Parse(words[0]);
                // The price comes off both credit and reward_credit; reward_credit is floored at
                // 0, e.g. reward 50 and price 80 leaves 0.
                g.gl.User.credit -= price;
                g.gl.User.reward_credit -= price;
                if (g.gl.User.reward_credit < 0)
                {
                    g.gl.User.reward_credit = 0;
                }
                g.money_vc.UpdateValue();

                // A status 0 contract has its contract_time moved by 15.0 through
                // DateFunc.getDateSince, and a status 1 contract its start_time; other statuses
                // keep their times. These are the values UpdateView measures the time bar from.
                if (g.gl.UserLongContract[user_long_contract_idx].status == 0)
                {
                    g.gl.UserLongContract[user_long_contract_idx].contract_time = DateFunc.getDateSince(g.gl.UserLongContract[user_long_contract_idx].contract_time, 15.0f);
                }
                else if(g.gl.UserLongContract[user_long_contract_idx].status == 1)
                {
                    g.gl.UserLongContract[user_long_contract_idx].start_time = DateFunc.getDateSince(g.gl.UserLongContract[user_long_contract_idx].start_time, 15.0f);
                }

                OnClose();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }
}
