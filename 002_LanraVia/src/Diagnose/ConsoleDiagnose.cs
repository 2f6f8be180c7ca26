using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Diagnose
{
	/// <summary>
	/// Diagnose sink that writes each event to the console and keeps it for the queries; it has
	/// no log file and shows no message box.
	/// </summary>
	public class ConsoleDiagnose : IDiagnose
	{
		private readonly List<Tuple<string, EventType, string>> _events = new List<Tuple<string, EventType, string>>();

		public string LogFile => null;

		public void AddEvent(string source, EventType whichtype, string message, bool showmessagebox)
		{
			lock (_events)
			{
				_events.Add(Tuple.Create(source, whichtype, message));
			}
			Console.WriteLine($"{DateTime.Now:HH:mm:ss} {whichtype} {source}: {message}");
		}

		public string GetAllMessages(EventType whichtype, string source)
		{
			lock (_events)
			{
				return string.Join(Environment.NewLine, Matching(whichtype, source).Select(e => e.Item1 + ": " + e.Item3));
			}
		}

		public bool HasEvents(EventType whichtype, string source)
		{
			lock (_events)
			{
				return Matching(whichtype, source).Any();
			}
		}

		/// <summary>
		/// Events of the types in the mask, of the source when one is given.
		/// </summary>
		private IEnumerable<Tuple<string, EventType, string>> Matching(EventType whichtype, string source)
		{
			return _events.Where(e => (e.Item2 & whichtype) != 0 && (string.IsNullOrEmpty(source) || e.Item1 == source));
		}
	}
}
