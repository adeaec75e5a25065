/*
 * Holds the game client's shared state in one Unity component that lasts for the whole session:
 * constants, integer status codes, structs that mirror player, port, ship, contract and news data,
 * saved preferences, and background music and sound effects. Awake keeps only the first instance
 * and registers it as g.gl. It then allocates every fixed-size array before calling InitData,
 * ReInitData and SetLanguageData, because those write into the arrays. Many fractional quantities
 * are stored as integers scaled by ChangeUnit, with float properties doing the conversion. Other
 * code reads and writes the public fields directly, so the array lengths chosen in Awake are the
 * bounds that code must respect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using UnityEngine;

public class Global : MonoBehaviour
{
    public const string BundleVersion = "1.8.2";

    public const int DeveloperMode = 0;
    public const int RegularOperationVersion = 7;
    public const int PaidVersion = 0;
    public const float DelayInitSeconds = 0.01f;

    public const string StaticIP = "http://203.0.113.10:8286/ShipTycoon/";
    public const string DynamicIP = "http://game-server.example:8286/ShipTycoon/";
    /// <summary>
    /// Set once in Awake: the GAME_SERVER_URL environment variable when it exists, otherwise
    /// DynamicIP.
    /// </summary>
    public static string IP;
    /// <summary>
    /// Counter behind GetRequestID. Awake seeds it with a random value from 0 to ChangeUnit - 1,
    /// and GetRequestID wraps it back to 0 once it passes ChangeUnit.
    /// </summary>
    static int RequestID = 0;

    /// <summary>
    /// Values are stored as plain ints in user_ship.status. IsOnRoute compares against the raw
    /// numbers 1, 4 and 5, which are NAVIGATING, PROCEEDING and EVENT, so renumbering these members
    /// changes what it reports.
    /// </summary>
    public enum SHIP_STATUS
    {
        ORDERING = -2,
        ORDER_DONE = -1,
        ANCHOR = 0,
        NAVIGATING = 1,
        UNDER_MAINTENANCE = 2,
        DONE_NAVIGATE = 3,
        PROCEEDING = 4,
        EVENT = 5,
        USED_SHIP = 7,
        EXPLORING = 8,
        DRILLING = 9,
        EXPLORING_DONE = 10
    }

    public enum SHIP_EVENT
    {
        PIRACY = 1,
        STRIKE = 2,
        STORM = 3,
        PIRACY_REVERSE = 4
    }

    public enum SHIP_KIND
    {
        DRILL = 21
    }

    public enum SHIP_TYPE
    {
        MOTORLINER = 1,
        SUPER_LINER = 2,
        SUPER_TANKER = 3,
        CONTAINER_LINER = 4,
        SIZE = 5
    }

    public enum LT_STATUS
    {
        WAITING_EXECUTION = 0,
        EXECUTING = 1,
        COMPLETED = 2,
        DISCONTINUED = 3
    }

    public enum CONTRACT_TYPE
    {
        LONG = 1,
        ALLIANCE_OWNER = 2
    }

    /// <summary>
    /// MULTI_PLAY, RANKING, STANDARD and HARD all have the value 0, so they compare equal to one
    /// another, and any of those names may come back when 0 is converted to a string.
    /// </summary>
    public enum PLAY_MODE
    {
        MULTI_PLAY = 0,
        SINGLE_PLAY = 1,
        RANKING = 0,
        STANDARD = 0,
        HARD = 0
    }

    public enum MSGBOX_TYPE
    {
        OK = 1
    }

    public enum MESSAGE
    {
        MOVE_TO_FIRST_SCENE = 20,
        WARNING_WHILE_FAST_FORWARDING = 21,
        LACK_LICENSE_LEVEL = 120
    }

    public enum MAINBOTTOMBUTTON
    {
        LONG_CONTRACT_LIST = 0,
        BUY_SHIP = 1,
        REPORT = 2,
        NEWS = 3,
        STORE = 4,
        LIVE_MARKET = 5,
        USED_SHIP_MARKET = 6,
        ALLIANCE = 7
    }

    public enum MAINUPPERBUTTON
    {
        RANK = 0,
        ANNOUNCE_AND_ALARM = 1,
        MAIL = 2
    }

    public enum LICENSE
    {
        OPERATIONS_OFFICE = 2
    }

    public enum LICENSE_TYPE
    {
        TRUST = 1
    }

    /// <summary>
    /// Plain int constants rather than an enum, so they compare against int fields without a cast.
    /// </summary>
    public static class ALARM_TYPE
    {
        public const int NOT_ENOUGH_SHIPMENT_WARNING = 2;
        public const int NOT_ENOUGH_SHIPMENT = 3;
        public const int SHIP_LIFETIME_OVER = 7;
    }

    public enum ALRAM
    {
        COMPLETE_LONG_CONTRACT = 6
    }

    public enum NEWS_DURATION
    {
        DAILY = 0
    }

    public enum NEWS_INDEX
    {
        RECEIVE_PORT = 1
    }

    public enum TIME_SPEED
    {
        NORMAL_SPEED = 1
    }

    public enum HELP_IDX
    {
        IN_APP = 2
    }

    /// <summary>
    /// PortNum sets the length of PortInfo, UserPort, RouteDistance and one dimension of
    /// RoutePoints and AllPortLongContract. Port indices therefore run from 0 to 89.
    /// </summary>
    public const int PortNum = 90;
    public const int ShipNum = 22;
    public const int MaxUserShipNum = 100;
    /// <summary>
    /// PierNum sets the first dimension of PortContract, the length of MaxWharfLevel and
    /// OtherUserShipInPort, and the per-port pier arrays allocated in Awake.
    /// </summary>
    public const int PierNum = 4;
    public const int MaxShortContractNumInShip = 6;
    public const int MaxLongContractNumInShip = 4;
    public const int MaxBidNum = 200;
    public const int MaxLongContractNum = 400;
    /// <summary>
    /// Also used as the modulus in IsRefrigerationUpgraded. Because its value is 10, that call
    /// reads one decimal digit of upgrade.
    /// </summary>
    public const int MaxPortExportItemNum = 10;
    public const int MaxContractListNum = 200;
    public const int MaxLongContractListNum = 100;
    public const int LicenseValueNum = 6;
    /// <summary>
    /// Length of every per-ship port and contract array. InitUserShip and CopyUserShipData loop
    /// over exactly this many slots.
    /// </summary>
    public const int UserShipPortSlotNum = 6;
    public const int OilFieldNum = 14;

    public const int ChangeUnit = 100000;    // int로 표현된 실수값을 변환하기 위한 변환값. ex) 100000 <=> 1
    /// <summary>
    /// Filled in InitData with the values 4, 4, 2 and 1, one per pier.
    /// </summary>
    public int[] MaxWharfLevel;
    /// <summary>
    /// Six speed multipliers from 0.4 to 1.3, filled in InitData. ShipSpeedLevel_Int holds the same
    /// values times 100, and ShipUsedFuelBySpeed holds a fuel factor at the same index. Index 3 is
    /// 1.0 in the float tables and 100 in the int table.
    /// </summary>
    public float[] ShipSpeedLevel;
    public int[] ShipSpeedLevel_Int;
    /// <summary>
    /// Allocated when the object is constructed as PierNum rows by five columns. Awake does not
    /// reallocate this array or WharfValueRatio.
    /// </summary>
    public int[,] MaxShipDWTByWharfLevel = new int[PierNum, 5];
    public float[,] WharfValueRatio = new float[PierNum, 5];
    public float[] ShipUsedFuelBySpeed;

    public int BuyPortCredit;
    public int CancelOrderShipCredit;
    public int BuyFuelTankCredit;
    public int BuyWorkshopCredit;
    public int ChangeNameCredit;
    public int AddOrderShipCredit;
    public int ResetBidBlockTimeCredit;
    public int SpecialBidCredit;
    public int GetLicenseCredit;
    public int LoginBonusCredit;
    public int DailyBonusTryAgainCredit;
    public int MailToAllCredit;
    public int OpenBranchCost;
    public int BranchOperationCost;
    public int TrustRewardcredit;

    public int GameEndRewardCredit;
    public int GameEndStarPoint;

    public int BiddingUsedShipCredit;
    public int LongContractCancelCredit;
    public int LongContractTimeAddCredit;

    public int StartAllianceExperience;
    public int StartAllianceTrust;
    public int StartAllianceCredit;
    public int JoinAllianceTrust;

    public int MonthlyFuelTankOperationCost;
    public int MonthlyWorkshopOperationCost;

    public int DiscountRateOfBuyShipCostCoupon;
    public int DiscountRateOfFuelPriceCoupon;
    public int DiscountRateOfMaintenanceCostCoupon;

    public int ShipUpgradeDwtRatio;
    public int ShipUpgradeFuelConsumptionRatio;
    public int ShipUpgradeSpeedRatio;

    public int[] LicenseValue;

    /// <summary>
    /// Has 64 slots. SetLanguageData writes country line i into slot i + 1, so index 0 is never
    /// filled and country indices start at 1. GetNationalFlagSprite uses the same offset.
    /// </summary>
    public string[] CountryName;
    /// <summary>
    /// Eight entries, filled in InitData: index 0 is "World" and 1 to 7 are region codes.
    /// RegionEconomy also has eight entries.
    /// </summary>
    public string[] LocalInitialName;

    /// <summary>
    /// Read from PlayerPrefs in InitData. PlayerPrefs.GetString returns an empty string when the
    /// key has never been saved.
    /// </summary>
    public string UserID;
    public string Passwd;
    public int DeveloperLogin;

    public int Reward;

    public int SpaceNum;
    public int ChannelNum;
    public bool SocialRegistered;
    public int PlayMode;
    public int SlowChannel;

    /// <summary>
    /// GetShortCurrentTime reads this as a year followed by six more digits (year * 1000000 + rest)
    /// and folds large years back into 2000–2029.
    /// </summary>
    public long CurrentTime;
    public long ChannelProceedTime;
    public long CurrentServerTime;

    public long ChannelEndTime;
    public long PlayEndTime;

    public int TutorialIdx;
    public bool TutorialDone;
    public bool TutorialOn;

    public int GameTipIdx;
    public int HelpIdx;

    public int CompanyIndex;
    public int SelectedShipIdx;
    /// <summary>
    /// Starts at -1. ReInitData does not reset it, unlike SelectedShipIdx and
    /// NavigationStartShipIdx.
    /// </summary>
    public int SelectedShipIdxInLongTermContractDetail = -1;
    public int SelectedPortIdx;
    public int NewShipType;
    public int NavigationStartShipIdx;

    public bool IsNewMail;
    public bool IsNewAlliancePost;
    public bool IsNewNotice;
    public bool IsNewAlarm;
    public bool IsNewLicense;
    public bool IsNewNews;

    public int RoutePointsVersion;

    public bool IsConfirmEvent = false;
    public int LongTermContractIdxByAlarm;

    public bool IsLoginBonus;
    public int DailyBonusType;
    public int DailyBonusAmount;

    public bool IsInAppPurchase = false;
    public bool IsGameEnd = false;
    public bool ShowEnding = false;

    public long GameOverCash;
    public int GameOverValuePercent;
    public int ChannelVersion;

    public int SelectedAllianceIdx;
    public int MaxAllianceMemberNum;

    /// <summary>
    /// Static, so it belongs to the type rather than to the Global instance.
    /// </summary>
    public static string SocialID = string.Empty;

    /// <summary>
    /// Awake sizes the arrays: 41 entries for value_history and volume_history, 3 for each income
    /// and expense array from freight_income to contract_penalty_exp, and 2 for the four sell and
    /// buy arrays. Because this is a struct, copying User copies the array references, not the
    /// arrays.
    /// </summary>
    public struct user
    {
        public int user_idx;
        public string nickname;
        public string company_name;
        public long company_value;
        public long company_cash;
        public int credit;
        public int reward_credit;
        public int main_port;
        public int alliance_id;
        public int alliance_level;
        public int[,] company_ship_color;
        public int in_app_sum;
        public int paid_account;
        public int ship_num;
        public int experience;
        public int trust;
        public int license;
        public int trust_reward;
        public long bid_block_time;
        public int buy_ship_cost_discount_coupon;
        public int fuel_price_discount_coupon;
        public int maintenance_cost_discount_coupon;
        public int rank;
        public int pre_rank;
        public int star;

        public long total_volume;
        public long total_distance;
        public long[] value_history;
        public long[] volume_history;
        public long[] freight_income;
        public long[] subsidiary_income;
        public long[] port_income;
        public long[] operation_exp;
        public long[] docking_exp;
        public long[] sailing_exp;
        public long[] fuel_exp;
        public long[] maintenance_exp;
        public long[] depreciation_exp;
        public long[] asset_sales_loss;
        public long[] contract_penalty_exp;
        public long[] sellship_income;
        public long[] sellasset_income;
        public long[] buyship_exp;
        public long[] buyasset_exp;
    }

    public user User;

    /// <summary>
    /// Awake gives each port a PierNum pier_level array, 5 total_income entries, a PierNum by 5
    /// pier_volume grid, 12 fuel_price entries and MaxPortExportItemNum export_items. InitData
    /// fills country_idx, position and texture_type from Data/port, and SetLanguageData fills name.
    /// </summary>
    public struct port_info
    {
        public int region_idx;
        public int country_idx;
        public string name;
        public int exist;
        public int owner_idx;
        public string owner;
        public int[] pier_level;
        public long[] total_income;
        public long[,] pier_volume;
        public int[] fuel_price;
        public int trailer_price;
        public int warehouse_price;
        public long value;
        public int business_level;
        public int[] export_items;
        public Vector3 position;
        public int texture_type;
    }

    public port_info[] PortInfo;

    /// <summary>
    /// Awake gives each of the 8 regions 2 trend entries and 40 value entries.
    /// </summary>
    public struct region_economy
    {
        public int[] trend;
        public float[] value;
    }

    public region_economy[] RegionEconomy;

    /// <summary>
    /// One entry per ship model; ShipInfo has ShipNum (22) entries. InitData sets the layout and
    /// camera fields only for the indices it names. Every other entry keeps zero vectors and zero
    /// floats.
    /// </summary>
    public struct ship_info
    {
        public int type;
        public int _class;
        public int price;
        public int dwt;
        public int speed;
        public int daily_cost;
        public int entry_fee;
        public int docking_fee;
        public int length;
        public int width;
        public int delivery;
        public long release_date;

        public int urgent_buy_credit;
        public int upgrade_credit;


        public long int_fuel_tank;
        /// <summary>
        /// fuel_tank is stored scaled by ChangeUnit in a long. The getter truncates, so a stored
        /// 150000 reads back as 1. The setter widens to long before multiplying, so any int value
        /// fits in the long field.
        /// </summary>
        public int fuel_tank
        {
            get { return (int)(int_fuel_tank / ChangeUnit); }
            set { int_fuel_tank = (long)value * ChangeUnit; }
        }

        /// <summary>
        /// Stored times ChangeUnit in an int. The setter truncates toward zero, so 0.123456 is
        /// stored as 12345 and reads back as 0.12345. Values whose scaled result lies outside the
        /// int range, roughly ±21474.8, cannot be represented.
        /// </summary>
        public int int_fuel_consumption;
        public float fuel_consumption
        {
            get { return (float)int_fuel_consumption / ChangeUnit; }
            set { int_fuel_consumption = (int)(value * ChangeUnit); }
        }

        public Vector3 wharf_pos;
        public Vector2 contract_offset;

        public float ui_size;
        
        public float default_camera_zoom;
        
        public Vector3 new_ship_camera_pos;
        public Vector3 new_ship_camera_angle;
        public float new_ship_camera_zoom;
        
        public Vector3 ship_simple_camera_pos;
        public Vector3 ship_simple_camera_rot;
    }

    public ship_info[] ShipInfo;

    /// <summary>
    /// Awake allocates the arrays of all MaxUserShipNum slots once. InitUserShip and
    /// CopyUserShipData then work inside those arrays without replacing them, so each slot keeps
    /// its own arrays for the whole session.
    /// </summary>
    public struct user_ship
    {
        public int idx;
        public int db_idx;
        public int model;
        public string name;
        public int value;
        public int dwt;
        public int regular_speed;
        /// <summary>
        /// Decimal-packed flags. IsRefrigerationUpgraded reads the thousands digit, and
        /// IsBlockingRadiationUpgraded reads everything from the ten-thousands place up.
        /// </summary>
        public int upgrade;
        public int status;
        public int regular_operation;
        /// <summary>
        /// UserShipPortSlotNum port indices. InitUserShip marks every slot with -1.
        /// </summary>
        public int[] port;
        public int speed;
        public int loads;
        public int regular_fare;
        public float avg_fuel_cost;
        public long depart_time;
        public long arrival_time;
        // -- 추가 --
        public long maintenance_end_time;
        public long next_port_stop_time;
        public int every_port_stop;
        public int event_type;
        public long event_time;
        public int event_period;
        public int event_arg0;
        public int tmp_event_type;
        public long tmp_event_time;
        public int tmp_event_period;
        public int tmp_event_arg0;
        public bool maintain_ready;
        public bool navigate_ready;
        public long total_volume;
        public long total_distance;
        public long bid_end_time;
        
        /// <summary>
        /// Parallel arrays indexed by slot, each UserShipPortSlotNum long. contract_num is the
        /// count kept next to them.
        /// </summary>
        public int[] contract_id;
        public int[] contract_type;
        public int[] contract_item;
        public int[] contract_weight;
        public int[] contract_fare;
        public int[] contract_port_from;
        public int[] contract_port_to;
        public long[] contract_deadline;
        public int[] contract_earn_trust;
        public int[] contract_earn_exp;
        public int contract_num;

        /// <summary>
        /// Awake sizes both profit and shipments to 13 entries, and InitUserShip and
        /// CopyUserShipData loop over all 13.
        /// </summary>
        public long[] profit;
        public long[] shipments;

        /// <summary>
        /// Stored times ChangeUnit, as with every int_ field here. For example, lifetime = 0.75
        /// stores 75000. The depart_ and maintenance pairs work the same way.
        /// </summary>
        public int int_lifetime;
        public float lifetime
        {
            get { return (float)int_lifetime / ChangeUnit; }
            set { int_lifetime = (int)(value * ChangeUnit); }
        }
        public int int_depart_lifetime;
        public float depart_lifetime
        {
            get { return (float)int_depart_lifetime / ChangeUnit; }
            set { int_depart_lifetime = (int)(value * ChangeUnit); }
        }

        public int int_maintenance;
        public float maintenance
        {
            get { return (float)int_maintenance / ChangeUnit; }
            set { int_maintenance = (int)(value * ChangeUnit); }
        }
        public int int_depart_maintenance;
        public float depart_maintenance
        {
            get { return (float)int_depart_maintenance / ChangeUnit; }
            set { int_depart_maintenance = (int)(value * ChangeUnit); }
        }

        /// <summary>
        /// Fuel levels use a long backing field, so their scaled range is far larger than the
        /// int-backed lifetime and maintenance values.
        /// </summary>
        public long int_fuel_level;
        public float fuel_level
        {
            get { return (float)int_fuel_level / ChangeUnit; }
            set { int_fuel_level = (long)(value * ChangeUnit); }
        }
        public long int_depart_fuel_level;
        public float depart_fuel_level
        {
            get { return (float)int_depart_fuel_level / ChangeUnit; }
            set { int_depart_fuel_level = (long)(value * ChangeUnit); }
        }

        public int int_fuel_consumption;
        public float fuel_consumption
        {
            get { return (float)int_fuel_consumption / ChangeUnit; }
            set { int_fuel_consumption = (int)(value * ChangeUnit); }
        }

        /// <summary>
        /// Takes the thousands digit: upgrade / 1000 % 10. For upgrade = 21000 that is 21 % 10 = 1,
        /// so it returns true. For 20000 it is 0, so it returns false.
        /// </summary>
        public bool IsRefrigerationUpgraded()
        {
            int ite = upgrade / 1000 % Global.MaxPortExportItemNum;
            return ite == 1;
        }

        /// <summary>
        /// Integer division with no modulus, so only a value from 10000 to 19999 returns true.
        /// 11000 gives 1 and returns true; 21000 gives 2 and returns false.
        /// </summary>
        public bool IsBlockingRadiationUpgraded()
        {
            int solar = upgrade / 10000;
            return solar == 1;
        }

        /// <summary>
        /// True for NAVIGATING, PROCEEDING and EVENT, written here as raw ints.
        /// </summary>
        public bool IsOnRoute()
        {
            bool is_on_route = status == 1 || status == 4 || status == 5;
            return is_on_route;
        }
    }

    public user_ship[] UserShip;

    public Dictionary<int, int> UserShipArrayIndex;

    /// <summary>
    /// A reference type, unlike the structs here, so entries in UsedShipBid are shared by
    /// reference. Its lifetime is scaled by ChangeUnit, while used_ship stores lifetime directly as
    /// a float.
    /// </summary>
    public class used_ship_bid
    {
        public int idx;
        public int model;
        public int value;
        public int int_lifetime;
        public float lifetime
        {
            get { return (float)int_lifetime / ChangeUnit; }
            set { int_lifetime = (int)(value * ChangeUnit); }
        }
        public int bid_price;
        public long bid_end_time;
        public long bid_end_play_time;
        public int bid_count;
        public int win;
        public Color color0;
        public Color color1;
        public string company_name;
        //내가 올린 것일 경우 평균입찰가가 들어옴
        public int avg_bid_price;
    }

    public List<used_ship_bid> UsedShipBid;

    public bool UsedShipBidDetailByUsedShipBidList;

    public class used_ship
    {
        public int idx;
        public int user_idx;
        public int value;
        public int model;
        public float lifetime;
        public Color color0;
        public Color color1;
        public string company_name;
        public long bid_end_time;
        public int bid_count;
        public int avg_bid_price;
        public int bid_price;
        public int win;
    }

    public struct other_user_ship_in_port
    {
        public int model;
        public string name;
        public string company_name;
        public Color[] color;
    }

    public other_user_ship_in_port[] OtherUserShipInPort;

    public int UsedShipNum;

    public struct user_port
    {
        public int branch;
        public int trailer;
        public int warehouse;
        public int workshop;
        public int fuel_tank;

        public long[] trailer_income;
        public long[] warehouse_income;
        public long[] workshop_save;
        public long[] fuel_tank_save;
    }

    public user_port[] UserPort;

    public struct contract_bid
    {
        public int idx;
        public int port_from;
        public int port_to;
        public int item;
        public int period;
        public int weight_year;
        public int bid_price;
        public int max_bid_price;
        public long bid_end_time;
        public long bid_end_play_time;
        public int win_company_num;
        public int bid_count;
        public int win;
        public int earn_experience;
    }

    public contract_bid[] ContractBid;
    public int ContractBidNum;
    public int ContractBidWaitingNum;

    public int SaveContractBidSortType;
    public int SaveContractBidSortReverse;
    public int SaveUserContractBidSortType;
    public int SaveUserContractBidSortReverse;
    public int SaveContractBidShipType;
    public int SaveUserContractBidShipType;
    public float SaveContractBidScrollOffset;

    public int SavePassContractShipType;
    public int SavePassContractSortType;
    public int SavePassContractSortReverse;
    public int SaveShowAllianceContract;

    public struct user_long_contract
    {
        public int idx;
        public int item;
        public int port_from;
        public int port_to;
        public int status;
        public int period;
        public int weight_year;
        public int fare_year;
        public long start_time;
        public int current_period;
        public int shipment_weight;
        public int complete_weight;
        public long contract_time;//양도시 변경됨 -->의뢰 시간(지난 계약 종료일 표시용)
        public int earn_experience;
        public int hold;
        public int alliance_id;
        public int transfer_cnt;
    }

    public user_long_contract[] UserLongContract;
    public int UserLongContractNum;
    public int SelectedLongContractShipType;

    public bool BiddingListByPort;

    public int SaveLongContractSortType;
    public int SaveLongContractSortReverse;
    public int SaveAllLongContractSortType;
    public int SaveAllLongContractSortReverse;
    public int SaveLongContractListShowType;
    public int SaveLongContractShipType;
    public int SaveAllLongContractShipType;

    public struct alliance_contract
    {
        public int idx;
        public int port_from;
        public int port_to;
        public int item;
        public int status;
        public int period;
        public int weight;
        public int fare;
        public int complete_weight;
        public long start_time;
        public long end_time;
        public int data0;
        public int data1;
    }

    public alliance_contract[] AllianceContract;
    public int AllianceContractNum;

    public struct user_alliance_contract
    {
        public int idx;
        public int complete_weight;
        public int hold;
    }

    public user_alliance_contract[] UserAllianceContract;
    public int UserAllianceContractNum;

    /// <summary>
    /// Only the upper triangle is allocated, where the first index is smaller than the second. The
    /// first dimension is PortNum - 1. A lookup must put the smaller port index first, because
    /// RoutePoints[i, j] with i &gt;= j is null.
    /// </summary>
    public List<Vector2>[,] RoutePoints; //원(항구) 그리기
    /// <summary>
    /// Full PortNum by PortNum grid; nothing in Awake or InitData fills it.
    /// </summary>
    public float[,] RouteDistance;

    public class news
    {
        public int msg_index;
        public long[] arg;
        public long date;
        public int read;
    }

    public List<news> News;

    public struct alarm
    {
        public long idx;
        public int msg_index;
        public int[] arg;
        public long date;
    }

    public List<alarm> Alarm;

    public struct notice
    {
        public long idx;
        public string title;
        public long date;
        public string msg;
    }

    public List<notice> Notice;

    public struct contract_list
    {
        public int idx;
        public int item;
        public int weight;
        public int fare;
        public int port_from;
        public int port_to;
        public int earn_trust;
        public int earn_exp;
        public long deadline;
        public int active;
        public long active_time;
        public bool selected;
    }

    /// <summary>
    /// Rows are piers and columns are up to MaxContractListNum contracts. PortContractNum holds the
    /// count of used entries in each row.
    /// </summary>
    public contract_list[,] PortContract;
    //dummy
    public contract_list[,] TempPortContract;
    public int[] PortContractNum;
    public contract_list[] SelectedContractList;
    public int SelectedContractListNum;
    public bool IsChangedContractList;
    public contract_list[] SelectedShipContracts;
    public int SelectedShipContractNum;
    public int SelectedContractInShip;

    public int SaveContractSortType;
    public int SaveContractSortReverse;

    public struct long_contract_list
    {
        public int idx;
        public int pier;
        public int item;
        public int period;
        public int weight_year;
        public int max_bid_price;
        public int port_from;
        public int port_to;
        public long bid_end_time;
        public long bid_end_play_time;
        public int win_company_num;
        public int bid_count;
        //내가 올린 경우 평균입찰가가 들어옴
        public int bid_price;
        public int win;
        public int earn_experience;
        //추가정보 
        public bool selected;
    }

    /// <summary>
    /// Has PierNum + 1 rows, one more than PortContract. PortLongContractNum has the same length.
    /// </summary>
    public long_contract_list[,] PortLongContract;
    public int[] PortLongContractNum;

    /// <summary>
    /// Awake creates one empty list for every port and pier pair, so no element is null.
    /// </summary>
    public List<long_contract_list>[,] AllPortLongContract;
    public long AllPortLongContractDownloadTime;

    public int SelectedBiddingIdx;
    public bool LongTermContractListByPort;
    public int CompleteWindowsType;

    public struct urgent_shippment
    {
        public int idx;
        public int port_from;
        public int port_to;
        public int item;
        public int weight;
        public int fare;
        public int trust;
        public long deadline;
    }

    public urgent_shippment UrgentShippment;

    public int SelectedPortSubBuildingType;

    public struct user_news
    {
        public int news_idx;
        public string company_name;
        public int[] args;
    }

    public Queue<user_news> UserNews;

    public struct space_user_ship
    {
        public int model;
        public int regular_speed;
        public int status;
        public int[] port;
        public int speed;
        public long arrival_time;
        public long maintenance_end_time;
        public int maintenance_sec;
    }

    public space_user_ship[] SpaceUserShip;
    public int SpaceUserShipNum;

    public struct alliance_level_info
    {
        public int point;
        public int ship_price_discount;
        public int fuel_price_discount;
        public int point_descrease;
    }

    public alliance_level_info[] AllianceLevelInfo;

    public struct oil_field
    {
        public Vector2 position;
    }

    public oil_field[] OilField;

    public struct user_oil_field
    {
        public int status;
    }

    public user_oil_field[] UserOilField;

    public int GraphicLevel;
    public float VolumeBGM;
    public float VolumeEffect;
    public int OnBGM;
    public int OnEffect;
    public int Language;
    public bool AutoTimePlay; //적도통과 및 날짜 변경선 통과시 시간을 자동으로 조정하는 기능
    public bool ShowSpaceUserShip;
    public bool LongContractStartAlarm;
    public bool LongContractCompleteAlarm;
    public bool LongContractDelayAlarm;
    public bool LongContractNonStartAlarm;

    public bool OnNotification;

    /// <summary>
    /// Nothing in this class creates either AudioSource, so both must be assigned on the component
    /// before PlayBGM, PauseBGM or PlayEffect runs.
    /// </summary>
    public AudioSource SpeakerEffect;
    public AudioSource SpeakerBGM;
    
    /// <summary>
    /// Number of the next rotating track. PlayBGM advances it from 1 to 6 and then wraps back to 1.
    /// </summary>
    int bgm_idx = 1;
    
    /// <summary>
    /// InitData writes indices 0 to 4, so the array assigned on the component must hold at least
    /// five elements before Awake runs.
    /// </summary>
    public Color[] Color_Wharfs;

    public Color Color_Yellow = new Color(1.0f, 0.8f, 0.101960786f, 1.0f);
    public Color Color_Blue = new Color(0.1764706f, 0.6901961f, 1.0f, 1.0f);
    public Color Color_Green = new Color(0.21568628f, 0.9647059f, 0.23137255f, 1.0f);

    /// <summary>
    /// GetNationalFlagSprite indexes this by country_idx - 1, so element order must follow country
    /// index. DoSortNationalFlag produces that order from the sprite names.
    /// </summary>
    public Sprite[] NationalFlag;
    public Sprite[] ContractItem;

    public Sprite[] ContractItemSmall;

    /// <summary>
    /// Static count of accepted instances. It is never decremented, so after the first Awake every
    /// later instance destroys itself.
    /// </summary>
    static int awake_count = 0;
    /// <summary>
    /// Editor context-menu action. It strips "flag_" from each sprite name and parses the rest as
    /// an integer, so the sort is numeric: flag_9 comes before flag_10. A name with a non-numeric
    /// remainder makes int.Parse throw.
    /// </summary>
    [ContextMenu("Sort NationalFlag by Name")]
    private void DoSortNationalFlag()
    {
        Array.Sort(NationalFlag, delegate(Sprite a, Sprite b)
            {
                int val_a = int.Parse(a.name.Replace("flag_", string.Empty));
                int val_b = int.Parse(b.name.Replace("flag_", string.Empty));
                return val_a > val_b ? 1 : -1;
            });
        Debug.Log(base.gameObject.name + ".NationalFlag have been sorted alphabetically.");
    }

    /// <summary>
    /// Keeps a single instance alive across scene loads. The order matters: g.gl must be set before
    /// InitData, which reads g.gl.GraphicLevel. Arrays must exist before InitData and
    /// SetLanguageData write into them. SetLanguageData runs last because it uses the Language
    /// value that InitData loads.
    /// </summary>
    void Awake()
    {
        // A duplicate, for example from reloading a scene that contains this object, removes its
        // own GameObject and returns before touching any shared field.
        if (awake_count > 0)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        awake_count++;
        g.gl = this;

        // The null-coalescing operator falls back only when the variable is absent (null). A
        // variable set to an empty string is used as it is.
        IP = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? DynamicIP;
        // The int overload of Random.Range excludes its upper bound, so the seed lies between 0
        // and 99999.
        RequestID = UnityEngine.Random.Range(0, ChangeUnit);

        MaxWharfLevel = new int[PierNum];
        ShipSpeedLevel = new float[6];
        ShipSpeedLevel_Int = new int[6];
        ShipUsedFuelBySpeed = new float[6];
        CountryName = new string[64];
        LocalInitialName = new string[8];

        // The arrays are attached to this copy of the struct, which is already stored in the User
        // field; later code works through User.
        User = new user();
        User.company_ship_color = new int[2, 3];
        User.value_history = new long[41];
        User.volume_history = new long[41];
        User.freight_income = new long[3];
        User.subsidiary_income = new long[3];
        User.port_income = new long[3];
        User.operation_exp = new long[3];
        User.docking_exp = new long[3];
        User.sailing_exp = new long[3];
        User.fuel_exp = new long[3];
        User.maintenance_exp = new long[3];
        User.depreciation_exp = new long[3];
        User.asset_sales_loss = new long[3];
        User.contract_penalty_exp = new long[3];
        User.sellship_income = new long[2];
        User.sellasset_income = new long[2];
        User.buyship_exp = new long[2];
        User.buyasset_exp = new long[2];

        // Each port struct is assigned before its arrays are set, because indexing into
        // PortInfo[i] writes straight into the array element.
        PortInfo = new port_info[PortNum];
        for (int i = 0; i < PortNum; i++)
        {
            PortInfo[i] = new port_info();
            PortInfo[i].pier_level = new int[PierNum];
            PortInfo[i].total_income = new long[5];
            PortInfo[i].pier_volume = new long[PierNum, 5];
            PortInfo[i].fuel_price = new int[12];
            PortInfo[i].export_items = new int[MaxPortExportItemNum];
        }

        RegionEconomy = new region_economy[8];
        for (int i = 0; i < 8; i++)
        {
            RegionEconomy[i].trend = new int[2];
            RegionEconomy[i].value = new float[40];
        }

        ShipInfo = new ship_info[ShipNum];
        UserShip = new user_ship[MaxUserShipNum];
        for (int idx = 0; idx < MaxUserShipNum; idx++)
        {
            UserShip[idx].port = new int[UserShipPortSlotNum];
            UserShip[idx].contract_id = new int[UserShipPortSlotNum];
            UserShip[idx].contract_type = new int[UserShipPortSlotNum];
            UserShip[idx].contract_item = new int[UserShipPortSlotNum];
            UserShip[idx].contract_weight = new int[UserShipPortSlotNum];
            UserShip[idx].contract_fare = new int[UserShipPortSlotNum];
            UserShip[idx].contract_port_from = new int[UserShipPortSlotNum];
            UserShip[idx].contract_port_to = new int[UserShipPortSlotNum];
            UserShip[idx].contract_deadline = new long[UserShipPortSlotNum];
            UserShip[idx].contract_earn_trust = new int[UserShipPortSlotNum];
            UserShip[idx].contract_earn_exp = new int[UserShipPortSlotNum];

            UserShip[idx].profit = new long[13];
            UserShip[idx].shipments = new long[13];
        }

        UserShipArrayIndex = new Dictionary<int, int>();
        UsedShipBid = new List<used_ship_bid>();

        OtherUserShipInPort = new other_user_ship_in_port[PierNum];
        for (int idx = 0; idx < PierNum; idx++)
        {
            OtherUserShipInPort[idx].color = new Color[2];
        }

        UserPort = new user_port[PortNum];
        for (int idx = 0; idx < PortNum; idx++)
        {
            UserPort[idx].trailer_income = new long[2];
            UserPort[idx].warehouse_income = new long[2];
            UserPort[idx].workshop_save = new long[2];
            UserPort[idx].fuel_tank_save = new long[2];
        }

        ContractBid = new contract_bid[MaxLongContractNum];
        UserLongContract = new user_long_contract[MaxLongContractNum];

        AllianceContract = new alliance_contract[4];
        UserAllianceContract = new user_alliance_contract[2];

        // The inner loop starts at i + 1, which creates the upper triangle described at the field.
        RoutePoints = new List<Vector2>[PortNum - 1, PortNum];
        for (int i = 0; i < PortNum - 1; i++)
            for (int j = i + 1; j < PortNum; j++)
                RoutePoints[i, j] = new List<Vector2>();

        RouteDistance = new float[PortNum, PortNum];

        News = new List<news>();
        Alarm = new List<alarm>();
        Notice = new List<notice>();

        PortContract = new contract_list[PierNum, MaxContractListNum];
        //dummy
        TempPortContract = new contract_list[PierNum, MaxContractListNum];
        PortContractNum = new int[PierNum];
        SelectedContractList = new contract_list[MaxContractListNum];
        SelectedShipContracts = new contract_list[6];

        PortLongContract = new long_contract_list[PierNum + 1, MaxLongContractNum];
        PortLongContractNum = new int[PierNum + 1];

        AllPortLongContract = new List<long_contract_list>[PortNum, PierNum];
        for (int port_idx = 0; port_idx < PortNum; port_idx++)
        {
            for (int pier_idx = 0; pier_idx < PierNum; pier_idx++)
            {
                AllPortLongContract[port_idx, pier_idx] = new List<long_contract_list>();
            }
        }

        UrgentShippment = new urgent_shippment();

        UserNews = new Queue<user_news>();

        SpaceUserShip = new space_user_ship[50];
        for (int i = 0; i < 50; i++)
            SpaceUserShip[i].port = new int[4];

        LicenseValue = new int[6];

        AllianceLevelInfo = new alliance_level_info[11];

        OilField = new oil_field[OilFieldNum];
        UserOilField = new user_oil_field[OilFieldNum];

        // InitData loads the saved preferences and static tables. ReInitData then puts the session
        // selections and DOTween's time scale at their starting values.
        InitData();
        ReInitData();

        SetLanguageData(Language);

        // ship_top starts full of nulls, and GetShipTopSprite fills it lazily on first request for
        // each model.
        ship_top = new Sprite[ShipNum];
        sfxs = new List<AudioClip>();

        // Enum.GetValues returns SFX values in ascending numeric order, and PlayEffect indexes
        // this list by (int)sfx. The two line up only while SFX values run 0, 1, 2 and so on
        // without gaps. Each clip is loaded from Sound/effect/ under the member's name.
        foreach (SFX sfx in Enum.GetValues(typeof(SFX)))
        {
            string clip_name = sfx.ToString();
            sfxs.Add(Resources.Load<AudioClip>("Sound/effect/" + clip_name));
        }
    }
    /// <summary>
    /// Switches every language-dependent lookup to column language_idx: subview texts, messages,
    /// country names and port names. Each text file has one line per entry with tab-separated
    /// columns. Index 2, for example, takes the third column. GetSystemLanguage defines the index
    /// range from 0 to 6.
    /// </summary>
    public void SetLanguageData(int language_idx)
    {
        g.sub_lang = new Lang("Language/subview_language", string.Format("subview_{0}", language_idx));

        MessageVC.InitMessageLanguage(language_idx);

		UnityEngine.TextAsset ta = Resources.Load("Language/country_name") as UnityEngine.TextAsset;
		string[] cnt = System.Text.RegularExpressions.Regex.Split(ta.text, "\n");

		// The loop stops at Length - 1, so the segment after the final newline is skipped. The
		// file therefore needs a trailing newline, or its last entry is dropped. Line i goes into
		// CountryName[i + 1], so at most 63 lines fit in the 64-slot array.
		for (int i = 0; i < cnt.Length - 1; ++i)
		{
			string[] cnt_name = System.Text.RegularExpressions.Regex.Split(cnt[i], "\t");
			CountryName[i + 1] = cnt_name[language_idx];
		}

		UnityEngine.TextAsset ta2 = Resources.Load("Language/port_name") as UnityEngine.TextAsset;
		string[] name = System.Text.RegularExpressions.Regex.Split(ta2.text, "\n");

		// Line i becomes PortInfo[i].name. This relies on port_name listing ports in the same
		// order as Data/port, and on it having no more than PortNum lines.
		for (int i = 0; i < name.Length - 1; ++i)
		{
			string[] port_name = System.Text.RegularExpressions.Regex.Split(name[i], "\t");
			PortInfo[i].name = port_name[language_idx];
		}
    }
    /// <summary>
    /// Loads saved settings from PlayerPrefs, with defaults for first launch, then fills the static
    /// ship, speed, oil-field and colour tables and reads port data from Resources. It runs once,
    /// from Awake, after all arrays are allocated.
    /// </summary>
    void InitData()
    {
        // 플레이어 정보
        this.UserID = PlayerPrefs.GetString("CHECK_USER_ID");
        this.Passwd = PlayerPrefs.GetString("CHECK_USER_PW");

        this.GraphicLevel = PlayerPrefs.GetInt("GRAPHIC_LEVEL", 1);
        this.OnBGM = PlayerPrefs.GetInt("ON_BGM", 1);
        this.VolumeBGM = PlayerPrefs.GetFloat("VOLUME_BGM", 1.0f);
        this.OnEffect = PlayerPrefs.GetInt("ON_EFFECT", 1);
        this.VolumeEffect = PlayerPrefs.GetFloat("VOLUME_EFFECT", 1.0f);
        // GetSystemLanguage is evaluated on every call as the default argument, but its result is
        // used only when no language has been saved.
        this.Language = PlayerPrefs.GetInt("CHECK_LANGUAGE", this.GetSystemLanguage());
        // Boolean settings are stored as int 1 or 0, and any value other than 1 reads as false.
        this.AutoTimePlay = PlayerPrefs.GetInt("AUTO_TIME_PLAY", 1) == 1;
        this.LongContractStartAlarm = PlayerPrefs.GetInt("LONG_CONTRACT_START_ALARM", 1) == 1;
        this.LongContractCompleteAlarm = PlayerPrefs.GetInt("LONG_CONTRACT_COMPLETE_ALARM", 1) == 1;
        this.LongContractDelayAlarm = PlayerPrefs.GetInt("LONG_CONTRACT_DELAY_ALARM", 1) == 1;
        this.LongContractNonStartAlarm = PlayerPrefs.GetInt("LONG_CONTRACT_NON_START_ALARM", 1) == 1;
        this.ShowSpaceUserShip = PlayerPrefs.GetInt("SHOW_SPACE_USER_SHIP", 1) == 1;
        this.OnNotification = PlayerPrefs.GetInt("ON_NOTIFICATION", 1) == 1;

        // g.gl is already this instance here, because Awake assigns it before calling InitData.
        QualitySettings.SetQualityLevel(g.gl.GraphicLevel);

        SaveContractBidSortReverse = PlayerPrefs.GetInt("SAVE_CONTRACT_BID_REVERSE", 0);
        SaveContractBidSortType = PlayerPrefs.GetInt("SAVE_CONTRACT_BID_TYPE", 0);
        SaveUserContractBidSortReverse = PlayerPrefs.GetInt("SAVE_USER_CONTRACT_BID_REVERSE", 0);
        SaveUserContractBidSortType = PlayerPrefs.GetInt("SAVE_USER_CONTRACT_BID_TYPE", 0);

        SaveContractSortReverse = PlayerPrefs.GetInt("SAVE_CONTRACT_REVERSE", 0);
        // The only sort-type default here that is 2 rather than 0.
        SaveContractSortType = PlayerPrefs.GetInt("SAVE_CONTRACT_TYPE", 2);

        SaveLongContractSortReverse = PlayerPrefs.GetInt("SAVE_LONG_CONTRACT_REVERSE", 0);
        SaveLongContractSortType = PlayerPrefs.GetInt("SAVE_LONG_CONTRACT_TYPE", 0);
        SaveAllLongContractSortReverse = PlayerPrefs.GetInt("SAVE_ALL_LONG_CONTRACT_REVERSE", 0);
        SaveAllLongContractSortType = PlayerPrefs.GetInt("SAVE_ALL_LONG_CONTRACT_TYPE", 0);

        SavePassContractSortReverse = PlayerPrefs.GetInt("SAVE_PASS_CONTRACT_REVERSE", 0);
        SavePassContractSortType = PlayerPrefs.GetInt("SAVE_PASS_CONTRACT_TYPE", 0);

        SaveShowAllianceContract = PlayerPrefs.GetInt("SAVE_SHOW_ALLIANCE_CONTRACT", 0);

        // Same length as RegionEconomy (eight). Index 0 is the world-wide entry and 1 to 7 are
        // regions.
        LocalInitialName[0] = "World";
        LocalInitialName[1] = "EA"; // East Asia
        LocalInitialName[2] = "SEA"; // South East Asia
        LocalInitialName[3] = "ME"; // Middle East
        LocalInitialName[4] = "EU"; // Europe
        LocalInitialName[5] = "SA"; // South America
        LocalInitialName[6] = "NA"; // North America
        LocalInitialName[7] = "AF"; // Africa

        MaxWharfLevel[0] = 4;
        MaxWharfLevel[1] = 4;
        MaxWharfLevel[2] = 2;
        MaxWharfLevel[3] = 1;

        ShipSpeedLevel[0] = 0.4f;
        ShipSpeedLevel[1] = 0.6f;
        ShipSpeedLevel[2] = 0.8f;
        ShipSpeedLevel[3] = 1.0f;
        ShipSpeedLevel[4] = 1.15f;
        ShipSpeedLevel[5] = 1.3f;

        // The same six levels as ShipSpeedLevel multiplied by 100, for integer arithmetic.
        ShipSpeedLevel_Int[0] = 40;
        ShipSpeedLevel_Int[1] = 60;
        ShipSpeedLevel_Int[2] = 80;
        ShipSpeedLevel_Int[3] = 100;
        ShipSpeedLevel_Int[4] = 115;
        ShipSpeedLevel_Int[5] = 130;

        // Fuel factor per speed level, rising faster than speed: level 5 runs 1.3 times as fast
        // but uses 1.83 times the fuel of level 3.
        ShipUsedFuelBySpeed[0] = 0.13f;
        ShipUsedFuelBySpeed[1] = 0.31f;
        ShipUsedFuelBySpeed[2] = 0.6f;
        ShipUsedFuelBySpeed[3] = 1.0f;
        ShipUsedFuelBySpeed[4] = 1.38f;
        ShipUsedFuelBySpeed[5] = 1.83f;

        // Only models 0–4, 6–11, 12–18 and 19–20 get a wharf position. Models 5 and 21 keep
        // Vector3.zero. Later tables skip index 5 in the same way.
        ShipInfo[0].wharf_pos = new Vector3(50, 41, 923);
        ShipInfo[1].wharf_pos = new Vector3(50, 40, 925);
        ShipInfo[2].wharf_pos = new Vector3(50, 40, 929);
        ShipInfo[3].wharf_pos = new Vector3(50, 38, 931);
        ShipInfo[4].wharf_pos = new Vector3(50, 35, 933);

        ShipInfo[6].wharf_pos = new Vector3(50, 39, 427);
        ShipInfo[7].wharf_pos = new Vector3(50, 34, 431);
        ShipInfo[8].wharf_pos = new Vector3(50, 35, 431);
        ShipInfo[9].wharf_pos = new Vector3(50, 35, 436);
        ShipInfo[10].wharf_pos = new Vector3(50, 35, 436);
        ShipInfo[11].wharf_pos = new Vector3(50, 35, 443);

        ShipInfo[12].wharf_pos = new Vector3(50, 35, -25);
        ShipInfo[13].wharf_pos = new Vector3(50, 35, -23);
        ShipInfo[14].wharf_pos = new Vector3(50, 31, -21);
        ShipInfo[15].wharf_pos = new Vector3(50, 31, -19);
        ShipInfo[16].wharf_pos = new Vector3(50, 34, -21);
        ShipInfo[17].wharf_pos = new Vector3(50, 34, -17);
        ShipInfo[18].wharf_pos = new Vector3(50, 32, -15);

        ShipInfo[19].wharf_pos = new Vector3(50, 32, -555);
        ShipInfo[20].wharf_pos = new Vector3(50, 32, -561);

        ShipInfo[0].contract_offset = new Vector2(22, 25);
        ShipInfo[1].contract_offset = new Vector2(23, 25);
        ShipInfo[2].contract_offset = new Vector2(10, 25);
        ShipInfo[3].contract_offset = new Vector2(16, 25);
        ShipInfo[4].contract_offset = new Vector2(22, 30);
        ShipInfo[6].contract_offset = new Vector2(28, 36);
        ShipInfo[7].contract_offset = new Vector2(28, 41);
        ShipInfo[8].contract_offset = new Vector2(-25, 47);
        ShipInfo[9].contract_offset = new Vector2(20, 51);
        ShipInfo[10].contract_offset = new Vector2(39, 51);
        ShipInfo[11].contract_offset = new Vector2(-35, 55);

        ShipInfo[0].ui_size = 0.8f;
        ShipInfo[1].ui_size = 0.8f;
        ShipInfo[2].ui_size = 0.9f;
        ShipInfo[3].ui_size = 0.95f;
        ShipInfo[4].ui_size = 1.3f;
        ShipInfo[6].ui_size = 1.1f;
        ShipInfo[7].ui_size = 1.3f;
        ShipInfo[8].ui_size = 1.6f;
        ShipInfo[9].ui_size = 1.9f;
        ShipInfo[10].ui_size = 2.0f;
        ShipInfo[11].ui_size = 2.05f;
        ShipInfo[12].ui_size = 1.3f;
        ShipInfo[13].ui_size = 1.5f;
        ShipInfo[14].ui_size = 1.7f;
        ShipInfo[15].ui_size = 1.95f;
        ShipInfo[16].ui_size = 1.5f;
        ShipInfo[17].ui_size = 1.7f;
        ShipInfo[18].ui_size = 2.0f;
        ShipInfo[19].ui_size = 1.3f;
        ShipInfo[20].ui_size = 1.6f;
        ShipInfo[21].ui_size = 1.6f;

        ShipInfo[0].default_camera_zoom = -140f;
        ShipInfo[1].default_camera_zoom = -145f;
        ShipInfo[2].default_camera_zoom = -150f;
        ShipInfo[3].default_camera_zoom = -155f;
        ShipInfo[4].default_camera_zoom = -180f;
        ShipInfo[6].default_camera_zoom = -170f;
        ShipInfo[7].default_camera_zoom = -180f;
        ShipInfo[8].default_camera_zoom = -200f;
        ShipInfo[9].default_camera_zoom = -220f;
        ShipInfo[10].default_camera_zoom = -240f;
        ShipInfo[11].default_camera_zoom = -260f;
        ShipInfo[12].default_camera_zoom = -180f;
        ShipInfo[13].default_camera_zoom = -190f;
        ShipInfo[14].default_camera_zoom = -210f;
        ShipInfo[15].default_camera_zoom = -230f;
        ShipInfo[16].default_camera_zoom = -190f;
        ShipInfo[17].default_camera_zoom = -210f;
        ShipInfo[18].default_camera_zoom = -240f;
        ShipInfo[19].default_camera_zoom = -200f;
        ShipInfo[20].default_camera_zoom = -230f;

        ShipInfo[0].new_ship_camera_pos = new Vector3(71, 66, 918);
        ShipInfo[0].new_ship_camera_angle = new Vector3(340, 221, 0);
        ShipInfo[0].new_ship_camera_zoom = -57f;
        ShipInfo[1].new_ship_camera_pos = new Vector3(73, 66, 918);
        ShipInfo[1].new_ship_camera_angle = new Vector3(345, 222, 0);
        ShipInfo[1].new_ship_camera_zoom = -66f;
        ShipInfo[2].new_ship_camera_pos = new Vector3(77, 67, 918);
        ShipInfo[2].new_ship_camera_angle = new Vector3(347, 221, 0);
        ShipInfo[2].new_ship_camera_zoom = -76f;
        ShipInfo[3].new_ship_camera_pos = new Vector3(82, 64, 918);
        ShipInfo[3].new_ship_camera_angle = new Vector3(350, 221, 0);
        ShipInfo[3].new_ship_camera_zoom = -77f;
        ShipInfo[4].new_ship_camera_pos = new Vector3(105, 61, 918);
        ShipInfo[4].new_ship_camera_angle = new Vector3(357, 224, 0);
        ShipInfo[4].new_ship_camera_zoom = -87f;
        ShipInfo[6].new_ship_camera_pos = new Vector3(78, 61, 412);
        ShipInfo[6].new_ship_camera_angle = new Vector3(359, 220, 0);
        ShipInfo[6].new_ship_camera_zoom = -90f;
        ShipInfo[7].new_ship_camera_pos = new Vector3(97, 58, 416);
        ShipInfo[7].new_ship_camera_angle = new Vector3(359, 225, 0);
        ShipInfo[7].new_ship_camera_zoom = -85f;
        ShipInfo[8].new_ship_camera_pos = new Vector3(64, 66, 356);
        ShipInfo[8].new_ship_camera_angle = new Vector3(358, 223, 0);
        ShipInfo[8].new_ship_camera_zoom = -193f;
        ShipInfo[9].new_ship_camera_pos = new Vector3(70, 78, 356);
        ShipInfo[9].new_ship_camera_angle = new Vector3(356, 223, 0);
        ShipInfo[9].new_ship_camera_zoom = -217f;
        ShipInfo[10].new_ship_camera_pos = new Vector3(72, 80, 356);
        ShipInfo[10].new_ship_camera_angle = new Vector3(356, 225, 0);
        ShipInfo[10].new_ship_camera_zoom = -217f;
        ShipInfo[11].new_ship_camera_pos = new Vector3(74, 75, 356);
        ShipInfo[11].new_ship_camera_angle = new Vector3(358, 225, 0);
        ShipInfo[11].new_ship_camera_zoom = -233f;
        ShipInfo[12].new_ship_camera_pos = new Vector3(89, 78, -40);
        ShipInfo[12].new_ship_camera_angle = new Vector3(345, 220, 0);
        ShipInfo[12].new_ship_camera_zoom = -104f;
        ShipInfo[13].new_ship_camera_pos = new Vector3(102, 79, -38);
        ShipInfo[13].new_ship_camera_angle = new Vector3(353, 220, 0);
        ShipInfo[13].new_ship_camera_zoom = -124f;
        ShipInfo[14].new_ship_camera_pos = new Vector3(112, 59, -36);
        ShipInfo[14].new_ship_camera_angle = new Vector3(7, 218, 0);
        ShipInfo[14].new_ship_camera_zoom = -131f;
        ShipInfo[15].new_ship_camera_pos = new Vector3(111, 75, -34);
        ShipInfo[15].new_ship_camera_angle = new Vector3(359, 219, 0);
        ShipInfo[15].new_ship_camera_zoom = -167f;
        ShipInfo[16].new_ship_camera_pos = new Vector3(96, 73, -36);
        ShipInfo[16].new_ship_camera_angle = new Vector3(356, 221, 0);
        ShipInfo[16].new_ship_camera_zoom = -119f;
        ShipInfo[17].new_ship_camera_pos = new Vector3(112, 72, -32);
        ShipInfo[17].new_ship_camera_angle = new Vector3(355, 219, 0);
        ShipInfo[17].new_ship_camera_zoom = -132f;
        ShipInfo[18].new_ship_camera_pos = new Vector3(118, 85, -30);
        ShipInfo[18].new_ship_camera_angle = new Vector3(351, 216, 0);
        ShipInfo[18].new_ship_camera_zoom = -170f;
        ShipInfo[19].new_ship_camera_pos = new Vector3(82, 82, -570);
        ShipInfo[19].new_ship_camera_angle = new Vector3(353, 219, 0);
        ShipInfo[19].new_ship_camera_zoom = -116f;
        ShipInfo[20].new_ship_camera_pos = new Vector3(107, 80, -570);
        ShipInfo[20].new_ship_camera_angle = new Vector3(356, 221, 0);
        ShipInfo[20].new_ship_camera_zoom = -126f;

        ShipInfo[0].ship_simple_camera_pos = new Vector3(10f, 15.2f, 71.6f);
        ShipInfo[0].ship_simple_camera_rot = new Vector3(9.679f, 194f, 0);
        ShipInfo[1].ship_simple_camera_pos = new Vector3(11.4f, 14.6f, 82.1f);
        ShipInfo[1].ship_simple_camera_rot = new Vector3(2.80744f, 194f, 0);
        ShipInfo[2].ship_simple_camera_pos = new Vector3(14.51f, 21f, 97.56f);
        ShipInfo[2].ship_simple_camera_rot = new Vector3(7.57528f, 194f, 0);
        ShipInfo[3].ship_simple_camera_pos = new Vector3(15.62f, 25.6f, 112.35f);
        ShipInfo[3].ship_simple_camera_rot = new Vector3(8.8857f, 194f, 0);
        ShipInfo[4].ship_simple_camera_pos = new Vector3(20.68f, 31.78f, 150.17f);
        ShipInfo[4].ship_simple_camera_rot = new Vector3(9.4277f, 194f, 0);
        ShipInfo[6].ship_simple_camera_pos = new Vector3(14.14f, 26.68f, 106.42f);
        ShipInfo[6].ship_simple_camera_rot = new Vector3(12.211f, 194f, 0);
        ShipInfo[7].ship_simple_camera_pos = new Vector3(18f, 27.7f, 129.1f);
        ShipInfo[7].ship_simple_camera_rot = new Vector3(8.706f, 194f, 0);
        ShipInfo[8].ship_simple_camera_pos = new Vector3(15.3f, 25f, 166.5f);
        ShipInfo[8].ship_simple_camera_rot = new Vector3(6.078f, 194f, 0);
        ShipInfo[9].ship_simple_camera_pos = new Vector3(19.2f, 32.8f, 190.4f);
        ShipInfo[9].ship_simple_camera_rot = new Vector3(8.706f, 194f, 0);
        ShipInfo[10].ship_simple_camera_pos = new Vector3(18.25f, 35.3f, 207.84f);
        ShipInfo[10].ship_simple_camera_rot = new Vector3(7.258f, 194f, 0);
        ShipInfo[11].ship_simple_camera_pos = new Vector3(21.86f, 43.51f, 224.88f);
        ShipInfo[11].ship_simple_camera_rot = new Vector3(8.8563f, 194f, 0);
        ShipInfo[12].ship_simple_camera_pos = new Vector3(17.3f, 24.4f, 134.1f);
        ShipInfo[12].ship_simple_camera_rot = new Vector3(8.706f, 194f, 0);
        ShipInfo[13].ship_simple_camera_pos = new Vector3(18.11f, 25.54f, 161.54f);
        ShipInfo[13].ship_simple_camera_rot = new Vector3(8.706f, 194f, 0);
        ShipInfo[14].ship_simple_camera_pos = new Vector3(21.17f, 28.86f, 182.08f);
        ShipInfo[14].ship_simple_camera_rot = new Vector3(8.706f, 194f, 0);
        ShipInfo[15].ship_simple_camera_pos = new Vector3(21.53f, 30.1f, 204.91f);
        ShipInfo[15].ship_simple_camera_rot = new Vector3(7.78f, 194f, 0);
        ShipInfo[16].ship_simple_camera_pos = new Vector3(18.8f, 40.8f, 161.5f);
        ShipInfo[16].ship_simple_camera_rot = new Vector3(11.537f, 194f, 0);
        ShipInfo[17].ship_simple_camera_pos = new Vector3(23.2f, 48.5f, 190.2f);
        ShipInfo[17].ship_simple_camera_rot = new Vector3(11.1653f, 194f, 0);
        ShipInfo[18].ship_simple_camera_pos = new Vector3(26.2f, 46.31f, 219.69f);
        ShipInfo[18].ship_simple_camera_rot = new Vector3(8.385f, 194f, 0);
        ShipInfo[19].ship_simple_camera_pos = new Vector3(19.31f, 51.64f, 156.85f);
        ShipInfo[19].ship_simple_camera_rot = new Vector3(11.1653f, 194f, 0);
        ShipInfo[20].ship_simple_camera_pos = new Vector3(17.05f, 49.18f, 115.88f);
        ShipInfo[20].ship_simple_camera_rot = new Vector3(15.49f, 194f, 0);

        // Data/port holds one tab-separated line per port, in port-index order. Column 0 is
        // country_idx, columns 3 and 4 are the x and z map coordinates, and column 5 is
        // texture_type. As in SetLanguageData, the last newline-split segment is ignored.
        TextAsset ta = Resources.Load("Data/port") as TextAsset;
        string[] info = System.Text.RegularExpressions.Regex.Split(ta.text, "\n");

        for (int i = 0; i < info.Length - 1; ++i)
        {
            string[] port_info = System.Text.RegularExpressions.Regex.Split(info[i], "\t");

            PortInfo[i].country_idx = int.Parse(port_info[0]);
            Vector3 pos;
            // The invariant culture makes a '.' decimal separator parse the same way on any device
            // locale. y is fixed at 0, so ports lie on the map plane.
            pos.x = float.Parse(port_info[3], CultureInfo.InvariantCulture);
            pos.z = float.Parse(port_info[4], CultureInfo.InvariantCulture);
            pos.y = 0;
            PortInfo[i].position = pos;
            PortInfo[i].texture_type = int.Parse(port_info[5]);
        }

        RoutePointsVersion = TextFileMgr.LoadRouteInfo();

        OilField[0].position = new Vector2(-39.8f, 159.0f);
        OilField[1].position = new Vector2(-24.7f, -90.6f);
        OilField[2].position = new Vector2(79.2f, 20.3f);
        OilField[3].position = new Vector2(98.6f, -26.8f);
        OilField[4].position = new Vector2(147.4f, -7.3f);
        OilField[5].position = new Vector2(331f, -87f);
        OilField[6].position = new Vector2(396.4f, 4.3f);
        OilField[7].position = new Vector2(411.5f, -137.7f);
        OilField[8].position = new Vector2(473.2f, -254.5f);
        OilField[9].position = new Vector2(503.0f, 145.0f);
        OilField[10].position = new Vector2(-561.0f, 262.3f);
        OilField[11].position = new Vector2(-467.3f, 24.7f);
        OilField[12].position = new Vector2(-360.8f, -5.5f);
        OilField[13].position = new Vector2(-160.4f, -136.7f);

        // Colour channels are given as 0–255 byte values divided by 255 to get Unity's 0–1 range;
        // 208 / 255 is about 0.816. The three-argument constructor sets alpha to 1.
        Color_Wharfs[0] = new Color(255.0f / 255, 208.0f / 255, 143.0f / 255);
        Color_Wharfs[1] = new Color(197.0f / 255, 255.0f / 255, 198.0f / 255);
        Color_Wharfs[2] = Color.white;
        Color_Wharfs[3] = new Color(255.0f / 255, 255.0f / 255, 158.0f / 255);
        Color_Wharfs[4] = new Color(195.0f / 255, 223.0f / 255, 255.0f / 255);
    }

    /// <summary>
    /// Returns per-session selections and flags to their idle defaults, with -1 meaning nothing
    /// selected. It leaves loaded data and preferences alone, so it can be called again at any time
    /// to reset state without reloading.
    /// </summary>
    public void ReInitData()
    {
        this.CompanyIndex = 0;
        this.SelectedShipIdx = -1;
        this.NavigationStartShipIdx = -1;
        this.IsInAppPurchase = false;

        this.LongTermContractIdxByAlarm = -1;
        this.IsConfirmEvent = false;

        // DOTween.timeScale scales every tween in the game, so this undoes any global speed-up or
        // slow-down that was set earlier.
        DOTween.timeScale = 1f;
    }

    public static string GetLocalFilePath()
    {
        string path = Application.persistentDataPath;

        return path;
    }

    /// <summary>
    /// Country indices start at 1, so index 1 maps to element 0. The clamp turns 0 or a negative
    /// index into the first flag and an index past the end into the last flag, so it never throws
    /// on a non-empty array.
    /// </summary>
    public Sprite GetNationalFlagSprite(int country_idx)
    {
        country_idx = Mathf.Clamp(country_idx - 1, 0, NationalFlag.Length - 1);
        return NationalFlag[country_idx];
    }

    Sprite[] ship_top;

    /// <summary>
    /// Loads each model's top-view sprite on first request from Ships_Top/ship_{model} and caches
    /// it. Resources.Load returns null for a missing asset, so a missing sprite is requested again
    /// on every call. A model outside 0 to ShipNum - 1 throws.
    /// </summary>
    public Sprite GetShipTopSprite(int ship_model)
    {
        if (ship_top[ship_model] == null)
        {
            ship_top[ship_model] =
                Resources.Load<Sprite>(string.Format("Ships_Top/ship_{0}", ship_model));
        }

        return ship_top[ship_model];
    }

    /// <summary>
    /// Folds any year from 2030 upward back into 2000–2029 and keeps the last six digits. For
    /// example, 2045123118 gives year 2045, (2045 - 2030) % 30 + 2000 = 2015, and a result of
    /// 2015123118. Every folded value is below 2030000000 and fits in a 32-bit int. Values at or
    /// below 2030010100 are returned unchanged.
    /// </summary>
    public long GetShortCurrentTime()
    {
        if (CurrentTime <= 2030010100) // 6시 이후에 40초동안 제어 될 수 있으므로 저장 가능한 값으로 일정기간 변경되지 않도록 미리 체크해두기.
            return CurrentTime;

        long year = g.gl.CurrentTime / 1000000;
        year = (year - 2030) % 30 + 2000;
        long short_current_time = year * 1000000 + g.gl.CurrentTime % 1000000;

        return short_current_time;
    }

    /// <summary>
    /// Increments before returning, so the first ID follows the random seed. The wrap happens only
    /// after the counter passes ChangeUnit: from 99999 it returns 100000, and the next call returns
    /// 0. IDs therefore range from 0 to 100000.
    /// </summary>
    public static int GetRequestID()
    {
        RequestID += 1;
        if (RequestID > Global.ChangeUnit)
            RequestID = 0;

        return RequestID;
    }

    /// <summary>
    /// Maps the device language name to the column index used by SetLanguageData and the
    /// subview_{n} file names: Korean 0, English 1, Spanish 2, German 3, Simplified Chinese 4,
    /// Traditional Chinese 5, Japanese 6. Any other language falls back to 1, the same as English.
    /// </summary>
    private int GetSystemLanguage()
    {
        string sys_language = Application.systemLanguage.ToString();
        int language = 1;

        if (sys_language.Equals("Korean"))
            language = 0;
        else if (sys_language.Equals("English"))
            language = 1;
        else if (sys_language.Equals("Spanish"))
            language = 2;
        else if (sys_language.Equals("German"))
            language = 3;
        else if (sys_language.Equals("ChineseSimplified") || sys_language.Equals("Chinese"))
            language = 4;
        else if (sys_language.Equals("ChineseTraditional"))
            language = 5;
        else if (sys_language.Equals("Japanese"))
			language = 6;

        return language;
    }

    /// <summary>
    /// 배열인덱스에 해당하는 공용선 데이터를 초기화
    /// </summary>
    public void InitUserShip(int ary_idx)
    {
        // Clears the slot in place, reusing the arrays Awake allocated rather than creating new
        // ones. That means the slot's array references stay valid, but the slot must be one Awake
        // set up, from 0 to MaxUserShipNum - 1.
        UserShip[ary_idx].idx = 0;
        UserShip[ary_idx].db_idx = 0;
        UserShip[ary_idx].model = 0;
        UserShip[ary_idx].name = string.Empty;
        UserShip[ary_idx].value = 0;
        UserShip[ary_idx].dwt = 0;
        UserShip[ary_idx].regular_speed = 0;
        UserShip[ary_idx].upgrade = 0;
        UserShip[ary_idx].status = (int)SHIP_STATUS.ANCHOR;
        UserShip[ary_idx].regular_operation = 0;
        UserShip[ary_idx].int_fuel_consumption = 0;
        // -1 marks an unused port slot.
        for (int i = 0; i < UserShipPortSlotNum; ++i)
            UserShip[ary_idx].port[i] = -1;
        // A new ship starts at speed 3, the index whose entries in ShipSpeedLevel and
        // ShipUsedFuelBySpeed are both 1.0.
        UserShip[ary_idx].speed = 3;
        UserShip[ary_idx].loads = 0;
        UserShip[ary_idx].regular_fare = 0;
        UserShip[ary_idx].depart_time = 0;
        UserShip[ary_idx].arrival_time = 0;
        UserShip[ary_idx].maintenance_end_time = 0;
        UserShip[ary_idx].next_port_stop_time = 0;
        UserShip[ary_idx].every_port_stop = 0;
        UserShip[ary_idx].event_type = 0;
        UserShip[ary_idx].event_time = 0;
        UserShip[ary_idx].event_period = 0;
        UserShip[ary_idx].event_arg0 = 0;
        UserShip[ary_idx].tmp_event_type = 0;
        UserShip[ary_idx].tmp_event_time = 0;
        UserShip[ary_idx].tmp_event_period = 0;
        UserShip[ary_idx].tmp_event_arg0 = 0;
        UserShip[ary_idx].maintain_ready = false;
        UserShip[ary_idx].navigate_ready = false;
        UserShip[ary_idx].bid_end_time = 0;
        for (int i = 0; i < UserShipPortSlotNum; ++i)
        {
            UserShip[ary_idx].contract_id[i] = 0;
            UserShip[ary_idx].contract_type[i] = 0;
            UserShip[ary_idx].contract_item[i] = 0;
            UserShip[ary_idx].contract_weight[i] = 0;
            UserShip[ary_idx].contract_fare[i] = 0;
            UserShip[ary_idx].contract_port_from[i] = 0;
            UserShip[ary_idx].contract_port_to[i] = 0;
            UserShip[ary_idx].contract_deadline[i] = 0;
            UserShip[ary_idx].contract_earn_trust[i] = 0;
            UserShip[ary_idx].contract_earn_exp[i] = 0;
            UserShip[ary_idx].contract_num = 0;
        }
        for (int i = 0; i < 13; ++i)
        {
            UserShip[ary_idx].profit[i] = 0;
            UserShip[ary_idx].shipments[i] = 0;

        }
        UserShip[ary_idx].int_depart_lifetime = 0;
        UserShip[ary_idx].int_depart_maintenance = 0;
        UserShip[ary_idx].int_depart_fuel_level = 0;
        UserShip[ary_idx].int_lifetime = 0;
        UserShip[ary_idx].int_maintenance = 0;
        UserShip[ary_idx].avg_fuel_cost = 0;
        UserShip[ary_idx].int_fuel_level = 0;
    }

    /// <summary>
    /// 배열인덱스에 해당하는 공용선 데이터 복제
    /// </summary>
    public void CopyUserShipData(int dest_idx, int src_idx)
    {
        // Copies element by element into the destination's own arrays. Assigning the whole struct
        // would make both slots share the same arrays, so a later edit to one would show up in the
        // other. Both indices must be slots that Awake set up. Passing the same index for both
        // leaves the slot unchanged.
        UserShip[dest_idx].idx = UserShip[src_idx].idx;
        UserShip[dest_idx].db_idx = UserShip[src_idx].db_idx;
        UserShip[dest_idx].model = UserShip[src_idx].model;
        UserShip[dest_idx].name = UserShip[src_idx].name;
        UserShip[dest_idx].value = UserShip[src_idx].value;
        UserShip[dest_idx].dwt = UserShip[src_idx].dwt;
        UserShip[dest_idx].regular_speed = UserShip[src_idx].regular_speed;
        UserShip[dest_idx].upgrade = UserShip[src_idx].upgrade;
        UserShip[dest_idx].status = UserShip[src_idx].status;
        UserShip[dest_idx].regular_operation = UserShip[src_idx].regular_operation;
        // The array loops copy values only; dest keeps its own array objects.
        for (int i = 0; i < UserShipPortSlotNum; ++i)
            UserShip[dest_idx].port[i] = UserShip[src_idx].port[i];
        UserShip[dest_idx].speed = UserShip[src_idx].speed;
        UserShip[dest_idx].loads = UserShip[src_idx].loads;
        UserShip[dest_idx].regular_fare = UserShip[src_idx].regular_fare;
        UserShip[dest_idx].avg_fuel_cost = UserShip[src_idx].avg_fuel_cost;
        UserShip[dest_idx].depart_time = UserShip[src_idx].depart_time;
        UserShip[dest_idx].arrival_time = UserShip[src_idx].arrival_time;
        UserShip[dest_idx].maintenance_end_time = UserShip[src_idx].maintenance_end_time;
        UserShip[dest_idx].next_port_stop_time = UserShip[src_idx].next_port_stop_time;
        UserShip[dest_idx].every_port_stop = UserShip[src_idx].every_port_stop;
        UserShip[dest_idx].event_type = UserShip[src_idx].event_type;
        UserShip[dest_idx].event_time = UserShip[src_idx].event_time;
        UserShip[dest_idx].event_period = UserShip[src_idx].event_period;
        UserShip[dest_idx].event_arg0 = UserShip[src_idx].event_arg0;
        UserShip[dest_idx].tmp_event_type = UserShip[src_idx].tmp_event_type;
        UserShip[dest_idx].tmp_event_time = UserShip[src_idx].tmp_event_time;
        UserShip[dest_idx].tmp_event_period = UserShip[src_idx].tmp_event_period;
        UserShip[dest_idx].tmp_event_arg0 = UserShip[src_idx].tmp_event_arg0;
        UserShip[dest_idx].maintain_ready = UserShip[src_idx].maintain_ready;
        UserShip[dest_idx].navigate_ready = UserShip[src_idx].navigate_ready;
        UserShip[dest_idx].total_volume = UserShip[src_idx].total_volume;
        UserShip[dest_idx].total_distance = UserShip[src_idx].total_distance;
        UserShip[dest_idx].bid_end_time = UserShip[src_idx].bid_end_time;
        for (int i = 0; i < UserShipPortSlotNum; ++i)
        {
            UserShip[dest_idx].contract_id[i] = UserShip[src_idx].contract_id[i];
            UserShip[dest_idx].contract_type[i] = UserShip[src_idx].contract_type[i];
            UserShip[dest_idx].contract_item[i] = UserShip[src_idx].contract_item[i];
            UserShip[dest_idx].contract_weight[i] = UserShip[src_idx].contract_weight[i];
            UserShip[dest_idx].contract_fare[i] = UserShip[src_idx].contract_fare[i];
            UserShip[dest_idx].contract_port_from[i] = UserShip[src_idx].contract_port_from[i];
            UserShip[dest_idx].contract_port_to[i] = UserShip[src_idx].contract_port_to[i];
            UserShip[dest_idx].contract_deadline[i] = UserShip[src_idx].contract_deadline[i];
            UserShip[dest_idx].contract_earn_trust[i] = UserShip[src_idx].contract_earn_trust[i];
            UserShip[dest_idx].contract_earn_exp[i] = UserShip[src_idx].contract_earn_exp[i];
        }
        UserShip[dest_idx].contract_num = UserShip[src_idx].contract_num;
        for (int i = 0; i < 13; ++i)
        {
            UserShip[dest_idx].profit[i] = UserShip[src_idx].profit[i];
            UserShip[dest_idx].shipments[i] = UserShip[src_idx].shipments[i];
        }

        UserShip[dest_idx].int_lifetime = UserShip[src_idx].int_lifetime;
        UserShip[dest_idx].int_depart_lifetime = UserShip[src_idx].int_depart_lifetime;
        UserShip[dest_idx].int_maintenance = UserShip[src_idx].int_maintenance;
        UserShip[dest_idx].int_depart_maintenance = UserShip[src_idx].int_depart_maintenance;
        UserShip[dest_idx].int_fuel_level = UserShip[src_idx].int_fuel_level;
        UserShip[dest_idx].int_depart_fuel_level = UserShip[src_idx].int_depart_fuel_level;
        UserShip[dest_idx].int_fuel_consumption = UserShip[src_idx].int_fuel_consumption;
    }

    /// <summary>
    /// Type 0 plays the looping title track. Any other type plays the next of bgm1 to bgm6 at half
    /// volume once, and RotateBGM chains the following track. When music is playing and fade is
    /// true, the method fades out over 0.5 s, pauses, and calls itself again. The second call sees
    /// isPlaying false and goes on to load and play the new clip.
    /// </summary>
    public void PlayBGM(int type, bool fade)
    {
        // Disabled music or a near-zero volume returns before any clip is loaded or any coroutine
        // is started.
        if (OnBGM == 0 || VolumeBGM <= float.Epsilon)
            return;

        // DOKill(false) stops any fade already running on the source without forcing it to finish,
        // so two fades never fight over the volume.
        if (SpeakerBGM.isPlaying && fade == true)
        {
            SpeakerBGM.DOKill(false);
            SpeakerBGM.DOFade(0.0f, 0.5f).SetEase(Ease.Linear).OnComplete(
                () =>
                {
                    SpeakerBGM.Pause();
                    // Passes fade again, but the source is paused by then, so this call goes
                    // straight to loading the new clip.
                    g.gl.PlayBGM(type, true);
                });
            return;
        }

        string current_bgm_name = string.Empty;

        if (SpeakerBGM.clip != null)
        {
            current_bgm_name = SpeakerBGM.clip.name;
        }

        string new_bgm_name = string.Empty;

        float new_volume = VolumeBGM;

        if (type == 0)
        {
            // title
            new_bgm_name = "title";
        }
        else
        {
            // bgm_idx advances even when the same-clip check below returns early. With bgm_idx 6,
            // this plays bgm6 and resets the index to 1.
            new_bgm_name = string.Format("bgm{0}", bgm_idx);

            bgm_idx++;
            if (bgm_idx > 6)
                bgm_idx = 1;

            // Rotating tracks play at half the saved volume; with VolumeBGM 0.8 the track plays at
            // 0.4. The volume is set again before Play, which also restores it after a fade has
            // taken it down to 0.
            new_volume = new_volume * 0.5f;
        }

        // Matters only when fade is false. With fade true, a playing source has already been faded
        // and paused by the time this check runs.
        if (current_bgm_name.Equals(new_bgm_name) && SpeakerBGM.isPlaying)
            return;

        SpeakerBGM.clip = Resources.Load<AudioClip>(string.Format("Sound/BGM/{0}", new_bgm_name));
		SpeakerBGM.volume = new_volume;

        // The title loops and stops the rotation. Rotating tracks play once, and RotateBGM starts
        // the next one. Both use the string form of the coroutine calls, so
        // StopCoroutine("RotateBGM") can stop what StartCoroutine("RotateBGM") started.
        if (type == 0)
        {
            StopCoroutine("RotateBGM");
            SpeakerBGM.loop = true;
            SpeakerBGM.Play();
        }
        else
        {
            SpeakerBGM.loop = false;
            SpeakerBGM.Play();
            StartCoroutine("RotateBGM");
        }
    }

    /// <summary>
    /// Waits until the current clip should have ended, plus one second, then asks for the next
    /// rotating track. By then the clip has stopped, so PlayBGM skips the fade path.
    /// </summary>
    IEnumerator RotateBGM()
    {
        // Subtracting SpeakerBGM.time makes the wait cover only what is left of the clip. For a
        // 120 s clip started at 0 it waits 121 s.
        yield return new WaitForSeconds(SpeakerBGM.clip.length - SpeakerBGM.time + 1.0f);
        PlayBGM(1, true);
    }

    /// <summary>
    /// Stops the rotation first so a pending RotateBGM cannot restart music after the pause. The
    /// volume stays at 0 after the fade, and the next PlayBGM sets it again before playing.
    /// </summary>
    public void PauseBGM()
    {
        StopCoroutine("RotateBGM");
        SpeakerBGM.DOKill(false);
        SpeakerBGM.DOFade(0.0f, 0.5f).SetEase(Ease.Linear).OnComplete(
            () =>
            {
                SpeakerBGM.Pause();
            });
    }

    List<AudioClip> sfxs;

    /// <summary>
    /// OnEffect 0 mutes effects. VolumeEffect is the volume scale for PlayOneShot, which plays over
    /// any effect already sounding instead of replacing it.
    /// </summary>
    public void PlayEffect(SFX sfx)
    {
        if (OnEffect == 0)
            return;

        SpeakerEffect.PlayOneShot(this.sfxs[(int)sfx], VolumeEffect);
    }
}
