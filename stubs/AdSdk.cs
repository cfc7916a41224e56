// Stand-in for the ad and analytics SDKs (AnyThink, TaurusX and the game's ad wrapper; ad services
// are not rebuilt here): an ad is always loaded and always watched to the end, and each ad or
// analytics call is printed.
using System;
using System.Collections;
using Qarth;
using TaurusXAdSdk.Api;
using UnityEngine;

namespace AnyThinkAds.Api { }

namespace TaurusXAdSdk.Api
{
    public enum AdPosition { Top, Bottom }
}

namespace SydaTia.Game
{
    public static class GameExtensions
    {
        public static bool IsMixViewAdReady(string placement)
        {
            return true;
        }

        public static void PlayAd(string placement, Action<bool> callback, string tag)
        {
            Console.WriteLine("[Ad] " + placement + " watched to the end");
            callback(true);
        }
    }

    /// <summary>
    /// A banner ad placed over a panel.
    /// </summary>
    public class AdMixViewView : MonoBehaviour
    {
        private string m_Placement;

        /// <summary>
        /// Where the ad shows; null while it is hidden.
        /// </summary>
        public AdPosition? position { get; private set; }

        public void BindAdInterface(string placement)
        {
            m_Placement = placement;
        }

        public void ShowAd(int x, int y, AdPosition adPosition)
        {
            position = adPosition;
            Console.WriteLine(string.Format("[Ad] {0} shown at {1} ({2}, {3})", m_Placement, adPosition, x, y));
        }

        public void HideAd()
        {
            position = null;
            Console.WriteLine("[Ad] " + m_Placement + " hidden");
        }
    }

    /// <summary>
    /// The fullscreen ad; it closes itself when the ad is over.
    /// </summary>
    public class FullMixviewPanel : AbstractPanel
    {
        protected override void OnOpen()
        {
            Console.WriteLine("[Ad] FullscreenMixView shown");
            StartCoroutine(CloseAfterAd());
        }

        private IEnumerator CloseAfterAd()
        {
            yield return new WaitForSeconds(3f);
            CloseSelfPanel();
        }
    }

    public class DataAnalysisMgr : TMonoSingleton<DataAnalysisMgr>
    {
        public void CustomEvent(string eventId, string label = null)
        {
            Console.WriteLine("[Analytics] " + eventId + (label == null ? "" : " " + label));
        }
    }
}
