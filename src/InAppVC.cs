/*
 * A credit-store screen. Load builds the view, asks the server for balances and exchange limits,
 * and attaches AndroidInApp to this object. OnBuyCredit sends "BuyItem" to the components on this
 * GameObject. Store results arrive by name as OnPriceReceived, OnPurchased, OnPurchased_Android,
 * OnFailed and OnTimerFired. A purchase is then recorded by saveTryToBuy and confirmed by
 * verifyReceipt, which is retried up to three times. request_idx holds the request awaiting a
 * reply, and ResponseFromServer parses the reply according to it, so starting a new request before
 * the reply arrives changes how that reply is read. The exchange panel converts credits to cash in
 * steps of two, and holding a button repeats the step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using InAppPlugin.Android;

public class InAppVC : NetworkObject 
{
	/// <summary>
	/// The loops index imageBonus, textBonus, textCredit and textCost with this count and with
	/// creditNum.Length, so those arrays need at least this many elements.
	/// </summary>
	private const int item_num = 6;

	// Create label
	public Text textTitle;
	public Text textCreditsText;
	public Text textBonusText;

	public Image[] imageBonus;
	public Text[] textBonus;
	public Text[] textCredit;
	public Text[] textCost;
	
	public Text textExchangeText;
	public Text textExchangeTime;

	public Text textMaxCredits;
	public Text textExchangeCredits;
	public Text textCashText;
	public Text textExchangeCash;
	
	public Button buttonMinus;
	public Button buttonPlus;

	public Button buttonExchange;
	public Button[] buttonBuys;
	public Text textButtonExchange;

	public Text textPurchasedCredit;
	public Text textFreeCredit;

	// Edit - My Menu Actor
	public GameObject objEditCash;
	// Edit - My Menu Actor
	public GameObject objEditCredit;
	
	/// <summary>
	/// Each request method assigns request_idx just before RequestToServer. ResponseFromServer and
	/// ResponseErrorFromServer branch on it.
	/// </summary>
	private enum REQUEST : int
	{
		EDIT_CASH = 0,
		EDIT_CREDIT,
		GET_CASH_CREDIT,
		EXCHANGE_CREDIT,
		SAVE_TRY_TO_BUY,
		VERIFY_RECEIPT,
	}

	/// <summary>
	/// The pack index that is passed to BuyItem and later sent by saveTryToBuy.
	/// </summary>
	private int selected_credit_idx;
	
	/// <summary>
	/// Always even, because OnMinus and OnPlus change it only by 2. change_cash is this value times
	/// cash_by_one_credit.
	/// </summary>
	private int change_credit;
	private int change_cash;

	private int cash_by_one_credit;
	private int[] creditNum = new int[item_num];
	
	/// <summary>
	/// Both values come from the GET_CASH_CREDIT reply. The credits still exchangeable are
	/// max_exchange_credit minus exchanged_credit.
	/// </summary>
	private int max_exchange_credit;
	private int exchanged_credit;
	/// <summary>
	/// A bonus percentage. It is 3 after initData until the server reply overwrites it.
	/// </summary>
	private int bonusPer;

	// Connecting VC
	private GameObject local_connecting_vc;

	// Repeat button
	private int btn_repeat_type;
	/// <summary>
	/// The loop flag of the RepeatButton coroutine. repeatOff clears it.
	/// </summary>
	private bool btn_repeating;
	private float btn_repeat_interval;
	
	/// <summary>
	/// Counts verifyReceipt retries. saveTryToBuy resets it, so each purchase gets its own three
	/// retries.
	/// </summary>
	private int verify_cnt;
	private string receipt;
	/// <summary>
	/// Filled by OnPurchased_Android and sent by verifyReceipt.
	/// </summary>
	private string signature;
	private string signed_data;
	private string payload;

	private REQUEST request_idx;
	
	#region Basic
	public void Load()
	{
		gameObject.SetActive(true);
		
		// Renamed so that GameObject.Find("InAppVC") in iOSInApp.GetInstance can locate this
		// object.
		gameObject.name = "InAppVC";

		initData();
		initView();

		// With change_credit at 0, this disables the minus and exchange buttons.
		updateExchange();

		getCashCredit(false);

		loadLocalConnectingVC();

		// Added to this same GameObject, where the SendMessage("BuyItem") in OnBuyCredit is
		// delivered.
		gameObject.AddComponent<AndroidInApp>();

		// Edit - My Menu Actor
		objEditCash.SetActive(false);
		// Edit - My Menu Actor
		objEditCredit.SetActive(false);
	}

	/// <summary>
	/// Touches are polled every frame to start and stop the hold-to-repeat on the plus and minus
	/// buttons.
	/// </summary>
	void Update()
	{
		touchBegan();
		touchEnded();
	}

	void OnDestroy()
	{
		// Clears the flag that enableBuyButton(false) sets, so closing the screen during a
		// purchase does not leave it set.
		g.gl.IsInAppPurchase = false;
	}
	#endregion

	#region Main
	private void initData()
	{
		// Defaults that the GET_CASH_CREDIT reply replaces.
		bonusPer = 3;

		creditNum[0] = 110;
		creditNum[1] = 200;
		creditNum[2] = 440;
		creditNum[3] = 960;
		creditNum[4] = 2700;
		creditNum[5] = 6000;
	}
	
	private void initView()
	{
		// Set label
		textTitle.text			= g.sub_lang.getString("in_app");
		textCreditsText.text	= g.sub_lang.getString("credit");
		
		// The bonus banner stays hidden until updateView knows bonusPer.
		textBonusText.transform.parent.gameObject.SetActive(false);

		for(int i=0; i<item_num; ++i)
		{
			imageBonus[i].gameObject.SetActive(false);

			textCredit[i].text 	= string.Empty;
			textCost[i].text 	= string.Empty;
		}
		
		textExchangeText.text 		= g.sub_lang.getString("exchange_credit");
		textButtonExchange.text 	= g.sub_lang.getString("exchange");

		textMaxCredits.text 		= string.Empty;
		textExchangeTime.text 		= string.Empty;
		textCashText.text 			= string.Empty;
		textExchangeCredits.text 	= string.Empty;
		textExchangeCash.text 		= string.Empty;

		// The buy buttons stay off until OnPriceReceived has filled in the prices.
		enableBuyButton(false);
	}
	
	private void updateView()
	{
		// Bonus text
		if(bonusPer > 0)
		{
			textBonusText.transform.parent.gameObject.SetActive(true);

			// A user with no purchases so far (in_app_sum 0) gets the first-purchase wording.
			if(g.gl.User.in_app_sum == 0)
				textBonusText.text = string.Format(g.sub_lang.getString("first_purchase"),bonusPer);
			else
				textBonusText.text = string.Format(g.sub_lang.getString("bonus_text"), bonusPer);
		}
		else
			textBonusText.transform.parent.gameObject.SetActive(false);

		for(int i=0; i<creditNum.Length; ++i)
		{
			textCredit[i].text = Currency.currency(creditNum[i]);

			if(bonusPer > 0)
			{
				imageBonus[i].gameObject.SetActive(true);
				// The bonus is rounded to the nearest credit. For 110 credits at 3%, 3.3 + 0.5 =
				// 3.8 truncates to 3. For 2700 credits, 81 + 0.5 truncates to 81.
				textBonus[i].text = string.Format("{0} + {1}", g.sub_lang.getString("bonus"),
				                                 Currency.currency((int)(creditNum[i]*bonusPer*0.01f + 0.5f)));
			}
			else
				imageBonus[i].gameObject.SetActive(false);
		}
		
		// Text - Max exchange credit
		this.textMaxCredits.text = string.Format(g.sub_lang.getString("max_exchange_credit"), max_exchange_credit);
		
		this.textCashText.text = string.Format("1 {0} X ${1}", g.sub_lang.getString("credit"), Currency.currency(cash_by_one_credit));
		
		// Purchased credit is the total minus the reward credit, clamped at zero when the reward
		// exceeds the total.
		int purchased = g.gl.User.credit - g.gl.User.reward_credit;
		if(purchased < 0)
			purchased = 0;
		
		textPurchasedCredit.text 		= string.Format("{0} : <color=#32ff32>{1}</color>", g.sub_lang.getString("purchased_credit"), Currency.currency(purchased));
		textFreeCredit.text 			= string.Format("{0} : <color=#32ff32>{1}</color>", g.sub_lang.getString("free_credit"), Currency.currency(g.gl.User.reward_credit));
	}
	
	private void updateExchange()
	{
		// Text - Exchange credits
		this.textExchangeCredits.text = change_credit.ToString();
		
		// Exchange Company Cash
		change_cash = change_credit * cash_by_one_credit;
		this.textExchangeCash.text = Currency.currency(change_cash);
		
		// Button - Minus
		if(change_credit == 0)
		{
			// Nothing can be removed or exchanged at zero.
			SetGui.SetButtonDisable(buttonMinus);
			SetGui.SetButtonDisable(buttonExchange);
		}
		else
		{
			SetGui.SetButtonEnable(buttonMinus);
			SetGui.SetButtonEnable(buttonExchange);
		}
		
		// Button - Plus
		if(((change_credit+2) <= (max_exchange_credit-exchanged_credit)) &&
		   (g.gl.User.credit >= change_credit+2))
			SetGui.SetButtonEnable(buttonPlus);
		else
			SetGui.SetButtonDisable(buttonPlus);
	}
	#endregion

	#region Network
	private void getCashCredit(bool showConnectingVC)
	{
		// Set timeout
		SetTimeout(10.0f);

		request_idx = REQUEST.GET_CASH_CREDIT;
		// Request fields are joined with a backquote and a space, the same separator used to split
		// the replies.
		string strSend = string.Format("{0}` {1}` {2}", 
		                                g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
		
		// Query to server
		RequestToServer("in_app/get_cash_credit.php", strSend, showConnectingVC);
	}

	private void enableBuyButton(bool enable)
	{
		if(enable)
		{
			for(int i=0; i<buttonBuys.Length; ++i)
				SetGui.SetButtonEnable(buttonBuys[i]);
		}
		else
		{
			for(int i=0; i<buttonBuys.Length; ++i)
				SetGui.SetButtonDisable(buttonBuys[i]);
		}
		
		// Set barrier
		g.gl.IsInAppPurchase = !enable;
	}

	private void saveTryToBuy()
	{
		// The retry counter is reset here because every new purchase or retry starts over.
		verify_cnt = 0;

		// Set timeout
		SetTimeout(10.0f);
		
		request_idx = REQUEST.SAVE_TRY_TO_BUY;

		string strSend = string.Format("{0}` {1}` {2}` {3}", Global.GetRequestID(),
		                               selected_credit_idx, g.gl.UserID, g.gl.Passwd);

		// Query to server
		RequestToServer("in_app/save_try_to_buy_android.php", strSend);
	}

	private void verifyReceipt()
	{
		// Set timeout
		SetTimeout(15.0f);
		
		// This request gets a 15-second timeout instead of the 10 seconds used by the other
		// requests.
		request_idx = REQUEST.VERIFY_RECEIPT;
		
		string strSend = string.Format("{0}` {1}` {2}` {3}` {4}` {5}", 
		                               Global.GetRequestID(),
		                               signature, signed_data, payload,
		                               g.gl.UserID, g.gl.Passwd);
		
		// Query to server
		RequestToServer("in_app/verify_receipt_android.php", strSend);
	}
	#endregion

	private void touchBegan()
	{
		// Only a lone touch can start the repeat. touchEnded stops it when the first touch ends.
		if (Input.touchCount != 1)
			return;
		
		if (Input.GetTouch (0).phase != TouchPhase.Began)
			return;
		
		// The pressed button is recognised through the EventSystem's current selection.
		if(buttonMinus.gameObject == EventSystem.current.currentSelectedGameObject)
		{
			btn_repeat_type = 1;
			StartCoroutine("RepeatButton");
		}
		else if(buttonPlus.gameObject == EventSystem.current.currentSelectedGameObject)
		{
			btn_repeat_type = 2;
			StartCoroutine("RepeatButton");
		}
	}
	
	private void touchEnded()
	{
		if (Input.touchCount < 1)
			return;
		
		if (Input.GetTouch (0).phase != TouchPhase.Ended)
			return;

		repeatOff();
	}
	
	private IEnumerator RepeatButton()
	{
		this.btn_repeating = true;
		// First step
		this.btn_repeat_interval = 0.5f;

		while(btn_repeating)
		{
			// OnMinus and OnPlus return early at their limits, but the loop keeps running until
			// repeatOff.
			this.repeatMinusPlus();
			
			// Wait next repeating
			yield return new WaitForSeconds(btn_repeat_interval);
			
			// Second step
			this.btn_repeat_interval = 0.05f;
		}
	}
	
	private void repeatOff()
	{
		// Stopped by its string name, which matches the string form used by StartCoroutine.
		StopCoroutine("RepeatButton");
		
		btn_repeat_type = 0;
		btn_repeating = false;
	}
	
	private void repeatMinusPlus()
	{
		if(btn_repeat_type == 1)
			OnMinus();
		else if(btn_repeat_type == 2)
			OnPlus();
	}

	#region In-app
	private void OnInitFailed()
	{
		closeLocalConnectingVC();
	}

	private void OnTimerFired()
	{
		closeLocalConnectingVC();
		// The buy buttons stay disabled until prices are received again.
		enableBuyButton(false);

		string content = "Sorry. No response from Google in-app server. Please try it later.";
		this.ShowMessageBox(1, -1, content);
	}
	
	private void OnPriceReceived(string prices)
	{
		closeLocalConnectingVC();
		
		// The reply must have item_num+1 fields. Field 0 is skipped and fields 1 to 6 are the pack
		// prices in order. Any other count is ignored and the buttons stay disabled.
		string[] arrResult = Regex.Split(prices, "` ");
		if(arrResult.Length != item_num+1)
			return;
		
		for(int i=0; i<item_num; ++i)
			textCost[i].text = arrResult[i+1];
		
		enableBuyButton(true);
	}
	
	private void OnPurchased(string receipt)
	{
		this.receipt = receipt;
		this.saveTryToBuy();
	}

	private void OnPurchased_Android(string data)
	{
		// Exactly three fields are expected: signature, signed data and payload. Any other count
		// ignores the call.
		string[] arrResult = Regex.Split(data, "` ");
		if(arrResult.Length != 3)
			return;
		
		this.signature = arrResult[0];
		this.signed_data = arrResult[1];
		this.payload = arrResult[2];
		
		this.saveTryToBuy();
	}
	
	private void OnFailed()
	{
		closeLocalConnectingVC();
		// The buttons are re-enabled so the user can try again.
		enableBuyButton(true);

		this.ShowMessageBox(1, 183);
	}
	#endregion

	#region Local ConnectingVC
	private void loadLocalConnectingVC()
	{
		// Guarded so that at most one overlay exists at a time.
		if(local_connecting_vc == null)
		{
			// Loading local ConnectingVC
			local_connecting_vc = Instantiate(Resources.Load("Subview/Misc/ConnectingVC")) as GameObject;
		}
	}
	
	private void closeLocalConnectingVC()
	{
		if(local_connecting_vc != null)
		{
			Destroy(local_connecting_vc);
			local_connecting_vc = null;
		}
	}
	#endregion

	#region Interface
	public void OnBuyCredit(int idx)
	{
		g.gl.PlayEffect(SFX.NORMAL_BUTTON);
		
		selected_credit_idx = idx;

		loadLocalConnectingVC();
		enableBuyButton(false);

		// SendMessage reaches every component on this GameObject that has a BuyItem method, and
		// passes the pack index to it.
		SendMessage("BuyItem", selected_credit_idx, SendMessageOptions.DontRequireReceiver);
	}
		
	public void OnMinus()
	{
		// Keeps change_credit at 0 or above.
		if(change_credit < 2)
			return;
		
		g.gl.PlayEffect(SFX.NUMBER);
		
		change_credit -= 2;
		updateExchange();
	}
	
	public void OnPlus()
	{
		if(((change_credit+2) > (max_exchange_credit-exchanged_credit)) ||
		   (g.gl.User.credit < change_credit+2))
			return;

		g.gl.PlayEffect(SFX.NUMBER);
		
		change_credit += 2;
		updateExchange();
	}
	
	public void OnExchange()
	{
		// Ask exchange
		this.ShowMessageBox(3, 181);
	}

	public void OnClose()
	{		
		g.game_mgr.OnSubviewClose(this.gameObject.GetInstanceID(), true);

		Destroy(this.gameObject);
	}

	// Edit - My Menu Actor
	public void OnEditCredit()
	{
		// Set timeout
		SetTimeout(10.0f);
		
		request_idx = REQUEST.EDIT_CREDIT;
		
		string strSend = string.Format("{0}` {1}", g.gl.UserID, g.gl.Passwd);
		
		RequestToServer("in_app/edit_credit.php", strSend);
	}

	public void OnHelp()
	{
		g.gl.HelpIdx = (int)Global.HELP_IDX.IN_APP;

		int sortingOrder = GetComponent<Canvas>().sortingOrder;
		// The help view is placed one sorting order above this canvas so that it draws on top.
		g.game_mgr.LoadHelpVC(sortingOrder+1);
	}

	// Edit - My Menu Actor
	public void OnEditCash()
	{
		// Set timeout
		SetTimeout(10.0f);
		
		request_idx = REQUEST.EDIT_CASH;
		string strSend = string.Format("{0}` {1}", g.gl.UserID, g.gl.Passwd);
		
		RequestToServer("in_app/edit_cash.php", strSend);
	}
	#endregion

	#region CloseMessage
	protected override void CloseMessage_Ok(int message_index)
	{
		base.CloseMessage_Ok(message_index);

		// 181 confirms an exchange. 185 confirms a retry of a failed saveTryToBuy.
		if(message_index == 181)
		{
			// Exchange credit
			
			// Set timeout
			SetTimeout(10.0f);
			
			request_idx = REQUEST.EXCHANGE_CREDIT;
			
			string strSend = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(),
			                               change_credit, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
			
			RequestToServer("in_app/exchange_credit.php", strSend);
		}
		else if(message_index == 185)
		{
			loadLocalConnectingVC();
			saveTryToBuy();
		}
	}

	protected override void CloseMessage_Cancel(int message_index)
	{
		base.CloseMessage_Cancel(message_index);

		// Declining the retry gives the buy buttons back.
		if(message_index == 185)
		{
			enableBuyButton(true);
		}
	}
	#endregion

	#region ResultMessageOnServer
	protected override void ResponseErrorFromServer(string error)
	{
		// A failed save offers a retry through message 185 instead of the generic error.
		if(request_idx == REQUEST.SAVE_TRY_TO_BUY)
		{
			this.ShowMessageBox(3, 185);
			
			closeLocalConnectingVC();
		}
		else
			base.ResponseErrorFromServer(error);
	}

	protected override void ResponseFromServer(string content)
	{
		if(request_idx == REQUEST.GET_CASH_CREDIT)
		{
			int i = 0;
			string[] arrResult = Regex.Split(content, "` ");
			// Reply layout: field 0 is skipped, then credit, exchanged, cash per credit, max
			// exchange, bonus percent, in_app_sum and reward credit, with the last field as the
			// marker. int.Parse throws on a malformed number.
			if(arrResult[arrResult.Length-1].Equals("get_cash_credit_ok"))
			{
				++i;
				g.gl.User.credit		= int.Parse(arrResult[i++]);
				
				exchanged_credit		= int.Parse(arrResult[i++]);
				cash_by_one_credit		= int.Parse(arrResult[i++]);
				max_exchange_credit		= int.Parse(arrResult[i++]);
				
				bonusPer				= int.Parse(arrResult[i++]);
				g.gl.User.in_app_sum	= int.Parse(arrResult[i++]);
				g.gl.User.reward_credit = int.Parse(arrResult[i++]);
				
				updateView();
				updateExchange();
				
				g.money_vc.UpdateValue();
				g.game_timer.CheckNewLicense();
				g.money_vc.UpdateViewAtEveryDay();

				PlayerPrefs.SetInt("IN_APP_SUM", g.gl.User.in_app_sum);
			}
			else
				this.ShowNetworkErrorMessage(content);
		}
		else if(request_idx == REQUEST.SAVE_TRY_TO_BUY)
		{
			if(content.Equals("save_try_to_buy_ok"))
			{
				// Verify receipt
				verifyReceipt();
			}
			else
			{
				this.ShowMessageBox(3, 185);
				
				closeLocalConnectingVC();
			}
		}
		else if(request_idx == REQUEST.VERIFY_RECEIPT)
		{
			// "0" means the receipt is verified. Any other reply triggers a retry while verify_cnt
			// is under 3: counts 0, 1 and 2 give four sends in total before message 184 is shown.
			if(content.Equals("0"))
			{
				getCashCredit(true);
				
				this.ShowMessageBox(1, 182);

				// Off connecting
				closeLocalConnectingVC();
				enableBuyButton(true);

				if(g.gl.PlayMode == (int)Global.PLAY_MODE.HARD)
					g.game_mgr.CheckNewMail();
			}
			else if(verify_cnt < 3)
			{
				verify_cnt++;
				
				verifyReceipt();
			}
			else
			{
				this.ShowMessageBox(1, 184);

				// Off connecting
				closeLocalConnectingVC();
				enableBuyButton(true);
			}
		}
		else if(request_idx == REQUEST.EXCHANGE_CREDIT)
		{
			string[] arrResult = Regex.Split(content, "` ");
			if(arrResult[arrResult.Length-1].Equals("exchange_credit_ok"))
			{
				// Exchange Credit uses
				
				// Company
				g.gl.User.company_cash		+= change_credit * cash_by_one_credit;
				g.gl.User.company_value		+= change_credit * cash_by_one_credit;

				// Reset before getCashCredit so that the refresh through updateExchange shows
				// zero.
				change_credit				= 0;
				
				this.ShowMessageBox(1, 180);

				// 보유 크레딧
				getCashCredit(true);
			}
			else
				this.ShowNetworkErrorMessage(content);
		}
		// Edit - My Menu Actor
		else if(request_idx == REQUEST.EDIT_CASH)
		{
			if(content.Equals("edit_cash_ok"))
			{
				g.gl.User.company_cash += 10000000;
				g.gl.User.company_value += 10000000;

				// Money update
				g.money_vc.UpdateView();
			}
			else
				this.ShowNetworkErrorMessage(content);
		}
		// Edit - My Menu Actor
		else if(request_idx == REQUEST.EDIT_CREDIT)
		{
			if(content.Equals("edit_credit_ok"))
			{
				g.gl.User.credit += 1000;

				// Money update
				g.money_vc.UpdateView();
			}
			else
				this.ShowNetworkErrorMessage(content);
		}
	}
	#endregion

}
