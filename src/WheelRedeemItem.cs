/*
 * One row of the redeem list for a wheel prize. SetData reads the reward table row at the given
 * index and the player's fragment data for its pieceID. It enables the button only when enough
 * fragments are owned, and for prizes with a serverID it asks CreditServerMgr for the remaining
 * stock. A click repeats the fragment check and asks for status again. With stock left, it either
 * completes the coin prize locally or opens the address panel with the prize config.
 */
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelRedeemItem : UListItemView
    {
        [SerializeField]
        private Text m_TxtName = null;         //商品名
        [SerializeField]
        private Text m_TxtValue = null;        //价值
        [SerializeField]
        private Text m_TxtDesc = null;         //描述
        [SerializeField]
        private Image m_ImgIcon = null;        //图标
        [SerializeField]
        private Text m_TxtPiece = null;        //碎片数量
        [SerializeField]
        private Button m_Btn = null;           //按钮
        [SerializeField]
        private Text m_TxtNum = null;          //剩余数量

        private TDWheelActivityReward m_Conf;
        private WheelActivityItemData m_Data;

        private void Awake ()
        {
            m_Btn.onClick.AddListener(OnClickBtn);
        }

        public void SetData (int index)
        {
            // index is a position in TDWheelActivityRewardTable.dataList, not a prize id.
            m_Conf = TDWheelActivityRewardTable.dataList[index];
            m_Data = ActivityDataMgr.GetWheelActivityData().GetDataByID(m_Conf.pieceID);

            if (m_Data != null)
            {
                m_TxtPiece.text = m_Data.piece.ToString();
            }
            else
            {
                m_TxtPiece.text = "0";
            }

            m_ImgIcon.sprite = TMonoSingleton<GameplayMgr>.S.ResLoader.FindSprite("WheelActivitySpritesData" , m_Conf.img);
            m_TxtName.text = m_Conf.name;
            m_TxtValue.text = string.Format("{0}", m_Conf.value);
            m_TxtDesc.text = string.Format("需要支付 {0}金币 兑换", m_Conf.coinNum);

            if (m_Data != null)
            {
                // For example, pieceNum 5 needs at least five owned fragments; with four, the row
                // shows the unavailable sprite and the button is disabled.
                if (m_Data.piece >= m_Conf.pieceNum)
                {
                    m_Btn.GetComponent<Image>().sprite = TMonoSingleton<GameplayMgr>.S.ResLoader.FindSprite("RedeemSpritesData" , "gn_duihuan_liji");
                    m_Btn.enabled = true;
                }
                else
                {
                    m_Btn.GetComponent<Image>().sprite = TMonoSingleton<GameplayMgr>.S.ResLoader.FindSprite("RedeemSpritesData" , "gn_duihuan_wufa");
                    // A disabled Button component does not react to clicks, and OnClickBtn repeats
                    // the same check anyway.
                    m_Btn.enabled = false;
                }
            }
            else
            {
                m_Btn.GetComponent<Image>().sprite = TMonoSingleton<GameplayMgr>.S.ResLoader.FindSprite("RedeemSpritesData" , "gn_duihuan_wufa");
                m_Btn.enabled = false;
            }

            // Prizes without a serverID show zero stock and send no request.
            if (string.IsNullOrEmpty(m_Conf.serverID))
            {
                if (m_TxtNum != null)
                {
                    m_TxtNum.text = string.Format("剩余{0}份", 0);
                }
                return;
            }

            // The stock text updates when the reply arrives, unless the row has been reused for
            // another prize by then.
            TDWheelActivityReward conf = m_Conf;
            TSingleton<CreditServerMgr>.S.HandleActivityStatus(m_Conf.serverID, (dataReceive) =>
            {
                if (m_TxtNum != null && dataReceive != null && dataReceive.data != null && conf == m_Conf)
                    m_TxtNum.text = string.Format("剩余{0}份", dataReceive.data.rest_claim_number);
            });
        }

        private void OnClickBtn ()
        {
            // With no serverID the button does nothing, so only server-backed prizes can be
            // redeemed from here.
            if (string.IsNullOrEmpty(m_Conf.serverID))
            {
                return;
            }

            if (m_Data == null || m_Data.piece < m_Conf.pieceNum)
            {
                return;
            }

            TSingleton<CreditServerMgr>.S.HandleActivityStatus(m_Conf.serverID, (dataReceive) =>
            {
                // This event is logged for every reply, before the stock is known; the _get event
                // follows only when stock remains.
                TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("activity_redeem_reward", m_Conf.dotName);

                if (dataReceive != null && dataReceive.data != null && dataReceive.data.rest_claim_number > 0)
                {
                    TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("activity_redeem_reward_get", m_Conf.dotName);

                    // Prizes built from fragment 7 are settled locally. Fragments reset to zero,
                    // ids 7 and 8 each submit their own coin mission, and the redemption is
                    // recorded with the current timestamp.
                    if (m_Conf.pieceID == 7)
                    {
                        // SetPiece(0) clears the whole count rather than subtracting pieceNum.
                        ActivityDataMgr.GetWheelActivityData().GetDataByID(m_Conf.pieceID).SetPiece(0);
                        if (m_Conf.id == 7)
                        {
                            TSingleton<CreditServerMgr>.S.MissionSubmit("activity_coin_1");
                        }
                        else if (m_Conf.id == 8)
                        {
                            TSingleton<CreditServerMgr>.S.MissionSubmit("activity_coin_2");
                        }

                        ActivityDataMgr.GetWheelActivityData().AddRedeemItemData(m_Conf.id, Qarth.CustomExtensions.GetTimeStamp());
                        TSingleton<FloatMessage>.S.ShowMsg("兑换成功");
                    }
                    else
                    {
                        // Other prizes leave fragment counts unchanged here and pass the prize
                        // config to the address panel.
                        TMonoSingleton<UIMgr>.S.OpenTopPanel(WheelActUIID.AddressPanel, null, m_Conf);
                    }
                    return;
                }

                // Reached when the server reports no stock left, or no status at all.
                TSingleton<FloatMessage>.S.ShowMsg("已被抢兑一空，下次早点兑换");
            });
        }
    }
}
