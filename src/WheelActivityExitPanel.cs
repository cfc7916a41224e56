/*
 * Asks the player to confirm leaving the wheel activity, showing how many uses remain today. Close
 * shuts the activity panel and this popup, then opens a fullscreen mix-view panel if that ad is
 * ready. Continue only closes this popup and returns to the activity.
 */
using DG.Tweening;
using SydaTia;
using SydaTia.Game;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelActivityExitPanel : AbstractAnimPanel
    {
        [SerializeField] private Text m_TxtTitle;
        [SerializeField] private Button m_BtnClose;
        [SerializeField] private Button m_BtnContinue;
        
        protected override void OnUIInit()
        {
            m_BtnClose.onClick.AddListener(OnClickClose);
            m_BtnContinue.onClick.AddListener(OnClickContinue);
        }

        protected override void OnOpen()
        {
            m_TxtTitle.text = string.Format("今天还有<size=45><color=#EC604E>{0}</color></size>次机会集齐碎片哦",DataClassHandler<ActivityData>.data.wheelActivityData.GetRemainCount());
        }

        private void OnClickClose()
        {
            TMonoSingleton<UIMgr>.S.ClosePanelAsUIID(WheelActUIID.ActivityPanel);
            
            CloseSelfPanel();
            if (GameExtensions.IsMixViewAdReady("FullscreenMixView"))
            {
                TMonoSingleton<UIMgr>.S.OpenTopPanel(UIID.FullMixviewPanel, null);
            }
        }

        private void OnClickContinue()
        {
            CloseSelfPanel();
        }

        public override BackKeyCodeResult OnBackKeyDown()
        {
            // The back key is swallowed without closing, so the player has to pick one of the two
            // buttons.
            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }
    }
}
