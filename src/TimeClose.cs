using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    /// <summary>
    /// A close button that shows only a few seconds after its panel opens.
    /// </summary>
    public class TimeClose : MonoBehaviour
    {
        [SerializeField] private Button m_Btn;

        private float m_ShowTime;

        public Button Btn
        {
            get { return m_Btn; }
        }

        public void OnOpen()
        {
            m_Btn.gameObject.SetActive(false);
            m_ShowTime = Time.time + 3f;
        }

        void Update()
        {
            if (!m_Btn.gameObject.activeSelf && Time.time >= m_ShowTime)
            {
                m_Btn.gameObject.SetActive(true);
            }
        }
    }
}
