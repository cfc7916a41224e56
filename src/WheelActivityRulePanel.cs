/*
 * Rules panel that closes in two stages: the close button and the back key start the hide
 * animation, and the panel is closed once OnPanelHideComplete reports that the animation has
 * finished.
 */
using DG.Tweening;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelActivityRulePanel : AbstractAnimPanel
    {
        [SerializeField]
        private Button m_BtnClose = null;

        protected override void OnUIInit ()
        {
            base.OnUIInit ();

            m_BtnClose.onClick.AddListener (() => {
                    HideSelfWithAnim ();
                });
        }

        protected override void OnOpen ()
        {
            base.OnOpen ();
        }

        protected override void OnPanelHideComplete ()
        {
            base.OnPanelHideComplete ();

            // Closing here, rather than in the click handler, lets the hide animation play out
            // first.
            CloseSelfPanel ();
        }

        protected override void OnClose ()
        {
            base.OnClose ();
        }

        public override BackKeyCodeResult OnBackKeyDown ()
        {
            HideSelfWithAnim ();

            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }
    }
}
