/*
 * Reward popup after a bag tap, with a pulsing prize image, a five-second countdown and an ad view
 * bound to the play mix-view slot. Each open shows one randomly chosen close button, starts the
 * countdown and places the ad. Any close button hides the ad before closing the panel.
 */
using System.Collections;
using DG.Tweening;
using SydaTia;
using SydaTia.Game;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelActivityPlayRewardPanel : AbstractAnimPanel
    {
        [SerializeField] private Text m_TxtTitle;
        [SerializeField] private Image m_ImgGet;
        [SerializeField] private TimeClose[] m_BtCloses;
        [SerializeField] private AdMixViewView m_ADView;
        
        private int sec = 5;
        protected override void OnUIInit()
        {
            for (int i = 0; i < m_BtCloses.Length; i++)
            {
                m_BtCloses[i].Btn.onClick.AddListener(OnClickClose);
            }
            
            // Built once and looped forever: scales to 1.3 over 0.2 seconds, then back to 1 over
            // 0.2 seconds.
            DOTween.Sequence().Append(m_ImgGet.transform.DOScale(Vector3.one * 1.3f, 0.2f))
                .Append(m_ImgGet.transform.DOScale(Vector3.one, 0.2f)).SetLoops(-1);

            m_ADView.BindAdInterface("ActPlayMixView");
        }

        protected override void OnOpen()
        {
            // Reset because StartAnim decrements sec: it shows 5, 4, 3, 2 and 1 a second apart,
            // then the final text.
            sec = 5;
            int num = RandomHelper.Range(0, m_BtCloses.Length);

            for (int i = 0; i < m_BtCloses.Length; i++)
            {
                // Only the randomly picked button is active, but OnOpen is called on every one of
                // them.
                m_BtCloses[i].gameObject.SetActive(i == num);
                m_BtCloses[i].OnOpen();
            }

            StartCoroutine(StartAnim());

            // Uses the absolute whole-number y of the view's anchored position; -120.7 truncates
            // to -120 and gives 120.
            var y = Mathf.Abs((int)m_ADView.GetComponent<RectTransform>().anchoredPosition.y);
            m_ADView.ShowAd(0, y, TaurusXAdSdk.Api.AdPosition.Top);
        }
        
        void OnClickClose()
        {
            m_ADView.HideAd();
            CloseSelfPanel();
        }

        private IEnumerator StartAnim()
        {
            for (int i = 0; i < 5; i++)
            {
                m_TxtTitle.text = string.Format("限时 <color=#FFF453><size=70>{0}</size></color> 秒领取",sec);
                sec--;
                yield return new WaitForSeconds(1f);
            }
            m_TxtTitle.text = "立即领取";

        }

        public override BackKeyCodeResult OnBackKeyDown()
        {
            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }
    }
}
