// Replacement for ExifLibrary: finding the Exif (TIFF) block of a JPEG or TIFF file, reading the
// entries of its IFDs, and writing a JPEG whose Exif block carries a new GPS IFD (the rest of the
// block is kept byte for byte, so offsets into it stay valid).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ExifLibrary
{
    internal static class ExifSegment
    {
        private const ushort GpsPointerTag = 0x8825;
        private static readonly byte[] ExifHeader = { (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0 };

        /// <summary>
        /// An IFD entry; Value holds the value bytes in the byte order of the block they belong to.
        /// </summary>
        internal class Entry
        {
            public ushort Tag;
            public ushort Type;
            public uint Count;
            public byte[] Value;
        }

        /// <summary>
        /// A TIFF block inside a file: where it starts, how long it is and its byte order.
        /// </summary>
        internal class Block
        {
            public byte[] Data;
            public int Start;
            public int Length;
            public bool BigEndian;

            public ushort U16(int offset)
            {
                int p = Start + offset;
                return BigEndian ? (ushort)(Data[p] << 8 | Data[p + 1]) : (ushort)(Data[p + 1] << 8 | Data[p]);
            }

            public uint U32(int offset)
            {
                int p = Start + offset;
                return BigEndian
                    ? (uint)(Data[p] << 24 | Data[p + 1] << 16 | Data[p + 2] << 8 | Data[p + 3])
                    : (uint)(Data[p + 3] << 24 | Data[p + 2] << 16 | Data[p + 1] << 8 | Data[p]);
            }
        }

        public static int TypeSize(ushort type)
        {
            switch (type)
            {
                case 3:
                case 8:
                    return 2;
                case 4:
                case 9:
                case 11:
                    return 4;
                case 5:
                case 10:
                case 12:
                    return 8;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// The TIFF block of a TIFF file, or of the Exif APP1 segment of a JPEG; null without one.
        /// </summary>
        public static Block FindBlock(byte[] data, ImageFileFormat format)
        {
            int start = 0;
            int length = data.Length;
            if (format == ImageFileFormat.JPEG)
            {
                (int Position, int Length)? segment = FindExifSegment(data);
                if (segment == null)
                {
                    return null;
                }
                start = segment.Value.Position + 4 + ExifHeader.Length;
                length = segment.Value.Length - 2 - ExifHeader.Length;
            }
            if (length < 8 || !(data[start] == 'I' && data[start + 1] == 'I' || data[start] == 'M' && data[start + 1] == 'M'))
            {
                return null;
            }
            return new Block { Data = data, Start = start, Length = length, BigEndian = data[start] == 'M' };
        }

        /// <summary>
        /// Position of the Exif APP1 marker and the segment length (as its length field counts).
        /// </summary>
        private static (int Position, int Length)? FindExifSegment(byte[] data)
        {
            foreach ((int position, byte marker, int length) in Segments(data))
            {
                if (marker == 0xE1 && length >= 2 + ExifHeader.Length && data.Skip(position + 4).Take(ExifHeader.Length).SequenceEqual(ExifHeader))
                {
                    return (position, length);
                }
            }
            return null;
        }

        /// <summary>
        /// The JPEG marker segments before the image data: position of the marker, marker byte and
        /// length field.
        /// </summary>
        private static IEnumerable<(int Position, byte Marker, int Length)> Segments(byte[] data)
        {
            int p = 2;
            while (p + 4 <= data.Length && data[p] == 0xFF)
            {
                byte marker = data[p + 1];
                if (marker == 0xDA || marker == 0xD9)
                {
                    yield break;
                }
                if (marker == 0xFF)
                {
                    p++;
                    continue;
                }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    p += 2;
                    continue;
                }
                int length = data[p + 2] << 8 | data[p + 3];
                yield return (p, marker, length);
                p += 2 + length;
            }
        }

        /// <summary>
        /// Offset of the IFD that the IFD0 entry with the given tag points to; 0 without one.
        /// </summary>
        public static uint SubIfd(Block block, ushort pointerTag)
        {
            Entry pointer = ReadIfd(block, block.U32(4), out _).FirstOrDefault(e => e.Tag == pointerTag);
            return pointer == null ? 0 : block.U32(EntryValueOffset(block, block.U32(4), pointer.Tag));
        }

        public static uint GpsIfd(Block block)
        {
            return SubIfd(block, GpsPointerTag);
        }

        private static int EntryValueOffset(Block block, uint ifd, ushort tag)
        {
            int count = block.U16((int)ifd);
            for (int i = 0; i < count; i++)
            {
                int e = (int)ifd + 2 + i * 12;
                if (block.U16(e) == tag)
                {
                    return e + 8;
                }
            }
            return -1;
        }

        public static List<Entry> ReadIfd(Block block, uint ifd, out uint next)
        {
            List<Entry> entries = new List<Entry>();
            next = 0;
            if (ifd == 0 || ifd + 2 > block.Length)
            {
                return entries;
            }
            int count = block.U16((int)ifd);
            if (ifd + 2 + count * 12 + 4 > block.Length)
            {
                return entries;
            }
            for (int i = 0; i < count; i++)
            {
                int e = (int)ifd + 2 + i * 12;
                Entry entry = new Entry { Tag = block.U16(e), Type = block.U16(e + 2), Count = block.U32(e + 4) };
                long size = (long)TypeSize(entry.Type) * entry.Count;
                long at = size <= 4 ? e + 8 : block.U32(e + 8);
                if (at + size > block.Length)
                {
                    continue;
                }
                entry.Value = new byte[size];
                Array.Copy(block.Data, block.Start + at, entry.Value, 0, size);
                entries.Add(entry);
            }
            next = block.U32((int)ifd + 2 + count * 12);
            return entries;
        }

        /// <summary>
        /// The JPEG with its Exif block carrying the given GPS entries: appended to the existing
        /// block (IFD0 pointing to them), or in a new Exif segment when the file has none.
        /// </summary>
        public static byte[] WriteGps(byte[] jpeg, List<Entry> gps)
        {
            Block block = FindBlock(jpeg, ImageFileFormat.JPEG);
            List<byte> tiff;
            if (block != null)
            {
                tiff = jpeg.Skip(block.Start).Take(block.Length).ToList();
                Block own = new Block { Data = tiff.ToArray(), Start = 0, Length = tiff.Count, BigEndian = block.BigEndian };
                Pad(tiff);
                uint gpsoffset = (uint)tiff.Count;
                tiff.AddRange(BuildIfd(gps, gpsoffset, 0, own.BigEndian));
                uint ifd0 = own.U32(4);
                int pointer = EntryValueOffset(own, ifd0, GpsPointerTag);
                if (pointer >= 0)
                {
                    Put32(tiff, pointer, gpsoffset, own.BigEndian);
                }
                else
                {
                    List<Entry> entries = ReadIfd(own, ifd0, out uint next);
                    entries.Add(new Entry { Tag = GpsPointerTag, Type = 4, Count = 1, Value = U32Bytes(gpsoffset, own.BigEndian) });
                    Pad(tiff);
                    uint newifd0 = (uint)tiff.Count;
                    tiff.AddRange(BuildIfd(entries, newifd0, next, own.BigEndian));
                    Put32(tiff, 4, newifd0, own.BigEndian);
                }
            }
            else
            {
                tiff = new List<byte> { (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8 };
                Entry pointer = new Entry { Tag = GpsPointerTag, Type = 4, Count = 1, Value = U32Bytes(8 + 18, true) };
                tiff.AddRange(BuildIfd(new List<Entry> { pointer }, 8, 0, true));
                tiff.AddRange(BuildIfd(gps, 8 + 18, 0, true));
            }

            int seglength = 2 + ExifHeader.Length + tiff.Count;
            if (seglength > 0xFFFF)
            {
                throw new InvalidOperationException("The Exif data do not fit into one JPEG segment.");
            }

            using (MemoryStream ms = new MemoryStream())
            {
                (int Position, int Length)? old = FindExifSegment(jpeg);
                int insert = old?.Position ?? 2;
                if (old == null)
                {
                    (int Position, byte Marker, int Length) first = Segments(jpeg).FirstOrDefault();
                    if (first.Marker == 0xE0)
                    {
                        insert = first.Position + 2 + first.Length;
                    }
                }
                ms.Write(jpeg, 0, insert);
                ms.WriteByte(0xFF);
                ms.WriteByte(0xE1);
                ms.WriteByte((byte)(seglength >> 8));
                ms.WriteByte((byte)seglength);
                ms.Write(ExifHeader, 0, ExifHeader.Length);
                ms.Write(tiff.ToArray(), 0, tiff.Count);
                int rest = old == null ? insert : old.Value.Position + 2 + old.Value.Length;
                ms.Write(jpeg, rest, jpeg.Length - rest);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// An IFD placed at the given offset: entries sorted by tag, then the values longer than
        /// four bytes.
        /// </summary>
        private static List<byte> BuildIfd(List<Entry> entries, uint offset, uint next, bool bigEndian)
        {
            List<Entry> sorted = entries.OrderBy(e => e.Tag).ToList();
            List<byte> ifd = new List<byte>();
            List<byte> values = new List<byte>();
            uint valuesoffset = offset + 2 + (uint)sorted.Count * 12 + 4;
            ifd.AddRange(U16Bytes((ushort)sorted.Count, bigEndian));
            foreach (Entry e in sorted)
            {
                ifd.AddRange(U16Bytes(e.Tag, bigEndian));
                ifd.AddRange(U16Bytes(e.Type, bigEndian));
                ifd.AddRange(U32Bytes(e.Count, bigEndian));
                if (e.Value.Length <= 4)
                {
                    ifd.AddRange(e.Value);
                    ifd.AddRange(new byte[4 - e.Value.Length]);
                }
                else
                {
                    ifd.AddRange(U32Bytes(valuesoffset + (uint)values.Count, bigEndian));
                    values.AddRange(e.Value);
                    Pad(values);
                }
            }
            ifd.AddRange(U32Bytes(next, bigEndian));
            ifd.AddRange(values);
            return ifd;
        }

        private static void Pad(List<byte> data)
        {
            if (data.Count % 2 != 0)
            {
                data.Add(0);
            }
        }

        private static void Put32(List<byte> data, int offset, uint value, bool bigEndian)
        {
            byte[] bytes = U32Bytes(value, bigEndian);
            for (int i = 0; i < 4; i++)
            {
                data[offset + i] = bytes[i];
            }
        }

        public static byte[] U16Bytes(ushort value, bool bigEndian)
        {
            return bigEndian ? new[] { (byte)(value >> 8), (byte)value } : new[] { (byte)value, (byte)(value >> 8) };
        }

        public static byte[] U32Bytes(uint value, bool bigEndian)
        {
            byte[] bytes = { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
            if (!bigEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }
    }
}
