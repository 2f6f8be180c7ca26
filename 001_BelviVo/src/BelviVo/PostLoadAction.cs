using System;
using System.Collections.Generic;

namespace BelviVo
{
    /// <summary>
    /// Parameters the external map tool writes for the program to act on after loading: one
    /// "name=value" per line.
    /// </summary>
    public class PostLoadAction
    {
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static PostLoadAction Parse(string text)
        {
            var action = new PostLoadAction();
            foreach (var line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = line.IndexOf('=');
                if (i < 0)
                    action.Parameters[line.Trim()] = string.Empty;
                else
                    action.Parameters[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
            }
            return action;
        }
    }
}
