// Stand-in for the game server's login, account, new-company and renaming php scripts.
using System;
using System.Collections.Generic;

namespace Server
{
    internal class LoginHandlers : Handlers
    {
        private string route_block;
        // Seeded, so that runs repeat.
        private readonly Random random = new Random(0);

        public LoginHandlers(GameServer server) : base(server)
        {
        }

        public override void Register(Dictionary<string, Func<string[], string>> h)
        {
            h["login/check_version.php"] = CheckVersion;
            h["login/check_account.php"] = CheckAccount;
            h["account/copy_social_account.php"] = CopySocialAccount;
            h["account/register_social_1.php"] = RegisterSocial;
            h["login/check_login_3.php"] = CheckLogin;
            h["login/update_user_data_4.php"] = UpdateUserData;
            h["login/load_user_data1_10.php"] = LoadUserData1;
            h["login/load_user_data2_5.php"] = LoadUserData2;
            h["login/load_user_data3_13.php"] = LoadUserData3;
            h["login/load_user_data4_3.php"] = LoadUserData4;
            h["login/load_user_data5_8.php"] = LoadUserData5;
            h["login/retry_daily_bonus.php"] = RetryDailyBonus;
            h["account/register_user.php"] = RegisterUser;
            h["login/select_play_mode.php"] = SelectPlayMode;
            h["company/update_company_profile.php"] = UpdateCompanyProfile;
            h["company/select_headquarter.php"] = SelectHeadquarter;
            h["company/tutorial_done.php"] = TutorialDone;
            h["ship/change_ship_name.php"] = ChangeShipName;
            h["change_user_info/change_nickname.php"] = ChangeNickname;
            h["alliance/change_alliance_name.php"] = ChangeAllianceName;
        }

        private string CheckVersion(string[] f)
        {
            return Reply(server.VersionOverride ?? world.Setting("version"), world.Setting("maintenance_time"));
        }

        // 1` SocialID` UserID` Passwd
        private string CheckAccount(string[] f)
        {
            string social_id = f[1];
            Player by_social = world.Players.Find(p => p.SocialId == social_id);
            Player by_id = PlayerOf(f);
            if (by_social != null)
            {
                if (by_id == by_social)
                {
                    return "check_account_ok";
                }
                return Reply(by_social.Nickname, "exist_social_id");
            }
            if (by_id != null)
            {
                return "empty_social";
            }
            return "no_userid";
        }

        // 1` SocialID` UserID` Passwd
        private string CopySocialAccount(string[] f)
        {
            Player p = world.Players.Find(x => x.SocialId == f[1]);
            if (p == null)
            {
                return "no_userid";
            }
            return Reply(p.UserId, "copy_social_account_ok");
        }

        // 1` SocialID` 0|1 (1: take the sign-in id from the player it is linked to)` UserID` Passwd
        private string RegisterSocial(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            Player other = world.Players.Find(x => x.SocialId == f[1]);
            if (other != null && other != p && f[2] != "1")
            {
                return "already_registered";
            }
            if (other != null && other != p)
            {
                other.SocialId = string.Empty;
                other.SocialRegistered = false;
            }
            p.SocialId = f[1];
            p.SocialRegistered = true;
            return "register_social_ok";
        }

        // DeveloperLogin` PlayMode` 7` UserID` Passwd
        private string CheckLogin(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            if (p.PaidAccount == 1 && p.PlayMode < 0)
            {
                return Reply(p.UserIdx, p.PaidAccount, "login_ok");
            }
            return Reply(p.UserIdx, p.PlayMode, !p.HasCompany ? "login_ok_ch" : p.MainPort < 0 ? "login_ok_ch_co" : "login_ok_ch_hq");
        }

        private bool NicknameTaken(string nickname)
        {
            return world.Players.Exists(x => x.Nickname == nickname) || world.Companies.Exists(x => x.Nickname == nickname);
        }

        // nickname` SocialID (empty without sign-in)
        private string RegisterUser(string[] f)
        {
            if (NicknameTaken(f[0]))
            {
                return "exist_name";
            }
            Player p = new Player();
            p.UserIdx = world.Players.Count + 2000;
            p.UserId = string.Format("ST{0:D8}", p.UserIdx);
            p.Password = "pw" + world.NextId++;
            p.Nickname = f[0];
            p.SocialId = f[1];
            p.SocialRegistered = f[1].Length > 0;
            p.CompanyName = string.Empty;
            p.HasCompany = false;
            p.MainPort = -1;
            world.Players.Add(p);
            return Reply(p.UserId, p.Password, "register_user_ok");
        }

        // mode` UserID` Passwd
        private string SelectPlayMode(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.PlayMode = I(f[0]);
            return "select_play_mode_ok";
        }

        /// <summary>
        /// Names the company and sets its colours; a player without a company starts a new one,
        /// with the start cash, credit (only the account's first company, still in its tutorial) and
        /// time, still to choose its headquarters.
        /// </summary>
        // RID` company_name` color0` color1` UserID` Passwd
        private string UpdateCompanyProfile(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            if (world.Players.Exists(x => x != p && x.CompanyName == f[1]) || world.Companies.Exists(x => x.CompanyName == f[1]))
            {
                return "exist_name";
            }
            if (!p.HasCompany)
            {
                p.HasCompany = true;
                p.MainPort = -1;
                p.Cash = world.SettingLong("start_cash");
                AddCredit(p, p.TutorialDone ? 0 : (int)world.SettingLong("start_credit"));
                p.Value = p.Cash;
                p.CurrentTime = world.SettingLong("start_time");
                p.ReportTime = p.CurrentTime;
            }
            p.CompanyName = f[1];
            p.Color0 = I(f[2]);
            p.Color1 = I(f[3]);
            return "update_company_profile_ok";
        }

        // RID` port` UserID` Passwd
        private string SelectHeadquarter(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.MainPort = I(f[1]);
            world.Branches.Add(new Branch { UserIdx = p.UserIdx, Port = p.MainPort, Level = 1 });
            return "select_headquarter_ok";
        }

        // RID` UserID` Passwd
        private string TutorialDone(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.TutorialDone = true;
            return "tutorial_done_ok";
        }

        /// <summary>
        /// The reply gives the ship's status and times: status, depart_time, arrival_time.
        /// </summary>
        // RID` ship idx` name` UserID` Passwd
        private string ChangeShipName(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            s.Name = f[2];
            // Named, a new ship goes to work: anchored in its port, or a drill ship exploring its
            // field from its deployment.
            if (s.Status == -1)
            {
                s.Status = s.Model == 21 ? 8 : 0;
                if (s.Model == 21)
                {
                    s.ArrivalTime = World.AddDays(s.DepartTime, world.SettingLong("exploration_days"));
                }
            }
            return Reply(s.Status, s.DepartTime, s.ArrivalTime, "change_ship_name_ok");
        }

        // RID` nickname` UserID` Passwd
        private string ChangeNickname(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            if (NicknameTaken(f[1]))
            {
                return "exist_name";
            }
            p.Nickname = f[1];
            return "change_nickname_ok";
        }

        // RID` alliance_id` name` UserID` Passwd
        private string ChangeAllianceName(string[] f)
        {
            Player p = PlayerOf(f);
            Alliance a = world.FindAlliance(I(f[1]));
            if (p == null || a == null || a.MasterIdx != p.UserIdx)
            {
                return "not_alliance_master";
            }
            if (world.Alliances.Exists(x => x.Name == f[2]))
            {
                return "exist_name";
            }
            a.Name = f[2];
            return "change_alliance_name_ok";
        }

        // RID` DeveloperLogin` UserID` Passwd
        private string UpdateUserData(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            // A company's first login of a real day brings the login bonus, the daily chest and, in
            // multi play, the game days of the real days away (no further than the channel's time).
            long today = World.Clock("now") / 10000;
            if (p.LastLoginDay != today)
            {
                p.LoginBonus = true;
                DrawDailyBonus(p);
                if (p.LastLoginDay > 0 && p.PlayMode == 0)
                {
                    float days = (float)Math.Max(0, Math.Min(World.DaysBetween(p.LastLoginDay * 100, today * 100), World.DaysBetween(p.CurrentTime, L(world.Setting("channel_proceed_time")))));
                    p.CurrentTime = World.AddDays(p.CurrentTime, days);
                    p.SkippedDays += days;
                }
                p.LastLoginDay = today;
            }
            string reply = Reply(p.SkippedDays, "update_user_data_ok");
            p.SkippedDays = 0;
            return reply;
        }

        // 1` 0` Language` DeveloperLogin` UserID` Passwd
        private string LoadUserData1(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.Language = I(f[2]);
            Alliance a = world.FindAlliance(Math.Abs(p.AllianceId));
            Reply r = new Reply();
            r.AddAll(p.TutorialDone, p.SocialRegistered, p.Star, p.PaidAccount, p.InAppSum);
            r.Add(World.Now());
            r.AddAll(world.Setting("space_num"), world.Setting("channel_num"), world.Setting("channel_version"), world.Setting("reward"));
            r.Add(world.Setting("channel_proceed_time"));
            string end = p.ContinuedSinglePlay ? "0" : world.Setting("channel_end_time");
            r.Add(end == "0" ? 0 : World.Clock(end));
            r.AddAll(p.AllianceId, p.AllianceId > 0 && a != null ? a.Level : 0, p.AllianceId > 0 && a != null && a.Posts.Count > 0 ? 1 : 0);
            r.AddAll(world.Setting("slow_channel"), world.Setting("play_end_time"));
            r.AddAll(p.UserIdx, p.Nickname, p.CompanyName, p.Cash, p.Value, p.Credit, p.RewardCredit, p.MainPort);
            r.AddAll(p.TotalVolume, p.TotalDistance, p.Color0, p.Color1, p.CurrentTime);
            r.AddAll(p.Experience, p.Trust, p.License, p.TrustReward, p.BidBlockTime);
            r.AddAll(p.CouponShip, p.CouponFuel, p.CouponMaintenance);
            for (int j = 0; j < 38; j++)
            {
                r.Add(p.AccountBook != null ? p.AccountBook[j] : 0);
            }
            r.Add(p.NewMail);
            for (int j = 0; j < 41; j++)
            {
                r.Add(p.ValueHistory != null ? p.ValueHistory[j] : p.Value);
            }
            for (int j = 0; j < 41; j++)
            {
                r.Add(p.VolumeHistory != null ? p.VolumeHistory[j] : j == 0 ? p.TotalVolume : 0);
            }
            r.AddAll(p.LoginBonus, p.DailyBonusType, p.DailyBonusAmount, RankOf(p), p.PreRank);
            // A game ends for everyone at the channel's end time, a single play one until it is
            // continued; GameEnd marks a game that ended otherwise.
            bool game_end = p.GameEnd || end != "0" && World.Clock(end) <= World.Clock("now");
            r.Add(game_end);
            if (game_end)
            {
                r.AddAll(world.Setting("reward"), p.Star);
            }
            r.Add("load_ok");
            // The client shows the login bonus and then the chest only with the tutorial done, the
            // game not ended and the company not bankrupt (value below 0); until then they wait.
            // The chest's rank is the previous rank at the next chest.
            if (p.LoginBonus && p.TutorialDone && !game_end && p.Value >= 0)
            {
                AddCredit(p, (int)world.SettingLong("LoginBonusCredit"));
                p.LoginBonus = false;
                ApplyDailyBonus(p);
                p.PreRank = RankOf(p);
            }
            return r.ToString();
        }

        // RoutePointsVersion` UserID` Passwd
        private string LoadUserData2(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            Reply r = new Reply();
            string version = world.Setting("route_version");
            r.Add(version);
            string route = string.Empty;
            if (f[0] != version)
            {
                route = RouteBlock();
            }

            Reply rest = new Reply();
            List<ContractBid> bids = world.Bids.FindAll(b => b.UserIdx == p.UserIdx);
            rest.Add(bids.Count);
            foreach (ContractBid b in bids)
            {
                ContractOffer o = world.Offers.Find(x => x.Idx == b.ContractIdx);
                rest.AddAll(o.Idx, o.From, o.To, o.Item, b.Price, b.BidEndPlayTime, b.Win, o.Period, o.WeightYear, o.MaxBidPrice, o.BidEndTime, o.WinCompanyNum, o.BidCount, o.EarnExperience);
            }
            List<LongContract> longs = world.LongContracts.FindAll(c => c.UserIdx == p.UserIdx);
            rest.Add(longs.Count);
            foreach (LongContract c in longs)
            {
                rest.AddAll(c.Idx, c.From, c.To, c.Item, c.Status, c.Period, c.WeightYear, c.FareYear, c.ContractTime, c.StartTime, c.CurrentPeriod, c.ShipmentWeight, c.CompleteWeight, c.EarnExperience, c.Hold, c.AllianceId, c.TransferCnt);
            }
            AddRunningContracts(rest, p.AllianceId > 0 ? world.FindAlliance(p.AllianceId) : null, p, true);
            return route.Length > 0 ? r + "` " + route + "` " + rest + "` load_ok" : r + "` " + rest + "` load_ok";
        }

        /// <summary>
        /// Route points for every port pair i &lt; j: a straight line of points between the two
        /// ports (or across the map's wrap, when that is shorter), and its length in nautical miles
        /// measured the way Function.GetRouteDistance does.
        /// </summary>
        private string RouteBlock()
        {
            if (route_block != null)
            {
                return route_block;
            }
            Reply points = new Reply();
            Reply distances = new Reply();
            int point_count = 0;
            int distance_count = 0;
            for (int a = 0; a < 89; a++)
            {
                for (int b = a + 1; b < 90; b++)
                {
                    List<float[]> line = Route(world.Ports[a], world.Ports[b]);
                    foreach (float[] pt in line)
                    {
                        points.AddAll(a, b, Math.Round(pt[0], 2), Math.Round(pt[1], 2));
                        point_count++;
                    }
                    distances.AddAll(a, b, RouteDistance(line));
                    distance_count++;
                }
            }
            route_block = point_count + "` " + points + "` " + distance_count + "` " + distances;
            return route_block;
        }

        private static List<float[]> Route(PortState pa, PortState pb)
        {
            float ax = pa.X, bx = pb.X;
            float best = Length(ax, pa.Z, bx, pb.Z);
            float from_x = ax, to_x = bx;
            if (ax >= bx && Length(ax - 267.8f, pa.Z, bx, pb.Z) < best)
            {
                best = Length(ax - 267.8f, pa.Z, bx, pb.Z);
                from_x = ax - 267.8f;
            }
            if (bx >= ax && Length(ax, pa.Z, bx - 267.8f, pb.Z) < best)
            {
                best = Length(ax, pa.Z, bx - 267.8f, pb.Z);
                to_x = bx - 267.8f;
            }
            int n = Math.Max(2, (int)(best / 10) + 2);
            List<float[]> line = new List<float[]>();
            for (int k = 0; k < n; k++)
            {
                float t = k / (float)(n - 1);
                line.Add(new float[] { from_x + (to_x - from_x) * t, pa.Z + (pb.Z - pa.Z) * t });
            }
            return line;
        }

        private static float Length(float x0, float z0, float x1, float z1)
        {
            return (float)Math.Sqrt((x0 - x1) * (x0 - x1) + (z0 - z1) * (z0 - z1));
        }

        private static int RouteDistance(List<float[]> line)
        {
            float distance = 0;
            for (int i = 0; i < line.Count - 1; i++)
            {
                float cx = line[i][0] < -133.9f ? line[i][0] + 267.8f : line[i][0];
                float nx = line[i + 1][0] < -133.9f ? line[i + 1][0] + 267.8f : line[i + 1][0];
                distance += Distance(cx, line[i][1], nx, line[i + 1][1]);
            }
            return (int)(distance * 0.539957f);
        }

        private static int Distance(float x0, float z0, float x1, float z1)
        {
            double lng0 = (x0 + 8.83) / 267.8 * 2 * Math.PI;
            double lng1 = (x1 + 8.83) / 267.8 * 2 * Math.PI;
            double t0 = Math.Exp((z0 + 21.46) / 267.8 * 4 * Math.PI);
            double t1 = Math.Exp((z1 + 21.46) / 267.8 * 4 * Math.PI);
            double lat0 = Math.Asin((t0 - 1) / (t0 + 1));
            double lat1 = Math.Asin((t1 - 1) / (t1 + 1));
            double a = Math.Abs(lng0 - lng1) / 2;
            double b = Math.Abs(lat0 - lat1) / 2;
            double r = Math.Sqrt(Math.Pow(Math.Sin(b), 2) + Math.Cos(lat0) * Math.Cos(lat1) * Math.Pow(Math.Sin(a), 2));
            return (int)(12756 * Math.Asin(r));
        }

        // UserID` Passwd
        private string LoadUserData3(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            Reply r = new Reply();
            int model_count = 0;
            Reply models = new Reply();
            foreach (ShipModel m in world.Models)
            {
                if (m == null)
                {
                    continue;
                }
                model_count++;
                models.AddAll(m.Idx, m.Type, m.Class, m.Price, m.Dwt, m.Speed, m.IntFuelTank, m.IntFuelConsumption, m.DailyCost, m.EntryFee, m.DockingFee, m.Length, m.Width, m.Delivery, m.ReleaseDate, m.UrgentBuyCredit, m.UpgradeCredit);
            }
            r.Add(model_count);
            r.Add(models);
            List<Ship> ships = world.Ships.FindAll(s => s.OwnerIdx == p.UserIdx);
            r.Add(ships.Count);
            foreach (Ship s in ships)
            {
                AddShip(r, s);
            }
            r.Add(0);
            List<UsedShipBid> bids = world.UsedShipBids.FindAll(b => b.UserIdx == p.UserIdx);
            r.Add(bids.Count);
            foreach (UsedShipBid b in bids)
            {
                Ship s = world.Ships.Find(x => x.Idx == b.ShipIdx);
                if (s == null)
                {
                    r.AddAll(b.ShipIdx, 0, 0, 0, b.Price, 0, p.CurrentTime, b.Win, string.Empty, 0, 0, 0, 0);
                    continue;
                }
                Company c = world.CompanyOf(s.OwnerIdx);
                r.AddAll(s.Idx, s.Model, s.Value, s.IntLifetime, b.Price, s.BidEndTime, 0, b.Win, c.CompanyName, c.Color0, c.Color1, AverageBid(s.Idx), BidsOn(s.Idx).Count);
            }
            r.Add("load_ok");
            return r.ToString();
        }

        // A ship's contract slot fields in the order the client reads them, six slots each: item,
        // weight, fare, from, to, deadline, trust, exp, contract id and type (0, a short contract).
        private static readonly Func<ShortContract, long>[] SlotFields =
        {
            c => c.Item, c => c.Weight, c => c.Fare, c => c.Port, c => c.To, c => c.Deadline, c => c.Trust, c => c.Exp, c => c.Idx, c => 0
        };

        private static void AddShip(Reply r, Ship s)
        {
            r.AddAll(s.DbIdx, s.Idx, s.Model, s.Name, s.Value, s.IntLifetime, s.IntLifetime, s.Dwt, s.RegularSpeed, s.IntFuelConsumption, s.Upgrade, s.Status, s.RegularOperation);
            for (int k = 0; k < 6; k++)
            {
                r.Add(s.Port[k]);
            }
            r.AddAll(s.Speed, s.Loads, s.RegularFare, s.IntFuelLevel, s.IntFuelLevel, s.AvgFuelCost, s.IntMaintenance, s.MaintenanceEndTime, s.IntMaintenance);
            r.AddAll(s.DepartTime, s.ArrivalTime, s.NextPortStopTime, s.EveryPortStop, s.EventType, s.EventTime, s.EventPeriod, s.EventArg0);
            r.AddAll(0, 0, s.TotalVolume, s.TotalDistance);
            for (int k = 0; k < 26; k++)
            {
                r.Add(0);
            }
            foreach (Func<ShortContract, long> field in SlotFields)
            {
                for (int k = 0; k < 6; k++)
                {
                    r.Add(k < s.Cargo.Count ? field(s.Cargo[k]) : 0);
                }
            }
            r.Add(s.BidEndTime);
        }

        // UserID` Passwd
        private string LoadUserData4(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            Reply r = new Reply();
            r.Add(90);
            for (int i = 0; i < 90; i++)
            {
                PortState s = world.Ports[i];
                r.AddAll(i, s.Exist, s.Value, s.Pier[0], s.Pier[1], s.Pier[2], s.Pier[3], s.TrailerPrice, s.WarehousePrice);
            }
            r.Add(90);
            for (int i = 0; i < 90; i++)
            {
                PortState s = world.Ports[i];
                r.AddAll(i, s.Region, s.Business);
                for (int k = 0; k < 10; k++)
                {
                    r.Add(s.ExportItems[k]);
                }
            }
            for (int i = 0; i < 90; i++)
            {
                r.Add(i);
                for (int k = 0; k < 12; k++)
                {
                    r.Add(world.Ports[i].FuelPrice);
                }
            }
            List<Branch> branches = world.Branches.FindAll(b => b.UserIdx == p.UserIdx);
            r.Add(branches.Count);
            foreach (Branch b in branches)
            {
                r.AddAll(b.Port, b.Level, b.Workshop, b.FuelTank, b.Trailer, b.Warehouse, 0, 0, 0, 0, 0, 0, 0, 0);
            }
            r.Add(8);
            for (int i = 0; i < 8; i++)
            {
                r.AddAll(i, world.RegionTrend[i, 0], world.RegionTrend[i, 1]);
                for (int k = 0; k < 40; k++)
                {
                    r.Add(world.RegionValue[i, k]);
                }
            }
            r.Add("load_ok");
            return r.ToString();
        }

        private static readonly string[] Constants =
        {
            "BuyPortCredit", "CancelOrderShipCredit", "BuyFuelTankCredit", "BuyWorkshopCredit", "ChangeNameCredit",
            "AddOrderShipCredit", "MonthlyFuelTankOperationCost", "MonthlyWorkshopOperationCost", "ResetBidBlockTimeCredit",
            "SpecialBidCredit", "GetLicenseCredit", "LoginBonusCredit", "DiscountRateOfBuyShipCostCoupon",
            "DiscountRateOfFuelPriceCoupon", "DiscountRateOfMaintenanceCostCoupon", "DailyBonusTryAgainCredit",
            "MailToAllCredit", "OpenBranchCost", "BranchOperationCost",
            "LicenseValue0", "LicenseValue1", "LicenseValue2", "LicenseValue3", "LicenseValue4", "LicenseValue5",
            "TrustRewardcredit", "GameOverCash", "GameOverValuePercent", "BiddingUsedShipCredit", "LongContractCancelCredit",
            "LongContractTimeAddCredit", "StartAllianceExperience", "StartAllianceTrust", "StartAllianceCredit",
            "JoinAllianceTrust", "MaxAllianceMemberNum"
        };

        // UserID` Passwd
        private string LoadUserData5(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            Reply r = new Reply();
            // News dated later come with the next monthly report, which sends those dated since this load.
            List<News> news = world.News.FindAll(n => n.Date <= p.CurrentTime / 100);
            p.ReportTime = p.CurrentTime;
            r.Add(news.Count);
            foreach (News n in news)
            {
                r.AddAll(n.Msg, n.Arg0, n.Arg1, n.Arg2, n.Arg3, n.Date, n.PortNum);
            }
            AddAlarms(r);
            r.Add(world.Notices.Count);
            foreach (Notice n in world.Notices)
            {
                r.AddAll(n.Title, n.Msg, n.Date);
            }
            AddCompanyNewsFrom(r, p, 0);
            r.AddAll(world.Setting("ShipUpgradeDwtRatio"), world.Setting("ShipUpgradeFuelConsumptionRatio"), world.Setting("ShipUpgradeSpeedRatio"));
            r.Add(20);
            for (int i = 0; i < 4; i++)
            {
                for (int k = 0; k < 5; k++)
                {
                    r.AddAll(i, k, world.WharfMaxDwt[i, k], world.WharfValueRatio[i, k]);
                }
            }
            r.Add(11);
            for (int i = 0; i < 11; i++)
            {
                r.AddAll(i, world.AllianceLevels[i, 0], world.AllianceLevels[i, 1], world.AllianceLevels[i, 2], world.AllianceLevels[i, 3]);
            }
            foreach (string name in Constants)
            {
                r.Add(world.Setting(name));
            }
            r.Add("load_ok");
            return r.ToString();
        }

        // RID` CurrentTime` UserID` Passwd
        private string RetryDailyBonus(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int cost = (int)world.SettingLong("DailyBonusTryAgainCredit");
            if (p.Credit < cost)
            {
                return "not_enough_credit";
            }
            AddCredit(p, -cost);
            DrawDailyBonus(p);
            string reply = Reply(p.DailyBonusType, p.DailyBonusAmount, "retry_daily_bonus_ok");
            ApplyDailyBonus(p);
            return reply;
        }

        /// <summary>
        /// Draws the chest's prize: cash (type 1), one of the daily_bonus_cash amounts, or a coupon
        /// (types 2-4) of the discount rate that coupon gives.
        /// </summary>
        private void DrawDailyBonus(Player p)
        {
            string[] cash = world.Setting("daily_bonus_cash").Split(',');
            string[] rates = { "DiscountRateOfBuyShipCostCoupon", "DiscountRateOfFuelPriceCoupon", "DiscountRateOfMaintenanceCostCoupon" };
            p.DailyBonusType = random.Next(1, 5);
            p.DailyBonusAmount = I(p.DailyBonusType == 1 ? cash[random.Next(cash.Length)] : world.Setting(rates[p.DailyBonusType - 2]));
        }

        /// <summary>
        /// The chest's prize, as the client adds it once shown: type 1 cash, 2-4 a coupon.
        /// </summary>
        private static void ApplyDailyBonus(Player p)
        {
            if (p.DailyBonusType == 1)
            {
                p.Cash += p.DailyBonusAmount;
            }
            else if (p.DailyBonusType == 2)
            {
                p.CouponShip++;
            }
            else if (p.DailyBonusType == 3)
            {
                p.CouponFuel++;
            }
            else if (p.DailyBonusType == 4)
            {
                p.CouponMaintenance++;
            }
            p.DailyBonusType = 0;
        }
    }
}
