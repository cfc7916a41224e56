/*
 * Gives each test a fresh game: the base class clears the scene, the save folder and the
 * credit-server singleton, captures console output, forces the network up, then adds GameplayMgr
 * and runs one 0.05 s frame. Helpers step frames, find active panels and controls by class and
 * object name, and press buttons. Stock and SellOut read and drain a prize's server counts through
 * callbacks they expect to finish before the call returns. ImageServer answers one PNG path on a
 * free loopback port and counts requests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Qarth;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps its state in singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SydaTia.Game.Tests
{
    /// <summary>
    /// Starts the game as the host does, with an empty persistentDataPath and a new credit server,
    /// and cleans it after. Console lines (FloatMessage, Log, analytics) are kept in Output.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        private readonly TextWriter m_Console = Console.Out;
        protected readonly StringWriter Output = new StringWriter();

        protected GameTest()
        {
            // Clearing comes first so the old objects get OnDestroy before the folder goes;
            // reading persistentDataPath recreates the folder, so Delete always finds one.
            Clear();
            Directory.Delete(Application.persistentDataPath, true);
            typeof(TSingleton<CreditServerMgr>).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Console.SetOut(Output);
            // Set each time so a test that switched to NotReachable doesn't carry into the next,
            // and results don't follow the machine's own interfaces.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Start();
        }

        public void Dispose()
        {
            Console.SetOut(m_Console);
            Clear();
            Directory.Delete(Application.persistentDataPath, true);
        }

        protected static WheelActivityData Data
        {
            get { return ActivityDataMgr.GetWheelActivityData(); }
        }

        protected static UIMgr UI
        {
            get { return TMonoSingleton<UIMgr>.S; }
        }

        protected static void Start()
        {
            new GameObject("GameplayMgr").AddComponent<GameplayMgr>();
            // AddComponent on an active object already sends Awake; this frame then sends Start
            // and Update.
            Application.RunFrame(0.05f);
        }

        protected static void Clear()
        {
            foreach (var root in GameObject.roots.ToArray())
            {
                GameObject.Destroy(root);
            }
        }

        protected static void Run(float seconds)
        {
            // Each pass is one 0.05 s frame, so Run(8) steps about 160 frames.
            for (float time = 0; time < seconds; time += 0.05f)
            {
                Application.RunFrame(0.05f);
            }
        }

        /// <summary>
        /// The open panel of that class, or null.
        /// </summary>
        protected static T Open<T>() where T : AbstractPanel
        {
            // Inactive objects are skipped, so a hidden panel reads as null just like a closed
            // one.
            return UI.GetComponentsInChildren<T>().FirstOrDefault();
        }

        protected static T Find<T>(Component root, string name) where T : Component
        {
            // Null when no active object matches, so Click and Text then throw
            // NullReferenceException.
            return root.GetComponentsInChildren<T>().FirstOrDefault(c => c.gameObject.name == name);
        }

        protected static void Click(Component root, string name)
        {
            Find<Button>(root, name).onClick.Invoke();
        }

        protected static string Text(Component root, string name)
        {
            return Find<Text>(root, name).text;
        }

        protected static WheelActivityPanel OpenWheel()
        {
            Click(Open<WheelActivityEnterPanel>(), "m_BtnEnter");
            return Open<WheelActivityPanel>();
        }

        /// <summary>
        /// Behind the event's expiry check: the loaded data's window is set to include today.
        /// </summary>
        protected static void OpenEventWindow()
        {
            // Month and day are not zero-padded, the same form as the loaded endTime.
            Data.startTime = DateTime.Today.AddDays(-1).ToString("yyyy-M-d");
            Data.endTime = DateTime.Today.AddDays(5).ToString("yyyy-M-d");
        }

        protected static ActivityStatus Stock(string serverID)
        {
            ActivityStatus stock = null;
            // If the callback hasn't run when HandleActivityStatus returns, stock is still null
            // and the next line throws; the returned copy is a snapshot of the two counts.
            TSingleton<CreditServerMgr>.S.HandleActivityStatus(serverID, reply => stock = reply.data);
            return new ActivityStatus { rest_claim_number = stock.rest_claim_number, rest_collect_number = stock.rest_collect_number };
        }

        protected static void SellOut(string serverID)
        {
            // Each report must lower its count or the loop doesn't end; all claims go before any
            // collect.
            while (Stock(serverID).rest_claim_number > 0)
            {
                TSingleton<CreditServerMgr>.S.ReportClaimPrize(serverID, reply => { });
            }
            while (Stock(serverID).rest_collect_number > 0)
            {
                TSingleton<CreditServerMgr>.S.ReportCollectPrize(serverID, reply => { });
            }
        }
    }

    /// <summary>
    /// Serves a 3x2 PNG at Url on 127.0.0.1 and 404 elsewhere, counting the requests.
    /// </summary>
    public sealed class ImageServer : IDisposable
    {
        public static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 3, 0, 0, 0, 2, 8, 6, 0, 0, 0 };

        private readonly HttpListener m_Listener = new HttpListener();
        private int m_Requests;

        public ImageServer()
        {
            // Port 0 makes the OS pick a free port, which is released again and then taken by
            // HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/avatar.png";
            m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_Listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        public int Requests
        {
            get { return m_Requests; }
        }

        private async Task Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Throws once Dispose closes the listener, which ends the loop.
                    context = await m_Listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                // Atomic because Serve runs on a pool thread while tests read Requests.
                Interlocked.Increment(ref m_Requests);
                if (context.Request.Url.AbsolutePath == "/avatar.png")
                {
                    context.Response.OutputStream.Write(Png);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            m_Listener.Close();
        }
    }
}
