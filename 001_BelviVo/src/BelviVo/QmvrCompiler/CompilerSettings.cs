/*
 * Stores compiler defaults and label flags, and checks the stored DefaultRt and DefaultTm names
 * against a caller's list of available entries.
 */
using LanraVia;
using BelviVo.QmvrCompiler;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviVo.QmvrCompiler
{
    public class CompilerSettings
    {
        public string DefaultRt { get; set; }
        public string DefaultTm { get; set; }
        public bool UseLandPolygons { get; set; }

        public bool LabelsDe { get; set; }
        public bool LabelsEn { get; set; }

        public string ResolveDefaultRt(List<string> available)
        {
            // If the list lacks the stored value, it is overwritten with the first entry matching
            // "bvm" via ContainsCaseInvariant, or null if none matches, so later calls return that
            // result.
            if (!available.Contains(DefaultRt))
                DefaultRt = available.Find(r => r.ContainsCaseInvariant("bvm"));
            return DefaultRt;
        }
        public string ResolveDefaultTm(List<string> available)
        {
            // The same rule applies here with "stan".
            if (!available.Contains(DefaultTm))
                DefaultTm = available.Find(r => r.ContainsCaseInvariant("stan"));
            return DefaultTm;
        }
    }
}
