using System;
using LanraVia.Diagnose;

namespace BelviVo
{
    /// <summary>
    /// One entry of the diagnose log, stamped with the local time it was made.
    /// </summary>
    public class Event
    {
        public Event(string source, string text, EventType eventType)
        {
            Source = source;
            Text = text;
            EventType = eventType;
            Time = DateTime.Now;
        }

        public string Source { get; }

        public string Text { get; }

        public EventType EventType { get; }

        public DateTime Time { get; }

        public string ToStringFull()
        {
            return $"{Time:yyyy-MM-dd HH:mm:ss} {EventType} {Source}: {Text}";
        }
    }
}
