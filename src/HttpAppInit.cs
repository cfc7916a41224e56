/*
 * Keeps its GameObject across scene loads by marking it DontDestroyOnLoad in Awake; Start and
 * LateUpdate have empty bodies, so nothing further runs per frame here.
 */
using UnityEngine;
using Qarth;
using LitJson;
using System.Security.Cryptography;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using AnyThinkAds.Api;
using UnityEngine.UI;

namespace SydaTia.Game
{
    /// <summary>
    /// Http 初始化
    /// </summary>
    public class HttpAppInit : MonoBehaviour
    {
        private int m_TimeInterval = 60;
        private void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }

        void Start()
        {
        }

        void LateUpdate()
        {
        }

        private float tempTime = 0f;
    }
}
