// Stand-in for the game server's database: the in-memory world, seeded from world.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Server
{
    public class Player
    {
        public string UserId;
        public string Password;
        public string SocialId;
        public int UserIdx;
        public string Nickname;
        public string CompanyName;
        public long Cash;
        public long Value;
        public int Credit;
        public int RewardCredit;
        public int MainPort;
        public int License;
        public int Experience;
        public int Trust;
        public bool TutorialDone;
        public long CurrentTime;
        public int PlayMode;
        public int Color0;
        public int Color1;
        public int Star;
        public int PaidAccount;
        public int InAppSum;
        public int TrustReward;
        public int CouponShip;
        public int CouponFuel;
        public int CouponMaintenance;
        public int Rank;
        public int PreRank;
        public int AllianceId;
        public long BidBlockTime;
        public int ExchangedCredit;
        public bool SocialRegistered;
        public bool NewMail;
        public bool LoginBonus;
        public int DailyBonusType;
        public int DailyBonusAmount;
        public long TotalVolume;
        public long TotalDistance;
        public float SkippedDays;
        public int Language;
        public bool HasCompany = true;
        public long ReportTime;
        public long LastLoginDay;
        public bool ContinuedSinglePlay;
        public int PendingPack = -1;
        public List<FinishedGame> FinishHistory = new List<FinishedGame>();
        public bool GameEnd;
        public long[] AccountBook;
        public long[] ValueHistory;
        public long[] VolumeHistory;
        public int CompanyNewsSent;
    }

    /// <summary>
    /// A mail in a company's mailbox: one row of message/get_mail_list.php.
    /// </summary>
    public class Mail
    {
        public long Idx;
        public int ReceiverIdx;
        public int SenderIdx;
        public long Date;
        public string Message;
    }

    /// <summary>
    /// A game the player finished and left: one row of info/get_finish_history_1.php.
    /// </summary>
    public class FinishedGame
    {
        public int Space;
        public int Channel;
        public string CompanyName;
        public int Rank;
        public long Value;
        public int Ships;
        public long Weight;
        public int Star;
        public int Date;
    }

    public class ShipModel
    {
        public int Idx;
        public int Type;
        public int Class;
        public int Price;
        public int Dwt;
        public int Speed;
        public long IntFuelTank;
        public int IntFuelConsumption;
        public int DailyCost;
        public int EntryFee;
        public int DockingFee;
        public int Length;
        public int Width;
        public int Delivery;
        public long ReleaseDate;
        public int UrgentBuyCredit;
        public int UpgradeCredit;
    }

    public class Ship
    {
        public int OwnerIdx;
        public int DbIdx;
        public int Idx;
        public int Model;
        public string Name;
        public int Value;
        public int IntLifetime;
        public int Dwt;
        public int RegularSpeed;
        public int IntFuelConsumption;
        public int Upgrade;
        public int Status;
        public int RegularOperation;
        public int[] Port = new int[6];
        public int Speed;
        public int Loads;
        public int RegularFare;
        public long IntFuelLevel;
        public float AvgFuelCost;
        public int IntMaintenance;
        public long MaintenanceEndTime;
        public long DepartTime;
        public long ArrivalTime;
        public long NextPortStopTime;
        public int EveryPortStop;
        public int EventType;
        public long EventTime;
        public int EventPeriod;
        public int EventArg0;
        public long BidEndTime;
        public long Paid;
        public long TotalVolume;
        public long TotalDistance;
        // The short contracts aboard, in the ship's slot order; a contract's Port is where it was loaded.
        public List<ShortContract> Cargo = new List<ShortContract>();
    }

    public class Company
    {
        public int UserIdx;
        public string Nickname;
        public string CompanyName;
        public long Value;
        public int Ships;
        public long Traffic;
        public long TotalTons;
        public int Star;
        public int License;
        public int Color0;
        public int Color1;
    }

    public class PortState
    {
        public int Exist;
        public long Value;
        public int[] Pier = new int[4];
        public int TrailerPrice;
        public int WarehousePrice;
        public int Region;
        public int Business;
        public int FuelPrice;
        public int OwnerIdx;
        public int[] ExportItems = new int[10];
        public float X;
        public float Z;
    }

    public class Branch
    {
        public int UserIdx;
        public int Port;
        public int Level;
        public int Workshop;
        public int FuelTank;
        public int Trailer;
        public int Warehouse;
    }

    public class UsedShipBid
    {
        public int UserIdx;
        public int ShipIdx;
        public int Price;
        public int Win;
    }

    public class ShortContract
    {
        public int Port;
        public int Pier;
        public int Idx;
        public int Item;
        public int Weight;
        public int Fare;
        public int To;
        public int Trust;
        public int Exp;
        public long Deadline;
    }

    public class ContractOffer
    {
        public int Idx;
        public int From;
        public int To;
        public int Item;
        public int Period;
        public int WeightYear;
        public int MaxBidPrice;
        public long BidEndTime;
        public int WinCompanyNum;
        public int BidCount;
        public int EarnExperience;
        public bool Closed;
    }

    public class ContractBid
    {
        public int UserIdx;
        public int ContractIdx;
        public int Price;
        public int Win;
        public long BidEndPlayTime;
    }

    public class LongContract
    {
        public int UserIdx;
        public int Idx;
        public int From;
        public int To;
        public int Item;
        public int Status;
        public int Period;
        public int WeightYear;
        public int FareYear;
        public long ContractTime;
        public long StartTime;
        public int CurrentPeriod;
        public int ShipmentWeight;
        public int CompleteWeight;
        public int EarnExperience;
        public int Hold;
        public int AllianceId;
        public int TransferCnt;
    }

    public class AllianceContract
    {
        public int Idx;
        public int From;
        public int To;
        public int Item;
        public int Status;
        public int Period;
        public int Weight;
        public int Fare;
        public long StartTime;
        public int CompleteWeight;
        public List<AllianceMember> Members;
        public int? Deducted;
    }

    public class AllianceMember
    {
        public int UserIdx;
        public int Accepted;
        public int CompleteWeight;
        public int Hold;
    }

    public class AlliancePost
    {
        public long Idx;
        public int UserIdx;
        public string Memo;
        public long Date;
        public int Type;
    }

    public class Alliance
    {
        public int Id;
        public string Name;
        public int MasterIdx;
        public int SubMasterIdx;
        public int Language;
        public int Permission;
        public int Point;
        public int Level;
        public string Notice;
        public List<AllianceMember> Members = new List<AllianceMember>();
        public List<AllianceContract> Contracts = new List<AllianceContract>();
        public List<AlliancePost> Posts = new List<AlliancePost>();
    }

    public class AlliancePair
    {
        public int Idx;
        public int From;
        public int To;
        public int Period;
        public int[] Item = new int[2];
        public int[] Weight = new int[2];
        public int[] Fare = new int[2];
    }

    public class Alarm
    {
        public long Idx;
        public int Msg;
        public int Arg0;
        public int Arg1;
        public int Arg2;
        public long Date;
    }

    public class News
    {
        public int Msg;
        public long Arg0;
        public long Arg1;
        public long Arg2;
        public long Arg3;
        public long Date;
        public int PortNum;
    }

    public class CompanyNews
    {
        public string CompanyName;
        public int Msg;
        public int Arg0;
    }

    public class Notice
    {
        public string Title;
        public string Msg;
        public long Date;
    }

    /// <summary>
    /// The server's world. world.txt holds one record a line, fields separated by '|'; '#' starts a
    /// comment line and blank lines are skipped. Server-clock times (yyyyMMddHHmm: bid_end_time,
    /// acontract start_time, mail date, the channel_end_time setting) may be written relative to the
    /// server's start as now, now+2d, now-3h, now+30m. Records (field order as listed):
    ///   set|Name|value                         a setting (version, times, costs, start values), by the name the handlers read
    ///   player|user_id|password|social_id|user_idx|nickname|company_name|cash|value|credit|reward_credit|
    ///         main_port|license|experience|trust|tutorial_done|current_time|play_mode|color0|color1|star|
    ///         paid_account|in_app_sum|trust_reward|coupon_ship|coupon_fuel|coupon_maintenance|rank|alliance_id[|last_login]
    ///         (an empty company_name: no company yet; last_login on the server clock, unset: never)
    ///   company|user_idx|nickname|company_name|value|ships|traffic|total_tons|license|color0|color1
    ///   model|idx|type|class|price|dwt|speed|fuel_tank_t|fuel_t_per_day|daily_cost|entry_fee|docking_fee|
    ///         length|width|delivery_days|release_date|urgent_buy_credit|upgrade_credit
    ///   ship|owner_idx|db_idx|idx|model|name|status|regular_operation|port0..port5 (6 fields)|speed|
    ///         lifetime_%|maintenance_%|fuel_%|depart_time|arrival_time|upgrade|loads|bid_end_time
    ///   port|idx|exist|value|pier0|pier1|pier2|pier3|trailer_price|warehouse_price|region|business|
    ///         fuel_price|owner_idx|export items (comma list)
    ///   branch|user_idx|port|level|workshop|fuel_tank|trailer|warehouse
    ///   short|port|pier|idx|item|weight|fare|to|trust|exp|deadline
    ///   offer|idx|from|to|item|period|weight_year|max_bid_price|bid_end_time(yyyyMMddHHmm)|win_company_num|bid_count|earn_experience
    ///   bid|user_idx|contract_idx|price|win[|bid_end_play_time]   a bid with win 1 or 2 closes its offer
    ///   long|user_idx|idx|from|to|item|status|period|weight_year|fare_year|contract_time|start_time|
    ///         current_period|shipment_weight|complete_weight|earn_experience|hold|alliance_id|transfer_cnt
    ///   alliance|id|name|master_idx|sub_master_idx|language|permission|point|level|notice
    ///   member|alliance_id|user_idx|accepted|complete_weight
    ///   acontract|alliance_id|idx|from|to|item|status|period|weight|fare|start_time(yyyyMMddHHmm)|complete_weight
    ///   post|alliance_id|idx|user_idx|memo|date(yyyyMMddHHmmss)|type
    ///   apair|idx|from|to|period|item|weight|fare|return_item|return_weight|return_fare   alliance contract pair on offer
    ///   wharf|pier|level|max_dwt|value_ratio
    ///   alevel|level|point|ship_discount|fuel_discount|point_decrease
    ///   books|user_idx|account book (38, comma list in the load order)|value history (41, comma list, newest
    ///         first)|volume history (41, likewise)      a shorter list repeats its last number
    ///   mail|idx|receiver_idx|sender_idx|date(yyyyMMddHHmm)|message   an unread mail: the receiver has new mail
    ///   region|idx|trend0|trend1|values (comma list, newest first; the last repeats to 40 months)
    ///   alarm|idx|msg|arg0|arg1|arg2|date
    ///   news|msg|arg0|arg1|arg2|arg3|date|port_num
    ///   notice|title|msg|date
    /// Port positions come from Data/port.txt (columns 3 and 4), for the route points.
    /// </summary>
    public class World
    {
        public Dictionary<string, string> Settings = new Dictionary<string, string>();
        public List<Player> Players = new List<Player>();
        public List<Company> Companies = new List<Company>();
        public ShipModel[] Models = new ShipModel[22];
        public List<Ship> Ships = new List<Ship>();
        public PortState[] Ports = new PortState[90];
        public List<Branch> Branches = new List<Branch>();
        public List<ShortContract> ShortContracts = new List<ShortContract>();
        public List<ContractOffer> Offers = new List<ContractOffer>();
        public List<ContractBid> Bids = new List<ContractBid>();
        public List<LongContract> LongContracts = new List<LongContract>();
        public List<Alliance> Alliances = new List<Alliance>();
        public List<AlliancePair> AlliancePairs = new List<AlliancePair>();
        public int[,] WharfMaxDwt = new int[4, 5];
        public float[,] WharfValueRatio = new float[4, 5];
        public int[,] AllianceLevels = new int[11, 4];
        public int[,] RegionTrend = new int[8, 2];
        public float[,] RegionValue = new float[8, 40];
        public List<UsedShipBid> UsedShipBids = new List<UsedShipBid>();
        public List<Alarm> Alarms = new List<Alarm>();
        public List<News> News = new List<News>();
        public List<CompanyNews> CompanyNews = new List<CompanyNews>();
        public List<Notice> Notices = new List<Notice>();
        public List<Mail> Mails = new List<Mail>();
        public int NextId = 100000;

        public Player Player
        {
            get { return Players[0]; }
        }

        public static World Load(string world_path, string port_path)
        {
            World w = new World();
            for (int i = 0; i < 90; i++)
            {
                w.Ports[i] = new PortState();
            }
            string[] port_lines = File.ReadAllText(port_path).Split('\n');
            for (int i = 0; i < port_lines.Length - 1 && i < 90; i++)
            {
                string[] c = port_lines[i].Split('\t');
                w.Ports[i].X = F(c[3]);
                w.Ports[i].Z = F(c[4]);
            }

            foreach (string raw in File.ReadAllLines(world_path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] f = line.Split('|');
                int k = 1;
                switch (f[0])
                {
                    case "set":
                        w.Settings[f[1]] = f[2].StartsWith("now") ? Clock(f[2]).ToString(CultureInfo.InvariantCulture) : f[2];
                        break;
                    case "player":
                        {
                            Player p = new Player();
                            p.UserId = f[k++]; p.Password = f[k++]; p.SocialId = f[k++]; p.UserIdx = I(f[k++]);
                            p.Nickname = f[k++]; p.CompanyName = f[k++]; p.Cash = L(f[k++]); p.Value = L(f[k++]);
                            p.Credit = I(f[k++]); p.RewardCredit = I(f[k++]); p.MainPort = I(f[k++]); p.License = I(f[k++]);
                            p.Experience = I(f[k++]); p.Trust = I(f[k++]); p.TutorialDone = I(f[k++]) == 1;
                            p.CurrentTime = L(f[k++]); p.PlayMode = I(f[k++]); p.Color0 = I(f[k++]); p.Color1 = I(f[k++]);
                            p.Star = I(f[k++]); p.PaidAccount = I(f[k++]); p.InAppSum = I(f[k++]); p.TrustReward = I(f[k++]);
                            p.CouponShip = I(f[k++]); p.CouponFuel = I(f[k++]); p.CouponMaintenance = I(f[k++]);
                            p.Rank = I(f[k++]); p.PreRank = p.Rank; p.AllianceId = I(f[k++]);
                            p.LastLoginDay = f.Length > k ? Clock(f[k++]) / 10000 : 0;
                            p.SocialRegistered = p.SocialId.Length > 0;
                            p.HasCompany = p.CompanyName.Length > 0;
                            p.ReportTime = p.CurrentTime;
                            w.Players.Add(p);
                        }
                        break;
                    case "company":
                        {
                            Company c = new Company();
                            c.UserIdx = I(f[k++]); c.Nickname = f[k++]; c.CompanyName = f[k++]; c.Value = L(f[k++]);
                            c.Ships = I(f[k++]); c.Traffic = L(f[k++]); c.TotalTons = L(f[k++]); c.License = I(f[k++]);
                            c.Color0 = I(f[k++]); c.Color1 = I(f[k++]);
                            w.Companies.Add(c);
                        }
                        break;
                    case "model":
                        {
                            ShipModel m = new ShipModel();
                            m.Idx = I(f[k++]); m.Type = I(f[k++]); m.Class = I(f[k++]); m.Price = I(f[k++]); m.Dwt = I(f[k++]);
                            m.Speed = I(f[k++]); m.IntFuelTank = L(f[k++]) * 100000; m.IntFuelConsumption = (int)(F(f[k++]) * 100000);
                            m.DailyCost = I(f[k++]); m.EntryFee = I(f[k++]); m.DockingFee = I(f[k++]); m.Length = I(f[k++]);
                            m.Width = I(f[k++]); m.Delivery = I(f[k++]); m.ReleaseDate = L(f[k++]); m.UrgentBuyCredit = I(f[k++]);
                            m.UpgradeCredit = I(f[k++]);
                            w.Models[m.Idx] = m;
                        }
                        break;
                    case "ship":
                        {
                            Ship s = new Ship();
                            s.OwnerIdx = I(f[k++]); s.DbIdx = I(f[k++]); s.Idx = I(f[k++]); s.Model = I(f[k++]); s.Name = f[k++];
                            s.Status = I(f[k++]); s.RegularOperation = I(f[k++]);
                            for (int j = 0; j < 6; j++)
                            {
                                s.Port[j] = I(f[k++]);
                            }
                            s.Speed = I(f[k++]);
                            int lifetime = I(f[k++]);
                            s.IntLifetime = lifetime * 100000;
                            s.IntMaintenance = I(f[k++]) * 100000;
                            int fuel = I(f[k++]);
                            s.DepartTime = L(f[k++]); s.ArrivalTime = L(f[k++]); s.Upgrade = I(f[k++]); s.Loads = I(f[k++]);
                            s.BidEndTime = Clock(f[k++]);
                            ShipModel m = w.Models[s.Model];
                            s.Value = (int)((long)m.Price * lifetime / 100);
                            s.Dwt = m.Dwt;
                            s.RegularSpeed = m.Speed;
                            s.IntFuelConsumption = m.IntFuelConsumption;
                            s.IntFuelLevel = m.IntFuelTank * fuel / 100;
                            s.AvgFuelCost = 500;
                            w.Ships.Add(s);
                        }
                        break;
                    case "port":
                        {
                            PortState p = w.Ports[I(f[k++])];
                            p.Exist = I(f[k++]); p.Value = L(f[k++]);
                            for (int j = 0; j < 4; j++)
                            {
                                p.Pier[j] = I(f[k++]);
                            }
                            p.TrailerPrice = I(f[k++]); p.WarehousePrice = I(f[k++]); p.Region = I(f[k++]); p.Business = I(f[k++]);
                            p.FuelPrice = I(f[k++]); p.OwnerIdx = I(f[k++]);
                            string[] items = f[k++].Split(',');
                            for (int j = 0; j < items.Length && j < 10; j++)
                            {
                                p.ExportItems[j] = I(items[j]);
                            }
                        }
                        break;
                    case "branch":
                        w.Branches.Add(new Branch { UserIdx = I(f[1]), Port = I(f[2]), Level = I(f[3]), Workshop = I(f[4]), FuelTank = I(f[5]), Trailer = I(f[6]), Warehouse = I(f[7]) });
                        break;
                    case "short":
                        w.ShortContracts.Add(new ShortContract { Port = I(f[1]), Pier = I(f[2]), Idx = I(f[3]), Item = I(f[4]), Weight = I(f[5]), Fare = I(f[6]), To = I(f[7]), Trust = I(f[8]), Exp = I(f[9]), Deadline = L(f[10]) });
                        break;
                    case "offer":
                        w.Offers.Add(new ContractOffer { Idx = I(f[1]), From = I(f[2]), To = I(f[3]), Item = I(f[4]), Period = I(f[5]), WeightYear = I(f[6]), MaxBidPrice = I(f[7]), BidEndTime = Clock(f[8]), WinCompanyNum = I(f[9]), BidCount = I(f[10]), EarnExperience = I(f[11]) });
                        break;
                    case "bid":
                        w.Bids.Add(new ContractBid { UserIdx = I(f[1]), ContractIdx = I(f[2]), Price = I(f[3]), Win = I(f[4]), BidEndPlayTime = f.Length > 5 ? L(f[5]) : 0 });
                        w.Offers.Find(o => o.Idx == I(f[2])).Closed |= I(f[4]) != 0;
                        break;
                    case "long":
                        {
                            LongContract c = new LongContract();
                            c.UserIdx = I(f[k++]); c.Idx = I(f[k++]); c.From = I(f[k++]); c.To = I(f[k++]); c.Item = I(f[k++]);
                            c.Status = I(f[k++]); c.Period = I(f[k++]); c.WeightYear = I(f[k++]); c.FareYear = I(f[k++]);
                            c.ContractTime = L(f[k++]); c.StartTime = L(f[k++]); c.CurrentPeriod = I(f[k++]);
                            c.ShipmentWeight = I(f[k++]); c.CompleteWeight = I(f[k++]); c.EarnExperience = I(f[k++]);
                            c.Hold = I(f[k++]); c.AllianceId = I(f[k++]); c.TransferCnt = I(f[k++]);
                            w.LongContracts.Add(c);
                        }
                        break;
                    case "alliance":
                        w.Alliances.Add(new Alliance { Id = I(f[1]), Name = f[2], MasterIdx = I(f[3]), SubMasterIdx = I(f[4]), Language = I(f[5]), Permission = I(f[6]), Point = I(f[7]), Level = I(f[8]), Notice = f[9] });
                        break;
                    case "member":
                        w.FindAlliance(I(f[1])).Members.Add(new AllianceMember { UserIdx = I(f[2]), Accepted = I(f[3]), CompleteWeight = I(f[4]) });
                        break;
                    case "acontract":
                        w.FindAlliance(I(f[1])).Contracts.Add(new AllianceContract { Idx = I(f[2]), From = I(f[3]), To = I(f[4]), Item = I(f[5]), Status = I(f[6]), Period = I(f[7]), Weight = I(f[8]), Fare = I(f[9]), StartTime = Clock(f[10]), CompleteWeight = I(f[11]) });
                        break;
                    case "post":
                        w.FindAlliance(I(f[1])).Posts.Add(new AlliancePost { Idx = L(f[2]), UserIdx = I(f[3]), Memo = f[4], Date = L(f[5]), Type = I(f[6]) });
                        break;
                    case "apair":
                        w.AlliancePairs.Add(new AlliancePair { Idx = I(f[1]), From = I(f[2]), To = I(f[3]), Period = I(f[4]), Item = new int[] { I(f[5]), I(f[8]) }, Weight = new int[] { I(f[6]), I(f[9]) }, Fare = new int[] { I(f[7]), I(f[10]) } });
                        break;
                    case "wharf":
                        w.WharfMaxDwt[I(f[1]), I(f[2])] = I(f[3]);
                        w.WharfValueRatio[I(f[1]), I(f[2])] = F(f[4]);
                        break;
                    case "alevel":
                        for (int j = 0; j < 4; j++)
                        {
                            w.AllianceLevels[I(f[1]), j] = I(f[2 + j]);
                        }
                        break;
                    case "region":
                        w.RegionTrend[I(f[1]), 0] = I(f[2]);
                        w.RegionTrend[I(f[1]), 1] = I(f[3]);
                        {
                            string[] values = f[4].Split(',');
                            for (int j = 0; j < 40; j++)
                            {
                                w.RegionValue[I(f[1]), j] = F(values[Math.Min(j, values.Length - 1)]);
                            }
                        }
                        break;
                    case "books":
                        {
                            Player p = w.Players.Find(x => x.UserIdx == I(f[1]));
                            p.AccountBook = Numbers(f[2], 38);
                            p.ValueHistory = Numbers(f[3], 41);
                            p.VolumeHistory = Numbers(f[4], 41);
                        }
                        break;
                    case "mail":
                        w.Mails.Add(new Mail { Idx = L(f[1]), ReceiverIdx = I(f[2]), SenderIdx = I(f[3]), Date = Clock(f[4]), Message = f[5] });
                        w.Players.FindAll(x => x.UserIdx == I(f[2])).ForEach(x => x.NewMail = true);
                        break;
                    case "alarm":
                        w.Alarms.Add(new Alarm { Idx = L(f[1]), Msg = I(f[2]), Arg0 = I(f[3]), Arg1 = I(f[4]), Arg2 = I(f[5]), Date = L(f[6]) });
                        break;
                    case "news":
                        w.News.Add(new News { Msg = I(f[1]), Arg0 = L(f[2]), Arg1 = L(f[3]), Arg2 = L(f[4]), Arg3 = L(f[5]), Date = L(f[6]), PortNum = I(f[7]) });
                        break;
                    case "notice":
                        w.Notices.Add(new Notice { Title = f[1], Msg = f[2], Date = L(f[3]) });
                        break;
                    default:
                        throw new FormatException("world.txt: unknown record " + f[0]);
                }
            }
            return w;
        }

        public string Setting(string name)
        {
            return Settings[name];
        }

        public long SettingLong(string name)
        {
            return L(Settings[name]);
        }

        public Player FindPlayer(string user_id)
        {
            return Players.Find(p => p.UserId == user_id);
        }

        public Alliance FindAlliance(int id)
        {
            return Alliances.Find(a => a.Id == id);
        }

        /// <summary>
        /// The company of a user index: a rival company, or a player's company with its ships
        /// counted from the world (an unknown index gives empty names).
        /// </summary>
        public Company CompanyOf(int user_idx)
        {
            Player p = Players.Find(x => x.UserIdx == user_idx);
            if (p == null)
            {
                return Companies.Find(x => x.UserIdx == user_idx) ?? new Company { UserIdx = user_idx, Nickname = string.Empty, CompanyName = string.Empty };
            }
            List<Ship> ships = Ships.FindAll(s => s.OwnerIdx == user_idx);
            long tons = 0;
            ships.ForEach(s => tons += s.Dwt);
            return new Company
            {
                UserIdx = user_idx, Nickname = p.Nickname, CompanyName = p.CompanyName, Value = p.Value, Ships = ships.Count, Traffic = p.TotalVolume,
                TotalTons = tons, Star = p.Star, License = p.License, Color0 = p.Color0, Color1 = p.Color1
            };
        }

        public int NewId()
        {
            return ++NextId;
        }

        /// <summary>
        /// The server clock now, as yyyyMMddHHmmss.
        /// </summary>
        public static long Now()
        {
            return long.Parse(DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A server-clock time as yyyyMMddHHmm: a number, or "now" with an offset such as now+2d,
        /// now-3h, now+30m.
        /// </summary>
        public static long Clock(string s)
        {
            s = s.Trim();
            if (!s.StartsWith("now"))
            {
                return L(s);
            }
            DateTime t = DateTime.Now;
            if (s.Length > 3)
            {
                double n = double.Parse(s.Substring(3, s.Length - 4), CultureInfo.InvariantCulture);
                char unit = s[s.Length - 1];
                t = unit == 'd' ? t.AddDays(n) : unit == 'h' ? t.AddHours(n) : t.AddMinutes(n);
            }
            return long.Parse(t.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A game-clock time (yyyyMMdd and two digits of hundredths of a day) moved by days.
        /// </summary>
        public static long AddDays(long time, double days)
        {
            DateTime d = DateTime.ParseExact((time / 100).ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture);
            double hundredths = time % 100 + days * 100;
            int whole = (int)Math.Floor(hundredths / 100);
            d = d.AddDays(whole);
            int rest = (int)Math.Round(hundredths - whole * 100.0);
            if (rest >= 100)
            {
                d = d.AddDays(1);
                rest -= 100;
            }
            return long.Parse(d.ToString("yyyyMMdd", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) * 100 + rest;
        }

        /// <summary>
        /// Days from one game-clock time to another.
        /// </summary>
        public static double DaysBetween(long from, long to)
        {
            DateTime a = DateTime.ParseExact((from / 100).ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture);
            DateTime b = DateTime.ParseExact((to / 100).ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture);
            return (b - a).TotalDays + (to % 100 - from % 100) / 100.0;
        }

        public Ship FindShip(int owner_idx, int idx)
        {
            return Ships.Find(s => s.OwnerIdx == owner_idx && s.Idx == idx);
        }

        public static int I(string s)
        {
            return int.Parse(s.Trim(), CultureInfo.InvariantCulture);
        }

        public static long L(string s)
        {
            return long.Parse(s.Trim(), CultureInfo.InvariantCulture);
        }

        public static float F(string s)
        {
            return float.Parse(s.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A comma list of numbers, its last one repeated up to count numbers.
        /// </summary>
        private static long[] Numbers(string s, int count)
        {
            string[] items = s.Split(',');
            long[] numbers = new long[count];
            for (int i = 0; i < count; i++)
            {
                numbers[i] = L(items[Math.Min(i, items.Length - 1)]);
            }
            return numbers;
        }
    }
}
