using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirmation before selling a ship, prefab "Subview/Port/SellShipConfirmVC". _FromView is the
/// ship window that opened it (ShipStatusVC in port, DrillShipVC on the world map); the ship is
/// the selected one.
/// </summary>
public class SellShipConfirmVC : NetworkObject
{
    public Text textTitle;
    public Text textShipName;
    public Text textSellPriceText;
    public Text textSellPrice;

    public Text textButtonCancel;
    public Text textButtonOK;

    [System.NonSerialized]
    public GameObject _FromView;

    void Start()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        textTitle.text = g.sub_lang.getString("sell");
        textShipName.text = g.gl.UserShip[g.gl.SelectedShipIdx].name;
        textSellPriceText.text = g.sub_lang.getString("sell_price");
        // The same 80 percent, truncated, that the calling window shows.
        textSellPrice.text = Currency.currencyS((int)(g.gl.UserShip[g.gl.SelectedShipIdx].value * 0.8f));
        textButtonCancel.text = g.sub_lang.getString("cancel");
        textButtonOK.text = g.sub_lang.getString("sell");
    }

    public void OnYes()
    {
        string data = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.gl.UserShip[g.gl.SelectedShipIdx].idx,
            g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("ship/sell_ship.php", data, true, -1);
    }

    protected override void ResponseFromServer(string content)
    {
        // Success ends with "sell_ship_ok"; the first two fields are the price paid and the loss
        // of company value.
        string[] value = Regex.Split(content, "` ");
        if (value[value.Length - 1].Equals("sell_ship_ok"))
        {
            g.gl.User.company_cash += long.Parse(value[0]);
            g.gl.User.company_value -= long.Parse(value[1]);
            g.money_vc.UpdateValue();

            int ship_idx = g.gl.SelectedShipIdx;
            if (g.gl.UserShip[ship_idx].model == (int)Global.SHIP_KIND.DRILL && g.gl.UserShip[ship_idx].port[0] >= 0)
                g.gl.UserOilField[g.gl.UserShip[ship_idx].port[0]].status = 0;

            if (g.gm_mgr != null)
                g.gm_mgr.DeselectShip();
            if (g.port_vc != null)
                g.port_vc._PortManager.CastOffSelectedShip(ship_idx);

            for (int i = ship_idx; i < g.gl.User.ship_num - 1; i++)
                g.gl.CopyUserShipData(i, i + 1);
            g.gl.User.ship_num--;
            g.gl.UserShipArrayIndex.Clear();
            for (int i = 0; i < g.gl.User.ship_num; i++)
                g.gl.UserShipArrayIndex.Add(g.gl.UserShip[i].idx, i);
            g.gl.SelectedShipIdx = -1;

            if (g.gm_mgr != null)
                g.gm_mgr.RemoveShipObject(ship_idx);
            if (g.game_main_vc != null)
                g.game_main_vc.ship_list.ResetShipListUnit();

            // In port the ship leaves the wharf as a listed ship does.
            if (g.port_vc != null)
            {
                g.port_vc.updateCurrentPortData();
                g.port_vc._ShipInfo.gameObject.SetActive(false);
                g.port_vc.ContractObjects.SetActive(false);
                if (g.port_vc.totalShipNum == 0)
                    g.port_vc.aniButtonWorldMap.enabled = true;
            }

            Destroy(_FromView);
            OnClose();
        }
        else
        {
            ShowNetworkErrorMessage(content);
        }
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
