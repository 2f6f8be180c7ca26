// Replacement for ExifLibrary: a photo's Exif tags as ExifFile reads them (through
// MetadataExtractor) and the writing of its GPS tags back into a JPEG.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;

namespace ExifLibrary
{
    public class ImageFile
    {
        private const int GpsGroup = 3;

        private byte[] _data;

        private ImageFile()
        {
        }

        public ImageFileFormat Format { get; private set; }

        public ExifPropertyCollection Properties { get; } = new ExifPropertyCollection();

        /// <summary>
        /// The JPEG thumbnail stored in the Exif data; null without one.
        /// </summary>
        public byte[] Thumbnail { get; private set; }

        public static ImageFile FromFile(string filename)
        {
            ImageFile file = new ImageFile { _data = File.ReadAllBytes(filename) };
            byte[] d = file._data;
            if (d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8)
            {
                file.Format = ImageFileFormat.JPEG;
            }
            else if (d.Length > 8 && (d[0] == 'I' && d[1] == 'I' && d[2] == 42 && d[3] == 0 || d[0] == 'M' && d[1] == 'M' && d[2] == 0 && d[3] == 42))
            {
                file.Format = ImageFileFormat.TIFF;
            }
            else
            {
                return file;
            }
            file.Read();
            return file;
        }

        private void Read()
        {
            IReadOnlyList<MetadataExtractor.Directory> directories;
            using (MemoryStream ms = new MemoryStream(_data))
            {
                directories = ImageMetadataReader.ReadMetadata(ms);
            }

            ExifSegment.Block block = ExifSegment.FindBlock(_data, Format);
            Dictionary<ushort, ExifSegment.Entry> rawgps = block == null
                ? new Dictionary<ushort, ExifSegment.Entry>()
                : ExifSegment.ReadIfd(block, ExifSegment.GpsIfd(block), out _).GroupBy(e => e.Tag).ToDictionary(g => g.Key, g => g.First());

            foreach (MetadataExtractor.Directory directory in directories)
            {
                int group = directory is ExifIfd0Directory ? 1 : directory is ExifSubIfdDirectory ? 2 : directory is GpsDirectory ? GpsGroup
                    : directory is ExifInteropDirectory ? 4 : directory is ExifThumbnailDirectory ? 5 : 0;
                if (group == 0)
                {
                    continue;
                }
                foreach (Tag tag in directory.Tags)
                {
                    ExifProperty property = ToProperty((ExifTag)(group << 16 | tag.Type), tag.Name, directory.GetObject(tag.Type), tag.Description, group);
                    if (property == null)
                    {
                        continue;
                    }
                    if (group == GpsGroup && rawgps.TryGetValue((ushort)tag.Type, out ExifSegment.Entry raw))
                    {
                        property.Raw = raw;
                    }
                    Properties.Add(property);
                }
                if (directory is ExifThumbnailDirectory thumbs && block != null
                    && thumbs.TryGetInt32(ExifThumbnailDirectory.TagThumbnailOffset, out int offset)
                    && thumbs.TryGetInt32(ExifThumbnailDirectory.TagThumbnailLength, out int length)
                    && offset > 0 && length > 0 && offset + length <= block.Length)
                {
                    Thumbnail = new byte[length];
                    Array.Copy(_data, block.Start + offset, Thumbnail, 0, length);
                }
            }
        }

        /// <summary>
        /// Dates become ExifDateTime, single rationals ExifURational, rational triples
        /// UFraction32 arrays, bytes ExifByteArray, and a one-letter GPS text (a reference such as
        /// 'N') its byte.
        /// </summary>
        private static ExifProperty ToProperty(ExifTag tag, string name, object value, string text, int group)
        {
            switch (value)
            {
                case null:
                    return null;
                case Rational r when r.Numerator >= 0 && r.Denominator > 0 && r.Numerator <= uint.MaxValue && r.Denominator <= uint.MaxValue:
                    return new ExifURational(tag, name, new MathEx.UFraction32((uint)r.Numerator, (uint)r.Denominator), text);
                case Rational[] rs when rs.All(r => r.Numerator >= 0 && r.Denominator > 0 && r.Numerator <= uint.MaxValue && r.Denominator <= uint.MaxValue):
                    return new ExifProperty(tag, name, rs.Select(r => new MathEx.UFraction32((uint)r.Numerator, (uint)r.Denominator)).ToArray(), text);
                case byte[] bytes:
                    return new ExifByteArray(tag, name, bytes, text);
                case StringValue s:
                    string str = s.ToString().TrimEnd('\0', ' ');
                    if (group == GpsGroup && str.Length == 1)
                    {
                        return new ExifProperty(tag, name, (byte)str[0], text);
                    }
                    if (DateTime.TryParseExact(str, new[] { "yyyy:MM:dd HH:mm:ss", "yyyy:MM:dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                    {
                        return new ExifDateTime(tag, name, date, text);
                    }
                    return new ExifProperty(tag, name, str, text);
                default:
                    return new ExifProperty(tag, name, value, text);
            }
        }

        /// <summary>
        /// Writes the file with its GPS tags as they stand in Properties. Only a JPEG is written.
        /// </summary>
        public void Save(string filename)
        {
            // Only the GPS tags in Properties are written back, and only into a JPEG (a TIFF
            // throws here); ExifLibrary's Save writes all the properties and can also save TIFF
            // files.
            if (Format != ImageFileFormat.JPEG)
            {
                throw new InvalidOperationException("Only the Exif data of a JPEG file can be written.");
            }
            bool bigendian = ExifSegment.FindBlock(_data, Format)?.BigEndian ?? true;
            List<ExifSegment.Entry> gps = Properties.Where(p => (int)p.Tag >> 16 == GpsGroup)
                .Select(p => p.Raw ?? Encode(p, bigendian))
                .Where(e => e != null)
                .ToList();
            byte[] jpeg = ExifSegment.WriteGps(_data, gps);
            File.WriteAllBytes(filename, jpeg);
            _data = jpeg;
        }

        /// <summary>
        /// A new tag's entry: rationals as RATIONAL, a byte as a one-letter ASCII text.
        /// </summary>
        private static ExifSegment.Entry Encode(ExifProperty property, bool bigendian)
        {
            ushort tag = (ushort)((int)property.Tag & 0xFFFF);
            switch (property.Value)
            {
                case MathEx.UFraction32 f:
                    return new ExifSegment.Entry { Tag = tag, Type = 5, Count = 1, Value = Rational(new[] { f }, bigendian) };
                case MathEx.UFraction32[] fs:
                    return new ExifSegment.Entry { Tag = tag, Type = 5, Count = (uint)fs.Length, Value = Rational(fs, bigendian) };
                case byte b:
                    return new ExifSegment.Entry { Tag = tag, Type = 2, Count = 2, Value = new byte[] { b, 0 } };
                case string s:
                    byte[] ascii = Encoding.ASCII.GetBytes(s + "\0");
                    return new ExifSegment.Entry { Tag = tag, Type = 2, Count = (uint)ascii.Length, Value = ascii };
                default:
                    return null;
            }
        }

        private static byte[] Rational(MathEx.UFraction32[] values, bool bigendian)
        {
            return values.SelectMany(f => ExifSegment.U32Bytes(f.Numerator, bigendian).Concat(ExifSegment.U32Bytes(f.Denominator, bigendian))).ToArray();
        }
    }
}
