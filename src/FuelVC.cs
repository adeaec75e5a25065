/*
 * Lets the user refuel the selected ship at the selected port. The window shows the port's fuel
 * price graph, the current and target fill levels, and a price that combines the port fuel tank
 * bonus, the alliance discount and an optional coupon. The plus, minus and max buttons move the
 * target level, and each change recomputes the cost through updateFuelCharge. Buying sends the
 * target level to the server. On a success reply, cash, the coupon count and the ship's fuel
 * fields are updated, the controls are locked, and the window animates the fill and then closes
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text.RegularExpressions;

public class FuelVC : NetworkObject
{
	//--- Send Packet
	private enum REQUEST
	{
		FUEL_CHARGE = 0,
	};
	/// <summary>
	/// Set before each request so ResponseFromServer knows how to parse the reply.
	/// </summary>
	private REQUEST request_idx;

	public GraphManager _GraphManager;
	
	public Text textTitle;
	public Text textFuelPriceText;
	public Text textXText;
	public Text textYText;
	public Text textCurrentPriceText;
	public Text textCurrentPrice;
	public Text textFuelChargeText;
	public Text textCurrentText;
	public Text textCurrent;
	public Slider sliderCurrent;
	public Text textSetFuelText;
	public Text textSetFuel;
	public Slider sliderSetFuel;
	public Slider sliderUseFuel;
	public Button buttonMinus;
	public Button buttonPlus;
	public Text textButtonMax;
	public Text textTotalCostText;
	public Text textTotalCost;
	public Text textSale;
	public Button buttonBuy;
	public Text textButtonBuy;
	
	public GameObject imageCoupon;
	public Toggle toggleCoupon;
	public Text textCouponNum;
	
	/// <summary>
	/// Fill levels are fractions of the tank from 0 to 1. set_fuel_per is kept at or above
	/// current_fuel_per, and coupon_sail_per is the coupon's price multiplier, which is 1 when the
	/// coupon is off.
	/// </summary>
	private float current_fuel_per;
	private float set_fuel_per;
	private int total_cost;
	private int after_charge_fuel_per;
	
	private float current_fuel_ton;
	private float set_fuel_ton;
	
	private float coupon_sail_per = 1.0f;
	
	void Start ()
	{
		g.gl.PlayEffect(SFX.OPEN_WINDOW);

		// The starting fraction is fuel_level over the model's tank size. set_fuel_per starts
		// equal to it, so the buy button begins disabled.
		current_fuel_per = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_level / g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank;
		set_fuel_per = current_fuel_per;

		_GraphManager.setDefaultGraphValue(12, 4, g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price);
		_GraphManager.drawDefaultGraphFrame();
		_GraphManager.drawGraph(g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price, Color.green);

		updateView();
	}
	
	private void updateView()
	{
		textTitle.text = g.sub_lang.getString("fuel_title");
		textFuelPriceText.text = g.sub_lang.getString("fuel_price");
		textXText.text = g.sub_lang.getString("month");
		textYText.text = g.sub_lang.getString("price");
		textCurrentPriceText.text = g.sub_lang.getString("current");
		textCurrentPrice.text = string.Format("${0} /ton", Currency.currency(g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price[0]));
		
		textFuelChargeText.text = g.sub_lang.getString("fuel_charge");
		
		sliderCurrent.value = current_fuel_per;
		current_fuel_ton = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank * current_fuel_per;
		// Tons are printed as the integer part, a dot and the rounded tenths digit. Example:
		// 123.46 t gives 123 and RoundToInt(1234.6)%10 = 5, so "123.5".
		textCurrent.text = string.Format("{0:f1}% ({1}t)", current_fuel_per*100, string.Format("{0}.{1}", (int)current_fuel_ton, Mathf.RoundToInt(current_fuel_ton*10)%10));
		
		sliderSetFuel.value = set_fuel_per;
		set_fuel_ton = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank * set_fuel_per;
		textSetFuel.text = string.Format("{0:f1}% ({1}t)", set_fuel_per*100, string.Format("{0}.{1}", (int)set_fuel_ton, Mathf.RoundToInt(set_fuel_ton*10)%10));
		
		textButtonMax.text = g.sub_lang.getString("max");
		
		textTotalCostText.text = g.sub_lang.getString("total_cost");
		
		int discount_rate = g.gl.AllianceLevelInfo[ g.gl.User.alliance_level ].fuel_price_discount;
		
		// There are three price cases. At a port with a fuel tank, a fixed 10% comes off on top of
		// the alliance discount; otherwise only the alliance discount applies; otherwise only the
		// coupon. Example: buying 200 t at 500 with a 10% coupon (0.9) and a 5% alliance discount
		// at a tank port costs 200*500*(0.9-0.1-0.05) = 75000 and shows 25%.
		if ( g.gl.UserPort[ g.gl.SelectedPortIdx ].fuel_tank > 0 )
		{
			if (toggleCoupon.isOn)
			{
				textSale.text = string.Format("({0}% {1})", (10 + discount_rate + g.gl.DiscountRateOfFuelPriceCoupon), g.sub_lang.getString("sale"));
			}
			else
			{
				textSale.text = string.Format("({0}% {1})", (10 + discount_rate), g.sub_lang.getString("sale"));
			}
			
			total_cost = Mathf.RoundToInt( (set_fuel_ton-current_fuel_ton) * g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price[0] * ( coupon_sail_per - 0.1f - discount_rate / 100f ) );
		}
		else
		if ( discount_rate > 0 )
		{
			if (toggleCoupon.isOn)
			{
				textSale.text = string.Format("({0}% {1})", (discount_rate + g.gl.DiscountRateOfFuelPriceCoupon), g.sub_lang.getString("sale"));
			}
			else
			{
				textSale.text = string.Format("({0}% {1})", discount_rate, g.sub_lang.getString("sale"));
			}
			
			total_cost = Mathf.RoundToInt( (set_fuel_ton-current_fuel_ton) * g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price[0] * ( coupon_sail_per - discount_rate / 100f ) );
		}
		else
		{
			if (toggleCoupon.isOn)
			{
				textSale.text = string.Format("({0}% {1})", g.gl.DiscountRateOfFuelPriceCoupon, g.sub_lang.getString("sale"));
			}
			else
			{
				textSale.text = string.Empty;
			}
			
			total_cost = Mathf.RoundToInt( (set_fuel_ton-current_fuel_ton) * g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price[0] * coupon_sail_per );
		}
		
		textTotalCost.text = string.Format("$ {0}", Currency.currency(total_cost));
		
		textButtonBuy.text = g.sub_lang.getString("charge");
		
		// The coupon control is shown only for ships with regular_operation 0 while the user holds
		// at least one coupon.
		if ( g.gl.UserShip[ g.gl.SelectedShipIdx ].regular_operation == 0 && g.gl.User.fuel_price_discount_coupon > 0 )
		{
			imageCoupon.SetActive(true);
			textCouponNum.text = string.Format("{0}", g.gl.User.fuel_price_discount_coupon);
		}
		else
		{
			imageCoupon.SetActive(false);
		}
		
		if ( set_fuel_per == current_fuel_per )
		{
			SetGui.SetButtonDisable(buttonBuy);
		}
		else
		{
			SetGui.SetButtonEnable(buttonBuy);
		}

		// When a cast-off destination other than this port is chosen, sliderUseFuel shows the
		// estimated trip fuel as a fraction of the tank; otherwise it is zero.
		if ( g.port_vc.show_cast_off && g.port_vc._CastOff.selected_to_port_idx != g.gl.SelectedPortIdx )
		{
			int temp0, temp1;
			int cargo_weight = 0;
			for (int i=0; i<g.gl.UserShip[g.gl.SelectedShipIdx].contract_num; i++)
			{
				cargo_weight += g.gl.UserShip[g.gl.SelectedShipIdx].contract_weight[i];
			}
			
			// The two port indices are ordered smaller first before reading RouteDistance, so only
			// entries with the lower index first are read.
			if (g.port_vc._CastOff.selected_to_port_idx > g.gl.SelectedPortIdx) { temp0 = g.gl.SelectedPortIdx; temp1 = g.port_vc._CastOff.selected_to_port_idx; }
			else { temp0 = g.port_vc._CastOff.selected_to_port_idx; temp1 = g.gl.SelectedPortIdx; }
			float distance = g.gl.RouteDistance[temp0, temp1];
			
			float real_speed = g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[g.gl.SelectedShipIdx].speed];
			float real_time = distance / real_speed / 24.0f;
			
			// Consumption is scaled by the speed factor and by a load factor that runs from 0.1
			// for an empty ship to 1.0 at full dwt. Example: half load gives 0.1+0.9*0.5 = 0.55,
			// which is then multiplied by real_time.
			float use_fuel = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[g.gl.UserShip[g.gl.SelectedShipIdx].speed] * ( 0.1f + 0.9f * ((float)cargo_weight / (float)g.gl.UserShip[g.gl.SelectedShipIdx].dwt) ) * real_time;

			sliderUseFuel.value = use_fuel/g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank;
		}
		else
		{
			sliderUseFuel.value = 0;
		}
	}

	/// <summary>
	/// A coupon rate of 10 makes coupon_sail_per 0.9. The full updateView runs so the sale text and
	/// the cost follow the toggle.
	/// </summary>
	public void OnSetCoupon()
	{
		if (toggleCoupon.isOn)
		{
			coupon_sail_per = 1.0f - (float)g.gl.DiscountRateOfFuelPriceCoupon * 0.01f;
		}
		else
		{
			coupon_sail_per = 1.0f;
		}
		
		updateView();
	}

	/// <summary>
	/// Steps down by 0.1 and snaps to the current level when within 0.01 of it, so the target never
	/// drops below what is already in the tank.
	/// </summary>
	public void OnMinusFuel()
	{
		if ( set_fuel_per > current_fuel_per )
		{
			g.gl.PlayEffect(SFX.NUMBER);
			set_fuel_per -= 0.1f;
			if (set_fuel_per < current_fuel_per + 0.01f)
			{
				set_fuel_per = current_fuel_per;
			}
			updateFuelCharge();
		}
	}
	
	public void OnPlusFuel()
	{
		if ( set_fuel_per < 1.0f )
		{
			g.gl.PlayEffect(SFX.NUMBER);
			// If the target is still at the current level and that level is not on a 10% step, the
			// first press rounds up to the next step instead of adding 0.1. Example: 0.437 gives
			// 4370 % 1000 = 370, so it adds 630/10000 = 0.063 and lands on 0.5.
			if (set_fuel_per == current_fuel_per && Mathf.RoundToInt(set_fuel_per * 100000) % 10000 > 0)
			{
				set_fuel_per += ( 1000 - ( set_fuel_per * 10000 % 1000 ) ) / 10000.0f;
			}
			else
			{
				set_fuel_per += 0.1f;
			}
			if (set_fuel_per > 1.0f)
			{
				set_fuel_per = 1.0f;
			}
			updateFuelCharge();
		}
	}
	
	/// <summary>
	/// Jumps to a full tank. In tutorial step 40 it also advances the tutorial.
	/// </summary>
	public void OnMaxFuel()
	{
		if ( set_fuel_per < 1.0f )
		{
			g.gl.PlayEffect(SFX.NUMBER);
			set_fuel_per = 1.0f;
			updateFuelCharge();
			
			if (g.gl.TutorialOn && g.gl.TutorialIdx == 40)
			{
				g.tutorial_mgr.updateNextTutorial();
			}
		}
	}
	
	/// <summary>
	/// Repeats the target-level, sale and cost part of updateView after a stepper change, without
	/// rebuilding the labels, the coupon control or the trip fuel slider.
	/// </summary>
	private void updateFuelCharge()
	{
		sliderSetFuel.value = set_fuel_per;
		set_fuel_ton = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank * set_fuel_per;
		textSetFuel.text = string.Format("{0:f1}% ({1}t)", set_fuel_per*100, string.Format("{0}.{1}", (int)set_fuel_ton, Mathf.RoundToInt(set_fuel_ton*10)%10));
		
		int discount_rate = g.gl.AllianceLevelInfo[ g.gl.User.alliance_level ].fuel_price_discount;
		
		if ( g.gl.UserPort[ g.gl.SelectedPortIdx ].fuel_tank > 0 )
		{
			if (toggleCoupon.isOn)
			{
				textSale.text = string.Format("({0}% {1})", (10 + discount_rate + g.gl.DiscountRateOfFuelPriceCoupon), g.sub_lang.getString("sale"));
			}
			else
			{
				textSale.text = string.Format("({0}% {1})", (10 + discount_rate), g.sub_lang.getString("sale"));
			}
			
			total_cost = Mathf.RoundToInt( (set_fuel_ton-current_fuel_ton) * g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price[0] * ( coupon_sail_per - 0.1f - discount_rate / 100f ) );
		}
		else
		if ( discount_rate > 0 )
		{
			if (toggleCoupon.isOn)
			{
				textSale.text = string.Format("({0}% {1})", (discount_rate + g.gl.DiscountRateOfFuelPriceCoupon), g.sub_lang.getString("sale"));
			}
			else
			{
				textSale.text = string.Format("({0}% {1})", discount_rate, g.sub_lang.getString("sale"));
			}
			
			total_cost = Mathf.RoundToInt( (set_fuel_ton-current_fuel_ton) * g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price[0] * ( coupon_sail_per - discount_rate / 100f ) );
		}
		else
		{
			if (toggleCoupon.isOn)
			{
				textSale.text = string.Format("({0}% {1})", g.gl.DiscountRateOfFuelPriceCoupon, g.sub_lang.getString("sale"));
			}
			else
			{
				textSale.text = string.Empty;
			}
			
			total_cost = Mathf.RoundToInt( (set_fuel_ton-current_fuel_ton) * g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price[0] * coupon_sail_per );
		}
		
		textTotalCost.text = string.Format("$ {0}", Currency.currency(total_cost));
		
		if ( set_fuel_per == current_fuel_per )
		{
			SetGui.SetButtonDisable(buttonBuy);
		}
		else
		{
			SetGui.SetButtonEnable(buttonBuy);
		}
	}
	
	public void OnBuyFuel()
	{
		if ( set_fuel_per > current_fuel_per)
		{
			int i_coupon_on = 0;
			if (toggleCoupon.isOn == true)
			{
				i_coupon_on = 1;
			}

			request_idx = REQUEST.FUEL_CHARGE;
			// Fields are joined with a backtick and a space. The target level is written in
			// invariant culture so the decimal point does not depend on the device locale.
			string send = string.Format("{0}` {1}` {2}` {3}` {4}` {5}", 
				Global.GetRequestID(), g.gl.UserShip[g.gl.SelectedShipIdx].idx, set_fuel_per.ToString(System.Globalization.CultureInfo.InvariantCulture), i_coupon_on, g.gl.UserID, g.gl.Passwd);
			
			RequestToServer("port/charge_fuel_2.php", send, true);
		}
	}

	/// <summary>
	/// A reply counts as success only when its last token is charge_fuel_ok. The first three tokens
	/// are then the new average fuel cost, the amount charged and the new fuel level. Any other
	/// reply goes to ShowNetworkErrorMessage.
	/// </summary>
	protected override void ResponseFromServer(string content)
	{
		switch(request_idx)
		{
		case REQUEST.FUEL_CHARGE:
			{
				int idx = 0;
				string[] words = Regex.Split(content, "` ");
				if ( words[words.Length-1].Equals("charge_fuel_ok") )
				{
					float avg_fuel_cost = float.Parse(words[idx++], System.Globalization.CultureInfo.InvariantCulture);
					long fuel_charge = long.Parse(words[idx++]);
					long fuel_level= long.Parse(words[idx++]);
				
					// The charge is taken from both cash and company value locally, and one coupon
					// is used if the toggle is on.
					g.gl.User.company_cash -= fuel_charge;
					g.gl.User.company_value -= fuel_charge;
					
					if ( toggleCoupon.isOn )
					{
						g.gl.User.fuel_price_discount_coupon --  ;
					}
				
					g.gl.UserShip[g.gl.SelectedShipIdx].avg_fuel_cost = avg_fuel_cost;
					g.gl.UserShip[g.gl.SelectedShipIdx].int_fuel_level = fuel_level;
				
					g.money_vc.UpdateValue();
					g.port_vc._ShipInfo.updateView();
					g.port_vc._ShipInfo.ShowChangeShipStateByContract(true);
				
					// The steppers and the buy button are switched off so no second charge can
					// start while the fill animates.
					buttonMinus.enabled = false;
					buttonPlus.enabled = false;
					buttonBuy.enabled = false;
					

					// In tutorial step 42 the window closes at once without the animation.
					if (g.gl.TutorialOn && g.gl.TutorialIdx == 42)
					{
						g.tutorial_mgr.updateNextTutorial();
						OnClose();
					}
					else
					{
						g.gl.PlayEffect(SFX.FUEL_UP);
						StartCoroutine("ChargeFuelAnimation");
					}
				}
				else
				{
					ShowNetworkErrorMessage(content);
				}
			}
			break;
		};
	}
	
	/// <summary>
	/// Raises the shown level by 0.008 every 0.02 s until it reaches set_fuel_per, then waits a
	/// second and closes. Example: filling from 0.2 to 1.0 takes 100 steps, about 2 s plus the
	/// pause.
	/// </summary>
	IEnumerator ChargeFuelAnimation()
	{
		bool _is_complete = false;
		
		while (_is_complete == false)
		{
			current_fuel_per += 0.008f;
			
			if (current_fuel_per > set_fuel_per)
			{
				current_fuel_per = set_fuel_per;
				_is_complete = true;
			}
							
			sliderCurrent.value = current_fuel_per;
			current_fuel_ton = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank * current_fuel_per;
			textCurrent.text = string.Format("{0:f1}% ({1}t)", current_fuel_per*100, string.Format("{0}.{1}", (int)current_fuel_ton, Mathf.RoundToInt(current_fuel_ton*10)%10));
			
			if (_is_complete == true)
			{
				yield return new WaitForSeconds(1f);
				OnClose();
			}
			yield return new WaitForSeconds(0.02f);
		}
	}
	
	/// <summary>
	/// Stops the fill coroutine, which was started by name, before destroying the window. OnDestroy
	/// stops it again for any other path that destroys the object.
	/// </summary>
	public void OnClose()
	{
		StopCoroutine("ChargeFuelAnimation");
		Destroy(this.gameObject);
	}
	
	void OnDestroy()
	{
		StopCoroutine("ChargeFuelAnimation");
	}
}
