using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Diagnose
{
	/// <summary>
	/// The diagnose a worker uses when its host gives none: events are kept in memory and written
	/// to the console; there is no log file and nothing is shown to the user.
	/// </summary>
	public class ConsoleDiagnose : IDiagnose
	{
		private readonly List<Tuple<string, EventType, string>> _events = new List<Tuple<string, EventType, string>>();

		public string LogFile => null;

		public void AddEvent(string source, EventType whichtype, string message, bool showmessagebox)
		{
			lock (_events)
				_events.Add(Tuple.Create(source, whichtype, message));
			Console.WriteLine($"{DateTime.Now:HH:mm:ss} {whichtype} {source}: {message}");
		}

		public string GetAllMessages(EventType whichtype, string source)
		{
			lock (_events)
				return string.Join(Environment.NewLine, Matching(whichtype, source).Select(e => $"{e.Item2} {e.Item1}: {e.Item3}"));
		}

		public bool HasEvents(EventType whichtype, string source)
		{
			lock (_events)
				return Matching(whichtype, source).Any();
		}

		/// <summary>
		/// Events of any of the types in the mask, from the source or, for an empty source, from all.
		/// </summary>
		private IEnumerable<Tuple<string, EventType, string>> Matching(EventType whichtype, string source)
		{
			return _events.Where(e => (whichtype & e.Item2) != 0 && (string.IsNullOrEmpty(source) || e.Item1 == source)).ToList();
		}
	}
}
