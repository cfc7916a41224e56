/*
 * Collects a name, phone and address to redeem the wheel prize passed in when the panel opens. OK
 * checks the inputs and the local coin balance, asks the server whether claims remain, and submits
 * the coin cost. On success, GetReward checks again, clears the prize's fragments, records the
 * redeem with a timestamp, closes the panel, reports the claim and finally stores the three inputs
 * under the prize's server key. Each server step runs in the callback of the one before it.
 */
using DG.Tweening;
using SydaTia;
using SydaTia.Game;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelActivityAddressPanel : AbstractAnimPanel
    {
        [SerializeField] private InputField m_InputName;
        [SerializeField] private InputField m_InputPhone;
        [SerializeField] private InputField m_InputAddress;
        [SerializeField] private Button m_BtnOK;

        /// <summary>
        /// Prize being redeemed, set by OnPanelOpen from args[0]; OK does nothing while it is null.
        /// </summary>
        private TDWheelActivityReward m_Conf;
        
        protected override void OnUIInit()
        {
            m_BtnOK.onClick.AddListener(OnClickOK);
            
            // Requests stored user data with a null callback; the handler registered below is
            // removed in OnDestroy.
            TSingleton<CreditServerMgr>.S.RetrieveUserData(null);
            
            TSingleton<EventSystem>.S.Register(CreditEventID.OnCreditStoreDataChange,UpdateInfo);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            // Re-enabled on each open because a previous redeem attempt turns OK off.
            m_BtnOK.interactable = true;
            // With no arguments, m_Conf keeps what an earlier open set, or stays null if none did.
            if (null == args || args.Length < 1)
            {
                return;
            }
            m_Conf = (TDWheelActivityReward)args[0];
            
            UpdateInfo(0, "");
            
            TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("open_redeem_adress_panel", m_Conf.dotName);
        }

        private void UpdateInfo(int key, params object[] parm)
        {
        }

        private void OnClickOK()
        {
            if (null == m_Conf)
            {
                return;
            }
            
            TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("activity_click_sure_redeem", m_Conf.dotName);
            
            string name = m_InputName.text;
            string phone = m_InputPhone.text;
            string address = m_InputAddress.text;
            // All three fields must be non-empty; IsNullOrEmpty lets a field of only spaces
            // through.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(phone) || string.IsNullOrEmpty(address))
            {
                TSingleton<FloatMessage>.S.ShowMsg("请检查输入");
                return;
            }
            
            // Local balance check before any server call; for example, 500 coins against a coinNum
            // of 800 shows a message and stops here.
            if (DataClassHandler<CreditLocalData>.data.PtCount() < m_Conf.coinNum)
            {
                TSingleton<FloatMessage>.S.ShowMsg("金币不足");
                return;
            }

            // The coins are spent only while the server still has the prize to claim, and OK stays
            // off until the panel opens again, so they are spent once. The prize is only claimed
            // after the server accepts the coin cost; on failure nothing is shown.
            m_BtnOK.interactable = false;
            TSingleton<CreditServerMgr>.S.HandleActivityStatus(m_Conf.serverID, status =>
            {
                // A null reply, null data or no remaining claims are all treated as sold out.
                if (null == status || null == status.data || status.data.rest_claim_number <= 0)
                {
                    TSingleton<FloatMessage>.S.ShowMsg("已被抢兑一空，下次早点兑换");
                    return;
                }
                TSingleton<CreditServerMgr>.S.MissionSubmitCost(m_Conf.coinNum, success =>
                {
                    if (success) //提交
                    {
                        GetReward();
                    }
                });
            });
        }

        private void GetReward()
        {
            TSingleton<CreditServerMgr>.S.HandleActivityStatus(m_Conf.serverID,
                dataReceive =>
                {
                    if (null != dataReceive && null != dataReceive.data && dataReceive.data.rest_claim_number > 0)
                    {
                        WheelActivityItemData itemData = ActivityDataMgr.GetWheelActivityData()
                            .GetDataByID(m_Conf.pieceID);
                        // Null when no fragment of this prize was ever added, in which case there
                        // is nothing to clear.
                        itemData?.SetPiece(0);

                        if (!string.IsNullOrEmpty(m_Conf.serverID))
                        {
                            // Stores the reward's own id rather than its pieceID, since the record
                            // panel looks the prize name up by this id.
                            ActivityDataMgr.GetWheelActivityData().AddRedeemItemData(m_Conf.id,CustomExtensions.GetTimeStamp());
                            TSingleton<FloatMessage>.S.ShowMsg("提交成功");
                            
                            CloseSelfPanel();
                            
                            TSingleton<CreditServerMgr>.S.ReportClaimPrize(m_Conf.serverID, claimReceive =>
                            {
                                if (null != claimReceive && 0 == claimReceive.code)
                                {
                                    //上报数据
                                    string info = string.Format("{0},{1},{2}", m_InputName.text, m_InputPhone.text,
                                        m_InputAddress.text);
                                    TSingleton<CreditServerMgr>.S.StoreUserData(m_Conf.serverKey, info,
                                        (result) => { Log.w("data  数据上报是否成功= " + result.code+ "  " +result.overwritten.ToString()); });
                                }
                            });
                        }
                        else
                        {
                            TSingleton<FloatMessage>.S.ShowMsg("已被抢兑一空，下次早点兑换");
                        }
                    }
                    else
                    {
                        TSingleton<FloatMessage>.S.ShowMsg("已被抢兑一空，下次早点兑换");
                    }
                });
        }

        public override BackKeyCodeResult OnBackKeyDown()
        {
            CloseSelfPanel();
            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }

        private void OnDestroy()
        {
            // Pairs with the registration in OnUIInit.
            TSingleton<EventSystem>.S.UnRegister(CreditEventID.OnCreditStoreDataChange, UpdateInfo);
        }
    }
}
