using System;
using System.Globalization;
using System.Linq;
using Qarth;

namespace SydaTia.Game
{
    /// <summary>
    /// Base of an event's saved data. The event window is "yyyy-M-d"; saveDay and saveWindow tell
    /// which day and which window the saved data belongs to.
    /// </summary>
    public class BaseActivityData : IDataClass
    {
        public string startTime;
        public string endTime;
        public string saveDay;
        public string saveWindow;

        /// <summary>
        /// A new day resets the daily data; another event window resets the event's data.
        /// </summary>
        public void CheckTime()
        {
            string today = DateTime.Today.ToString("yyyy-M-d", CultureInfo.InvariantCulture);
            if (saveDay != today)
            {
                saveDay = today;
                ResetDailyData();
            }

            string window = startTime + "," + endTime;
            if (saveWindow != window)
            {
                saveWindow = window;
                ResetActivityData();
            }
        }

        public virtual void ResetDailyData()
        {
        }

        public virtual void ResetActivityData()
        {
        }

        /// <summary>
        /// Whole days from today to endTime: 0 on the last day, negative once the event is over.
        /// </summary>
        public int GetRemainDay()
        {
            return (ParseDay(endTime) - DateTime.Today).Days;
        }

        public int GetPassDay()
        {
            return (DateTime.Today - ParseDay(startTime)).Days;
        }

        private static DateTime ParseDay(string day)
        {
            return DateTime.ParseExact(day, "yyyy-M-d", CultureInfo.InvariantCulture);
        }
    }

    public class ActivityData : IDataClass
    {
        public WheelActivityData wheelActivityData = new WheelActivityData();

        public override void InitWithEmptyData()
        {
            wheelActivityData.InitWithEmptyData();
        }

        public override void OnDataLoadFinish()
        {
            wheelActivityData.OnDataLoadFinish();
        }
    }

    public static class ActivityDataMgr
    {
        /// <summary>
        /// Marked by the activity data's changes; GameplayMgr saves the data while it is set.
        /// </summary>
        public static DataDirtyRecorder dataDirtyRecorder = new DataDirtyRecorder();

        public static WheelActivityData GetWheelActivityData()
        {
            return DataClassHandler<ActivityData>.data.wheelActivityData;
        }
    }

    public class RewardStepControl : TSingleton<RewardStepControl>
    {
        /// <summary>
        /// The wheel's level: prizes redeemed in this event, up to the highest level of the table.
        /// </summary>
        public int GetActivityStep()
        {
            int maxLevel = TDWheelActivityTable.dataList.Max(p => p.level);
            return Math.Min(ActivityDataMgr.GetWheelActivityData().lstRedeemData.Count, maxLevel);
        }
    }
}
