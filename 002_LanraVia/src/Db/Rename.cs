/*
 * Renames marks in order to Prefix + counter + Suffix, starting at Start and stepping by
 * Increment. Route waypoints that are not relevant keep their names and do not use up a counter
 * value.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Linq = System.Linq.Enumerable;
using LanraVia.Geo;

namespace LanraVia.Db
{
    public class Rename
    {
        public int Start { get; set; } = 1;
        public int Increment { get; set; } = 1;
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string Search { get; set; }
        public string Replace { get; set; }
        public bool LeadingZeros { get; set; } = true;
        
        public static void RenameSelection(IEnumerable<IMark> marks, Rename parameter)
        {
            string formattedCounter = "";
            if (parameter.LeadingZeros)
            {
                // Counts the marks up front, so the sequence is enumerated twice; with
                // LeadingZeros off the format stays empty and numbers print plainly.
                formattedCounter = Units.FormatLeadingZeros(marks.Count());
            }
            
            var i = parameter.Start;
            foreach (var mark in marks)
            {
                if (DoRename(mark))
                {
                    var counter = i.ToString(formattedCounter);
                    mark.Name = parameter.Prefix + counter + parameter.Suffix;
                    // With Start 1 and Increment 2 the names run P1, P3, P5 for prefix "P", before
                    // any zero padding.
                    i += parameter.Increment;
                }
            }
        }

        private static bool DoRename(IMark mark)
        {
            // Only route waypoints can be skipped; every other mark type is renamed.
            if (mark is RouteWaypoint rw)
            {
                return rw.IsRelevant;
            }
            
            return true;
        }
    }
}
