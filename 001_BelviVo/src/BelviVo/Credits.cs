using System;
using System.Linq;
using System.Reflection;

namespace BelviVo
{
    /// <summary>
    /// The libraries the program is built on, for the about dialog.
    /// </summary>
    public class Credits
    {
        /// <summary>
        /// One line per loaded library that is neither the runtime's nor the program's own: name,
        /// version and copyright, sorted by name.
        /// </summary>
        public static string CreditList()
        {
            var own = new[] { Assembly.GetEntryAssembly(), typeof(Credits).Assembly, typeof(LanraVia.HelperX).Assembly }
                .Where(a => a != null).Select(a => a.GetName().Name).ToList();
            var lines = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .Select(a => new { Name = a.GetName(), Copyright = a.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright })
                .Where(a => !own.Contains(a.Name.Name) && !IsRuntime(a.Name.Name))
                .OrderBy(a => a.Name.Name, StringComparer.OrdinalIgnoreCase)
                .Select(a => a.Name.Name + " " + a.Name.Version + (string.IsNullOrEmpty(a.Copyright) ? "" : " - " + a.Copyright));
            return string.Join(Environment.NewLine, lines);
        }

        static bool IsRuntime(string name)
        {
            return name == "mscorlib" || name == "netstandard" || name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal);
        }
    }
}
