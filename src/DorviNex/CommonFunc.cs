using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace DorviNex
{
    /// <summary>
    /// Small shared helpers.
    /// </summary>
    public static class CommonFunc
    {
        /// <summary>
        /// Counts the "LV_&lt;chapter&gt;_&lt;level&gt;" names per chapter into amounts, where
        /// amounts[chapter - 1] is the count of that chapter. The list is cleared first; a chapter
        /// with no level counts 0 and names of another form are skipped.
        /// </summary>
        public static void ParseLvAmount(List<string> levelNames, List<int> amounts)
        {
            amounts.Clear();
            foreach (string levelName in levelNames)
            {
                string[] parts = levelName.Split('_');
                int chapter;
                if (parts.Length != 3 || parts[0] != "LV" || !int.TryParse(parts[1], out chapter) || chapter <= 0)
                {
                    continue;
                }
                while (amounts.Count < chapter)
                {
                    amounts.Add(0);
                }
                amounts[chapter - 1]++;
            }
        }

        /// <summary>
        /// Seconds as "mm:ss", or "h:mm:ss" from one hour on. Rounds up by default (countdowns),
        /// down with roundUp false (running timers); below zero gives "00:00".
        /// </summary>
        public static string TransSecondToString(double seconds, bool roundUp = true)
        {
            long total = (long)(roundUp ? Math.Ceiling(seconds) : Math.Floor(seconds));
            if (total < 0)
            {
                total = 0;
            }
            long hour = total / 3600;
            long minute = total / 60 % 60;
            long second = total % 60;
            if (hour > 0)
            {
                return string.Format("{0}:{1:00}:{2:00}", hour, minute, second);
            }
            return string.Format("{0:00}:{1:00}", minute, second);
        }

        /// <summary>
        /// Wall-clock seconds since 1970-01-01 UTC.
        /// </summary>
        public static double GetSystemTimeSec()
        {
            return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// The Description text of the enum value, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription<T>(int value)
        {
            string name = Enum.GetName(typeof(T), value);
            FieldInfo field = typeof(T).GetField(name);
            DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute != null ? attribute.Description : name;
        }

        /// <summary>
        /// Adds an entry for the event type to the object's EventTrigger, adding the trigger if
        /// there is none.
        /// </summary>
        public static void AddEventCallToGameObject(GameObject go, EventTriggerType type, UnityAction<BaseEventData> callback)
        {
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = go.AddComponent<EventTrigger>();
            }
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback.AddListener(callback);
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// Shows one child and hides another, each found by name; a missing child is skipped.
        /// </summary>
        public static void SwitchChildActive(Transform parent, string showName, string hideName)
        {
            Transform showChild = parent.FindChild(showName);
            if (showChild != null)
            {
                showChild.gameObject.SetActive(true);
            }
            Transform hideChild = parent.FindChild(hideName);
            if (hideChild != null)
            {
                hideChild.gameObject.SetActive(false);
            }
        }
    }
}
