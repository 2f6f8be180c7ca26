/*
 * Reads a FIT file into memory, checks its signature and walks its messages in order. Definition
 * messages fill a table of layouts keyed by local type, and each data message is decoded with the
 * layout its header names. Record messages with both coordinates become points appended to one
 * TrackEx. A timestamp found in any message carries forward as the base for later
 * compressed-header messages. ReadFit adds the track to Marks only when at least one point came
 * out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LanraVia.Db;

namespace QvFit
{
    /// <summary>
    /// Reads the records of a FIT activity file (the binary format of sports devices) as one track:
    /// position, altitude, speed, heart rate, cadence and temperature of each record message.
    /// </summary>
    public class FitManager
    {
        /// <summary>
        /// Global message number whose fields become points; other messages are read only for their
        /// timestamp field and otherwise stepped over.
        /// </summary>
        const int RecordMessage = 20;
        /// <summary>
        /// FIT stores angles as 32-bit semicircles, with 2^31 units making 180 degrees, so
        /// 1073741824 (2^30) gives 90 degrees.
        /// </summary>
        const double SemicirclesToDegrees = 180.0 / 2147483648.0;
        /// <summary>
        /// Time zero of FIT timestamps, which count seconds from here: timestamp 0 maps to this
        /// instant and 86400 to the next day.
        /// </summary>
        static readonly DateTime FitEpoch = new DateTime(1989, 12, 31, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Layout of one local message type as read from a definition message; data messages carry
        /// no field list of their own and are parsed only through this.
        /// </summary>
        class Definition
        {
            /// <summary>
            /// Set when the definition's architecture byte is 1; it governs the global number and
            /// every field value of the matching data messages.
            /// </summary>
            public bool BigEndian;
            public int GlobalNumber;
            /// <summary>
            /// Field number and byte size in definition order; the base-type byte after each pair
            /// is not kept.
            /// </summary>
            public List<(int Number, int Size)> Fields = new List<(int, int)>();
            /// <summary>
            /// Total bytes of developer fields, stepped over as one block after the regular fields.
            /// </summary>
            public int DeveloperSize;
        }

        /// <summary>
        /// Grows by one track for each ReadFit that yields points; earlier entries stay, so reading
        /// several files collects them all.
        /// </summary>
        public List<IMarkEx> Marks { get; } = new List<IMarkEx>();

        /// <summary>
        /// The whole file is read before any decoding; the decode itself runs synchronously once
        /// the bytes are in.
        /// </summary>
        public async Task ReadFit(string file)
        {
            var bytes = await File.ReadAllBytesAsync(file);
            // The track takes its name from the file name without extension, so ride.fit gives
            // ride.
            var track = new TrackEx(new Track { Name = Path.GetFileNameWithoutExtension(file), Info = "" }, null);
            // A file with no positioned record adds nothing, and an InvalidDataException from Read
            // leaves Marks unchanged as well.
            if (Read(bytes, track) > 0)
                Marks.Add(track);
        }

        /// <summary>
        /// Decodes the data records after the file header and adds a track point for each record
        /// message with a position; returns the number of points added.
        /// </summary>
        static int Read(byte[] bytes, TrackEx track)
        {
            // Anything shorter than 12 bytes is rejected before the signature bytes are indexed.
            if (bytes.Length < 12 || bytes[8] != '.' || bytes[9] != 'F' || bytes[10] != 'I' || bytes[11] != 'T')
                throw new InvalidDataException("No FIT file");
            // Data starts right after the header, whose length is its own first byte.
            int headersize = bytes[0];
            // End is clipped to the array: a declared size of 1000 with a 14-byte header in a
            // 600-byte file stops at 600 instead of 1014.
            long end = Math.Min(bytes.Length, headersize + (long)BitConverter.ToUInt32(bytes, 4));
            int pos = headersize;
            // Indexed by the local type in the low four bits of a normal header, so up to 16
            // layouts are live at once; a new definition for a type replaces the old one.
            var definitions = new Definition[16];
            // Last full timestamp seen in any message; compressed headers add their offset to it.
            uint lasttimestamp = 0;
            int count = 0;
            bool first = true;

            while (pos < end)
            {
                byte header = bytes[pos++];
                // Bit 7 marks a compressed timestamp header; bit 6 with bit 7 clear marks a
                // definition; neither marks a normal data message.
                if ((header & 0x80) != 0)
                {
                    // compressed timestamp header: the low five bits of the time, from the last full timestamp
                    var def = definitions[(header >> 5) & 0x03];
                    // Rollover example: last 0x11E has low bits 30; offset 2 gives 0x100 + 2 =
                    // 0x102, and since 2 < 30 another 0x20 makes 0x122, four seconds later.
                    uint offset = (uint)(header & 0x1F);
                    uint timestamp = (lasttimestamp & 0xFFFFFFE0) + offset;
                    if (offset < (lasttimestamp & 0x1F))
                        timestamp += 0x20;
                    lasttimestamp = timestamp;
                    // The computed time is passed in, so the point gets it even without its own
                    // field 253.
                    pos = ReadData(bytes, pos, def, ref lasttimestamp, track, ref first, ref count, timestamp);
                }
                else if ((header & 0x40) != 0)
                {
                    var def = new Definition();
                    // The byte after the header is reserved; the one after that is the
                    // architecture.
                    pos++; // reserved
                    def.BigEndian = bytes[pos++] == 1;
                    // The global number follows the architecture's byte order: bytes 0x14 0x00
                    // give 20 in little-endian and 5120 in big-endian.
                    def.GlobalNumber = def.BigEndian ? (bytes[pos] << 8) | bytes[pos + 1] : bytes[pos] | (bytes[pos + 1] << 8);
                    pos += 2;
                    int fields = bytes[pos++];
                    for (int i = 0; i < fields; i++, pos += 3)
                        def.Fields.Add((bytes[pos], bytes[pos + 1]));
                    // Bit 5 of a definition header announces developer fields; only their sizes
                    // are summed, so their data can be stepped over.
                    if ((header & 0x20) != 0)
                    {
                        int devfields = bytes[pos++];
                        for (int i = 0; i < devfields; i++, pos += 3)
                            def.DeveloperSize += bytes[pos + 1];
                    }
                    definitions[header & 0x0F] = def;
                }
                else
                {
                    // Normal data messages pass null, so their points are timed only by their own
                    // field 253.
                    pos = ReadData(bytes, pos, definitions[header & 0x0F], ref lasttimestamp, track, ref first, ref count, null);
                }
            }
            // Counts points added, not messages read.
            return count;
        }

        /// <summary>
        /// Reads one data message starting at pos and returns the position after it, always
        /// advancing by the definition's full size so the next header lines up even when fields are
        /// ignored.
        /// </summary>
        static int ReadData(byte[] bytes, int pos, Definition def, ref uint lasttimestamp, TrackEx track, ref bool first, ref int count, uint? timestamp)
        {
            if (def == null)
                throw new InvalidDataException("FIT data message without definition");

            // Nullable, so a record with no usable position or with only one coordinate adds no
            // point.
            long? lat = null, lon = null;
            double? alt = null, speed = null;
            int heartrate = 0, cadence = 0;
            float temperature = 0;
            foreach (var field in def.Fields)
            {
                // Every field is first read as unsigned: little-endian bytes 0x34 0x12 of a 2-byte
                // field give 0x1234.
                ulong value = Unsigned(bytes, pos, field.Size, def.BigEndian);
                // Missing unsigned values have all bits set, e.g. 0xFF for one byte and 0xFFFF for
                // two.
                bool valid = value != Invalid(field.Size);
                // Field 253 is taken from any message type, so a non-record message can move the
                // base for later compressed timestamps.
                if (field.Number == 253 && field.Size == 4 && valid)
                {
                    lasttimestamp = (uint)value;
                    timestamp = (uint)value;
                }
                // The signed fields (position, temperature) are invalid at 0x7F..., checked in their cases.
                else if (def.GlobalNumber == RecordMessage && (valid || field.Number is 0 or 1 or 13))
                {
                    switch (field.Number)
                    {
                        // 0x7FFFFFFF is the signed 32-bit invalid value; the casts reinterpret the
                        // bits as signed, so 0xFFFFFFFF becomes -1 instead of being dropped.
                        case 0: if (field.Size == 4 && value != 0x7FFFFFFF) lat = (int)(uint)value; break;
                        case 1: if (field.Size == 4 && value != 0x7FFFFFFF) lon = (int)(uint)value; break;
                        // Field 78 wins over field 2 in either order, since 2 writes only while
                        // alt is empty and 78 always overwrites; 2600 gives 2600 / 5 - 500 = 20 m.
                        case 2: if (alt == null) alt = value / 5.0 - 500; break;
                        case 78: alt = value / 5.0 - 500; break;
                        case 3: heartrate = (int)value; break;
                        case 4: cadence = (int)value; break;
                        // Same rule as altitude, with field 73 winning; 5000 gives 5.0 m/s.
                        case 6: if (speed == null) speed = value / 1000.0; break;
                        case 73: speed = value / 1000.0; break;
                        // One signed byte whose invalid value is 0x7F; 0xFE becomes -2.
                        case 13: if (value != 0x7F) temperature = (sbyte)(byte)value; break;
                    }
                }
                pos += field.Size;
            }
            pos += def.DeveloperSize;

            // Non-record messages and records without both coordinates are consumed but produce
            // nothing.
            if (def.GlobalNumber == RecordMessage && lat != null && lon != null)
            {
                // Missing altitude and speed become 0, heart rate, cadence and temperature stay 0
                // when absent, and a message with no time gets DateTime.MinValue.
                track.Track.AddPoint(new Trackpoint
                {
                    Info = "",
                    Lat = lat.Value * SemicirclesToDegrees,
                    Lon = lon.Value * SemicirclesToDegrees,
                    Alt = alt ?? 0,
                    // FIT's speed is in m/s; the program's point speeds are in km/h.
                    Speed = (speed ?? 0) * 3.6,
                    HeartBeatsPerMinute = heartrate,
                    StepsPerMinute = cadence,
                    Temperature = temperature,
                    Datetime = timestamp.HasValue ? FitEpoch.AddSeconds(timestamp.Value) : DateTime.MinValue,
                    Fp = first,
                });
                // Only the track's first point carries Fp = true.
                first = false;
                count++;
            }
            return pos;
        }

        /// <summary>
        /// Builds the value most significant byte first; sizes above 8 give 0 because they don't
        /// fit a ulong, and size 0 also gives 0.
        /// </summary>
        static ulong Unsigned(byte[] bytes, int pos, int size, bool bigendian)
        {
            if (size > 8)
                return 0;
            ulong value = 0;
            for (int i = 0; i < size; i++)
            {
                // Little-endian fields are read from the last byte backwards, so the same shift
                // loop still builds the value high byte first.
                int b = bigendian ? bytes[pos + i] : bytes[pos + size - 1 - i];
                value = (value << 8) | (uint)b;
            }
            return value;
        }

        static ulong Invalid(int size)
        {
            // Size 8 or more saturates to ulong.MaxValue, since C# masks a 64-bit shift count to 0
            // and 1UL << 64 would give 1, not 0; size 0 gives 0, so an empty field reads as
            // invalid.
            return size >= 8 ? ulong.MaxValue : (1UL << (size * 8)) - 1;
        }
    }
}
