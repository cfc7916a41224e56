using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// Started by the game scene: pulls the time, loads the saved data, registers the panels and
    /// opens the event's entry popup. The activity data is saved when dirty and on quit.
    /// </summary>
    public class GameplayMgr : TMonoSingleton<GameplayMgr>
    {
        private ResLoader m_ResLoader;

        public ResLoader ResLoader
        {
            get { return m_ResLoader; }
        }

        void Start()
        {
            m_ResLoader = ResLoader.Allocate(GetType().Name);
            new GameObject("HttpAppInit").AddComponent<HttpAppInit>();
            TSingleton<HttpRequest>.S.InitDataPull();
            DataClassHandler<ActivityData>.Load();

            new WheelActivityModule().Init();
            UIDataTable.AddPanelData(UIID.FullMixviewPanel, null, "FullMixviewPanel", true);

            TMonoSingleton<UIMgr>.S.OpenPanel(WheelActUIID.EnterPanel);
        }

        void Update()
        {
            if (ActivityDataMgr.dataDirtyRecorder.isDirty)
            {
                ActivityDataMgr.dataDirtyRecorder.isDirty = false;
                DataClassHandler<ActivityData>.Save();
            }
        }

        /// <summary>
        /// Saved once more, since some changes (redemptions, loaded fragments) mark nothing dirty.
        /// </summary>
        void OnApplicationQuit()
        {
            DataClassHandler<ActivityData>.Save();
        }

        public bool CheckisOnline()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
