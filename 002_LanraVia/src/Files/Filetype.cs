using System.Collections.Generic;
using System.Linq;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Files
{
    /// <summary>
    /// One entry of the Filetypes catalog: an extension with its leading dot, the name shown in
    /// file dialogs, the kinds of file it is and the kinds of data it holds.
    /// </summary>
    public class Filetype
    {
        public Filetype(string extension, string name, Subtype subtypes, params eDatatypes[] content)
        {
            Extension = extension;
            Name = name;
            Subtypes = subtypes;
            Content = content.ToList();
        }

        public string Extension { get; }

        public string Name { get; }

        public Subtype Subtypes { get; }

        public List<eDatatypes> Content { get; }

        /// <summary>
        /// True when the file holds at least one of the required kinds of data; a file that holds
        /// no marks or maps (a symbol, a render theme) matches nothing.
        /// </summary>
        public bool MatchContent(List<eDatatypes> requiredcontent)
        {
            return requiredcontent != null && Content.Any(requiredcontent.Contains);
        }

        public override string ToString() => $"{Name} ({Extension})";
    }
}
