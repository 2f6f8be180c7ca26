using System;

namespace LanraVia.Diagnose
{
	/// <summary>
	/// Flags, so one filter can combine several levels, for example Warning | Error = 6.
	/// </summary>
	[Flags]
	public enum EventType
	{
		None = 0,
		Info = 1,
		Warning = 2,
		Error = 4,
		NonCriticalError = 8,
		Fatal = 16,
		Auto = 32,
		// The names the program uses for the same levels, and the filter of all of them.
		Information = Info,
		Failure = Error,
		Exception = Error,
		All = Info | Warning | Error | NonCriticalError | Fatal
	}

	public interface IDiagnose
	{
		/// <summary>
		/// Filters the stored events by type mask and source.
		/// </summary>
		string GetAllMessages(EventType whichtype, string source);
		bool HasEvents(EventType whichtype, string source);
		/// <summary>
		/// Records an event; showmessagebox requests that it also be shown to the user.
		/// </summary>
		void AddEvent(string source, EventType whichtype, string message, bool showmessagebox = false);
		string LogFile { get; }
	}
}
