// Stand-in for the game server's company, info, message, in-app and leave-channel php scripts.
using System;
using System.Collections.Generic;
using System.Linq;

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
            h["info/delete_alarm_1.php"] = DeleteAlarm;
            h["info/get_rank_1.php"] = GetRank;
            h["info/get_finish_history_1.php"] = GetFinishHistory;
            h["message/get_mail_list.php"] = GetMailList;
            h["message/send_mail.php"] = SendMail;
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
            AddPassedContracts(r, p);
            AddAlarms(r);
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
        /// of the last report or load; the report then carries zeroed figures.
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
            bool new_month = time / 10000 != p.ReportTime / 10000;
            long last_time = p.ReportTime;
            p.ReportTime = time;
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
                KeepNewMonth(p);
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
            // The world's news dated since the last report or load.
            List<News> news = world.News.FindAll(n => n.Date > last_time / 100 && n.Date <= time / 100);
            r.Add(news.Count);
            foreach (News n in news)
            {
                r.AddAll(n.Msg, n.Arg0, n.Arg1, n.Arg2, n.Arg3, n.Date);
            }
            AddCompanyNewsFrom(r, p, p.CompanyNewsSent);
            r.Add(0);
            r.Add("update_company_data_ok");
            return r.ToString();
        }

        /// <summary>
        /// Keeps a new month's report as the client keeps it: each figure's last month moves to the
        /// month before (the four two-month figures have none) and takes the reported 0; the value
        /// and volume history move one on and take the reported value and 0.
        /// </summary>
        private static void KeepNewMonth(Player p)
        {
            if (p.AccountBook == null)
            {
                p.AccountBook = new long[38];
                p.ValueHistory = new long[41];
                p.VolumeHistory = new long[41];
                Array.Fill(p.ValueHistory, p.Value);
                p.VolumeHistory[0] = p.TotalVolume;
            }
            // Where each figure's last month stands in the 38 figures that the load sends.
            int[] last_month = { 1, 3, 6, 8, 11, 14, 17, 20, 22, 25, 28, 31, 33, 35, 37 };
            for (int k = 0; k < last_month.Length; k++)
            {
                if (k < 11)
                {
                    p.AccountBook[last_month[k] + 1] = p.AccountBook[last_month[k]];
                }
                p.AccountBook[last_month[k]] = 0;
            }
            for (int i = 39; i >= 1; i--)
            {
                p.ValueHistory[i + 1] = p.ValueHistory[i];
                p.VolumeHistory[i + 1] = p.VolumeHistory[i];
            }
            p.ValueHistory[1] = p.Value;
            p.VolumeHistory[1] = 0;
        }

        // RID` next_level` UserID` Passwd
        private string UpdateLicense(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            if (I(f[1]) != p.License + 1 || !NextLicenseEarned(p))
            {
                return "license_not_earned";
            }
            p.License++;
            AddCredit(p, (int)world.SettingLong("GetLicenseCredit"));
            AddCompanyNews(p, p.License == 2 ? 5 : 4, p.License);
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
            if ((p.PaidAccount != 1 && p.InAppSum < 3) || p.TrustReward % 10 != 0 || p.Trust < world.SettingLong("LicenseValue5") || NextLicenseEarned(p))
            {
                return "trust_reward_not_earned";
            }
            p.TrustReward++;
            AddCredit(p, (int)world.SettingLong("TrustRewardcredit"));
            return Reply(p.TrustReward, "get_trust_reward_ok");
        }

        /// <summary>
        /// Whether the next licence is earned, as CompanyStatusVC offers it: the experience (for the
        /// licence at index 1, the trust) that the licence table asks for.
        /// </summary>
        private bool NextLicenseEarned(Player p)
        {
            return p.License < 5 && (p.License == 1 ? p.Trust : p.Experience) >= world.SettingLong("LicenseValue" + p.License);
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
        /// Grants the pack of the last save_try_to_buy, with the bonus the store shows, when the
        /// receipt's payload is the buyer's user id (the id the client gives the billing activity);
        /// "0" means granted.
        /// </summary>
        // RID` signature` signedData` payload` UserID` Passwd
        private string VerifyReceipt(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null || f[3] != p.UserId || p.PendingPack < 0 || p.PendingPack >= PackCredits.Length)
            {
                return "1";
            }
            int credits = PackCredits[p.PendingPack];
            p.Credit += credits + (int)(credits * world.SettingLong("in_app_bonus_percent") * 0.01f + 0.5f);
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
            if (credits > p.Credit || p.ExchangedCredit + credits > world.SettingLong("max_exchange_credit"))
            {
                return credits > p.Credit ? "not_enough_credit" : "over_exchange_limit";
            }
            long cash = credits * world.SettingLong("cash_per_credit");
            p.Credit -= credits;
            p.RewardCredit = Math.Min(p.RewardCredit, p.Credit);
            p.ExchangedCredit += credits;
            p.Cash += cash;
            p.Value += cash;
            return Reply(p.Credit, p.Cash, "exchange_credit_ok");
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
            List<Company> by_value = ByValue();
            List<Company> by_traffic = new List<Company>(by_value);
            by_traffic.Sort((a, b) => b.Traffic.CompareTo(a.Traffic));
            Reply r = new Reply();
            r.Add(p.UserIdx);
            r.AddAll(p.TotalVolume, by_value.FindIndex(c => c.UserIdx == p.UserIdx) + 1, by_traffic.FindIndex(c => c.UserIdx == p.UserIdx) + 1, p.Star, by_value.Find(c => c.UserIdx == p.UserIdx).TotalTons);
            foreach (List<Company> tab in new List<Company>[] { by_value, by_traffic })
            {
                r.Add(tab.Count);
                foreach (Company c in tab)
                {
                    r.AddAll(c.UserIdx, c.Nickname, c.CompanyName, c.Value, c.Ships, c.Traffic, c.Star, c.TotalTons);
                }
            }
            r.Add(by_value.Count);
            r.Add("get_rank_ok");
            return r.ToString();
        }

        /// <summary>
        /// The player's mailbox, newest first; reading it clears the new-mail mark.
        /// </summary>
        // CurrentTime` UserID` Passwd
        private string GetMailList(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.NewMail = false;
            List<Mail> mails = world.Mails.FindAll(m => m.ReceiverIdx == p.UserIdx);
            mails.Sort((a, b) => b.Date.CompareTo(a.Date));
            Reply r = new Reply();
            r.Add(mails.Count);
            foreach (Mail m in mails)
            {
                Company sender = world.CompanyOf(m.SenderIdx);
                r.AddAll(m.Idx, m.SenderIdx, sender.Nickname, sender.CompanyName, m.Date, m.Message);
            }
            r.Add("get_mail_list_ok");
            return r.ToString();
        }

        /// <summary>
        /// A mail to one company, or to every other company for MailToAllCredit credits (receiver 0).
        /// </summary>
        // RID` receiver_idx` message` CurrentTime` UserID` Passwd
        private string SendMail(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            int receiver = I(f[1]);
            List<int> receivers = new List<int>();
            if (receiver == 0)
            {
                int cost = I(world.Setting("MailToAllCredit"));
                if (p.Credit < cost)
                {
                    return "not_enough_credit";
                }
                p.Credit -= cost;
                receivers.AddRange(world.Companies.Select(c => c.UserIdx));
                receivers.AddRange(world.Players.Where(q => q.HasCompany && q != p).Select(q => q.UserIdx));
            }
            else
            {
                receivers.Add(receiver);
            }
            foreach (int idx in receivers)
            {
                world.Mails.Add(new Mail { Idx = world.NewId(), ReceiverIdx = idx, SenderIdx = p.UserIdx, Date = World.Clock("now"), Message = f[2] });
                world.Players.FindAll(q => q.UserIdx == idx).ForEach(q => q.NewMail = true);
            }
            return Reply(p.Credit, "send_mail_ok");
        }

        // CurrentTime` UserID` Passwd
        private string GetFinishHistory(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            Reply r = new Reply();
            r.Add(p.FinishHistory.Count);
            foreach (FinishedGame h in p.FinishHistory)
            {
                r.AddAll(h.Space, h.Channel, h.CompanyName, h.Rank, h.Value, h.Ships, h.Weight, h.Star, h.Date);
            }
            r.Add("get_finish_history_ok");
            return r.ToString();
        }

        /// <summary>
        /// The company leaves the channel: its ships, branches, contracts, bids, alliance, licence,
        /// experience, trust, coupons and books go, and the next login starts a new company. Leaving
        /// a finished game (reason 2) keeps its results in the finish history.
        /// </summary>
        // reason` UserID` Passwd
        private string RemoveUserInfoInChannel(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            if (I(f[0]) == 2)
            {
                p.FinishHistory.Add(new FinishedGame
                {
                    Space = I(world.Setting("space_num")), Channel = I(world.Setting("channel_num")), CompanyName = p.CompanyName,
                    Rank = RankOf(p), Value = p.Value, Ships = world.Ships.FindAll(s => s.OwnerIdx == p.UserIdx).Count,
                    Weight = p.TotalVolume, Star = p.Star, Date = I(DateTime.Now.ToString("yyyyMMdd"))
                });
            }
            p.HasCompany = false;
            p.GameEnd = false;
            p.PreRank = 0;
            p.License = p.Experience = p.Trust = p.TrustReward = p.CouponShip = p.CouponFuel = p.CouponMaintenance = 0;
            p.TotalVolume = p.TotalDistance = p.BidBlockTime = 0;
            p.AccountBook = p.ValueHistory = p.VolumeHistory = null;
            LeaveAlliance(p);
            world.Ships.RemoveAll(s => s.OwnerIdx == p.UserIdx);
            world.Branches.RemoveAll(b => b.UserIdx == p.UserIdx);
            world.LongContracts.RemoveAll(c => c.UserIdx == p.UserIdx);
            world.Bids.RemoveAll(b => b.UserIdx == p.UserIdx);
            world.UsedShipBids.RemoveAll(b => b.UserIdx == p.UserIdx);
            return "remove_userinfo_in_channel_ok";
        }

        // RID` UserID` Passwd
        private string ContinueSinglePlay(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            p.GameEnd = false;
            p.ContinuedSinglePlay = true;
            return "continue_single_play_ok";
        }
    }
}
