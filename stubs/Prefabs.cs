// Stand-in for the module's prefabs (Unity assets are not written here): a path's last part names
// the class to build, and each [SerializeField] reference gets a child object of its own, named
// after the field (a Button's object also holds an Image), plus the rows the prefabs hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SydaTia.Game;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Prefabs
    {
        /// <summary>
        /// "Class.field" -> the rows the prefab holds there.
        /// </summary>
        private static readonly Dictionary<string, (Type type, int count)> s_Rows = new Dictionary<string, (Type, int)>
        {
            { "WheelRoot.m_Prefebs", (typeof(WheelPrefeb), 8) },
            { "PieceRoot.m_PieceRoot", (typeof(PiecePrefab), 8) },
            { "WheelActivityPlayPanel.m_ItemRoot", (typeof(WheelActivityPlayItem), 6) },
            { "WheelActivityPlayRewardPanel.m_BtCloses", (typeof(TimeClose), 3) },
            { "WheelActivityRecordPanel.m_Items", (typeof(WheelActivityRecordItem), 5) },
            { "WheelActivityRedeemPanel.m_ListView", (typeof(WheelRedeemItem), 1) },
        };

        /// <summary>
        /// The object comes inactive, as a prefab asset does; Awake runs once it is activated.
        /// </summary>
        public static GameObject Build(string path)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Type type = typeof(Prefabs).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);
            return type == null ? null : Create(type, name, null).gameObject;
        }

        public static Component Create(Type type, string name, Transform parent)
        {
            var obj = new GameObject(name);
            obj.SetActive(false);
            Component component = Add(obj, type);
            if (parent != null)
            {
                obj.transform.SetParent(parent);
                obj.SetActive(true);
            }
            return component;
        }

        private static Component Add(GameObject obj, Type type)
        {
            Component component = obj.AddComponent(type);
            if (type == typeof(Button))
            {
                obj.AddComponent<Image>();
            }
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(SerializeField)))
                    {
                        field.SetValue(component, Reference(component.transform, t.Name + "." + field.Name, field));
                    }
                }
            }
            return component;
        }

        private static object Reference(Transform owner, string key, FieldInfo field)
        {
            Type type = field.FieldType;
            bool hasRows = s_Rows.TryGetValue(key, out var rows);
            if (type.IsArray && !hasRows)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            var obj = new GameObject(field.Name);
            obj.transform.SetParent(owner);
            if (hasRows)
            {
                Array items = Array.CreateInstance(rows.type, rows.count);
                for (int i = 0; i < rows.count; i++)
                {
                    items.SetValue(Create(rows.type, rows.type.Name + i, obj.transform), i);
                }
                if (type.IsArray)
                {
                    return items;
                }
                if (type.IsGenericType)
                {
                    return Activator.CreateInstance(type, items);
                }
            }
            if (type == typeof(GameObject))
            {
                return obj;
            }
            if (type == typeof(Transform))
            {
                return obj.transform;
            }
            return Add(obj, type);
        }
    }
}
