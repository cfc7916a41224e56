using System;
using System.Collections.Generic;
using System.Linq;
using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// One prize of the event. Ids 1..7 equal the fragment ids; 7 and 8 are the coin packs on
    /// fragment 7.
    /// </summary>
    public class TDWheelActivityReward
    {
        public int id;
        public int pieceID;
        public int pieceNum;
        public string name;
        public string value;
        public int num;
        public string img;
        public int coinNum;
        public string serverID;
        public string serverKey;
        public string dotName;
    }

    public static class TDWheelActivityRewardTable
    {
        private static List<TDWheelActivityReward> m_DataList;

        public static List<TDWheelActivityReward> dataList
        {
            get
            {
                if (m_DataList == null)
                {
                    m_DataList = TDWheelActivityTable.ReadRows("TDWheelActivityReward").Select(row => new TDWheelActivityReward
                    {
                        id = int.Parse(row[0]), pieceID = int.Parse(row[1]), pieceNum = int.Parse(row[2]), name = row[3],
                        value = row[4], num = int.Parse(row[5]), img = row[6], coinNum = int.Parse(row[7]),
                        serverID = row[8], serverKey = row[9], dotName = row[10],
                    }).ToList();
                }
                return m_DataList;
            }
        }

        public static int count
        {
            get { return dataList.Count; }
        }

        /// <summary>
        /// Null when no prize has that id.
        /// </summary>
        public static TDWheelActivityReward GetData(int id)
        {
            return dataList.Find(p => p.id == id);
        }
    }

    /// <summary>
    /// One spin of a day at one level. rewards holds a weighted list per event day, days split by
    /// ';' (the last list serves every later day), entries "rewardID:weight" split by '|'.
    /// </summary>
    public class TDWheelActivity
    {
        public int id;
        public int level;
        public string rewards;

        public int GetRandomReward(int passDay)
        {
            string[] days = rewards.Split(';');
            List<int[]> entries = days[Math.Min(passDay, days.Length - 1)].Split('|')
                .Select(entry => entry.Split(':').Select(int.Parse).ToArray()).ToList();

            int roll = RandomHelper.Range(0, entries.Sum(entry => entry[1]));
            foreach (int[] entry in entries)
            {
                roll -= entry[1];
                if (roll < 0)
                {
                    return entry[0];
                }
            }
            return entries[entries.Count - 1][0];
        }
    }

    public static class TDWheelActivityTable
    {
        private static List<TDWheelActivity> m_DataList;

        public static List<TDWheelActivity> dataList
        {
            get
            {
                if (m_DataList == null)
                {
                    m_DataList = ReadRows("TDWheelActivity").Select(row => new TDWheelActivity
                    {
                        id = int.Parse(row[0]), level = int.Parse(row[1]), rewards = row[2],
                    }).ToList();
                }
                return m_DataList;
            }
        }

        /// <summary>
        /// That level's rows in id order: row i serves the day's spin i + 1.
        /// </summary>
        public static List<TDWheelActivity> GetRewardsByLevel(int level)
        {
            return dataList.Where(p => p.level == level).OrderBy(p => p.id).ToList();
        }

        /// <summary>
        /// The rows of a CSV table in Resources/Config, header left out.
        /// </summary>
        public static List<string[]> ReadRows(string tableName)
        {
            string text = Resources.Load<TextAsset>("Config/" + tableName).text;
            return text.Split('\n').Skip(1).Select(line => line.Trim()).Where(line => line.Length > 0)
                .Select(line => line.Split(',')).ToList();
        }
    }
}
