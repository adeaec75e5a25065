/*
 * Shows what the next level of one wharf at the selected port gives and costs, and upgrades it for
 * cash through port/upgrade_wharf.php. updateView plays the open sound and sets wharf_type and
 * upgrade_cost, which OnUpgrade and the reply rely on, so the opener must call it with the wharf
 * type and must set _PortDetailVC before any button is used. On an upgrade_wharf_ok reply the
 * spent amount is taken from cash and the level from the reply is stored. The port windows are
 * then redrawn, and the completion window is opened before this one closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Wharf upgrade window, prefab "Subview/Port/WharfUpgradeVC", opened from the port detail window
/// for one wharf type. The upgrade costs the value it adds to the port (value × WharfValueRatio of
/// that wharf), in cash.
/// </summary>
public class WharfUpgradeVC : NetworkObject
{
    /// <summary>
    /// Set by the opening code, not by the inspector; the reply handler calls its updateView after
    /// a successful upgrade.
    /// </summary>
    [System.NonSerialized]
    public PortDetailVC _PortDetailVC;

    public Text textTitle;
    public Text textWharfName;
    public Text textLevel;
    public Text textMaxDwt;
    public Text textCost;
    public Text textButtonUpgrade;

    private int wharf_type;
    private long upgrade_cost;

    private enum REQUEST
    {
        UPGRADE_WHARF,
    }
    private REQUEST request_idx;

    public void updateView(int type)
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        wharf_type = type;
        int level = g.gl.PortInfo[g.gl.SelectedPortIdx].pier_level[type];
        // The cost is the port value times column 1 of this wharf's ratio row, with any fraction
        // dropped by the cast: a value of 1,000,000 and a ratio of 0.25 give 250,000.
        upgrade_cost = (long)(g.gl.PortInfo[g.gl.SelectedPortIdx].value * g.gl.WharfValueRatio[type, 1]);

        textTitle.text = g.sub_lang.getString("upgrade");
        textWharfName.text = g.sub_lang.getString(string.Format("wharf_type_{0}", type));
        // The current level and the one after it, for example "Lv 2 → 3".
        textLevel.text = string.Format("Lv {0} → {1}", level, level + 1);
        // The tonnage shown is the maximum for the next level, level + 1, not the current one.
        textMaxDwt.text = string.Format("{0} : {1}t", g.sub_lang.getString("dwt"), Currency.currency(g.gl.MaxShipDWTByWharfLevel[type, level + 1]));
        textCost.text = Currency.currency(upgrade_cost);
        textButtonUpgrade.text = g.sub_lang.getString("upgrade");
    }

    public void OnUpgrade()
    {
        g.gl.PlayEffect(SFX.NORMAL_BUTTON);

        if (g.gl.User.company_cash >= upgrade_cost)
        {
            request_idx = REQUEST.UPGRADE_WHARF;
            string request = string.Format("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID(), g.gl.SelectedPortIdx, wharf_type, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
            RequestToServer("port/upgrade_wharf.php", request);
        }
        else
        {
            // Group 1 box with message 30; no request is sent.
            ShowMessageBox(1, 30);
        }
    }

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.UPGRADE_WHARF)
        {
            string[] contents = Regex.Split(content, "` ");
            if (contents[contents.Length - 1].Equals("upgrade_wharf_ok"))
            {
                // Cash drops by the amount the server reports rather than by upgrade_cost.
                long money_spent = long.Parse(contents[0]);
                g.gl.User.company_cash -= money_spent;
                g.money_vc.UpdateValue();
                // The new level is taken from the second reply field, not computed as level + 1
                // here.
                g.gl.PortInfo[g.gl.SelectedPortIdx].pier_level[wharf_type] = int.Parse(contents[1]);
                _PortDetailVC.updateView();
                g.port_vc._PortManager.updateWharf();

                // The completion window names the wharf type it shows.
                g.gl.CompleteWindowsType = wharf_type;
                Instantiate(Resources.Load<GameObject>("Subview/Port/BuyPortCompleteVC"));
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
