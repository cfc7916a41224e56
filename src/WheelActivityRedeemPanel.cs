/*
 * Shows one list cell per reward table row, and each cell is drawn by WheelRedeemItem from its
 * index. While the panel is open, the list is reset whenever OnAddWheelActivityItem is sent.
 * Closing plays the hide animation before the panel closes.
 */
using DG.Tweening;
using SydaTia;
using SydaTia.Game;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelActivityRedeemPanel : AbstractAnimPanel
    {
        [SerializeField] private IUListView m_ListView;
        [SerializeField] private Button m_BtnClose;

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_BtnClose.onClick.AddListener(()=> { CloseSelf(); });
            m_ListView.SetCellRenderer(OnCellRenderer);
        }

        
        protected override void OnOpen()
        {
            base.OnOpen();

            // Registered on each open and paired with UnRegisterAllEvent in OnClose.
            TSingleton<EventSystem>.S.Register(ActivityEventID.OnAddWheelActivityItem, RefreshData);
            RefreshData(0, "");
        }

        
        protected override void OnClose()
        {
            base.OnClose();
            UnRegisterAllEvent();
        }

        void RefreshData(int key,params object[] args)
        {
            // The count comes from the table, not from owned fragments, so every prize gets a
            // cell.
            m_ListView.SetDataCount(TDWheelActivityRewardTable.count);
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
            CloseSelfPanel();
        }
        
        void OnCellRenderer(Transform root, int index)
        {
            root.GetComponent<WheelRedeemItem>().SetData(index);
        }

        void CloseSelf()
        {
            HideSelfWithAnim();
        }
        
        public override BackKeyCodeResult OnBackKeyDown()
        {
            CloseSelf();
            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }
    }
}
