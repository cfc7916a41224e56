/*
 * Builds the main wheel activity screen from a wheel and a row of prize cards. At init, each card
 * is bound to one reward table row and shows that prize's fixed details and a fragment progress
 * bar. A card redraws its bar whenever OnAddWheelActivityItem is sent. The wheel is set up once
 * and told about every open, and the back key opens the exit confirmation instead of closing.
 */
using DG.Tweening;
using SydaTia;
using SydaTia.Game;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class PiecePrefab : MonoBehaviour
    {
        [SerializeField] private Image m_ImgIcon;
        [SerializeField] private Text m_TxtName;
        [SerializeField] private Text m_TxtValue;
        [SerializeField] private Text m_TxtNum;
        [SerializeField] private Slider m_SliderPiece;
        [SerializeField] private Text m_TxtPiece;
        
        private TDWheelActivityReward m_Conf;
        private WheelActivityItemData m_Data;

        public void SetData(ResLoader loader,TDWheelActivityReward conf)
        {
            // Registers on each SetData call, so calling SetData again adds another handler; the
            // handler is dropped when the card is destroyed.
            TSingleton<EventSystem>.S.Register(ActivityEventID.OnAddWheelActivityItem, HandleEvent);
            m_Conf = conf;
            // Null until the first fragment of this prize is added; UpdatePiece retries the
            // lookup.
            m_Data = ActivityDataMgr.GetWheelActivityData().GetDataByID(conf.pieceID);
            
            m_TxtName.text = m_Conf.name;
            m_TxtValue.text = m_Conf.value;
            m_TxtNum.text = m_Conf.num + "份";
            m_ImgIcon.sprite = loader.FindSprite("WheelActivitySpritesData",m_Conf.img);
            m_ImgIcon.SetNativeSize();
            
            UpdatePiece();
        }

        private void UpdatePiece()
        {
            int num = 0;
            if (null == m_Data)
            {
                // Retried because AddItem can create the item after this card was set up.
                m_Data = ActivityDataMgr.GetWheelActivityData().GetDataByID(m_Conf.pieceID);
            }

            if (null != m_Data)
            {
                num = m_Data.piece;
            }
            
            m_TxtPiece.text = string.Format("{0}/{1}",num, m_Conf.pieceNum);
            // The float cast avoids integer division: 3 pieces of a pieceNum of 10 show "3/10" and
            // fill 0.3, where integer division would give 0.
            m_SliderPiece.value = num / (float)m_Conf.pieceNum;
        }

        void HandleEvent(int key, params object[] args)
        {
            if (key == (int)ActivityEventID.OnAddWheelActivityItem)
            {
                UpdatePiece();
            }
        }

        void OnDestroy()
        {
            TSingleton<EventSystem>.S.UnRegister(ActivityEventID.OnAddWheelActivityItem, HandleEvent);
        }
    }
    
    public class PieceRoot : MonoBehaviour
    {
        [SerializeField] private Transform m_PieceRoot;
        [SerializeField] private PiecePrefab[] m_PrecePrefabs;

        private ResLoader m_Loader;
        public void Init()
        {
            m_Loader = ResLoader.Allocate(GetType().Name);
            // Overwrites the serialized array with the cards found under m_PieceRoot, in child
            // order.
            m_PrecePrefabs = m_PieceRoot.GetComponentsInChildren<PiecePrefab>();
            for (int i = 0; i < m_PrecePrefabs.Length; i++)
            {
                // Table rows start at 1: the first card gets row 1, the second row 2, and so on.
                m_PrecePrefabs[i].SetData(m_Loader,TDWheelActivityRewardTable.GetData(i + 1));
            }
        }
    }
    
    public class WheelActivityPanel : AbstractPanel
    {
        [SerializeField] private WheelRoot m_WheelRoot;
        [SerializeField] private PieceRoot m_PieceRoot;
        
        protected override void OnUIInit()
        {
            // Both roots are set up once here; only the wheel is told about each open, and the
            // cards stay current through the event.
            m_WheelRoot.Init();
            m_PieceRoot.Init();
        }

        protected override void OnOpen()
        {
            m_WheelRoot.OnOpen();
        }

        public override BackKeyCodeResult OnBackKeyDown()
        {
            TMonoSingleton<UIMgr>.S.OpenTopPanel(WheelActUIID.ExitPanel, null);
            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }
    }
}
