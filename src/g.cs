/// <summary>
/// Holds static references that let scripts reach each other without searching the scene, such as
/// AlarmListUnit reading g.alarm_vc.spriteEvent and the shared g.gl data for alarms, ships, ports
/// and contracts. Nothing here assigns these fields, so each stays null until some script stores an
/// instance. AlarmVC sets alarm_vc in Start and clears it in OnClose, so the field is valid only
/// while that window is open. Code that reads a field must therefore run after its owner has
/// registered and must check for null once the owner may have closed.
/// </summary>
public static class g
{
    public static GameManager game_mgr;
    public static GameTimer game_timer;
    public static MoneyVC money_vc;
    public static UIParticle ui_particle;
    public static GameMainManager gm_mgr;
    public static GameMainVC game_main_vc;
    public static ShipDetail1VC ship_detail1_vc;
    public static DrillShipVC drill_ship_vc;
    public static WaterAnimator water_animator;
    public static ShipActionList ship_action_list_vc;
    public static PortVC port_vc;
    public static BuyShipVC buy_ship_vc;
    public static UsedShipBiddingListVC used_ship_bidding_list_vc;
    public static UserShipBiddingDetailVC used_ship_bidding_detail_vc;
    public static BiddingListVC bidding_list_vc;
    public static BiddingDetailVC bidding_detail_vc;
    public static LongTermContractListVC long_term_contract_list_vc;
    public static LongTermContractDetailVC long_term_contract_detail_vc;
    public static RegularOperationConfigurationVC regular_operation_vc;
    public static AlarmVC alarm_vc;
    public static RankVC rank_vc;
    public static NewsVC news_vc;
    public static NewsAlarmVC news_alarm_vc;
    public static MailVC mail_vc;
    public static UrgentShippmentRequestVC urgent_shippment_request_vc;
    public static ShipModelView ship_model_view;
    public static TutorialManager tutorial_mgr;
    public static TGL.Advertisement.ADmanager ad_mgr;
    public static GameTipVC game_tip;
    public static Lang sub_lang;
    public static EndingVC ending_vc;
    public static FinishHistoryVC finish_history_vc;
    public static BranchList branch_list;
    public static AllianceListVC alliance_list_vc;
    public static AllianceVC alliance_vc;
    public static AllianceBoardVC alliance_board_vc;
    public static AllianceContractListVC alliance_contract_list_vc;
    public static AllianceContractStateVC alliance_contract_state_vc;
    public static AlliancePassContractListVC alliance_pass_contract_list_vc;

    //FOR GLOBAL
    public static Global gl = null;
}
