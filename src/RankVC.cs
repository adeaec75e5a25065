/*
 * Shows a two-tab leaderboard ranked by company value or container traffic. Start registers the
 * instance in g.rank_vc, sets up an empty scroll view and sends one rank request.
 * ResponseFromServer parses the reply into rankInfo, tab_user_num and the player's own figures.
 * GetOrder then turns them into per-row rank positions in data_order, and the scroll view and each
 * RankUnit read these through g.rank_vc. OnChangeSortBy switches tabs and recomputes the order,
 * and OnClose clears the global reference before destroying the view.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Text.RegularExpressions;

public class RankVC : NetworkObject
{
    //인스펙터뷰 제목 텍스트
    public Text textTitle;

    // 인스펙터뷰 탭 이동 버튼
    public RectTransform rectSelectedButton;

    // 인스펙터뷰 레벨, 채널 텍스트
    public Text textSpace;
    public Text textChannel;

    // 인스펙터뷰 버튼 텍스트
    public Text textUserNumber;
    public Text textButtonValue;
    public Text textButtonTraffic;
    public Text textNameText;
    public Text textValueText;
    public Text textShipsText;
    public Text textTrafficText;
    public Text textFinishText;

    // 스크롤 뷰
    public ScrollViewController scrollView;

    // 내 순위 정보 텍스트
    public Text textMyRank;
    public Text textMyName;
    public Text textMyValue;
    public Text textMyShips;
    public Text textMyTraffic;
    public Text textMyFinish;

    int sort_order;
    public int sort_by;     // 순위 정렬 기준 (0:기업가치 / 1:컨테이너 물동량)
    
    // 순위 정보 (정렬기준 = 기업가치 / 컨테이너 물동량)
    public rank_info[,] rankInfo;
    /// <summary>
    /// One leaderboard row. The reply lists its fields in a different order from these
    /// declarations: container_traffic and finish come before total_tons.
    /// </summary>
    public struct rank_info
    {
        public int user_idx;
        public string company_name;
        public string nickname;
        public long company_value;
        public int total_ships;
        public long total_tons;
        public long container_traffic;
        public int finish;
    }
    int userNum;
    int user_num;
    /// <summary>
    /// Row count per tab from the reply. Tab 1 stays 0 after the game ends, because only one tab is
    /// parsed then, and GetOrder sizes data_order from this value.
    /// </summary>
    int[] tab_user_num = new int[2];

    /// <summary>
    /// Anchored positions the tab highlight moves to, indexed by sort_by.
    /// </summary>
    Vector2[] selected_button_pos = new Vector2[2] { new Vector2(195f, -4f), new Vector2(440f, -4f) };
    
    /// <summary>
    /// The player's rank per tab as sent by the server. Entry 0 is overwritten with the locally
    /// computed rank when the player appears in the first tab's rows.
    /// </summary>
    int[] my_rank;
    long my_container_traffic;
    int my_star;
    long my_total_tons;

    // 순위 이미지 오브젝트 인덱스
    public int[] data_order;

    // 서버 요청 종류
    REQUEST request_idx;
    enum REQUEST { GET_RANK };

    [HideInInspector]
    public int selected_unit_idx;   // 선택한 유닛 인덱스

    // 시작
    void Start()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);
        // Set before any row is drawn, because RankUnit reads all of its data through g.rank_vc.
        g.rank_vc = this;

        textSpace.text = string.Empty;
        textChannel.text = string.Empty;
        textUserNumber.text = string.Empty;

        //내 순위 정보 초기화
        textMyRank.text = string.Empty;
        textMyName.text = string.Empty;
        textMyValue.text = string.Empty;
        textMyShips.text = string.Empty;
        textMyTraffic.text = string.Empty;
        textMyFinish.text = string.Empty;

        setLang();

        // InitView runs while each tab's row count is still 0, so the scroll view starts with an
        // empty order until the response arrives.
        InitView();
        my_rank = new int[2];

        // Fixed capacity of 100 rows per tab; the reply writes rows into it by index.
        rankInfo = new rank_info[2, 100];
        for(int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 100; j++)
            {
                rankInfo[i, j] = new rank_info();
            }
        }

        // After the game ends only the first tab is sent, so the container holding the traffic tab
        // button is hidden.
        if (g.gl.IsGameEnd)
            textButtonTraffic.transform.parent.parent.gameObject.SetActive(false);

        getRankInfo();
    }

    //언어 설정
    void setLang()
    {
        textTitle.text = g.sub_lang.getString("ranking");
        textButtonValue.text = g.sub_lang.getString("company_value");
        textButtonTraffic.text = g.sub_lang.getString("volume");
        textNameText.text = g.sub_lang.getString("company_name");
        textValueText.text = g.sub_lang.getString("company_value");
        textShipsText.text = $"{g.sub_lang.getString("total_ships")}/{g.sub_lang.getString("total_tons")}";
        textTrafficText.text = g.sub_lang.getString("container_traffic");
        textFinishText.text = g.sub_lang.getString("point");
    }

    //서버에 순위 정보 요청
    void getRankInfo()
    {
        request_idx = REQUEST.GET_RANK;

        // The fields are joined with the same "` " separator that the reply is later split on.
        string st = string.Format("{0}` {1}` {2}", g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("info/get_rank_1.php", st, true, -1);
    }

    //클라이언트 순위 정보 업데이트
    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.GET_RANK)
        {
            int j = 0;
            string[] st_input = Regex.Split(content, "` ");

            // The reply is accepted only when its last token is get_rank_ok; otherwise the raw
            // content goes to the error message.
            if (st_input[st_input.Length - 1].Equals("get_rank_ok"))
            {
                // Token 0 is skipped. Then come the player's own traffic, the ranks for both tabs,
                // stars and total tons, in that order.
                j++;
                my_container_traffic = long.Parse(st_input[j++]);
                my_rank[0] = int.Parse(st_input[j++]);
                my_rank[1] = int.Parse(st_input[j++]);
                my_star = int.Parse(st_input[j++]);
                my_total_tons = long.Parse(st_input[j++]);

                int my_order = -1;

                //탭(기업가치/컨테이너 물동량)별 순위 정보
                for (int tab_num = (g.gl.IsGameEnd ? 1 : 2), i = 0; i < tab_num; i++)
                {
                    // Each tab starts with its row count, followed by eight tokens per row. When
                    // the game has ended only one tab is read, so j still lands on the trailing
                    // total user count.
                    userNum = int.Parse(st_input[j++]);
                    tab_user_num[i] = userNum;

                    //사용자 수만큼 정보 저장
                    for (int k = 0; k < userNum; k++)
                    {
                        rankInfo[i, k].user_idx = int.Parse(st_input[j++]);
                        rankInfo[i, k].nickname = st_input[j++];
                        rankInfo[i, k].company_name = st_input[j++];
                        rankInfo[i, k].company_value = long.Parse(st_input[j++]);
                        rankInfo[i, k].total_ships = int.Parse(st_input[j++]);
                        rankInfo[i, k].container_traffic = long.Parse(st_input[j++]);
                        rankInfo[i, k].finish = int.Parse(st_input[j++]);
                        rankInfo[i, k].total_tons = long.Parse(st_input[j++]);

                        //내 기업 정보 저장
                        if (g.gl.User.user_idx == rankInfo[i, k].user_idx)
                        {
                            // my_order only records the player's position in the first tab.
                            if(i == 0)
                            {
                                my_order = k;
                            }
                            // The player's own row takes the client's current company value, so
                            // the ranking is computed from that value rather than the server
                            // figure.
                            rankInfo[i, k].company_value = g.gl.User.company_value;
                        }
                    }

                    //랭킹에 없을 때
                    if (my_order == -1 && i == 0)
                    {
                        // If the player is missing from a full first tab but beats the value in
                        // slot 99, that slot is overwritten with the player's data. GetOrder then
                        // ranks it among the other rows.
                        if(userNum >= 100)
                        {
                            if(rankInfo[0, 99].company_value < g.gl.User.company_value)
                            {
                                rankInfo[0, 99].user_idx = g.gl.User.user_idx;
                                rankInfo[0, 99].nickname = g.gl.User.nickname;
                                rankInfo[0, 99].company_name = g.gl.User.company_name;
                                rankInfo[0, 99].company_value = g.gl.User.company_value;
                                rankInfo[0, 99].total_ships = g.gl.User.ship_num;
                                rankInfo[0, 99].container_traffic = my_container_traffic;
                                rankInfo[0, 99].finish = my_star;
                                rankInfo[0, 99].total_tons = my_total_tons;

                                my_order = 99;
                            }
                        }
                    }
                }

                // Total user count, shown beside the user_num label.
                user_num = int.Parse(st_input[j++]);

                // Orders the current tab using the row count parsed for that tab.
                scrollView.SetItemOrder(GetOrder());

                if (my_order >= 0)
                {
                    // Turns the player's zero-based position into the displayed first-tab rank;
                    // for example, data_order[my_order] of 4 shows rank 5.
                    my_rank[0] = data_order[my_order] + 1;
                }
                updateView();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }
    //인스펙터뷰 초기화
    private void InitView()
    {
        scrollView.Init(this, 23, 0, GetOrder());
    }

    //기업가치/컨테이너 물동량 탭에 따라 순위 변경
    private int[] GetOrder()
    {
        // data_order[i] becomes the zero-based rank of row i. Each pair of rows is compared once
        // and the lower row's count goes up, and on a tie the later row's count goes up, so the
        // earlier row ranks first. For example, values 5, 9, 7 give 2, 0, 1, shown as ranks 3, 1,
        // 2. Any sort_by other than 0 or 1 leaves every entry at 0.
        data_order = new int[tab_user_num[sort_by]];
        for (int i = 0; i < data_order.Length; i++) data_order[i] = 0;
        if (sort_by == 0)
        {
            for (int i = 0; i < data_order.Length - 1; i++)
            {
                for (int j = i + 1; j < data_order.Length; j++)
                {
                    if (rankInfo[sort_by, i].company_value < rankInfo[sort_by, j].company_value)
                    {
                        data_order[i]++;
                    }
                    else
                        data_order[j]++;
                }
            }
        }
        else if (sort_by == 1)
        {
            for (int i = 0; i < data_order.Length - 1; i++)
            {
                for (int j = i + 1; j < data_order.Length; j++)
                {
                    if (rankInfo[sort_by, i].container_traffic < rankInfo[sort_by, j].container_traffic)
                    {
                        data_order[i]++;
                    }
                    else
                        data_order[j]++;
                }
            }
        }
        return data_order;
    }

    //업데이트 화면
    public void updateView()
    {
        // Redraws the visible rows before the header and own-rank labels are refreshed.
        scrollView.UpdateScrollView();

        //레벨, 채널 텍스트
        if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY)
            textSpace.text = $"{g.sub_lang.getString("space")} {g.gl.SpaceNum}";
        else
            textSpace.text = string.Empty;

        textChannel.text = $"{g.sub_lang.getString("channel")} {g.gl.ChannelNum}";
        textUserNumber.text = $"{g.sub_lang.getString("user_num")} : {user_num}";

        //내 순위 정보
        textMyRank.text = my_rank[sort_by].ToString();
        textMyName.text = g.gl.User.company_name;
        // Company value is divided by 1000 and cast to int before formatting, then given the K
        // suffix; for example, 2,500,000 becomes 2500.
        textMyValue.text = $"{Currency.currencyL((int)(g.gl.User.company_value / 1000))}K";
        textMyShips.text = $"{g.gl.User.ship_num} / {Currency.currency(my_total_tons)} ton";
        textMyTraffic.text = $"{Currency.currencyL((int)(my_container_traffic / 1000))}K ton";
        textMyFinish.text = my_star.ToString();
    }

    //기업가치/컨테이너 물동량 탭 이동
    public void OnChangeSortBy(int _sort_by)
    {
        // Only the first tab's data exists once the game has ended, so tab switches are ignored.
        if (g.gl.IsGameEnd)
            return;

        g.gl.PlayEffect(SFX.TAB);
        sort_by = _sort_by;
        // The highlight slides to the chosen tab's position over 0.1 seconds.
        rectSelectedButton.DOAnchorPos(selected_button_pos[sort_by], 0.1f);
        updateView();
        // Recomputes rank positions for the new tab's rows and hands them to the scroll view.
        scrollView.SetItemOrder(GetOrder());
    }

    //메일보내기창 열기
    public void OnResendMail(int main_idx)
    {
        // The chosen row index is stored in a public field before the mail view prefab is loaded
        // from Resources and instantiated.
        selected_unit_idx = main_idx;
        g.gl.PlayEffect(SFX.NORMAL_BUTTON);
        Instantiate(Resources.Load<GameObject>("SubView/Mail/SendMailVC"));
    }

    // 순위 창 닫기
    public void OnClose()
    {
        // Cleared first so g.rank_vc no longer refers to this view once it is destroyed.
        g.rank_vc = null;
        // Tells the game manager which subview closed, by instance ID.
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }
}
