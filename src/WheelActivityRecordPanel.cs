/*
 * Lists past redeems from lstRedeemData in fixed rows, one record per row, and shows a placeholder
 * when there are none. Closing by button or back key plays the hide animation, and
 * OnPanelHideComplete then closes the panel.
 */
using System.Collections.Generic;
using DG.Tweening;
using SydaTia;
using SydaTia.Game;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelActivityRecordItem : MonoBehaviour
    {
        [SerializeField] private Text m_TxtName;
        [SerializeField] private Text m_TxtTime;
        
        public void SetData(WheelActivityRedeemData data)
        {
            // A null record hides both texts and leaves the row blank.
            m_TxtName.gameObject.SetActive(data != null);
            m_TxtTime.gameObject.SetActive(data != null);
            if (null != data)
            {
                // data.id is a reward table id as stored by AddRedeemItemData; time is a timestamp
                // string turned back into a short date.
                m_TxtName.text = TDWheelActivityRewardTable.GetData(data.id).name;
                m_TxtTime.text = data.time.GetTimeFromTimestamp().ToShortDateString();
            }
        }
    }
    
    public class WheelActivityRecordPanel : AbstractAnimPanel
    {
        [SerializeField] private Button m_BtnClose;
        [SerializeField] private GameObject m_ObjNoReward;
        [SerializeField] private WheelActivityRecordItem[] m_Items;
        protected override void OnUIInit()
        {
            base.OnUIInit();
            // Replaces the serialized array with every record row under this panel.
            m_Items = GetComponentsInChildren<WheelActivityRecordItem>();
            
            m_BtnClose.onClick.AddListener((() =>
            {
                HideSelfWithAnim();
            }));
        }
        
        protected override void OnOpen()
        {
            base.OnOpen();
            List<WheelActivityRedeemData> data = ActivityDataMgr.GetWheelActivityData().lstRedeemData;
            // Records beyond the number of slots are not shown; rows with no matching record hide
            // their texts.
            for (int i = 0; i < m_Items.Length; i++)
            {
                m_Items[i].SetData(i < data.Count ? data[i] : null);
            }
            // Shown only when there are no records at all.
            m_ObjNoReward.SetActive(data.Count <= 0);
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
			CloseSelfPanel();
        }

        protected override void OnClose()
        {
            base.OnClose();
        }
        
        public override BackKeyCodeResult OnBackKeyDown()
        {
            HideSelfWithAnim();
            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }	
    }
}
