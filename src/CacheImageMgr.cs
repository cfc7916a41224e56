/*
 * Loads images by URL and caches them as PNG files under Application.persistentDataPath, each
 * named after an identifier plus ".png". LoadTexture reads the local file when that name exists
 * and otherwise downloads through HttpWwwRequest, saving the result before handing it on. The
 * SetIcon overloads use the URL's hash code as the identifier and pass a callback that puts the
 * texture on an Image as a sprite or on a RawImage directly. The Wechat, Facebook and Gamelibs
 * helpers build on them.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Qarth;

namespace SydaTia.Game
{
    public class CacheImageMgr : TSingleton<CacheImageMgr> {

        private string nameFormat = "{0}.png";

        private string path = Application.persistentDataPath;
        public string LocalPath { get { return path; } }

        public void DownLoad(string url, string identifyId, Action<Texture2D> action = null)
        {
            LoadTexture(url, identifyId, action);
        }

        void LoadTexture(string url, string identifyId, Action<Texture2D> action = null)
        {
            // Returns before touching the cache, so action is never invoked for an empty URL.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            if (!IsExistTexture(string.Format(nameFormat, identifyId)))
            {
                LoadNetWorkTexture(url, identifyId, action);
            }
            else
            {
                LoadLocalTexture(url, identifyId, action);
            }
        }

        void LoadLocalTexture(string url, string identifyId, Action<Texture2D> action = null)
        {
            FileStream fileStream = new FileStream(Path.Combine(path,string.Format(nameFormat,identifyId)), FileMode.Open, FileAccess.Read);
            fileStream.Seek(0, SeekOrigin.Begin);
            byte[] bytes = new byte[fileStream.Length];
            fileStream.Read(bytes, 0, (int)fileStream.Length);
            fileStream.Close();
            fileStream.Dispose();
            fileStream = null;

            // The 50x50 size is only a starting size; LoadImage resizes the texture to the decoded
            // PNG's dimensions.
            Texture2D tex = new Texture2D(50, 50);
            tex.LoadImage(bytes);
            // On this path action runs synchronously, before LoadTexture returns.
            if (action != null) action(tex);
        }

        void LoadNetWorkTexture(string url, string identifyId, Action<Texture2D> action = null)
        {
            // The URL is normalized through System.Uri, whose constructor throws on a string it
            // cannot parse as an absolute URI.
            TSingleton<HttpWwwRequest>.S.GetTexture(new System.Uri(url).AbsoluteUri, delegate (Texture2D tex)
           {
               // A null texture is not written, but action still receives it; the SetIcon
               // callbacks ignore null.
               SaveTex2Local(string.Format(nameFormat, identifyId), tex);
               if (action != null) action(tex);
           });
        }

        public bool IsExistTexture(string name)
        {
            return File.Exists(GetPathByName(name));
        }

        public string GetPathByName(string name)
        {
            return Path.Combine(path, name);
        }

        public void SaveTex2Local(string name, Texture2D tex)
        {
            if (tex != null)
            {
                byte[] pngData = tex.EncodeToPNG();
                File.WriteAllBytes(GetPathByName(name), pngData);
            }
        }
        /// <summary>
        /// 加载头像
        /// </summary>
        public void SetGamelibsIcon(Image image, string userurl = null)
        {
            // The default sprite is set first, so it stays visible when userurl is empty and until
            // a loaded texture replaces it.
            image.sprite = TMonoSingleton<GameplayMgr>.S.ResLoader.FindSprite("TurnPacketSpritesData" , "gamelibs_default_icon");
            SetIcon(image, userurl);
        }

        public void SetWechatHeadIcon(Image image, string userurl = null)
        {
            if (string.IsNullOrEmpty(userurl))
            {
                return;
            }

            SetIcon(image, userurl);
        }

        public void SetWechatHeadIcon(RawImage rawImage , string userurl = null)
        {
            if (string.IsNullOrEmpty(userurl))
            {
                return;
            }
            SetIcon(rawImage, userurl);
        }

        public void SetFBHeadIcon(Image image, string userid = null)
        {
            if (string.IsNullOrEmpty(userid))
            {
                return;
            }

            string icon = string.Format("http://graph.facebook.com/{0}/picture?type=large", userid);

            // namecode formatted with nameFormat is the file name SetIcon will derive from the
            // same URL, so this checks whether this user's picture is already cached.
            int namecode = icon.GetHashCode();

            bool isSaved = IsExistTexture(string.Format(nameFormat, namecode));

            if (!isSaved)   //如果保存了头像文件 文件名和之前的不同，替换掉
            {
                PlayerPrefs.SetString("fb_record_login_player_name", "");  // 用来控制代码弹窗伙伴查看的
            }

            SetIcon(image, icon);
        }

        public void SetIcon(Image image, string userurl = null)
        {
            if (string.IsNullOrEmpty(userurl))
            {
                return;
            }
            // The callback can run at once for a cached file or later when the download finishes.
            // Vector2.zero puts the sprite's pivot at its bottom-left corner.
            Action<Texture2D> action = tex =>
            {
                if (tex != null)
                {
                    image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                }
            };

            // Equal URLs give the same hash and so share one cache file.
            DownLoad(userurl, userurl.GetHashCode().ToString(), action);
        }

        public void SetIcon(RawImage rawImage , string userurl = null)
        {
            if (string.IsNullOrEmpty(userurl))
            {
                return;
            }
            Action<Texture2D> action = tex =>
            {
                if (tex != null)
                {
                    rawImage.texture = tex;
                }

            };

            DownLoad(userurl, userurl.GetHashCode().ToString(), action);
        }

        private static UnityEngine.Events.UnityAction<Texture2D> cacheEvent;

    }
}
