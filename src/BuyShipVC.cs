/*
 * Drives a shipyard screen with two modes: browsing and ordering new ship models from the model
 * table, and browsing and bidding on used ships fetched from the server. Start builds per-type
 * lists of released models. updateView then sets titles, tab sprites and the order or bid buttons,
 * and updateShipInfo fills the detail panel from the current type and index before calling
 * changeModel to respawn the 3D ship. The tab, previous/next and mode buttons only change the
 * selection fields and call back into these methods. Orders and the used-ship download go through
 * RequestToServer, and the REQUEST kind stored beforehand tells ResponseFromServer how to parse
 * the reply and which local state to update.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class BuyShipVC : NetworkObject
{
	/// <summary>
	/// Kind of the last server request. ResponseFromServer branches on it, and the first three
	/// values are also sent as their integers (0, 1, 2) in the order post data.
	/// </summary>
	private enum REQUEST
	{
		NORMAL_BUY,
		URGENT_BUY,
		ADD_BUY,
		GET_USED_SHIP
	}

	public BuyShipCameraManager _BuyShipCamera;

	public Text[] textbuttonShipType = new Text[6];

	public Button[] buttonShipType = new Button[6];

	public Image[] imageShipTypeNum = new Image[5];

	public Text[] textShipTypeNum = new Text[5];

	/// <summary>
	/// Index 0 is the normal tab sprite and index 1 the highlighted one.
	/// </summary>
	public Sprite[] spriteOnButtonShipType = new Sprite[2];

	public Sprite[] spriteShipTypeIcon = new Sprite[5];

	/// <summary>
	/// Count of released models found per ship type (six types). It bounds previous/next cycling in
	/// new-ship mode.
	/// </summary>
	private int[] shipTypeNum = new int[6];

	/// <summary>
	/// Model indexes per type, up to 10 per type, filled in model order by initData. Unused slots
	/// hold -1.
	/// </summary>
	private int[,] shipIdxInType = new int[6, 10];

	private GameObject shipObject;

	public GameObject shipPosition;

	private GameObject usedShipObject;

	public GameObject usedShipPosition;

	public Text textTitle;

	public GameObject FrameShipInfo;

	public Button buttonPrevious;

	public Button buttonNext;

	public Image FrameShipSpeed;

	public Text textClass;

	public Text textRemainTime;

	public Text textBidder;

	public Image imageShipIcon;

	public Text textDWTText;

	public Text textDWT;

	public Image imageSpeed;

	public Text textSpeed;

	public Image imageMaxFuel;

	public Text textMaxFuel;

	public Text textFuelConsumptionText;

	public Text textFuelConsumption;

	public Text textOperatingExpensesText;

	public Text textOperatingExpenses;

	public Text textLifeTimeText;

	public Text textLifeTime;

	public Text textLengthText;

	public Text textLength;

	public Text textWidthText;

	public Text textWidth;

	public Text textPrice;

	public Button buttonOrder;

	public Text textButtonOrder;

	public Button buttonBidding;

	public Text textButtonBidding;

	private int selected_ship_type;

	private int selected_ship_idx;

	/// <summary>
	/// Model index currently shown, set only by updateShipInfo. changeModel, OnBuy, the confirm
	/// window and the order response all read it, so updateShipInfo has to run before any of them.
	/// </summary>
	[HideInInspector]
	public int selected_ship_model;

	public Button buttonUsedShip;

	public Text textButtonUsedShip;

	public Image imageTotalUsedShipNum;

	public Text textTotalUsedShipNum;

	public GameObject BuyShipConfirmWindow;

	public Text textConfirmTitle;

	public Image imageConfirmShip;

	public Image imageConfirmShipIcon;

	public Text textConfirmShipType;

	public Text textConfirmShipClass;

	public Text textConfirmBuildTimeText;

	public Text textConfirmBuildTime;

	public Text textConfirmUrgentText;

	public Text textConfirmPrice;

	public Text textConfirmCredit;

	public GameObject imageCoupon;

	public Toggle toggleCoupon;

	public Text textCouponNum;

	/// <summary>
	/// Percentage of the list price charged before the alliance discount. It is 100 normally and is
	/// lowered by the coupon rate while the coupon toggle is on.
	/// </summary>
	private int price_ratio = 100;

	public Material _WaterMaterial;

	private bool used_market_mode;

	/// <summary>
	/// Used ships from the last successful download, one inner list per ship type (six). Each
	/// listing is filed under the type of its model.
	/// </summary>
	public List<List<Global.used_ship>> usedShipsList = new List<List<Global.used_ship>>();

	/// <summary>
	/// Set once the used-ship list has downloaded. After that, entering the used market reuses the
	/// cached list instead of asking the server again.
	/// </summary>
	private bool download_used_ship_data;

	private REQUEST request_idx;

	/// <summary>
	/// Credit cost of an urgent order for the selected model. updateViewBuyShipConfirm caches it
	/// and OnConfirmBuy checks it.
	/// </summary>
	private int urgent_credit;

	private const int baseBidCostUnit = 10000;

	private const long request_limit_time = 60L;

	/// <summary>
	/// Tab and position in usedShipsList for used-market mode. They are kept apart from the
	/// new-ship selection, so switching modes restores each one.
	/// </summary>
	public int selected_used_ship_type;

	public int selected_used_ship_idx;

	/// <summary>
	/// Registers this screen in g.buy_ship_vc and builds the model lists. The used-market button is
	/// shown only in multi-play mode and is disabled while UsedShipNum is zero. used_market_mode
	/// starts false, so the first view is the new-ship yard. Tutorial step 10 advances here.
	/// </summary>
	private void Start()
	{
		g.gl.PlayEffect(SFX.SHIPYARD);
		g.buy_ship_vc = this;
		initData();
		if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY)
		{
			buttonUsedShip.gameObject.SetActive(true);
			if (g.gl.UsedShipNum > 0)
			{
				SetGui.SetButtonEnable(buttonUsedShip);
			}
			else
			{
				SetGui.SetButtonDisable(buttonUsedShip);
			}
		}
		else
		{
			buttonUsedShip.gameObject.SetActive(false);
		}
		updateView(used_market_mode);
		updateShipInfo();
		if (g.gl.TutorialOn && g.gl.TutorialIdx == 10)
		{
			g.tutorial_mgr.updateNextTutorial();
		}
	}

	/// <summary>
	/// Resets both selections to the first tab and entry, then sorts models 0–21 into shipIdxInType
	/// by type. A model is skipped when its type is negative or its release_date is later than
	/// g.gl.CurrentTime divided by 100. Example: if models 3 and 7 are the only released type-2
	/// models, shipIdxInType[2,0]=3, shipIdxInType[2,1]=7 and shipTypeNum[2]=2.
	/// </summary>
	private void initData()
	{
		selected_ship_type = 0;
		selected_ship_idx = 0;
		selected_used_ship_type = 0;
		selected_used_ship_idx = 0;
		for (int i = 0; i < 6; i++)
		{
			shipTypeNum[i] = 0;
			for (int j = 0; j < 10; j++)
			{
				shipIdxInType[i, j] = -1;
			}
		}
		for (int k = 0; k < 22; k++)
		{
			if (g.gl.ShipInfo[k].type >= 0 && g.gl.ShipInfo[k].release_date <= g.gl.CurrentTime / 100)
			{
				shipIdxInType[g.gl.ShipInfo[k].type, shipTypeNum[g.gl.ShipInfo[k].type]] = k;
				shipTypeNum[g.gl.ShipInfo[k].type]++;
			}
		}
		// The used-ship list is rebuilt as six empty lists, so indexing by type works before any
		// download.
		for (int l = 0; l < usedShipsList.Count; l++)
		{
			usedShipsList[l].Clear();
		}
		usedShipsList.Clear();
		for (int m = 0; m < 6; m++)
		{
			usedShipsList.Add(new List<Global.used_ship>());
		}
	}

	/// <summary>
	/// Refreshes the screen after used_market_mode has been set. The mode argument is only used for
	/// the new-ship view; the used branch reads the field. On the first used-market visit this
	/// sends a GET_USED_SHIP request and returns, and ResponseFromServer fills the screen. Later
	/// visits reuse the cache.
	/// </summary>
	public void ShipYardMode(bool mode)
	{
		if (used_market_mode)
		{
			if (download_used_ship_data)
			{
				updateView(true);
				// An empty tab hides the detail frame and removes the used-ship model, because
				// updateShipInfo indexes into the tab's list.
				if (usedShipsList[selected_used_ship_type].Count == 0)
				{
					FrameShipInfo.SetActive(false);
					if (usedShipObject != null)
					{
						UnityEngine.Object.Destroy(usedShipObject);
					}
				}
				else
				{
					FrameShipInfo.SetActive(true);
					updateShipInfo();
					if (usedShipsList[selected_used_ship_type].Count > 1)
					{
						buttonPrevious.gameObject.SetActive(true);
						buttonNext.gameObject.SetActive(true);
					}
					else
					{
						buttonPrevious.gameObject.SetActive(false);
						buttonNext.gameObject.SetActive(false);
					}
				}
				return;
			}
			request_idx = REQUEST.GET_USED_SHIP;
			// Post fields are joined with a backtick and a space, the same separator
			// ResponseFromServer splits replies on.
			string postdata = $"{g.gl.CurrentTime}` {g.gl.UserID}` {g.gl.Passwd}";
			RequestToServer("ship/get_used_ship.php", postdata);
		}
		else
		{
			updateView(mode);
			FrameShipInfo.SetActive(true);
			updateShipInfo();
			// Previous/next arrows appear only when the tab has at least two models to cycle
			// through.
			if (shipTypeNum[selected_ship_type] > 1)
			{
				buttonNext.gameObject.SetActive(true);
				buttonPrevious.gameObject.SetActive(true);
			}
			else
			{
				buttonNext.gameObject.SetActive(false);
				buttonPrevious.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The drilling-rig camera is used only in the new-ship yard with tab 5 selected; every other
	/// case uses the mode camera. The water material colours are reset on each call.
	/// </summary>
	private void updateView(bool mode)
	{
		if (!mode && selected_ship_type == 5)
		{
			_BuyShipCamera.setDrillingRigShip();
		}
		else
		{
			_BuyShipCamera.setCameraMode(mode);
		}
		Color baseColor = new Color(14f / 255f, 40f / 255f, 49f / 255f);
		Color reflectionColor = new Color(39f / 255f, 54f / 255f, 79f / 255f);
		_WaterMaterial.SetColor("_BaseColor", baseColor);
		_WaterMaterial.SetColor("_ReflectionColor", reflectionColor);
		// Used mode hides the sixth tab's button and shows listing counts as badges on tabs that
		// have listings. It also relabels the mode button for new ships and swaps Order for
		// Bidding. New-ship mode reverses this and shows the total used-ship count on the mode
		// button.
		if (used_market_mode)
		{
			textTitle.text = g.sub_lang.getString("used_ship_title");
			textbuttonShipType[5].transform.parent.gameObject.SetActive(false);
			for (int j = 0; j < 6; j++)
			{
				buttonShipType[j].image.sprite = spriteOnButtonShipType[0];
				textbuttonShipType[j].text = g.sub_lang.getString($"ship_type_{j}");
				if (usedShipsList[j].Count > 0)
				{
					imageShipTypeNum[j].gameObject.SetActive(true);
					textShipTypeNum[j].text = $"{usedShipsList[j].Count}";
				}
				else
				{
					imageShipTypeNum[j].gameObject.SetActive(false);
				}
			}
			buttonShipType[selected_used_ship_type].image.sprite = spriteOnButtonShipType[1];
			imageTotalUsedShipNum.gameObject.SetActive(false);
			textButtonUsedShip.text = g.sub_lang.getString("new_ship");
			buttonOrder.gameObject.SetActive(false);
			buttonBidding.gameObject.SetActive(true);
		}
		else
		{
			textTitle.text = g.sub_lang.getString("buy_ship_title");
			textbuttonShipType[5].transform.parent.gameObject.SetActive(true);
			for (int i = 0; i < 6; i++)
			{
				buttonShipType[i].image.sprite = spriteOnButtonShipType[0];
				textbuttonShipType[i].text = g.sub_lang.getString($"ship_type_{i}");
				imageShipTypeNum[i].gameObject.SetActive(false);
			}
			buttonShipType[selected_ship_type].image.sprite = spriteOnButtonShipType[1];
			imageTotalUsedShipNum.gameObject.SetActive(true);
			textTotalUsedShipNum.text = $"{g.gl.UsedShipNum}";
			textButtonUsedShip.text = g.sub_lang.getString("used_ship_title");
			buttonOrder.gameObject.SetActive(true);
			buttonBidding.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the detail panel for the current mode's selection, then rebuilds the 3D model. Used
	/// mode takes the model from the listing and shows a "[n/total]" counter, remaining time,
	/// bidder count, listing lifetime and listing value; the second of three listings shows
	/// "[2/3]". New-ship mode takes the model from shipIdxInType, blanks the timer, bidder and
	/// lifetime fields, and shows the list price.
	/// </summary>
	public void updateShipInfo()
	{
		if (used_market_mode)
		{
			selected_ship_model = usedShipsList[selected_used_ship_type][selected_used_ship_idx].model;
			textClass.text = $"{g.sub_lang.getString($"ship_class_{g.gl.ShipInfo[selected_ship_model].type}_{g.gl.ShipInfo[selected_ship_model]._class}")} [{selected_used_ship_idx + 1}/{usedShipsList[selected_used_ship_type].Count}]";
			updateTimer();
			textBidder.text = $"{g.sub_lang.getString("bidder")} : {usedShipsList[selected_used_ship_type][selected_used_ship_idx].bid_count}";
			// For the drilling rig model, the tonnage, fuel and operating-cost rows are blanked
			// and the speed frame is hidden. All other models show them.
			if (selected_ship_model != (int)Global.SHIP_KIND.DRILL)
			{
				FrameShipSpeed.gameObject.SetActive(true);
				textDWTText.text = g.sub_lang.getString("dead_weight_ton");
				textDWT.text = Currency.currency(g.gl.ShipInfo[selected_ship_model].dwt) + " ton";
				textMaxFuel.text = $"{Currency.currency(g.gl.ShipInfo[selected_ship_model].fuel_tank)} ton";
				textFuelConsumptionText.text = g.sub_lang.getString("fuel_consumption");
				textFuelConsumption.text = $"{g.gl.ShipInfo[selected_ship_model].fuel_consumption:f1} ton / {g.sub_lang.getString("day")}";
				textOperatingExpensesText.text = g.sub_lang.getString("operating_expenses");
				textOperatingExpenses.text = $"${Currency.currency(g.gl.ShipInfo[selected_ship_model].daily_cost)} / {g.sub_lang.getString("day")}";
			}
			else
			{
				FrameShipSpeed.gameObject.SetActive(false);
				textDWTText.text = string.Empty;
				textDWT.text = string.Empty;
				textMaxFuel.text = string.Empty;
				textFuelConsumptionText.text = string.Empty;
				textFuelConsumption.text = string.Empty;
				textOperatingExpensesText.text = string.Empty;
				textOperatingExpenses.text = string.Empty;
			}
			textSpeed.text = $"{g.gl.ShipInfo[selected_ship_model].speed} kn";
			textLifeTimeText.text = g.sub_lang.getString("lifetime");
			// lifetime was divided by 100000 during parsing and is shown with one decimal.
			textLifeTime.text = $"{usedShipsList[selected_used_ship_type][selected_used_ship_idx].lifetime:f1}";
			textLengthText.text = g.sub_lang.getString("length");
			textLength.text = g.gl.ShipInfo[selected_ship_model].length + " m";
			textWidthText.text = g.sub_lang.getString("width");
			textWidth.text = g.gl.ShipInfo[selected_ship_model].width + " m";
			textPrice.text = Currency.currency(usedShipsList[selected_used_ship_type][selected_used_ship_idx].value);
			textButtonBidding.text = g.sub_lang.getString("bidding");
		}
		else
		{
			selected_ship_model = shipIdxInType[selected_ship_type, selected_ship_idx];
			textClass.text = g.sub_lang.getString($"ship_class_{g.gl.ShipInfo[selected_ship_model].type}_{g.gl.ShipInfo[selected_ship_model]._class}");
			textRemainTime.text = string.Empty;
			textBidder.text = string.Empty;
			if (selected_ship_model != (int)Global.SHIP_KIND.DRILL)
			{
				FrameShipSpeed.gameObject.SetActive(true);
				textDWTText.text = g.sub_lang.getString("dead_weight_ton");
				textDWT.text = Currency.currency(g.gl.ShipInfo[selected_ship_model].dwt) + " ton";
				textMaxFuel.text = $"{Currency.currency(g.gl.ShipInfo[selected_ship_model].fuel_tank)} ton";
				textFuelConsumptionText.text = g.sub_lang.getString("fuel_consumption");
				textFuelConsumption.text = $"{g.gl.ShipInfo[selected_ship_model].fuel_consumption:f1} ton / {g.sub_lang.getString("day")}";
				textOperatingExpensesText.text = g.sub_lang.getString("operating_expenses");
				textOperatingExpenses.text = $"${Currency.currency(g.gl.ShipInfo[selected_ship_model].daily_cost)} / {g.sub_lang.getString("day")}";
			}
			else
			{
				FrameShipSpeed.gameObject.SetActive(false);
				textDWTText.text = string.Empty;
				textDWT.text = string.Empty;
				textMaxFuel.text = string.Empty;
				textFuelConsumptionText.text = string.Empty;
				textFuelConsumption.text = string.Empty;
				textOperatingExpensesText.text = string.Empty;
				textOperatingExpenses.text = string.Empty;
			}
			textSpeed.text = $"{g.gl.ShipInfo[selected_ship_model].speed} kn";
			textLifeTimeText.text = string.Empty;
			textLifeTime.text = string.Empty;
			textLengthText.text = g.sub_lang.getString("length");
			textLength.text = g.gl.ShipInfo[selected_ship_model].length + " m";
			textWidthText.text = g.sub_lang.getString("width");
			textWidth.text = g.gl.ShipInfo[selected_ship_model].width + " m";
			textPrice.text = Currency.currency(g.gl.ShipInfo[selected_ship_model].price);
			textButtonOrder.text = g.sub_lang.getString("order");
		}
		changeModel();
	}

	/// <summary>
	/// Runs only in used mode with the detail frame visible and a non-empty tab. More than 60 left
	/// shows hh:mm:ss with the bid button on; 3725 gives 01:02:05. From 1 to 60 it shows the
	/// closing message and hides the button. At 0 or less it shows the ended message in white.
	/// </summary>
	public void updateTimer()
	{
		if (used_market_mode && FrameShipInfo.activeSelf && usedShipsList[selected_used_ship_type].Count != 0)
		{
			long timeInterval = DateFunc.getTimeInterval(g.gl.CurrentServerTime, usedShipsList[selected_used_ship_type][selected_used_ship_idx].bid_end_time);
			if (timeInterval > 60)
			{
				textRemainTime.text = $"{timeInterval / 3600:00}:{timeInterval % 3600 / 60:00}:{timeInterval % 3600 % 60:00}";
				buttonBidding.gameObject.SetActive(true);
			}
			else if (timeInterval <= 60 && timeInterval > 0)
			{
				textRemainTime.text = $"{g.sub_lang.getString("bidding_finish")}";
				buttonBidding.gameObject.SetActive(false);
			}
			else
			{
				textRemainTime.text = g.sub_lang.getString("bidding_end");
				textRemainTime.color = Color.white;
				buttonBidding.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Highlights the chosen tab, resets the current mode's index to 0 and refreshes the panel,
	/// using the same empty-tab and arrow rules as ShipYardMode.
	/// </summary>
	public void OnSelectedShipType(int type_idx)
	{
		g.gl.PlayEffect(SFX.TAB);
		for (int i = 0; i < 6; i++)
		{
			buttonShipType[i].image.sprite = spriteOnButtonShipType[0];
		}
		buttonShipType[type_idx].image.sprite = spriteOnButtonShipType[1];
		if (used_market_mode)
		{
			selected_used_ship_type = type_idx;
			selected_used_ship_idx = 0;
			if (usedShipsList[selected_used_ship_type].Count == 0)
			{
				FrameShipInfo.SetActive(false);
				if (usedShipObject != null)
				{
					UnityEngine.Object.Destroy(usedShipObject);
				}
			}
			else
			{
				FrameShipInfo.SetActive(true);
				updateShipInfo();
				if (usedShipsList[selected_used_ship_type].Count > 1)
				{
					buttonPrevious.gameObject.SetActive(true);
					buttonNext.gameObject.SetActive(true);
				}
				else
				{
					buttonPrevious.gameObject.SetActive(false);
					buttonNext.gameObject.SetActive(false);
				}
			}
			// Game tip 122 is raised for license 3 or above on tabs 2–5 until the PlayerPrefs key
			// GAME_TIP_122 becomes non-zero. The tip view is created only when none exists.
			if (g.gl.User.license >= 3 && (selected_used_ship_type == 2 || selected_used_ship_type == 3 || selected_used_ship_type == 4 || selected_used_ship_type == 5) && UnityEngine.PlayerPrefs.GetInt("GAME_TIP_122", 0) == 0)
			{
				g.gl.GameTipIdx = 122;
				if (g.game_tip == null)
				{
					UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Subview/Misc/GameTipVC"));
				}
			}
		}
		else
		{
			selected_ship_type = type_idx;
			selected_ship_idx = 0;
			updateShipInfo();
			if (shipTypeNum[selected_ship_type] > 1)
			{
				buttonNext.gameObject.SetActive(true);
				buttonPrevious.gameObject.SetActive(true);
			}
			else
			{
				buttonNext.gameObject.SetActive(false);
				buttonPrevious.gameObject.SetActive(false);
			}
			if (g.gl.User.license >= 3 && (selected_ship_type == 2 || selected_ship_type == 3 || selected_ship_type == 4 || selected_ship_type == 5) && UnityEngine.PlayerPrefs.GetInt("GAME_TIP_122", 0) == 0)
			{
				g.gl.GameTipIdx = 122;
				if (g.game_tip == null)
				{
					UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Subview/Misc/GameTipVC"));
				}
			}
		}
		// The camera choice reads selected_ship_model. That value changes only when updateShipInfo
		// ran above.
		if (selected_ship_model != (int)Global.SHIP_KIND.DRILL)
		{
			_BuyShipCamera.setCameraMode(used_market_mode);
		}
		else
		{
			_BuyShipCamera.setDrillingRigShip();
		}
	}

	/// <summary>
	/// Steps back one entry and wraps to the last. With three models, index 0 goes to 2.
	/// </summary>
	public void OnPrevious()
	{
		if (used_market_mode)
		{
			selected_used_ship_idx--;
			if (selected_used_ship_idx < 0)
			{
				selected_used_ship_idx = usedShipsList[selected_used_ship_type].Count - 1;
			}
		}
		else
		{
			selected_ship_idx--;
			if (selected_ship_idx < 0)
			{
				selected_ship_idx = shipTypeNum[selected_ship_type] - 1;
			}
		}
		updateShipInfo();
	}

	/// <summary>
	/// Steps forward one entry and wraps from the last entry to 0.
	/// </summary>
	public void OnNext()
	{
		if (used_market_mode)
		{
			selected_used_ship_idx++;
			if (selected_used_ship_idx > usedShipsList[selected_used_ship_type].Count - 1)
			{
				selected_used_ship_idx = 0;
			}
		}
		else
		{
			selected_ship_idx++;
			if (selected_ship_idx > shipTypeNum[selected_ship_type] - 1)
			{
				selected_ship_idx = 0;
			}
		}
		updateShipInfo();
	}

	/// <summary>
	/// Destroys the ship already shown for the current mode and spawns the prefab
	/// Ships/Ship_{model}. Non-rig ships take the mode marker's x and z with the model's
	/// wharf_pos.y as height; the rig goes to a fixed point. Tabs 0 and 4 stop the hatch animation,
	/// and tab 1 hides container parts 01–04 when they exist. Used listings also get their two hull
	/// colours and a cleared company-name texture.
	/// </summary>
	public void changeModel()
	{
		if (used_market_mode)
		{
			if (usedShipObject != null)
			{
				UnityEngine.Object.Destroy(usedShipObject);
			}
			GameObject ship = UnityEngine.Object.Instantiate(Resources.Load<GameObject>($"Ships/Ship_{selected_ship_model}"));
			ship.name = $"ship_{selected_ship_model}";
			ship.transform.eulerAngles = new Vector3(0f, 0f, 0f);
			ShipSurface surface = ship.GetComponent<ShipSurface>();
			if (surface != null)
			{
				surface.updateShipModel(selected_ship_model);
				surface.ClearCompanyNameTexture();
				surface.UpdateShipNameTexture(-1);
				surface.UpdateColor(0, usedShipsList[selected_used_ship_type][selected_used_ship_idx].color0);
				surface.UpdateColor(1, usedShipsList[selected_used_ship_type][selected_used_ship_idx].color1);
			}
			if (selected_ship_model != (int)Global.SHIP_KIND.DRILL)
			{
				ship.transform.position = new Vector3(usedShipPosition.transform.position.x, g.gl.ShipInfo[selected_ship_model].wharf_pos.y, usedShipPosition.transform.position.z);
				if (selected_used_ship_type == 0 || selected_used_ship_type == 4)
				{
					Transform hatch = ship.transform.Find($"Model/ship{selected_ship_model}_hatch");
					if (hatch != null)
					{
						hatch.GetComponent<Animation>().enabled = false;
					}
				}
				else if (selected_used_ship_type == 1)
				{
					for (int i = 1; i < 5; i++)
					{
						Transform container = ship.transform.Find($"Model/ship{selected_ship_model}_container0{i}");
						if (container != null)
						{
							container.gameObject.SetActive(false);
						}
					}
				}
			}
			else
			{
				ship.transform.position = new Vector3(100f, 20f, 250f);
			}
			usedShipObject = ship;
		}
		else
		{
			if (shipObject != null)
			{
				UnityEngine.Object.Destroy(shipObject);
			}
			GameObject ship = UnityEngine.Object.Instantiate(Resources.Load<GameObject>($"Ships/Ship_{selected_ship_model}"));
			ship.name = $"ship_{selected_ship_model}";
			ship.transform.eulerAngles = new Vector3(0f, 0f, 0f);
			ShipSurface surface = ship.GetComponent<ShipSurface>();
			if (surface != null)
			{
				surface.updateShipModel(selected_ship_model);
				surface.UpdateShipNameTexture(-1);
			}
			if (selected_ship_model != (int)Global.SHIP_KIND.DRILL)
			{
				ship.transform.position = new Vector3(shipPosition.transform.position.x, g.gl.ShipInfo[selected_ship_model].wharf_pos.y, shipPosition.transform.position.z);
				if (selected_ship_type == 0 || selected_ship_type == 4)
				{
					Transform hatch = ship.transform.Find($"Model/ship{selected_ship_model}_hatch");
					if (hatch != null)
					{
						hatch.GetComponent<Animation>().enabled = false;
					}
				}
				else if (selected_ship_type == 1)
				{
					for (int j = 1; j < 5; j++)
					{
						Transform container = ship.transform.Find($"Model/ship{selected_ship_model}_container0{j}");
						if (container != null)
						{
							container.gameObject.SetActive(false);
						}
					}
				}
			}
			else
			{
				ship.transform.position = new Vector3(100f, 20f, 250f);
			}
			shipObject = ship;
		}
	}

	/// <summary>
	/// Checks limits before opening the confirm window. Owned ships plus bids with a positive price
	/// and an end time after CurrentServerTime must stay below 100. A rig order also needs fewer
	/// than 14 rigs already owned.
	/// </summary>
	public void OnBuy()
	{
		if (g.gl.IsGameEnd)
		{
			return;
		}
		int pendingBidCount = 0;
		for (int i = 0; i < g.gl.UsedShipBid.Count; i++)
		{
			if (g.gl.UsedShipBid[i].bid_price > 0 && g.gl.UsedShipBid[i].bid_end_time > g.gl.CurrentServerTime)
			{
				pendingBidCount++;
			}
		}
		if (g.gl.User.ship_num + pendingBidCount >= 100)
		{
			ShowMessageBox(1, 83, 100.ToString(), changeView: false);
			return;
		}
		if (selected_ship_model == (int)Global.SHIP_KIND.DRILL)
		{
			int rigCount = 0;
			for (int j = 0; j < g.gl.User.ship_num; j++)
			{
				if (g.gl.UserShip[j].model == (int)Global.SHIP_KIND.DRILL)
				{
					rigCount++;
				}
			}
			if (rigCount >= 14)
			{
				ShowMessageBox(1, 84, 14.ToString(), changeView: false);
				return;
			}
		}
		// Required license by tab: 0→0, 1→1, 2→3, 3→4, 4→5, 5→4. Any other value keeps -1.
		int requiredLicense = -1;
		switch (selected_ship_type)
		{
		case 0:
		case 1:
			requiredLicense = selected_ship_type;
			break;
		case 2:
		case 3:
		case 4:
			requiredLicense = selected_ship_type + 1;
			break;
		case 5:
			requiredLicense = 4;
			break;
		}
		if (g.gl.User.license >= requiredLicense)
		{
			// Cash is compared with the list price, before any alliance discount or coupon.
			if (g.gl.User.company_cash >= g.gl.ShipInfo[selected_ship_model].price)
			{
				g.gl.PlayEffect(SFX.OPEN_WINDOW);
				showBuyShipConfirm(_show: true);
				// Tutorial step 16 moves on when the confirm window opens.
				if (g.gl.TutorialOn && g.gl.TutorialIdx == 16)
				{
					g.tutorial_mgr.updateNextTutorial();
				}
			}
			else
			{
				ShowMessageBox(1, 30);
			}
		}
		else
		{
			ShowMessageBox(1, 80);
		}
	}

	/// <summary>
	/// Runs the same checks as OnBuy for a bid, with two differences: the 100-ship cap counts only
	/// owned ships, and the rig cap is keyed on tab 5 instead of the model. Passing opens the
	/// bidding detail view with UsedShipBidDetailByUsedShipBidList cleared.
	/// </summary>
	public void OnBidding()
	{
		if (g.gl.IsGameEnd)
		{
			return;
		}
		if (g.gl.User.ship_num >= 100)
		{
			ShowMessageBox(1, 83, 100.ToString(), changeView: false);
			return;
		}
		if (selected_used_ship_type == 5)
		{
			int rigCount = 0;
			for (int i = 0; i < g.gl.User.ship_num; i++)
			{
				if (g.gl.UserShip[i].model == (int)Global.SHIP_KIND.DRILL)
				{
					rigCount++;
				}
			}
			if (rigCount >= 14)
			{
				ShowMessageBox(1, 84, 14.ToString(), changeView: false);
				return;
			}
		}
		int requiredLicense = -1;
		switch (selected_used_ship_type)
		{
		case 0:
		case 1:
			requiredLicense = selected_used_ship_type;
			break;
		case 2:
		case 3:
		case 4:
			requiredLicense = selected_used_ship_type + 1;
			break;
		case 5:
			requiredLicense = 4;
			break;
		}
		if (g.gl.User.license >= requiredLicense)
		{
			g.gl.UsedShipBidDetailByUsedShipBidList = false;
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Subview/BuyShip/UsedShipBiddingDetailVC"));
		}
		else
		{
			ShowMessageBox(1, 80);
		}
	}

	/// <summary>
	/// Clears the registration made in Start before loading the main scene.
	/// </summary>
	public void OnWorldMap()
	{
		g.buy_ship_vc = null;
		g.game_mgr.LoadGameMainScene(0);
	}

	/// <summary>
	/// Toggles the mode; ShipYardMode then redraws the screen or starts the download.
	/// </summary>
	public void OnUsedMarket()
	{
		used_market_mode = !used_market_mode;
		ShipYardMode(used_market_mode);
	}

	private void showBuyShipConfirm(bool _show)
	{
		BuyShipConfirmWindow.SetActive(_show);
		if (_show)
		{
			updateViewBuyShipConfirm();
		}
	}

	/// <summary>
	/// Fills the confirm window from selected_ship_model. Price is list price / 100 × (price_ratio
	/// − alliance discount); 5,000,000 with no coupon and a discount of 5 gives 50,000 × 95 =
	/// 4,750,000. The coupon row appears only while coupons remain.
	/// </summary>
	public void updateViewBuyShipConfirm()
	{
		textConfirmTitle.text = g.sub_lang.getString("buy_ship_confirm");
		g.ship_model_view.changeShipModel(selected_ship_model, 2);
		imageConfirmShipIcon.sprite = spriteShipTypeIcon[selected_ship_type];
		textConfirmShipType.text = g.sub_lang.getString($"ship_type_{g.gl.ShipInfo[selected_ship_model].type}");
		textConfirmShipClass.text = g.sub_lang.getString($"ship_class_{g.gl.ShipInfo[selected_ship_model].type}_{g.gl.ShipInfo[selected_ship_model]._class}");
		textConfirmBuildTimeText.text = g.sub_lang.getString("build_time");
		textConfirmBuildTime.text = $"{g.gl.ShipInfo[selected_ship_model].delivery} {g.sub_lang.getString("day")}";
		textConfirmUrgentText.text = g.sub_lang.getString("urgent_buy");
		int ship_price_discount = g.gl.AllianceLevelInfo[g.gl.User.alliance_level].ship_price_discount;
		textConfirmPrice.text = Currency.currencyS(g.gl.ShipInfo[selected_ship_model].price / 100 * (price_ratio - ship_price_discount));
		urgent_credit = g.gl.ShipInfo[selected_ship_model].urgent_buy_credit;
		textConfirmCredit.text = Currency.currency(urgent_credit);
		if (g.gl.User.buy_ship_cost_discount_coupon > 0)
		{
			imageCoupon.SetActive(true);
			textCouponNum.text = $"{g.gl.User.buy_ship_cost_discount_coupon}";
		}
		else
		{
			imageCoupon.SetActive(false);
		}
	}

	/// <summary>
	/// Recomputes the percentage from the toggle and redraws. With a coupon rate of 10, price_ratio
	/// becomes 90, and the same example shows 50,000 × 85 = 4,250,000.
	/// </summary>
	public void OnSetCoupon()
	{
		if (toggleCoupon.isOn)
		{
			price_ratio = 100 - g.gl.DiscountRateOfBuyShipCostCoupon;
		}
		else
		{
			price_ratio = 100;
		}
		updateViewBuyShipConfirm();
	}

	public void OnCloseBuyShipConfirm()
	{
		showBuyShipConfirm(_show: false);
	}

	/// <summary>
	/// request_type 0 is a normal order and any other value is urgent. A normal order is refused
	/// once two ships are ORDERING; the count stops at 2. Message 154 then offers an extra order
	/// for AddOrderShipCredit, which CloseMessage_Ok sends as ADD_BUY. An urgent order needs credit
	/// of at least urgent_credit.
	/// </summary>
	public void OnConfirmBuy(int request_type)
	{
		if (request_type == 0)
		{
			int buildingCount = 0;
			for (int i = 0; i < g.gl.User.ship_num; i++)
			{
				if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ORDERING)
				{
					buildingCount++;
					if (buildingCount >= 2)
					{
						break;
					}
				}
			}
			if (buildingCount >= 2)
			{
				ShowMessageBox(3, 154, g.gl.AddOrderShipCredit.ToString());
				return;
			}
			int useCoupon = 0;
			if (toggleCoupon.isOn)
			{
				useCoupon = 1;
			}
			request_idx = REQUEST.NORMAL_BUY;
			// All three order kinds post the same seven fields to order_ship_2.php: request ID,
			// model, REQUEST value, coupon flag (0 or 1), time, user and password.
			string postdata = $"{Global.GetRequestID()}` {selected_ship_model}` {(int)request_idx}` {useCoupon}` {g.gl.CurrentTime}` {g.gl.UserID}` {g.gl.Passwd}";
			RequestToServer("ship/order_ship_2.php", postdata);
		}
		else
		{
			if (urgent_credit > g.gl.User.credit)
			{
				ShowMessageBox(3, 31);
				return;
			}
			int useCoupon = 0;
			if (toggleCoupon.isOn)
			{
				useCoupon = 1;
			}
			request_idx = REQUEST.URGENT_BUY;
			string postdata2 = $"{Global.GetRequestID()}` {selected_ship_model}` {(int)request_idx}` {useCoupon}` {g.gl.CurrentTime}` {g.gl.UserID}` {g.gl.Passwd}";
			RequestToServer("ship/order_ship_2.php", postdata2);
		}
	}

	public void OnHelp()
	{
		g.gl.HelpIdx = 9;
		g.game_mgr.LoadHelpVC();
	}

	/// <summary>
	/// OK on message 154 sends the ADD_BUY order with the current toggle state. OK on message 31,
	/// shown when credit is short for an urgent order, opens the in-app view.
	/// </summary>
	protected override void CloseMessage_Ok(int message_index)
	{
		base.CloseMessage_Ok(message_index);
		if (message_index == 154)
		{
			int useCoupon = 0;
			if (toggleCoupon.isOn)
			{
				useCoupon = 1;
			}
			request_idx = REQUEST.ADD_BUY;
			string postdata = $"{Global.GetRequestID()}` {selected_ship_model}` {(int)request_idx}` {useCoupon}` {g.gl.CurrentTime}` {g.gl.UserID}` {g.gl.Passwd}";
			RequestToServer("ship/order_ship_2.php", postdata);
		}
		else if (message_index == 31)
		{
			g.game_mgr.LoadInAppVC();
		}
	}

	/// <summary>
	/// Closing message 82, shown after an urgent order, brings back and advances the tutorial at
	/// step 18, which the order response hid.
	/// </summary>
	protected override void ChangeViewByMessageClose(int message_index)
	{
		base.ChangeViewByMessageClose(message_index);
		if (message_index == 82 && g.gl.TutorialOn && g.gl.TutorialIdx == 18)
		{
			g.tutorial_mgr.gameObject.SetActive(true);
			g.tutorial_mgr.updateNextTutorial();
		}
	}

	/// <summary>
	/// Order replies carry arrival time, cost, credit used, database index and ship index, and end
	/// with order_ship_ok. A reply of either kind whose last field differs falls through to
	/// ShowNetworkErrorMessage.
	/// </summary>
	protected override void ResponseFromServer(string content)
	{
		if (request_idx == REQUEST.NORMAL_BUY || request_idx == REQUEST.URGENT_BUY || request_idx == REQUEST.ADD_BUY)
		{
			string[] result = Regex.Split(content, "` ");
			if (result[result.Length - 1].Equals("order_ship_ok"))
			{
				long arrivalTime = long.Parse(result[0]);
				long cost = long.Parse(result[1]);
				int usedCredit = int.Parse(result[2]);
				int dbIdx = int.Parse(result[3]);
				int shipIdx = int.Parse(result[4]);
				// Used credit is taken from both credit and reward_credit, and reward_credit is
				// floored at 0.
				g.gl.User.credit -= usedCredit;
				g.gl.User.reward_credit -= usedCredit;
				if (g.gl.User.reward_credit < 0)
				{
					g.gl.User.reward_credit = 0;
				}
				g.gl.User.company_cash -= cost;
				// Company value rises by the gap between list price and paid cost; a 5,000,000
				// list price paid at 4,750,000 adds 250,000.
				g.gl.User.company_value += g.gl.ShipInfo[selected_ship_model].price - cost;
				g.gl.User.buyship_exp[0] += cost;
				// The coupon count drops when the toggle is on at reply time, matching the flag
				// sent with the request.
				if (toggleCoupon.isOn)
				{
					g.gl.User.buy_ship_cost_discount_coupon--;
				}
				// The new ship is written into slot ship_num with each field set explicitly.
				// ship_num is raised only after the slot is filled.
				int ship_num = g.gl.User.ship_num;
				g.gl.UserShip[ship_num].idx = shipIdx;
				g.gl.UserShip[ship_num].db_idx = dbIdx;
				g.gl.UserShip[ship_num].model = selected_ship_model;
				g.gl.UserShip[ship_num].name = "Building";
				g.gl.UserShip[ship_num].value = g.gl.ShipInfo[selected_ship_model].price;
				g.gl.UserShip[ship_num].dwt = g.gl.ShipInfo[selected_ship_model].dwt;
				g.gl.UserShip[ship_num].regular_speed = g.gl.ShipInfo[selected_ship_model].speed;
				g.gl.UserShip[ship_num].upgrade = 0;
				g.gl.UserShip[ship_num].status = (int)Global.SHIP_STATUS.ORDERING;
				g.gl.UserShip[ship_num].regular_operation = 0;
				g.gl.UserShip[ship_num].int_fuel_consumption = g.gl.ShipInfo[selected_ship_model].int_fuel_consumption;
				for (int i = 0; i < 6; i++)
				{
					g.gl.UserShip[ship_num].port[i] = -1;
				}
				g.gl.UserShip[ship_num].speed = 3;
				g.gl.UserShip[ship_num].loads = 0;
				g.gl.UserShip[ship_num].regular_fare = 0;
				g.gl.UserShip[ship_num].depart_time = g.gl.CurrentTime;
				g.gl.UserShip[ship_num].arrival_time = arrivalTime;
				g.gl.UserShip[ship_num].maintenance_end_time = 0L;
				g.gl.UserShip[ship_num].next_port_stop_time = 0L;
				g.gl.UserShip[ship_num].every_port_stop = 0;
				g.gl.UserShip[ship_num].event_type = 0;
				g.gl.UserShip[ship_num].event_time = 0L;
				g.gl.UserShip[ship_num].event_period = 0;
				g.gl.UserShip[ship_num].event_arg0 = 0;
				g.gl.UserShip[ship_num].tmp_event_type = 0;
				g.gl.UserShip[ship_num].tmp_event_time = 0L;
				g.gl.UserShip[ship_num].tmp_event_period = 0;
				g.gl.UserShip[ship_num].tmp_event_arg0 = 0;
				g.gl.UserShip[ship_num].maintain_ready = false;
				g.gl.UserShip[ship_num].navigate_ready = false;
				g.gl.UserShip[ship_num].bid_end_time = 0L;
				for (int j = 0; j < 6; j++)
				{
					g.gl.UserShip[ship_num].contract_id[j] = 0;
					g.gl.UserShip[ship_num].contract_type[j] = 0;
					g.gl.UserShip[ship_num].contract_item[j] = 0;
					g.gl.UserShip[ship_num].contract_weight[j] = 0;
					g.gl.UserShip[ship_num].contract_fare[j] = 0;
					g.gl.UserShip[ship_num].contract_port_from[j] = 0;
					g.gl.UserShip[ship_num].contract_port_to[j] = 0;
					g.gl.UserShip[ship_num].contract_deadline[j] = 0L;
					g.gl.UserShip[ship_num].contract_earn_trust[j] = 0;
					g.gl.UserShip[ship_num].contract_earn_exp[j] = 0;
					g.gl.UserShip[ship_num].contract_num = 0;
				}
				for (int k = 0; k < 13; k++)
				{
					g.gl.UserShip[ship_num].profit[k] = 0L;
					g.gl.UserShip[ship_num].shipments[k] = 0L;
				}
				g.gl.UserShip[ship_num].int_depart_lifetime = 0;
				g.gl.UserShip[ship_num].int_depart_maintenance = 0;
				g.gl.UserShip[ship_num].int_depart_fuel_level = 0L;
				g.gl.UserShip[ship_num].int_lifetime = 10000000;
				g.gl.UserShip[ship_num].int_maintenance = 10000000;
				g.gl.UserShip[ship_num].avg_fuel_cost = 0f;
				g.gl.UserShip[ship_num].int_fuel_level = 0L;
				// Urgent orders show message 82 with changeView set. Other orders show message 81
				// with the delivery days.
				if (request_idx == REQUEST.URGENT_BUY)
				{
					ShowMessageBox(0, 82, null, changeView: true);
				}
				else
				{
					ShowMessageBox(0, 81, g.gl.ShipInfo[selected_ship_model].delivery.ToString());
				}
				g.gl.User.ship_num++;
				// Maps the server ship index to its array slot.
				g.gl.UserShipArrayIndex.Add(g.gl.UserShip[ship_num].idx, ship_num);
				g.money_vc.UpdateValue();
				OnCloseBuyShipConfirm();
				if (g.gl.TutorialOn && g.gl.TutorialIdx == 18)
				{
					g.tutorial_mgr.gameObject.SetActive(false);
				}
				return;
			}
		}
		else if (request_idx == REQUEST.GET_USED_SHIP)
		{
			// Reply layout: a count, then for each listing the model followed by ten fields, with
			// get_used_ship_ok last.
			int pos = 0;
			string[] fields = Regex.Split(content, "` ");
			if (fields[fields.Length - 1].Equals("get_used_ship_ok"))
			{
				int typeCount = 6;
				for (int l = 0; l < usedShipsList.Count; l++)
				{
					usedShipsList[l].Clear();
				}
				usedShipsList.Clear();
				for (int m = 0; m < typeCount; m++)
				{
					usedShipsList.Add(new List<Global.used_ship>());
				}
				// UsedShipNum is recounted from the listings that are kept.
				g.gl.UsedShipNum = 0;
				int count = int.Parse(fields[pos++]);
				for (int n = 0; n < count; n++)
				{
					int model = int.Parse(fields[pos++]);
					// Unreleased models are dropped. Their ten remaining fields are skipped with
					// pos += 10, which keeps pos aligned with the next listing.
					if (g.gl.ShipInfo[model].release_date <= g.gl.CurrentTime / 100)
					{
						Global.used_ship item = new Global.used_ship();
						item.model = model;
						item.idx = int.Parse(fields[pos++]);
						item.user_idx = int.Parse(fields[pos++]);
						item.company_name = fields[pos++];
						item.lifetime = (float)int.Parse(fields[pos++]) / 100000f;
						item.value = int.Parse(fields[pos++]);
						int color0Value = int.Parse(fields[pos++]);
						int color1Value = int.Parse(fields[pos++]);
						item.avg_bid_price = int.Parse(fields[pos++]);
						// The end time is scaled by 100 as received. updateTimer passes this
						// scaled value to DateFunc.getTimeInterval with g.gl.CurrentServerTime.
						item.bid_end_time = long.Parse(fields[pos++]) * 100;
						item.bid_count = int.Parse(fields[pos++]);
						item.color0 = default(Color);
						// Each colour arrives as one integer with red in the lowest byte, then
						// green, then blue. 33023 gives r=255/255=1, g=128/255≈0.50 and b=0.
						item.color0.r = (float)(color0Value % 256) / 255f;
						item.color0.g = (float)(color0Value / 256 % 256) / 255f;
						item.color0.b = (float)(color0Value / 65536 % 256) / 255f;
						item.color1 = default(Color);
						item.color1.r = (float)(color1Value % 256) / 255f;
						item.color1.g = (float)(color1Value / 256 % 256) / 255f;
						item.color1.b = (float)(color1Value / 65536 % 256) / 255f;
						// Listings are filed under their model's type, so tabs line up with
						// new-ship mode.
						usedShipsList[g.gl.ShipInfo[model].type].Add(item);
						g.gl.UsedShipNum++;
					}
					else
					{
						pos += 10;
					}
				}
				// Marks the cache as filled, then redraws the used view with the same empty-tab
				// and arrow rules as ShipYardMode.
				download_used_ship_data = true;
				updateView(true);
				if (usedShipsList[selected_used_ship_type].Count == 0)
				{
					FrameShipInfo.SetActive(false);
					if (usedShipObject != null)
					{
						UnityEngine.Object.Destroy(usedShipObject);
					}
				}
				else
				{
					FrameShipInfo.SetActive(true);
					updateShipInfo();
					if (usedShipsList[selected_used_ship_type].Count > 1)
					{
						buttonPrevious.gameObject.SetActive(true);
						buttonNext.gameObject.SetActive(true);
					}
					else
					{
						buttonPrevious.gameObject.SetActive(false);
						buttonNext.gameObject.SetActive(false);
					}
				}
				return;
			}
		}
		ShowNetworkErrorMessage(content);
	}
}
