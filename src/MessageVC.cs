/*
 * Shows a localized notice dialog for a numbered message. It formats any extra arguments per
 * message index, grows the frame to fit the text and picks a character image. The shown index is
 * stored, so button callbacks and Close can act on it. A shared static language table loads with
 * language 0 on the first Awake unless InitMessageLanguage ran earlier.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MessageVC : MonoBehaviour
{
	/// <summary>
	/// Static, so every dialog shares one loaded table; InitMessageLanguage replaces it for all
	/// later dialogs.
	/// </summary>
	public static Lang lang = null;
	public Button buttonClose;
	public Button buttonOk;
	public Button buttonCancel;
	public Text textOk;
	public Text textCancel;
	public Text textMessage;
    public Text textTitle;

	public Image imageCharacter;
	public Image imageUrgentCharacter;

	public RectTransform rectTrFrame;
    private int message_index;

	void Awake()
	{
		if(lang == null)
		{
			InitMessageLanguage (0);
		}
	}

	public static void InitMessageLanguage(int language_idx)
	{
		lang = new Lang ("Language/message", string.Format ("message_{0}", language_idx));
	}

    //메시지 출력에 관련된 함수
	public void Show(int message_group, int message_index, string message_add = null)
	{
        // Indices 180 and 182 play the credit purchase effect; every other index plays the notice
        // effect.
        if (message_index == 180 || message_index == 182) {
            g.gl.PlayEffect(SFX.CREDIT_PURCHASE);
        }
        else {
            g.gl.PlayEffect(SFX.NOTICE);
        }

		string str_text = lang.getString(string.Format("msg_{0}", message_index));

		// Without extra text, the localized string is shown as is, with no formatting.
		if (message_add != null)
		{
			// Index -1 still looks up its key above, but the result is replaced by message_add
			// verbatim.
			if (message_index == -1)
			{
				str_text = message_add;
			}
			else if (message_index == 0 || message_index == 1)
			{
				str_text = string.Format("{0}\n{1}", str_text, message_add);
			}
			else if (message_index == 12)
			{
                string store_name = "GooglePlay";
                
                // Index 12 takes two arguments: the extra text and a fixed store name.
                str_text = string.Format(str_text, message_add, store_name);
			}
			else if(message_index == 157)
			{
				// The second argument depends on the selected sub-building type: types 1 and 2
				// each have their own credit, and any other type uses the port credit.
				if(g.gl.SelectedPortSubBuildingType == 1)
				{
					str_text = string.Format(str_text, message_add, g.gl.BuyWorkshopCredit);
				}
				else if(g.gl.SelectedPortSubBuildingType == 2)
				{
					str_text = string.Format(str_text, message_add, g.gl.BuyFuelTankCredit);
				}
				else
				{
					str_text = string.Format(str_text, message_add, g.gl.BuyPortCredit);
				}
			}
			else if(message_index == 121 || message_index == 127)
			{
				// Ship type keys are one-based, so a selected type of 0 reads ship_type_1.
				str_text = string.Format(str_text, message_add, g.sub_lang.getString(string.Format("ship_type_{0}",g.gl.SelectedLongContractShipType + 1)));
			}
			else if(message_index == 239 || message_index == 143)
			{
				str_text = string.Format(str_text, message_add, g.sub_lang.getString(string.Format("ship_type_{0}",g.alliance_pass_contract_list_vc.select_tab + 1)));
			}
			else if (message_index == 221)
			{
				// Index 221 needs message_add to be non-null to get here, but fills its slots from
				// the global alliance start values instead.
				str_text = string.Format(str_text, g.gl.StartAllianceExperience, g.gl.StartAllianceTrust);
			}
			else
			{
				str_text = string.Format(str_text, message_add);
			}
		}

		textMessage.text = str_text;

		// The dialog only grows: the frame and the text rect both gain the overflow, so a
		// preferred height of 180 against a 120 rect adds 60 to each.
		if(textMessage.preferredHeight > textMessage.rectTransform.sizeDelta.y)
		{
			float value = textMessage.preferredHeight - textMessage.rectTransform.sizeDelta.y;
			rectTrFrame.sizeDelta += new Vector2(0.0f, value);
			textMessage.rectTransform.sizeDelta += new Vector2(0.0f, value);
		}

		textTitle.text = g.sub_lang.getString("notice");
		
		// Only group 3 relabels the Ok and Cancel buttons.
		if(message_group == 3)
		{
			textOk.text = g.sub_lang.getString("ok");
			textCancel.text = g.sub_lang.getString("cancel");
		}

		if(message_index == 170 || message_index == 171)
		{
			imageCharacter.gameObject.SetActive(false);
			imageUrgentCharacter.gameObject.SetActive(true);

			// The urgent sprite loads only while the request view exists; otherwise the image
			// keeps its current sprite.
			if(g.urgent_shippment_request_vc != null)
			{
				imageUrgentCharacter.sprite = Resources.Load<Sprite>(string.Format("Image/Character/ch_{0}",g.urgent_shippment_request_vc.character_img_type));
			}
		}
		else
		{
			imageCharacter.gameObject.SetActive(true);
			imageUrgentCharacter.gameObject.SetActive(false);
		}
        this.message_index = message_index;
	}

	public void OnClose()
	{
		Close ();
	}

	public void Close()
	{
		// Index 80 opens a company status view. Indices 106 and 107 open a game tip only while a
		// port view exists, the per-index preference is still 0 and no tip is open.
		if (message_index == 80)
		{
			Instantiate(Resources.Load<GameObject>("SubView/GameMain/CompanyStatusVC"));
		}
		else
		{
			if (g.port_vc != null)
			{
				if (message_index == 106 || message_index == 107)
				{
					if (PlayerPrefs.GetInt(string.Format("GAME_TIP_{0}", message_index), 0) == 0)
					{
						g.gl.GameTipIdx = message_index;

						if(g.game_tip == null)
						{
							Instantiate(Resources.Load<GameObject>("Subview/Misc/GameTipVC"));
						}
					}
				}
			}
		}

		Destroy(this.gameObject);
	}

	/// <summary>
	/// RemoveAllListeners keeps only the latest handler. The lambda reads message_index when
	/// clicked, so the handler gets the index from the last Show.
	/// </summary>
	public void SetCloseFunction(UnityAction<int> _func)
	{
		buttonClose.onClick.RemoveAllListeners();
		buttonClose.onClick.AddListener(() => 
		{
			_func(message_index);
		});
	}

	public void SetOkFunction(UnityAction<int> _func)
	{
		buttonOk.onClick.RemoveAllListeners();
		buttonOk.onClick.AddListener(() => 
		{
			_func(message_index);
		});
	}

	public void SetCancelFunction(UnityAction<int> _func)
	{
		buttonCancel.onClick.RemoveAllListeners();
		buttonCancel.onClick.AddListener(() => 
		{
			_func(message_index);
		});
	}
}
