// Stand-in for the game server's php scripts: the shared helpers of the handler classes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Server
{
    internal abstract class Handlers
    {
        protected readonly GameServer server;

        protected Handlers(GameServer server)
        {
            this.server = server;
        }

        protected World world
        {
            get { return server.World; }
        }

        public abstract void Register(Dictionary<string, Func<string[], string>> handlers);

        /// <summary>
        /// The player named by a body that ends with "UserID` Passwd".
        /// </summary>
        protected Player PlayerOf(string[] f)
        {
            if (f.Length < 2)
            {
                return null;
            }
            return world.FindPlayer(f[f.Length - 2]);
        }

        protected static int I(string s)
        {
            return World.I(s);
        }

        protected static long L(string s)
        {
            return World.L(s);
        }

        /// <summary>
        /// Joins the reply fields with "` ".
        /// </summary>
        protected static string Reply(params object[] fields)
        {
            return new Reply().AddAll(fields).ToString();
        }

        /// <summary>
        /// Credit gained (or spent, when negative) counts as free credit too, as the client counts
        /// it; free credit is not left below zero.
        /// </summary>
        protected static void AddCredit(Player p, int credit)
        {
            p.Credit += credit;
            p.RewardCredit = Math.Max(0, p.RewardCredit + credit);
        }

        /// <summary>
        /// The player leaves its alliance (or withdraws its application); the sub-master takes over
        /// from a leaving master.
        /// </summary>
        protected void LeaveAlliance(Player p)
        {
            Alliance a = world.FindAlliance(Math.Abs(p.AllianceId));
            if (a != null)
            {
                a.Members.RemoveAll(m => m.UserIdx == p.UserIdx);
                if (a.SubMasterIdx == p.UserIdx)
                {
                    a.SubMasterIdx = 0;
                }
                if (a.MasterIdx == p.UserIdx)
                {
                    a.MasterIdx = a.SubMasterIdx;
                    a.SubMasterIdx = 0;
                }
            }
            p.AllianceId = 0;
        }

        /// <summary>
        /// The standing bids on a used ship (a cancelled bid keeps its row at price 0).
        /// </summary>
        protected List<UsedShipBid> BidsOn(int ship_idx)
        {
            return world.UsedShipBids.FindAll(b => b.ShipIdx == ship_idx && b.Price > 0);
        }

        protected int AverageBid(int ship_idx)
        {
            List<UsedShipBid> bids = BidsOn(ship_idx);
            long sum = 0;
            bids.ForEach(b => sum += b.Price);
            return bids.Count == 0 ? 0 : (int)(sum / bids.Count);
        }

        protected void AddAlarms(Reply r)
        {
            r.Add(world.Alarms.Count);
            foreach (Alarm a in world.Alarms)
            {
                r.AddAll(a.Idx, a.Msg, a.Arg0, a.Arg1, a.Arg2, a.Date);
            }
        }

        /// <summary>
        /// The acting company's news, as the main screen's ticker names them (1 a new ship, 2 a
        /// branch, 3 a port, 4 a ship licence, 5 the operations office licence, 6 a new drill ship).
        /// </summary>
        protected void AddCompanyNews(Player p, int msg, int arg0)
        {
            world.CompanyNews.Add(new CompanyNews { CompanyName = p.CompanyName, Msg = msg, Arg0 = arg0 });
        }

        /// <summary>
        /// The companies' news from the given one on, at most the latest ten (the client keeps ten),
        /// which the player has then been sent.
        /// </summary>
        protected void AddCompanyNewsFrom(Reply r, Player p, int from)
        {
            from = Math.Max(from, world.CompanyNews.Count - 10);
            r.Add(world.CompanyNews.Count - from);
            for (int i = from; i < world.CompanyNews.Count; i++)
            {
                r.AddAll(world.CompanyNews[i].CompanyName, world.CompanyNews[i].Msg, world.CompanyNews[i].Arg0, 0);
            }
            p.CompanyNewsSent = world.CompanyNews.Count;
        }

        /// <summary>
        /// The player's own long-term contracts passed to the alliance: their count and indexes.
        /// </summary>
        protected void AddPassedContracts(Reply r, Player p)
        {
            List<LongContract> passed = world.LongContracts.FindAll(c => c.UserIdx == p.UserIdx && c.AllianceId > 0);
            r.Add(passed.Count);
            foreach (LongContract c in passed)
            {
                r.Add(c.Idx);
            }
        }

        /// <summary>
        /// Ends the alliance's running pair (unless a new pair is picked, only once its time is up),
        /// judged together as AllianceContractStateVC judges it: a success (3) with its weight
        /// delivered, adding the points the contract detail reports, else a failure (4), taking off
        /// the level's point decrease once; the alliance then levels up as a takeover levels it. Each
        /// ended contract keeps the members' delivered weights and the decrease taken.
        /// </summary>
        protected void EndRunningContracts(Alliance a, bool time_up_only)
        {
            List<AllianceContract> ended = a == null ? new List<AllianceContract>() : a.Contracts.FindAll(c => c.Status == 2);
            if (ended.Count == 0 || time_up_only && ended.Exists(c => c.StartTime > World.Clock("now-" + c.Period + "d")))
            {
                return;
            }
            bool success = ended.Sum(c => c.CompleteWeight) >= ended.Sum(c => c.Weight);
            int deducted = success ? 0 : world.AllianceLevels[a.Level, 3];
            foreach (AllianceContract old in ended)
            {
                old.Status = success ? 3 : 4;
                old.Members = a.Members.FindAll(m => m.Accepted > 0).ConvertAll(m => new AllianceMember { UserIdx = m.UserIdx, CompleteWeight = m.CompleteWeight });
                old.Deducted = deducted;
                a.Point += success ? old.CompleteWeight / 10 + 1 : 0;
            }
            a.Point -= deducted;
            while (a.Level < 10 && a.Point >= world.AllianceLevels[a.Level + 1, 0])
            {
                a.Level++;
            }
        }

        /// <summary>
        /// The alliance's running contracts (at most 2), once a pair whose time is up has ended; in
        /// the player's own alliance with the player's contract index, share of the weight and hold.
        /// </summary>
        protected void AddRunningContracts(Reply r, Alliance a, Player p, bool own)
        {
            EndRunningContracts(a, true);
            List<AllianceContract> running = a == null ? new List<AllianceContract>() : a.Contracts.FindAll(c => c.Status == 2);
            if (running.Count > 2)
            {
                running.RemoveRange(2, running.Count - 2);
            }
            AllianceMember me = own && a != null ? a.Members.Find(m => m.UserIdx == p.UserIdx) : null;
            r.Add(running.Count);
            foreach (AllianceContract c in running)
            {
                r.AddAll(c.Idx, c.From, c.To, c.Item, c.Status, c.Period, c.Weight, c.Fare, c.StartTime, c.CompleteWeight);
                AddShare(r, own ? c : null, me);
            }
        }

        /// <summary>
        /// The player's part of an alliance contract: its own contract index (0 for none), the
        /// member's share of the weight and its hold.
        /// </summary>
        protected static void AddShare(Reply r, AllianceContract c, AllianceMember me)
        {
            r.AddAll(c == null ? 0 : UserAllianceContractIdx(c), me == null ? 0 : me.CompleteWeight / 2, me == null ? 0 : me.Hold);
        }

        /// <summary>
        /// All companies, highest value first (on a tie, in the world's order), as
        /// info/get_rank_1.php ranks them.
        /// </summary>
        protected List<Company> ByValue()
        {
            List<Company> all = new List<Company>(world.Companies);
            all.AddRange(world.Players.Where(q => q.HasCompany).Select(q => world.CompanyOf(q.UserIdx)));
            return all.OrderByDescending(c => c.Value).ToList();
        }

        /// <summary>
        /// The company's place in that ranking.
        /// </summary>
        protected int RankOf(Player p)
        {
            return ByValue().FindIndex(c => c.UserIdx == p.UserIdx) + 1;
        }

        protected static int UserAllianceContractIdx(AllianceContract c)
        {
            return 500000 + c.Idx;
        }
    }

    /// <summary>
    /// A reply built field by field; numbers are written in the invariant culture.
    /// </summary>
    internal class Reply
    {
        private readonly List<string> fields = new List<string>();

        public Reply Add(object value)
        {
            if (value is bool)
            {
                fields.Add((bool)value ? "1" : "0");
            }
            else if (value is IFormattable)
            {
                fields.Add(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
            }
            else
            {
                fields.Add(value == null ? string.Empty : value.ToString());
            }
            return this;
        }

        public Reply AddAll(params object[] values)
        {
            foreach (object o in values)
            {
                Add(o);
            }
            return this;
        }

        public override string ToString()
        {
            return string.Join("` ", fields);
        }
    }
}
