// Stand-in for the game server's port, branch and long-term contract php scripts.
using System;
using System.Collections.Generic;

namespace Server
{
    /// <summary>
    /// Answers the client's port, branch, auction and long-term contract requests from the shared
    /// world: Register binds each request path to a handler that takes the split fields and returns
    /// either a reply ending in an "_ok" tag or a single error word. Most handlers first get the
    /// player from PlayerOf, then read or change the world's lists of ports, branches, short
    /// contracts, offers, bids and long contracts, and take the cost from cash or credit. Short
    /// contracts are made for a port on its first request, then kept and reused. An auction runs
    /// through OpenOffer and PlaceBid while its end time has not passed. GetContractBiddingResult
    /// then closes the offer, ranks the bids lowest first with every company after them at the
    /// maximum price, and makes the winner's long-term contract only once, marking the bid so that
    /// a repeat call finds that contract again.
    /// </summary>
    internal class PortHandlers : Handlers
    {
        public PortHandlers(GameServer server) : base(server)
        {
        }

        public override void Register(Dictionary<string, Func<string[], string>> h)
        {
            h["port/get_port_data_3.php"] = GetPortData;
            h["port/charge_fuel_2.php"] = ChargeFuel;
            h["port/open_branch_1.php"] = OpenBranch;
            h["port/close_branch.php"] = CloseBranch;
            h["port/build_facility.php"] = BuildFacility;
            h["port/upgrade_wharf.php"] = UpgradeWharf;
            h["port/buy_port.php"] = BuyPort;
            h["port/buy_subsidiary_business.php"] = BuySubsidiaryBusiness;
            h["port/get_all_contract_info.php"] = GetAllContractInfo;
            h["port/bid_contract_1.php"] = BidContract;
            h["port/change_bid_price.php"] = ChangeBidPrice;
            h["port/cancel_bid.php"] = CancelBid;
            h["port/bid_contract_special_1.php"] = BidContractSpecial;
            h["port/delete_bid.php"] = DeleteBid;
            h["port/get_contract_bidding_result_1.php"] = GetContractBiddingResult;
            h["port/delete_long_term_contract.php"] = DeleteLongTermContract;
            h["port/cancel_long_term_contract.php"] = CancelLongTermContract;
            h["port/extend_long_term_contract_term.php"] = ExtendLongTermContractTerm;
            h["port/hold_long_term_contract.php"] = HoldLongTermContract;
        }

        /// <summary>
        /// Short contracts of a port: those in the world, or else four plain ones made from the
        /// port index (one per pier the port has), bound for the next ports along the list.
        /// </summary>
        private List<ShortContract> ShortContractsOf(int port, long time)
        {
            List<ShortContract> list = world.ShortContracts.FindAll(c => c.Port == port);
            if (list.Count > 0)
            {
                return list;
            }
            PortState s = world.Ports[port];
            for (int pier = 0; pier < 4; pier++)
            {
                if (s.Pier[pier] == 0)
                {
                    continue;
                }
                int item = s.ExportItems[pier == 3 ? 4 : pier];
                ShortContract c = new ShortContract();
                c.Port = port;
                c.Pier = pier;
                c.Idx = 10000 + port * 10 + pier;
                c.Item = item;
                c.Weight = 5000 * (pier + 1);
                c.Fare = 100000 * (pier + 2);
                c.To = (port + 7 * (pier + 1)) % 90;
                c.Trust = 1 + pier;
                c.Exp = 10 * (pier + 1);
                c.Deadline = World.AddDays(time, 30);
                list.Add(c);
                world.ShortContracts.Add(c);
            }
            return list;
        }

        /// <summary>
        /// The offer while its auction is open: not yet settled and its end time not passed.
        /// </summary>
        private ContractOffer OpenOffer(int idx)
        {
            return world.Offers.Find(o => o.Idx == idx && !o.Closed && o.BidEndTime * 100 > World.Now());
        }

        /// <summary>
        /// The player's bid on the offer, in place of an earlier one.
        /// </summary>
        private void PlaceBid(Player p, ContractOffer o, int price)
        {
            world.Bids.RemoveAll(b => b.UserIdx == p.UserIdx && b.ContractIdx == o.Idx);
            world.Bids.Add(new ContractBid { UserIdx = p.UserIdx, ContractIdx = o.Idx, Price = price });
            o.BidCount++;
        }

        private static void AddOffer(Reply r, ContractOffer o)
        {
            r.AddAll(o.Item, o.To, o.Idx, o.Period, o.WeightYear, o.MaxBidPrice, o.BidEndTime, o.WinCompanyNum, o.BidCount, o.EarnExperience);
        }

        // port_idx` first_enter` CurrentTime` UserID` Passwd
        private string GetPortData(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int port = I(f[0]);
            long time = L(f[2]);
            p.CurrentTime = time;
            PortState s = world.Ports[port];
            Reply r = new Reply();
            r.AddAll(World.Now(), world.Setting("channel_proceed_time"));
            r.AddAll(s.Value, s.OwnerIdx, world.CompanyOf(s.OwnerIdx).CompanyName);
            for (int k = 0; k < 4; k++)
            {
                r.Add(s.Pier[k]);
            }
            for (int k = 0; k < 5; k++)
            {
                r.Add(0);
            }
            for (int k = 0; k < 20; k++)
            {
                r.Add(0);
            }
            List<ShortContract> shorts = ShortContractsOf(port, time);
            r.Add(shorts.Count);
            foreach (ShortContract c in shorts)
            {
                r.AddAll(c.Pier, c.Idx, c.Item, c.Weight, c.Fare, c.To, c.Trust, c.Exp, c.Deadline, 1, 0);
            }
            List<ContractOffer> offers = world.Offers.FindAll(o => o.From == port && !o.Closed);
            r.Add(offers.Count);
            foreach (ContractOffer o in offers)
            {
                AddOffer(r, o);
            }
            // One rival ship a wharf slot: types 0-2 keep their slot, type 3 shares slot 2 and type 4 uses slot 3.
            for (int k = 0; k < 4; k++)
            {
                Ship rival = world.Ships.Find(x => x.OwnerIdx != p.UserIdx && x.Port[1] == port && x.Status == 0
                    && world.Models[x.Model].Type - (world.Models[x.Model].Type >= 3 ? 1 : 0) == k);
                if (rival != null)
                {
                    Company c = world.CompanyOf(rival.OwnerIdx);
                    r.AddAll(rival.Model, rival.Name, c.CompanyName, c.Color0, c.Color1);
                }
                else
                {
                    r.AddAll(-1, string.Empty, string.Empty, 0, 0);
                }
            }
            r.Add("get_port_data_ok");
            return r.ToString();
        }

        /// <summary>
        /// Fills the tank to the fraction asked at the port's fuel price (less the coupon).
        /// </summary>
        // RID` ship` fraction` coupon` UserID` Passwd
        private string ChargeFuel(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            long tank = world.Models[s.Model].IntFuelTank;
            double fraction = Math.Min(1.0, Math.Max(0.0, double.Parse(f[2], System.Globalization.CultureInfo.InvariantCulture)));
            long target = (long)(tank * fraction);
            long added = Math.Max(0, target - s.IntFuelLevel);
            int port = s.Port[1] >= 0 ? s.Port[1] : 0;
            int price = world.Ports[port].FuelPrice;
            // The discounts add up as the client shows them: coupon, 10% with a fuel tank there, alliance level.
            long discount = 0;
            float coupon_rate = 0f, fuel_tank_rate = 0f, alliance_rate = 0f;
            if (I(f[3]) == 1)
            {
                discount += world.SettingLong("DiscountRateOfFuelPriceCoupon");
                coupon_rate = world.SettingLong("DiscountRateOfFuelPriceCoupon") * 0.01f;
                p.CouponFuel--;
            }
            if (world.Branches.Exists(b => b.UserIdx == p.UserIdx && b.Port == port && b.FuelTank > 0))
            {
                discount += 10;
                fuel_tank_rate = 0.1f;
            }
            Alliance a = world.FindAlliance(Math.Abs(p.AllianceId));
            if (p.AllianceId > 0 && a != null)
            {
                discount += world.AllianceLevels[a.Level, 2];
                alliance_rate = world.AllianceLevels[a.Level, 2] / 100f;
            }
            // The charge is FuelVC's total, from its float figures: the tons between the window's
            // current and set levels, the port's price and the discounts, rounded to the dollar.
            int tons = (int)(tank / 100000);
            float set_ton = tons * (float)fraction;
            float current_ton = tons * ((float)s.IntFuelLevel / 100000 / tons);
            long charge = added > 0 ? (long)Math.Round((set_ton - current_ton) * price * (1.0f - coupon_rate - fuel_tank_rate - alliance_rate)) : 0;
            price = (int)(price * (100 - discount) / 100);
            if (target > 0)
            {
                s.AvgFuelCost = (s.IntFuelLevel * s.AvgFuelCost + added * (float)price) / Math.Max(1, target);
            }
            s.IntFuelLevel = Math.Max(s.IntFuelLevel, target);
            p.Cash -= charge;
            p.Value -= charge;
            return Reply(s.AvgFuelCost, charge, s.IntFuelLevel, "charge_fuel_ok");
        }

        // RID` port` CurrentTime` UserID` Passwd
        private string OpenBranch(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int port = I(f[1]);
            long cost = world.SettingLong("OpenBranchCost");
            world.Branches.RemoveAll(b => b.UserIdx == p.UserIdx && b.Port == port);
            // From the 11th branch on, 100000 more for each pair, as the branch window shows.
            int branch_num = world.Branches.FindAll(b => b.UserIdx == p.UserIdx && b.Level == 2).Count + 1;
            if (world.SettingLong("channel_version") > 0 && branch_num >= 11)
            {
                cost += ((branch_num - 11) / 2 + 1) * 100000;
            }
            world.Branches.Add(new Branch { UserIdx = p.UserIdx, Port = port, Level = 2 });
            p.Cash -= cost;
            AddCompanyNews(p, 2, port);
            return Reply(cost, "open_branch_ok");
        }

        // RID` port` CurrentTime` UserID` Passwd
        private string CloseBranch(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int port = I(f[1]);
            world.Branches.RemoveAll(b => b.UserIdx == p.UserIdx && b.Port == port);
            return "close_branch_ok";
        }

        // RID` port` type (1 workshop, 2 fuel tank)` CurrentTime` UserID` Passwd
        private string BuildFacility(string[] f)
        {
            Player p = PlayerOf(f);
            Branch b = p == null ? null : world.Branches.Find(x => x.UserIdx == p.UserIdx && x.Port == I(f[1]));
            if (b == null)
            {
                return "no_branch";
            }
            int type = I(f[2]);
            int credit = (int)world.SettingLong(type == 1 ? "BuyWorkshopCredit" : "BuyFuelTankCredit");
            if (type == 1)
            {
                b.Workshop = 1;
            }
            else
            {
                b.FuelTank = 1;
            }
            AddCredit(p, -credit);
            return Reply(credit, "build_facility_ok");
        }

        // RID` port` type (3 warehouse, 4 trailer yard)` CurrentTime` UserID` Passwd
        private string BuySubsidiaryBusiness(string[] f)
        {
            Player p = PlayerOf(f);
            Branch b = p == null ? null : world.Branches.Find(x => x.UserIdx == p.UserIdx && x.Port == I(f[1]));
            if (b == null)
            {
                return "no_branch";
            }
            PortState s = world.Ports[I(f[1])];
            long cost;
            if (I(f[2]) == 3)
            {
                b.Warehouse = 1;
                cost = s.WarehousePrice;
            }
            else
            {
                b.Trailer = 1;
                cost = s.TrailerPrice;
            }
            p.Cash -= cost;
            return Reply(cost, "buy_subsidiary_business_ok");
        }

        /// <summary>
        /// The owner raises a wharf one level for the value it adds to the port (value × the
        /// wharf's value ratio), in cash.
        /// </summary>
        // RID` port` wharf type` CurrentTime` UserID` Passwd
        private string UpgradeWharf(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            PortState s = world.Ports[I(f[1])];
            int type = I(f[2]);
            long cost = (long)(s.Value * world.WharfValueRatio[type, 1]);
            s.Pier[type]++;
            p.Cash -= cost;
            return Reply(cost, s.Pier[type], "upgrade_wharf_ok");
        }

        // RID` port` CurrentTime` UserID` Passwd
        private string BuyPort(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int credit = (int)world.SettingLong("BuyPortCredit");
            world.Ports[I(f[1])].OwnerIdx = p.UserIdx;
            AddCredit(p, -credit);
            AddCompanyNews(p, 3, I(f[1]));
            return Reply(credit, "buy_port_ok");
        }

        // CurrentTime` UserID` Passwd
        private string GetAllContractInfo(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            Reply r = new Reply();
            List<int> ports = new List<int>();
            foreach (ContractOffer o in world.Offers.FindAll(x => !x.Closed))
            {
                if (!ports.Contains(o.From))
                {
                    ports.Add(o.From);
                }
            }
            r.Add(ports.Count);
            foreach (int port in ports)
            {
                List<ContractOffer> offers = world.Offers.FindAll(o => o.From == port && !o.Closed);
                r.AddAll(port, offers.Count);
                foreach (ContractOffer o in offers)
                {
                    AddOffer(r, o);
                }
            }
            r.Add("get_all_contract_info_ok");
            return r.ToString();
        }

        // RID` idx` price` UserID` Passwd
        private string BidContract(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            ContractOffer o = OpenOffer(I(f[1]));
            if (o == null)
            {
                return "cancelled_bid";
            }
            PlaceBid(p, o, I(f[2]));
            return "bid_contract_ok";
        }

        // RID` idx` price` UserID` Passwd
        private string ChangeBidPrice(string[] f)
        {
            Player p = PlayerOf(f);
            ContractBid b = p == null ? null : world.Bids.Find(x => x.UserIdx == p.UserIdx && x.ContractIdx == I(f[1]));
            if (b == null || OpenOffer(b.ContractIdx) == null)
            {
                return "already_finished";
            }
            b.Price = I(f[2]);
            return "change_bid_price_ok";
        }

        // RID` idx` CurrentTime` UserID` Passwd
        private string CancelBid(string[] f)
        {
            Player p = PlayerOf(f);
            ContractBid b = p == null ? null : world.Bids.Find(x => x.UserIdx == p.UserIdx && x.ContractIdx == I(f[1]));
            if (b == null || OpenOffer(b.ContractIdx) == null)
            {
                return "already_finished";
            }
            world.Bids.Remove(b);
            ContractOffer offer = world.Offers.Find(o => o.Idx == b.ContractIdx);
            offer.BidCount = Math.Max(0, offer.BidCount - 1);
            return "cancel_bid_ok";
        }

        /// <summary>
        /// A special bid takes the contract at its maximum price, and the auction ends 30 s later.
        /// </summary>
        // RID` idx` CurrentTime` UserID` Passwd
        private string BidContractSpecial(string[] f)
        {
            Player p = PlayerOf(f);
            ContractOffer o = OpenOffer(I(f[1]));
            if (p == null || o == null)
            {
                return "already_finished";
            }
            int credit = (int)world.SettingLong("SpecialBidCredit");
            AddCredit(p, -credit);
            PlaceBid(p, o, o.MaxBidPrice);
            return Reply(p.Credit, o.MaxBidPrice, p.RewardCredit, "bid_contract_special_ok");
        }

        // RID` idx` CurrentTime` UserID` Passwd
        private string DeleteBid(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            world.Bids.RemoveAll(b => b.UserIdx == p.UserIdx && b.ContractIdx == I(f[1]));
            return Reply(I(f[1]), "delete_bid_ok");
        }

        /// <summary>
        /// Settles the auction: the lowest bids win (up to the contract's number of winners), the
        /// rival companies bidding the maximum price; a winning player gets the long-term contract.
        /// An auction settled before answers the same result, with the contract it gave.
        /// </summary>
        // RID` idx` CurrentTime` UserID` Passwd
        private string GetContractBiddingResult(string[] f)
        {
            Player p = PlayerOf(f);
            ContractOffer o = world.Offers.Find(x => x.Idx == I(f[1]));
            if (p == null || o == null)
            {
                return "already_finished";
            }
            List<ContractBid> bids = world.Bids.FindAll(b => b.ContractIdx == o.Idx && b.Price > 0);
            List<string> names = new List<string>();
            List<int> prices = new List<int>();
            bids.Sort((a, b) => a.Price.CompareTo(b.Price));
            foreach (ContractBid b in bids)
            {
                names.Add(world.CompanyOf(b.UserIdx).CompanyName);
                prices.Add(b.Price);
            }
            foreach (Company c in world.Companies)
            {
                names.Add(c.CompanyName);
                prices.Add(o.MaxBidPrice);
            }
            int winners = Math.Max(1, Math.Min(5, o.WinCompanyNum));
            Reply r = new Reply();
            r.AddAll(o.Idx, o.From, o.To, o.Item, o.Period, o.WeightYear, bids.Count + world.Companies.Count);
            bool player_won = false;
            for (int k = 0; k < 5; k++)
            {
                r.Add(k < winners && k < names.Count ? names[k] : string.Empty);
                player_won |= k < winners && k < names.Count && names[k] == p.CompanyName;
            }
            for (int k = 0; k < 5; k++)
            {
                r.Add(k < winners && k < prices.Count ? prices[k] : 0);
            }
            ContractBid mine = bids.Find(b => b.UserIdx == p.UserIdx);
            bool settled = mine != null && mine.Win != 0;
            LongContract contract = settled ? world.LongContracts.Find(x => x.UserIdx == p.UserIdx && x.From == o.From && x.Item == o.Item && x.ContractTime == mine.BidEndPlayTime) : null;
            if (player_won && contract == null)
            {
                LongContract c = new LongContract();
                c.UserIdx = p.UserIdx;
                c.Idx = world.NewId();
                c.From = o.From;
                c.To = o.To;
                c.Item = o.Item;
                c.Period = o.Period;
                c.WeightYear = o.WeightYear;
                c.FareYear = mine.Price;
                c.ContractTime = L(f[2]);
                c.EarnExperience = o.EarnExperience;
                world.LongContracts.Add(c);
                contract = c;
            }
            if (player_won)
            {
                r.AddAll(contract.Idx, o.EarnExperience);
            }
            if (mine != null && !settled)
            {
                mine.Win = player_won ? 1 : 2;
                mine.BidEndPlayTime = L(f[2]);
            }
            o.Closed = true;
            r.Add("get_contract_bidding_result_ok");
            return r.ToString();
        }

        private LongContract LongContractOf(Player p, string idx)
        {
            return p == null ? null : world.LongContracts.Find(c => c.UserIdx == p.UserIdx && c.Idx == I(idx));
        }

        // RID` idx` CurrentTime` UserID` Passwd
        private string DeleteLongTermContract(string[] f)
        {
            Player p = PlayerOf(f);
            LongContract c = LongContractOf(p, f[1]);
            if (c != null)
            {
                world.LongContracts.Remove(c);
            }
            return Reply(I(f[1]), "delete_long_term_contract_ok");
        }

        // RID` idx` CurrentTime` UserID` Passwd
        private string CancelLongTermContract(string[] f)
        {
            Player p = PlayerOf(f);
            LongContract c = LongContractOf(p, f[1]);
            if (c == null)
            {
                return "not_exist_contract";
            }
            int credit = (int)world.SettingLong("LongContractCancelCredit");
            AddCredit(p, -credit);
            world.LongContracts.Remove(c);
            return Reply(credit, "cancel_long_term_contract_ok");
        }

        // RID` idx` CurrentTime` UserID` Passwd
        private string ExtendLongTermContractTerm(string[] f)
        {
            Player p = PlayerOf(f);
            LongContract c = LongContractOf(p, f[1]);
            if (c == null)
            {
                return "not_exist_contract";
            }
            int credit = (int)world.SettingLong("LongContractTimeAddCredit");
            AddCredit(p, -credit);
            if (c.Status == 0)
            {
                c.ContractTime = World.AddDays(c.ContractTime, 15);
            }
            else if (c.Status == 1)
            {
                c.StartTime = World.AddDays(c.StartTime, 15);
            }
            return Reply(credit, "extend_long_term_contract_term_ok");
        }

        // RID` 0 (own) | 1 (alliance)` idx` hold` CurrentTime` UserID` Passwd
        private string HoldLongTermContract(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int hold = I(f[3]);
            if (I(f[1]) == 0)
            {
                LongContract c = LongContractOf(p, f[2]);
                if (c == null)
                {
                    return "not_exist_contract";
                }
                c.Hold = hold;
            }
            else
            {
                Alliance a = world.FindAlliance(p.AllianceId);
                AllianceMember m = a == null ? null : a.Members.Find(x => x.UserIdx == p.UserIdx);
                if (m == null)
                {
                    return "not_alliance_member";
                }
                m.Hold = hold;
            }
            return Reply(I(f[2]), hold, "hold_long_term_contract_ok");
        }
    }
}
