/*
 * Mini-game of bags in which each tap spends one of four chances. On open, a random type picks
 * matching title and bag art, the count resets and the remaining chances are drawn. Each item
 * calls CheckCount before a tap and AddCount after it.
 */
using DG.Tweening;
using SydaTia;
using SydaTia.Game;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelActivityPlayPanel : AbstractAnimPanel
    {
        /// <summary>
        /// Chances per opening; separate from the daily cap of 12 in WheelActivityData.
        /// </summary>
        private int MAXCOUNT = 4;
        [SerializeField] private Button m_BtnClose;
        [SerializeField] private Image m_ImgTitle;
        [SerializeField] private Transform m_ItemRoot;
        [SerializeField] private Text m_TxtCount;

        private WheelActivityPlayItem[] m_Items;

        private int m_Type;

        private ResLoader m_Loader;

        private int m_Count;
        protected override void OnUIInit()
        {
            m_BtnClose.onClick.AddListener(OnClickClose);
            m_Loader = ResLoader.Allocate(GetType().Name);
            m_Items = m_ItemRoot.GetComponentsInChildren<WheelActivityPlayItem>();
            for (int i = 0; i < m_Items.Length; i++)
            {
                m_Items[i].Init(m_Loader,this);
            }
        }

        protected override void OnPanelOpen(params object[] args)
        {
            m_Type = RandomHelper.Range(0, 2);
            for (int i = 0; i < m_Items.Length; i++)
            {
                m_Items[i].OnOpen(m_Type);
            }
            // Reset on every open, so the chances are counted per opening, not per day.
            m_Count = 0;
            UpdateUI();
            UpdateCount();
        }
        
        private void UpdateUI()
        {
            m_ImgTitle.sprite = m_Loader.FindSprite("PlaySpritesData",m_Type == 0 ? "gn_top_1" : "gn_top_2");
        }

        void UpdateCount()
        {
            m_TxtCount.text = string.Format("开红包机会{0}次", MAXCOUNT - m_Count);
        }
        
        public void AddCount()
        {
            m_Count++;
            UpdateCount();

            // Closes on an exact match: with four chances, the fourth tap shows 0 left and closes
            // the panel.
            if (m_Count == MAXCOUNT)
            {
                CloseSelfPanel();
            }
        }

        /// <summary>
        /// True once no chances remain; WheelActivityPlayItem then refuses the tap.
        /// </summary>
        public bool CheckCount()
        {
            return m_Count >= MAXCOUNT;
        }
        
        private void OnClickClose()
        {
            CloseSelfPanel();
        }

        public override BackKeyCodeResult OnBackKeyDown()
        {
            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }
    }
}
