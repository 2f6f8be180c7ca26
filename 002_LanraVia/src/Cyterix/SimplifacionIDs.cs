/*
 * Holds line records as parallel lists of line id, start node, end node and flag, then lets a
 * caller walk the subset with one flag value. Prepare copies the matching entries into the F
 * lists, sets Count and resets the cursor, so it must run before GetNextLine, GetLine or the match
 * searches. An entry is consumed by zeroing its copied flag. Both the cursor and the node searches
 * skip consumed entries, so lines taken through a match search are not returned again.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Cyterix
{
    public class SimplifacionIDs
    {
        /// <summary>
        /// The four unfiltered lists stay index-aligned because Add appends to each of them exactly
        /// once per call.
        /// </summary>
        private List<long> _lineIds;
        private List<long> _node1;
        private List<long> _node2;

        /// <summary>
        /// Filtered copies rebuilt by every Prepare; index i in each of them describes the same
        /// line.
        /// </summary>
        private List<long> _lineIdsF;
        private List<long> _node1F;
        private List<long> _node2F;
        private List<int> _flags;
        private List<int> _flagsF;

        private SQLiteConnectionEx _connection;
        /// <summary>
        /// Cursor for GetNextLine; Prepare sets it to -1 so the first increment lands on index 0.
        /// </summary>
        private int _idx;

        public SimplifacionIDs()
        {
            _lineIds = new List<long>();
            _node1 = new List<long>();
            _node2 = new List<long>();
            _flags = new List<int>();
        }

        public void Add(long lineid, long node1, long node2, int flag)
        {
            _lineIds.Add(lineid);
            _node1.Add(node1);
            _node2.Add(node2);
            _flags.Add(flag);
        }

        /// <summary>
        /// Stays 0 until Prepare runs, and counts only the filtered entries.
        /// </summary>
        public int Count { get; private set; }

        public void Prepare(int flag, SQLiteConnectionEx connection)
        {
            _connection = connection;
            _lineIdsF = new List<long>();
            _node1F = new List<long>();
            _node2F = new List<long>();
            _flagsF = new List<int>();
            // Example: flags [1,2,1] prepared with flag 1 keep entries 0 and 2, giving Count 2.
            // Preparing with flag 0 copies only zero flags, which GetNextLine then skips entirely.
            for (int i = 0; i < _lineIds.Count; i++)
            {
                if (_flags[i] == flag)
                {
                    _lineIdsF.Add(_lineIds[i]);
                    _node1F.Add(_node1[i]);
                    _node2F.Add(_node2[i]);
                    _flagsF.Add(_flags[i]);
                }
            }
            Count = _lineIdsF.Count;
            _idx = -1;
        }

        public Line GetNextLine(out long nodestart, out long nodeend, out int idx)
        {
            // Steps past entries already consumed through GetLine, whether they were taken by this
            // cursor or fetched directly after a match search.
            do
            {
                _idx++;
            } while (_idx < Count && _flagsF[_idx] == 0);

            if (_idx < Count)
            {
                nodestart = NodeStart(_idx);
                nodeend = NodeEnd(_idx);
                idx = _idx;
                return GetLine(_idx);
            }
            // Past the end, all out values are 0 and the result is null.
            nodestart = 0;
            nodeend = 0;
            idx = 0;
            return null;
        }

        public Line GetLine(int line_idx)
        {
            var lineid = _lineIdsF[line_idx];
            var line = _connection.QueryVec<Line>($"SELECT * FROM Lines WHERE Id={lineid}").FirstOrDefault();
            // Marks the entry consumed even when the query finds no row.
            _flagsF[line_idx] = 0;
            return line;
        }

        public long NodeStart(int line_idx)
        {
            return _node1F[line_idx];
        }

        public long NodeEnd(int line_idx)
        {
            return _node2F[line_idx];
        }

        /// <summary>
        /// Looks only after idx, among unconsumed entries, for the first whose start node equals
        /// nodeid; returns 0 when none is found.
        /// </summary>
        public int LineIdxNodeMatchStart(int idx, long nodeid)
        {
            for (int i = idx + 1; i < Count; i++)
            {
                if (_flagsF[i] != 0 && _node1F[i] == nodeid)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same search as LineIdxNodeMatchStart, but compares the end node.
        /// </summary>
        public int LineIdxNodeMatchEnd(int idx, long nodeid)
        {
            for (int i = idx + 1; i < Count; i++)
            {
                if (_flagsF[i] != 0 && _node2F[i] == nodeid)
                {
                    return i;
                }
            }
            return 0;
        }
    }
}
