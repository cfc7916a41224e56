/*
 * Entry popup for the wheel activity: the enter and center buttons both open the activity panel,
 * log an analytics event and close this popup, while the close button and the back key only close
 * it.
 */
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelActivityEnterPanel : AbstractPanel
    {
        [SerializeField] private Button m_BtnClose;
        [SerializeField] private Button m_BtnEnter;
        [SerializeField] private Button m_BtnCenter;
        
        protected override void OnUIInit()
        {
            m_BtnClose.onClick.AddListener(CloseSelfPanel);
            m_BtnEnter.onClick.AddListener(OnClickStart);
            m_BtnCenter.onClick.AddListener(OnClickStart);
        }

        protected override void OnOpen()
        {
        }

        private void OnClickStart()
        {
            TMonoSingleton<UIMgr>.S.OpenPanel(WheelActUIID.ActivityPanel);
            
            TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("activity_enter", "ActivityEnterPanel");
            CloseSelfPanel();
        }

        public override BackKeyCodeResult OnBackKeyDown()
        {
            CloseSelfPanel();
            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }
    }
}
