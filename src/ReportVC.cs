/*
 * Drives a report window with three tabbed panels: the player company's worth, its income and
 * expense statement for the last finished quarter, and its ship and asset trades. Start plays the
 * open sound, builds the two change colours, fills the localized captions through setLang and
 * opens tab 0 through updateTab. updateTab switches the active panel and tab sprite, then refills
 * the numbers for tab 0 or 1 by reading shared game state in g.gl.User, g.gl.UserShip,
 * g.gl.PortInfo and g.gl.UserPort. Tab 2 is only shown, because its numbers are written by
 * updateFinancialReportFrame. OnTab, OnCompanyGraph and OnClose re-run that switch, spawn a graph
 * window or destroy this one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReportVC : MonoBehaviour {
	public	Text	textTitle;

	/// <summary>
	/// Only the first three buttons are used. They are indexed like FrameSubWindow, and updateTab
	/// swaps their image between spriteButton[0] and spriteButton[1] to mark the selected tab.
	/// </summary>
	public	Button[]	buttonTab;

	public	Text		textCompanyState;

	public	Text		textFinancialReport;

	public	Text		textWorldEconomy;

	// company state object
	public	GameObject[]	FrameSubWindow;
	public	Text		textTotalCompanyValueText;
	public	Text		textTotalCompanyCashText;
	public	Text		textShipsValueText;
	public	Text		textPortsValueText;
	public	Text		textBusinessText;
	public	Text		textTotalCompanyValue;		// $ 1,200,250
	public	Text		textTotalCompanyCash;		// $ 350,000
	public	Text		textShipsValue;		// $ 600,000
	public	Text		textPortsValue;		// $ 250,000
	public	Text		textBusiness;		// $ 320,250
	public	Text		textShipsText;
	public	Text		textBranchText;
	public	Text		textSubsidiaryText;
	public	Text		textShips;
	public	Text		textBranch;
	public	Text		textSubsidiary;

	// financial report object
	public	Text		textPeriod;						// 2005 3/4
	public	Text		textTotalProfitText;
	public	Text		textShippingProfitText;
	public	Text		textPortProfitText;
	public	Text		textBusinessProfitText;
	public	Text		textTotalExpenseText;
	public	Text		textCompanyExpenseText;
	public	Text		textShipExpenseText;
	public	Text		textDuckExpenseText;
	public	Text		textFuelExpenseText;
	public	Text		textMaintenanceExpenseText;
	public	Text		textMinusShipValueExpenseText;
	public	Text		textSellExpenseText;
	public	Text		textPenaltyExpenseText;
	public	Text		textProfitText;
	public	Text		textProfitCompanyValueText;
	public	Text		textTotalProfit;		// 1,200,900
	public	Text		textTotalProfitChange;		//  500
	public	Text		textShippingProfit;		// $ 600,000
	public	Text		textPortProfit;		// $ 250,000
	public	Text		textBusinessProfit;		// $ 320,250
	public	Text		textShippingProfitChange;		// $ 600,000
	public	Text		textPortProfitChange;		// $ 250,000
	public	Text		textBusinessProfitChange;		// $ 320,250
	public	Text		textTotalExpense;		// 1,200,250
	public	Text		textTotalExpenseChange;		// 280,250
	public	Text		textCompanyExpense;		// $ 600,000
	public	Text		textShipExpense;		// $ 350
	public	Text		textDuckExpense;		// $ 600,000
	public	Text		textFuelExpense;		// $ 250,000
	public	Text		textMaintenanceExpense;		// $ 320,250
	public	Text		textMinusShipValueExpense;		// $ 320,250
	public	Text		textSellExpense;		// $ 350
	public	Text		textPenaltyExpense;		// $ 600,000
	public	Text		textCompanyExpenseChange;		// $ 250,000
	public	Text		textShipExpenseChange;		// $ 320,250
	public	Text		textDuckExpenseChange;		// $ 320,250
	public	Text		textFuelExpenseChange;		// $ 350
	public	Text		textMaintenanceExpenseChange;		// $ 600,000
	public	Text		textMinusShipValueExpenseChange;		// $ 350
	public	Text		textSellExpenseChange;		// $ 600,000
	public	Text		textPenaltyExpenseChange;		// $ 250,000
	public	Text		textProfit;		// 1,200,900
	public	Text		textProfitChange;		//  500
	public	Text		textProfitCompanyValue;		// 1,200,900
	public	Text		textProfitCompanyValueChange;		//  500

	// world economy object
	public	Text		textBuyShipText;
	public	Text		textSellShipText;
	public	Text		textBuyBranchText;
	public	Text		textSellBranchText;
	public	Text		textBuyShip;		// 1,200,900
	public	Text		textSellShip;		//  500
	public	Text		textBuyBranch;		// 1,200,900
	public	Text		textSellBranch;		//  500

	/// <summary>
	/// Index 0 is the unselected tab image and index 1 the selected one, as updateTab applies them;
	/// the array needs at least two entries.
	/// </summary>
	public	Sprite[]	spriteButton;

	/// <summary>
	/// Both colours are set only in Start. Until Start has run they hold the default colour, so
	/// updateFinancialReportFrame depends on Start running first to colour its change texts
	/// properly.
	/// </summary>
	Color		colorRed;
	Color		colorGreen;

	// Use this for initialization
	void Start () {
		g.gl.PlayEffect (SFX.OPEN_WINDOW);

		// Color takes channels from 0 to 1, so each 8-bit value is divided by 255.
		colorRed = new Color(0xFF/255.0f, 0x32/255.0f, 0x32/255.0f);
		colorGreen = new Color(0x46/255.0f, 0xFF/255.0f, 0x46/255.0f);

		setLang ();

		// Tab 0 is the financial report panel, so the window opens on the statement and fills its
		// numbers right away.
		updateTab (0);
	}
	
	/// <summary>
	/// Writes only the fixed captions, looked up by key in g.sub_lang. It sets no figures, so
	/// calling it again rewrites the captions and leaves the panels' numbers as they are.
	/// </summary>
	public	void	setLang(){
		textTitle.text = g.sub_lang.getString ("report");

		// company state
		textCompanyState.text = g.sub_lang.getString ("company_state");
		textFinancialReport.text = g.sub_lang.getString ("financial_report");
		textWorldEconomy.text = g.sub_lang.getString ("local_name_0");
		textTotalCompanyValueText.text = g.sub_lang.getString ("total_company_value");
		textTotalCompanyCashText.text = g.sub_lang.getString ("company_cash");
		textShipsValueText.text = g.sub_lang.getString ("ships_value");
		textPortsValueText.text = g.sub_lang.getString ("ports_value");
		textBusinessText.text = g.sub_lang.getString ("business_value");

		textShipsText.text = g.sub_lang.getString ("ships_num");
		textBranchText.text = g.sub_lang.getString ("branchs_num");
		textSubsidiaryText.text = g.sub_lang.getString ("subsidiary_num");

		// financial report
		textTotalProfitText.text = g.sub_lang.getString ("total_income");
		textShippingProfitText.text = g.sub_lang.getString ("shipping_income");
		textPortProfitText.text = g.sub_lang.getString ("port_profit");
		textBusinessProfitText.text = g.sub_lang.getString ("business_profit");

		// These are the captions for the trade panel. Its values are written by
		// updateFinancialReportFrame, not by a method of their own.
		textBuyShipText.text = g.sub_lang.getString ("buy_ship_cost");
		textSellShipText.text = g.sub_lang.getString ("sell_ship_cost");
		textBuyBranchText.text = g.sub_lang.getString ("buy_branch");
		textSellBranchText.text = g.sub_lang.getString ("sell_branch");

		textTotalExpenseText.text = g.sub_lang.getString ("total_expense");
		textCompanyExpenseText.text = g.sub_lang.getString ("company_expense");
		textShipExpenseText.text = g.sub_lang.getString ("ship_expense");
		textDuckExpenseText.text = g.sub_lang.getString ("duck_expense");
		textFuelExpenseText.text = g.sub_lang.getString ("fuel_expense");
		textMaintenanceExpenseText.text = g.sub_lang.getString ("maintenance_expense");
		textMinusShipValueExpenseText.text = g.sub_lang.getString ("minus_ship_value_expense");
		textSellExpenseText.text = g.sub_lang.getString ("sell_expense");
		textPenaltyExpenseText.text = g.sub_lang.getString ("penalty_expense");
		textProfitText.text = g.sub_lang.getString ("profit_value");
		textProfitCompanyValueText.text = g.sub_lang.getString ("total_company_value");
	}	

	/// <summary>
	/// Rebuilds the company state panel from live game state each time tab 1 is opened; nothing is
	/// kept between calls. Totals start at zero, so a player with no ships, ports or branches sees
	/// zero values and zero counts.
	/// </summary>
	public	void	updateCompanyStateFrame(){
		textTotalCompanyValue.text = Currency.currencyL (g.gl.User.company_value);
		textTotalCompanyCash.text = Currency.currencyS (g.gl.User.company_cash);

		long	shipsValue = 0;

		// Only the first ship_num entries of UserShip are summed, so ship_num must not exceed that
		// array's length.
		for (int i = 0; i < g.gl.User.ship_num; i++) {
			shipsValue += g.gl.UserShip [i].value;
		}

		textShipsValue.text = Currency.currencyS (shipsValue);

		long	portValue = 0;

		// All Global.PortNum ports are scanned. Only those whose owner_idx equals the player's
		// user_idx add to the ports value.
		for (int i = 0; i < Global.PortNum; i++) {
			if (g.gl.PortInfo [i].owner_idx == g.gl.User.user_idx) {
				long	originalValue = g.gl.PortInfo [i].value;
				// A port is worth its base value times (0.61 plus, for each of its four piers,
				// pier level times WharfValueRatio[pier, 1]). The sum is computed in floating
				// point and truncated to long. For example, value 100,000 with pier levels 2,0,1,0
				// and ratios 0.1 for pier 0 and 0.2 for pier 2 gives 100,000 × (0.61 + 0.2 + 0.2)
				// = 101,000.
				long etc = (long)(originalValue * 0.61f + originalValue * (g.gl.PortInfo [i].pier_level [0] * g.gl.WharfValueRatio [0, 1]) + originalValue * (g.gl.PortInfo [i].pier_level [1] * g.gl.WharfValueRatio [1, 1]) + originalValue * (g.gl.PortInfo [i].pier_level [2] * g.gl.WharfValueRatio [2, 1]) + originalValue * (g.gl.PortInfo [i].pier_level [3] * g.gl.WharfValueRatio [3, 1]));

				portValue += etc;
			}
		}

		textPortsValue.text = Currency.currencyS (portValue);

		int	branchNum = 0;
		int	subsidiaryNum = 0;
		long	subsidiaryValue = 0;

		for (int i = 0; i < Global.PortNum; i++) {
			// A port counts as a branch when its branch field is above zero. Trailer and warehouse
			// are read only inside this check, so their amounts on a port without a branch add
			// neither value nor count.
			if (g.gl.UserPort [i].branch > 0) {
				branchNum++;

				if(g.gl.UserPort [i].trailer > 0){
					subsidiaryNum++;
					// Each positive trailer or warehouse amount counts as one subsidiary, and the
					// amount itself is added to the business value. A branch with both therefore
					// counts as two subsidiaries.
					subsidiaryValue += g.gl.UserPort [i].trailer;
				}

				if(g.gl.UserPort [i].warehouse > 0){
					subsidiaryNum++;
					subsidiaryValue += g.gl.UserPort [i].warehouse;
				}
			}			
		}

		textBusiness.text = Currency.currencyS (subsidiaryValue);

		textShips.text = Currency.currency (g.gl.User.ship_num);
		textBranch.text = Currency.currency (branchNum);
		textSubsidiary.text = Currency.currency (subsidiaryNum);
	}

	/// <summary>
	/// Fills the statement panel and the trade panel. Index 1 of each history array is the figure
	/// shown, and index 2 is the earlier figure it is compared with. Every change text shows "+ "
	/// and the amount when positive, the amount alone when negative, and "-" when zero.
	/// </summary>
	public	void	updateFinancialReportFrame(){
		// CurrentTime holds the year above the sixth decimal digit and the month in the next two
		// digits. For example, 2005070000 gives year 2005 and month 7.
		int	month = (int)(g.gl.CurrentTime % 1000000 / 10000);
		int	year = (int)(g.gl.CurrentTime / 1000000);

		// Stepping back one month, with 0 wrapping to 12, picks the month before the current one;
		// the quarter is then taken from that month.
		month--;

		if (month == 0)
			month = 12;

		int	quarter;

		// Integer division maps the previous month to a quarter: 3–5 give 1, 6–8 give 2, 9–11 give
		// 3. Months 12, 1 and 2 give 4 or 0 and become quarter 4 of the year before. So a current
		// month of 7 shows quarter 2, and a current month of 1, 2 or 3 shows quarter 4 of last
		// year.
		if (month / 3 == 4 || month / 3 == 0) {
			quarter = 4;
			year--;
		} else
			quarter = month / 3;

		// Language 0 puts the year first ("2005 2" plus the quarter word). Every other language
		// puts the quarter first and the year last.
		if (g.gl.Language == 0) {
			textPeriod.text = string.Format ("{0} {1}{2}", year, quarter, g.sub_lang.getString ("quarter"));
		} else {
			textPeriod.text = string.Format ("{0}{1} {2}", quarter, g.sub_lang.getString ("quarter"), year);
		}

		// Total income is the sum of freight, port and subsidiary income. It is shown with
		// currencyLK, while the three parts are shown with currencyLKS.
		long	totalProfit = g.gl.User.freight_income [1] + g.gl.User.port_income [1] + g.gl.User.subsidiary_income [1];

		textTotalProfit.text = Currency.currencyLK (totalProfit);
		textShippingProfit.text = Currency.currencyLKS (g.gl.User.freight_income [1]);
		textPortProfit.text = Currency.currencyLKS (g.gl.User.port_income [1]);
		textBusinessProfit.text = Currency.currencyLKS (g.gl.User.subsidiary_income [1]);

		long	totalProfitChange = ( g.gl.User.freight_income [1] - g.gl.User.freight_income [2] ) + ( g.gl.User.port_income [1] - g.gl.User.port_income [2] ) + ( g.gl.User.subsidiary_income [1] - g.gl.User.subsidiary_income [2] );

		// The total income and total expense change texts get no colour here, so they keep the
		// colour set on the Text component.
		if (totalProfitChange > 0) {
			textTotalProfitChange.text = "+ " + Currency.currencyLK (totalProfitChange);
		} else if (totalProfitChange < 0) {
			textTotalProfitChange.text = Currency.currencyLK (totalProfitChange);
		} else {
			textTotalProfitChange.text = "-";
		}

		long	delta = g.gl.User.freight_income [1] - g.gl.User.freight_income [2];

		// For income lines, a rise is green and a fall is red. Zero resets the text to white, so a
		// colour left from an earlier call never stays.
		if (delta > 0) {
			textShippingProfitChange.text = "+ " + Currency.currencyLK (delta);
			textShippingProfitChange.color = colorGreen;
		} else if (delta < 0) {
			textShippingProfitChange.text = Currency.currencyLK (delta);
			textShippingProfitChange.color = colorRed;
		} else {
			textShippingProfitChange.text = "-";
			textShippingProfitChange.color = Color.white;
		}

		delta = g.gl.User.port_income [1] - g.gl.User.port_income [2];

		if (delta > 0) {
			textPortProfitChange.text = "+ " + Currency.currencyLK (delta);
			textPortProfitChange.color = colorGreen;
		} else if (delta < 0) {
			textPortProfitChange.text = Currency.currencyLK (delta);
			textPortProfitChange.color = colorRed;
		} else {
			textPortProfitChange.text = "-";
			textPortProfitChange.color = Color.white;
		}

		delta = g.gl.User.subsidiary_income [1] - g.gl.User.subsidiary_income [2];

		if (delta > 0) {
			textBusinessProfitChange.text = "+ " + Currency.currencyLK (delta);
			textBusinessProfitChange.color = colorGreen;
		} else if (delta < 0) {
			textBusinessProfitChange.text = Currency.currencyLK (delta);
			textBusinessProfitChange.color = colorRed;
		} else {
			textBusinessProfitChange.text = "-";
			textBusinessProfitChange.color = Color.white;
		}

		// Total expense sums eight items: operation, sailing, docking, fuel, maintenance,
		// depreciation, asset sale loss and contract penalty. Each is also shown on its own line
		// below.
		long	totalExpense = g.gl.User.operation_exp[1] + g.gl.User.sailing_exp[1] + g.gl.User.docking_exp[1] + g.gl.User.fuel_exp[1] + g.gl.User.maintenance_exp[1] + g.gl.User.depreciation_exp[1] + g.gl.User.asset_sales_loss[1] + g.gl.User.contract_penalty_exp[1];

		textTotalExpense.text = Currency.currencyLK (totalExpense);
		textCompanyExpense.text = Currency.currencyLKS (g.gl.User.operation_exp[1]);
		textShipExpense.text = Currency.currencyLKS (g.gl.User.sailing_exp[1]);
		textDuckExpense.text = Currency.currencyLKS (g.gl.User.docking_exp[1]);
		textFuelExpense.text = Currency.currencyLKS (g.gl.User.fuel_exp[1]);
		textMaintenanceExpense.text = Currency.currencyLKS (g.gl.User.maintenance_exp[1]);
		textMinusShipValueExpense.text = Currency.currencyLKS (g.gl.User.depreciation_exp[1]);
		textSellExpense.text = Currency.currencyLKS (g.gl.User.asset_sales_loss[1]);
		textPenaltyExpense.text = Currency.currencyLKS (g.gl.User.contract_penalty_exp[1]);

		long	totalExpenseChange = ( g.gl.User.operation_exp[1] - g.gl.User.operation_exp[2] ) + ( g.gl.User.sailing_exp[1] - g.gl.User.sailing_exp[2] ) + ( g.gl.User.docking_exp[1] - g.gl.User.docking_exp[2] ) + ( g.gl.User.fuel_exp[1] - g.gl.User.fuel_exp[2] ) + ( g.gl.User.maintenance_exp[1] - g.gl.User.maintenance_exp[2] ) + ( g.gl.User.depreciation_exp[1] - g.gl.User.depreciation_exp[2] ) + ( g.gl.User.asset_sales_loss[1] - g.gl.User.asset_sales_loss[2] ) + ( g.gl.User.contract_penalty_exp[1] - g.gl.User.contract_penalty_exp[2] );

		if (totalExpenseChange > 0) {
			textTotalExpenseChange.text = "+ " + Currency.currencyLK (totalExpenseChange);
		} else if (totalExpenseChange < 0) {
			textTotalExpenseChange.text = Currency.currencyLK (totalExpenseChange);
		} else {
			textTotalExpenseChange.text = "-";
		}

		delta = g.gl.User.operation_exp[1] - g.gl.User.operation_exp[2];

		// For expense lines the colours are reversed: a higher expense is red and a lower one is
		// green. Zero is white.
		if (delta > 0) {
			textCompanyExpenseChange.text = "+ " + Currency.currencyLK (delta);
			textCompanyExpenseChange.color = colorRed;
		} else if (delta < 0) {
			textCompanyExpenseChange.text = Currency.currencyLK (delta);
			textCompanyExpenseChange.color = colorGreen;
		} else {
			textCompanyExpenseChange.text = "-";
			textCompanyExpenseChange.color = Color.white;
		}

		delta = g.gl.User.sailing_exp[1] - g.gl.User.sailing_exp[2];

		if (delta > 0) {
			textShipExpenseChange.text = "+ " + Currency.currencyLK (delta);
			textShipExpenseChange.color = colorRed;
		} else if (delta < 0) {
			textShipExpenseChange.text = Currency.currencyLK (delta);
			textShipExpenseChange.color = colorGreen;
		} else {
			textShipExpenseChange.text = "-";
			textShipExpenseChange.color = Color.white;
		}

		delta = g.gl.User.docking_exp[1] - g.gl.User.docking_exp[2];

		if (delta > 0) {
			textDuckExpenseChange.text = "+ " + Currency.currencyLK (delta);
			textDuckExpenseChange.color = colorRed;
		} else if (delta < 0) {
			textDuckExpenseChange.text = Currency.currencyLK (delta);
			textDuckExpenseChange.color = colorGreen;
		} else {
			textDuckExpenseChange.text = "-";
			textDuckExpenseChange.color = Color.white;
		}

		delta = g.gl.User.fuel_exp[1] - g.gl.User.fuel_exp[2];

		if (delta > 0) {
			textFuelExpenseChange.text = "+ " + Currency.currencyLK (delta);
			textFuelExpenseChange.color = colorRed;
		} else if (delta < 0) {
			textFuelExpenseChange.text = Currency.currencyLK (delta);
			textFuelExpenseChange.color = colorGreen;
		} else {
			textFuelExpenseChange.text = "-";
			textFuelExpenseChange.color = Color.white;
		}

		delta = g.gl.User.maintenance_exp[1] - g.gl.User.maintenance_exp[2];

		if (delta > 0) {
			textMaintenanceExpenseChange.text = "+ " + Currency.currencyLK (delta);
			textMaintenanceExpenseChange.color = colorRed;
		} else if (delta < 0) {
			textMaintenanceExpenseChange.text = Currency.currencyLK (delta);
			textMaintenanceExpenseChange.color = colorGreen;
		} else {
			textMaintenanceExpenseChange.text = "-";
			textMaintenanceExpenseChange.color = Color.white;
		}

		delta = g.gl.User.depreciation_exp[1] - g.gl.User.depreciation_exp[2];

		if (delta > 0) {
			textMinusShipValueExpenseChange.text = "+ " + Currency.currencyLK (delta);
			textMinusShipValueExpenseChange.color = colorRed;
		} else if (delta < 0) {
			textMinusShipValueExpenseChange.text = Currency.currencyLK (delta);
			textMinusShipValueExpenseChange.color = colorGreen;
		} else {
			textMinusShipValueExpenseChange.text = "-";
			textMinusShipValueExpenseChange.color = Color.white;
		}

		delta = g.gl.User.asset_sales_loss[1] - g.gl.User.asset_sales_loss[2];

		if (delta > 0) {
			textSellExpenseChange.text = "+ " + Currency.currencyLK (delta);
			textSellExpenseChange.color = colorRed;
		} else if (delta < 0) {
			textSellExpenseChange.text = Currency.currencyLK (delta);
			textSellExpenseChange.color = colorGreen;
		} else {
			textSellExpenseChange.text = "-";
			textSellExpenseChange.color = Color.white;
		}

		delta = g.gl.User.contract_penalty_exp[1] - g.gl.User.contract_penalty_exp[2];

		if (delta > 0) {
			textPenaltyExpenseChange.text = "+ " + Currency.currencyLK (delta);
			textPenaltyExpenseChange.color = colorRed;
		} else if (delta < 0) {
			textPenaltyExpenseChange.text = Currency.currencyLK (delta);
			textPenaltyExpenseChange.color = colorGreen;
		} else {
			textPenaltyExpenseChange.text = "-";
			textPenaltyExpenseChange.color = Color.white;
		}

		// Profit is total income minus total expense. The positive and negative cases format the
		// number the same way, and only zero is shown as "-".
		long	profit = totalProfit - totalExpense;

		if (profit > 0) {
			textProfit.text = Currency.currencyLK (profit);
		} else if (profit < 0) {
			textProfit.text = Currency.currencyLK (profit);
		} else {
			textProfit.text = "-";
		}

		// The difference of the two changes equals this period's profit minus the earlier
		// period's. For example, income up 500 and expense up 200 gives "+ " and 300.
		long	profitChange = totalProfitChange - totalExpenseChange;

		if (profitChange > 0) {
			textProfitChange.text = "+ " + Currency.currencyLK (profitChange);
		} else if (profitChange < 0) {
			textProfitChange.text = Currency.currencyLK (profitChange);
		} else {
			textProfitChange.text = "-";
		}

		// Company value comes from value_history rather than the live company_value used on tab 1.
		// Its change is coloured like income: green when it rises, red when it falls.
		textProfitCompanyValue.text = Currency.currencyLK (g.gl.User.value_history [1]);

		long profitCompanyValueChange = g.gl.User.value_history [1] - g.gl.User.value_history [2];

		if (profitCompanyValueChange > 0) {
			textProfitCompanyValueChange.text = "+ " + Currency.currencyLK (profitCompanyValueChange);
			textProfitCompanyValueChange.color = colorGreen;
		} else if (profitCompanyValueChange < 0) {
			textProfitCompanyValueChange.text = Currency.currencyLK (profitCompanyValueChange);
			textProfitCompanyValueChange.color = colorRed;
		} else {
			textProfitCompanyValueChange.text = "-";
			textProfitCompanyValueChange.color = Color.white;
		}

		// These four trade figures belong to the tab 2 panel. They are refreshed only when this
		// method runs, which happens in Start and whenever tab 0 is opened.
		textBuyShip.text = Currency.currencyLKS (g.gl.User.buyship_exp [1]);
		textSellShip.text = Currency.currencyLKS (g.gl.User.sellship_income [1]);
		textBuyBranch.text = Currency.currencyLKS (g.gl.User.buyasset_exp [1]);
		textSellBranch.text = Currency.currencyLKS (g.gl.User.sellasset_income [1]);
	}

	/// <summary>
	/// Hides all three panels and resets all three tab sprites before showing the chosen one, so
	/// exactly one panel is active afterwards. tab_idx must be 0, 1 or 2, because it indexes both
	/// arrays directly.
	/// </summary>
	void	updateTab(int tab_idx){
		for (int i = 0; i < 3; i++) {
			FrameSubWindow [i].SetActive (false);
			buttonTab [i].image.sprite = spriteButton [0];
		}

		FrameSubWindow [tab_idx].SetActive (true);
		buttonTab [tab_idx].image.sprite = spriteButton [1];

		// Tab 2 gets no refresh of its own; it shows whatever updateFinancialReportFrame last
		// wrote.
		if (tab_idx == 0) {
			// financial report
			updateFinancialReportFrame ();
		} else if (tab_idx == 1) {
			// company state
			updateCompanyStateFrame ();
		}
	}

	/// <summary>
	/// btn_idx is passed straight to updateTab, so each tab button must send its own index from 0
	/// to 2. The tab sound plays before the panel switches.
	/// </summary>
	public	void	OnTab(int btn_idx){
		g.gl.PlayEffect (SFX.TAB);

		updateTab (btn_idx);
	}

	public	void	OnCompanyGraph(){
		// Loads the prefab from Resources by path and creates a new copy on every call. Nothing
		// here keeps or reuses an earlier copy.
		Instantiate (Resources.Load <GameObject> ("Subview/GameMain/CompanyGraphVC"));
	}

	public	void OnClose(){
		// Destroys this component's whole GameObject, and with it every panel and child the window
		// holds.
		Destroy (gameObject);
	}
}
