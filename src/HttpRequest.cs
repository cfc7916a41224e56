/*
 * Starts pulls of server data and counts the pending ones in PullDataSum: each pull raises the
 * count and DataPullEnd lowers it.
 */
using UnityEngine;
using Qarth;
using UnityEngine.Networking;

namespace SydaTia.Game
{
    public class HttpRequest : TSingleton<HttpRequest>
    {
        private int PullDataSum = 0;
        
        /// <summary>
        /// 获取一次数据
        /// </summary>
        public void InitDataPull()
        {
            TSingleton<HttpTime>.S.PullUtcTime();
        }

        public void LoginDataPull()
        {
            // The counter restarts at zero on each login; PullAccountInfo then raises and lowers
            // it, so it ends back at zero.
            PullDataSum = 0;

            PullAccountInfo();
        }

        public void DataPullEnd()
        {
            PullDataSum--;
        }


        private void PullAccountInfo()
        {
            PullDataSum++;

            DataPullEnd();
        }
    }
}
