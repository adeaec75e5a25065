/*
 * Fills one row of the alarm list from g.gl.Alarm[idx] and sends the row's buttons back to
 * AlarmVC. UpdateUnit sets the icon, date and title from the alarm's msg_index, then picks a
 * layout: ship alarms (7), ship sale (8), ship class (10, 11) or item and route (9 and every other
 * index). For those other indices the route comes from the matching UserLongContract entry. The
 * index that a lookup finds is stored in _detail_array_idx, and OnDetailUnit later passes it to
 * AlarmVC.DetailAlarmUnit, so a row must be updated before its detail button is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlarmListUnit : ScrollViewUnit
{
    public Image imageEvent;
    public Text textDate;
    public Text textMessageTitle;
    public Image imageItem;
    public Text textItem;
    public Image imagePortFrom;
    public Text textPortFrom;
    public Image imagePortTo;
    public Text textPortTo;
    public Text textShipName;
    public Button buttonDetail;
    public Button buttonDelete;

    /// <summary>
    /// Index into UserShip or UserLongContract. Each lookup sets it, and it is -1 when the
    /// lookup finds no match.
    /// </summary>
    private int _detail_array_idx;

    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        // Indices 2 and 4 share sprite slot 2, and every other index selects
        // spriteEvent[msg_index] directly, so spriteEvent needs an entry for each such index; for
        // example, msg_index 4 shows spriteEvent[2].
        if (g.gl.Alarm[_main_idx].msg_index == 2
            || g.gl.Alarm[_main_idx].msg_index == 4)
        {
            imageEvent.sprite = g.alarm_vc.spriteEvent[2];
        }
        else
        {
            imageEvent.sprite = g.alarm_vc.spriteEvent[g.gl.Alarm[_main_idx].msg_index];
        }
        // The integer date is split by division; for example, 20305123 gives 20305123 / 1000000 =
        // 20 and (305123) / 10000 = 30, shown as "20.30".
        textDate.text = string.Format("{0}.{1}", g.gl.Alarm[_main_idx].date / 1000000,
                                                    (g.gl.Alarm[_main_idx].date % 1000000) / 10000);
        // The title key is "alarm_" plus the index, for example "alarm_7".
        textMessageTitle.text = string.Format("{0}", g.sub_lang.getString("alarm_" + g.gl.Alarm[_main_idx].msg_index));

        if (g.gl.Alarm[_main_idx].msg_index == 7)
        {
            // Reset first so a value left by an earlier UpdateUnit call does not stand in when no
            // ship matches.
            _detail_array_idx = -1;
            for (int i = 0; i < g.gl.User.ship_num; ++i)
            {
                if (g.gl.UserShip[i].idx == g.gl.Alarm[_main_idx].arg[0])
                {
                    _detail_array_idx = i;
                    break;
                }
            }
            imageItem.gameObject.SetActive(false);
            // With no matching ship the line is blank; otherwise the "alarm_msg_7" format gets the
            // ship's name and the name of the port at port[1].
            textShipName.text = _detail_array_idx < 0 ? string.Empty : string.Format(g.sub_lang.getString("alarm_msg_" + g.gl.Alarm[_main_idx].msg_index), g.gl.UserShip[_detail_array_idx].name, g.gl.PortInfo[g.gl.UserShip[_detail_array_idx].port[1]].name);
        }
        else if(g.gl.Alarm[_main_idx].msg_index == 8)
        {
            imageItem.gameObject.SetActive(false);
            // Here arg[0] is used directly as a ShipInfo index with no search, arg[1] is the price
            // and arg[2] is printed as a percentage; _detail_array_idx is not touched because the
            // detail button is hidden below.
            int ship_info_idx = g.gl.Alarm[_main_idx].arg[0];
            textShipName.text = string.Format("{0} / {1}t / {2} : {3} ({4}%)", g.sub_lang.getString("ship_type_" + g.gl.ShipInfo[ship_info_idx].type), Currency.currency(g.gl.ShipInfo[ship_info_idx].dwt),
                                                                            g.sub_lang.getString("sell_price"), Currency.currencyS(g.gl.Alarm[_main_idx].arg[1]), g.gl.Alarm[_main_idx].arg[2]);
        }
        else if(g.gl.Alarm[_main_idx].msg_index == 10)
        {
            imageItem.gameObject.SetActive(false);
            int ship_info_idx = g.gl.Alarm[_main_idx].arg[0];
            string ship_type = g.sub_lang.getString("ship_type_" + g.gl.ShipInfo[ship_info_idx].type);
            // The class key joins type and class, for example type 3 and class 2 give
            // "ship_class_3_2".
            string class_name = g.sub_lang.getString("ship_class_" + g.gl.ShipInfo[ship_info_idx].type + "_" + g.gl.ShipInfo[ship_info_idx]._class);
            textShipName.text = string.Format(g.sub_lang.getString("alarm_msg_" + g.gl.Alarm[_main_idx].msg_index), ship_type + " " + class_name);
        }
        else if (g.gl.Alarm[_main_idx].msg_index == 11)
        {
            imageItem.gameObject.SetActive(false);
            int ship_info_idx = g.gl.Alarm[_main_idx].arg[0];
            string ship_type = g.sub_lang.getString("ship_type_" + g.gl.ShipInfo[ship_info_idx].type);
            string class_name = g.sub_lang.getString("ship_class_" + g.gl.ShipInfo[ship_info_idx].type + "_" + g.gl.ShipInfo[ship_info_idx]._class);
            // Same as case 10, plus arg[1] formatted as currency for the second placeholder.
            textShipName.text = string.Format(g.sub_lang.getString("alarm_msg_" + g.gl.Alarm[_main_idx].msg_index), ship_type + " " + class_name, Currency.currencyS(g.gl.Alarm[_main_idx].arg[1]));
        }
        else
        {
            int item;
            int port_from;
            int port_to;

            // Index 9 carries the item and both ports in arg[0..2]; every other index looks up the
            // contract whose idx equals arg[0].
            if(g.gl.Alarm[_main_idx].msg_index == 9)
            {
                item = g.gl.Alarm[_main_idx].arg[0];
                port_from = g.gl.Alarm[_main_idx].arg[1];
                port_to = g.gl.Alarm[_main_idx].arg[2];
            }
            else
            {
                _detail_array_idx = -1;
                for (int i = 0; i < g.gl.UserLongContractNum; ++i)
                {
                    if (g.gl.UserLongContract[i].idx == g.gl.Alarm[_main_idx].arg[0])
                    {
                        _detail_array_idx = i;
                        break;
                    }
                }
                // With no matching contract, the row hides its item and detail button and returns
                // early, so the final block cannot re-enable detail with an index of -1.
                if (_detail_array_idx < 0)
                {
                    imageItem.gameObject.SetActive(false);
                    textShipName.text = string.Empty;
                    buttonDetail.gameObject.SetActive(false);
                    return;
                }
                item = g.gl.UserLongContract[_detail_array_idx].item;
                port_from = g.gl.UserLongContract[_detail_array_idx].port_from;
                port_to = g.gl.UserLongContract[_detail_array_idx].port_to;
            }
            imageItem.gameObject.SetActive(true);
            imageItem.sprite = g.gl.ContractItemSmall[item];
            textItem.text = g.sub_lang.getString("item_" + item);
            imagePortFrom.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_from].country_idx);
            imagePortTo.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_to].country_idx);
            textPortFrom.text = g.gl.PortInfo[port_from].name;
            textPortTo.text = g.gl.PortInfo[port_to].name;
            textShipName.text = string.Empty;
        }
        
        // Only rows that reached a contract lookup successfully keep the detail button, since
        // indices 7 to 11 hide it here.
        if (g.gl.Alarm[_main_idx].msg_index == 7
            || g.gl.Alarm[_main_idx].msg_index == 8
            || g.gl.Alarm[_main_idx].msg_index == 9
            || g.gl.Alarm[_main_idx].msg_index == 10
            || g.gl.Alarm[_main_idx].msg_index == 11)
        {
            buttonDetail.gameObject.SetActive(false);
        }
        else
        {
            buttonDetail.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Passes the UserLongContract index found by the last UpdateUnit, not the alarm index.
    /// </summary>
    public void OnDetailUnit()
    {
        ((AlarmVC)unit_controller).DetailAlarmUnit(_detail_array_idx);
    }

    /// <summary>
    /// Passes the row's position in g.gl.Alarm, which AlarmVC removes from the list.
    /// </summary>
    public void OnDeleteUnit()
    {
        ((AlarmVC)unit_controller).DeleteAlarmUnit(main_idx);
    }

    public override void Selected(bool selected)
    {
        base.Selected(selected);
    }
}
