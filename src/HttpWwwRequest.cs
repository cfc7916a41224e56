/*
 * Downloads an image over HTTP and hands it to the callback as a Texture2D, or null on failure.
 * Reading .Result blocks, so the callback runs before GetTexture returns. The one shared
 * HttpClient gives up after ten seconds.
 */
using System;
using System.Net.Http;
using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    public class HttpWwwRequest : TSingleton<HttpWwwRequest>
    {
        private static readonly HttpClient m_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// Downloads an image; the callback gets null on any failure.
        /// </summary>
        public void GetTexture(string url, Action<Texture2D> callback)
        {
            Texture2D tex = new Texture2D(2, 2);
            try
            {
                // LoadImage resizes the placeholder 2x2 texture to the image. It returns false for
                // bytes it cannot decode, which also yields null.
                if (!tex.LoadImage(m_Client.GetByteArrayAsync(url).Result))
                {
                    tex = null;
                }
            }
            catch (Exception e)
            {
                Log.w("GetTexture " + url + " failed: " + e.Message);
                tex = null;
            }
            callback(tex);
        }
    }
}
