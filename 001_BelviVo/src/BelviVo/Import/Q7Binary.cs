using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LanraVia.Db;

namespace BelviVo.Import
{
    /// <summary>
    /// The marks file of the earlier program (QVE). Its binary layout is not part of these sources,
    /// so a file is refused with that reason, which the import reports for the file.
    /// </summary>
    public class Q7Binary
    {
        readonly List<IMarkEx> _marks = new List<IMarkEx>();

        public Task ReadMmfMarksAsync(Stream stream, string file)
        {
            throw new NotSupportedException("QVE: " + Path.GetFileName(file));
        }

        public List<IMarkEx> GetMarks()
        {
            return _marks;
        }
    }
}
