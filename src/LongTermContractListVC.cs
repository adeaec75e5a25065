/*
 * Shows the player's long-term contracts in a scroll list, filtered by a ship-type tab and, in
 * port mode, by whether a contract touches the selected port, with an optional panel above it for
 * two alliance contracts. Bucket 0 of each tab holds all contracts, and buckets 1 to 4 group them
 * by a type derived from the item number. checkContract fills per-bucket rows of indexes into
 * g.gl.UserLongContract. GetOrder turns the selected row into a rank per list position for the
 * scroll view, and it also saves the sort settings. updateContractList ties together the tab
 * highlight, the alliance panel and the reordering, and DeleteContractUnit edits the global array
 * in place before rebuilding the rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using DG.Tweening;

public class LongTermContractListVC : NetworkObject {
  
  public GameObject objSortByExpanded;

  public Text textTitle;
  
  public Toggle toggleAllianceContract;

  public Button buttonAll;
  public Text textButtonAll;

  public Button[] buttonShipType;
  public Sprite[] spriteButtonShipType;

  public Image[] imageContractNum;
  public Text[] textContractNum;

  public Text textSortBy;
  public Button[] buttonSortBy;
  public Sprite[] spriteSortBy;

  public RectTransform rectTrSortOrder;

  public ScrollViewController scrollView;

  public RectTransform rectAllianceContract;
  public Image[] imageItem;
  public Text[] textItem;
  public Image[] imagePause;
  public Image[] imagePort;
  public Text[] textPort;
  public Image[] imageShipNum;
  public Text[] textShipNum;
  public Text[] textCompleteWeight, textWeight;
  public Slider[] sliderTime, sliderWeight;
  public Image[] imageSliderWeight;

  /// <summary>
  /// Label texts for the filter button, indexed by contract_list_type: 0 shows "all" and 1 shows
  /// "current_port". They are filled only in port mode, where that button is visible.
  /// </summary>
  private string[] stringButtonContractState = new string[2];

  /// <summary>
  /// 0 keeps the computed ranks and 1 mirrors them; updateView rotates rectTrSortOrder by 180
  /// degrees when it is 1.
  /// </summary>
  private int sort_order = 0;
  [HideInInspector]
  public int sort_by = 0;
  private bool show_sort_by = false;

  private string[] string_sort_by;

  [HideInInspector]
  public int defaultSelectedShipType = 0;
  [HideInInspector]
  public int[] userLongContractNumByShipType = new int[5];
  [HideInInspector]
  public int[,] userLongContractListByShipType = new int[5, 400];
  [HideInInspector]
  public int selectedContractIdx = -1;
  // Sprite를 scroll_unit 단위로 바꿔주기 위해 사용하는 변수
  [HideInInspector]
  public bool[] spriteScrollUnit = new bool[400];

  /// <summary>
  /// 0 lists every contract and 1 lists only contracts that start or end at g.gl.SelectedPortIdx;
  /// checkContract branches on it.
  /// </summary>
  private int contract_list_type;

  /// <summary>
  /// Running flag inside GetOrder; it flips each time a new route group starts, and its value is
  /// copied into spriteScrollUnit.
  /// </summary>
  private bool spriteChange;

  public UnityEngine.Events.UnityEvent close_event;

  private bool show_alliance_contract = false;

  private enum REQUEST { DELETE_CONTRACT, } REQUEST request_idx;

  /// <summary>
  /// Created here rather than in Start so that listeners can be attached before Start runs, and so
  /// that OnClose can always invoke it.
  /// </summary>
  void Awake() {
    close_event = new UnityEngine.Events.UnityEvent();
  }

  void Start() {
    // Picks the starting tab, then builds the view. InitView must run before updateView, because
    // updateView indexes string_sort_by, which InitView creates.
    g.gl.PlayEffect(SFX.OPEN_WINDOW);
    // 계약창을 열면서 특정 배 타입을 선택하지 않았을 때
    if (g.gl.NewShipType < 0) {
      // 항구로부터 계약창을 열었다면, 저장된 계약관리 배종류를 불러오고 스크롤뷰 위치를 맞춘다.
      if (!g.gl.LongTermContractListByPort) {
        defaultSelectedShipType = g.gl.SaveLongContractShipType;
        scrollView.rectTrScrollLayer.anchoredPosition = new Vector2(0, g.gl.SaveContractBidScrollOffset);
      }
      // 전체계약보기에서 계약창을 열었다면, 저장된 전체 계약관리 배종류를 불러온다.
      else {
        defaultSelectedShipType = g.gl.SaveAllLongContractShipType;
      }
    }
    // 계약창을 유지한 상태에서 다른 항구에 입항했을 때 Load함수를 호출하므로, 현재 선택된 배 종류를 유지한다.
    else {
      defaultSelectedShipType = g.gl.NewShipType;
      // Reset to -1 so that the next window opened without an explicit ship type falls back to the
      // saved tab.
      g.gl.NewShipType = -1;
    }

    InitView();
    updateView();
    updateContractList(defaultSelectedShipType);
    if (!g.gl.LongTermContractListByPort) {
      // Refreshes the visible rows after the scroll position was restored from
      // SaveContractBidScrollOffset.
      scrollView.ScrollViewDidScroll();
    }

    setContractListMode();
  }
  /// <summary>
  /// Repeats InitView's counting and sort-setting steps on current global data, but reorders the
  /// existing scroll view with SetItemOrder instead of calling Init again.
  /// </summary>
  public void updateAllView() {
    for (int i = 0; i < 5; ++i) {
      userLongContractNumByShipType[i] = 0;
    }
    userLongContractNumByShipType[0] = g.gl.UserLongContractNum; // 전체 화물선 숫자.

    if (!g.gl.LongTermContractListByPort) {
      sort_by = g.gl.SaveAllLongContractSortType;
      sort_order = g.gl.SaveAllLongContractSortReverse;
      buttonAll.gameObject.SetActive(false);
      checkContract();
    }
    else {
      sort_by = g.gl.SaveLongContractSortType;
      sort_order = g.gl.SaveLongContractSortReverse;
      buttonAll.gameObject.SetActive(true);
      stringButtonContractState[0] = g.sub_lang.getString("all");
      stringButtonContractState[1] = g.sub_lang.getString("current_port");
      contract_list_type = g.gl.SaveLongContractListShowType;
      searchContractByType(contract_list_type);
    }
    scrollView.SetItemOrder(GetOrder());

    updateView();
    updateContractList(defaultSelectedShipType);
    if (!g.gl.LongTermContractListByPort) {
      scrollView.ScrollViewDidScroll();
    }
  }
  void OnDestroy() {
    if (close_event != null) close_event.RemoveAllListeners();
  }

  public void OnShowAllianceContract() {
    // The choice is kept in PlayerPrefs, and InitView reads it back on the next open.
    show_alliance_contract = !show_alliance_contract;
    if (show_alliance_contract) {
      PlayerPrefs.SetInt("SAVE_SHOW_ALLIANCE_CONTRACT", 1);
    } else {
      PlayerPrefs.SetInt("SAVE_SHOW_ALLIANCE_CONTRACT", 0);
    }
    setContractListMode();
  }

  public void setContractListMode() {
    // Bucket formula: item / 30, plus one when item >= 70. For example, item 45 gives 1 and item
    // 75 gives 2 + 1 = 3.
    int type = g.gl.AllianceContract[0].item / 30;
    if (g.gl.AllianceContract[0].item >= 70) type += 1;
    // The alliance panel appears only on the "all" tab or on the tab matching the first alliance
    // contract's type, only when that contract has idx > 0, and only when the toggle is on.
    if (type == defaultSelectedShipType || defaultSelectedShipType == 0) { // 해당 배 종류나 전체 리스트일 때
      if (g.gl.AllianceContract[0].idx > 0 && show_alliance_contract) {
        rectAllianceContract.gameObject.SetActive(true);
        // Shifts the list content down so that it sits below the alliance panel; 0 restores it
        // when the panel is hidden.
        scrollView.ContentLayerOffset = 180;
        for (int i = 0; i < 2; ++i) {
          type = g.gl.AllianceContract[i].item / 30;
          if (g.gl.AllianceContract[i].item >= 70) type += 1;
          imageItem[i].sprite = g.gl.ContractItem[g.gl.AllianceContract[i].item];
          textItem[i].text = g.sub_lang.getString(string.Format("item_{0}", g.gl.AllianceContract[i].item));
          if (g.gl.UserAllianceContract[i].hold == 1) {
            imagePause[i].gameObject.SetActive(true);
          } else {
            imagePause[i].gameObject.SetActive(false);
          }
          int port_from = g.gl.AllianceContract[i].port_from;
          int port_to = g.gl.AllianceContract[i].port_to;
          // Each contract uses two port slots: i * 2 for departure and i * 2 + 1 for arrival.
          imagePort[i * 2].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_from].country_idx);
          textPort[i * 2].text = g.gl.PortInfo[port_from].name;
          imagePort[i * 2 + 1].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_to].country_idx);
          textPort[i * 2 + 1].text = g.gl.PortInfo[port_to].name;
          int num = 0;
          // Counts the user's ships in regular operation of this contract's type whose loop route
          // contains the leg port_from to port_to. The stops are port[2..5], and a negative slot
          // ends the route.
          for (int j = 0; j < g.gl.User.ship_num; ++j) {
            if (g.gl.UserShip[j].regular_operation == 1 && g.gl.ShipInfo[g.gl.UserShip[j].model].type == type) {
              // Four-stop loop 2→3→4→5→2. For example, stops 7, 9, 4, 2 match a contract from 2 to
              // 7 through the closing leg.
              if (g.gl.UserShip[j].port[5] >= 0) {
                if ((g.gl.UserShip[j].port[2] == port_from && g.gl.UserShip[j].port[3] == port_to) ||
                  (g.gl.UserShip[j].port[3] == port_from && g.gl.UserShip[j].port[4] == port_to) ||
                  (g.gl.UserShip[j].port[4] == port_from && g.gl.UserShip[j].port[5] == port_to) ||
                  (g.gl.UserShip[j].port[5] == port_from && g.gl.UserShip[j].port[2] == port_to)) {
                  num++;
                }
              } else if (g.gl.UserShip[j].port[4] >= 0) {
                // Three-stop loop 2→3→4→2.
                if ((g.gl.UserShip[j].port[2] == port_from && g.gl.UserShip[j].port[3] == port_to) ||
                  (g.gl.UserShip[j].port[3] == port_from && g.gl.UserShip[j].port[4] == port_to) ||
                  (g.gl.UserShip[j].port[4] == port_from && g.gl.UserShip[j].port[2] == port_to)) {
                  num++;
                }
              } else {
                // Two-stop shuttle. For example, port[2] = 7 and port[3] = 9 with port[4] < 0
                // match either 7→9 or 9→7.
                if ((g.gl.UserShip[j].port[2] == port_from && g.gl.UserShip[j].port[3] == port_to) ||
                  (g.gl.UserShip[j].port[3] == port_from && g.gl.UserShip[j].port[2] == port_to)) {
                  num++;
                }
              }
            }
          }
          // Red marks that no ship serves this leg.
          if (num > 0) {
            imageShipNum[i].color = Color.white;
            textShipNum[i].color = Color.white;
          } else {
            imageShipNum[i].color = Color.red;
            textShipNum[i].color = Color.red;
          }
          textShipNum[i].text = string.Format("{0}", num);
          textCompleteWeight[i].text = Currency.currencyL(g.gl.AllianceContract[i].complete_weight);
          // Places the "/ total t" text just after the completed-weight text, using its rendered
          // width plus 5 units, so the two read as one line.
          textWeight[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(textCompleteWeight[i].preferredWidth + 5, textWeight[i].GetComponent<RectTransform>().anchoredPosition.y);
          textWeight[i].text = string.Format("/ {0} t", Currency.currencyL(g.gl.AllianceContract[i].weight));
        }
      } else {
        rectAllianceContract.gameObject.SetActive(false);
        scrollView.ContentLayerOffset = 0;
      }
    } else {
      rectAllianceContract.gameObject.SetActive(false);
      scrollView.ContentLayerOffset = 0;
    }
  }

  public void updateAllianceContractState() {
    // Remaining seconds until the end of alliance contract 0; both rows below use this single
    // value.
    long term_second = DateFunc.getTimeInterval(g.gl.CurrentServerTime, g.gl.AllianceContract[0].end_time);
    for (int i = 0; i < 2; ++i) {
      textCompleteWeight[i].text = Currency.currencyL(g.gl.AllianceContract[i].complete_weight);

      // Elapsed share of the period. For example, 7 days is 604800 s, and with 151200 s left the
      // value is (604800 − 151200) / 604800 = 0.75.
      sliderTime[i].value = (g.gl.AllianceContract[i].period * 86400f - term_second) / (g.gl.AllianceContract[i].period * 86400f);
      sliderWeight[i].value = (float)g.gl.AllianceContract[i].complete_weight / (float)g.gl.AllianceContract[i].weight;

      // Light green once the weight target is met. Otherwise the bar is orange-red when time has
      // run ahead of progress and green when it has not; for example, time 0.75 against weight 0.5
      // gives orange-red.
      if (sliderWeight[i].value >= 1) {
        imageSliderWeight[i].color = new Color(170f / 255f, 1f, 170f / 255f);
      } else {
        if (sliderTime[i].value > sliderWeight[i].value) {
          imageSliderWeight[i].color = new Color(1f, 50f / 255f, 0);
        } else {
          imageSliderWeight[i].color = new Color(50f / 255f, 210f / 255f, 0);
        }
      }
    }
  }

  #region Initialization
  private void InitView() {
    // Registers this instance globally; DeleteContractUnit reads selectedContractIdx through this
    // reference.
    g.long_term_contract_list_vc = this;

    show_alliance_contract = (PlayerPrefs.GetInt("SAVE_SHOW_ALLIANCE_CONTRACT", 0) == 1) ? true : false;
    // The alliance toggle is offered only to users who belong to an alliance.
    if (g.gl.User.alliance_id > 0) {
      toggleAllianceContract.gameObject.SetActive(true);
      toggleAllianceContract.isOn = show_alliance_contract;
    } else {
      toggleAllianceContract.gameObject.SetActive(false);
    }

    string_sort_by = new string[3];
    string_sort_by[0] = g.sub_lang.getString("route");
    string_sort_by[1] = g.sub_lang.getString("arrival_city");
    string_sort_by[2] = g.sub_lang.getString("departure_city");

    for (int i = 0; i < 3; i++)
      buttonSortBy[i].GetComponentInChildren<Text>().text = string_sort_by[i];

    for (int i = 0; i < 5; ++i) {
      userLongContractNumByShipType[i] = 0;
    }
    userLongContractNumByShipType[0] = g.gl.UserLongContractNum;
    if (!g.gl.LongTermContractListByPort) {
      sort_by = g.gl.SaveAllLongContractSortType;
      sort_order = g.gl.SaveAllLongContractSortReverse;
      buttonAll.gameObject.SetActive(false);
      checkContract();
    }
    else {
      sort_by = g.gl.SaveLongContractSortType;
      sort_order = g.gl.SaveLongContractSortReverse;
      buttonAll.gameObject.SetActive(true);
      stringButtonContractState[0] = g.sub_lang.getString("all");
      stringButtonContractState[1] = g.sub_lang.getString("current_port");
      contract_list_type = g.gl.SaveLongContractListShowType;
      searchContractByType(contract_list_type);
    }

    // The item count comes from the g.gl.SelectedLongContractShipType bucket, while GetOrder sizes
    // its array from the defaultSelectedShipType bucket.
    scrollView.Init(this, 14, userLongContractNumByShipType[g.gl.SelectedLongContractShipType], GetOrder());
  }
  #endregion

  public void OnSearchContract() {
    // Alternates between 0 and 1, and the choice is saved in g.gl.SaveLongContractListShowType.
    contract_list_type = (contract_list_type + 1) % 2;
    g.gl.SaveLongContractListShowType = contract_list_type;
    searchContractByType(contract_list_type);
  }

  private void searchContractByType(int type) {
    for (int i = 0; i < 5; ++i) {
      userLongContractNumByShipType[i] = 0;
    }
    checkContract();

    // type must be 0 or 1, since it indexes the two-entry label array.
    textButtonAll.text = stringButtonContractState[type];
    updateContractList(defaultSelectedShipType);
  }

  // 컨테이너 종류별로 전체 계약이 몇 개인지 구하기 위한 함수
  public void checkContract() {
    for (int i = 0; i < 5; ++i) {
      userLongContractNumByShipType[i] = 0;
    }

    // In all-contracts mode, row 0 is the identity (position j holds j), because every contract is
    // counted.
    if (contract_list_type == 0) { // 전체 계약일 경우.
      for (int j = 0; j < g.gl.UserLongContractNum; ++j) {
        int type = g.gl.UserLongContract[j].item / 30;
        if (g.gl.UserLongContract[j].item >= 70) type += 1;
        userLongContractListByShipType[0, j] = j;
        // Adds the contract to its type bucket, at the end of that bucket's current count.
        userLongContractListByShipType[type, userLongContractNumByShipType[type]] = j;
        userLongContractNumByShipType[0]++;
        userLongContractNumByShipType[type]++;
      }
    }
    // 현재 항구에서 수행가능한 계약일 경우.
    else {
      // Row 0 is compacted here: only contracts with distinct endpoints, one of which is the
      // selected port, are appended.
      for (int j = 0; j < g.gl.UserLongContractNum; ++j) {
        // 출발지와 도착지가 같은 컨테이너는 무시한다.
        if (g.gl.UserLongContract[j].port_from != g.gl.UserLongContract[j].port_to) {
          if ((g.gl.UserLongContract[j].port_from == g.gl.SelectedPortIdx)
            || (g.gl.UserLongContract[j].port_to == g.gl.SelectedPortIdx)) {
            int type = g.gl.UserLongContract[j].item / 30;
            if (g.gl.UserLongContract[j].item >= 70) type += 1;
            userLongContractListByShipType[0, userLongContractNumByShipType[0]] = j;
            userLongContractListByShipType[type, userLongContractNumByShipType[type]] = j;
            userLongContractNumByShipType[0]++;
            userLongContractNumByShipType[type]++;
          }
        }
      }
    }

    // Shows a count badge and a white tab for each non-empty bucket, and hides the badge and greys
    // the tab for an empty one.
    for (int j = 0; j < 5; ++j) {
      if (userLongContractNumByShipType[j] > 0) {
        imageContractNum[j].gameObject.SetActive(true);
        textContractNum[j].text = userLongContractNumByShipType[j].ToString();
        buttonShipType[j].image.color = Color.white;
      }
      else {
        imageContractNum[j].gameObject.SetActive(false);
        buttonShipType[j].image.color = Color.gray;
      }
    }
  }

  public void updateView()
  {
    textTitle.text = string.Format("{0}", g.sub_lang.getString("long_term_contract_list"));
    // The sort-by dropdown is shown or hidden from show_sort_by, which OnShowSortBy toggles and
    // OnChangeSortBy clears.
    objSortByExpanded.SetActive(show_sort_by);

    if (sort_order == 0) {
      rectTrSortOrder.localRotation = Quaternion.identity;
    } else {
      rectTrSortOrder.localRotation = Quaternion.Euler(0, 0, 180);
    }

    textSortBy.text = string_sort_by[sort_by];
    for (var i = 0; i < 3; ++i) {
      if (i == sort_by) {
        // spriteSortBy[1] marks the active sort option.
        buttonSortBy[i].image.sprite = spriteSortBy[1];
      }
      else {
        buttonSortBy[i].image.sprite = spriteSortBy[0];
      }
    }
    updateAllianceContractState();
  }

  /// <summary>
  /// ship_type must be 0 to 4, since it indexes buttonShipType and the bucket arrays. The tab is
  /// saved per mode, then the alliance panel and the list order are refreshed for it.
  /// </summary>
  public void updateContractList(int ship_type) {
    for (int i = 0; i < 5; ++i) {
      buttonShipType[i].image.sprite = spriteButtonShipType[0];
    }
    buttonShipType[ship_type].image.sprite = spriteButtonShipType[1];

    if (!g.gl.LongTermContractListByPort) {
      g.gl.SaveLongContractShipType = ship_type;
    }
    else {
      g.gl.SaveAllLongContractShipType = ship_type;
    }
    defaultSelectedShipType = ship_type;

    setContractListMode();

    scrollView.SetItemOrder(GetOrder());
  }

  public void SelectedShipType(int ship_type) {
    g.gl.PlayEffect(SFX.TAB);
    // Jumps back to the top before switching tabs, so the new list does not open at the old scroll
    // offset.
    scrollView.rectTrScrollLayer.anchoredPosition = Vector2.zero;
    scrollView.ScrollViewDidScroll();
    updateContractList(ship_type);
  }

  public void OnAllianceContractDetail() {
    Instantiate(Resources.Load<GameObject>("Subview/Alliance/AllianceContractStateVC"));
  }

  // scrollView 내부에 들어갈 Item의 순서 정해준다.
  int[] GetOrder() {
    // Result: x[p] is the display rank of list position p in the current bucket; every rank from 0
    // to n−1 is used once.
    int[] x = new int[userLongContractNumByShipType[defaultSelectedShipType]];
    int n = userLongContractNumByShipType[defaultSelectedShipType];

    for (int i = 0; i < x.Length; ++i) {
      x[i] = 0;
    }

    // Groups contracts by route. A group is one from/to pair followed by its reverse pair, and
    // each new group flips spriteChange so that neighbouring groups alternate their flag. The
    // value 0 in x doubles as "unassigned" for positions 1 and up, since position 0 always takes
    // rank 0.
    if (sort_by == 0) { // 경로별로 정렬.
      int order_num = 0;
      int temp_port_f = 0;
      int temp_port_t = 0;
      int new_port_f = -1;
      int new_port_t = -1;
      bool first_order = false;
      // 경로별로 정렬하고 역순으로 정렬하지 않았을 때의 효과.
      spriteChange = false;

      for (int j = 0; j < n; ++j) {
        // 처음 호출된 경우.
        if (j == 0) {
          x[j] = order_num;
          temp_port_f = g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, x[j]]].port_from;
          temp_port_t = g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, x[j]]].port_to;
          spriteScrollUnit[j] = spriteChange;
          order_num++;

          first_order = true;
        } else {
          // Continues from the route picked at the end of the previous pass.
          if (new_port_f != -1) {
            temp_port_f = new_port_f;
            temp_port_t = new_port_t;
          }
          new_port_f = -1;

          // First gathers the unassigned contracts on the same route, in list order. Example with
          // positions A→B, C→D, B→A, A→B: position 3 gets rank 1.
          for (int k = 1; k < n; ++k) {
            if ((x[k] == 0)
              && (temp_port_f == g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, k]].port_from)
                && (temp_port_t == g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, k]].port_to)) {
              x[k] = order_num;
              spriteScrollUnit[k] = spriteChange;
              order_num++;
              first_order = true;
            }
          }
          // Then gathers the reverse route; in the example, position 2 (B→A) gets rank 2.
          for (int k1 = 1; k1 < n; ++k1) {
            if ((x[k1] == 0)
              && (temp_port_f == g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, k1]].port_to)
                && (temp_port_t == g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, k1]].port_from)) {
              x[k1] = order_num;
              spriteScrollUnit[k1] = spriteChange;
              order_num++;
              first_order = true;
            }
          }

          // Starts the next group at the first still-unassigned position; in the example, position
          // 1 (C→D) gets rank 3 with a flipped flag, which gives x = [0,3,2,1].
          if (new_port_f == -1) {
            for (int k = 1; k < n; ++k) {
              if (x[k] == 0) {
                new_port_f = g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, k]].port_from;
                new_port_t = g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, k]].port_to;

                if (first_order) {
                  spriteChange = !spriteChange;
                  first_order = false;
                }
                x[k] = order_num;
                spriteScrollUnit[k] = spriteChange;
                order_num++;
                first_order = true;
                break;
              }
            }
          }
        }
      }

      // In current-port mode, and only while order_num is below n, this gives ranks to unassigned
      // contracts whose destination equals the last group's origin, flipping the flag for each
      // one.
      if (contract_list_type == 1) {
        for (int i = 0; i < n; ++i) {
          if (order_num < n) {
            if ((x[i] == 0)
              && (temp_port_f == g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, i]].port_to)) {
              x[i] = order_num;
              spriteChange = !spriteChange;
              spriteScrollUnit[i] = spriteChange;
              order_num++;
            }
          } else
            break;
        }
      }

    } else if (sort_by == 1) { // 도착항으로 정렬
      // Rank by pairwise counting: in each pair, the entry whose name compares greater ordinally
      // gains one, and ties favour the earlier position. For example, names C, A, B give x =
      // [2,0,1].
      for (int i = 0; i < n - 1; ++i) {
        for (int j = i + 1; j < n; ++j) {
          if (string.CompareOrdinal(g.gl.PortInfo[g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, i]].port_to].name,
              g.gl.PortInfo[g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_to].name) > 0) {
            x[i] += 1;
          } else {
            x[j] += 1;
          }
        }
      }
    } else if (sort_by == 2) { // 출발항으로 정렬
      for (int i = 0; i < n - 1; ++i) {
        for (int j = i + 1; j < n; ++j) {
          if (string.CompareOrdinal(g.gl.PortInfo[g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, i]].port_from].name,
              g.gl.PortInfo[g.gl.UserLongContract[userLongContractListByShipType[defaultSelectedShipType, j]].port_from].name) > 0) {
            x[i] += 1;
          } else {
            x[j] += 1;
          }
        }
      }
    }

    // 내림차순 정렬
    if (sort_order == 1) {
      // Mirrors the ranks; with 3 items, rank 0 becomes 2 and rank 2 becomes 0.
      int[] temp = (int[])x.Clone();
      for (int i = 0; i < x.Length; ++i) {
        x[i] = x.Length - temp[i] - 1;
      }
    }

    // Every reorder also persists the sort settings, both to the globals and to PlayerPrefs, under
    // the keys for the current mode.
    if (!g.gl.LongTermContractListByPort) {
      g.gl.SaveAllLongContractSortType = sort_by;
      g.gl.SaveAllLongContractSortReverse = sort_order;
      PlayerPrefs.SetInt ("SAVE_ALL_LONG_CONTRACT_TYPE", sort_by);
      PlayerPrefs.SetInt ("SAVE_ALL_LONG_CONTRACT_REVERSE", sort_order);
    }
    else {
      g.gl.SaveLongContractSortType = sort_by;
      g.gl.SaveLongContractSortReverse = sort_order;
      PlayerPrefs.SetInt ("SAVE_LONG_CONTRACT_TYPE", sort_by);
      PlayerPrefs.SetInt ("SAVE_LONG_CONTRACT_REVERSE", sort_order);
    }

    return x;
  }

  public void SelectContractUnit(int main_idx) {
    GameObject temp = Instantiate(Resources.Load<GameObject>("Subview/Port/LongTermContractDetailVC"));

    // Places the detail window one sorting layer above this list so that it draws on top.
    temp.GetComponent<Canvas>().sortingOrder = this.GetComponent<Canvas>().sortingOrder + 1;

    LongTermContractDetailVC CI_script = temp.GetComponent<LongTermContractDetailVC>();
    CI_script.Load();
  }

  // main_idx를 이용하여 ShipIndex를 Highlight한다.
  // 화물의 변화는 없다.
  public void HighlightContractUnit(int main_idx) {
    // Only selection and scroll position change; the list data stays as it is.
    scrollView.SelectedMainIdx = main_idx;
    scrollView.SetContentOffset(main_idx, 0);
  }

  // main_idx를 이용하여 화물을(배를) 삭제한다.
  public void DeleteContractUnit(int main_idx) {
    // Set before sending, so that ResponseFromServer knows how to read the reply.
    request_idx = REQUEST.DELETE_CONTRACT;

    // The fields are joined by a backtick and a space, the same separator ResponseFromServer
    // splits on.
    string requestStr = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.gl.UserLongContract[g.long_term_contract_list_vc.selectedContractIdx].idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
    RequestToServer("port/delete_long_term_contract.php", requestStr, false, -1);

    // Walks backwards, so that RemoveAt does not skip the entry that slides into the freed slot.
    // Only alarms with msg_index up to 6 are checked against the contract's idx.
    for (int i = g.gl.Alarm.Count - 1; i >= 0; --i) {
      if (g.gl.Alarm[i].msg_index <= 6) {
        if (g.gl.Alarm[i].arg[0] == g.gl.UserLongContract[g.long_term_contract_list_vc.selectedContractIdx].idx) {
          g.gl.Alarm.RemoveAt(i);
        }
      }
    }

    // The local array is updated without waiting for the server reply. For example, with 5
    // contracts and index 2, entries 3 and 4 shift down and the count becomes 4.
    if (g.long_term_contract_list_vc.selectedContractIdx == g.gl.UserLongContractNum - 1)
      g.gl.UserLongContractNum -= 1;
    else {
      for (int i = g.long_term_contract_list_vc.selectedContractIdx; i < g.gl.UserLongContractNum - 1; ++i) {
        g.gl.UserLongContract[i] = g.gl.UserLongContract[i + 1];
      }
      g.gl.UserLongContractNum -= 1;
    }

    // Rebuilds the bucket rows and badges, then reorders the list for the current tab.
    checkContract();
    updateContractList(defaultSelectedShipType);
  }

  protected override void ResponseFromServer(string content) {
    if (request_idx == REQUEST.DELETE_CONTRACT) {
      var ret_str = Regex.Split(content, "` ");

      // Success is judged only by the last separated token of the reply; any other reply is shown
      // as a network error.
      if (ret_str[ret_str.Length - 1].Equals("delete_long_term_contract_ok")) {
        // 성공시
      } else {
        ShowNetworkErrorMessage(content);
      }
    }
  }

  public void UpdateScrollView() {
    scrollView.UpdateScrollView();
  }

  public void OnChangeSortOrder() {
    g.gl.PlayEffect(SFX.SORT);
    // Flips between 0 and 1; updateView turns the arrow, and the list is reordered with the new
    // direction.
    sort_order = 1 - sort_order;
    updateView();
    scrollView.SetItemOrder(GetOrder());
  }

  public void OnShowSortBy() {
    show_sort_by = !show_sort_by;
    updateView();
  }

  public void OnChangeSortBy(int _sort_by) {
    g.gl.PlayEffect(SFX.SORT);
    sort_by = _sort_by;
    // Picking an option also closes the dropdown.
    show_sort_by = false;

    updateView();
    scrollView.SetItemOrder(GetOrder());
  }

  public void OnClose() {
    // Clears the global reference first, then restores the port panels. Ship info is shown again
    // only when a ship is selected and no port sub-building is open.
    g.long_term_contract_list_vc = null;

    if (g.port_vc != null) {
      g.port_vc._PortInfo.gameObject.SetActive(true);
      if (g.gl.SelectedShipIdx != -1 && !g.port_vc.show_port_sub_building) {
        g.port_vc._ShipInfo.gameObject.SetActive(true);
      }
    }

    // Listeners run before the object is destroyed; OnDestroy then removes them.
    close_event.Invoke();
    Destroy(this.gameObject);
  }

  public void OnHelp() {
    // Sets the help page index before the help view is loaded.
    g.gl.HelpIdx = 5;
    g.game_mgr.LoadHelpVC(-1);
  }
}
