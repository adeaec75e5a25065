/*
 * Drives the port screen's detail panel for the ship at g.gl.SelectedShipIdx. The panel shows
 * upgrade badges, either the scheduled route or the cargo load, maintenance, fuel, lifetime, speed
 * with its full-tank range, and the action buttons that fit the ship's type and state. updateView
 * redraws everything from the shared g.gl.UserShip record and caches max_maintenance, which
 * OnMaintenance reads later, so updateView must run first. The button handlers open other view
 * prefabs or toggle the contract-list and cast-off panels on g.port_vc, and
 * ShowChangeShipStateByContract previews load and fuel for whichever of those panels is open.
 * Speed changes are stored at once for unscheduled ships; for scheduled ships they take effect
 * only after a server reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// RequestToServer, ShowMessageBox and ShowNetworkErrorMessage are called unqualified and
/// ResponseFromServer is overridden, so the request and reply plumbing comes from the NetworkObject
/// base.
/// </summary>
public class ShipInfo : NetworkObject {
    /// <summary>
    /// Tags the request in flight so ResponseFromServer knows how to read the reply; CHANGE_SPEED,
    /// the only member, is set just before the speed request goes out.
    /// </summary>
    enum REQUEST {
		CHANGE_SPEED = 0,
	}
    
    public Button buttonShipSetting;
    public Text textShipName;
    /// <summary>
    /// Up to four badge slots, paired index for index with imageUpgradeIcon; updateView shows three
    /// or four of them depending on the ship model's type.
    /// </summary>
    public Image[] imageUpgrades;
    public Image[] imageUpgradeIcon;
    /// <summary>
    /// updateView uses entry 1 for an upgrade whose digit is 1 and entry 0 otherwise;
    /// spriteUpgadeIcon is indexed by the digit position 0 to 4 in current_upgrade.
    /// </summary>
    public Sprite[] spriteUpgades;
    public Sprite[] spriteUpgadeIcon;
    public Button buttonGraph;
    
    public GameObject FrameScheduled;
    public Text textScheduled;
    public Image imageCity0;
    public Text textCity0;
    public RectTransform rectArrow0;
    public RectTransform rectArrow1;
    public Image imageCity1;
    public Text textCity1;
    public RectTransform rectArrow2;
    public Image imageCity2;
    public Text textCity2;
    public RectTransform rectArrow3;
    public Image imageCity3;
    public Text textCity3;
    
    public GameObject FrameNonScheduled;
    public Text textWeight;
    public Text textDWeight;
    public Slider sliderWeght;
    public Image imageSliderWeghtBackground;
    public Slider sliderWeghtChange;
    public Image imageSliderWeghtChangeColor;
    public Slider sliderMaintenance;
    public Image imageSliderMaintenanceBackground;
    public Slider sliderMaxMaintenance;
    public Image imageMaintenancePlusIcon;
    public Animator animatorMaintenance;
    public Text textMaintenance;
    public Slider sliderFuel;
    public Image imageSliderFuelBackground;
    public Image imageFuelPlusIcon;
    public Slider sliderFuelChange;
    public Image imageSliderFuelChangeColor;
    public Text textFuel;
    public Slider sliderLife;
    public Text textLife;
    public Slider sliderSpeed;
    public Text textSpeed;
    public Text textMaxDistance;
    public Image imageDWT;
    public Text textDWT;
    
    public Button buttonShipping;
    public Button buttonCastOff;
    public Button buttonSchedule;
    public Text textButtonShipping;
    public Text textButtonCastOff;
    public Text textButtonSchedule;
    
    public GameObject FrameMaintenance;
    public Text textMaintenanceText;
    public Text textRemainMaintenanceTime;
    
    public Button buttonPreviousShip;
    public Button buttonNextShip;
    
    public Sprite[] spriteButtons;
    public Animator aniButtonShipping;
    public Animator aniButtonCastOff;
    
    /// <summary>
    /// Maintenance ceiling derived from lifetime in updateView and compared against in
    /// OnMaintenance; it stays 0 until updateView has run, so the maintenance view cannot open
    /// before that.
    /// </summary>
    private float max_maintenance = 0f;
    /// <summary>
    /// One value per decimal digit of the ship's upgrade number, lowest digit first, refilled on
    /// each updateView.
    /// </summary>
    private int[] current_upgrade = new int[5];
    private int temp_ship_speed = 0;
    /// <summary>
    /// Read by ResponseFromServer to decide how to parse the reply; only changeShipSpeedToServer
    /// sets it.
    /// </summary>
    private REQUEST request_idx;
    
    /// <summary>
    /// Assumes SelectedShipIdx is a valid index into g.gl.UserShip and reads g.port_vc for the
    /// ship's list position and for which side panel is open.
    /// </summary>
    public void updateView() {
		// Splits the upgrade number into its digits: upgrade 10110 gives current_upgrade = {0, 1,
		// 1, 0, 1}. Digits above 1 are not treated as installed by the badge code below, which
		// only tests for 1.
		current_upgrade[0] = g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 10;
		current_upgrade[1] = g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 100 / 10;
		current_upgrade[2] = g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 1000 / 100;
		current_upgrade[3] = g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 10000 / 1000;
		current_upgrade[4] = g.gl.UserShip[g.gl.SelectedShipIdx].upgrade / 10000;
		
        // ship_idx is the 1-based position of the selected ship across the four type lists taken
        // in order. With list counts 2, 3, 1, 0, selected type 1 and selected_ship_idx 0, ship_idx
        // = 2 + 0 + 1 = 3 and ship_count = 6, giving "Name (3/6)".
        int ship_count = 0;
        int ship_idx = 0;
        for (int i = 0; i < 4; i++) {
            ship_count += g.port_vc.currentPortShipsIdxList[i].Count;
        }
        // The type-0 branch gives the same result the loop would give with zero iterations.
        if (g.port_vc.selected_ship_type == 0) {
            ship_idx = g.port_vc.selected_ship_idx + 1;
        } else {
            for (int i = 0; i < g.port_vc.selected_ship_type; i++) {
                ship_idx += g.port_vc.currentPortShipsIdxList[i].Count;
            }
            ship_idx += g.port_vc.selected_ship_idx + 1;
        }
        
        // A lone ship shows only its name, without the position suffix.
        if (ship_count > 1) {
            textShipName.text = string.Format("{0} ({1}/{2})", g.gl.UserShip[g.gl.SelectedShipIdx].name, ship_idx, ship_count);
        } else {
            textShipName.text = string.Format("{0}", g.gl.UserShip[g.gl.SelectedShipIdx].name);
        }
		
		// All four slots are hidden first, so the fourth slot stays hidden when the three-slot
		// layout below fills only slots 0 to 2.
		for (int i = 0; i < 4; i++) {
			imageUpgrades[i].gameObject.SetActive(false);
		}
		int icon_cnt;
		// Types 0 and 1 use four slots: slot 3 shows digit 0, slot 2 digit 1, slot 1 digit 2. Slot
		// 0 shows digit 4 for type 0 and digit 3 for type 1.
		if (g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type < 2) {
			icon_cnt = 4;
			for (int i = icon_cnt-1; i >= 0; i--) {
				imageUpgrades[i].gameObject.SetActive(true);
				if (i > 0) {
					imageUpgradeIcon[i].sprite = spriteUpgadeIcon[icon_cnt-1-i];
					// Set digits are drawn fully opaque; unset digits are drawn at half alpha on
					// both the frame and the icon.
					if (current_upgrade[icon_cnt-1-i] == 1) {
						imageUpgrades[i].sprite = spriteUpgades[1];
						imageUpgrades[i].color = new Color(1,1,1,1);
						imageUpgradeIcon[i].color = new Color(1,1,1,1);
					} else {
						imageUpgrades[i].sprite = spriteUpgades[0];
						imageUpgrades[i].color = new Color(1,1,1,0.5f);
						imageUpgradeIcon[i].color = new Color(1,1,1,0.5f);
					}
				} else {
					if (g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type == 0) {
						imageUpgradeIcon[i].sprite = spriteUpgadeIcon[4];
						if (current_upgrade[4] == 1) {
							imageUpgrades[i].sprite = spriteUpgades[1];
							imageUpgrades[i].color = new Color(1,1,1,1);
							imageUpgradeIcon[i].color = new Color(1,1,1,1);
						} else {
							imageUpgrades[i].sprite = spriteUpgades[0];
							imageUpgrades[i].color = new Color(1,1,1,0.5f);
							imageUpgradeIcon[i].color = new Color(1,1,1,0.5f);
						}
					} else {
						imageUpgradeIcon[i].sprite = spriteUpgadeIcon[3];
						if (current_upgrade[3] == 1) {
							imageUpgrades[i].sprite = spriteUpgades[1];
							imageUpgrades[i].color = new Color(1,1,1,1);
							imageUpgradeIcon[i].color = new Color(1,1,1,1);
						} else {
							imageUpgrades[i].sprite = spriteUpgades[0];
							imageUpgrades[i].color = new Color(1,1,1,0.5f);
							imageUpgradeIcon[i].color = new Color(1,1,1,0.5f);
						}
					}
				}
			}
		} else {
			// Other types use three slots: slot 2 shows digit 0, slot 1 digit 1, slot 0 digit 2,
			// so digits 3 and 4 are never shown for them.
			icon_cnt = 3;
			for (int i = icon_cnt-1; i >= 0; i--) {
				imageUpgrades[i].gameObject.SetActive(true);
				imageUpgradeIcon[i].sprite = spriteUpgadeIcon[icon_cnt-1-i];
				if (current_upgrade[icon_cnt-1-i] == 1) {
					imageUpgrades[i].sprite = spriteUpgades[1];
					imageUpgrades[i].color = new Color(1,1,1,1);
					imageUpgradeIcon[i].color = new Color(1,1,1,1);
				} else {
					imageUpgrades[i].sprite = spriteUpgades[0];
					imageUpgrades[i].color = new Color(1,1,1,0.5f);
					imageUpgradeIcon[i].color = new Color(1,1,1,0.5f);
				}
			}
		}
        
        // Scheduled ships show their route instead of cargo load. port[2] and port[3] are always
        // drawn, while port[4] and port[5] are optional stops, and a value below zero means the
        // stop is absent.
        if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 1) {
            FrameScheduled.SetActive(true);
			FrameNonScheduled.SetActive(false);
            
            imageCity0.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[g.gl.SelectedShipIdx].port[2]].country_idx);
            textCity0.text = g.gl.PortInfo[g.gl.UserShip[g.gl.SelectedShipIdx].port[2]].name;
            imageCity1.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[g.gl.SelectedShipIdx].port[3]].country_idx);
            textCity1.text = g.gl.PortInfo[g.gl.UserShip[g.gl.SelectedShipIdx].port[3]].name;
            
            // Four-stop layout: narrower 110-wide labels, arrows 1 to 3 between the stops, and the
            // middle arrow 0 hidden.
            if (g.gl.UserShip[g.gl.SelectedShipIdx].port[5] >= 0) {
                rectArrow0.gameObject.SetActive(false);
                rectArrow1.gameObject.SetActive(true);
                rectArrow1.GetComponent<RectTransform>().localPosition = new Vector2(-175, 0);
                rectArrow2.gameObject.SetActive(true);
                rectArrow2.GetComponent<RectTransform>().localPosition = new Vector2(0, 0);
                rectArrow3.gameObject.SetActive(true);
                textCity0.rectTransform.sizeDelta = new Vector2(110, 46);
                textCity1.rectTransform.sizeDelta = new Vector2(110, 46);
                textCity2.rectTransform.sizeDelta = new Vector2(110, 46);
                imageCity2.gameObject.SetActive(true);
                imageCity2.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[g.gl.SelectedShipIdx].port[4]].country_idx);
                textCity2.text = g.gl.PortInfo[g.gl.UserShip[g.gl.SelectedShipIdx].port[4]].name;
                imageCity3.gameObject.SetActive(true);
                imageCity3.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[g.gl.SelectedShipIdx].port[5]].country_idx);
                textCity3.text = g.gl.PortInfo[g.gl.UserShip[g.gl.SelectedShipIdx].port[5]].name;
                imageCity0.rectTransform.localPosition = new Vector2(-320, 0);
                imageCity1.rectTransform.localPosition = new Vector2(-140, 0);
                imageCity2.rectTransform.localPosition = new Vector2(40, 0);
            } else {
                rectArrow3.gameObject.SetActive(false);
                imageCity3.gameObject.SetActive(false);
                // Three-stop layout: 140-wide labels, arrows 1 and 2 moved to sit between the
                // three stops.
                if (g.gl.UserShip[g.gl.SelectedShipIdx].port[4] >= 0) {
                    textCity0.rectTransform.sizeDelta = new Vector2(140, 46);
                    textCity1.rectTransform.sizeDelta = new Vector2(140, 46);
                    textCity2.rectTransform.sizeDelta = new Vector2(140, 46);
                    rectArrow0.gameObject.SetActive(false);
                    rectArrow1.gameObject.SetActive(true);
                    rectArrow1.GetComponent<RectTransform>().localPosition = new Vector2(-110, 0);
                    rectArrow2.gameObject.SetActive(true);
                    rectArrow2.GetComponent<RectTransform>().localPosition = new Vector2(110, 0);
                    imageCity2.gameObject.SetActive(true);
                    imageCity2.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[g.gl.SelectedShipIdx].port[4]].country_idx);
                    textCity2.text = g.gl.PortInfo[g.gl.UserShip[g.gl.SelectedShipIdx].port[4]].name;
                    imageCity0.rectTransform.localPosition = new Vector2(-295, 0);
                    imageCity1.rectTransform.localPosition = new Vector2(-75, 0);
                    imageCity2.rectTransform.localPosition = new Vector2(150, 0);
                } else {
                    textCity0.rectTransform.sizeDelta = new Vector2(160, 46);
                    textCity1.rectTransform.sizeDelta = new Vector2(160, 46);
                    rectArrow0.gameObject.SetActive(true);
                    rectArrow1.gameObject.SetActive(false);
                    rectArrow2.gameObject.SetActive(false);
                    imageCity2.gameObject.SetActive(false);
                    imageCity0.rectTransform.localPosition = new Vector2(-250, 0);
                    imageCity1.rectTransform.localPosition = new Vector2(60, 0);
                }
            }
            
			imageDWT.gameObject.SetActive(true);
            // Scheduled ships show capacity as a separate DWT badge; the non-scheduled branch
            // hides it and clears its text.
            textDWT.text = string.Format("{0} t", Currency.currency(g.gl.UserShip[g.gl.SelectedShipIdx].dwt));
        } else {
            FrameScheduled.SetActive(false);
            FrameNonScheduled.SetActive(true);
			
			// Load comes from the ship's six contract slots, counting only slots whose
			// contract_item is 0 or more. While the contract list panel is open, it comes from the
			// working list g.gl.SelectedShipContracts instead.
			int total_weight = 0;
			if (!g.port_vc.show_contract_list) {
				for (int i = 0; i < 6; i++) {
					if (g.gl.UserShip[g.gl.SelectedShipIdx].contract_item[i] >= 0) {
						total_weight += g.gl.UserShip[g.gl.SelectedShipIdx].contract_weight[i];
					}
				}
			} else {
				for (int i = 0; i < g.gl.SelectedShipContractNum; i++) {
					total_weight += g.gl.SelectedShipContracts[i].weight;
				}
			}
			// Fill is the load over capacity: 3,000 t loaded on a 12,000 t ship gives 0.25.
			sliderWeght.value = (float)total_weight / (float)g.gl.UserShip[g.gl.SelectedShipIdx].dwt;
			textWeight.text = string.Format("{0}", Currency.currency(total_weight));
			textDWeight.text = string.Format("/ {0}t", Currency.currency(g.gl.UserShip[g.gl.SelectedShipIdx].dwt));
            // Resets the colour that ShowChangeShipStateByContract may have turned red for an
            // overload.
            textWeight.color = new Color(0.33333333f, 0.85882353f, 0.33333333f);
            imageDWT.gameObject.SetActive(false);
            textDWT.text = string.Empty;
        }
        
        // Ships with lifetime 80 or more can be maintained to 100; below that, the cap drops by
        // 0.25 per point. Lifetime 40 gives 100 - 40 * 0.25 = 90, and lifetime 0 gives 80.
        if (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime >= 80) {
            max_maintenance = 100;
        } else {
            max_maintenance = 100 - (80 - g.gl.UserShip[g.gl.SelectedShipIdx].lifetime)*0.25f;
        }
        
        sliderMaintenance.value = g.gl.UserShip[g.gl.SelectedShipIdx].maintenance / 100;
            
        // The "+" maintenance button is offered only below the cap, for unscheduled ships not
        // already under maintenance, and only while lifetime remains or the ship still carries
        // contracts. OnMaintenance checks the same conditions before opening its view.
        if (g.gl.UserShip[g.gl.SelectedShipIdx].maintenance < max_maintenance && 
            g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 0 &&
            g.gl.UserShip[g.gl.SelectedShipIdx].status != (int)Global.SHIP_STATUS.UNDER_MAINTENANCE &&
            (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime > 0f || 
            (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime <= 0 &&
            g.gl.UserShip[g.gl.SelectedShipIdx].contract_num > 0))) {
            textMaintenance.text = string.Format("{0:f1}", sliderMaintenance.value * 100);
            imageMaintenancePlusIcon.enabled = true;
            // The attention animation runs only when maintenance has fallen to 60 or lower.
            if (g.gl.UserShip[g.gl.SelectedShipIdx].maintenance <= 60) {
                animatorMaintenance.enabled = true;
            } else {
                animatorMaintenance.enabled = false;
            }
        } else {
            // A full bar shows "100" rather than "100.0".
            if (sliderMaintenance.value == 1) {
                textMaintenance.text = string.Format("100");
            } else {
                textMaintenance.text = string.Format("{0:f1}", sliderMaintenance.value * 100);
            }
            imageMaintenancePlusIcon.enabled = false;
            animatorMaintenance.enabled = false;
        }

        // Fuel fill is the current level over the model's tank size; the same ratio later decides
        // in OnFuel whether refuelling is offered.
        sliderFuel.value = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_level / 
            g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank;
        if (sliderFuel.value < 1 && 
            (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime > 0 ||
            (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime <= 0 &&
            g.gl.UserShip[g.gl.SelectedShipIdx].contract_num > 0))) {
            textFuel.text = string.Format("{0:f1}%", sliderFuel.value * 100);
            // Scheduled ships show the fuel figure but never get the refuel "+" button.
            if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 0) {
                imageFuelPlusIcon.enabled = true;
            } else {
                imageFuelPlusIcon.enabled = false;
            }
        } else {
            if (sliderFuel.value == 1) {
                textFuel.text = "100%";
            } else {
                textFuel.text = string.Format("{0:f1}%", sliderFuel.value * 100);
            }
            imageFuelPlusIcon.enabled = false;
        }
        
        sliderLife.value = g.gl.UserShip[g.gl.SelectedShipIdx].lifetime / 100;
        if (sliderLife.value < 1) {
            textLife.text = string.Format("{0:f1}", sliderLife.value * 100);
        } else {
            textLife.text = "100";
        }
        
        // The ship's speed is an index into g.gl.ShipSpeedLevel, a multiplier on regular_speed,
        // and into g.gl.ShipUsedFuelBySpeed, a multiplier on fuel use. The slider works directly
        // in index units.
        sliderSpeed.value = g.gl.UserShip[g.gl.SelectedShipIdx].speed;
        textSpeed.text = string.Format("{0:f1} kn", g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[g.gl.SelectedShipIdx].speed]);
        // The top speed index is flagged with a red fill and an animated handle; any other index
        // restores cyan and a white handle image.
        if ((int)sliderSpeed.value == (int)sliderSpeed.maxValue) {
            sliderSpeed.fillRect.GetComponent<Image>().color = Color.red;
                sliderSpeed.handleRect.GetComponent<Animator>().enabled = true;
        } else {
            sliderSpeed.fillRect.GetComponent<Image>().color = Color.cyan;
            sliderSpeed.handleRect.GetComponent<Animator>().enabled = false;
            sliderSpeed.handleRect.FindChild("Image").GetComponent<Image>().color = Color.white;
        }
        
        // Range on a full tank: days = tank / (daily consumption * speed fuel factor), then
        // distance = days * knots * 24. A tank of 1000, consumption of 50 and factor 1 give 20
        // days; at 15 kn that is 20 * 360 = 7,200 nm.
        float day_interval = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank / (g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[g.gl.UserShip[g.gl.SelectedShipIdx].speed]);
        float maxdistance = day_interval * (g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[g.gl.SelectedShipIdx].speed] * 24);
        // Places the range label 18 units to the right of the speed label's rendered width so the
        // two read as one line.
        textMaxDistance.rectTransform.anchoredPosition = new Vector2(textSpeed.preferredWidth + 18, -2.7f);
        textMaxDistance.text = string.Format("({0} nm)", Currency.currency((int)maxdistance));

        // During maintenance the cap slider is shown, shipping and cast-off are hidden, and
        // updateMaintenanceState fills in progress and remaining time.
        if (g.gl.UserShip[g.gl.SelectedShipIdx].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE) {
            FrameMaintenance.SetActive(true);
            
            // The schedule button needs license 2 or more and a model type other than 0.
            if (g.gl.User.license >= 2) {
                if (g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type == 0) {
                    buttonSchedule.gameObject.SetActive(false);
                } else {
                    buttonSchedule.gameObject.SetActive(true);
                }
            } else {
                buttonSchedule.gameObject.SetActive(false);
            }
            
            sliderMaxMaintenance.gameObject.SetActive(true);
            imageSliderMaintenanceBackground.enabled = false;
            textMaintenanceText.text = g.sub_lang.getString("running_maintenance");
            buttonShipping.gameObject.SetActive(false);
            buttonCastOff.gameObject.SetActive(false);
            updateMaintenanceState();
        } else {
            FrameMaintenance.SetActive(false);
            sliderMaxMaintenance.gameObject.SetActive(false);
            imageSliderMaintenanceBackground.enabled = true;
            
            // Outside maintenance, type 0 ships get shipping and cast-off but never scheduling.
            // Type 1 ships get shipping and cast-off only when not scheduled. Other types never
            // get shipping and get cast-off only when not scheduled. Scheduling for types other
            // than 0 still needs license 2 or more.
            if (g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type == 0) {
                buttonShipping.gameObject.SetActive(true);
                buttonCastOff.gameObject.SetActive(true);
                buttonSchedule.gameObject.SetActive(false);
            } else {
                if (g.gl.User.license >= 2) {
                    buttonSchedule.gameObject.SetActive(true);
                } else {
                    buttonSchedule.gameObject.SetActive(false);
                }
                if (g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type == 1) {
                    if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 0) {
                        buttonShipping.gameObject.SetActive(true);
                        buttonCastOff.gameObject.SetActive(true);
                    } else {
                        buttonShipping.gameObject.SetActive(false);
                        buttonCastOff.gameObject.SetActive(false);
                    }
                } else {
                    buttonShipping.gameObject.SetActive(false);
                    if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 0) {
                        buttonCastOff.gameObject.SetActive(true);
                    } else {
                        buttonCastOff.gameObject.SetActive(false);
                    }
                }
            }
        }
        
        textScheduled.text = g.sub_lang.getString("schedule");
        textButtonShipping.text = g.sub_lang.getString("shipping");
        textButtonCastOff.text = g.sub_lang.getString("cast_off");
        textButtonSchedule.text = g.sub_lang.getString("schedule");
        
        // Runs before the game-end block so that block has the last word on button visibility.
        SetButtonAnimation(true);
        /* Game End */
        if (g.gl.IsGameEnd) {
            imageMaintenancePlusIcon.enabled = false;
            imageFuelPlusIcon.enabled = false;
            buttonShipping.gameObject.SetActive(false);
            buttonCastOff.gameObject.SetActive(false);
            buttonSchedule.gameObject.SetActive(false);
        }
	}
    
    /// <summary>
    /// With true, the two action buttons pulse to suggest the next step. A ship with no contracts
    /// pulses shipping. A ship that has a contract loading at the current port pulses cast-off.
    /// With false, both stop and return to their default state.
    /// </summary>
    public void SetButtonAnimation(bool state) {
        if (state) {
            if (g.gl.SelectedShipIdx >= 0) {
                if (g.gl.UserShip[g.gl.SelectedShipIdx].contract_num > 0) {
                    aniButtonShipping.enabled = false;
                    // The default state is played even with the animator disabled, so the button
                    // is left looking unanimated.
                    aniButtonShipping.Play("AniDefaultButton");
                    bool check_cast_off = false;
                    // Cast-off is suggested only if at least one loaded contract starts at the
                    // port being viewed.
                    for (int i = 0; i < g.gl.UserShip[g.gl.SelectedShipIdx].contract_num; i++) {
                        if (g.gl.UserShip[g.gl.SelectedShipIdx].contract_port_from[i] == g.gl.SelectedPortIdx) {
                            check_cast_off = true;
                            break;
                        }
                    }
                    if (check_cast_off) {
                        // While either side panel is open, the pulse is not started and the
                        // cast-off animator is left as it was.
                        if (!g.port_vc.show_cast_off && !g.port_vc.show_contract_list) {
                            aniButtonCastOff.enabled = true;
                            // Layer -1 with normalized time 0 restarts the touch animation from
                            // its first frame.
                            aniButtonCastOff.Play("AniTouchButton",-1,0);
                        }
                    } else {
                        aniButtonCastOff.enabled = false;
                        aniButtonCastOff.Play("AniDefaultButton");
                    }
                } else {
                    if (!g.port_vc.show_cast_off && !g.port_vc.show_contract_list) {
                        aniButtonShipping.enabled = true;
                        aniButtonShipping.Play("AniTouchButton",-1,0);
                    }
                    aniButtonCastOff.enabled = false;
                    aniButtonCastOff.Play("AniDefaultButton");
                }
            }
        } else {
            aniButtonShipping.enabled = false;
            aniButtonCastOff.enabled = false;
            aniButtonShipping.Play("AniDefaultButton");
            aniButtonCastOff.Play("AniDefaultButton");
        }
    }
	
    /// <summary>
    /// Does something only while the ship is under maintenance; it recomputes the cap from lifetime
    /// exactly as updateView does.
    /// </summary>
    public void updateMaintenanceState() {
        if (g.gl.UserShip[g.gl.SelectedShipIdx].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE) {
            float new_max_maintenance = 0f;
            if (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime >= 80) {
                new_max_maintenance = 100;
            } else {
                new_max_maintenance = 100 - (80 - g.gl.UserShip[g.gl.SelectedShipIdx].lifetime)*0.25f;
            }
            sliderMaxMaintenance.value = new_max_maintenance / 100;
            
            // Progress is a straight line from depart_maintenance at depart_time up to the cap at
            // maintenance_end_time. With a start of 50, a cap of 90, a 4-day job and 1 day
            // elapsed, the value is 50 + 40 * (1 / 4) = 60, so the slider reads 0.6.
            float m_interval = new_max_maintenance - g.gl.UserShip[g.gl.SelectedShipIdx].depart_maintenance;
            float d1 = DateFunc.getDayInterval(g.gl.UserShip[g.gl.SelectedShipIdx].depart_time, g.gl.UserShip[g.gl.SelectedShipIdx].maintenance_end_time);
            float d2 = DateFunc.getDayInterval(g.gl.UserShip[g.gl.SelectedShipIdx].depart_time, g.gl.CurrentTime);
            sliderMaintenance.value = (g.gl.UserShip[g.gl.SelectedShipIdx].depart_maintenance + m_interval * (d2/d1)) / 100;
            // Text and remaining days are refreshed only while progress has not passed the cap.
            if (sliderMaintenance.value <= sliderMaxMaintenance.value) {
                textMaintenance.text = string.Format("{0:f1}", sliderMaintenance.value * 100);
                textRemainMaintenanceTime.text = string.Format("{0:f1} {1}", 
                    DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.UserShip[g.gl.SelectedShipIdx].maintenance_end_time), 
                    g.sub_lang.getString("day"));
                // end of maintenance
                if (sliderMaintenance.value >= sliderMaxMaintenance.value && 
                    g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 1) {
                    // A scheduled ship leaves on its own once the cap is reached: its status is
                    // set to NAVIGATING before the cast-off call, and then the port data is
                    // refreshed and this panel and the contract objects are hidden.
                    g.gl.UserShip[g.gl.SelectedShipIdx].status = (int)Global.SHIP_STATUS.NAVIGATING;
					g.port_vc._PortManager.CastOffSelectedShip(g.gl.SelectedShipIdx);
                    g.port_vc.updateCurrentPortData();
                    g.port_vc._ShipInfo.gameObject.SetActive(false);
                    g.port_vc.ContractObjects.SetActive(false);
                }
            }
        }
    }
    
    /// <summary>
    /// Redraws speed and range from the stored speed index, then refreshes whichever side panel is
    /// open so its previews use the new speed.
    /// </summary>
    private void updateShipSpeed() {
        textSpeed.text = string.Format("{0:f1} kn", g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[g.gl.SelectedShipIdx].speed]);
        float day_interval = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank / (g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[g.gl.UserShip[g.gl.SelectedShipIdx].speed]);
        float maxdistance = day_interval * (g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[g.gl.SelectedShipIdx].speed] * 24);
        // Logs the tank size and the daily fuel use at the current speed, the two terms of the
        // range formula.
        Debug.Log("day/distance : "+g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank+" / "+g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[g.gl.UserShip[g.gl.SelectedShipIdx].speed]);
        
        textMaxDistance.rectTransform.anchoredPosition = new Vector2(textSpeed.preferredWidth + 18, -2.7f);
        textMaxDistance.text = string.Format("({0} nm)",Currency.currency((int)maxdistance));

        // In the contract list the fuel preview is redrawn only when a contract is selected, but
        // the scroll view is always rebuilt. In the cast-off panel the destination view is redrawn
        // only when a destination is chosen.
        if (g.port_vc.show_contract_list) {
            if (g.gl.SelectedContractInShip >= 0) {
                ShowChangeShipStateByContract(true);
            }
            g.port_vc._ContractList.UpdateScrollView();
        } else if (g.port_vc.show_cast_off) {
            ShowChangeShipStateByContract(true);
            if (g.port_vc._CastOff.selected_to_port_idx >= 0) {
				g.port_vc._CastOff.updateView(g.port_vc._CastOff.selected_to_port_idx);
			}
        }
    }
    
    public void OnShipStatus() {
        // Renaming the instance drops the "(Clone)" suffix Unity adds, so it carries the prefab's
        // plain name.
        GameObject obj = Instantiate(Resources.Load<GameObject> ("Subview/Port/ShipStatusVC"));
        obj.name = "ShipStatusVC";
        if (g.game_tip != null) {
            g.game_tip.OnClose();
        }
    }
    
    public void OnShipStatistics() {
        GameObject obj = Instantiate(Resources.Load<GameObject>("Subview/Port/ShipStatisticsVC"));
        obj.name = "ShipStatisticsVC";
        if (g.game_tip != null) {
            g.game_tip.OnClose();
        }
    }
    
    /// <summary>
    /// Called as the speed slider moves. Unscheduled ships store the new index at once. Scheduled
    /// ships only preview it here and are committed through changeShipSpeedToServer.
    /// </summary>
    public void OnSetShipSpeed() {

        // The tip is shown only when the integer quotient of CurrentTime by 1000000 is at most
        // 2005, the slider sits at index 5, and the ship is not an urgent-contract ship.
        int cur_year = (int)(g.gl.CurrentTime / 1000000);
        if (cur_year <= 2005 && (int)sliderSpeed.value == 5) {
            if (!Function.IsUrgentContractShip(g.gl.SelectedShipIdx)) {
                g.gl.GameTipIdx = 110;
                if (g.game_tip == null) {
                    Instantiate(Resources.Load<GameObject>("Subview/Misc/GameTipVC"));
                }
            }
        }

        if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 1) {
            // For a scheduled ship only the knots label follows the slider here; the stored speed,
            // and the range computed from it, stay unchanged until the server confirms.
            textSpeed.text = string.Format("{0:f1} kn", g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[(int)sliderSpeed.value]);
            float day_interval = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank / (g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[g.gl.UserShip[g.gl.SelectedShipIdx].speed]);
            float maxdistance = day_interval * (g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[g.gl.SelectedShipIdx].speed] * 24);
            textMaxDistance.rectTransform.anchoredPosition = new Vector2(textSpeed.preferredWidth + 18, -2.7f);
            textMaxDistance.text = string.Format("({0} nm)",Currency.currency((int)maxdistance));
        } else {
            // The stored speed is written first because updateShipSpeed reads it back from
            // g.gl.UserShip.
            g.gl.UserShip[g.gl.SelectedShipIdx].speed = (int)sliderSpeed.value;
            updateShipSpeed();
        }
        
        if ((int)sliderSpeed.value == (int)sliderSpeed.maxValue) {
            sliderSpeed.fillRect.GetComponent<Image>().color = Color.red;
            sliderSpeed.handleRect.GetComponent<Animator>().enabled = true;
        } else {
            sliderSpeed.fillRect.GetComponent<Image>().color = Color.cyan;
            sliderSpeed.handleRect.GetComponent<Animator>().enabled = false;
            sliderSpeed.handleRect.FindChild("Image").GetComponent<Image>().color = Color.white;
        }
    }
    
    /// <summary>
    /// Only scheduled ships go through the server. Each leg of the route must be reachable on one
    /// full tank at the slider's speed: port[2] to port[3], then port[3] to port[4] and port[4] to
    /// port[5] when those stops exist. The chain stops checking at the first leg that fails.
    /// </summary>
    public void changeShipSpeedToServer() {
        if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 1) {
            bool can_change_speed = checkEnableRoute(g.gl.UserShip[g.gl.SelectedShipIdx].port[2], g.gl.UserShip[g.gl.SelectedShipIdx].port[3]);
            if (g.gl.UserShip[g.gl.SelectedShipIdx].port[4] >= 0 && can_change_speed) {
                can_change_speed = checkEnableRoute(g.gl.UserShip[g.gl.SelectedShipIdx].port[3], g.gl.UserShip[g.gl.SelectedShipIdx].port[4]);
                if (g.gl.UserShip[g.gl.SelectedShipIdx].port[5] >= 0 && can_change_speed) {
                    can_change_speed = checkEnableRoute(g.gl.UserShip[g.gl.SelectedShipIdx].port[4], g.gl.UserShip[g.gl.SelectedShipIdx].port[5]);
                }
            }
            
            if (can_change_speed) {
                // No request is sent if the slider still matches the stored speed.
                if (sliderSpeed.value != g.gl.UserShip[g.gl.SelectedShipIdx].speed) {
                    request_idx = REQUEST.CHANGE_SPEED;
                    // Fields are joined with the "` " separator that ResponseFromServer also
                    // splits on. The slider index is sent, and the stored speed changes only when
                    // the reply succeeds.
                    string param = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}", Global.GetRequestID(), g.gl.UserShip[g.gl.SelectedShipIdx].idx, (int)sliderSpeed.value, 0, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
                    RequestToServer("ship/change_speed_1.php", param, true, -1);
                }
            } else {
                // When a leg cannot be covered, the slider snaps back to the stored speed and the
                // labels are redrawn to match.
                ShowMessageBox(1, 107, null, false);
                sliderSpeed.value = g.gl.UserShip[g.gl.SelectedShipIdx].speed;
                updateShipSpeed();
            }
        }
    }
    
    /// <summary>
    /// Tests a leg against the full tank capacity, not the current fuel level. Distance 2,400 at 20
    /// kn is 2400 / 20 / 24 = 5 days; consumption 40 with factor 1.2 uses 240, which fits a tank of
    /// 300, so the result is true.
    /// </summary>
    private bool checkEnableRoute(int _from_port, int _to_port) {
        float distance = g.gl.RouteDistance[_from_port, _to_port];
        float speed = g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[(int)sliderSpeed.value];
        float m_day = distance / speed / 24;
        float used_fuel = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[(int)sliderSpeed.value] * m_day;
        if (g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank - used_fuel < 0) {
            return false;
        } else {
            return true;
        }
    }
    
    /// <summary>
    /// Uses the max_maintenance that updateView cached. The ship must be below the cap and have
    /// lifetime left or contracts aboard, and it must also be unscheduled and not already under
    /// maintenance.
    /// </summary>
    public void OnMaintenance() {
        if (g.gl.IsGameEnd)
            return;
            
        if (g.gl.UserShip[g.gl.SelectedShipIdx].maintenance < max_maintenance &&
            (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime > 0f || 
            (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime <= 0 &&
            g.gl.UserShip[g.gl.SelectedShipIdx].contract_num > 0))) {
                if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 0
                    && g.gl.UserShip[g.gl.SelectedShipIdx].status != (int)Global.SHIP_STATUS.UNDER_MAINTENANCE) {
				Instantiate(Resources.Load<GameObject>("Subview/Port/MaintenanceVC"));
				if (g.game_tip != null) {
					g.game_tip.OnClose();
				}
			}
		}
	}
	
	/// <summary>
	/// sliderFuel.value may hold a fuel preview from ShowChangeShipStateByContract rather than the
	/// current level, and that value is what decides whether the fuel view opens.
	/// </summary>
	public void OnFuel() {
        if (g.gl.IsGameEnd)
            return;
            
		if (sliderFuel.value < 1 && g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 0 &&
            (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime > 0f || 
            (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime <= 0 &&
            g.gl.UserShip[g.gl.SelectedShipIdx].contract_num > 0))) {
            // During the tutorial the fuel view opens only at step 38, which also advances the
            // tutorial; any other tutorial step ignores the tap.
            if (g.gl.TutorialOn && g.gl.TutorialIdx == 38) {
				Instantiate(Resources.Load<GameObject>("Subview/Port/FuelVC"));
                g.tutorial_mgr.updateNextTutorial();
            } else if (g.gl.TutorialOn) {
                return;
            } else {
                Instantiate(Resources.Load<GameObject>("Subview/Port/FuelVC"));
                if (g.game_tip != null) {
                    g.game_tip.OnClose();
                }
            }
		}
	}
	
	/// <summary>
	/// Toggles the contract list. During the tutorial only step 44 passes and advances; other
	/// tutorial steps ignore the tap.
	/// </summary>
	public void OnShipping() {
        if (g.gl.TutorialOn && g.gl.TutorialIdx == 44) {
            g.tutorial_mgr.updateNextTutorial();
        } else if (g.gl.TutorialOn) {
            return;
        }
        
        if (!g.port_vc.show_contract_list) {
            // Opening the list stops both button pulses while it is shown.
            g.port_vc.OnItems(0);
            SetButtonAnimation(false);
            // Tip 126 is shown only while the GAME_TIP_126 preference is still 0, for ships of
            // selected type 1 when the contract list is empty.
            if (PlayerPrefs.GetInt("GAME_TIP_126",0) == 0) {
                if (g.port_vc.selected_ship_type == 1 && g.gl.SelectedContractListNum <= 0) {
                    g.gl.GameTipIdx = 126;
                    if (g.game_tip == null) {
                        Instantiate(Resources.Load<GameObject>("Subview/Misc/GameTipVC"));
                    }
                }
            }
        } else {
			// Closing clears IsChangedContractList before the list closes and restarts the button
			// hints.
			g.gl.IsChangedContractList = false;
			g.port_vc.OnCloseContractList();
			SetButtonAnimation(true);
            if (g.game_tip != null) {
                g.game_tip.OnClose();
            }
        }
	}
	
	/// <summary>
	/// Toggles the cast-off panel. During the tutorial only step 52 passes and advances; other
	/// tutorial steps ignore the tap.
	/// </summary>
	public void OnCastOff() {
        if (g.gl.TutorialOn && g.gl.TutorialIdx == 52) {
            g.tutorial_mgr.updateNextTutorial();
        } else if (g.gl.TutorialOn) {
            return;
        }
        
        // Urgent-contract ships are forced to speed index 5, and the new speed is stored and
        // redrawn before any other check runs.
        if (Function.IsUrgentContractShip(g.gl.SelectedShipIdx)) {
            sliderSpeed.value = 5;
            g.gl.UserShip[g.gl.SelectedShipIdx].speed = (int)sliderSpeed.value;
            updateShipSpeed();
        }

        // True when any loaded contract has a deadline above 0.
        bool have_append_contract = false;
        for (int i = 0; i < g.gl.UserShip[g.gl.SelectedShipIdx].contract_num; i++) {
            if (g.gl.UserShip[g.gl.SelectedShipIdx].contract_deadline[i] > 0) {
                have_append_contract = true;
                break;
            }
        }

        // Without such a contract, cast-off is refused with message 151 while int_maintenance is
        // 3000000 or less.
        if (!have_append_contract && g.gl.UserShip[g.gl.SelectedShipIdx].int_maintenance <= 3000000) {
            ShowMessageBox(1, 151, null, false);
            return;
        }

        // A ship with no lifetime left may only sail if it still carries contracts.
        if (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime <= 0&& g.gl.UserShip[g.gl.SelectedShipIdx].contract_num == 0) {
            ShowMessageBox(1, 33, null, false);
            return;
        }
        
		if (!g.port_vc.show_cast_off) {
			// The contract list is closed first, so only one side panel is open at a time.
			if (g.port_vc.show_contract_list) {
				g.gl.IsChangedContractList = false;
	            g.port_vc.OnCloseContractList();
	        }
	        g.gl.PlayEffect(SFX.OPEN_WINDOW);
			g.port_vc.showCastOff(true);
			SetButtonAnimation(false);
            if (g.game_tip != null) {
                g.game_tip.OnClose();
            }
            // Tip 125 is shown once per GAME_TIP_125 preference, and only for a ship with no
            // contracts.
            if (PlayerPrefs.GetInt("GAME_TIP_125",0) == 0) {
                if (g.gl.UserShip[g.gl.SelectedShipIdx].contract_num == 0) {
                    g.gl.GameTipIdx = 125;
                    if (g.game_tip == null) {
                        Instantiate(Resources.Load<GameObject>("Subview/Misc/GameTipVC"));
                    }
                }
            }
        } else {
			g.port_vc.showCastOff(false);
			SetButtonAnimation(true);
            if (g.game_tip != null) {
                g.game_tip.OnClose();
            }
        }
	}
	
	/// <summary>
	/// Guards run in order and stop at the first failure: no lifetime left, an unscheduled ship
	/// still holding contracts, or an urgent-contract ship.
	/// </summary>
	public void OnSchedule() {
        if (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime <= 0) {
            ShowMessageBox(1, 33, null, false);
            return;
        }
        
        if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 0 && 
            g.gl.UserShip[g.gl.SelectedShipIdx].contract_num > 0) {
            ShowMessageBox(1, 35, null, false);
            return;
        }
        
        if (Function.IsUrgentContractShip(g.gl.SelectedShipIdx)) {
            ShowMessageBox(1, 156, null, false);
            return;
        }
        
        if (g.gl.UserShip[g.gl.SelectedShipIdx].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE) {
            // Under maintenance, timer 1 is stopped before the configuration view opens.
            g.game_timer.StopTimer(1);
        }
        
		Instantiate(Resources.Load<GameObject>("Subview/Port/RegularOperationConfigurationVC"));
		if (g.game_tip != null) {
			g.game_tip.OnClose();
		}
	}
	
	// port show change ship state by contract change
    public void ShowChangeShipStateByContract(bool show) {
        if (show) {
            int from_port, to_port;
            float distance, ship_speed, m_day;
            if (g.port_vc.show_contract_list) {
                imageSliderWeghtBackground.enabled = false;
                if (g.gl.SelectedContractInShip >= 0) {
                    // The two ports are put in ascending index order before the RouteDistance
                    // lookup, so the same table cell serves both directions.
                    if (g.gl.SelectedContractList[g.gl.SelectedContractInShip].port_to > g.gl.SelectedPortIdx) {
                        from_port = g.gl.SelectedPortIdx;
                        to_port = g.gl.SelectedContractList[g.gl.SelectedContractInShip].port_to;
                    } else {
                        from_port = g.gl.SelectedContractList[g.gl.SelectedContractInShip].port_to;
                        to_port = g.gl.SelectedPortIdx;
                    }
                    distance = g.gl.RouteDistance[from_port, to_port];
                    ship_speed = g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[g.gl.SelectedShipIdx].speed];
                    // Voyage days = distance / knots / 24, using the stored speed index.
                    m_day = distance / ship_speed / 24;
                    int total_weight = 0;
                    // The base weight bar shows what the working contract list already holds.
                    for (int i = 0; i < g.gl.SelectedShipContractNum; i++) {
                        total_weight += g.gl.SelectedShipContracts[i].weight;
                    }
                    sliderWeght.value = (float)total_weight / (float)g.gl.UserShip[g.gl.SelectedShipIdx].dwt;
                    // The change bar adds every contract ticked in the selectable list on top of
                    // the base.
                    for (int i = 0; i < g.gl.SelectedContractListNum; i++) {
                        if (g.gl.SelectedContractList[i].selected) {
                            total_weight += g.gl.SelectedContractList[i].weight;
                        }
                    }
                    sliderWeghtChange.value = (float)total_weight / (float)g.gl.UserShip[g.gl.SelectedShipIdx].dwt;
                    textWeight.text = string.Format("{0}", Currency.currency(total_weight));
                    textDWeight.text = string.Format("/ {0}t", Currency.currency(g.gl.UserShip[g.gl.SelectedShipIdx].dwt));
                    // Going over the ship's DWT turns the change bar and the weight text red.
                    if (total_weight > g.gl.UserShip[g.gl.SelectedShipIdx].dwt) {
                        imageSliderWeghtChangeColor.color = new Color(0.8627451f, 0.19607843f, 0f); // Red 
                        textWeight.color = new Color(0.8627451f, 0.19607843f, 0f); // Red
                    } else {
                        imageSliderWeghtChangeColor.color = new Color(0.19607843f, 1f, 0.47058824f); // Green
                        textWeight.color = new Color(0.33333333f, 0.85882353f, 0.33333333f); // Light Green
                    }
                    if (g.gl.SelectedContractList[g.gl.SelectedContractInShip].selected && g.gl.SelectedContractInShip >= 0) {
                        imageSliderFuelBackground.enabled = false;
                        // Fuel use grows with load: the factor is 0.1 + 0.9 * load ratio, so an
                        // empty ship burns 10% and a full one 100%. Consumption 40, speed factor
                        // 1, half load (0.55) and 5 days give 40 * 0.55 * 5 = 110.
                        float consumed_fuel = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[g.gl.UserShip[g.gl.SelectedShipIdx].speed] * (0.1f + 0.9f * ((float)total_weight/(float)g.gl.UserShip[g.gl.SelectedShipIdx].dwt)) * m_day;
                        // The change bar keeps the current level, and the main bar drops to what
                        // would remain after the trip.
                        sliderFuelChange.value = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_level / g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank;
                        sliderFuel.value = (g.gl.UserShip[g.gl.SelectedShipIdx].fuel_level - consumed_fuel) / g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank;
                        if (g.gl.UserShip[g.gl.SelectedShipIdx].fuel_level - consumed_fuel < 0) {
                            imageSliderFuelChangeColor.color = new Color(0.8627451f, 0.19607843f, 0f); // Red
                        } else {
                            imageSliderFuelChangeColor.color = new Color(0.19607843f, 1f, 0.47058824f); // Green
                        }
                    } else {
                        imageSliderFuelBackground.enabled = true;
                        sliderFuel.value = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_level / g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank;
                    }
                }
            } else if (g.port_vc.show_cast_off && g.port_vc._CastOff.selected_to_port_idx >= 0) {
                // Cast-off preview uses the chosen destination and the ship's own cargo; it does
                // nothing until a destination is picked.
                imageSliderFuelBackground.enabled = false;
                if (g.port_vc._CastOff.selected_to_port_idx > g.gl.SelectedPortIdx) {
                    from_port = g.gl.SelectedPortIdx;
                    to_port = g.port_vc._CastOff.selected_to_port_idx;
                } else {
                    from_port = g.port_vc._CastOff.selected_to_port_idx;
                    to_port = g.gl.SelectedPortIdx;
                }
                distance = g.gl.RouteDistance[from_port, to_port];
                ship_speed = g.gl.UserShip[g.gl.SelectedShipIdx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[g.gl.SelectedShipIdx].speed];
                m_day = distance / ship_speed / 24;
                
                int total_weight = 0;
                // Sums the first contract_num weight slots, unlike updateView, which scans all six
                // slots by contract_item.
                for (int i = 0; i < g.gl.UserShip[g.gl.SelectedShipIdx].contract_num; i++) {
                    total_weight += g.gl.UserShip[g.gl.SelectedShipIdx].contract_weight[i];
                }
                
                float consumed_fuel = 0;
                consumed_fuel = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[g.gl.UserShip[g.gl.SelectedShipIdx].speed] * (0.1f + 0.9f * ((float)total_weight/(float)g.gl.UserShip[g.gl.SelectedShipIdx].dwt)) * m_day;
                sliderFuelChange.value = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_level / g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank;
                sliderFuel.value = (g.gl.UserShip[g.gl.SelectedShipIdx].fuel_level - consumed_fuel) / g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank;
                // A trip that would need more fuel than the ship holds shows the change bar in
                // red.
                if (g.gl.UserShip[g.gl.SelectedShipIdx].fuel_level - consumed_fuel < 0) {
                    imageSliderFuelChangeColor.color = new Color(0.8627451f, 0.19607843f, 0f); // Red
                } else {
                    imageSliderFuelChangeColor.color = new Color(0.19607843f, 1f, 0.47058824f); // Green
                }
            }
        } else {
            // Restores both background images and the light-green weight text hidden or recoloured
            // by the preview.
            imageSliderWeghtBackground.enabled = true;
            imageSliderFuelBackground.enabled = true;
            int total_weight = 0;
            for (int i = 0; i < 6; i++) {
                if (g.gl.UserShip[g.gl.SelectedShipIdx].contract_item[i] >= 0) {
                    total_weight += g.gl.UserShip[g.gl.SelectedShipIdx].contract_weight[i];
                }
            }
            textWeight.text = string.Format("{0}", Currency.currency(total_weight));
            textDWeight.text = string.Format("/ {0}t", Currency.currency(g.gl.UserShip[g.gl.SelectedShipIdx].dwt));
            textWeight.color = new Color(0.33333333f, 0.85882353f, 0.33333333f); // Light Green
            sliderFuel.value = g.gl.UserShip[g.gl.SelectedShipIdx].fuel_level / g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].fuel_tank;
        }
    }
	
	/// <summary>
	/// Only the speed-change reply is handled. Success is read from the last "` "-separated token,
	/// and only then is the slider's index written into the stored speed and the labels redrawn.
	/// </summary>
	protected override void ResponseFromServer (string content) {
		if (request_idx == REQUEST.CHANGE_SPEED) {
			string[] str_ = Regex.Split(content, "` ");
			if (str_[str_.Length-1].Equals("change_speed_ok")) {
				g.gl.UserShip[g.gl.SelectedShipIdx].speed = (int)sliderSpeed.value;
                updateShipSpeed();
			} else {
				// Any other reply is passed on as a network error, and the stored speed stays as
				// it was.
				ShowNetworkErrorMessage(content);
			}
		}
	}
    
    public void OnHelp() {
        // Help page 1 is selected before the help view is loaded.
        g.gl.HelpIdx = 1;
        g.game_mgr.LoadHelpVC(-1);
    }
}
