// Stand-in for the game server's company, info, message and in-app php scripts.
using System;
using System.Collections.Generic;

namespace Server
{
    internal class CompanyHandlers : Handlers
    {
        private static readonly int[] PackCredits = { 110, 200, 440, 960, 2700, 6000 };

        public CompanyHandlers(GameServer server) : base(server)
        {
        }

        public override void Register(Dictionary<string, Func<string[], string>> h)
        {
            h["info/get_server_time.php"] = GetServerTime;
            h["message/check_message_1.php"] = CheckMessage;
            h["company/update_play_time.php"] = UpdatePlayTime;
            h["company/update_company_data_2.php"] = UpdateCompanyData;
            h["company/update_license.php"] = UpdateLicense;
            h["company/get_trust_reward.php"] = GetTrustReward;
            h["company/reset_bid_block_time.php"] = ResetBidBlockTime;
            h["in_app/get_cash_credit.php"] = GetCashCredit;
            h["in_app/save_try_to_buy_android.php"] = SaveTryToBuy;
            h["in_app/verify_receipt_android.php"] = VerifyReceipt;
            h["in_app/exchange_credit.php"] = ExchangeCredit;
            h["in_app/edit_cash.php"] = EditCash;
            h["in_app/edit_credit.php"] = EditCredit;
            h["info/delete_alarm_1.php"] = DeleteAlarm;
            h["info/get_rank_1.php"] = GetRank;
            h["info/get_finish_history_1.php"] = GetFinishHistory;
            h["change_user_info/remove_userinfo_in_channel_1.php"] = RemoveUserInfoInChannel;
            h["change_user_info/continue_single_play.php"] = ContinueSinglePlay;
        }

        // UserID` Passwd
        private string GetServerTime(string[] f)
        {
            if (PlayerOf(f) == null)
            {
                return "no_userid";
            }
            return Reply(World.Now(), world.Setting("channel_proceed_time"), "get_server_time_ok");
        }

        // RID` CurrentTime` UserID` Passwd
        private string CheckMessage(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            Alliance a = p.AllianceId > 0 ? world.FindAlliance(p.AllianceId) : null;
            Reply r = new Reply();
            r.AddAll(World.Now(), world.Setting("channel_proceed_time"), p.NewMail, a != null && a.Posts.Count > 0);
            r.AddAll(server.VersionOverride ?? world.Setting("version"), world.Setting("maintenance_time"), a != null ? a.Level : 0);
            List<LongContract> passed = world.LongContracts.FindAll(c => c.UserIdx == p.UserIdx && c.AllianceId > 0);
            r.Add(passed.Count);
            foreach (LongContract c in passed)
            {
                r.Add(c.Idx);
            }
            r.Add(world.Alarms.Count);
            foreach (Alarm al in world.Alarms)
            {
                r.AddAll(al.Idx, al.Msg, al.Arg0, al.Arg1, al.Arg2, al.Date);
            }
            r.Add("check_message_ok");
            return r.ToString();
        }

        // CurrentTime` UserID` Passwd
        private string UpdatePlayTime(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.CurrentTime = L(f[0]);
            return "update_play_time_ok";
        }

        /// <summary>
        /// The monthly account: a new month when the month of the sent time differs from the month
        /// of the last report; the report then carries zeroed figures.
        /// </summary>
        // RID` CurrentTime` UserID` Passwd
        private string UpdateCompanyData(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            long time = L(f[1]);
            bool new_month = time / 10000 != p.ReportMonth;
            p.ReportMonth = time / 10000;
            p.CurrentTime = time;
            Reply r = new Reply();
            r.AddAll(world.Setting("channel_proceed_time"), new_month, p.Cash, p.Value);
            if (new_month)
            {
                for (int i = 0; i < 15; i++)
                {
                    r.Add(0);
                }
                r.AddAll(p.Value, 0);
                List<Branch> branches = world.Branches.FindAll(b => b.UserIdx == p.UserIdx);
                r.Add(branches.Count);
                foreach (Branch b in branches)
                {
                    r.AddAll(b.Port, 0, 0, 0, 0);
                }
            }
            for (int i = 0; i < 90; i++)
            {
                r.Add(world.Ports[i].FuelPrice);
            }
            r.AddAll(0, 0, 0);
            r.Add("update_company_data_ok");
            return r.ToString();
        }

        // RID` next_level` UserID` Passwd
        private string UpdateLicense(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.License = I(f[1]);
            p.Credit += (int)world.SettingLong("GetLicenseCredit");
            return Reply(p.License, "update_license_ok");
        }

        // RID` 0` UserID` Passwd
        private string GetTrustReward(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.TrustReward++;
            p.Credit += (int)world.SettingLong("TrustRewardcredit");
            return Reply(p.TrustReward, "get_trust_reward_ok");
        }

        // RID` CurrentTime` UserID` Passwd
        private string ResetBidBlockTime(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.Credit -= (int)world.SettingLong("ResetBidBlockTimeCredit");
            p.BidBlockTime = 0;
            return Reply(p.Credit, p.RewardCredit, "reset_bid_block_time_ok");
        }

        // CurrentTime` UserID` Passwd
        private string GetCashCredit(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            return Reply(p.UserIdx, p.Credit, p.ExchangedCredit, world.Setting("cash_per_credit"), world.Setting("max_exchange_credit"),
                world.Setting("in_app_bonus_percent"), p.InAppSum, p.RewardCredit, "get_cash_credit_ok");
        }

        // RID` pack_idx` UserID` Passwd
        private string SaveTryToBuy(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.PendingPack = I(f[1]);
            return "save_try_to_buy_ok";
        }

        /// <summary>
        /// Grants the pack of the last save_try_to_buy; "0" means granted.
        /// </summary>
        // RID` signature` signedData` payload` UserID` Passwd
        private string VerifyReceipt(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null || p.PendingPack < 0 || p.PendingPack >= PackCredits.Length)
            {
                return "1";
            }
            p.Credit += PackCredits[p.PendingPack];
            p.InAppSum++;
            p.PendingPack = -1;
            return "0";
        }

        // RID` credits` CurrentTime` UserID` Passwd
        private string ExchangeCredit(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int credits = I(f[1]);
            long cash = credits * world.SettingLong("cash_per_credit");
            p.Credit -= credits;
            p.ExchangedCredit += credits;
            p.Cash += cash;
            p.Value += cash;
            return Reply(p.Credit, p.Cash, "exchange_credit_ok");
        }

        // UserID` Passwd
        private string EditCash(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.Cash += 10000000;
            p.Value += 10000000;
            return "edit_cash_ok";
        }

        // UserID` Passwd
        private string EditCredit(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.Credit += 1000;
            return "edit_credit_ok";
        }

        // RID` alarm_idx` msg` arg0` CurrentTime` UserID` Passwd
        private string DeleteAlarm(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            long idx = L(f[1]);
            world.Alarms.RemoveAll(a => a.Idx == idx);
            return Reply(idx, "delete_alarm_ok");
        }

        // CurrentTime` UserID` Passwd
        private string GetRank(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            List<Company> all = new List<Company>(world.Companies);
            foreach (Player q in world.Players)
            {
                if (q.HasCompany)
                {
                    all.Add(new Company { UserIdx = q.UserIdx, Nickname = q.Nickname, CompanyName = q.CompanyName, Value = q.Value, Ships = world.Ships.FindAll(s => s.OwnerIdx == q.UserIdx).Count, Traffic = q.TotalVolume, TotalTons = q.TotalVolume });
                }
            }
            List<Company> by_value = new List<Company>(all);
            by_value.Sort((a, b) => b.Value.CompareTo(a.Value));
            List<Company> by_traffic = new List<Company>(all);
            by_traffic.Sort((a, b) => b.Traffic.CompareTo(a.Traffic));
            Reply r = new Reply();
            r.Add(p.UserIdx);
            r.AddAll(p.TotalVolume, by_value.FindIndex(c => c.UserIdx == p.UserIdx) + 1, by_traffic.FindIndex(c => c.UserIdx == p.UserIdx) + 1, p.Star, p.TotalVolume);
            foreach (List<Company> tab in new List<Company>[] { by_value, by_traffic })
            {
                r.Add(tab.Count);
                foreach (Company c in tab)
                {
                    r.AddAll(c.UserIdx, c.Nickname, c.CompanyName, c.Value, c.Ships, c.Traffic, 0, c.TotalTons);
                }
            }
            r.Add(all.Count);
            r.Add("get_rank_ok");
            return r.ToString();
        }

        // CurrentTime` UserID` Passwd
        private string GetFinishHistory(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            return Reply(0, "get_finish_history_ok");
        }

        /// <summary>
        /// The company leaves the channel: its ships, branches, contracts and bids go, and the next
        /// login starts a new company.
        /// </summary>
        // reason` UserID` Passwd
        private string RemoveUserInfoInChannel(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.HasCompany = false;
            world.Ships.RemoveAll(s => s.OwnerIdx == p.UserIdx);
            world.Branches.RemoveAll(b => b.UserIdx == p.UserIdx);
            world.LongContracts.RemoveAll(c => c.UserIdx == p.UserIdx);
            world.Bids.RemoveAll(b => b.UserIdx == p.UserIdx);
            return "remove_userinfo_in_channel_ok";
        }

        // RID` UserID` Passwd
        private string ContinueSinglePlay(string[] f)
        {
            if (PlayerOf(f) == null)
            {
                return "no_userid";
            }
            return "continue_single_play_ok";
        }
    }
}
