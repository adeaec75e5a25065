/*
 * Shows one alliance's detail panel and runs its server round trips. Start asks the server for the
 * alliance in g.gl.SelectedAllianceIdx. ResponseFromServer splits each reply on "` ", fills the
 * member list, contracts and sub-master permissions, copies them into shared g.gl state when the
 * alliance is the user's own, and calls updateView to redraw. Button handlers open message boxes,
 * and CloseMessage_Ok turns the confirmed ones into join, cancel-join or withdraw requests. Those
 * replies update g.gl.User and hand control back to the alliance list through g.alliance_list_vc.
 * The view registers itself in g.alliance_vc, and the closing paths clear that reference.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class AllianceVC : NetworkObject
{
    public GameObject Panel;
    public Text textTitle;
    public Text textAllianceLevel;
    public Text textAllianceName;
    public Button buttonChangeAllianceName;
    public Slider sliderAllianceExp;
    public Text textAlliancePoint;
    public Text textShipDiscountText;
    public Text textShipDiscount;
    public Text textFuelDiscountText;
    public Text textFuelDiscount;
    public Text textNoticeText;
    public GameObject buttonEditNotice;
    public Text textNotice;
    public RectTransform rectNotice;
    public ScrollRect scrollNotice;
    public Text textMember;
    public Text textWaitingMember;
    public Text textAllianceLanguageText;
    public Text textAllianceLanguage;
    public Button buttonChangeAllianceLanguage;
    public GameObject FrameSelectLanguage;
    public Image    imageNewJoin;
    public Text textMemberListText;
    public Text textCompanyNameText;
    public Text textOnlineText;
    public ScrollViewController scrollViewAllianceMember;

    public Text textAllianceContractText;
    public GameObject buttonAllianceContractDetail;

    public GameObject frameRunningState;
    public Text textTimer;
    public Image[] imageItem;
    public Image[] imageContract0City;
    public Text[] textContract0City;
    public Image[] imageContract1City;
    public Text[] textContract1City;
    public Slider[] sliderTime;
    public Image[] imageSliderTime;
    public Slider[] sliderWeight;
    public Image[] imageSliderWeight;
    /// <summary>
    /// Each value is passed as request_idx to RequestToServer and comes back with the reply, so
    /// ResponseFromServer can tell which parser to run.
    /// </summary>
    private enum REQUEST
    {
        GET_ALLIANCE_DATA = 0,
        WITHDRAW_ALLIANCE = 1,
        JOIN_ALLIANCE = 2,
        CANCEL_JOIN_ALLIANCE = 3,
        CHANGE_ALLIANCE_LANGUAGE = 4,
    }

    public GameObject frameWaitingState;
    public Button buttonBiddingAllianceContract;
    public Text textMessage;

    public Button buttonOut;
    public Text textButtonOut;
    public Button buttonBoard;
    public Text textButtonBoard;
    public Button buttonPassContract;
    public Text textButtonPassContract;
    public Image imagePassContractNum;
    public Text textPassContractNum;
    public Button buttonJoinAllinace;
    public Text textButtonJoinAllinace;

    public GameObject objNewAlliancePost;
    public Sprite[] spritePosition;

    [HideInInspector]
    public string alliance_name;
    private int alliance_level = 0;
    private int alliance_exp = 0;
    private int alliance_point = 0;
    [HideInInspector]
    public string alliance_notice;
    private int alliance_member_num = 0;
    private int alliance_waiting_member_num = 0;
    private int alliance_language = 0;
    private int select_alliance_language = 0;
    [HideInInspector]
    public int pass_contract_num = 0;
    [HideInInspector]
    public int[] sub_master_permission;
    /// <summary>
    /// 3 for the master, 2 for the sub-master, 1 for a member, 0 for an applicant still waiting,
    /// and -1 when the user is not in the member list. updateView and the button handlers branch on
    /// these values.
    /// </summary>
    public int user_position = 0;

    public int selected_member_list_idx = 0;

    /// <summary>
    /// Holds exactly two contract slots, created in Start. The parser and updateView index them
    /// directly, so the server must never send more than two contracts.
    /// </summary>
    private Global.alliance_contract[] alliance_contract;

    /// <summary>
    /// Bidding on an alliance contract stays disabled until the count of non-waiting members
    /// reaches this value.
    /// </summary>
    private const int MinMemberNumForAllianceContract = 3;

    /// <summary>
    /// One parsed member row. position is derived on the client from the master and sub-master ids
    /// and a flag token, not read directly from the reply.
    /// </summary>
    public class alliance_member
    {
        public int user_idx;
        public string company_name;
        public string nickname;
        public int license;
        public int total_ship;
        public long total_ship_weight;
        public int language;
        public long play_time;
        public int position;
        public bool is_online;
        public long login_time;
        public long company_value;
        public int channel;
    }
    /// <summary>
    /// Filled only by the GET_ALLIANCE_DATA parser and reordered in place by GetOrder, so list
    /// indices follow position rank after every sort.
    /// </summary>
    public System.Collections.Generic.List<alliance_member> AllianceMembers = new System.Collections.Generic.List<alliance_member>();

    /// <summary>
    /// Display names indexed by alliance_language, filled in setLang. A language value outside 0..6
    /// would throw in updateView.
    /// </summary>
    string[] stringLang = new string[7];

    /// <summary>
    /// Registers this view globally, allocates the permission and contract arrays the parser writes
    /// into, and keeps the panel hidden until the first data reply turns it on.
    /// </summary>
    void Start () {
        g.alliance_vc = this;

        sub_master_permission = new int[6];
        
        alliance_contract = new Global.alliance_contract[2];
        for (int i=0; i<alliance_contract.Length; i++)
        {
            alliance_contract[i] = new Global.alliance_contract();
        }

        Panel.SetActive(false);
        setLang();

        // The fields are joined with the same "` " separator the replies are split on. This
        // request carries no request id, unlike the action requests.
        string param = string.Format(
            "{0}` {1}` {2}` {3}",
            g.gl.SelectedAllianceIdx,
            g.gl.CurrentTime,
            g.gl.UserID,
            g.gl.Passwd
            );
        RequestToServer("alliance/get_alliance_data_1.php", param, true, (int)REQUEST.GET_ALLIANCE_DATA);
    }

    /// <summary>
    /// Dispatches on request_idx. Each branch treats the reply as successful only when its last
    /// token, or the whole content for the language change, equals the expected status string. Any
    /// other reply goes to ShowNetworkErrorMessage, and the view state is left unchanged.
    /// </summary>
    protected override void ResponseFromServer(string content, int request_idx)
    {
        if (request_idx == (int)REQUEST.GET_ALLIANCE_DATA)
        {
            int index = 0;
            // Tokens are read strictly in order through index, so the server field order must
            // match this parser exactly. A missing or extra field shifts every later read.
            string[] tokens = Regex.Split(content, "` ");

            if (tokens[tokens.Length - 1].Equals("get_alliance_data_ok"))
            {
                g.gl.User.alliance_id = int.Parse(tokens[index++]);
                alliance_name = tokens[index++];
                int master = int.Parse(tokens[index++]);
                int sub_master = int.Parse(tokens[index++]);
                alliance_language = int.Parse(tokens[index++]);
                int sub_master_check = int.Parse(tokens[index++]);
                alliance_point = int.Parse(tokens[index++]);
                alliance_level = int.Parse(tokens[index++]);
                alliance_notice = tokens[index++];
                // Both member counts are reset here and are rebuilt by updateView from the
                // positions.
                AllianceMembers.Clear();
                alliance_member_num = 0;
                alliance_waiting_member_num = 0;
                // Each member takes twelve tokens. The seventh (temp) is not stored but decides
                // whether a non-officer counts as a member (1) or a waiting applicant (0).
                int nscene = int.Parse(tokens[index++]);
                for (int i = 0; i < nscene; i++)
                {
                    AllianceMembers.Add(new alliance_member());
                    AllianceMembers[i].user_idx = int.Parse(tokens[index++]);
                    AllianceMembers[i].channel = int.Parse(tokens[index++]);
                    AllianceMembers[i].nickname = tokens[index++];
                    AllianceMembers[i].company_name = tokens[index++];
                    AllianceMembers[i].company_value = long.Parse(tokens[index++]);
                    AllianceMembers[i].play_time = long.Parse(tokens[index++]);
                    int temp = int.Parse(tokens[index++]);
                    AllianceMembers[i].total_ship = int.Parse(tokens[index++]);
                    AllianceMembers[i].license = int.Parse(tokens[index++]);
                    // Both login_time and contract start_time are scaled by 100 before being
                    // compared with g.gl.CurrentServerTime.
                    AllianceMembers[i].login_time = long.Parse(tokens[index++])*100;
                    AllianceMembers[i].language = int.Parse(tokens[index++]);
                    AllianceMembers[i].total_ship_weight = long.Parse(tokens[index++]);
                    // A member counts as online when fewer than 180 units have passed between the
                    // last login and the current server time.
                    AllianceMembers[i].is_online = DateFunc.getTimeInterval(AllianceMembers[i].login_time, g.gl.CurrentServerTime) < 180;

                    // Rank is checked in priority order: the master id wins over the sub-master
                    // id, and both win over the flag. For example, a user whose id matches master
                    // gets 3 even if temp is 0.
                    if (AllianceMembers[i].user_idx == master)
                    {
                        AllianceMembers[i].position = 3;
                    }
                    else if (AllianceMembers[i].user_idx == sub_master)
                    {
                        AllianceMembers[i].position = 2;
                    }
                    else if (temp > 0)
                    {
                        AllianceMembers[i].position = 1;
                    }
                    else
                    {
                        AllianceMembers[i].position = 0;
                    }
                }

                // User progress is gathered into local arrays and published to g.gl only when this
                // alliance is the user's own.
                Global.user_alliance_contract[] user_alliance_contract = new Global.user_alliance_contract[2];
                for (int i = 0; i < user_alliance_contract.Length; i++)
                {
                    user_alliance_contract[i] = new Global.user_alliance_contract();
                }
                nscene = int.Parse(tokens[index++]);
                for (int i = 0; i < nscene; i++)
                {
                    alliance_contract[i].idx = int.Parse(tokens[index++]);
                    alliance_contract[i].port_from = int.Parse(tokens[index++]);
                    alliance_contract[i].port_to = int.Parse(tokens[index++]);
                    alliance_contract[i].item = int.Parse(tokens[index++]);
                    alliance_contract[i].status = int.Parse(tokens[index++]);
                    alliance_contract[i].period = int.Parse(tokens[index++]);
                    alliance_contract[i].weight = int.Parse(tokens[index++]);
                    alliance_contract[i].fare = int.Parse(tokens[index++]);
                    alliance_contract[i].start_time = long.Parse(tokens[index++])*100;
                    alliance_contract[i].complete_weight = int.Parse(tokens[index++]);
                    // end_time is the start plus period days, at 86400 per day. For example, a
                    // period of 2 adds 172800, and updateView treats the contract as running until
                    // the server time passes that end.
                    alliance_contract[i].end_time = DateFunc.getTimeSince(alliance_contract[i].start_time, alliance_contract[i].period * 86400);

                    user_alliance_contract[i].idx = int.Parse(tokens[index++]);
                    user_alliance_contract[i].complete_weight = int.Parse(tokens[index++]);
                    user_alliance_contract[i].hold = int.Parse(tokens[index++]);
                }

                pass_contract_num = 0;
                // Each pass-contract entry has three tokens: two port indices and a container
                // value. The entry is counted only when both ports exist and have a pier for that
                // container class.
                int passContractCount = int.Parse(tokens[index++]);
                for (int i = 0; i < passContractCount; i++)
                {
                    int dockingTable0 = int.Parse(tokens[index++]);
                    int dockingTable1 = int.Parse(tokens[index++]);
                    int container = int.Parse(tokens[index++]);

                    // Integer division maps the container value to a pier_level slot. For example,
                    // 65 / 30 = 2, so pier_level[2] is checked on both ports.
                    int container_idx = container / 30;

                    if (g.gl.PortInfo[dockingTable0].exist == 1 && g.gl.PortInfo[dockingTable1].exist == 1)
                    {
                        if (g.gl.PortInfo[dockingTable0].pier_level[container_idx] > 0 && g.gl.PortInfo[dockingTable1].pier_level[container_idx] > 0)
                        {
                            pass_contract_num++;
                        }
                    }
                }

                // Global contract, level and level-up state change only when the shown alliance is
                // the user's own. Viewing another alliance leaves g.gl untouched.
                if (g.gl.User.alliance_id == g.gl.SelectedAllianceIdx)
                {
                    g.gl.AllianceContractNum = g.gl.UserAllianceContractNum = nscene;
                    for (int i = 0; i < g.gl.AllianceContractNum; i++)
                    {
                        g.gl.AllianceContract[i] = alliance_contract[i];
                        g.gl.UserAllianceContract[i] = user_alliance_contract[i];
                    }

                    // AllianceLevelUpVC shows the discounts of User.alliance_level.
                    g.gl.User.alliance_level = alliance_level;
                    // The last level seen on this device is kept in PlayerPrefs. The level-up view
                    // appears only when the level rose above that stored value and is above 1. The
                    // level is stored afterwards, so the view appears once per increase.
                    int level = PlayerPrefs.GetInt("ALLIANCE_LEVEL", 0);
                    if (alliance_level > level && alliance_level > 1)
                    {
                        GameObject instance = UnityEngine.Object.Instantiate(Resources.Load("SubView/Alliance/AllianceLevelUpVC")) as GameObject;
                    }
                    PlayerPrefs.SetInt("ALLIANCE_LEVEL", alliance_level);
                }

                // The user's rank starts at -1 and stays there if they are not listed, which sends
                // updateView to its non-member branch.
                user_position = -1;
                for (int i = 0; i < AllianceMembers.Count; i++)
                {
                    if (AllianceMembers[i].user_idx == g.gl.User.user_idx)
                    {
                        user_position = AllianceMembers[i].position;
                    }
                }

                // Each bit i of sub_master_check becomes one flag. For example, 5 (binary 101)
                // gives flags 1, 0, 1, 0, 0, 0, so the sub-master may edit the notice but not bid.
                for (int i = 0; i < 6; i++)
                {
                    sub_master_permission[i] = (sub_master_check >> i) & 1;
                }

                if (g.alliance_list_vc != null)
                {
                    g.alliance_list_vc.gameObject.SetActive(false);
                }

                // The panel is shown only after a successful parse. The scroll view gets the
                // member count and the order from GetOrder, which also sorts the list before
                // updateView reads it.
                Panel.SetActive(true);
                scrollViewAllianceMember.Init(this, 12, AllianceMembers.Count, GetOrder());
                updateView();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        // 가입신청
        else if (request_idx == (int)REQUEST.JOIN_ALLIANCE)
        {
            string[] tokens = Regex.Split(content, "` ");

            if (tokens[tokens.Length - 1].Equals("join_alliance_ok"))
            {
                // A pending application is kept as the negated alliance id, which makes
                // alliance_id non-zero. updateView therefore hides the join button for every other
                // alliance while the application is pending.
                g.gl.User.alliance_id = -g.gl.SelectedAllianceIdx;
                ShowMessageBox(2, 234);

                updateView();

                if (g.alliance_list_vc != null)
                {
                    g.alliance_list_vc.updateView();
                }
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        // 가입신청 취소
        else if (request_idx == (int)REQUEST.CANCEL_JOIN_ALLIANCE)
        {
            string[] tokens = Regex.Split(content, "` ");

            // Cancelling an application uses the withdraw endpoint and checks for its status
            // string. The user ends with no alliance, and this view hands control back to the
            // alliance list.
            if (tokens[tokens.Length - 1].Equals("withdraw_alliance_ok"))
            {
                g.gl.User.alliance_id = 0;

                g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
                if (g.alliance_list_vc != null)
                {
                    g.alliance_list_vc.updateView();
                    g.alliance_list_vc.gameObject.SetActive(true);
                }
                Destroy(gameObject);
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int)REQUEST.WITHDRAW_ALLIANCE)
        {
            int index = 0;
            string[] tokens = Regex.Split(content, "` ");

            if (tokens[tokens.Length - 1].Equals("withdraw_alliance_ok"))
            {
                // Leaving clears the user's alliance membership, level and contract counts. Each
                // global contract slot has its idx zeroed.
                g.gl.User.alliance_id = 0;
                g.gl.User.alliance_level = 0;

                g.gl.AllianceContractNum = 0;
                g.gl.UserAllianceContractNum = 0;
                for (int i = 0; i < g.gl.AllianceContract.Length; i++)
                {
                    g.gl.AllianceContract[i].idx = 0;
                }
                for (int i = 0; i < g.gl.UserAllianceContract.Length; i++)
                {
                    g.gl.UserAllianceContract[i].idx = 0;
                }

                // The reply lists the long contracts the server still keeps: a count followed by
                // that many indices.
                int longContractCount = int.Parse(tokens[index++]);
                int[] longContractIndex = new int[longContractCount];

                for (int i = 0; i < longContractCount; i++)
                {
                    longContractIndex[i] = int.Parse(tokens[index++]);
                }

                // LongContract 중 alliance_id 가 -#인것 제거하기
                {
                    // 얼라이언스에 있는 동안 device1에서 장기계약을 얼라이언스 계약으로 체결하면
                    // device2에서는 아직 알람이 뜨지 않은 상태기 때문에 device2에서 체결을 대상으로
                    // alarm 을 삭제할 때 해당 알람을 지우지 못하게 된다.
                    // device1에서 얼라이언스 체결시에는 알람을 지우지 않는다.
                    // device1에서 얼라이언스 탈퇴시에는 al:삭제하고
                    // 보낸 데이터를 가지고 device2 에서 장기계약을 제거하로록 한다.

                    for (int i = g.gl.UserLongContractNum - 1; i >= 0; i--)
                    {
                        if(g.gl.UserLongContract[i].alliance_id > 0)
                        {
                            bool isDelete = true; // al, lc 에 남아는 알람을 삭제해야 하면 true
                            for (int j=0; j< longContractCount; j++)
                            {
                                if (g.gl.UserLongContract[i].idx == longContractIndex[j])
                                {
                                    isDelete = false;
                                    break;
                                }
                            }

                            if (isDelete == true)
                            {
                                // Alarms are also scanned backward so RemoveAt does not skip
                                // entries. Only alarms with msg_index up to 6 whose first argument
                                // matches the contract idx are removed.
                                for (int j = g.gl.Alarm.Count - 1; j >= 0; j--)
                                {
                                    if (g.gl.Alarm[j].msg_index <= 6)
                                    {
                                        if (g.gl.Alarm[j].arg[0] == g.gl.UserLongContract[i].idx)
                                        {
                                            g.gl.Alarm.RemoveAt(j);
                                        }
                                    }
                                }

                                // Removes entry i by shifting the later entries down one place.
                                // The slot past the new count keeps a stale copy, which the count
                                // hides.
                                for (int j = i; j < g.gl.UserLongContractNum - 1; j++)
                                {
                                    g.gl.UserLongContract[j] = g.gl.UserLongContract[j + 1];
                                }
                                g.gl.UserLongContractNum--;
                            }
                        }
                    }
                    // 장기계약 중에 얼라이언스 장기계약 -# 으로 바꾸기
                    for (int i = 0; i < g.gl.UserLongContractNum; i++)
                    {
                        if (g.gl.UserLongContract[i].alliance_id > 0)
                        {
                            g.gl.UserLongContract[i].alliance_id = -g.gl.UserLongContract[i].alliance_id;
                        }
                    }
                }

                ShowMessageBox(1, 226);
                // The subview manager is told about the close before the object is destroyed. The
                // list view is refreshed and shown again if it exists.
                g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
                if (g.alliance_list_vc != null)
                {
                    g.alliance_list_vc.updateView();
                    g.alliance_list_vc.gameObject.SetActive(true);
                }
                Destroy(gameObject);
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int)REQUEST.CHANGE_ALLIANCE_LANGUAGE)
        {
            // This reply is compared as a whole string, not split into tokens. The chosen language
            // is committed only here, so a failed request leaves the shown language unchanged.
            if (content.Equals("change_alliance_language_ok"))
            {
                alliance_language = select_alliance_language;
                updateView();

                if (g.alliance_list_vc != null)
                {
                    // The list view's copy of the user's alliance is patched in place, and its
                    // scroll view is redrawn so both views show the same language.
                    for (int i = 0; i < g.alliance_list_vc.Alliance.Count; i++)
                    {
                        if (g.gl.User.alliance_id == g.alliance_list_vc.Alliance[i].idx)
                        {
                            g.alliance_list_vc.Alliance[i].language = alliance_language;
                            g.alliance_list_vc.scrollView.UpdateScrollView();
                            break;
                        }
                    }
                }
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }

    /// <summary>
    /// Sorts AllianceMembers in place by position, highest first, then returns the identity order
    /// 0..n-1. The returned order is only correct because the list itself was reordered. List.Sort
    /// is not stable, so members of equal rank may change places between calls.
    /// </summary>
    private int[] GetOrder()
    {
        int[] order = new int[AllianceMembers.Count];
        AllianceMembers.Sort((x, y) => { if (x.position > y.position) return -1; else if (x.position < y.position) return 1; else return 0; });
        for (int i = 0; i < order.Length; i++) order[i] = i;
        return order;
    }

    /// <summary>
    /// The stringLang order must match the server's language numbers, because alliance_language and
    /// btn_idx index it directly.
    /// </summary>
    public void setLang()
    {
        stringLang[0] = "한국어";
        stringLang[1] = "English";
        stringLang[2] = "Español";
        stringLang[3] = "Deutsch";
        stringLang[4] = "簡体";
        stringLang[5] = "繁体";
        stringLang[6] = "日本語";

        textTitle.text = g.sub_lang.getString("alliance");
        textShipDiscountText.text = g.sub_lang.getString("ship_discount");
        textFuelDiscountText.text = g.sub_lang.getString("fuel_discount");
        textNoticeText.text = g.sub_lang.getString("announcement");
        textAllianceLanguageText.text = g.sub_lang.getString("alliance_language");
        textMemberListText.text = g.sub_lang.getString("member_list");
        textCompanyNameText.text = g.sub_lang.getString("company_name");
        textOnlineText.text = g.sub_lang.getString("online");
        textAllianceContractText.text = g.sub_lang.getString("alliance_contract");
        textButtonOut.text = g.sub_lang.getString("out_alliance"); 
        textButtonBoard.text = g.sub_lang.getString("alliance_board");
        textButtonPassContract.text = g.sub_lang.getString("pass_contract");
    }

    /// <summary>
    /// Redraws the whole panel from the fields and recounts members by position. The contract area
    /// shows a countdown and progress sliders while contract 0 is running, and otherwise the
    /// bidding prompt. Buttons are then shown or hidden per user_position.
    /// </summary>
    public void updateView()
    {
        textAllianceLevel.text = string.Format("Lv {0}", alliance_level);
        textAllianceName.text = alliance_name;

        // The experience bar fills toward the next level's point total. At the top level it uses
        // the last table entry. For example, with a 10-entry table and level 9, index 10 is out of
        // range, so entry 9 is used.
        if (alliance_level + 1 < g.gl.AllianceLevelInfo.Length)
        {
            sliderAllianceExp.maxValue = g.gl.AllianceLevelInfo[alliance_level + 1].point;
        }
        else
        {
            sliderAllianceExp.maxValue = g.gl.AllianceLevelInfo[g.gl.AllianceLevelInfo.Length - 1].point;
        }
        sliderAllianceExp.value = alliance_point;
        textAlliancePoint.text = Currency.currency(alliance_point);

        textShipDiscount.text = string.Format("{0}%", g.gl.AllianceLevelInfo[alliance_level].ship_price_discount);
        textFuelDiscount.text = string.Format("{0}%", g.gl.AllianceLevelInfo[alliance_level].fuel_price_discount);

        textNotice.text = alliance_notice;
        // The notice box grows to the text height plus a 20 margin. Vertical scrolling is turned
        // on only when the viewport is shorter than that height.
        rectNotice.sizeDelta = new Vector2(rectNotice.rect.width, textNotice.preferredHeight + 20);

        if (scrollNotice.GetComponent<RectTransform>().rect.height < textNotice.preferredHeight + 20)
        {
            scrollNotice.GetComponent<ScrollRect>().vertical = true;
        }
        else
        {
            scrollNotice.GetComponent<ScrollRect>().vertical = false;
        }

        alliance_waiting_member_num = 0;
        alliance_member_num = 0;
        for (int i = 0; i < AllianceMembers.Count; i++)
        {
            // Position 0 marks an applicant, so only ranks 1 to 3 count toward the member total
            // shown against MaxAllianceMemberNum.
            if (AllianceMembers[i].position == 0)
            {
                alliance_waiting_member_num++;
            }
            else
            {
                alliance_member_num++;
            }
        }
        textMember.text = string.Format("{0} / {1}", alliance_member_num, g.gl.MaxAllianceMemberNum);

        textWaitingMember.text = alliance_waiting_member_num.ToString();
        if (alliance_waiting_member_num > 0)
        {
            imageNewJoin.gameObject.SetActive(true);
        }
        else
        {
            imageNewJoin.gameObject.SetActive(false);
        }
        textAllianceLanguage.text = stringLang[alliance_language];

        scrollViewAllianceMember.SetItemOrder(GetOrder());

        // Only contract 0's end time decides whether the running state is shown. The loop below
        // still fills both contract slots.
        if (alliance_contract[0].end_time > g.gl.CurrentServerTime)
        {
            frameRunningState.SetActive(true);
            frameWaitingState.SetActive(false);
            buttonAllianceContractDetail.gameObject.SetActive(true);

            long diffTime = DateFunc.getTimeInterval(g.gl.CurrentServerTime, alliance_contract[0].end_time);
            // diffTime is the remaining seconds. For example, 90061 shows as 1 day 01:01:01, while
            // anything under 86400 shows as hh:mm:ss only.
            if (diffTime >= 86400)
            {
                textTimer.text = string.Format("{0} {1} {2:00}:{3:00}:{4:00}", diffTime / 86400, g.sub_lang.getString("day"), (diffTime % 86400) / 3600, (diffTime % 3600) / 60, ((diffTime % 3600) % 60));
            }
            else
            {
                textTimer.text = string.Format("{0:00}:{1:00}:{2:00}", diffTime / 3600, (diffTime % 3600) / 60, ((diffTime % 3600) % 60));
            }

            for (int i = 0; i < 2; i++)
            {
                imageItem[i].sprite = g.gl.ContractItem[alliance_contract[i].item];

                if (i == 0)
                {
                    imageContract0City[0].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[alliance_contract[i].port_from].country_idx);
                    textContract0City[0].text = g.gl.PortInfo[alliance_contract[i].port_from].name;
                    imageContract0City[1].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[alliance_contract[i].port_to].country_idx);
                    textContract0City[1].text = g.gl.PortInfo[alliance_contract[i].port_to].name;
                }
                else
                {
                    imageContract1City[0].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[alliance_contract[i].port_from].country_idx);
                    textContract1City[0].text = g.gl.PortInfo[alliance_contract[i].port_from].name;
                    imageContract1City[1].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[alliance_contract[i].port_to].country_idx);
                    textContract1City[1].text = g.gl.PortInfo[alliance_contract[i].port_to].name;
                }

                // The time bar is the elapsed share of the period. For example, a 2-day period
                // (172800) with 43200 left gives 0.75. The weight bar is completed over required
                // weight. With 300 of 1000 done (0.3), time has run ahead of delivery and the
                // weight bar turns red.
                sliderTime[i].value = ((float)alliance_contract[i].period * 24f * 3600f - diffTime) / ((float)alliance_contract[i].period * 24f * 3600f);
                sliderWeight[i].value = (float)alliance_contract[i].complete_weight / (float)alliance_contract[i].weight;

                if (sliderTime[i].value > sliderWeight[i].value)
                {
                    imageSliderWeight[i].color = Color.red;
                }
                else
                {
                    imageSliderWeight[i].color = Color.cyan;
                }
            }
        }
        else
        {
            frameRunningState.SetActive(false);
            frameWaitingState.SetActive(true);

            // Bidding is offered to the master, and to the sub-master only when permission flag 1
            // is set. It is enabled only once the member count reaches
            // MinMemberNumForAllianceContract. Everyone else sees the no-contract message.
            if (user_position == 3)
            {
                if (alliance_member_num < MinMemberNumForAllianceContract)
                {
                    buttonBiddingAllianceContract.enabled = false;
                    textMessage.text = string.Format(g.sub_lang.getString("min_member_num_for_alliance_contract"), MinMemberNumForAllianceContract);
                }
                else
                {
                    buttonBiddingAllianceContract.enabled = true;
                    textMessage.text = g.sub_lang.getString("bidding_alliance_contract");
                }
            }
            else if (user_position == 2 && sub_master_permission[1] > 0)
            {
                if (alliance_member_num < MinMemberNumForAllianceContract)
                {
                    buttonBiddingAllianceContract.enabled = false;
                    textMessage.text = string.Format(g.sub_lang.getString("min_member_num_for_alliance_contract"), MinMemberNumForAllianceContract);
                }
                else
                {
                    buttonBiddingAllianceContract.enabled = true;
                    textMessage.text = g.sub_lang.getString("bidding_alliance_contract");
                }
            }
            else
            {
                buttonBiddingAllianceContract.enabled = false;
                textMessage.text = g.sub_lang.getString("none_alliance_contract");
            }
        }

        objNewAlliancePost.SetActive(g.gl.IsNewAlliancePost);

        // The rename button is hidden first and shown again only for the master. In the master
        // branch, the notice and language buttons are not touched and keep whatever state they
        // already have.
        buttonChangeAllianceName.gameObject.SetActive(false);
        if (user_position == 3)
        {
            buttonChangeAllianceName.gameObject.SetActive(true);

            buttonJoinAllinace.gameObject.SetActive(false);
            if (pass_contract_num > 0)
            {
                imagePassContractNum.gameObject.SetActive(true);
                textPassContractNum.text = pass_contract_num.ToString();
            }
            else
            {
                imagePassContractNum.gameObject.SetActive(false);
            }
        }
        else if (user_position == 2)
        {
            if (sub_master_permission[2] > 0)
            {
                buttonEditNotice.gameObject.SetActive(true);
            }
            else
            {
                buttonEditNotice.gameObject.SetActive(false);
            }

            if (sub_master_permission[4] > 0)
            {
                buttonChangeAllianceLanguage.gameObject.SetActive(true);
            }
            else
            {
                buttonChangeAllianceLanguage.gameObject.SetActive(false);
            }

            buttonJoinAllinace.gameObject.SetActive(false);
            if (pass_contract_num > 0)
            {
                imagePassContractNum.gameObject.SetActive(true);
                textPassContractNum.text = pass_contract_num.ToString();
            }
            else
            {
                imagePassContractNum.gameObject.SetActive(false);
            }
        }
        else if (user_position == 1)
        {
            buttonEditNotice.gameObject.SetActive(false);
            buttonJoinAllinace.gameObject.SetActive(false);
            buttonChangeAllianceLanguage.gameObject.SetActive(false);
            if (pass_contract_num > 0)
            {
                imagePassContractNum.gameObject.SetActive(true);
                textPassContractNum.text = pass_contract_num.ToString();
            }
            else
            {
                imagePassContractNum.gameObject.SetActive(false);
            }
        }
        else if (user_position == 0) // 가입 대기중
        {
            objNewAlliancePost.SetActive(false);
            buttonEditNotice.gameObject.SetActive(false);
            buttonOut.gameObject.SetActive(false);
            buttonBoard.gameObject.SetActive(false);
            buttonPassContract.gameObject.SetActive(false);
            buttonAllianceContractDetail.gameObject.SetActive(false);
            textButtonJoinAllinace.text = g.sub_lang.getString("cancel_join_alliance");
            buttonChangeAllianceLanguage.gameObject.SetActive(false);
        }
        else // 가입 안함
        {
            objNewAlliancePost.SetActive(false);
            buttonEditNotice.gameObject.SetActive(false);
            buttonOut.gameObject.SetActive(false);
            buttonBoard.gameObject.SetActive(false);
            buttonPassContract.gameObject.SetActive(false);
            buttonAllianceContractDetail.gameObject.SetActive(false);
            buttonChangeAllianceLanguage.gameObject.SetActive(false);
            // Join is offered only when the user has no alliance and no pending application, since
            // a pending one is stored as a negative id. It is disabled when members plus
            // applicants already reach MaxAllianceMemberNum.
            if (g.gl.User.alliance_id == 0) // 모든 얼라이언스 가입 상태가 -#이면 안됨, 소속된 얼라이언스가 없을 때만 가입 버튼 활성화 조건 추가
            {
                buttonJoinAllinace.gameObject.SetActive(true);
                if (alliance_member_num + alliance_waiting_member_num >= g.gl.MaxAllianceMemberNum)
                {
                    SetGui.SetButtonDisable(buttonJoinAllinace);
                }
                else
                {
                    SetGui.SetButtonEnable(buttonJoinAllinace);
                }
            }
            else
            {
                buttonJoinAllinace.gameObject.SetActive(false);
            }
            textButtonJoinAllinace.text = g.sub_lang.getString("join_alliance");
        }
    }

    /// <summary>
    /// Refreshes only the countdown text and the two time bars from contract 0's end time. The
    /// weight bars and their colours keep their last values until updateView runs again.
    /// </summary>
    public void updateContractDueTimer()
    {
        long diffTime = DateFunc.getTimeInterval(g.gl.CurrentServerTime, alliance_contract[0].end_time);
        if (diffTime >= 86400)
        {
            textTimer.text = string.Format("{0} {1} {2:00}:{3:00}:{4:00}", diffTime / 86400, g.sub_lang.getString("day"), (diffTime % 86400) / 3600, (diffTime % 3600) / 60, ((diffTime % 3600) % 60));
        }
        else
        {
            textTimer.text = string.Format("{0:00}:{1:00}:{2:00}", diffTime / 3600, (diffTime % 3600) / 60, ((diffTime % 3600) % 60));
        }

        for (int i = 0; i < 2; i++)
        {
            sliderTime[i].value = ((float)alliance_contract[i].period * 24f * 3600f - diffTime) / ((float)alliance_contract[i].period * 24f * 3600f);
        }
    }

    /// <summary>
    /// Pulls the two global contract slots into this view without redrawing. A caller must call
    /// updateView afterwards to show them.
    /// </summary>
    public void updateAllianceContract()
    {
        alliance_contract[0] = g.gl.AllianceContract[0];
        alliance_contract[1] = g.gl.AllianceContract[1];
    }

    /// <summary>
    /// Applies a point change, which may be negative, locally and redraws everything instead of
    /// asking the server again.
    /// </summary>
    public void updateAlliancePoint(int point_diff)
    {
        alliance_point += point_diff;

        updateView();
    }
    public void OnChangeAllianceName()
    {
        GameObject popup = UnityEngine.Object.Instantiate(Resources.Load("Subview/Title/RegisterNicknameVC")) as GameObject;
        RegisterNicknameVC registerNicknameVC = popup.GetComponent<RegisterNicknameVC>();
        registerNicknameVC.InitView(RegisterNicknameVC.USE_CASE.AllianceName);
    }

    /// <summary>
    /// Toggles the language picker. The server request is sent only when a language is picked in
    /// OnSelectAllianceLanguage.
    /// </summary>
    public void OnSetAllianceLanguage()
    {
        g.gl.PlayEffect(SFX.NORMAL_BUTTON);

        FrameSelectLanguage.SetActive(!FrameSelectLanguage.activeSelf);
    }

    /// <summary>
    /// btn_idx becomes the pending language and must be a valid stringLang index. alliance_language
    /// changes only when the server confirms.
    /// </summary>
    public void OnSelectAllianceLanguage(int btn_idx)
    {
        g.gl.PlayEffect(SFX.NORMAL_BUTTON);

        FrameSelectLanguage.SetActive(false);

        select_alliance_language = btn_idx;

        string param = string.Format(
            "{0}` {1}` {2}` {3}` {4}",
            Global.GetRequestID(),
            select_alliance_language,
            g.gl.CurrentTime,
            g.gl.UserID,
            g.gl.Passwd
            );
        RequestToServer("alliance/change_alliance_language.php", param, true, (int)REQUEST.CHANGE_ALLIANCE_LANGUAGE);
    }

    public void OnEditAllianceNotice()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        UnityEngine.Object.Instantiate(Resources.Load("Subview/Alliance/AllianceNoticeVC"));
    }

    /// <summary>
    /// An applicant (position 0) is asked to confirm cancelling with message 228. Others are asked
    /// to confirm joining with message 227 only if their trust reaches g.gl.JoinAllianceTrust;
    /// otherwise message 244 shows the required value.
    /// </summary>
    public void OnJoinAlliance()
    {
        if (user_position == 0)
        {
            ShowMessageBox(3, 228);
        }
        else if (g.gl.JoinAllianceTrust <= g.gl.User.trust)
        {
            ShowMessageBox(3, 227);
        }
        else
        {
            ShowMessageBox(2, 244, g.gl.JoinAllianceTrust.ToString());
        }
    }

    public void OnWithDraw()
    {
        // A master may leave only if a sub-master exists to take over or they are the only member.
        // For example, a master with three members and no sub-master gets message 237 and nothing
        // is sent.
        if (user_position == 3)
        {
            // 부사령관이 있는지 확인하는 플래그
            bool subMaster = false;
            for (int i = 0; i < AllianceMembers.Count; i++)
            {
                if (AllianceMembers[i].position == 2)
                {
                    subMaster = true;
                    break;
                }
            }
            if (!subMaster && alliance_member_num > 1)
            {
                ShowMessageBox(1, 237); // 사령관이 승계해야 얼라이언스 탈퇴 가능
                return;
            }
        }
        ShowMessageBox(3, 225); // # 를 탈퇴하시겠습니까? 확인/취소
    }

    public void OnAllianceBoard()
    {
        UnityEngine.Object.Instantiate(Resources.Load("Subview/Alliance/AllianceBoardVC"));
    }

    public void OnPassContractList()
    {
        UnityEngine.Object.Instantiate(Resources.Load("Subview/Alliance/AlliancePassContractListVC"));
    }

    public void OnAllianceContractState()
    {
        UnityEngine.Object.Instantiate(Resources.Load("Subview/Alliance/AllianceContractStateVC"));
    }

    public void OnBiddingAllianceContract()
    {
        UnityEngine.Object.Instantiate(Resources.Load("Subview/Alliance/AllianceContractListVC"));
    }


    /// <summary>
    /// Maps confirmed message boxes to requests: 227 sends the join request, and 228 and 225 both
    /// call the withdraw endpoint. They are told apart only by the request index, which picks the
    /// reply handling: cancel-application or full withdrawal.
    /// </summary>
    override protected void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);

        if(message_index == 227)
        {
            string param = string.Format("{0}` {1}` {2}` {3}` {4}",
                Global.GetRequestID(), 
                g.gl.SelectedAllianceIdx,
                g.gl.CurrentTime,
                g.gl.UserID,
                g.gl.Passwd
                );
            RequestToServer("alliance/join_alliance.php", param, true, (int)REQUEST.JOIN_ALLIANCE);
        }
        else if (message_index == 228)
        {
            string param = string.Format("{0}` {1}` {2}` {3}",
                Global.GetRequestID(),
                g.gl.CurrentTime,
                g.gl.UserID,
                g.gl.Passwd
                );
            RequestToServer("alliance/withdraw_alliance.php", param, true, (int)REQUEST.CANCEL_JOIN_ALLIANCE);
        }
        else if (message_index == 225)
        {
            string param = string.Format("{0}` {1}` {2}` {3}",
                Global.GetRequestID(),
                g.gl.CurrentTime,
                g.gl.UserID,
                g.gl.Passwd
                );
            RequestToServer("alliance/withdraw_alliance.php", param, true, (int)REQUEST.WITHDRAW_ALLIANCE);
        }

    }

    /// <summary>
    /// Clears the global reference first, then shows the existing list view or creates and
    /// registers a new one, before closing and destroying this view.
    /// </summary>
    public void OnAllianceList()
    {
        g.alliance_vc = null;

        if (g.alliance_list_vc != null)
        {
            g.alliance_list_vc.gameObject.SetActive(true);
        }
        else
        {
            GameObject popup = UnityEngine.Object.Instantiate(Resources.Load("Subview/Alliance/AllianceListVC")) as GameObject;
            g.game_mgr.AddSubviewId(popup.GetInstanceID());
        }
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }

    /// <summary>
    /// Unlike OnAllianceList, this does not create a list view when none exists. It only shows and
    /// refreshes an existing one.
    /// </summary>
    public void OnClose()
    {
        g.alliance_vc = null;

        if (g.alliance_list_vc != null)
        {
            g.alliance_list_vc.gameObject.SetActive(true);
            g.alliance_list_vc.updateView();
        }

        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }
    public void OnHelp()
    {
        // The help index is set before LoadHelpVC is called.
        g.gl.HelpIdx = 8;

        g.game_mgr.LoadHelpVC(-1);
    }
}
