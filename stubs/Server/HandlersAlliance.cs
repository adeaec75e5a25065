// Stand-in for the game server's alliance php scripts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    internal class AllianceHandlers : Handlers
    {
        public AllianceHandlers(GameServer server) : base(server)
        {
        }

        public override void Register(Dictionary<string, Func<string[], string>> h)
        {
            h["alliance/get_alliance_list.php"] = GetAllianceList;
            h["alliance/get_alliance_data_1.php"] = GetAllianceData;
            h["alliance/create_alliance.php"] = CreateAlliance;
            h["alliance/change_alliance_notice.php"] = ChangeAllianceNotice;
            h["alliance/write_alliance_post.php"] = WriteAlliancePost;
            h["alliance/join_alliance.php"] = JoinAlliance;
            h["alliance/withdraw_alliance.php"] = WithdrawAlliance;
            h["alliance/change_alliance_language.php"] = ChangeAllianceLanguage;
            h["alliance/approve_new_member.php"] = ApproveNewMember;
            h["alliance/deny_new_member.php"] = DenyNewMember;
            h["alliance/set_alliance_option.php"] = SetAllianceOption;
            h["alliance/ban_alliance_member.php"] = BanAllianceMember;
            h["alliance/get_alliance_board.php"] = GetAllianceBoard;
            h["alliance/delete_alliance_post.php"] = DeleteAlliancePost;
            h["alliance/get_alliance_contract.php"] = GetAllianceContract;
            h["alliance/select_alliance_contract.php"] = SelectAllianceContract;
            h["alliance/get_alliance_contract_detail.php"] = GetAllianceContractDetail;
            h["alliance/get_transfer_contract.php"] = GetTransferContract;
            h["alliance/takeover_contract.php"] = TakeoverContract;
            h["alliance/register_transfer_contract.php"] = RegisterTransferContract;
            h["alliance/cancel_transfer_contract.php"] = CancelTransferContract;
            h["alliance/load_alliance_contract.php"] = LoadAllianceContract;
            h["alliance/check_transfer_contract.php"] = CheckTransferContract;
        }

        private Alliance AllianceOf(Player p)
        {
            Alliance a = p == null || p.AllianceId <= 0 ? null : world.FindAlliance(p.AllianceId);
            EndRunningContracts(a, true);
            return a;
        }

        private void SetAllianceId(int user_idx, int alliance_id)
        {
            Player p = world.Players.Find(x => x.UserIdx == user_idx);
            if (p != null)
            {
                p.AllianceId = alliance_id;
            }
        }

        // CurrentTime` UserID` Passwd
        private string GetAllianceList(string[] f)
        {
            if (PlayerOf(f) == null)
            {
                return "no_userid";
            }
            Reply r = new Reply();
            r.Add(world.Alliances.Count);
            foreach (Alliance a in world.Alliances)
            {
                int members = a.Members.FindAll(m => m.Accepted > 0).Count;
                r.AddAll(a.Id, a.Name, a.MasterIdx, world.CompanyOf(a.MasterIdx).Nickname, members, a.Language, a.Level, members);
            }
            r.Add("get_alliance_list_ok");
            return r.ToString();
        }

        /// <summary>
        /// The first field is the player's own alliance id (the client stores it), whichever
        /// alliance is viewed.
        /// </summary>
        // alliance_idx` CurrentTime` UserID` Passwd
        private string GetAllianceData(string[] f)
        {
            Player p = PlayerOf(f);
            Alliance a = world.FindAlliance(I(f[0]));
            if (p == null || a == null)
            {
                return "not_exist_alliance";
            }
            Reply r = new Reply();
            r.AddAll(p.AllianceId, a.Name, a.MasterIdx, a.SubMasterIdx, a.Language, a.Permission, a.Point, a.Level, a.Notice);
            r.Add(a.Members.Count);
            foreach (AllianceMember m in a.Members)
            {
                Company c = world.CompanyOf(m.UserIdx);
                r.AddAll(m.UserIdx, world.Setting("channel_num"), c.Nickname, c.CompanyName, c.Value, p.CurrentTime, m.Accepted,
                    world.Ships.FindAll(s => s.OwnerIdx == m.UserIdx).Count, c.License, World.Clock("now"), 1, 0);
            }
            AddRunningContracts(r, a, p, p.AllianceId == a.Id);
            List<LongContract> passed = world.LongContracts.FindAll(c => c.AllianceId == a.Id);
            r.Add(passed.Count);
            foreach (LongContract c in passed)
            {
                r.AddAll(c.From, c.To, c.Item);
            }
            r.Add("get_alliance_data_ok");
            return r.ToString();
        }

        /// <summary>
        /// A new alliance with the player as its only member and master, for StartAllianceCredit
        /// credits.
        /// </summary>
        // RID` name` CurrentTime` UserID` Passwd
        private string CreateAlliance(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null || p.AllianceId != 0)
            {
                return "already_alliance_member";
            }
            if (world.Alliances.Exists(x => x.Name == f[1]))
            {
                return "exist_name";
            }
            int credit = (int)world.SettingLong("StartAllianceCredit");
            if (p.Credit < credit)
            {
                return "not_enough_credit";
            }
            AddCredit(p, -credit);
            Alliance a = new Alliance { Id = world.NewId(), Name = f[1], MasterIdx = p.UserIdx, Language = p.Language, Level = 1, Notice = string.Empty };
            a.Members.Add(new AllianceMember { UserIdx = p.UserIdx, Accepted = 1 });
            world.Alliances.Add(a);
            p.AllianceId = a.Id;
            return Reply(p.Credit, a.Id, "create_alliance_ok");
        }

        // RID` notice` CurrentTime` UserID` Passwd
        private string ChangeAllianceNotice(string[] f)
        {
            Alliance a = AllianceOf(PlayerOf(f));
            if (a == null)
            {
                return "not_alliance_member";
            }
            a.Notice = f[1];
            return "change_alliance_notice_ok";
        }

        // RID` memo` CurrentTime` UserID` Passwd
        private string WriteAlliancePost(string[] f)
        {
            Player p = PlayerOf(f);
            Alliance a = AllianceOf(p);
            if (a == null)
            {
                return "not_alliance_member";
            }
            a.Posts.Add(new AlliancePost { Idx = world.NewId(), UserIdx = p.UserIdx, Memo = f[1], Date = World.Now() });
            return "write_alliance_post_ok";
        }

        // RID` alliance_idx` CurrentTime` UserID` Passwd
        private string JoinAlliance(string[] f)
        {
            Player p = PlayerOf(f);
            Alliance a = world.FindAlliance(I(f[1]));
            if (p == null || a == null)
            {
                return "not_exist_alliance";
            }
            a.Members.RemoveAll(m => m.UserIdx == p.UserIdx);
            a.Members.Add(new AllianceMember { UserIdx = p.UserIdx, Accepted = 0 });
            p.AllianceId = -a.Id;
            return Reply(a.Id, "join_alliance_ok");
        }

        /// <summary>
        /// Leaves the alliance (or withdraws an application); the reply lists the player's own
        /// contracts that were passed to the alliance, which the player keeps.
        /// </summary>
        // RID` CurrentTime` UserID` Passwd
        private string WithdrawAlliance(string[] f)
        {
            Player p = PlayerOf(f);
            if (p == null)
            {
                return "no_userid";
            }
            LeaveAlliance(p);
            Reply r = new Reply();
            AddPassedContracts(r, p);
            foreach (LongContract c in world.LongContracts.FindAll(x => x.UserIdx == p.UserIdx))
            {
                c.AllianceId = 0;
            }
            r.Add("withdraw_alliance_ok");
            return r.ToString();
        }

        // RID` language` CurrentTime` UserID` Passwd
        private string ChangeAllianceLanguage(string[] f)
        {
            Alliance a = AllianceOf(PlayerOf(f));
            if (a == null)
            {
                return "not_alliance_member";
            }
            a.Language = I(f[1]);
            return "change_alliance_language_ok";
        }

        // RID` user_idx` CurrentTime` UserID` Passwd
        private string ApproveNewMember(string[] f)
        {
            Alliance a = AllianceOf(PlayerOf(f));
            AllianceMember m = a == null ? null : a.Members.Find(x => x.UserIdx == I(f[1]));
            if (m == null)
            {
                return "not_exist_member";
            }
            m.Accepted = 1;
            SetAllianceId(m.UserIdx, a.Id);
            return Reply(m.UserIdx, "approve_new_member_ok");
        }

        // RID` user_idx` CurrentTime` UserID` Passwd
        private string DenyNewMember(string[] f)
        {
            Alliance a = AllianceOf(PlayerOf(f));
            if (a == null)
            {
                return "not_alliance_member";
            }
            int user_idx = I(f[1]);
            a.Members.RemoveAll(x => x.UserIdx == user_idx);
            SetAllianceId(user_idx, 0);
            return Reply(user_idx, "deny_new_member_ok");
        }

        // RID` user_idx` position` permission` CurrentTime` UserID` Passwd
        private string SetAllianceOption(string[] f)
        {
            Alliance a = AllianceOf(PlayerOf(f));
            if (a == null)
            {
                return "not_alliance_member";
            }
            int user_idx = I(f[1]);
            int position = I(f[2]);
            if (position == 2)
            {
                a.SubMasterIdx = user_idx;
            }
            else if (a.SubMasterIdx == user_idx)
            {
                a.SubMasterIdx = 0;
            }
            a.Permission = I(f[3]);
            return Reply(user_idx, "set_alliance_option_ok");
        }

        // RID` user_idx` CurrentTime` UserID` Passwd
        private string BanAllianceMember(string[] f)
        {
            Alliance a = AllianceOf(PlayerOf(f));
            if (a == null)
            {
                return "not_alliance_member";
            }
            int user_idx = I(f[1]);
            a.Members.RemoveAll(x => x.UserIdx == user_idx);
            if (a.SubMasterIdx == user_idx)
            {
                a.SubMasterIdx = 0;
            }
            SetAllianceId(user_idx, 0);
            return Reply(user_idx, "ban_alliance_member_ok");
        }

        // CurrentTime` UserID` Passwd
        private string GetAllianceBoard(string[] f)
        {
            Alliance a = AllianceOf(PlayerOf(f));
            if (a == null)
            {
                return "not_alliance_member";
            }
            Reply r = new Reply();
            r.Add(a.Posts.Count);
            foreach (AlliancePost post in a.Posts)
            {
                Company c = world.CompanyOf(post.UserIdx);
                r.AddAll(post.Idx, post.UserIdx, c.Nickname, c.CompanyName, post.Memo, post.Date, post.Type);
            }
            r.Add("get_alliance_board_ok");
            return r.ToString();
        }

        // RID` count` ids ("0,id1,..." or one id)` CurrentTime` UserID` Passwd
        private string DeleteAlliancePost(string[] f)
        {
            Alliance a = AllianceOf(PlayerOf(f));
            if (a == null)
            {
                return "not_alliance_member";
            }
            foreach (string id in f[2].Split(','))
            {
                long idx = L(id);
                if (idx != 0)
                {
                    a.Posts.RemoveAll(x => x.Idx == idx);
                }
            }
            return Reply(I(f[1]), "delete_alliance_post_ok");
        }

        // CurrentTime` UserID` Passwd
        private string GetAllianceContract(string[] f)
        {
            if (AllianceOf(PlayerOf(f)) == null)
            {
                return "not_alliance_member";
            }
            Reply r = new Reply();
            r.Add(world.AlliancePairs.Count * 2);
            foreach (AlliancePair pair in world.AlliancePairs)
            {
                r.AddAll(pair.Idx, pair.From, pair.To, pair.Period, pair.Item[0], pair.Weight[0], pair.Fare[0]);
                r.AddAll(pair.Idx + 1, pair.To, pair.From, pair.Period, pair.Item[1], pair.Weight[1], pair.Fare[1]);
            }
            r.Add("get_alliance_contract_ok");
            return r.ToString();
        }

        /// <summary>
        /// The pair becomes the alliance's running contracts, the running pair before it ending
        /// (EndRunningContracts); each member starts it at 0 t delivered.
        /// </summary>
        // RID` pair idx` CurrentTime` UserID` Passwd
        private string SelectAllianceContract(string[] f)
        {
            Alliance a = AllianceOf(PlayerOf(f));
            AlliancePair pair = world.AlliancePairs.Find(x => x.Idx == I(f[1]));
            if (a == null || pair == null)
            {
                return "other_alliance_contracted";
            }
            world.AlliancePairs.Remove(pair);
            EndRunningContracts(a, false);
            a.Members.ForEach(m => m.CompleteWeight = 0);
            long start = World.Clock("now");
            AllianceContract c0 = new AllianceContract { Idx = pair.Idx, From = pair.From, To = pair.To, Item = pair.Item[0], Status = 2, Period = pair.Period, Weight = pair.Weight[0], Fare = pair.Fare[0], StartTime = start };
            AllianceContract c1 = new AllianceContract { Idx = pair.Idx + 1, From = pair.To, To = pair.From, Item = pair.Item[1], Status = 2, Period = pair.Period, Weight = pair.Weight[1], Fare = pair.Fare[1], StartTime = start };
            a.Contracts.Add(c0);
            a.Contracts.Add(c1);
            return Reply(UserAllianceContractIdx(c0), UserAllianceContractIdx(c1), "select_alliance_contract_ok");
        }

        // CurrentTime` UserID` Passwd
        private string GetAllianceContractDetail(string[] f)
        {
            Player p = PlayerOf(f);
            Alliance a = AllianceOf(p);
            if (a == null)
            {
                return "not_alliance_member";
            }
            List<AllianceContract> running = a.Contracts.FindAll(c => c.Status == 2);
            List<AllianceContract> finished = a.Contracts.FindAll(c => c.Status != 2);
            AllianceMember me = a.Members.Find(m => m.UserIdx == p.UserIdx);
            Reply r = new Reply();
            r.Add(a.Id);
            for (int slot = 0; slot < 4; slot++)
            {
                List<AllianceContract> list = slot < 2 ? running : finished;
                int k = slot < 2 ? slot : list.Count - 4 + slot;
                if (k < 0 || k >= list.Count)
                {
                    r.Add(0);
                    continue;
                }
                AllianceContract c = list[k];
                // A finished contract reports its pair's points (the window reads the pair's first):
                // on a success the delivered tenths and 1 a contract that EndRunningContracts adds,
                // on a failure no penalty fare (none is taken) and the point decrease taken (a seeded one, the level's).
                List<AllianceContract> pair = slot < 2 ? new List<AllianceContract> { c } : list.GetRange(k - k % 2, Math.Min(2, list.Count - k + k % 2));
                r.AddAll(c.Idx, c.From, c.To, c.Item, c.Status, c.Period, c.Weight, c.Fare, c.StartTime, c.CompleteWeight, c.Status == 4 ? 0 : pair.Sum(x => x.CompleteWeight / 10), c.Status == 4 ? c.Deducted ?? world.AllianceLevels[a.Level, 3] : pair.Count);
                if (slot < 2)
                {
                    AddShare(r, c, me);
                }
                List<AllianceMember> members = slot < 2 || c.Members == null ? a.Members.FindAll(m => m.Accepted > 0) : c.Members;
                r.Add(members.Count);
                foreach (AllianceMember m in members)
                {
                    r.AddAll(m.UserIdx, m.CompleteWeight / 2, world.CompanyOf(m.UserIdx).CompanyName);
                }
            }
            r.Add("get_alliance_contract_detail_ok");
            return r.ToString();
        }

        // CurrentTime` UserID` Passwd
        private string GetTransferContract(string[] f)
        {
            Alliance a = AllianceOf(PlayerOf(f));
            if (a == null)
            {
                return "not_alliance_member";
            }
            List<LongContract> passed = world.LongContracts.FindAll(c => c.AllianceId == a.Id);
            Reply r = new Reply();
            r.Add(passed.Count);
            foreach (LongContract c in passed)
            {
                r.AddAll(c.Idx, c.UserIdx, c.From, c.To, c.Item, c.Period, c.WeightYear, c.FareYear, c.EarnExperience, world.CompanyOf(c.UserIdx).CompanyName);
            }
            r.Add("get_transfer_contract_ok");
            return r.ToString();
        }

        // RID` idx` CurrentTime` UserID` Passwd
        private string TakeoverContract(string[] f)
        {
            Player p = PlayerOf(f);
            Alliance a = AllianceOf(p);
            LongContract c = a == null ? null : world.LongContracts.Find(x => x.Idx == I(f[1]) && x.AllianceId == a.Id);
            if (c == null)
            {
                return "not_exist_contract";
            }
            c.UserIdx = p.UserIdx;
            c.AllianceId = 0;
            c.TransferCnt = 1;
            c.Hold = 0;
            c.Status = 0;
            c.ContractTime = L(f[2]);
            a.Point++;
            while (a.Level < 10 && a.Point >= world.AllianceLevels[a.Level + 1, 0])
            {
                a.Level++;
            }
            return Reply(c.ContractTime, "takeover_contract_ok");
        }

        // RID` idx` CurrentTime` UserID` Passwd
        private string RegisterTransferContract(string[] f)
        {
            Player p = PlayerOf(f);
            LongContract c = p == null ? null : world.LongContracts.Find(x => x.UserIdx == p.UserIdx && x.Idx == I(f[1]));
            if (c == null || p.AllianceId <= 0)
            {
                return "not_exist_contract";
            }
            c.AllianceId = p.AllianceId;
            c.Hold = 1;
            return Reply(c.Idx, "register_transfer_contract_ok");
        }

        // RID` idx` CurrentTime` UserID` Passwd
        private string CancelTransferContract(string[] f)
        {
            Player p = PlayerOf(f);
            LongContract c = p == null ? null : world.LongContracts.Find(x => x.UserIdx == p.UserIdx && x.Idx == I(f[1]) && x.AllianceId > 0);
            if (c == null)
            {
                return "not_exist_contract";
            }
            c.AllianceId = 0;
            return "cancel_transfer_contract_ok";
        }

        // RID` contract0 idx` contract1 idx` time` UserID` Passwd
        private string LoadAllianceContract(string[] f)
        {
            Alliance a = AllianceOf(PlayerOf(f));
            if (a == null)
            {
                return "not_alliance_member";
            }
            List<AllianceContract> running = a.Contracts.FindAll(c => c.Status == 2);
            Reply r = new Reply();
            r.Add(running.Count);
            foreach (AllianceContract c in running)
            {
                r.AddAll(c.Idx, c.Status, c.CompleteWeight);
            }
            r.Add("load_alliance_contract_ok");
            return r.ToString();
        }

        // RID` time` UserID` Passwd
        private string CheckTransferContract(string[] f)
        {
            Player p = PlayerOf(f);
            if (AllianceOf(p) == null)
            {
                return "not_alliance_member";
            }
            Reply r = new Reply();
            AddPassedContracts(r, p);
            r.Add("check_transfer_contract_ok");
            return r.ToString();
        }
    }
}
