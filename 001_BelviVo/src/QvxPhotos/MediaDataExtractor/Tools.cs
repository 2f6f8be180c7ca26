/*
 * Fills a LanraVia.Db.Photo from metadata that MetadataExtractor reads from a file. ExifInfos
 * builds a text dump of selected tags and of all tags and sets the file size. It takes the capture
 * time, corrected by an Exif time-zone offset through GetTimezone and replaced by a GPS date when
 * one is present, and derives rotation from orientation. It also makes JPEG thumbnails from the
 * embedded Exif thumbnail and sets GPS altitude and coordinates through GetDegree. Any exception
 * stops the fill and is appended to photo.Info, and fields already set stay in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Imaging;
using kG;
using MetadataExtractor;
using JpegEncoder = kG.ImageCodec;

namespace QvxPhotos.MediaDataExtractor
{
    class Tools
    {
        public static void ExifInfos(string file, LanraVia.Db.Photo photo)
        {
            try
            {
                IReadOnlyList<MetadataExtractor.Directory> directories = MetadataExtractor.ImageMetadataReader.ReadMetadata(file);

                string info = "";
                string all = "";

                // Pairs of directory name and tag id; a tag is listed in info only when both parts
                // match one pair.
                List<Tuple<string, int>> taginfos = new List<Tuple<string, int>>();
                taginfos.Add(new Tuple<string, int>("Exif SubIFD", 33434)); //ExposureTime
                taginfos.Add(new Tuple<string, int>("Exif SubIFD", 33437)); //FNumber
                taginfos.Add(new Tuple<string, int>("Exif SubIFD", 34855)); //ISOSpeedRatings
                taginfos.Add(new Tuple<string, int>("Exif SubIFD", 37386)); //FocalLength 
                taginfos.Add(new Tuple<string, int>("Exif SubIFD", 37385)); //Flash
                taginfos.Add(new Tuple<string, int>("Exif IFD0", 306)); //DateTime
                taginfos.Add(new Tuple<string, int>("Exif SubIFD", 256)); //ImageWidth
                taginfos.Add(new Tuple<string, int>("Exif SubIFD", 257)); //ImageHeight
                taginfos.Add(new Tuple<string, int>("Exif SubIFD", 274)); //Orientation
                taginfos.Add(new Tuple<string, int>("Exif IFD0", 271)); //Make
                taginfos.Add(new Tuple<string, int>("Exif IFD0", 272)); //Model
                taginfos.Add(new Tuple<string, int>("Exif SubIFD", 42036)); //LensModel
                taginfos.Add(new Tuple<string, int>("Exif SubIFD", 270)); //ImageDescription
                taginfos.Add(new Tuple<string, int>("Exif SubIFD", 37393)); //ImageNumber

                foreach (var directory in directories)
                {
                    foreach (var tag in directory.Tags)
                    {
                        // Find returns null when no pair matches, so a non-null result marks a
                        // selected tag.
                        if (taginfos.Find(t => t.Item1 == tag.DirectoryName && t.Item2 == tag.Type) != null)
                        {
                            LanraVia.HelperX.AddLine(ref info, tag.Name + ": " + tag.Description);
                        }
                        // Every tag goes into the full listing, whether it was selected or not.
                        LanraVia.HelperX.AddLine(ref all, tag.DirectoryName + "   -   " + tag.Name + ": " + tag.Description);
                    }

                    // Each directory may also contain error messages
                    foreach (var error in directory.Errors)
                    {
                        LanraVia.HelperX.AddLine(ref all, "ERROR ===>   " + error);
                    }
                }

                //info, all in einem
                photo.Exif = file + (string.IsNullOrEmpty(info) ? "" : System.Environment.NewLine + System.Environment.NewLine + info)
                    + System.Environment.NewLine + System.Environment.NewLine + all;
                // Photo.Exif is made of the file path, a blank line, the selected tags if there
                // are any, another blank line and then the full listing.
                photo.SizeBytes = new FileInfo(file).Length;

                // FirstOrDefault yields null when the file has no directory of that type.
                var exifDir = directories.OfType<MetadataExtractor.Formats.Exif.ExifSubIfdDirectory>().FirstOrDefault();
                var ifd0 = directories.OfType<MetadataExtractor.Formats.Exif.ExifIfd0Directory>().FirstOrDefault();
                // Without an IFD0 directory the file's creation time is used and no orientation is
                // read.
                if (ifd0 != null)
                {
                    // The original capture time is preferred; subtracting its offset gives UTC,
                    // e.g. 12:00 with +2:00 becomes 10:00.
                    if (exifDir != null && exifDir.TryGetDateTime(MetadataExtractor.Formats.Exif.ExifDirectoryBase.TagDateTimeOriginal, out DateTime datetime))
                    {
                        photo.Datetime = datetime;
                        string offset = exifDir.GetDescription(MetadataExtractor.Formats.Exif.ExifDirectoryBase.TagTimeZoneOriginal); //e.g. +0:30
                        photo.Datetime -= GetTimezone(offset);
                    }
                    else if (ifd0.TryGetDateTime(MetadataExtractor.Formats.Exif.ExifDirectoryBase.TagDateTime, out DateTime datetime2))
                    {
                        photo.Datetime = datetime2;
                        // exifDir may be null on this branch, and ?. then passes null, so
                        // GetTimezone falls back to the default.
                        string offset = exifDir?.GetDescription(MetadataExtractor.Formats.Exif.ExifDirectoryBase.TagTimeZone);
                        photo.Datetime -= GetTimezone(offset);
                    }
                    if (ifd0.TryGetInt32(MetadataExtractor.Formats.Exif.ExifDirectoryBase.TagOrientation, out int orient) == true)
                    {
                        LanraVia.Db.PhotoDataExType dataEx = photo.PhotoDataEx;
                        // Maps orientation 8 to 90, 6 to 270, 3 to 180 and every other value to 0.
                        dataEx.Rotation = orient == 8 ? 90 : orient == 6 ? 270 : orient == 3 ? 180 : 0;
                        photo.PhotoDataEx = dataEx;
                    }
                }
                else photo.Datetime = new FileInfo(file).CreationTime;

                //Thumb
                var thumbDir = directories.OfType<MetadataExtractor.Formats.Exif.ExifThumbnailDirectory>().FirstOrDefault();
                if (thumbDir != null)
                {
                    // GetInt32 throws when a tag is absent, and the outer catch then records the
                    // message.
                    int offset = thumbDir.GetInt32(MetadataExtractor.Formats.Exif.ExifThumbnailDirectory.TagThumbnailOffset);
                    int length = thumbDir.GetInt32(MetadataExtractor.Formats.Exif.ExifThumbnailDirectory.TagThumbnailLength);
                    byte[] array = null;
                    using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        // The offset counts from the Exif block's TIFF header, in a JPEG after "Exif\0\0" in its APP1 segment.
                        var head = new byte[Math.Min(stream.Length, 0x10000)];
                        // Reads at most the first 0x10000 bytes, or the whole file if it is
                        // shorter, to look for the Exif marker.
                        stream.ReadExactly(head);
                        // A file starting with FF D8 is a JPEG, so the marker position plus its 6
                        // bytes is added, e.g. a marker at 24 and a stored offset of 8000 give a
                        // file offset of 8030.
                        if (head.Length > 2 && head[0] == 0xFF && head[1] == 0xD8) offset += head.AsSpan().IndexOf("Exif\0\0"u8) + 6;
                        // Out-of-range values leave array null, and then no thumbnails are made.
                        if (offset >= 0 && length > 0 && (long)offset + length <= stream.Length)
                        {
                            array = new byte[length];
                            stream.Seek(offset, SeekOrigin.Begin);
                            stream.Read(array, 0, length);
                        }
                    }
                    RasterImage q = array != null ? new RasterImage(array) : null;
                    // Thumbnails are made only when the constructed image has Pixels.
                    if (q != null && q.Pixels != null)
                    {
                        // An orientation in the thumbnail directory overrides the rotation taken
                        // from IFD0 before OY is applied.
                        if (thumbDir.TryGetInt32(MetadataExtractor.Formats.Exif.ExifDirectoryBase.TagOrientation, out int orient))
                        {
                            photo.PhotoDataEx.Rotation = orient == 8 ? 90 : orient == 6 ? 270 : orient == 3 ? 180 : 0;
                        }
                        q = q.OY(photo.PhotoDataEx.Rotation);
                        // Three JPEGs at quality 95; Symbol holds the Base64 text of the Thumb128
                        // bytes.
                        photo.Thumb512 = JpegEncoder.EncodeJpeg(q.Pixels, 95);
                        photo.Thumb128 = JpegEncoder.EncodeJpeg(q.mS(128).Pixels, 95);
                        photo.Thumb32 = JpegEncoder.EncodeJpeg(q.mS(32).Pixels, 95);
                        photo.Symbol = LanraVia.Extensions.ArrayToBase64String(photo.Thumb128);
                    }
                }

                var gpsDirectory = directories.OfType<MetadataExtractor.Formats.Exif.GpsDirectory>().FirstOrDefault();
                // The ?. makes a missing GPS directory compare as false.
                if (gpsDirectory?.TagCount > 0)
                {
                    if (gpsDirectory.TryGetDouble(MetadataExtractor.Formats.Exif.GpsDirectory.TagAltitude, out double altitude))
                    {
                        photo.Alt = altitude;
                    }
                    // A GPS date replaces whichever capture time was set above.
                    if (gpsDirectory.TryGetGpsDate(out var datetime))
                    {
                        photo.Datetime = datetime;
                    }
                    // A reference of S or W makes the decimal value negative.
                    photo.Lat = GetDegree(gpsDirectory, gpsDirectory.GetRationalArray(2), gpsDirectory.GetString(1) == "S");
                    photo.Lon = GetDegree(gpsDirectory, gpsDirectory.GetRationalArray(4), gpsDirectory.GetString(3) == "W");
                }
            }
            catch (Exception ex)
            {
                photo.Info += System.Environment.NewLine + ex.Message;
            }
        }

        /// <summary>
        /// Returns 0 when the array is null or does not hold exactly three values, or when the
        /// conversion throws; reading .Value of an empty result also throws and is caught.
        /// </summary>
        private static double GetDegree(MetadataExtractor.Directory directory, MetadataExtractor.Rational[] rationals, bool negative)
        {
            try
            {
                if (rationals == null || rationals.Length != 3) return 0;
                return MetadataExtractor.GeoLocation.DegreesMinutesSecondsToDecimal(rationals[0], rationals[1], rationals[2], negative).Value;
            }
            catch (Exception) { }
            return 0;
        }
        /// <summary>
        /// Parses a text such as +2:00 into 120 minutes or -5:30 into -330 minutes; for -0:30 the
        /// hour parses as 0, so the leading minus is checked on the text and gives -30.
        /// </summary>
        private static TimeSpan GetTimezone(string tz)
        {
            if (!string.IsNullOrEmpty(tz))
            {
                string[] plitter = tz.Split(':');
                if (plitter.Length == 2)
                {
                    if (int.TryParse(plitter[0], out int h) && int.TryParse(plitter[1], out int mi))
                    {
                        if (!plitter[0].TrimStart().StartsWith("-")) return TimeSpan.FromMinutes(h * 60 + mi);
                        return TimeSpan.FromMinutes(h * 60 - mi);
                    }
                }
            }
            // Empty, unsplittable or unparsable input falls back to the configured default hours,
            // or to 0 when no settings exist.
            return TimeSpan.FromHours(BelviVo.QvxApp.Settings != null ? BelviVo.QvxApp.Settings.PhotoSettings.DefaultTimeZoneHours : 0);
        }
    }
}
