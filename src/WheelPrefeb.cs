/*
 * One slot of the wheel. SetReward fills its icon and title from a config string, GetReward
 * exposes its reward id for WheelRoot's slot search, and SetHighLight toggles its highlight
 * overlay.
 */
using System.Collections.Generic;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelPrefeb : MonoBehaviour
    {
        [SerializeField]
        private Text m_TxtName = null;
        [SerializeField]
        private Image m_ImgIcon = null;
        [SerializeField]
        private GameObject m_ObjHighlight = null;

        private int m_Reward = 0;

        public void SetReward (ResLoader loader ,string rewardInfo)
        {
            // rewardInfo needs four comma-separated fields, ordered position, icon, title and
            // reward id; the last one becomes m_Reward.
            List<string> reward = Helper.String2ListString(rewardInfo , ",");
            int index = int.Parse(reward[0]);
            string icon = reward[1];
            string title = reward[2];
            m_Reward = int.Parse(reward[3]);

            m_ImgIcon.sprite = loader.FindSprite("WheelActivitySpritesData", icon);
            m_ImgIcon.SetNativeSize();

            m_ObjHighlight.gameObject.SetActive(false);

            if (m_TxtName == null)
            {
                // When no Text is assigned, falls back to the first Text on this object or its
                // children.
                m_TxtName = this.GetComponentInChildren<Text>();
            }
            m_TxtName.text = title;
        }

        public int GetReward ()
        {
            return m_Reward;
        }

        public void SetHighLight (bool highlight)
        {
            m_ObjHighlight.gameObject.SetActive(highlight);
        }
    }
}
