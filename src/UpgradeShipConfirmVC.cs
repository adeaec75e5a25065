/*
 * Confirmation popup for one ship upgrade. OnYes checks the user's credit and sends the upgrade
 * request; ResponseFromServer writes the returned values into the user and the selected ship,
 * refreshes the upgrade, status, port and money views, and then destroys the popup. request_idx is
 * set before each request so that the reply is routed to the right branch. Too little credit shows
 * message 31, whose OK opens the in-app view. A "not_anchor" reply shows message 2, whose close
 * logs out for relogin.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using UnityEngine.UI;

public class UpgradeShipConfirmVC : NetworkObject
{
	public ShipUpgradeVC _ShipUpgradeVC;
	
	public Text textTitle;
	public Text textUpgrade;
	public Text textCredit;
	
	public Text textMessage;
	
	public Text textButtonCancel;
	public Text textButtonOK;
	
	public int upgrade_idx=0;
	public int upgrade_credit=0;
	
	enum REQUEST {UPGRADE_SHIP};
	REQUEST request_idx;
	
	public void OnCancel()
	{
		Destroy(this.gameObject);
	}
	public void OnYes()
	{
		// The check uses <=, so a credit exactly equal to the cost is enough.
		if(upgrade_credit<=g.gl.User.credit)
		{
			request_idx=REQUEST.UPGRADE_SHIP;
			
			// The fields are joined with the same "` " separator that the reply is split on.
			string vString = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
			                              Global.GetRequestID(),
			                              g.gl.UserShip[g.gl.SelectedShipIdx].idx,
			                              upgrade_idx,
			                              g.gl.CurrentTime,
			                              g.gl.UserID,
			                              g.gl.Passwd);
			RequestToServer("ship/upgrade_ship_1.php", vString, true, -1);
		}
		else
		{
			ShowMessageBox(3, 31, null, false);
		}
	}
	
	protected override void CloseMessage_Ok(int message_index)
	{
		base.CloseMessage_Ok(message_index);
		
		if(message_index==31)
		{
			g.game_mgr.LoadInAppVC(-1);
		}
	}
	
	protected override void ChangeViewByMessageClose(int message_index)
	{
		base.ChangeViewByMessageClose(message_index);
		
		if(message_index==2){ g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.RELOGIN); }
	}
	
	protected override void ResponseFromServer(string content)
	{
		if(request_idx==REQUEST.UPGRADE_SHIP)
		{
			int i = 0;
			var cols = Regex.Split(content, "` ");
			// The reply counts as success only when its last column is this token. The leading
			// columns are read in order: credit, speed, fuel consumption, dwt, reward credit.
			if(cols[cols.Length-1].Equals("upgrade_ship_ok"))
			{
				g.gl.User.credit = int.Parse(cols[i++]);
				
				g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed = int.Parse(cols[i++]);
				g.gl.UserShip[g.gl.SelectedShipIdx].int_fuel_consumption = int.Parse(cols[i++]);
				g.gl.UserShip[g.gl.SelectedShipIdx].dwt = int.Parse(cols[i++]);
				
				g.gl.User.reward_credit = int.Parse(cols[i++]);
				
				// Each upgrade slot is kept as one decimal digit of upgrade. For example,
				// upgrade_idx 2 adds 10×10 = 100.
				int vUpgrade = 1;
				for(int j=0; j<upgrade_idx; ++j)
				{
					vUpgrade *= 10;
				}
				g.gl.UserShip[g.gl.SelectedShipIdx].upgrade += vUpgrade;
				
				// An anchored regular-operation ship that is not maintain_ready becomes
				// navigate_ready only after an upgrade with index 3 or above.
				if(g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 1 &&
				   g.gl.UserShip[g.gl.SelectedShipIdx].status == (int)Global.SHIP_STATUS.ANCHOR &&
				   g.gl.UserShip[g.gl.SelectedShipIdx].maintain_ready == false && 
				   upgrade_idx >= 3 )
				{
					g.gl.UserShip[g.gl.SelectedShipIdx].navigate_ready = true;
				}
				
				g.money_vc.UpdateValue();
				
				_ShipUpgradeVC.updateView();
				_ShipUpgradeVC._ShipStatusVC.updateView();
				
				_ShipUpgradeVC.AniUpgrade[upgrade_idx].SetActive(true);
				g.port_vc._ShipInfo.updateView();
				
				// The contract list is rebuilt only for ship types 0 and 1.
				if(g.gl.ShipInfo[ g.gl.UserShip[g.gl.SelectedShipIdx].model ].type==0 || g.gl.ShipInfo[ g.gl.UserShip[g.gl.SelectedShipIdx].model ].type==1)
					g.port_vc._ContractList.UpdateScrollView();
				
				g.gl.PlayEffect(SFX.UPGRADE);
				
				OnCancel();
			}
			else if(content.Equals("not_anchor"))
			{
				ShowMessageBox(1, 2, null, true);
			}
			else
			{
				ShowNetworkErrorMessage(content);
			}
		}
	}
}
