// Stand-in for the game server's ship and shipyard php scripts.
using System;
using System.Collections.Generic;

namespace Server
{
    internal class ShipHandlers : Handlers
    {
        private static readonly float[] SpeedLevel = { 0.4f, 0.6f, 0.8f, 1.0f, 1.15f, 1.3f };

        public ShipHandlers(GameServer server) : base(server)
        {
        }

        public override void Register(Dictionary<string, Func<string[], string>> h)
        {
            h["port/get_shipyard_data.php"] = GetShipyardData;
            h["ship/order_ship_2.php"] = OrderShip;
            h["ship/cancel_order_ship_1.php"] = CancelOrderShip;
            h["ship/deploy_new_ship.php"] = DeployNewShip;
            h["ship/get_used_ship.php"] = GetUsedShip;
            h["ship/bid_used_ship.php"] = BidUsedShip;
            h["ship/change_usedship_bid_price.php"] = ChangeUsedShipBidPrice;
            h["ship/cancel_usedship_bid.php"] = CancelUsedShipBid;
            h["ship/delete_usedship_bid.php"] = DeleteUsedShipBid;
            h["ship/register_used_ship.php"] = RegisterUsedShip;
            h["ship/get_usedship_bidding_result.php"] = GetUsedShipBiddingResult;
            h["ship/update_next_port_stop.php"] = UpdateNextPortStop;
            h["ship/change_speed_1.php"] = ChangeSpeed;
            h["ship/navigate_done_2.php"] = NavigateDone;
            h["ship/maintain_done_1.php"] = MaintainDone;
            h["ship/trigger_event.php"] = TriggerEvent;
            h["ship/confirm_event.php"] = ConfirmEvent;
            h["ship/make_event.php"] = MakeEvent;
            h["ship/start_maintenance_2.php"] = StartMaintenance;
            h["ship/upgrade_ship_1.php"] = UpgradeShip;
            h["ship/sell_ship.php"] = SellShip;
            h["ship/depart_ship.php"] = DepartShip;
            h["ship/set_regular_operation.php"] = SetRegularOperation;
        }

        private List<Ship> UsedShips()
        {
            return world.Ships.FindAll(s => s.Status == 6);
        }

        // RID` CurrentTime` UserID` Passwd
        private string GetShipyardData(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            return Reply(UsedShips().Count, "get_shipyard_data_ok");
        }

        /// <summary>
        /// Takes the model's price (less the coupon) and gives new ship ids; the ship is built
        /// until the arrival time (now for an urgent order).
        /// </summary>
        // RID` model` order_type` coupon` CurrentTime` UserID` Passwd
        private string OrderShip(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            ShipModel m = world.Models[I(f[1])];
            int order_type = I(f[2]);
            bool coupon = I(f[3]) == 1 && p.CouponShip > 0;
            long time = L(f[4]);
            long cost = coupon ? (long)m.Price * (100 - world.SettingLong("DiscountRateOfBuyShipCostCoupon")) / 100 : m.Price;
            int used_credit = order_type == 1 ? m.UrgentBuyCredit : order_type == 2 ? (int)world.SettingLong("AddOrderShipCredit") : 0;
            long arrival = order_type == 1 ? time : World.AddDays(time, m.Delivery);

            Ship s = new Ship();
            s.OwnerIdx = p.UserIdx;
            s.DbIdx = world.NewId();
            s.Idx = world.NewId();
            s.Model = m.Idx;
            s.Name = "Building";
            s.Value = m.Price;
            s.IntLifetime = 10000000;
            s.IntMaintenance = 10000000;
            s.Dwt = m.Dwt;
            s.RegularSpeed = m.Speed;
            s.IntFuelConsumption = m.IntFuelConsumption;
            s.IntFuelLevel = 0;
            s.Status = -2;
            s.Speed = 3;
            for (int k = 0; k < 6; k++)
            {
                s.Port[k] = -1;
            }
            s.DepartTime = time;
            s.ArrivalTime = arrival;
            s.Paid = cost;
            world.Ships.Add(s);

            p.Cash -= cost;
            p.Value += m.Price - cost;
            AddCredit(p, -used_credit);
            if (coupon)
            {
                p.CouponShip--;
            }
            return Reply(arrival, cost, used_credit, s.DbIdx, s.Idx, "order_ship_ok");
        }

        // RID` ship` CurrentTime` UserID` Passwd
        private string CancelOrderShip(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            long value_drop = world.Models[s.Model].Price - s.Paid;
            world.Ships.Remove(s);
            p.Cash += s.Paid;
            p.Value -= value_drop;
            AddCredit(p, -(int)world.SettingLong("CancelOrderShipCredit"));
            return Reply(s.Paid, value_drop, "cancel_order_ship_ok");
        }

        // RID` ship` port (or oil field)` CurrentTime` UserID` Passwd
        private string DeployNewShip(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            int port = I(f[2]);
            s.Status = -1;
            s.DepartTime = L(f[3]);
            s.Port[0] = port;
            s.Port[1] = s.Model == 21 ? s.Port[1] : port;
            AddCompanyNews(p, s.Model == 21 ? 6 : 1, s.Model);
            return "deploy_new_ship_ok";
        }

        // CurrentTime` UserID` Passwd
        private string GetUsedShip(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            List<Ship> ships = UsedShips();
            Reply r = new Reply();
            r.Add(ships.Count);
            foreach (Ship s in ships)
            {
                Company c = world.CompanyOf(s.OwnerIdx);
                r.AddAll(s.Model, s.Idx, s.OwnerIdx, c.CompanyName, s.IntLifetime, s.Value, c.Color0, c.Color1, AverageBid(s.Idx), s.BidEndTime, BidsOn(s.Idx).Count);
            }
            r.Add("get_used_ship_ok");
            return r.ToString();
        }

        // RID` used ship idx` price` UserID` Passwd
        private string BidUsedShip(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int idx = I(f[1]);
            int price = I(f[2]);
            if (!world.Ships.Exists(s => s.Idx == idx && s.Status == 6))
            {
                return "cancelled_bid";
            }
            world.UsedShipBids.RemoveAll(b => b.ShipIdx == idx && b.UserIdx == p.UserIdx);
            world.UsedShipBids.Add(new UsedShipBid { UserIdx = p.UserIdx, ShipIdx = idx, Price = price });
            p.Cash -= price;
            return Reply(price, AverageBid(idx), "bid_used_ship_ok");
        }

        // RID` used ship idx` price` UserID` Passwd
        private string ChangeUsedShipBidPrice(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int idx = I(f[1]);
            UsedShipBid bid = world.UsedShipBids.Find(b => b.ShipIdx == idx && b.UserIdx == p.UserIdx);
            if (bid == null || !world.Ships.Exists(s => s.Idx == idx && s.Status == 6))
            {
                return "already_finished";
            }
            int price = I(f[2]);
            int delta = bid.Price - price;
            bid.Price = price;
            p.Cash += delta;
            return Reply(delta, AverageBid(idx), "change_usedship_bid_price_ok");
        }

        // RID` used ship idx` CurrentTime` UserID` Passwd
        private string CancelUsedShipBid(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int idx = I(f[1]);
            UsedShipBid bid = world.UsedShipBids.Find(b => b.ShipIdx == idx && b.UserIdx == p.UserIdx);
            if (bid == null)
            {
                return "already_finished";
            }
            int refund = bid.Price;
            bid.Price = 0;
            p.Cash += refund;
            return Reply(refund, AverageBid(idx), "cancel_usedship_bid_ok");
        }

        // RID` used ship idx` CurrentTime` UserID` Passwd
        private string DeleteUsedShipBid(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int idx = I(f[1]);
            world.UsedShipBids.RemoveAll(b => b.ShipIdx == idx && b.UserIdx == p.UserIdx);
            return "delete_usedship_bid_ok";
        }

        /// <summary>
        /// Lists the ship on the used market for a day; the fee is 1% of its value.
        /// </summary>
        // RID` ship` int_lifetime` CurrentTime` UserID` Passwd
        private string RegisterUsedShip(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            int fee = s.Value / 100;
            s.IntLifetime = I(f[2]);
            s.Status = 6;
            s.BidEndTime = World.Clock("now+1d");
            p.Cash -= fee;
            p.Value -= fee;
            return Reply(fee, s.BidEndTime, "register_used_ship_ok");
        }

        /// <summary>
        /// The highest bid wins; a ship nobody bid on goes to the first rival company at its value.
        /// </summary>
        // RID` db_idx (owner) or used ship idx (bidder)` 1|0` CurrentTime` UserID` Passwd
        private string GetUsedShipBiddingResult(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int id = I(f[1]);
            bool owner = I(f[2]) == 1;
            Ship s = owner ? world.Ships.Find(x => x.OwnerIdx == p.UserIdx && x.DbIdx == id) : world.Ships.Find(x => x.Idx == id);
            List<UsedShipBid> bids = s == null ? new List<UsedShipBid>() : BidsOn(s.Idx);
            bids.Sort((a, b) => b.Price.CompareTo(a.Price));
            int winner_price;
            int winner_idx;
            if (bids.Count > 0)
            {
                winner_idx = bids[0].UserIdx;
                winner_price = bids[0].Price;
            }
            else
            {
                winner_idx = world.Companies.Count > 0 ? world.Companies[0].UserIdx : 0;
                winner_price = s == null ? 0 : s.Value;
            }
            string winner = world.CompanyOf(winner_idx).CompanyName;
            if (owner)
            {
                if (s == null)
                {
                    return "no_ship";
                }
                world.Ships.Remove(s);
                world.UsedShipBids.RemoveAll(b => b.ShipIdx == s.Idx);
                p.Cash += winner_price;
                return Reply(s.DbIdx, s.Model, s.IntLifetime, s.Value, winner, winner_price, "get_usedship_bidding_result_ok");
            }
            UsedShipBid mine = world.UsedShipBids.Find(b => b.ShipIdx == id && b.UserIdx == p.UserIdx);
            int my_price = mine == null ? 0 : mine.Price;
            if (s == null)
            {
                return Reply(id, my_price, 0, 0, 0, winner, winner_price, 0, "get_usedship_bidding_result_ok");
            }
            Reply r = new Reply();
            bool won = winner_idx == p.UserIdx;
            r.AddAll(id, my_price, s.Model, s.IntLifetime, s.Value, winner, winner_price, won ? 1 : 0);
            if (won)
            {
                world.UsedShipBids.RemoveAll(b => b.ShipIdx == s.Idx);
                s.OwnerIdx = p.UserIdx;
                s.DbIdx = world.NewId();
                s.Status = 7;
                s.Speed = 3;
                s.BidEndTime = 0;
                AddCredit(p, -(int)world.SettingLong("BiddingUsedShipCredit"));
                r.AddAll(s.DbIdx, s.Idx, s.Model, s.Name, s.IntLifetime, s.Value, s.Dwt, s.RegularSpeed, s.IntFuelConsumption, s.Status, s.Speed, s.IntFuelLevel, s.IntMaintenance);
            }
            else if (mine != null)
            {
                mine.Win = 2;
                p.Cash += my_price;
            }
            r.Add("get_usedship_bidding_result_ok");
            return r.ToString();
        }

        // RID` CurrentTime` ship` port_stop` UserID` Passwd
        private string UpdateNextPortStop(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[2]));
            if (s == null)
            {
                return "no_ship";
            }
            long stop = L(f[3]);
            if (stop == 0)
            {
                s.NextPortStopTime = 0;
                s.EveryPortStop = 0;
            }
            else if (stop == L(f[1]))
            {
                s.NextPortStopTime = stop;
            }
            else
            {
                s.EveryPortStop = 1;
            }
            return "update_next_port_stop_ok";
        }

        /// <summary>
        /// At sea the days left are scaled by the ratio of the old and new speed levels.
        /// </summary>
        // RID` ship` speed` on_route` CurrentTime` UserID` Passwd
        private string ChangeSpeed(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            int speed = I(f[2]);
            long time = L(f[4]);
            if (I(f[3]) == 1 && s.ArrivalTime > time)
            {
                double left = World.DaysBetween(time, s.ArrivalTime) * SpeedLevel[s.Speed] / SpeedLevel[speed];
                s.ArrivalTime = World.AddDays(time, left);
            }
            s.Speed = speed;
            return Reply(s.ArrivalTime, "change_speed_ok");
        }

        /// <summary>
        /// The tramp unloads the contracts bound for the port it reached: their fares go to cash and
        /// value, their trust and experience to the company.
        /// </summary>
        // RID` ship` int_lifetime` int_maintenance` int_fuel_level` CurrentTime` UserID` Passwd
        private string NavigateDone(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            s.IntLifetime = I(f[2]);
            s.IntMaintenance = I(f[3]);
            s.IntFuelLevel = L(f[4]);
            p.CurrentTime = L(f[5]);
            s.Status = 3;
            s.Port[0] = s.Port[1];
            foreach (ShortContract c in s.Cargo.FindAll(x => x.To == s.Port[1]))
            {
                s.Cargo.Remove(c);
                s.Loads -= c.Weight;
                p.Cash += c.Fare;
                p.Value += c.Fare;
                p.Trust += c.Trust;
                p.Experience += c.Exp;
            }
            return Reply(s.Idx, "navigate_done_ok");
        }

        // RID` ship` CurrentTime` UserID` Passwd
        private string MaintainDone(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            p.CurrentTime = L(f[2]);
            s.Status = 0;
            s.IntMaintenance = (int)Math.Round(MaintenanceCap(s) * 100000);
            s.MaintenanceEndTime = 0;
            return Reply(s.Idx, s.IntMaintenance, "maintain_done_ok");
        }

        // RID` ship` CurrentTime` UserID` Passwd
        private string TriggerEvent(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            s.Status = 5;
            return Reply(s.Idx, "trigger_event_ok");
        }

        /// <summary>
        /// A repair cost (more than 1) is paid from cash; 1 and 0 are the storm's wait and resume.
        /// Repair and waiting delay the event and the arrival by the event period; resuming loses
        /// event_arg0 of maintenance and turns the event past.
        /// </summary>
        // RID` ship` cost|1|0` CurrentTime` UserID` Passwd
        private string ConfirmEvent(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            long cost = L(f[2]);
            if (cost > 1)
            {
                p.Cash -= cost;
                p.Value -= cost;
            }
            s.EventTime = World.AddDays(s.EventTime, s.EventPeriod / 100.0);
            if (cost > 0)
            {
                s.Status = 5;
                s.ArrivalTime = World.AddDays(s.ArrivalTime, s.EventPeriod / 100.0);
            }
            else
            {
                s.Status = 1;
                s.IntMaintenance = Math.Max(0, s.IntMaintenance - s.EventArg0);
                s.EventType = -s.EventType;
            }
            return Reply(s.Idx, "confirm_event_ok");
        }

        // RID` ship` type` time` period` arg0` time` UserID` Passwd
        private string MakeEvent(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            s.EventType = I(f[2]);
            s.EventTime = L(f[3]);
            s.EventPeriod = I(f[4]);
            s.EventArg0 = I(f[5]);
            return Reply(s.Idx, "make_event_ok");
        }

        // 100, less 0.25 a point of lifetime below 80.
        private static double MaintenanceCap(Ship s)
        {
            double lifetime = s.IntLifetime / 100000.0;
            return lifetime >= 80 ? 100 : 100 - (80 - lifetime) * 0.25;
        }

        /// <summary>
        /// Restores the maintenance to its cap (100, less 0.25 a point of lifetime below 80): 0.3 day
        /// and 0.02% of the model's price a point, times the client's factor (coupon, unsink
        /// upgrade, workshop at the port).
        /// </summary>
        // RID` ship` int_lifetime` coupon` UserID` Passwd
        private string StartMaintenance(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            s.IntLifetime = I(f[2]);
            double points = Math.Max(0, MaintenanceCap(s) - s.IntMaintenance / 100000.0);
            double factor = 1;
            if (I(f[3]) == 1)
            {
                factor -= world.SettingLong("DiscountRateOfMaintenanceCostCoupon") * 0.01;
                p.CouponMaintenance--;
            }
            if (s.Upgrade / 100 % 10 == 1)
            {
                factor += world.Setting("channel_version") == "0" || world.Models[s.Model].Type == 0 ? 0.2 : 0.15;
            }
            if (world.Branches.Exists(b => b.UserIdx == p.UserIdx && b.Port == s.Port[1] && b.Workshop > 0))
            {
                factor -= 0.5;
            }
            int cost = (int)(world.Models[s.Model].Price * 0.0002 * points * factor + 0.01);
            s.Status = 2;
            s.MaintenanceEndTime = World.AddDays(p.CurrentTime, points * 0.3);
            p.Cash -= cost;
            p.Value -= cost;
            return Reply(cost, s.MaintenanceEndTime, "start_maintenance_ok");
        }

        /// <summary>
        /// Upgrade 0 speed, 1 fuel use, 2 load, 3 refrigeration, 4 radiation shield; the first
        /// three change the ship by the upgrade ratios (%): 15, 15 and 20 for a bulk carrier, as the
        /// upgrade window shows.
        /// </summary>
        // RID` ship` upgrade_idx` CurrentTime` UserID` Passwd
        private string UpgradeShip(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            if (s.Status != 0 && s.Status != -1)
            {
                return "not_anchor";
            }
            int idx = I(f[2]);
            int credit = world.Models[s.Model].UpgradeCredit;
            AddCredit(p, -credit);
            s.Upgrade += (int)Math.Pow(10, idx);
            bool bulk = world.Models[s.Model].Type == 0;
            if (idx == 0)
            {
                s.RegularSpeed = (int)(s.RegularSpeed * (100 + (bulk ? 15 : world.SettingLong("ShipUpgradeSpeedRatio"))) / 100);
            }
            else if (idx == 1)
            {
                s.IntFuelConsumption = (int)(s.IntFuelConsumption * (100 - (bulk ? 15 : world.SettingLong("ShipUpgradeFuelConsumptionRatio"))) / 100);
            }
            else if (idx == 2)
            {
                s.Dwt = (int)(s.Dwt * (100 + (bulk ? 20 : world.SettingLong("ShipUpgradeDwtRatio"))) / 100);
            }
            return Reply(p.Credit, s.RegularSpeed, s.IntFuelConsumption, s.Dwt, p.RewardCredit, "upgrade_ship_ok");
        }

        /// <summary>
        /// Sells the ship at 80% of its value: the price goes to cash, the rest is lost from the
        /// company value.
        /// </summary>
        // RID` ship` CurrentTime` UserID` Passwd
        private string SellShip(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            int price = (int)(s.Value * 0.8f);
            world.Ships.Remove(s);
            p.Cash += price;
            p.Value -= s.Value - price;
            return Reply(price, s.Value - price, "sell_ship_ok");
        }

        /// <summary>
        /// A tramp ship sails from its port with the short contracts it names: those it loaded
        /// there leave the port's list, those already aboard stay in their slots.
        /// </summary>
        // RID` ship` port_to` speed` arrival_time` loads` n` contract idx×n` CurrentTime` UserID` Passwd
        private string DepartShip(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            int from = s.Port[1];
            int n = I(f[6]);
            List<ShortContract> cargo = new List<ShortContract>();
            for (int i = 0; i < n; i++)
            {
                int idx = I(f[7 + i]);
                ShortContract c = s.Cargo.Find(x => x.Idx == idx) ?? world.ShortContracts.Find(x => x.Port == from && x.Idx == idx);
                if (c != null)
                {
                    cargo.Add(c);
                }
                world.ShortContracts.RemoveAll(x => x.Port == from && x.Idx == idx);
            }
            s.Cargo = cargo;
            s.Port[0] = from;
            s.Port[1] = I(f[2]);
            s.Speed = I(f[3]);
            s.ArrivalTime = L(f[4]);
            s.Loads = I(f[5]);
            s.DepartTime = L(f[7 + n]);
            s.Status = 1;
            return "depart_ship_ok";
        }

        /// <summary>
        /// The ship turns liner on the route of ports a to d (c and d negative when unused).
        /// </summary>
        // RID` ship` port_a` port_b` port_c` port_d` CurrentTime` UserID` Passwd
        private string SetRegularOperation(string[] f)
        {
            Player p = PlayerOf(f);
            Ship s = p == null ? null : world.FindShip(p.UserIdx, I(f[1]));
            if (s == null)
            {
                return "no_ship";
            }
            s.RegularOperation = 1;
            for (int i = 0; i < 4; i++)
            {
                s.Port[2 + i] = I(f[2 + i]);
            }
            if (s.Status == 3)
            {
                s.Status = 0;
            }
            return "set_regular_operation_ok";
        }
    }
}
