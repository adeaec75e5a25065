/*
 * Shows the entry of g.alliance_vc.AllianceMembers at selected_member_list_idx and lets the viewer
 * accept or reject it. updateView copies that index into member_idx and fills the labels and
 * buttons from the record. Accept and Reject only open a confirmation box; CloseMessage_Ok sends
 * the matching request after the user confirms. The response arrives without a request index, so
 * ResponseFromServer branches on the request_idx field. On success the shared member list is
 * edited in place, the alliance view is redrawn and this window is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;


public class AllianceMemberDetailVC : NetworkObject
{
    public Text textTitle;
    public Text textCompanyName;
    public Text textNickname;
    public Image imageLicense;
    public Text textLicense;
    public Text textCompanyValueText;
    public Text textTotalShipText;
    public Text textLanguageText;
    public Text textPlayTimeText;
    public Text textOnlineText;
    public Text textMemberPositionText;

    public Button buttonReject;
    public Button buttonAccept;
    public Button buttonClose;

    public Text textButtonReject;
    public Text textButtonAccept;
    public Text textButtonClose;

    public Text textCompanyValue;
    public Text textTotalShip;
    public Text textLanguage;
    public Text textPlayTime;
    public Text textOnline;
    public Text textMemberPosition;

    public Sprite[] spriteLicense;

    /// <summary>
    /// Used only locally to tag the pending request; RequestToServer is called with -1 instead.
    /// </summary>
    enum REQUEST
    {
        REJECT_MEMBER = 0,
        ACCEPT_MEMBER,
    }

    /// <summary>
    /// Set just before each request and read by ResponseFromServer to pick the parsing branch.
    /// Because one field holds the kind, a second request sent before the first reply would
    /// overwrite it.
    /// </summary>
    REQUEST request_idx;

    /// <summary>
    /// Captured in updateView and reused by the requests and the response, so they act on whatever
    /// entry sits at that index at that time.
    /// </summary>
    int member_idx;

    // Use this for initialization
    void Start()
    {
        SetLang();
        updateView();
    }

    void SetLang()
    {
        textTitle.text = g.sub_lang.getString("alliance_member_detail");
        textCompanyValueText.text = g.sub_lang.getString("company_value");
        textTotalShipText.text = g.sub_lang.getString("total_ships");
        textLanguageText.text = g.sub_lang.getString("set_language");
        textPlayTimeText.text = g.sub_lang.getString("play_time");
        textOnlineText.text = g.sub_lang.getString("online");
        textMemberPositionText.text = g.sub_lang.getString("member_position");

        textButtonReject.text = g.sub_lang.getString("reject");
        textButtonAccept.text = g.sub_lang.getString("accept");
        textButtonClose.text = g.sub_lang.getString("close");
    }

    public void updateView()
    {
        member_idx = g.alliance_vc.selected_member_list_idx;

        textCompanyName.text = string.Format("{0} [{1} : {2}]", g.alliance_vc.AllianceMembers[member_idx].company_name, g.sub_lang.getString("channel"), g.alliance_vc.AllianceMembers[member_idx].channel);
        textNickname.text = g.alliance_vc.AllianceMembers[member_idx].nickname;

        // The license value indexes spriteLicense directly, so the array needs an entry for every
        // value. Only values 1 to 5 also set a text label; any other value leaves textLicense as
        // it was.
        imageLicense.sprite = spriteLicense[g.alliance_vc.AllianceMembers[member_idx].license];

        if (g.alliance_vc.AllianceMembers[member_idx].license == 1)
        {
            textLicense.text = g.sub_lang.getString("container_license");
        }
        else if (g.alliance_vc.AllianceMembers[member_idx].license == 2)
        {
            textLicense.text = g.sub_lang.getString("regular_license");
        }
        else if (g.alliance_vc.AllianceMembers[member_idx].license == 3)
        {
            textLicense.text = g.sub_lang.getString("tanker_license");
        }
        else if (g.alliance_vc.AllianceMembers[member_idx].license == 4)
        {
            textLicense.text = g.sub_lang.getString("gas_carrier_license");
        }
        else if (g.alliance_vc.AllianceMembers[member_idx].license == 5)
        {
            textLicense.text = g.sub_lang.getString("car_carrier_license");
        }

        textCompanyValue.text = Currency.currencyLS(g.alliance_vc.AllianceMembers[member_idx].company_value);
        textTotalShip.text = string.Format("{0} / {1}t", g.alliance_vc.AllianceMembers[member_idx].total_ship, Currency.currency(g.alliance_vc.AllianceMembers[member_idx].total_ship_weight));
        // Language indexes 0 to 6 map to each language's own name, in the same order as stringLang
        // in AllianceListVC. Other values leave the text unchanged.
        if (g.alliance_vc.AllianceMembers[member_idx].language == 0)
            textLanguage.text = "한국어";
        else if (g.alliance_vc.AllianceMembers[member_idx].language == 1)
            textLanguage.text = "English";
        else if (g.alliance_vc.AllianceMembers[member_idx].language == 2)
            textLanguage.text = "Español";
        else if (g.alliance_vc.AllianceMembers[member_idx].language == 3)
            textLanguage.text = "Deutsch";
        else if (g.alliance_vc.AllianceMembers[member_idx].language == 4)
            textLanguage.text = "簡体";
        else if (g.alliance_vc.AllianceMembers[member_idx].language == 5)
            textLanguage.text = "繁体";
        else if (g.alliance_vc.AllianceMembers[member_idx].language == 6)
            textLanguage.text = "日本語";

        // play_time is read as decimal digits: the last two are dropped, the next two give the
        // day, the two before those give the month, and the rest give the year. For example,
        // 1234567890 gives year 1234, month 56 and day 78.
        long date = g.alliance_vc.AllianceMembers[member_idx].play_time;

        int year = (int)(date / 1000000);
        int month = (int)((date % 1000000) / 10000);
        int day = (int)((date % 10000) / 100);

        // Language 0 shows year/month/day, and every other language shows month/day/year, with
        // month and day padded to two digits.
        if (g.gl.Language == 0)
            textPlayTime.text = string.Format("{0}/{1:00}/{2:00}", year, month, day);
        else
            textPlayTime.text = string.Format("{0:00}/{1:00}/{2}", month, day, year);

        // An offline member shows a relative time computed from the server clock and that member's
        // last login time.
        if (g.alliance_vc.AllianceMembers[member_idx].is_online == true)
            textOnline.text = g.sub_lang.getString("online");
        else
            textOnline.text = DateFunc.TimeToMessage(DateFunc.LongToDateTime(g.gl.CurrentServerTime), DateFunc.LongToDateTime(g.alliance_vc.AllianceMembers[member_idx].login_time));

        // The position number selects the string key directly; for example, position 2 reads
        // member_2.
        textMemberPosition.text = g.sub_lang.getString(string.Format("member_{0}", g.alliance_vc.AllianceMembers[member_idx].position));

        // Positions 1, 2 and 3 always get only Close. Any other position gets Accept and Reject
        // when the viewer's own position is 3, or when it is 2 and sub_master_permission[0] is
        // above zero; otherwise it gets only Close.
        if (g.alliance_vc.AllianceMembers[member_idx].position == 3)
        {
            buttonReject.gameObject.SetActive(false);
            buttonAccept.gameObject.SetActive(false);
            buttonClose.gameObject.SetActive(true);
        }
        else if (g.alliance_vc.AllianceMembers[member_idx].position == 2)
        {
            buttonReject.gameObject.SetActive(false);
            buttonAccept.gameObject.SetActive(false);
            buttonClose.gameObject.SetActive(true);
        }		
		else if (g.alliance_vc.AllianceMembers[member_idx].position == 1) {
			buttonReject.gameObject.SetActive (false);
			buttonAccept.gameObject.SetActive (false);
			buttonClose.gameObject.SetActive (true);
		}	
        else if (g.alliance_vc.user_position == 3)
        {
            buttonReject.gameObject.SetActive(true);
            buttonAccept.gameObject.SetActive(true);
            buttonClose.gameObject.SetActive(false);			
        }
        else if (g.alliance_vc.user_position == 2)
        {
            if (g.alliance_vc.sub_master_permission[0] > 0)
            {
                buttonReject.gameObject.SetActive(true);
                buttonAccept.gameObject.SetActive(true);
                buttonClose.gameObject.SetActive(false);
            }
            else
            {
                buttonReject.gameObject.SetActive(false);
                buttonAccept.gameObject.SetActive(false);
                buttonClose.gameObject.SetActive(true);
            }           
        }
        else
        {
            buttonReject.gameObject.SetActive(false);
            buttonAccept.gameObject.SetActive(false);
            buttonClose.gameObject.SetActive(true);
        }
    }

    public void OnReject()
    {
        // Only opens a confirmation box; the request is sent from CloseMessage_Ok when the box
        // with this index is confirmed.
        ShowMessageBox(3, 223, null, false);
    }

    public void OnAccept()
    {
        ShowMessageBox(3, 222, null, false);
    }
    public void OnClose()
    {
        Destroy(gameObject);
    }

    protected override void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);

        // Both requests send a request id, the member's user_idx and the session fields, separated
        // by a backtick and a space.
        if (message_index == 223)
        {
            request_idx = REQUEST.REJECT_MEMBER;
            string str = string.Format("{0}` {1}` {2}` {3}` {4}",
                                              Global.GetRequestID(),
                                      g.alliance_vc.AllianceMembers[member_idx].user_idx,
                                      g.gl.CurrentTime,
                                      g.gl.UserID,
                                      g.gl.Passwd);

            RequestToServer("alliance/deny_new_member.php", str, true, -1);
        }
        else if (message_index == 222)
        {
            request_idx = REQUEST.ACCEPT_MEMBER;
            string str = string.Format("{0}` {1}` {2}` {3}` {4}",
                                              Global.GetRequestID(),
                                      g.alliance_vc.AllianceMembers[member_idx].user_idx,
                                      g.gl.CurrentTime,
                                      g.gl.UserID,
                                      g.gl.Passwd);

            RequestToServer("alliance/approve_new_member.php", str, true, -1);
        }

    }

    protected override void ResponseFromServer (string content)
    {                        
		if(request_idx == REQUEST.REJECT_MEMBER)
		{			
			string[] protocol = System.Text.RegularExpressions.Regex.Split (content, "` ");

			if (protocol [protocol.Length - 1].Equals ("deny_new_member_ok"))
			{					
				// Removes the entry at member_idx from the shared list, which shifts every later
				// entry down by one.
				g.alliance_vc.AllianceMembers.RemoveAt (member_idx);
				g.alliance_vc.updateView ();
				Destroy (gameObject);
			} 
			else {
				ShowNetworkErrorMessage (content);
			}			
		}
		else if(request_idx == REQUEST.ACCEPT_MEMBER)
		{
			string[] protocol = System.Text.RegularExpressions.Regex.Split (content, "` ");

			if (protocol [protocol.Length - 1].Equals ("approve_new_member_ok")) {
				// Approval sets position 1 locally, so a later detail view of this member shows
				// only Close.
				g.alliance_vc.AllianceMembers [member_idx].position = 1;									

				g.alliance_vc.updateView ();
				Destroy (gameObject);
			} else {
				ShowNetworkErrorMessage (content);
			}					
		}
    }
}
