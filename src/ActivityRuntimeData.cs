/*
 * Holds the wheel activity's runtime state: uses counted today against a cap of 12, fragment
 * counts per prize, and the list of redeem records. Every item and record gets the shared
 * ActivityDataMgr dirty recorder, so a change to any of them calls SetDataDirty through one
 * recorder. A lookup map from id to item is built from the item list on first use and kept in step
 * by AddItem, and ResetActivityData drops it. AddItem and SetPiece send OnAddWheelActivityItem,
 * which the prize cards and the redeem list listen to.
 */
using System.Collections.Generic;
using Qarth;

namespace SydaTia.Game
{
    public class WheelActivityData : BaseActivityData
    {
        /// <summary>
        /// Daily cap; GetRemainCount returns this minus count, so with count 5 the result is 7.
        /// </summary>
        private int MAXCOUNT = 12;
        
        /// <summary>
        /// Uses counted today; ResetDailyData sets it to zero and AddCount raises it by one.
        /// </summary>
        public int count;
        public List<WheelActivityItemData> lstItemData = new List<WheelActivityItemData>();
        public List<WheelActivityRedeemData> lstRedeemData = new List<WheelActivityRedeemData>();
        
        /// <summary>
        /// Lookup by id over lstItemData; null until MapItemData first runs, and AddItem adds each
        /// new item to both so they stay in step.
        /// </summary>
        private Dictionary<int, WheelActivityItemData> m_MapItemData;

        public WheelActivityData()
        {
            // Ties this object's SetDataDirty to the shared ActivityDataMgr recorder, the same one
            // given to each item and redeem record below.
            SetDirtyRecorder(ActivityDataMgr.dataDirtyRecorder);
        }
        
        public override void InitWithEmptyData()
        {
            lstItemData.Clear();
        }

        public override void OnDataLoadFinish()
        {
            // Overwrites any loaded start and end times before CheckTime is called.
            startTime = "2019-11-27";
            endTime = "2019-12-3";
            CheckTime();
        }

        public override void ResetDailyData()
        {
            count = 0;
            SetDataDirty();
        }
        
        /// <summary>
        /// Clears fragments; the map is dropped too, so it is built again from the empty list.
        /// </summary>
        public override void ResetActivityData()
        {
            lstItemData.Clear();
            m_MapItemData = null;
            SetDataDirty();
        }

        public void AddCount()
        {
            count++;
            SetDataDirty();
        }
        
        public void AddItem(int id,int num =1)
        {
            WheelActivityItemData data;
            // MapItemData() must run first, because it builds m_MapItemData when null and the else
            // branch adds to that map directly. Example: id 3 held with piece 2 becomes 3 after
            // AddItem(3), while an unknown id 7 gets a new entry with piece 1.
            if (MapItemData().TryGetValue(id,out data))
            {
                data.AddPiece(num);
            }
            else
            {
                data = new WheelActivityItemData();
                data.SetDirtyRecorder(ActivityDataMgr.dataDirtyRecorder);
                data.id = id;
                data.piece = num;
                lstItemData.Add(data);
                m_MapItemData.Add(id,data);
            }
            // Sent for both new and existing ids after the count has changed, so listeners read
            // the new value.
            TSingleton<EventSystem>.S.Send(ActivityEventID.OnAddWheelActivityItem, id);
            SetDataDirty();
        }

        public Dictionary<int , WheelActivityItemData> MapItemData()
        {
            if (null == m_MapItemData)
            {
                m_MapItemData = new Dictionary<int, WheelActivityItemData>();
                // Each id in the list must be unique, since Dictionary.Add throws on a duplicate
                // key.
                lstItemData.ForEach( (p) =>
                {
                    m_MapItemData.Add(p.id, p);
                });
            }
            return m_MapItemData;
        }

        public WheelActivityItemData GetDataByID(int id)
        {
            WheelActivityItemData data;
            if (MapItemData().TryGetValue(id,out data))
            {
                return data;
            }

            // Null when the prize has no fragments yet; PiecePrefab shows that case as zero.
            return null;
        }

        public int GetMaxCount()
        {
            return MAXCOUNT;
        }

        public int GetRemainCount()
        {
            return MAXCOUNT - count;
        }

        public void AddRedeemItemData(int id,string time)
        {
            WheelActivityRedeemData data = new WheelActivityRedeemData();
            data.id = id;
            data.time = time;
            data.SetDirtyRecorder(ActivityDataMgr.dataDirtyRecorder);
            lstRedeemData.Add(data);
        }
    }
    
    public class WheelActivityItemData : DataDirtyHandler
    {
        public int id;
        public int piece;
        
        public void AddPiece(int num = 1)
        {
            piece += num;
            SetDataDirty();
        }

        public void SetPiece(int num)
        {
            piece = num;
            SetDataDirty();
            // Sends the event itself, so clearing a prize's fragments refreshes the cards and the
            // redeem list; AddItem sets a new item's piece directly and sends the event once.
            TSingleton<EventSystem>.S.Send(ActivityEventID.OnAddWheelActivityItem, id);
        }
    }
    
    public class WheelActivityRedeemData : DataDirtyHandler
    {
        public int id;
        public string time;
    }
}
