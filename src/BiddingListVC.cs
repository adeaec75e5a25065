/*
 * Shows a list of long-term contract bids in one of two modes chosen by g.gl.BiddingListByPort:
 * the contracts offered at a port, or the user's own bids. In user mode the bids in
 * g.gl.ContractBid are first copied into the shared g.gl.PortLongContract table, one row per kind
 * plus a combined row 4. The visible rows are then ranked by GetOrder and handed to scrollView.
 * Changing the tab, sort key or sort direction recomputes that ranking, and GetOrder also saves
 * the sort settings. Deleting a bid tells the server, hides the bid locally and rebuilds the table
 * without waiting for the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class BiddingListVC: NetworkObject {
	public GameObject objSortByExpanded;

	public Text textTitle;
	public Button[] buttonShipType;
	public Sprite[] spriteButtonShipType;
	public Text textbuttonInfo;
	public Image[] imageContractNum;
	public Text[] textContractNum;

	public Text textSortBy;
	public Button[] buttonSortBy;
	public Sprite[] spriteSortBy;
	public RectTransform rectTrSortOrder;
	
	public ScrollViewController scrollView;
	public RectTransform rectFrame;
	public GameObject buttonClose;

	/// <summary>
	/// Holds 0 or 1; 1 reverses the ranks in GetOrder and turns the arrow 180 degrees.
	/// </summary>
	int sort_order;
	/// <summary>
	/// Index 0–5 into string_sort_by and buttonSortBy, and the case chosen in GetOrder.
	/// </summary>
	int sort_by;
	bool show_sort_by;
	string[] string_sort_by;
	
	private enum REQUEST {
		DELETE_BID,
	};
	REQUEST request_idx;
	
	// Use this for initialization
	void Start () {
		InitView ();
		updateView ();
		// With no port view open in port mode, the frame moves 130 units left and the close button
		// is hidden; otherwise the open sound plays.
		if ((g.port_vc == null) && g.gl.BiddingListByPort) {
			rectFrame.localPosition = new Vector2 (rectFrame.localPosition.x - 130, rectFrame.localPosition.y);
			buttonClose.SetActive (false);
		}else {
			g.gl.PlayEffect(SFX.OPEN_WINDOW);
		}

		// Each mode restores its own saved tab, and updateBiddingListScroll then reorders the
		// scroll view that InitView built for the tab selected before this step.
		if (g.gl.BiddingListByPort) {
			g.gl.SelectedLongContractShipType = g.gl.SaveContractBidShipType;
		} else {
			g.gl.SelectedLongContractShipType = g.gl.SaveUserContractBidShipType;
		}
		updateBiddingListScroll (g.gl.SelectedLongContractShipType);
	}
	
	void InitView() {
		g.bidding_list_vc = this;
		
		// The label order must match the sort_by cases in GetOrder and the order of the
		// buttonSortBy entries.
		string_sort_by = new string[6];
		string_sort_by [0] = g.sub_lang.getString ("arrival_city");
		string_sort_by [1] = g.sub_lang.getString ("departure_city");
		string_sort_by [2] = g.sub_lang.getString ("weight");
		string_sort_by [3] = g.sub_lang.getString ("shipping_fee");
		string_sort_by [4] = g.sub_lang.getString ("contract_time");
		string_sort_by [5] = g.sub_lang.getString ("bidding_end_time");
		for (int i=0; i<6; ++i) {
			buttonSortBy [i].GetComponentInChildren<Text> ().text = string_sort_by [i];
		}

		if (g.gl.BiddingListByPort) {
			sort_by = g.gl.SaveContractBidSortType;
			sort_order = g.gl.SaveContractBidSortReverse;
			scrollView.Init (this, 14, g.gl.PortLongContractNum[g.gl.SelectedLongContractShipType],
			                 GetOrder ());
		} else {
			sort_by = g.gl.SaveUserContractBidSortType;
			sort_order = g.gl.SaveUserContractBidSortReverse;
			// In user mode the table must be rebuilt before scrollView.Init, because Init reads
			// PortLongContractNum for the item count.
			updateUserBiddingContractData ();
			scrollView.Init (this, 14, g.gl.PortLongContractNum[g.gl.SelectedLongContractShipType],
			                 GetOrder ());
		}
	}

	/// <summary>
	/// Per kind, the number of the user's bids whose win is 0; index 4 counts all kinds together.
	/// The tab badges in user mode show these counts.
	/// </summary>
	int[] currentBiddingNum = new int[5];
	/// <summary>
	/// Rebuilds the g.gl.PortLongContract rows and counts from the user's bids. Each live bid is
	/// copied twice: once into the row for its kind and once into row 4.
	/// </summary>
	public void updateUserBiddingContractData() {
		for (int i=0; i<5; ++i) {
			g.gl.PortLongContractNum [i] = 0;
			currentBiddingNum [i] = 0;
		}
		for (int i=0; i<g.gl.ContractBidNum; ++i) {
			// Bids with a negative idx are skipped; DeleteContractUnit sets idx to -1 to remove a
			// bid locally.
			if (g.gl.ContractBid [i].idx < 0) {
				continue;
			}

			// Example: item 45 gives 45/30-1 = 0; item 75 gives 2-1+1 = 2; item 95 gives 3-1+1 =
			// 3.
			int kind = g.gl.ContractBid [i].item / 30 - 1;
			if (g.gl.ContractBid [i].item >= 70) {
				kind += 1;
			}

			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].idx = g.gl.ContractBid [i].idx;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].port_from = g.gl.ContractBid [i].port_from;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].port_to = g.gl.ContractBid [i].port_to;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].item = g.gl.ContractBid [i].item;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].period = g.gl.ContractBid [i].period;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].weight_year = g.gl.ContractBid [i].weight_year;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].max_bid_price = g.gl.ContractBid [i].max_bid_price;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].bid_end_time = g.gl.ContractBid [i].bid_end_time;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].bid_end_play_time = g.gl.ContractBid [i].bid_end_play_time;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].win_company_num = g.gl.ContractBid [i].win_company_num;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].earn_experience = g.gl.ContractBid [i].earn_experience;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].bid_count = g.gl.ContractBid [i].bid_count;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].bid_price = g.gl.ContractBid [i].bid_price;
			g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].win = g.gl.ContractBid [i].win;
			if (g.gl.PortLongContract [kind, g.gl.PortLongContractNum [kind]].win == 0) {
				currentBiddingNum[kind]++;
			}
			g.gl.PortLongContractNum [kind]++;

			
			// Row 4 collects every bid so the fifth tab, shown only in user mode, lists all of
			// them.
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].idx = g.gl.ContractBid [i].idx;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].port_from = g.gl.ContractBid [i].port_from;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].port_to = g.gl.ContractBid [i].port_to;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].item = g.gl.ContractBid [i].item;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].period = g.gl.ContractBid [i].period;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].weight_year = g.gl.ContractBid [i].weight_year;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].max_bid_price = g.gl.ContractBid [i].max_bid_price;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].bid_end_time = g.gl.ContractBid [i].bid_end_time;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].bid_end_play_time = g.gl.ContractBid [i].bid_end_play_time;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].win_company_num = g.gl.ContractBid [i].win_company_num;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].earn_experience = g.gl.ContractBid [i].earn_experience;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].bid_count = g.gl.ContractBid [i].bid_count;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].bid_price = g.gl.ContractBid [i].bid_price;
			g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].win = g.gl.ContractBid [i].win;
			if (g.gl.PortLongContract [4, g.gl.PortLongContractNum [4]].win == 0) {
				currentBiddingNum [4]++;
			}
			g.gl.PortLongContractNum [4]++;
		}
	}
	
	public void updateView() {
		if (g.gl.BiddingListByPort) {
			textTitle.text = string.Format ("{0}", g.sub_lang.getString ("bidding_list"));
		} else {
			textTitle.text = string.Format ("{0}", g.sub_lang.getString ("user_bidding_list"));
		}

		textbuttonInfo.text = g.sub_lang.getString ("bidding_notice");

		objSortByExpanded.SetActive (show_sort_by);
		// Rotates the sort-direction arrow: no rotation for 0, a 180-degree flip for 1.
		if (sort_order == 0) {
			rectTrSortOrder.localRotation = Quaternion.identity;
		} else {
			rectTrSortOrder.localRotation = Quaternion.Euler (0, 0, 180);
		}
		textSortBy.text = string_sort_by [sort_by];
		
		for (int i=0; i<6; ++i) {
			if (i == sort_by) {
				buttonSortBy [i].image.sprite = spriteSortBy [1];
			} else {
				buttonSortBy [i].image.sprite = spriteSortBy [0];
			}
		}
	}

	/// <summary>
	/// Called by a tab button. It stores the tab in the saved field for the current mode, which
	/// updateBiddingListScroll then reads back.
	/// </summary>
	public void SelectedShipType(int ship_type) {
		g.gl.PlayEffect(SFX.TAB);
		g.gl.SelectedLongContractShipType = ship_type;
		if (g.gl.BiddingListByPort) {
			g.gl.SaveContractBidShipType = ship_type;
			// In port mode the branch list is refreshed too.
			if (g.branch_list != null) {
				g.branch_list.UpdateScrollView ();
			}
		} else {
			g.gl.SaveUserContractBidShipType = ship_type;
		}
		updateBiddingListScroll (ship_type);
	}

	/// <summary>
	/// The selected type is reloaded from the mode's saved value; ship_type only picks which tab
	/// gets the highlighted sprite.
	/// </summary>
	public void updateBiddingListScroll(int ship_type) {
		if (g.gl.BiddingListByPort) {
			g.gl.SelectedLongContractShipType = g.gl.SaveContractBidShipType;
			buttonShipType [4].gameObject.SetActive (false);
			for (int i=0; i<4; ++i) {
				// Port mode shows four tabs at x = -420, -280, -140 and 0, with badges showing the
				// total contracts per kind.
				buttonShipType [i].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-420 + i * 140, -52);
				if (g.gl.PortLongContractNum [i] > 0) {
					imageContractNum [i].gameObject.SetActive (true);
					textContractNum [i].text = g.gl.PortLongContractNum [i].ToString ();
					buttonShipType [i].image.color = Color.white;
				} else {
					imageContractNum [i].gameObject.SetActive (false);
					buttonShipType [i].image.color = Color.gray;
				}
			}
		} else {
			g.gl.SelectedLongContractShipType = g.gl.SaveUserContractBidShipType;
			buttonShipType [4].gameObject.SetActive (true);
			// User mode shows the fifth tab as well and shifts the others to x = -280 … 140.
			// Badges count only bids whose win is 0, so a tab with finished bids alone is greyed
			// out.
			if (currentBiddingNum [4] > 0) {
				imageContractNum [4].gameObject.SetActive (true);
				textContractNum [4].text = currentBiddingNum [4].ToString ();
				buttonShipType [4].image.color = Color.white;
			} else {
				imageContractNum [4].gameObject.SetActive (false);
				buttonShipType [4].image.color = Color.gray;
			}
			for (int i = 0; i < 4; ++i) {
				buttonShipType [i].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-280 + i * 140, -52);
				if (currentBiddingNum [i] > 0) {
					imageContractNum [i].gameObject.SetActive (true);
					textContractNum [i].text = currentBiddingNum [i].ToString ();
					buttonShipType [i].image.color = Color.white;
				} else {
					imageContractNum [i].gameObject.SetActive (false);
					buttonShipType [i].image.color = Color.gray;
				}
			}
		}
		for (int i=0; i<5; ++i) {
			buttonShipType [i].image.sprite = spriteButtonShipType [0];
		}
		buttonShipType [ship_type].image.sprite = spriteButtonShipType [1];
		scrollView.SetItemOrder (GetOrder ());
	}

	/// <summary>
	/// Gives each row of the selected kind a rank by comparing every pair: the entry that wins the
	/// comparison gains 1, and on a tie the later index gains it. Example with port names C, A, B:
	/// (0,1) C&gt;A gives r0+1, (0,2) C&gt;B gives r0+1, (1,2) A&gt;B is false so r2+1, which gives
	/// [2,0,1]. Zero or one rows give an empty array or [0].
	/// </summary>
	int[] GetOrder() {
		int[] result = new int[g.gl.PortLongContractNum[g.gl.SelectedLongContractShipType]];
		int from_count = g.gl.PortLongContractNum[g.gl.SelectedLongContractShipType];
		for (int i=0; i<result.Length; ++i) {
			result[i] = 0;
		}

		// Cases 0 and 1 rank names ascending by ordinal comparison. Cases 2–5 give the higher rank
		// to the smaller value, so they rank values descending.
		if (sort_by == 0) {
			for (int i=0; i<from_count-1; i++) {
				for (int j=i+1; j<from_count; j++) {
					if (string.CompareOrdinal (g.gl.PortInfo [g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].port_to].name, g.gl.PortInfo [g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].port_to].name) > 0) {
						result[i] += 1;
					} else {
						result[j] += 1;
					}
				}
			}
		} else if (sort_by == 1) {
			for (int i=0; i<from_count-1; i++) {
				for (int j=i+1; j<from_count; j++) {
					if (string.CompareOrdinal (g.gl.PortInfo [g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].port_from].name, g.gl.PortInfo [g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].port_from].name) > 0) {
						result[i] += 1;
					} else {
						result[j] += 1;
					}
				}
			}
		} else if (sort_by == 2) {
			// Indexed by cargo_type; index 0 stays 0.
			float[] cargo_speed = new float[5];
			cargo_speed [1] = 21.0f;
			cargo_speed[2] = 13.0f;
			cargo_speed[3] = 19.0f;
			cargo_speed[4] = 22.0f;
			for (int i=0; i<from_count-1; i++) {
				for (int j=i+1; j<from_count; j++) {
					float distance_1 = 0;
					// RouteDistance is read with the smaller port index first.
					if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].port_to > g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].port_from) {
						distance_1 = g.gl.RouteDistance[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].port_from, g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].port_to];
					} else {
						distance_1 = g.gl.RouteDistance[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].port_to, g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].port_from];
					}

					int cargo_type = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].item / 30;
					if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].item >= 70) {
						cargo_type += 1;
					}
					// Example: distance 504 at speed 21 gives 504*2/21/24*1.1 = 2.2; 365/2.2
					// floors to 165; weight_year 33000/165 gives 200, the value compared.
					float time_unit_1 = distance_1 * 2 / cargo_speed[cargo_type] / 24 * 1.1f;
					int time_num_1 = (int)(Mathf.Floor(365 / time_unit_1));
					int transportation_1 = (int)(((float)g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].weight_year) / ((float)time_num_1));


					float distance_2 = 0;
					if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].port_to > g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].port_from) {
						distance_2 = g.gl.RouteDistance[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].port_from, g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].port_to];
					} else {
						distance_2 = g.gl.RouteDistance[g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].port_to, g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].port_from];
					}
					
					cargo_type = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].item / 30;
					if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].item >= 70) {
						cargo_type += 1;
					}
					float time_unit_2 = distance_2 * 2 / cargo_speed[cargo_type] / 24 * 1.1f;
					int time_num_2 = (int)(Mathf.Floor(365 / time_unit_2));
					int transportation_2 = (int)(((float)g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].weight_year) / ((float)time_num_2));
					if (transportation_1 < transportation_2) {
						result[i] += 1;
					} else {
						result[j] += 1;
					}
				}
			}
		} else if (sort_by == 3) {
			for (int i=0; i<from_count-1; i++) {
				for (int j=i+1; j<from_count; j++) {
					if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].max_bid_price < g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].max_bid_price) {
						result[i] += 1;
					} else {
						result[j] += 1;
					}
				}
			}
		} else if (sort_by == 4) {
			for (int i=0; i<from_count-1; i++) {
				for (int j=i+1; j<from_count; j++) {
					if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].period < g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].period) {
						result[i] += 1;
					} else {
						result[j] += 1;
					}
				}
			}
		} else if (sort_by == 5) {
			for (int i=0; i<from_count-1; i++) {
				for (int j=i+1; j<from_count; j++) {
					if (g.gl.PortLongContract[g.gl.SelectedLongContractShipType, i].bid_end_time < g.gl.PortLongContract[g.gl.SelectedLongContractShipType, j].bid_end_time) {
						result[i] += 1;
					} else {
						result[j] += 1;
					}
				}
			}
		}

		// Reversal mirrors each rank: with 3 rows, [2,0,1] becomes [0,2,1].
		if (sort_order == 1) {
			int[] temp = (int[])result.Clone ();
			for (int i=0; i<result.Length; ++i) {
				result[i] = result.Length - temp[i] - 1;
			}
		}

		// Every call saves the sort key and direction for the current mode, both in g.gl and under
		// the mode's PlayerPrefs keys.
		if (g.gl.BiddingListByPort) {
			g.gl.SaveContractBidSortType = sort_by;
			g.gl.SaveContractBidSortReverse = sort_order;
			PlayerPrefs.SetInt ("SAVE_CONTRACT_BID_TYPE", sort_by);
			PlayerPrefs.SetInt ("SAVE_CONTRACT_BID_REVERSE", sort_order);
		} else {
			g.gl.SaveUserContractBidSortType = sort_by;
			g.gl.SaveUserContractBidSortReverse = sort_order;
			PlayerPrefs.SetInt ("SAVE_USER_CONTRACT_BID_TYPE", sort_by);
			PlayerPrefs.SetInt ("SAVE_USER_CONTRACT_BID_REVERSE", sort_order);
		}
		return result;
	}
	/// <summary>
	/// Both modes store the index and open the same detail view.
	/// </summary>
	public void SelectContractUnit(int main_idx) {
		if (g.gl.BiddingListByPort) {
			g.gl.SelectedBiddingIdx = main_idx;
			Object.Instantiate (Resources.Load<GameObject> ("Subview/Port/BiddingDetailVC"));
		} else {
			g.gl.SelectedBiddingIdx = main_idx;
			Object.Instantiate (Resources.Load<GameObject> ("Subview/Port/BiddingDetailVC"));
		}
	}

	/// <summary>
	/// Builds the request fields separated by "` " and sends it to the server.
	/// </summary>
	public void DeleteContractUnit(int main_idx) {
		request_idx = REQUEST.DELETE_BID;
		//  1. 요청 순번
		//  2. 수주 번호
		//  3. 현재 시각(game time)
		//  4. 계정번호
		//  : 패스워드
		string request = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.gl.PortLongContract[g.gl.SelectedLongContractShipType, main_idx].idx,
		                               g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
		RequestToServer ("port/delete_bid.php", request, false);

		// The bid is hidden locally at once by setting its idx to -1. This must happen before
		// updateUserBiddingContractData overwrites the row that main_idx points at.
		for (int i=0; i<g.gl.ContractBidNum; ++i) {
			if (g.gl.PortLongContract [g.gl.SelectedLongContractShipType, main_idx].idx == g.gl.ContractBid [i].idx) {
				g.gl.ContractBid[i].idx = -1;
			}
		}
		updateUserBiddingContractData ();
		SelectedShipType (g.gl.SelectedLongContractShipType);
		// Badge texts are rewritten after the rebuild so each tab shows its new count.
		for (int i=0; i<5; ++i) {
			textContractNum [i].text = currentBiddingNum [i].ToString ();
		}
	}

	/// <summary>
	/// Forwards the row's destination port to the branch list, if one is open.
	/// </summary>
	public void BranchUnit(int main_idx) {
		if (g.branch_list != null) {
			g.branch_list.SelectBranchInBiddingList (g.gl.PortLongContract [g.gl.SelectedLongContractShipType, main_idx].port_to);
		}
	}

	/// <summary>
	/// The reply is split on "` ", and its last field "delete_bid_ok" means success; nothing else
	/// needs to happen then, because the list was already updated.
	/// </summary>
	protected override void ResponseFromServer(string content) {
		if (request_idx == REQUEST.DELETE_BID) {
			string[] contents = Regex.Split (content, "` ");
			if (contents [contents.Length - 1].Equals ("delete_bid_ok")) {
			} else {
				ShowNetworkErrorMessage (content);
			}
		}
	}
	
	public void HighlightContractUnit(int main_idx) {
		scrollView.SelectedMainIdx = main_idx;
		scrollView.SetContentOffset (main_idx, 0);
	}

	public void UpdateScrollView() {
		scrollView.UpdateScrollView ();
	}

	/// <summary>
	/// Toggles between 0 and 1 and re-sorts.
	/// </summary>
	public void OnChangeSortOrder() {
		g.gl.PlayEffect (SFX.SORT);
		sort_order = 1 - sort_order;
		updateView ();
		scrollView.SetItemOrder (GetOrder ());
	}

	public void OnShowSortBy() {
		show_sort_by = !show_sort_by;
		updateView ();
	}

	/// <summary>
	/// Picks a new key, closes the sort menu and re-sorts.
	/// </summary>
	public void OnChangeSortBy(int _sort_by) {
		g.gl.PlayEffect (SFX.SORT);
		sort_by = _sort_by;
		show_sort_by = false;
		updateView ();
		scrollView.SetItemOrder (GetOrder ());
	}

	public void OnBiddingInfo() {
		Object.Instantiate (Resources.Load<GameObject> ("Subview/Port/BiddingNoticeVC"));
	}

	/// <summary>
	/// Clears the global reference and shows the port info panel again. The ship info panel comes
	/// back only if a ship is selected and no sub-building view is open.
	/// </summary>
	public void OnClose() {
		g.bidding_list_vc = null;
		if (g.port_vc != null) {
			g.port_vc._PortInfo.gameObject.SetActive (true);
			if ((g.gl.SelectedShipIdx != -1) && !g.port_vc.show_port_sub_building) {
				g.port_vc._ShipInfo.gameObject.SetActive (true);
			}
		}
		Destroy (gameObject);
	}
}
