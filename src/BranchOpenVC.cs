/*
 * Popup that shows the cost of opening a branch at the selected port and sends the open request.
 * On success it charges the amount the server returns and marks the port as a branch. It also
 * refreshes the port views and sets up the completion window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class BranchOpenVC : NetworkObject {
	public Text textTitle;
	public Text textBuildingCostsText;
	public Text textBuildingCosts;
	public Text textOperatingCostsText;
	public Text textOperatingCosts;
	public Text textMessage;
	public Text textButtonOpen;
	
	int open_branch_cost;

	private enum REQUEST {
		BRANCH_OPEN,
	};
	
	REQUEST request_idx;

	// Use this for initialization
	void Start () {
		g.gl.PlayEffect (SFX.OPEN_WINDOW);
		updateView ();
	}
	
	void updateView() {
		textTitle.text = g.sub_lang.getString("branch_open");
		textBuildingCostsText.text = g.sub_lang.getString("building_cost");
		textOperatingCostsText.text = g.sub_lang.getString("operating_cost");
		open_branch_cost = g.gl.OpenBranchCost;
		int operating_cost = g.gl.BranchOperationCost;
		// When ChannelVersion > 0, costs rise once there are 11 or more branches, counting this
		// one as 1 plus the ports whose branch is 2. Example: 12 existing branches make branch_num
		// 13 and plus_num 2, so building cost rises by 200000 and operating cost by 20000 per
		// month.
		if (g.gl.ChannelVersion > 0) {
			int branch_num = 1;
			for (int i=0; i<Global.PortNum; ++i) {
				if (g.gl.UserPort [i].branch == 2) {
					branch_num++;
				}
			}
			if (branch_num >= 11) {
				int plus_num = branch_num - 11;
				open_branch_cost += (plus_num / 2 + 1) * 100000;
				operating_cost += (plus_num / 2 + 1) * 10000;
			}
		}
		textBuildingCosts.text = Currency.currency (open_branch_cost);
		textOperatingCosts.text = string.Format("{0} / {1}", Currency.currency (operating_cost), g.sub_lang.getString ("month"));
		textMessage.text = g.sub_lang.getString ("branch_open_message");
		textButtonOpen.text = g.sub_lang.getString ("open");
	}
	
	public void OnOpen() {
		g.gl.PlayEffect (SFX.NORMAL_BUTTON);
		// Cash is checked against the locally computed cost; if it falls short, a message box is
		// shown and no request is sent.
		if (g.gl.User.company_cash >= open_branch_cost) {
			request_idx = REQUEST.BRANCH_OPEN;
			//  1. 요청 순번
			//  2. 항구 번호
			//  3. 현재시간
			//  4. 계정번호
			//  : 패스워드
			string request = string.Format ("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID (), g.gl.SelectedPortIdx,
			                                g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
			RequestToServer ("port/open_branch_1.php", request);
		}
		else {
			ShowMessageBox (1, 30);
		}
	}

	protected override void ResponseFromServer(string content) {
		if (request_idx == REQUEST.BRANCH_OPEN) {
			string[] contents = Regex.Split (content, "` ");
			if (contents [contents.Length - 1].Equals ("open_branch_ok")) {
				// The amount deducted is the first field of the reply, not the local estimate.
				long money_spent = long.Parse(contents[0]);
				g.gl.User.company_cash -= money_spent;
				g.money_vc.UpdateValue();
				g.gl.UserPort[g.gl.SelectedPortIdx].branch = 2;
				g.port_vc._PortSubBuildingInfo.updateView();
				g.port_vc._PortManager.updatePortBuildings();
				g.port_vc._PortCameraManager.OpenBranchAnimation();
				g.gl.CompleteWindowsType = (int)CompleteWindowsSubType.BUILD_BRANCH;
				// Zeroing this download time is part of the success steps, together with marking
				// the port and refreshing the views.
				g.gl.AllPortLongContractDownloadTime = 0;
				OnClose();
			} else {
				ShowNetworkErrorMessage(content);
			}
		}
	}
	
	public void OnClose() {
		Destroy (gameObject);
	}	
}
