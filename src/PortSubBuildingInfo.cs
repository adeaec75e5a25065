/*
 * Shows a port's sub-building buttons according to the user's branch and facilities at the
 * selected port, and closes a branch through a server request. Start plays a sound, sets the
 * labels, refreshes the view and disables every button once the game has ended. OnBranch either
 * asks to confirm closing (message 132) or opens the branch-opening view when the license is at
 * least 2. Confirming message 132 sends the close request, and a "close_branch_ok" reply sets the
 * branch to 0 and refreshes this view and the port's buildings. request_idx records which request
 * the reply belongs to.
 */
using UnityEngine;
using UnityEngine.UI;

/* 분사정보 */
public class PortSubBuildingInfo : NetworkObject {

	public Button buttonBranch;
	public Button buttonShipMaintenance;
	public Button buttonFuelTank;
	public Button buttonWarehouse;
	public Button buttonTrailer;

	public Text textBranch;
	public Text textShipMaintenance;
	public Text textFuelTank;
	public Text textWarehouse;
	public Text textTrailer;

	private enum REQUEST
	{
		CLOSE_BRANCH,
	}
	private REQUEST request_idx;

	// Use this for initialization
	void Start () {
		g.gl.PlayEffect(SFX.OPEN_WINDOW);

		setLang();
		updateView();

		// Game End
		if (g.gl.IsGameEnd) {
			SetGui.SetButtonDisable(buttonBranch);
			SetGui.SetButtonDisable(buttonShipMaintenance);
			SetGui.SetButtonDisable(buttonFuelTank);
			SetGui.SetButtonDisable(buttonWarehouse);
			SetGui.SetButtonDisable(buttonTrailer);
		}
	}

	// 로컬 다국어 설정.
	private void setLang()
	{
		textBranch.text = g.sub_lang.getString ("branch");
		textShipMaintenance.text = g.sub_lang.getString ("workshop");
		textFuelTank.text = g.sub_lang.getString ("fuel_tank");
		textWarehouse.text = g.sub_lang.getString ("warehouse");
		textTrailer.text = g.sub_lang.getString ("trailer");
	}

	// 화면 갱신
	public void updateView()
	{
		// With a branch, the branch button stays visible only when branch is 2 and all four
		// facilities are 0. For example, branch 2 with one warehouse hides it, so closing is only
		// offered for an empty branch.
		if (g.gl.UserPort[g.gl.SelectedPortIdx].branch > 0)
		{
			if ((g.gl.UserPort[g.gl.SelectedPortIdx].branch == 2) && (g.gl.UserPort[g.gl.SelectedPortIdx].workshop == 0) && (g.gl.UserPort[g.gl.SelectedPortIdx].fuel_tank == 0) && (g.gl.UserPort[g.gl.SelectedPortIdx].warehouse == 0) && (g.gl.UserPort[g.gl.SelectedPortIdx].trailer == 0))
			{
				buttonBranch.gameObject.SetActive(true);
			}
			else
			{
				buttonBranch.gameObject.SetActive(false);
			}

			buttonShipMaintenance.gameObject.SetActive(true);
			buttonFuelTank.gameObject.SetActive(true);
			buttonWarehouse.gameObject.SetActive(true);
			buttonTrailer.gameObject.SetActive(true);
		}
		else
		{
			buttonBranch.gameObject.SetActive(true);
			buttonShipMaintenance.gameObject.SetActive(false);
			buttonFuelTank.gameObject.SetActive(false);
			buttonWarehouse.gameObject.SetActive(false);
			buttonTrailer.gameObject.SetActive(false);
		}
	}

	// 지점
	public void OnBranch()
	{
		// An existing branch leads to a confirmation; the close request is only sent after OK is
		// pressed, in CloseMessage_Ok.
		if (g.gl.UserPort[g.gl.SelectedPortIdx].branch > 0)
		{
			ShowMessageBox(3, 132, null);
		}
		else
		{
			if(g.gl.User.license >= 2)
			{
                Instantiate(Resources.Load<GameObject>("Subview/Port/BranchOpenVC"));
            }
			else
			{
				ShowMessageBox(1, 133, null);
			}
		}
	}

	protected override void CloseMessage_Ok(int message_index)
	{
		base.CloseMessage_Ok(message_index);		
		if(message_index == 132)
		{
			request_idx = REQUEST.CLOSE_BRANCH;
			// Fields are joined by a backquote and a space in this order: request id, port index,
			// current time, user id and password.
			string str = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.gl.SelectedPortIdx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
			this.RequestToServer("port/close_branch.php", str);
		}
	}

	// 서버관련
	protected override void ResponseFromServer(string content)
	{
		if (request_idx == REQUEST.CLOSE_BRANCH)
		{
			// Any reply other than "close_branch_ok" is shown as a network error and the local
			// state is left unchanged.
			if (content.Equals("close_branch_ok"))
			{
				g.gl.UserPort[g.gl.SelectedPortIdx].branch = 0;
				updateView();

				// The port manager's building display is refreshed as well, so it matches the
				// cleared branch.
				g.port_vc._PortManager.updatePortBuildings();
			}
			else
			{
				ShowNetworkErrorMessage(content);
			}
		}
	}

	public void OnBack()
	{
		g.port_vc.OnPortSubBuilding();
	}

	public void OnSubBuilding(int type)
	{
		// The type is stored before any view opens. Types 1 and 2 open the facility view, 3 and 4
		// the subsidiary business view, and any other value opens nothing.
		g.gl.SelectedPortSubBuildingType = type;
		//1:선박위탁정비, 2:연료탱크, 3:창고, 4:트레일러
		if (type == 1 || type == 2)
		{
			Instantiate (Resources.Load<GameObject> ("Subview/Port/PortFacilityVC"));
		}
		else if (type == 3 || type == 4)
		{
			Instantiate (Resources.Load<GameObject> ("Subview/Port/SubsidiaryBusinessVC"));
		}
	}
}
