using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace BelviVo
{
    /// <summary>
    /// The operating system's names for this machine and user, and the report of background tasks that failed.
    /// </summary>
    public static class HelperSystem
    {
        /// <summary>
        /// The user signed in to the system.
        /// </summary>
        public static string GetUserName()
        {
            return Environment.UserName;
        }

        /// <summary>
        /// The ids the system gives this machine: its name, then the machine id where the system keeps one.
        /// </summary>
        public static List<string> SystemIds()
        {
            var ids = new List<string>();
            if (!string.IsNullOrEmpty(Environment.MachineName))
                ids.Add(Environment.MachineName);
            foreach (var file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                try
                {
                    if (File.Exists(file))
                    {
                        var id = File.ReadAllText(file).Trim();
                        if (id.Length > 0)
                        {
                            ids.Add(id);
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return ids;
        }

        /// <summary>
        /// The continuation of a background task: a fault is written to the trace listeners under source.
        /// </summary>
        public static void TraceFault(Task task, string source)
        {
            if (task.IsFaulted && task.Exception != null)
                System.Diagnostics.Trace.TraceError(source + ": " + task.Exception.GetBaseException().Message);
        }
    }
}
