/*
 * Drives the lucky-wheel screen. Init wires four buttons and fills the slots from confLst, and
 * OnOpen refreshes the remaining-count label. A roll checks the network, the daily count and the
 * activity day. It takes the draw row for the activity step and today's count, then rolls a
 * reward. The reward may be replaced by 8 when it would give the last fragment of a prize with no
 * serverID or no stock left. SetHighIndex then circles the highlight to the matching slot,
 * re-enables the roll button and opens the reward or play panel.
 */
using System.Collections;
using System.Collections.Generic;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelRoot : MonoBehaviour
    {
        [SerializeField]
        private Button m_BtnRoll = null;
        [SerializeField]
        private Button m_BtnExchange = null;
        [SerializeField]
        private Button m_BtnMyReward = null;
        [SerializeField]
        private Button m_BtnRule = null;
        [SerializeField]
        private Text m_TxtCount = null;

        /// <summary>
        /// Slot i shows confLst[i], so this list must stay in the same order as confLst.
        /// </summary>
        [SerializeField]
        private List<WheelPrefeb> m_Prefebs = null;
        [SerializeField]
        private Transform m_ImgHighlight = null;

        private WheelActivityData m_WheelActivityData = null;
        private Qarth.ResLoader m_Loader = null;

        /// <summary>
        /// Each entry holds position, icon, title and reward id. GetIndexReward looks up slots by
        /// that reward id, and the entry at index 7 carries reward 8, the fallback slot.
        /// </summary>
        private List<string> confLst = new List<string>
            {
                "1,gn_jiangpin_1,华为nova5Pro,1",
                "2,gn_jiangpin_2,蓝牙音箱,5",
                "3,gn_jiangpin_3,苏泊尔电饭煲,2",
                "4,gn_jiangpin_4,金币大礼包,7",
                "5,gn_jiangpin_5,小米扫地机器人,3",
                "6,gn_jiangpin_6,运动双肩包,4",
                "7,gn_jiangpin_7,百雀羚抗皱套装,6",
                "8,gn_jiangpin_8,幸运大礼包,8"
            };

        public void Init ()
        {
            m_Loader = Qarth.ResLoader.Allocate(this.GetType().Name);
            m_WheelActivityData = ActivityDataMgr.GetWheelActivityData();
            m_BtnRoll.onClick.AddListener (OnClickRoll);
            m_BtnExchange.onClick.AddListener (() => {
                    TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("click_activity_redeem", "0");
                    TMonoSingleton<UIMgr>.S.OpenTopPanel (WheelActUIID.ActivityRedeemPanel, null);
                });
            m_BtnMyReward.onClick.AddListener (() => {

                    TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("activity_my_gift", "0");
                    TMonoSingleton<UIMgr>.S.OpenTopPanel (WheelActUIID.ActivityRecordPanel, null);
                });
            m_BtnRule.onClick.AddListener (() => {
                    TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("click_activity_rule", "0");
                    TMonoSingleton<UIMgr>.S.OpenTopPanel (WheelActUIID.ActivityRulePanel, null);
                });

            for (int i = 0; i < m_Prefebs.Count; i++)
            {
                m_Prefebs[i].SetReward (m_Loader , confLst[i]);
            }
        }

        public void OnOpen ()
        {
            UpdateCount ();
        }

        private void OnClickRoll ()
        {
            if (!TMonoSingleton<GameplayMgr>.S.CheckisOnline())
            {
                TSingleton<FloatMessage>.S.ShowMsg("请连接网络");
                return;
            }
            if (m_WheelActivityData.count >= m_WheelActivityData.GetMaxCount ())
            {
                TSingleton<FloatMessage>.S.ShowMsg ("今日次数已用完，请明天再来！");
                return;
            }

            // A negative remaining-day value ends the roll without a message.
            if (m_WheelActivityData.GetRemainDay() < 0)
            {
                return;
            }

            int actlevel = TSingleton<RewardStepControl>.S.GetActivityStep();

            // The button is locked before any state changes and unlocked only at the end of
            // SetHighIndex, so a second roll cannot start mid-animation.
            SetBtnEnable (false);

            // The row is indexed by the draw count before AddCount, so the first roll of the day
            // uses entry 0 and the second uses entry 1.
            TDWheelActivity rewardconf = TDWheelActivityTable.GetRewardsByLevel(actlevel)[m_WheelActivityData.count];
            m_WheelActivityData.AddCount ();

            UpdateCount ();
            int reward = rewardconf.GetRandomReward(m_WheelActivityData.GetPassDay());

            TDWheelActivityReward prizeConf = TDWheelActivityRewardTable.GetData(reward);

            int pieceID = prizeConf.pieceID;
            int needpieceNum = prizeConf.pieceNum;

            WheelActivityItemData itemdata = ActivityDataMgr.GetWheelActivityData().GetDataByID(pieceID);

            // True when this draw would hand out the last fragment, for example pieceNum 5 with
            // four already owned.
            if (itemdata != null && itemdata.piece == needpieceNum - 1)     //最后一个碎片轮盘停靠判断
            {
                if (!string.IsNullOrEmpty(prizeConf.serverID))
                {
                    bool canGetPiece = false;
                    // reward is captured by the lambda, so setting it to 8 also changes the
                    // animation below if the reply arrives before it starts. A later reply
                    // restarts the animation toward the slot of reward 8.
                    TSingleton<CreditServerMgr>.S.HandleActivityStatus(prizeConf.serverID, (dataReceive) =>
                    {
                        if (null != dataReceive && null != dataReceive.data && dataReceive.data.rest_collect_number > 0)   //还可以领取,随机抽
                        {
                            canGetPiece = true;
                        }

                        if (!canGetPiece)
                        {
                            reward = 8;     //领取大额大礼包
                            StopCoroutine ("SetHighIndex");
                            StartCoroutine (SetHighIndex(GetIndexReward(reward)));
                        }
                    });
                }
                else
                {
                    // Prizes without a serverID never give their last fragment from the wheel; the
                    // draw becomes reward 8 instead.
                    reward = 8;
                }
            }
            // A run that the server's reply has already started is stopped first, so one animation
            // runs.
            StopCoroutine ("SetHighIndex");
            StartCoroutine (SetHighIndex(GetIndexReward(reward)));

            TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("activity_draw_times", m_WheelActivityData.count.ToString());
        }

        private int GetIndexReward (int reward)
        {
            // The default 7 is the last slot, which holds reward 8 in confLst, so reward 8 and any
            // id not on the wheel land there.
            int index = 7;
            for (int i = 0; i < m_Prefebs.Count; i++)
            {
                if (m_Prefebs[i].GetReward() == reward)
                {
                    index = i;
                    break;
                }
            }

            Debug.LogError("GetIndexReward:" + index);
            return index;
        }

        private void UpdateCount ()
        {
            m_TxtCount.text = string.Format("{0}", m_WheelActivityData.GetRemainCount ());
        }

        IEnumerator SetHighIndex (int index)
        {
            yield return null;
            // Seven full laps of eight slots plus index: index 3 gives totalStep 59, and the final
            // position is 59 % 8 = 3.
            int totalStep = index + 56;
            int currentIndex = 0;
            float time = 0.4f;

            while (currentIndex <= totalStep)
            {
                SetHighlightPos(currentIndex % 8);
                // Over the first eight steps the delay drops from 0.4 s by 0.05 per step to about
                // zero. Over the last eight it grows back by the same amount, so the highlight
                // speeds up and then slows down.
                if (currentIndex < 8)
                {
                    time -= 0.05f;
                }
                if (currentIndex > totalStep - 8)
                {
                    time += 0.05f;
                }

                currentIndex++;
                yield return new WaitForSeconds (time);
            }

            yield return new WaitForSeconds (1f);
            SetBtnEnable (true);

            // Slot 7 opens the play panel with no data instead of the reward panel.
            if (index == 7)
            {
                TMonoSingleton<UIMgr>.S.OpenTopPanel (WheelActUIID.PlayPanel , null);
                yield break;
            }

            TMonoSingleton<UIMgr>.S.OpenTopPanel (WheelActUIID.RewardPanel , null , confLst[index]);
        }

        private void SetHighlightPos (int index)
        {
            for (int i = 0; i < m_Prefebs.Count; i++)
            {
                m_Prefebs[i].SetHighLight(i == index);
            }
        }

        private void SetBtnEnable(bool enable)
        {
            m_BtnRoll.interactable = enable;
        }
    }
}
