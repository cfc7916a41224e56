/*
 * Reward panel that the wheel opens for a prize slot. It shows the slot's icon and title from a
 * comma-separated string, shows a mix ad and keeps the reward button pulsing. Pressing the button
 * plays a rewarded ad. The ad's callback closes the panel and credits one fragment. When that
 * fragment completes a server-backed prize, the callback also reports the collection to
 * CreditServerMgr.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Qarth;
using TaurusXAdSdk.Api;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelActivityRewardPanel : AbstractAnimPanel
    {
        [SerializeField]
        private Button m_BtnReward = null;
        [SerializeField]
        private Image m_ImgIcon = null;
        [SerializeField]
        private Text m_TxtTitle = null;
        [SerializeField]
        private AdMixViewView m_ADView = null;

        private int m_ID = 0;
        private int m_RewardID = 0;

        private ResLoader m_Loader = null;

        protected override void OnUIInit ()
        {
            m_BtnReward.onClick.AddListener (OnClickAD);
            // The loader is named after this type and supplies the icon sprites in OnPanelOpen.
            m_Loader = ResLoader.Allocate (this.GetType ().Name);

            m_ADView.BindAdInterface ("ActRewardMixView");

            // 广告按钮 呼吸动画
            DOTween.Sequence().Append(m_BtnReward.transform.DOScale(Vector3.one * 1.4f, 0.2f))
                              .Append(m_BtnReward.transform.DOScale(Vector3.one * 1.2f, 0.2f))
                              .Append(m_BtnReward.transform.DOScale(Vector3.one * 1.4f, 0.2f))
                              .SetLoops(-1);
        }

        protected override void OnPanelOpen (params object[] args)
        {
            // Without an argument nothing is updated and the ad is not shown; ids from an earlier
            // opening stay in place.
            if (args == null || args.Length < 1)
            {
                return;
            }

            // args[0] needs at least four comma-separated fields. For example,
            // "2,gn_jiangpin_2,蓝牙音箱,5" gives m_ID 2, icon gn_jiangpin_2, the title, and m_RewardID
            // 5.
            List<string> reward = Helper.String2ListString(args[0].ToString() , ",");
            m_ID = int.Parse(reward[0]);

            string icon = reward[1];
            string title = reward[2];
            // Field 3 is the fragment id credited on the ad reward, and the prize of that fragment
            // has the same id in the reward table; field 0 is the slot's position.
            m_RewardID = int.Parse(reward[3]);

            m_ImgIcon.sprite = m_Loader.FindSprite("WheelActivitySpritesData", icon);
            m_ImgIcon.SetNativeSize();
            m_TxtTitle.text = string.Format("{0} 碎片 x1", title);

            // 显示广告
            m_ADView.ShowAd(0, -20, AdPosition.Bottom);
        }

        private void OnClickAD ()
        {
            // The bool argument is not read, so the steps below run on every invocation of the
            // callback.
            Action<bool> action = (bool click) => {
                    CloseSelfPanel ();
                    ActivityDataMgr.GetWheelActivityData ().AddItem(m_RewardID, 1);

                    TMonoSingleton<DataAnalysisMgr>.S.CustomEvent ("activity_fragment_video");

                    TDWheelActivityReward rewardConf = TDWheelActivityRewardTable.GetData(m_RewardID);

                    if (rewardConf != null)
                    {
                        if (!string.IsNullOrEmpty(rewardConf.serverID))   //跟后端领奖
                        {
                            // This comparison runs after AddItem, so equality holds just when this
                            // fragment completes the set. With pieceNum 3, two owned fragments
                            // become three and the prize is reported.
                            if (rewardConf.pieceNum == ActivityDataMgr.GetWheelActivityData().GetDataByID(m_RewardID).piece) //可以领取奖励
                            {
                                TSingleton<CreditServerMgr>.S.ReportCollectPrize(rewardConf.serverID, data =>
                                {
                                });
                            }
                        }
                    }
                };

            GameExtensions.PlayAd("ActivityGetReward", action ,"Reward0");
        }

        protected override void OnClose ()
        {
            m_ADView.HideAd();
        }

        /// <summary>
        /// Returns PROCESS_AND_BLOCK without closing, so the back key leaves this panel open.
        /// </summary>
        public override BackKeyCodeResult OnBackKeyDown ()
        {
            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }
    }
}
