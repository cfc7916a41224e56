/*
 * One red-packet bag in the play panel. Its type picks one of two bag sprites. A tap spends one of
 * the panel's chances and hides the bag, then opens the reward panel if the play mix-view ad is
 * ready or shows a float message if it is not.
 */
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelActivityPlayItem : MonoBehaviour
    {
        [SerializeField] private Button m_BtnBg;
        [SerializeField] private Image m_ImgTarget;

        private int m_Type;

        private ResLoader m_Loader;

        private WheelActivityPlayPanel m_Panel;

        public void Init(ResLoader loader, WheelActivityPlayPanel panel)
        {
            m_Loader = loader;
            m_Panel = panel;

            m_BtnBg.onClick.AddListener(OnClickBg);
        }

        public void OnOpen(int type)
        {
            gameObject.SetActive(true);
            
            m_Type = type;

            m_ImgTarget.sprite = m_Loader.FindSprite("PlaySpritesData",m_Type == 0 ? "gn_bag_1" : "gn_bag_2");
        }

        void OnClickBg()
        {
            if (m_Panel.CheckCount())
            {
                TSingleton<FloatMessage>.S.ShowMsg("今日次数已用完，请明天再来！");
                return;
            }
            // Counted before the bag hides; on the last chance, AddCount also closes the panel.
            m_Panel.AddCount();
            
            gameObject.SetActive(false);
            
            if (GameExtensions.IsMixViewAdReady("ActPlayMixView"))
            {
                TMonoSingleton<UIMgr>.S.OpenTopPanel(WheelActUIID.PlayRewardPanel, null);
            }
            else
            {
                TSingleton<FloatMessage>.S.ShowMsg("没有抽到奖品");
            }
        }
    }
}
