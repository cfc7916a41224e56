// Stand-in for the Qarth framework: singletons, events, the panel manager, resources, saved data and
// the small helpers the module calls, written from the module's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;

namespace Qarth
{
    public class TSingleton<T> where T : class, new()
    {
        private static T s_Instance;

        public static T S { get { return s_Instance ?? (s_Instance = new T()); } }
    }

    public class TMonoSingleton<T> : MonoBehaviour where T : TMonoSingleton<T>
    {
        private static T s_Instance;

        public static T S
        {
            get { return s_Instance ?? (s_Instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>()); }
        }

        protected void OnDestroy()
        {
            s_Instance = null;
        }
    }

    public delegate void OnEvent(int key, params object[] param);

    public class EventSystem : TSingleton<EventSystem>
    {
        private readonly Dictionary<int, List<OnEvent>> m_Handlers = new Dictionary<int, List<OnEvent>>();

        public void Register<T>(T key, OnEvent fun) where T : IConvertible
        {
            int id = key.ToInt32(null);
            if (!m_Handlers.ContainsKey(id))
            {
                m_Handlers[id] = new List<OnEvent>();
            }
            m_Handlers[id].Add(fun);
        }

        public void UnRegister<T>(T key, OnEvent fun) where T : IConvertible
        {
            if (m_Handlers.TryGetValue(key.ToInt32(null), out var handlers))
            {
                handlers.Remove(fun);
            }
        }

        public void Send<T>(T key, params object[] param) where T : IConvertible
        {
            int id = key.ToInt32(null);
            if (m_Handlers.TryGetValue(id, out var handlers))
            {
                foreach (var handler in handlers.ToArray())
                {
                    handler(id, param);
                }
            }
        }

        /// <summary>
        /// Drops every handler that belongs to target.
        /// </summary>
        public void UnRegisterAll(object target)
        {
            foreach (var handlers in m_Handlers.Values)
            {
                handlers.RemoveAll(h => h.Target == target);
            }
        }
    }

    public static class Log
    {
        public static void e(object msg)
        {
            Console.WriteLine("[Log.e] " + msg);
        }

        public static void w(object msg)
        {
            Console.WriteLine("[Log.w] " + msg);
        }
    }

    public class FloatMessage : TSingleton<FloatMessage>
    {
        public void ShowMsg(string msg)
        {
            Console.WriteLine("[FloatMessage] " + msg);
        }
    }

    public class ResLoader
    {
        public static ResLoader Allocate(string name = null)
        {
            return new ResLoader();
        }

        /// <summary>
        /// There are no atlases: a blank sprite that carries the asked name.
        /// </summary>
        public Sprite FindSprite(string atlasName, string spriteName)
        {
            return new Sprite { name = spriteName };
        }
    }

    public static class Helper
    {
        public static List<string> String2ListString(string str, string separator)
        {
            return str.Split(new[] { separator }, StringSplitOptions.None).ToList();
        }
    }

    public static class RandomHelper
    {
        private static readonly System.Random s_Random = new System.Random();

        public static int Range(int min, int max)
        {
            return s_Random.Next(min, max);
        }
    }

    public static class CustomExtensions
    {
        public static string GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        }

        public static DateTime GetTimeFromTimestamp(this string timeStamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(long.Parse(timeStamp)).LocalDateTime;
        }
    }

    public class BaseModule { }

    public class DataDirtyRecorder
    {
        public bool isDirty;
    }

    public class DataDirtyHandler
    {
        private DataDirtyRecorder m_Recorder;

        public void SetDirtyRecorder(DataDirtyRecorder recorder)
        {
            m_Recorder = recorder;
        }

        public void SetDataDirty()
        {
            if (m_Recorder != null)
            {
                m_Recorder.isDirty = true;
            }
        }
    }

    public class IDataClass : DataDirtyHandler
    {
        public virtual void InitWithEmptyData() { }

        public virtual void OnDataLoadFinish() { }
    }

    /// <summary>
    /// One saved data class: a LitJson file under persistentDataPath, loaded on first use.
    /// </summary>
    public static class DataClassHandler<T> where T : IDataClass, new()
    {
        private static T s_Data;

        public static T data
        {
            get
            {
                if (s_Data == null)
                {
                    Load();
                }
                return s_Data;
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, typeof(T).Name + ".json"); }
        }

        public static void Load()
        {
            if (File.Exists(FilePath))
            {
                s_Data = JsonMapper.ToObject<T>(File.ReadAllText(FilePath));
            }
            else
            {
                s_Data = new T();
                s_Data.InitWithEmptyData();
            }
            s_Data.OnDataLoadFinish();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonMapper.ToJson(data));
        }
    }

    public enum BackKeyCodeResult
    {
        NONE,
        PROCESS_AND_BLOCK,
    }

    /// <summary>
    /// Panel ids to prefab paths.
    /// </summary>
    public static class UIDataTable
    {
        private static readonly Dictionary<int, string> s_Paths = new Dictionary<int, string>();

        // Panels are always loaded as plain resources here.
        public static void SetABMode(bool abMode) { }

        public static void AddPanelData<T>(T uiID, object creator, string prefabPath, bool singleton) where T : IConvertible
        {
            s_Paths[uiID.ToInt32(null)] = prefabPath;
        }

        internal static string GetPath(int uiID)
        {
            return s_Paths[uiID];
        }
    }

    /// <summary>
    /// Builds each panel once from its prefab and keeps it; the open panels are its active
    /// children, bottom to top.
    /// </summary>
    public class UIMgr : TMonoSingleton<UIMgr>
    {
        private readonly Dictionary<int, AbstractPanel> m_Panels = new Dictionary<int, AbstractPanel>();

        public AbstractPanel OpenPanel<T>(T uiID, params object[] args) where T : IConvertible
        {
            return OpenTopPanel(uiID, null, args);
        }

        public AbstractPanel OpenTopPanel<T>(T uiID, Action<AbstractPanel> listener, params object[] args) where T : IConvertible
        {
            int id = uiID.ToInt32(null);
            if (!m_Panels.TryGetValue(id, out var panel))
            {
                GameObject obj = Resources.Load<GameObject>(UIDataTable.GetPath(id));
                obj.transform.SetParent(transform);
                obj.SetActive(true);
                panel = m_Panels[id] = obj.GetComponent<AbstractPanel>();
                panel.Init();
            }
            panel.transform.SetAsLastSibling();
            panel.gameObject.SetActive(true);
            panel.Open(args);
            listener?.Invoke(panel);
            return panel;
        }

        public void ClosePanelAsUIID<T>(T uiID) where T : IConvertible
        {
            if (m_Panels.TryGetValue(uiID.ToInt32(null), out var panel))
            {
                panel.CloseSelfPanel();
            }
        }

        /// <summary>
        /// The device's back key goes to the top panel.
        /// </summary>
        public BackKeyCodeResult OnBackKeyDown()
        {
            AbstractPanel top = GetComponentsInChildren<AbstractPanel>().LastOrDefault(p => p.transform.parent == transform);
            return top == null ? BackKeyCodeResult.NONE : top.OnBackKeyDown();
        }
    }

    public class AbstractPanel : MonoBehaviour
    {
        internal void Init()
        {
            OnUIInit();
        }

        internal void Open(object[] args)
        {
            OnPanelOpen(args);
            OnOpen();
        }

        protected virtual void OnUIInit() { }

        protected virtual void OnPanelOpen(params object[] args) { }

        protected virtual void OnOpen() { }

        protected virtual void OnClose() { }

        public virtual BackKeyCodeResult OnBackKeyDown()
        {
            return BackKeyCodeResult.NONE;
        }

        public void CloseSelfPanel()
        {
            if (gameObject.activeSelf)
            {
                OnClose();
                gameObject.SetActive(false);
            }
        }

        protected void UnRegisterAllEvent()
        {
            TSingleton<EventSystem>.S.UnRegisterAll(this);
        }
    }

    /// <summary>
    /// No animation is played: hiding completes at once.
    /// </summary>
    public class AbstractAnimPanel : AbstractPanel
    {
        protected void HideSelfWithAnim()
        {
            OnPanelHideComplete();
        }

        protected virtual void OnPanelHideComplete() { }
    }

    public class UListItemView : MonoBehaviour { }

    /// <summary>
    /// Shows one cell a row, each made like the first cell the prefab holds.
    /// </summary>
    public class IUListView : MonoBehaviour
    {
        private Action<Transform, int> m_CellRenderer;

        public void SetCellRenderer(Action<Transform, int> cellRenderer)
        {
            m_CellRenderer = cellRenderer;
        }

        public void SetDataCount(int count)
        {
            Type cellType = transform.GetChild(0).GetComponent<UListItemView>().GetType();
            for (int i = transform.childCount; i < count; i++)
            {
                Prefabs.Create(cellType, cellType.Name + i, transform);
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i < count);
                if (i < count)
                {
                    m_CellRenderer(transform.GetChild(i), i);
                }
            }
        }
    }
}
