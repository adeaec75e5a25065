/*
 * Lets the viewer change one alliance member's position and the permission flags, or expel that
 * member. Start copies the selected index, the member's position and the six entries of
 * g.alliance_vc.sub_master_permission into working fields. The toggles and position buttons edit
 * only these copies, and updateView redraws from them and enables Confirm whenever they differ
 * from the stored values. OnConfirm sends the new position and a permission bitmask, while
 * expulsion goes through a confirmation box first. ResponseFromServer picks its branch from
 * request_idx; on success it writes the result back to the shared alliance data, redraws that view
 * and destroys this window.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceMemberManagementVC : NetworkObject {
    public Text textTitle;
    public Text textCompanyName;
    public Text textNickname;
    public Image imageLicense;
    public Text textLicense;
    public Text textCompanyValueText;
    public Text textTotalShipText;
    public Text textPlayTimeText;
    public Text textLanguageText;
    public Text textOnlineText;
    public Text textMemberPositionText;
    public Text textSetPermissionText;

    public Button buttonSetMemberPosition;
    public GameObject frameSetMember;
    public Button[] buttonPosition; // 0 : vice master, 1 : member;
    public Text[] textButtonPosition;
    public Text[] textSetPermission;

    public Toggle[] toggleSetPermission;
    public GameObject frameBlock;

    public Button buttonExpulsion;
    public Button buttonCancel;
    public Button buttonConfirm;

    public Text textButtonExpulsion;
    public Text textButtonCancel;
    public Text textButtonConfirm;

    public Text textCompanyValue;
    public Text textTotalShip;
    public Text textPlayTime;
    public Text textLanguage;
    public Text textOnline;
    public Text textMemberPosition;

    public Sprite[] spriteLicense;

	enum REQUEST			 {EXPULSION_MEMBER = 0, CONFIRM_MEMBER};

    /// <summary>
    /// Holds the kind of the last request sent, and the response is parsed according to it.
    /// </summary>
    REQUEST request_idx;

	int member_idx;
    /// <summary>
    /// Working copy of the member's position, changed by OnSelectedMemberPosition. It is compared
    /// with the stored position to decide whether Confirm is enabled.
    /// </summary>
    int set_new_position;
    /// <summary>
    /// Working copy of the six permission flags; OnSetPermission sets each touched entry to 0 or 1.
    /// The stored array stays unchanged until the server reports success.
    /// </summary>
    int[] set_new_permission;
    // Use this for initialization

    void Start()
    {
        // Must run before updateView, because every working field that updateView reads is set
        // here.
        member_idx = g.alliance_vc.selected_member_list_idx;
        set_new_position = g.alliance_vc.AllianceMembers[member_idx].position;

        // The flags come from one shared array on the alliance view, not from the selected
        // member's record.
        set_new_permission = new int[6];
        for(int i=0; i<6; i++)
            set_new_permission[i] = g.alliance_vc.sub_master_permission[i];

        SetLang();
        updateView();
    }
    void SetLang()
    {
        textTitle.text = g.sub_lang.getString("alliance_member_management");
        textCompanyValueText.text = g.sub_lang.getString("company_value");
        textTotalShipText.text = g.sub_lang.getString("total_ships");
        textPlayTimeText.text = g.sub_lang.getString("play_time");
        textLanguageText.text = g.sub_lang.getString("set_language");
        textOnlineText.text = g.sub_lang.getString("online");
        textMemberPositionText.text = g.sub_lang.getString("member_position");
        textSetPermissionText.text = g.sub_lang.getString("set_permission");
        for (int i = 0; i < 6; i++) 
            textSetPermission[i].text = g.sub_lang.getString(string.Format("permission_{0}", i));

        // Button 0 is labelled with position 2 and button 1 with position 1.
        textButtonPosition[0].text = g.sub_lang.getString(string.Format("member_{0}", 2));
        textButtonPosition[1].text = g.sub_lang.getString(string.Format("member_{0}", 1));

        textButtonExpulsion.text = g.sub_lang.getString("expulsion");
        textButtonCancel.text = g.sub_lang.getString("close");
        textButtonConfirm.text = g.sub_lang.getString("confirm");
    }

    public void updateView()
    {        
        textCompanyName.text = string.Format("{0}  [ {1} : {2} ]", g.alliance_vc.AllianceMembers[member_idx].company_name, g.sub_lang.getString("channel"), g.alliance_vc.AllianceMembers[member_idx].channel);
        textNickname.text = g.alliance_vc.AllianceMembers[member_idx].nickname;

        imageLicense.sprite = spriteLicense[g.alliance_vc.AllianceMembers[member_idx].license];
        if (g.alliance_vc.AllianceMembers[member_idx].license == 1)
        {
            textLicense.text = g.sub_lang.getString ("container_license");
        }
        else if (g.alliance_vc.AllianceMembers[member_idx].license == 2)
        {
            textLicense.text = g.sub_lang.getString ("regular_license");
        }
        else if (g.alliance_vc.AllianceMembers[member_idx].license == 3)
        {
            textLicense.text = g.sub_lang.getString ("tanker_license");
        }
        else if (g.alliance_vc.AllianceMembers[member_idx].license == 4)
        {
            textLicense.text = g.sub_lang.getString ("gas_carrier_license");
        }
        else if (g.alliance_vc.AllianceMembers[member_idx].license == 5)
        {
            textLicense.text = g.sub_lang.getString ("car_carrier_license");
        }
        
        textCompanyValue.text = Currency.currencyLS(g.alliance_vc.AllianceMembers[member_idx].company_value);        
        textTotalShip.text = string.Format("{0} / {1}t", g.alliance_vc.AllianceMembers[member_idx].total_ship, Currency.currency(g.alliance_vc.AllianceMembers[member_idx].total_ship_weight));
        if(g.alliance_vc.AllianceMembers[member_idx].language == 0)
            textLanguage.text = "한국어";
        else if(g.alliance_vc.AllianceMembers[member_idx].language == 1)
            textLanguage.text = "English";
        else if(g.alliance_vc.AllianceMembers[member_idx].language == 2)
            textLanguage.text = "Español";
        else if(g.alliance_vc.AllianceMembers[member_idx].language == 3)
            textLanguage.text = "Deutsch";
        else if(g.alliance_vc.AllianceMembers[member_idx].language == 4)
            textLanguage.text = "簡体";
        else if(g.alliance_vc.AllianceMembers[member_idx].language == 5)
            textLanguage.text = "繁体";
        else if(g.alliance_vc.AllianceMembers[member_idx].language == 6)
            textLanguage.text = "日本語";

        long date = g.alliance_vc.AllianceMembers[member_idx].play_time;

        int year = (int)(date / 1000000);
        int month = (int)((date % 1000000) / 10000);
        int day = (int)((date % 10000) / 100);

        if (g.gl.Language == 0)
            textPlayTime.text = string.Format ("{0}/{1:00}/{2:00}", year, month, day);
        else
            textPlayTime.text = string.Format ("{0:00}/{1:00}/{2}", month, day, year);        
        
        if (g.alliance_vc.AllianceMembers[member_idx].is_online == true)        
            textOnline.text = g.sub_lang.getString("online");        
        else        
            textOnline.text = DateFunc.TimeToMessage(DateFunc.LongToDateTime(g.gl.CurrentServerTime), DateFunc.LongToDateTime(g.alliance_vc.AllianceMembers[member_idx].login_time));       

        // Shows the pending position rather than the stored one, so a choice made in the position
        // menu is visible before Confirm.
        textMemberPosition.text = g.sub_lang.getString (string.Format ("member_{0}", set_new_position));

        // Editing is only possible for a viewer at position 3. A pending position of 3 shows all
        // toggles on and disables position change and expulsion. Position 2 shows the working
        // flags and hides frameBlock. Position 1 shows all toggles off with frameBlock active.
        if (g.alliance_vc.user_position == 3)
        {
            if (set_new_position == 3)
            {
                frameBlock.SetActive(true);
                for (int i = 0; i < 6; i++)
                    toggleSetPermission[i].isOn = true;

                SetGui.SetButtonDisable(buttonSetMemberPosition);
                SetGui.SetButtonDisable(buttonExpulsion);

            }
            else if (set_new_position == 2) // Vice Master
            {
                frameBlock.SetActive(false);

                for (int i = 0; i < 6; i++)
                    toggleSetPermission[i].isOn = set_new_permission[i] > 0 ? true : false;

                SetGui.SetButtonEnable(buttonSetMemberPosition);
            }
            else if (set_new_position == 1) // Member
            {
                frameBlock.SetActive(true);

                for (int i = 0; i < 6; i++)
                    toggleSetPermission[i].isOn = false;

                SetGui.SetButtonEnable(buttonSetMemberPosition);
            }

            // Confirm is enabled when the position or any of the six flags differs from the stored
            // values. For example, flipping one toggle and then flipping it back disables Confirm
            // again.
            bool is_changed = false;
            for (int i = 0; i < 6; i++)
                if (set_new_permission[i] != g.alliance_vc.sub_master_permission[i])
                {
                    is_changed = true;
                    break;
                }

            if (g.alliance_vc.AllianceMembers[member_idx].position != set_new_position || is_changed == true)
                SetGui.SetButtonEnable(buttonConfirm);
            else
                SetGui.SetButtonDisable(buttonConfirm);

        }
        else if (g.alliance_vc.user_position == 2)
        {
            // A viewer at position 2 can never change position or permissions. Expulsion is
            // enabled only for a position-1 member, and only when sub_master_permission[3] is
            // above zero.
            SetGui.SetButtonDisable(buttonSetMemberPosition);
            SetGui.SetButtonDisable(buttonConfirm);

            if (g.alliance_vc.AllianceMembers[member_idx].position == 3)
            {
                frameBlock.SetActive(true);
                for (int i = 0; i < 6; i++)
                    toggleSetPermission[i].isOn = true;

                SetGui.SetButtonDisable(buttonExpulsion);
            }
            else if (g.alliance_vc.AllianceMembers[member_idx].position == 2)
            {
                frameBlock.SetActive(true);
                for (int i = 0; i < 6; i++)
                    toggleSetPermission[i].isOn = set_new_permission[i] > 0 ? true : false;

                SetGui.SetButtonDisable(buttonExpulsion);
            }
            else if (g.alliance_vc.AllianceMembers[member_idx].position == 1)
            {
                frameBlock.SetActive(true);
                for (int i = 0; i < 6; i++)
                    toggleSetPermission[i].isOn = false;

                if (g.alliance_vc.sub_master_permission[3] > 0 )
                    SetGui.SetButtonEnable(buttonExpulsion);
                else
                    SetGui.SetButtonDisable(buttonExpulsion);
            }       
        }
    }

	#region Button_Event
    public void OnSetPermission(int toggle_idx)
    {
        // Flips the working flag for toggle_idx (0 to 5), then repeats the comparison from
        // updateView to enable or disable Confirm.
        if (set_new_permission[toggle_idx] > 0)
            set_new_permission[toggle_idx] = 0;
        else
            set_new_permission[toggle_idx] = 1;

        bool is_changed = false;
        for (int i = 0; i < 6; i++)
            if (set_new_permission[i] != g.alliance_vc.sub_master_permission[i])
            {
                is_changed = true;
                break;
            }

        if (g.alliance_vc.AllianceMembers[member_idx].position != set_new_position || is_changed == true)
            SetGui.SetButtonEnable(buttonConfirm);
        else
            SetGui.SetButtonDisable(buttonConfirm);

    }

    public void OnSetMemberPosition()
    {
        // Opens the position menu when it is closed and closes it when it is open.
        frameSetMember.SetActive(!frameSetMember.activeSelf);           
    }

    public void OnSelectedMemberPosition(int btn_idx)
    {
        // The button's argument is stored as the position itself, so the buttons must pass 2 or 1
        // to match their labels, not their array index.
        set_new_position = btn_idx;
        frameSetMember.SetActive(false);
        updateView();
    }

    public void OnExplusion()
    {
        // Only asks for confirmation; CloseMessage_Ok sends the expulsion request when box 224 is
        // confirmed.
        ShowMessageBox(3, 224, null, false);
    }

    public void OnConfirm()
    {
        // Builds the bitmask from the toggle states, setting bit i for toggle i. For example,
        // toggles 0 and 2 on give 1 + 4 = 5. With a pending position of 1 all toggles are off, so
        // the mask is 0 even though set_new_permission keeps its values.
        int permission = 0;
        for (int i = 0; i < 6; i++)
        {
            if (toggleSetPermission[i].isOn == true)
                permission += (1 << i);
        }

        request_idx = REQUEST.CONFIRM_MEMBER;
        // Seven fields separated by a backtick and a space: request id, target user_idx, new
        // position, permission mask, then the session fields.
        string str = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}",
                                          Global.GetRequestID(),
                                  g.alliance_vc.AllianceMembers[member_idx].user_idx,
                                  set_new_position,
                                  permission,
                                  g.gl.CurrentTime,
                                  g.gl.UserID,
                                  g.gl.Passwd);

        RequestToServer("alliance/set_alliance_option.php", str, true, -1);              
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
	#endregion

    protected override void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);

        if (message_index == 224)            
        {
            request_idx = REQUEST.EXPULSION_MEMBER;
            string str = string.Format("{0}` {1}` {2}` {3}` {4}",
                                              Global.GetRequestID(),
                                      g.alliance_vc.AllianceMembers[member_idx].user_idx,
                                      g.gl.CurrentTime,
                                      g.gl.UserID,
                                      g.gl.Passwd);

            RequestToServer("alliance/ban_alliance_member.php", str, true, -1);
        }        
    }

    protected override void ResponseFromServer (string content)
    {
		if (request_idx == REQUEST.EXPULSION_MEMBER)
		{
			string[] protocol = System.Text.RegularExpressions.Regex.Split (content, "` ");

			if (protocol [protocol.Length - 1].Equals ("ban_alliance_member_ok")) 
            {
                // Removes the member from the shared list using the index captured in Start, which
                // shifts every later entry down.
                g.alliance_vc.AllianceMembers.RemoveAt(member_idx);
                g.alliance_vc.updateView();

				Destroy (gameObject);
			} 
			else {
				ShowNetworkErrorMessage (content);
			}            
		}
        else if(request_idx == REQUEST.CONFIRM_MEMBER)
        {
            string[] protocol = System.Text.RegularExpressions.Regex.Split(content, "` ");

            if (protocol[protocol.Length - 1].Equals("set_alliance_option_ok"))
            {
                int permission = 0;
                for (int i = 0; i < 6; i++)
                {
                    if (toggleSetPermission[i].isOn == true)
                        permission += (1 << i);
                }

                // When the position changes to 2, the first member already at position 2 is set to
                // 1. The selected member is not yet at 2, so the loop never matches it.
                if (g.alliance_vc.AllianceMembers[member_idx].position != set_new_position)
                {
                    if (set_new_position == 2)
                    {
                        for (int i = 0; i < g.alliance_vc.AllianceMembers.Count; i++)
                        {
                            if (g.alliance_vc.AllianceMembers[i].position == 2)
                            {
                                g.alliance_vc.AllianceMembers[i].position = 1;
                                break;
                            }
                        }
                    }
                    g.alliance_vc.AllianceMembers[member_idx].position = set_new_position;
                }
                // The working flags are copied into the shared array only after the server reports
                // success, so a failed request leaves the stored permissions unchanged.
                for (int i = 0; i < 6; i++ )
                    g.alliance_vc.sub_master_permission[i] = set_new_permission[i];
                
                // Redraws the alliance view from the updated shared data before this window is
                // destroyed.
                g.alliance_vc.updateView();
                Destroy(gameObject);
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }
}
