/*
 * Collects diagnostic events in an in-memory concurrent list and writes each one to a named log,
 * filtered by a flag set held in _logLevel. The constructor sets the level to All, creates the log
 * and then records start-up information through the same AddEvent path used by callers. AddEvent
 * first rewrites the Error type from the message text, then stores and logs the event, and can
 * show a message box. GetAllMessages and HasEvents only read the stored list, so events that were
 * filtered out by the level are never found by them.
 */
using System;
using System.Linq;
using LanraVia.Diagnose;
using LanraVia;
using Eto.Forms;

namespace BelviVo
{
    public class Diagnose : IDiagnose
    {
        private Logging _log;
        private ConcurrentList<Event> _events;

        /// <summary>
        /// Flag set checked by Loggable; only events whose type lies inside it are stored and
        /// logged.
        /// </summary>
        private EventType _logLevel;

        public Diagnose()
        {
            _logLevel = EventType.All;
            _log = new Logging("Diagnose");

            _events = new ConcurrentList<Event>();

            // show general information
            if (Loggable(EventType.Info))
            {
                (this as IDiagnose).AddEvent("Diagnose-Log", EventType.Info, "Diagnose-Log started");
                (this as IDiagnose).AddEvent("Info", EventType.Info, HelperAssemblies.AllAssemblyInfos);
                (this as IDiagnose).AddEvent("Info", EventType.Info, QvxApp.AboutInfo);
             
                (this as IDiagnose).AddEvent("Netto-Ram-in-MB", EventType.Info, StorageAndMemory.GetInstance().GetNetRamInMB());
            }
        }


		public string LogFile { get {
				return _log._file;
			} }

        private bool Loggable(EventType type) {
            // HasFlag is true when every bit of type is also set in _logLevel.
            return _logLevel.HasFlag(type);
        }

        void IDiagnose.AddEvent(string diagnoseSrc, EventType type, string text, bool popup)
        {
            // transform Error into right type
            if (type == EventType.Error)
            {
                // severe warning if important words found
                if (text.ContainsCaseInvariant("Exception"))
                {
                    type = EventType.Warning;
                    popup = true;

                }
                else if (text.ContainsCaseInvariant("QvxError"))
                {
                    type = EventType.NonCriticalError;

                }
                else
                {
                    type = EventType.Info;

                }

            }

            var e = new Event(diagnoseSrc, text, type);

           
            // The level filters only storing and logging; the popup below is still shown for an
            // event that was not logged.
            if (Loggable(type))
            {
                _events.Add(e);
                _log.Log(e.ToStringFull());
            }

            if (popup)
            {
                // Warning maps to a warning box, NonCriticalError to an error box, and any other
                // type to an information box.
                var messageboxtype = e.EventType == EventType.Warning ? MessageBoxType.Warning : e.EventType == EventType.NonCriticalError ? MessageBoxType.Error : MessageBoxType.Information;
                Helper.ShowMessageBox(e.ToStringFull(), messageboxtype);
            }

        }

        string IDiagnose.GetAllMessages(EventType eventType, string source)
        {
            var z = _events.Where(e => {
                // eventType may combine several flags, and an event matches when its type lies
                // within them; a null or empty source matches events from every source.
                return eventType.HasFlag(e.EventType) && (string.IsNullOrEmpty(source) || e.Source.EqualCaseInvariant(source));
                        }).Select(e => { return e.ToStringFull(); });
            // Messages are separated by a blank line; with no matches the result is an empty
            // string.
            return string.Join(Environment.NewLine + Environment.NewLine, z);
        }
        bool IDiagnose.HasEvents( EventType whichtype, string source)
        {
            
            // Unlike GetAllMessages, this needs an exact type match and a case-invariant match on
            // the source.
            var z = _events.Where(e => e.EventType == whichtype && e.Source.EqualCaseInvariant(source));
            if (z == null)
            {
                return false;
            }
            return z.Count()>0;
        }

    }


}
