/*
 * Builds Photo records from image files and fills them in. Create sets the name and location
 * fields and applies the default photo style, and ProcessPhoto then reads EXIF data, looks up an
 * address from the coordinate and encodes JPEG thumbnails. Two static caches keyed by file path
 * hold decoded thumbnails and full bitmaps, so repeated LoadThumb and LoadImage calls for the same
 * photo skip decoding. LoadFromFile is the shared decoding step: it chooses between LibRaw, an Eto
 * bitmap and raw bytes by extension and settings. SelectionFromWps runs the same creation path for
 * waypoint links.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Portal;
using BelviVo;
using BelviVo.UI;
using BelviVo.UI.Icons;

namespace QvxPhotos
{
    public static class HelperPhotos
    {
        /// <summary>
        /// Keyed by path, '#' and requested size, so one photo can have several entries, e.g. one
        /// for size 32 and one for 128.
        /// </summary>
        private static ObjectCache<string, Eto.Drawing.Image> _thumbsCache = new ObjectCache<string, Image>(1000, "Thumbs");
        /// <summary>
        /// Keyed by path followed by True or False, so a full decode and a Thumb512 preview of the
        /// same file are cached separately.
        /// </summary>
        private static ObjectCache<string, Eto.Drawing.Bitmap> _cache = new ObjectCache<string, Eto.Drawing.Bitmap>(500, "FullPhotos");

        public static void Test()
        {
        }

        /// <summary>
        /// Only splits the path and applies the default photo style, and no file is opened, so EXIF
        /// fields and thumbnails stay empty until ProcessPhoto runs. Example: a path ending in
        /// trip\a.jpg gives Name a, Filename a.jpg, and Path set to its directory.
        /// </summary>
        public static Photo Create(string file)
        {
            var photo = new Photo
            {
                Name = Path.GetFileNameWithoutExtension(file),
                Drive = GetDrive(file),
                Path = Path.GetDirectoryName(file),
                Filename = Path.GetFileName(file),
            };
            DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.Photo, photo);
            return photo;
        }

        public static List<Photo> GetPhotosFolder(string folder)
        {
            var list = new List<Photo>();

            // Searches subfolders too, and only builds unprocessed Photo objects; EXIF data and
            // thumbnails need a separate processing step.
            var files = Directory.GetFiles(folder, AppResources.FileFilterPicture, SearchOption.AllDirectories);
            foreach (var file in files)
            {
                var photo = Create(file);
                list.Add(photo);
            }
            return list;
        }

        /// <summary>
        /// Awaits each photo in turn, so photos are processed one at a time in list order and the
        /// first exception stops the rest.
        /// </summary>
        private static async System.Threading.Tasks.Task ProcessPhotos(List<Photo> photos)
        {
            foreach (var photo in photos)
            {
                await ProcessPhoto(photo);
            }
        }

        public static async Task<Photo> CreatePhotoFull(string file)
        {
            var photo = Create(file);
            await ProcessPhoto(photo);
            return photo;
        }

        /// <summary>
        /// Anything not ending in jpg or jpeg, case ignored, counts as raw. a.JPG gives false,
        /// while a.png or a.nef gives true, so those files go through the LibRaw or Eto branch in
        /// LoadFromFile.
        /// </summary>
        public static bool IsRaw(string file)
        {
            var ext = Path.GetExtension(file).ToLower().Replace(".", "");
            if (ext == "jpg" || ext == "jpeg")
                return false;
            return true;
        }

        /// <summary>
        /// Reprocesses the Photo held in Mark, then saves the wrapper. The as cast gives null when
        /// Mark is not a Photo.
        /// </summary>
        public static async System.Threading.Tasks.Task RefreshPhoto(PhotoEx photoex)
        {
            await ProcessPhoto(photoex.Mark as Photo);
            await photoex.Save(true);
        }

        public static async System.Threading.Tasks.Task GetAddress(Photo photo)
        {

            // A search runs only for a coordinate that passes the check. A null result leaves the
            // four location fields as they were rather than clearing them.
            if (Coordinate.IsCoordinateOk(photo.Coordinate))
            {
                var address = await MultiSearch.SearchAddress(photo.Coordinate, 12);
                if (address != null)
                {
                    photo.Continent = address.Continent;
                    photo.CountryCode = address.CountryCode;
                    photo.Country = address.Country;
                    photo.City = address.City;
                }
            }
        }

        /// <summary>
        /// Returns null when the file does not exist. JPEG bytes go straight to RasterImage. Other
        /// extensions go through LibRaw when the setting is on, and otherwise through an Eto bitmap
        /// converted to a RasterImage.
        /// </summary>
        private static kG.RasterImage LoadFromFile(string file)
        {
            kG.RasterImage image = null;
            if (File.Exists(file))
            {
                if (IsRaw(file))
                {
                    if (QvxApp.Settings.PhotoSettings.UseLibRaw)
                        image = LibRAW.RawTools.RawToImage(file);
                    else
                        image = kG.EtoBitmapConverter.ToRasterImage(new Eto.Drawing.Bitmap(file));
                }
                else
                    image = new kG.RasterImage(File.ReadAllBytes(file));
            }
            return image;
        }

        private static async System.Threading.Tasks.Task ProcessPhoto(Photo photo)
        {
            try
            {
                // EXIF reading comes before GetAddress and the thumbnail step, which use
                // photo.Coordinate and photo.PhotoDataEx.Rotation.
                MediaDataExtractor.Tools.ExifInfos(photo.PathFile, photo);
                await GetAddress(photo);

                // создать уменьшенную картинку из полноразмерной, если нет уменьшенной
                if (QvxApp.Settings.PhotoSettings.PreviewSize > 0 || photo.Thumb32 == null)
                {
                    // The block runs when a preview size is configured or Thumb32 is missing, so
                    // with a positive setting the thumbnails are rebuilt on every pass. Thumb512
                    // is always rewritten here, but Thumb128, Thumb32 and Symbol are set only
                    // while Thumb128 is still null.
                    kG.RasterImage image;
                    if ((image = LoadFromFile(photo.PathFile)) != null)
                    {
                        // A PreviewSize of 0 or less falls back to 256; a setting of 1024 passes
                        // 1024 to mS.
                        int size = QvxApp.Settings.PhotoSettings.PreviewSize > 0 ? QvxApp.Settings.PhotoSettings.PreviewSize : 256;
                        var BB = image.mS(size);
                        BB = BB.OY(photo.PhotoDataEx.Rotation);
                        photo.Thumb512 = kG.ImageCodec.EncodeJpeg(BB.Pixels, 95);
                        if (photo.Thumb128 == null)
                        {
                            // The smaller sizes are derived from BB, the result after OY with the
                            // rotation, not from the original image, so whatever OY produced
                            // carries into all three encodings.
                            photo.Thumb128 = kG.ImageCodec.EncodeJpeg(BB.mS(128).Pixels, 95);
                            photo.Thumb32 = kG.ImageCodec.EncodeJpeg(BB.mS(32).Pixels, 95);
                            // Symbol holds the Thumb128 bytes as a Base64 string.
                            photo.Symbol = Extensions.ArrayToBase64String(photo.Thumb128);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged, so a failure in EXIF reading, address lookup
                // or encoding reaches the caller, and fields set before the failure stay set.
                throw;
            }
        }

        /// <summary>
        /// Ignores filename and returns the same drive name for every file.
        /// </summary>
        private static string GetDrive(string filename)
        {
            return "drive_images";
        }

        /// <summary>
        /// Picks a stored thumbnail by size: 32 or less uses Thumb32, 33 to 128 uses Thumb128, and
        /// anything larger uses Thumb512, so 64 reads Thumb128. Decode errors are swallowed and
        /// give null, and null is not cached, so a later call tries again.
        /// </summary>
        public static Eto.Drawing.Image LoadThumb(Photo photo, int size)
        {
            Image image = null;
            var key = photo.PathFile + "#" + size.ToString();
            if (_thumbsCache.TryGetValue(key, out image)) return image;

            try
            {
                if (size <= 32)
                    image = EtoHelper.ImageSmallFromImageBytes(photo.Thumb32, "", size);
                else if (size <= 128)
                    image = EtoHelper.ImageSmallFromImageBytes(photo.Thumb128, "", size);
                else
                    image = EtoHelper.ImageSmallFromImageBytes(photo.Thumb512, "", size);
            }
            catch (Exception)
            {
            }
            if (image != null)
                _thumbsCache.AddItem(key, image);
            return image;
        }

        private static Image CheckExifRotation(Photo photo, Image image)
        {
            return image;
        }

        /// <summary>
        /// Returns (bitmap, null) on success or a cache hit, and (null, message) when loading
        /// throws. Full mode decodes the file, applies OY when the rotation is non-zero, and flips
        /// before converting to a bitmap. Preview mode only decodes Thumb512. The work runs on a
        /// thread-pool task, and progress gets Start, then Completed or Fault.
        /// </summary>
        public static async Task<Tuple<Bitmap, string>> LoadImage(Photo photo, bool fullphoto,
            ReportProgressControl progress = null)
        {
            Bitmap bitmap = null;
            Tuple<Bitmap, string> result = null;
            var key = photo.PathFile + fullphoto.ToString();
            if (_cache.TryGetValue(key, out bitmap))
                return new Tuple<Bitmap, string>(bitmap, null);

            // Выполнить в потоке.
            await System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    progress?.ReportProgress(string.Format(AppResources.TextLoading, photo.Name),
                        eReportStatus.Start);

                    if (fullphoto)
                    {
                        kG.RasterImage image2 = LoadFromFile(photo.PathFile);
                        if (photo.PhotoDataEx.Rotation != 0)
                            image2 = image2.OY(photo.PhotoDataEx.Rotation);
                        // The flip with false, true happens on every full load, whatever the
                        // rotation.
                        image2.Flip(false, true);
                        bitmap = kG.EtoBitmapConverter.ToBitmap(image2.Pixels);
                    }
                    else
                        bitmap = new Bitmap(photo.Thumb512);

                    progress?.ReportProgress("", eReportStatus.Completed);
                }
                catch (Exception ex)
                {
                    result = new Tuple<Bitmap, string>(null, ex.Message);
                    progress?.ReportProgress(ex.Message, eReportStatus.Fault);
                }
            });
            // A bitmap produced inside the task replaces any error result and is cached. Failures
            // leave bitmap null, so they are never cached and the (null, message) result is
            // returned.
            if (bitmap != null)
            {
                result = new Tuple<Bitmap, string>(bitmap, null);
                _cache.AddItem(key, bitmap);
            }
            return result;
        }

        /// <summary>
        /// Создание выборки фотографий из выборки меток-вейпоинтов, считывая фотографии из файлов
        /// </summary>
        public static async Task<Selection> SelectionFromWps(Selection selection, ReportProgressDelegate reportprogress)
        {
            // Only waypoints with Links are read, and within each only links whose IsJpg is true;
            // each one gets a fully processed Photo, in order. count is the size of the whole
            // selection and p is read before it is incremented, so the first waypoint reports
            // 0/count. If CreatePhotoFull throws, the task faults and Completed is never reported.
            var photos = new Selection();
            int count = selection.Count;
            int p = 0;
            await System.Threading.Tasks.Task.Run(async () =>
            {
                foreach (var item in selection)
                {
                    if (item.Mark is Waypoint wp && wp.Links != null)
                    {
                        reportprogress(String.Format("Reading wp {0}/{1}, {2}", p++, count, wp.Name), eReportStatus.Start);
                        int i = 0;
                        foreach (var link in wp.Links)
                        {
                            if (link.IsJpg)  // только jpg могут быть
                            {
                                var photo = await CreatePhotoFull(link.Address);
                                photo.Info = wp.Info;
                                // Photos from one waypoint share its Info. The first keeps its
                                // file name and later ones get #1, #2, and so on, counting only
                                // jpg links.
                                photo.Name += i == 0 ? "" : "#" + i.ToString();
                                photos.Add(new PhotoEx(photo, null));
                                i++;
                            }
                        }
                    }
                }
            });
            reportprogress("", eReportStatus.Completed);
            return photos;
        }
    }
}
