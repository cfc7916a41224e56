/*
 * Shows the credit user's avatar and nickname on this object's Image and optional Text, once in
 * Awake and again each time the user-info-fetched event fires.
 */
using Qarth;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace SydaTia.Game
{
    public class CacheImageCtrl : MonoBehaviour
    {
        private Image m_ImgHead;
        [SerializeField]
        private Text m_VxName = null;

        void Awake()
        {
            if (m_ImgHead == null)
            {
                // m_ImgHead is private and not serialized, so it always comes from this
                // GameObject.
                m_ImgHead = GetComponent<Image>();
            }

            TSingleton<EventSystem>.S.Register(CreditEventID.OnCreditUserInfoFetched, UpdateHeadImage);

            UpdateHeadImage(0 , "");
        }

      
        private void UpdateHeadImage(int key , params object[] parm)
        {
            // An empty avatar URL leaves the current sprite unchanged.
            TSingleton<CacheImageMgr>.S.SetWechatHeadIcon(m_ImgHead, DataClassHandler<CreditLocalData>.data.m_Avatar);

            if (m_VxName != null)
            {
                m_VxName.text = DataClassHandler<CreditLocalData>.data.nickname;
            }
        }
    }
}
