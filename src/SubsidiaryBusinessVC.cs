/*
 * Shows the price or the income of one subsidiary building at the selected port and buys it for
 * cash through port/buy_subsidiary_business.php. updateView reads the price, the owned flag and
 * the income for g.gl.SelectedPortIdx and the building type from g.gl, then shows the buy button
 * only when the building is not owned and the income only when it is. OnBuy compares cash with
 * that price before sending the request. On a buy_subsidiary_business_ok reply the amount in the
 * first field is taken from cash, the building is marked owned, the port windows are redrawn and
 * this window closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Subsidiary business of a branch port, prefab "Subview/Port/SubsidiaryBusinessVC": a warehouse
/// (g.gl.SelectedPortSubBuildingType 3) or a trailer yard (4), bought with cash at the port's
/// warehouse_price or trailer_price.
/// </summary>
public class SubsidiaryBusinessVC : NetworkObject
{
    public Text textTitle;
    public Text textBuildingName;
    public Text textPriceText;
    public Text textPrice;
    public Text textIncomeText;
    public Text textIncome;
    public Text textMessage;
    public Button buttonBuy;
    public Text textButtonBuy;

    /// <summary>
    /// Set by updateView, which Start runs, so OnBuy always compares cash against the price of the
    /// building shown.
    /// </summary>
    private int price;

    private enum REQUEST
    {
        BUY_SUBSIDIARY,
    }
    /// <summary>
    /// Set before the request so the reply handler knows what it answers; as the enum has one
    /// value, every reply takes the buy branch.
    /// </summary>
    private REQUEST request_idx;

    void Start()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        updateView();
    }

    void updateView()
    {
        int type = g.gl.SelectedPortSubBuildingType;
        bool owned;
        long income;
        // Any type other than 3 reads the trailer fields, so type 4 and any other value are shown
        // as the trailer yard.
        if (type == 3)
        {
            price = g.gl.PortInfo[g.gl.SelectedPortIdx].warehouse_price;
            owned = g.gl.UserPort[g.gl.SelectedPortIdx].warehouse > 0;
            // Element 1 of the income array is the one shown as total income.
            income = g.gl.UserPort[g.gl.SelectedPortIdx].warehouse_income[1];
        }
        else
        {
            price = g.gl.PortInfo[g.gl.SelectedPortIdx].trailer_price;
            owned = g.gl.UserPort[g.gl.SelectedPortIdx].trailer > 0;
            income = g.gl.UserPort[g.gl.SelectedPortIdx].trailer_income[1];
        }

        textTitle.text = g.sub_lang.getString("port_facility");
        // The language key is built from the type, so type 3 reads "port_building_3" and type 4
        // reads "port_building_4".
        textBuildingName.text = g.sub_lang.getString(string.Format("port_building_{0}", type));
        textPriceText.text = g.sub_lang.getString("building_cost");
        textPrice.text = Currency.currency(price);
        textIncomeText.text = g.sub_lang.getString("total_income");
        textIncome.text = Currency.currencyS(income);
        textMessage.text = g.sub_lang.getString(string.Format("port_building_msg_{0}", type));
        textButtonBuy.text = g.sub_lang.getString("buy");

        textIncome.gameObject.SetActive(owned);
        buttonBuy.gameObject.SetActive(!owned);
    }

    public void OnBuy()
    {
        g.gl.PlayEffect(SFX.NORMAL_BUTTON);

        if (g.gl.User.company_cash >= price)
        {
            request_idx = REQUEST.BUY_SUBSIDIARY;
            string request = string.Format("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID(), g.gl.SelectedPortIdx, g.gl.SelectedPortSubBuildingType, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
            RequestToServer("port/buy_subsidiary_business.php", request);
        }
        else
        {
            // Group 1 box with message 30; no request is sent and the window stays open.
            ShowMessageBox(1, 30);
        }
    }

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.BUY_SUBSIDIARY)
        {
            string[] contents = Regex.Split(content, "` ");
            if (contents[contents.Length - 1].Equals("buy_subsidiary_business_ok"))
            {
                long money_spent = long.Parse(contents[0]);
                // Cash drops by the amount the server reports in the first field, not by the local
                // price.
                g.gl.User.company_cash -= money_spent;
                g.money_vc.UpdateValue();

                if (g.gl.SelectedPortSubBuildingType == 3)
                {
                    // Ownership is set to 1 before the redraws below, so those views show the
                    // building as owned.
                    g.gl.UserPort[g.gl.SelectedPortIdx].warehouse = 1;
                }
                else
                {
                    g.gl.UserPort[g.gl.SelectedPortIdx].trailer = 1;
                }
                // The port windows are redrawn from the updated ownership before OnClose destroys
                // this window.
                g.port_vc._PortSubBuildingInfo.updateView();
                g.port_vc._PortManager.updatePortBuildings();
                OnClose();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
