// Stand-in for the credit server and its SDK (a game's server and sign-in, not rebuilt here): it
// keeps the prizes' stock, the coins and the stored user data on this machine, and replies at once.
using System;
using System.Collections.Generic;
using Qarth;

namespace SydaTia.Game
{
    public enum CreditEventID
    {
        OnCreditUserInfoFetched = 20000,
        OnCreditStoreDataChange,
    }

    /// <summary>
    /// The signed-in user as the SDK saves it.
    /// </summary>
    public class CreditLocalData : IDataClass
    {
        public string m_Avatar;
        public string nickname;
        public int coins;

        public int PtCount()
        {
            return coins;
        }
    }

    public class CreditReceive
    {
        public int code;
        public bool overwritten;
    }

    public class ActivityStatus
    {
        public int rest_claim_number;
        public int rest_collect_number;
    }

    public class ActivityStatusReceive : CreditReceive
    {
        public ActivityStatus data;
    }

    public class CreditServerMgr : TSingleton<CreditServerMgr>
    {
        private static readonly Dictionary<string, int> s_MissionCoins = new Dictionary<string, int>
        {
            { "activity_coin_1", 1000 },
            { "activity_coin_2", 3000 },
        };

        private readonly Dictionary<string, ActivityStatus> m_Stock = new Dictionary<string, ActivityStatus>();
        private readonly Dictionary<string, string> m_UserData = new Dictionary<string, string>();

        /// <summary>
        /// A prize's collect and claim stock start at its reward's num.
        /// </summary>
        private ActivityStatus Stock(string serverID)
        {
            if (!m_Stock.TryGetValue(serverID, out var stock))
            {
                int num = TDWheelActivityRewardTable.dataList.Find(p => p.serverID == serverID).num;
                stock = m_Stock[serverID] = new ActivityStatus { rest_claim_number = num, rest_collect_number = num };
            }
            return stock;
        }

        public void HandleActivityStatus(string serverID, Action<ActivityStatusReceive> callback)
        {
            callback(new ActivityStatusReceive { data = Stock(serverID) });
        }

        public void ReportCollectPrize(string serverID, Action<CreditReceive> callback)
        {
            callback(Report("collect " + serverID, ref Stock(serverID).rest_collect_number));
        }

        public void ReportClaimPrize(string serverID, Action<CreditReceive> callback)
        {
            callback(Report("claim " + serverID, ref Stock(serverID).rest_claim_number));
        }

        /// <summary>
        /// A report takes one from the stock; with none left it is refused (code 1).
        /// </summary>
        private static CreditReceive Report(string report, ref int stock)
        {
            int code = stock > 0 ? 0 : 1;
            if (code == 0)
            {
                stock--;
            }
            Console.WriteLine("[CreditServer] " + report + ": code " + code);
            return new CreditReceive { code = code };
        }

        public void StoreUserData(string key, string value, Action<CreditReceive> callback)
        {
            bool overwritten = m_UserData.ContainsKey(key);
            m_UserData[key] = value;
            callback(new CreditReceive { overwritten = overwritten });
            TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditStoreDataChange);
        }

        public void RetrieveUserData(Action<Dictionary<string, string>> callback)
        {
            callback?.Invoke(new Dictionary<string, string>(m_UserData));
            TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditStoreDataChange);
        }

        public void MissionSubmit(string missionID)
        {
            int coins;
            if (s_MissionCoins.TryGetValue(missionID, out coins))
            {
                AddCoins(coins);
            }
        }

        /// <summary>
        /// Spends the coins only when there are enough.
        /// </summary>
        public void MissionSubmitCost(int cost, Action<bool> callback)
        {
            bool enough = DataClassHandler<CreditLocalData>.data.coins >= cost;
            if (enough)
            {
                AddCoins(-cost);
            }
            callback(enough);
        }

        private static void AddCoins(int coins)
        {
            DataClassHandler<CreditLocalData>.data.coins += coins;
            DataClassHandler<CreditLocalData>.Save();
            Console.WriteLine(string.Format("[CreditServer] coins {0:+#;-#}, now {1}", coins, DataClassHandler<CreditLocalData>.data.coins));
        }
    }
}
