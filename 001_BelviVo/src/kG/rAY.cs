using System;

namespace kG {
    /// <summary>
    /// An earlier release of the program and where its installer was.
    /// </summary>
    public class rAY {
        public Version Version { get; set; }
        public DateTime Date { get; set; }
        public string Download { get; set; }
    }
}
