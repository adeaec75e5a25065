/*
 * Shows the alliance list screen. On start it fills the localized labels, initializes the scroll
 * view, draws the counters and asks the server for the list. The server reply is parsed into
 * alliance records kept in Alliance, copied into SearchAlliance and passed to the scroll view
 * through GetOrder, and then updateView refreshes the totals. Search rebuilds SearchAlliance from
 * Alliance by name, so Alliance must hold the last full reply. The create button either opens a
 * creation window or, for a user whose alliance id is nonzero, hides this screen and opens the
 * alliance view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AllianceListVC : NetworkObject {
	public Text textTitle;
	public Text textInfo;
	public Text textTotalAllianceText;
	public Text textOpenAllianceText;
	public Text textTotalAlliance;
	public Text textOpenAlliance;
	public Button buttonCreateAlliance; 
	public Text textbuttonCreateAlliance;
	public Text textSearchAllianceText;
	public Text textSearchAlliance;
	public Text textAllianceListText;
	public Text textAllianceText;
	public Text textMasterText;
	public Text textMemberText;
	public Text textLoginMemberText;
	public Text textLanguageText;
    
	/// <summary>
	/// Set from the first token of the list reply and zero until that reply arrives.
	/// </summary>
	private int alliance_num;
	/// <summary>
	/// Recounted on every successful reply as the number of alliances with fewer than 7 members.
	/// </summary>
	private int open_alliance_num;

	/// <summary>
	/// Holds the full list from the last successful reply; SearchAlliance is the filtered subset
	/// that the scroll view shows.
	/// </summary>
	public List<alliance_list> Alliance = new List<alliance_list>();
	public List<alliance_list> SearchAlliance = new List<alliance_list>();

	public ScrollViewController scrollView;

	[HideInInspector]
	public string[] stringLang = new string[7];

	// Use this for initialization
	void Start () {
		g.alliance_list_vc = this;
        setLang();
		// This runs before requestAllianceList, so the item count passed here is still 0; the
		// reply later supplies the order through SetItemOrder.
		scrollView.Init (this, 14, alliance_num, GetOrder ());

		updateView ();
		requestAllianceList ();
	}
    void setLang()
    {
        textTitle.text = g.sub_lang.getString("alliance");
        textInfo.text = g.sub_lang.getString("alliance_information");
        textTotalAllianceText.text = g.sub_lang.getString("total_alliance");
        textOpenAllianceText.text = g.sub_lang.getString("open_alliance");
        textSearchAllianceText.text = g.sub_lang.getString("enter_alliance_name");
        textAllianceListText.text = g.sub_lang.getString("alliance_list");
        textAllianceText.text = g.sub_lang.getString("alliance");
        textMasterText.text = g.sub_lang.getString("master");
        textMemberText.text = g.sub_lang.getString("member");
        textLoginMemberText.text = g.sub_lang.getString("login_member");
        textLanguageText.text = g.sub_lang.getString("set_language");

        stringLang[0] = "한국어";
        stringLang[1] = "English";
        stringLang[2] = "Español";
        stringLang[3] = "Deutsch";
        stringLang[4] = "簡体";
        stringLang[5] = "繁体";
        stringLang[6] = "日本語";
    }
	public void updateView()
	{	
		textTotalAlliance.text = Currency.currency (alliance_num); 
		textOpenAlliance.text = Currency.currency (open_alliance_num);

		// A positive id, a negative id and zero each choose a different label, while
		// OnCreateAlliance treats every nonzero id the same way.
		if (g.gl.User.alliance_id > 0) {
			textbuttonCreateAlliance.text = g.sub_lang.getString ("user_allinace");
		} else if (g.gl.User.alliance_id < 0) {
			textbuttonCreateAlliance.text = g.sub_lang.getString ("waiting_allinace");
		} else {
			textbuttonCreateAlliance.text = g.sub_lang.getString ("create_alliance");
		}
	}
		
	public void requestAllianceList()
	{        
		// Fields are joined with a backtick and a space, the same separator that
		// ResponseFromServer splits on.
		string str = string.Format ("{0}` {1}` {2}", g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
		RequestToServer ("alliance/get_alliance_list.php", str, true, (int)REQUEST.GET_ALLIANCE_LIST);
	}

	enum REQUEST			 {GET_ALLIANCE_LIST = 0};

	//---------------------------------------------------------------------------------------------
	int[] GetOrder()
	{
		int[] order = new int[SearchAlliance.Count];

		// Sorts SearchAlliance in place by ascending member count, so the identity order built
		// below maps scroll position i to the i-th entry of the sorted list.
		SearchAlliance.Sort(
			(x, y)	=>
			{
				if(x.member < y.member)
					return -1;
				else if(x.member > y.member)
					return 1;
				else
					return 0;
			}		
		);

		/// 삽입 부분
		for(int i = 0; i < order.Length; i++)
			order[i] = i;

        return order;
	}
//---------------------------------------------------------------------------------------------
	#region Button_Event

	public void OnSearchAlliance()
	{
		string keyWord = textSearchAlliance.text;
        SearchAlliance.Clear();
		// An empty keyword copies every alliance; otherwise an entry is kept when its name
		// contains the keyword, a case-sensitive substring test.
		if (keyWord == null || keyWord.CompareTo (string.Empty) == 0) {
			for (int i = 0; i < Alliance.Count; i++) {
				SearchAlliance.Add (Alliance [i]);
			}

		} else {			
			for (int i = 0; i < Alliance.Count; i++) 
            {
				if (Alliance [i].name.Contains (keyWord))
					SearchAlliance.Add (Alliance [i]);				
			}
		}

		scrollView.SetItemOrder (GetOrder ());
	}

	public void OnCreateAlliance()
	{		
		if (g.gl.User.alliance_id == 0) 
		{
			// Both thresholds must be met; otherwise the message box receives the required
			// experience as its text argument.
			if(g.gl.User.experience >= g.gl.StartAllianceExperience && g.gl.User.trust >= g.gl.StartAllianceTrust)
			{
				g.gl.PlayEffect (SFX.OPEN_WINDOW);
                Instantiate(Resources.Load<GameObject>("Subview/Alliance/CreateAllianceVC"));
			}
			else
				ShowMessageBox (1, 221, g.gl.StartAllianceExperience.ToString(), false);
		} 
		else 
		{	
			// Any nonzero id, including a negative one, opens AllianceVC with the id made positive
			// by Mathf.Abs.
			gameObject.SetActive (false);
			g.gl.SelectedAllianceIdx = Mathf.Abs (g.gl.User.alliance_id);
			GameObject sub_vc_object = (GameObject)Instantiate (Resources.Load ("Subview/Alliance/AllianceVC"));
			g.game_mgr.AddSubviewId (sub_vc_object.GetInstanceID ());
		}
	}

	public void OnClose()
	{
		// Clears the reference assigned in Start before the object is destroyed.
		g.alliance_list_vc = null;	
		g.game_mgr.OnSubviewClose (gameObject.GetInstanceID(), true);	
		Destroy (gameObject);
	}

	public void OnHelp()
	{
		g.gl.HelpIdx = 8;
		g.game_mgr.LoadHelpVC (-1);
	}
	#endregion

	public class alliance_list {
		public int idx;
		public string name;
		public int master_id;
		public string master;
		public int member;
		public int language;
		public int level;
		public int login_member;

		public alliance_list () {
		}
	}
		
	protected override void ResponseFromServer (string content, int request_idx)
	{			
		if (request_idx == (int)REQUEST.GET_ALLIANCE_LIST) {			
			int index = 0;				
			// The reply holds a count, then 8 fields per alliance, with the status word as the
			// last token. For example, a count of 2 gives 1 + 16 data tokens plus the status
			// token.
			string[] protocol = System.Text.RegularExpressions.Regex.Split(content, "` ");		
				
			// Only the last token is checked, and a failed reply leaves Alliance and both counters
			// untouched.
			if (protocol [protocol.Length - 1].Equals ("get_alliance_list_ok")) {
				Alliance.Clear ();
				open_alliance_num = 0;
				alliance_num = int.Parse (protocol [index++]);

				for (int i = 0; i < alliance_num; i++) {
					alliance_list alliance = new alliance_list ();
			
					alliance.idx = int.Parse (protocol [index++]);
					alliance.name = protocol [index++];
					alliance.master_id = int.Parse (protocol [index++]);
					alliance.master = protocol [index++];
					alliance.member = int.Parse (protocol [index++]);
					alliance.language = int.Parse (protocol [index++]);
					alliance.level = int.Parse (protocol [index++]);
					alliance.login_member = int.Parse (protocol [index++]);					

					if (alliance.member < 7) {	open_alliance_num++; }

					Alliance.Add (alliance);
				}
				// Any earlier search filter is dropped, so the new list is shown in full.
				SearchAlliance.Clear ();
				for (int i = 0; i < Alliance.Count; i++) {
					SearchAlliance.Add (Alliance [i]);
				}

				scrollView.SetItemOrder (GetOrder ());
				updateView ();
			} else {
				ShowNetworkErrorMessage (content);
			}		
		} 

	}
}
