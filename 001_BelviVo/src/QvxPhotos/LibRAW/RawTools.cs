/*
 * Turns camera raw files into pixels through the LibRaw native library, reached through RAWLib. On
 * success each routine makes its calls in the same order on one native handle: libraw_init, any
 * libraw_set_* options, libraw_open_file, libraw_unpack and libraw_dcraw_process. It then calls
 * libraw_dcraw_make_mem_image for an in-memory bitmap, libraw_dcraw_ppm_tiff_writer for a file, or
 * both, and ends with libraw_close. RawToImage returns the decoded pixels as a RasterImage.
 * WriteTiffFile and Main_0 are console routines, and Main_0 also prints library, camera, lens and
 * output details and saves JPEG and TIFF copies next to the input.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Imaging;
using kG;

namespace QvxPhotos.LibRAW
{
    /// <summary>
    /// Holds only static methods, and each one creates its own LibRaw handle and closes it before
    /// leaving, so calls share no state.
    /// </summary>
    class RawTools
    {
        /// <summary>
        /// Decodes the raw file with linear demosaicing and returns a RasterImage of the processed
        /// width and height. An open failure is thrown as an Exception carrying LibRaw's error
        /// text, and the finally block releases the native memory whether decoding succeeds or
        /// throws.
        /// </summary>
        public static RasterImage RawToImage(string file)
        {
            // Both pointers start as IntPtr.Zero because the finally block passes them to LibRaw
            // even when an earlier step throws before they are assigned.
            IntPtr ptrImage = IntPtr.Zero;
            IntPtr imagePtr = IntPtr.Zero;
            RasterImage rimage;
            try
            {
                ptrImage = RAWLib.libraw_init(RAWLib.LibRaw_init_flags.LIBRAW_OPTIONS_NONE);
                // Processing options belong to the handle and are read later by
                // libraw_dcraw_process, so they can be set before the file is opened.
                RAWLib.libraw_set_demosaic(ptrImage, RAWLib.LibRaw_interpolation_quality.LINEAR);
                // A non-zero result means the open failed, and libraw_strerror turns that code
                // into a native ANSI string for the message.
                RAWLib.LibRaw_errors ret = RAWLib.libraw_open_file(ptrImage, file); //Open file
                if (ret != 0)
                {
                    throw new Exception("ERROR! :" + Marshal.PtrToStringAnsi(RAWLib.libraw_strerror(ret)));
                }

                ret = RAWLib.libraw_unpack(ptrImage);
                ret = RAWLib.libraw_dcraw_process(ptrImage);

                int iErrorCode = 0;
                // Returns a pointer to a native libraw_processed_image_t whose header is followed
                // by the pixel bytes, and reports problems through iErrorCode.
                imagePtr = RAWLib.libraw_dcraw_make_mem_image(ptrImage, ref iErrorCode);
                // PtrToStructure copies only the header fields, so the data array is resized to
                // data_size and filled from the native address at the offset of the data field.
                RAWLib.libraw_processed_image_t image = Marshal.PtrToStructure<RAWLib.libraw_processed_image_t>(imagePtr);
                Array.Resize(ref image.data, (int)image.data_size);
                Marshal.Copy(imagePtr + (int)Marshal.OffsetOf(typeof(RAWLib.libraw_processed_image_t), "data"), image.data, 0, (int)image.data_size);

                // Padding appended after every row, with width % 4 bytes, e.g. 0 bytes for a width
                // of 6000 and 1 byte for a width of 4001.
                byte[] lineEnd = new byte[image.width % 4];

                // Bytes per unpadded row; bits / 8 is integer division, so 6000 pixels with 3
                // colours at 8 bits give 6000 * 3 * 1 = 18000.
                int cbStride = image.width * image.colors * (image.bits / 8);
                byte[] scanline = new byte[cbStride];

                List<byte> bytes = new List<byte>();
                // Rows are copied one at a time so the padding bytes can be inserted after each of
                // them.
                for (int i = 0; i < image.height; i++)
                {
                    Buffer.BlockCopy(image.data, cbStride * i, scanline, 0, cbStride);
                    bytes.AddRange(scanline);
                    bytes.AddRange(lineEnd);
                }

                rimage = new RasterImage((int)image.width, (int)image.height);
                // The pixel buffer of the new image stays locked only inside this using block, and
                // disposing dBmp ends the lock.
                using (mCw<Pixel<byte>> dBmp = BufferFactory.Lock<Pixel<byte>>(rimage.Pixels))
                {
                    IntPtr bmpData = dBmp.ImageData;
                    // Copies data_size bytes, counted from the start of the row list, into the
                    // locked pixel memory.
                    System.Runtime.InteropServices.Marshal.Copy(bytes.ToArray(), 0, bmpData, (int)image.data_size);
                }
                // The flip runs on the filled image after the lock has been released.
                rimage.Flip(false, true);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Frees the processed image first and then closes the handle that produced it.
                RAWLib.libraw_dcraw_clear_mem(imagePtr);
                RAWLib.libraw_close(ptrImage);
            }

            return rimage;
        }


        /// <summary>
        /// Decodes one fixed raw file path and writes a TIFF beside it through LibRaw's own writer,
        /// without any managed image code. An open failure is printed, and the handle is closed
        /// before returning.
        /// </summary>
        public static void WriteTiffFile()
        {
            IntPtr ptrImage = RAWLib.libraw_init(RAWLib.LibRaw_init_flags.LIBRAW_OPTIONS_NONE);
            // The TIFF output format is set on the handle before processing so that the writer
            // call below uses it.
            RAWLib.libraw_set_output_tif(ptrImage, RAWLib.LibRaw_output_formats.TIFF);
            RAWLib.libraw_set_no_auto_bright(ptrImage, 0);

            string inputFile = @"d:\fotos\raw\XDG_0033_L.ARW";

            RAWLib.LibRaw_errors ret = RAWLib.libraw_open_file(ptrImage, inputFile);
            if (ret != 0)
            {
                Console.WriteLine("ERROR! :" + Marshal.PtrToStringAnsi(RAWLib.libraw_strerror(ret)));
                RAWLib.libraw_close(ptrImage);
                return;
            }

            ret = RAWLib.libraw_unpack(ptrImage);
            ret = RAWLib.libraw_dcraw_process(ptrImage);

            // Builds the output name by replacing the extension text, e.g. name.ARW becomes
            // name.tiff.
            string outputFile = inputFile.Replace(System.IO.Path.GetExtension(inputFile), ".tiff");
            // The writer works from the processed data kept in the handle, so unpack and process
            // must have run first.
            ret = RAWLib.libraw_dcraw_ppm_tiff_writer(ptrImage, outputFile);

            RAWLib.libraw_close(ptrImage); // Close libraw and release resources
            // Waits for a key press so the console output stays visible.
            Console.ReadKey();
        }


        /// <summary>
        /// Console routine that prints the library version and capabilities, the first ten camera
        /// list entries, image sizes, decoder info and iparams, imgother and lensinfo metadata. It
        /// then decodes with the options set below and saves a JPEG through System.Drawing and a
        /// TIFF through LibRaw.
        /// </summary>
        static void Main_0(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;

            args = new string[] { @"d:\fotos\raw\XDG_0033_L.ARW" };

            // With no argument or a missing input file it prints a message and ends the process
            // with exit code 0 before any native handle exists.
            if (args.Length == 0)
            {
                Console.WriteLine("No file as input");
                Console.WriteLine("Usage: " + System.Reflection.Assembly.GetExecutingAssembly().Location + " image_file");
                Environment.Exit(0);
            }

            if (!System.IO.File.Exists(args[0]))
            {
                Console.WriteLine("Input file does not exist: " + args[0]);
                Environment.Exit(0);
            }

            IntPtr ptrImage = RAWLib.libraw_init(RAWLib.LibRaw_init_flags.LIBRAW_OPTIONS_NONE);
            {
                Console.WriteLine("\nlibraw_version -> {0}", Marshal.PtrToStringAnsi(RAWLib.libraw_version()));
                Console.WriteLine("libraw_versionNumber -> {0}", RAWLib.libraw_versionNumber());
                Console.WriteLine("libraw_capabilities -> {0}", RAWLib.libraw_capabilities());
                Console.WriteLine("libraw_cameraCount -> {0}", RAWLib.libraw_cameraCount());
                Console.WriteLine("MAX_CAMERAS -> {0}\n", 10);

                // The camera list is a native array of string pointers, and entry i is read 8
                // bytes further on each time.
                IntPtr myListPtr = RAWLib.libraw_cameraList();
                for (int i = 0; i < 10; i++)
                    Console.WriteLine(Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(myListPtr, 8 * i)));
            }
            // These setters change only the handle's processing parameters, which
            // libraw_dcraw_process applies later.
            RAWLib.libraw_set_bright(ptrImage, 1.0f);
            RAWLib.libraw_set_demosaic(ptrImage, RAWLib.LibRaw_interpolation_quality.VNG);
            RAWLib.libraw_set_fbdd_noiserd(ptrImage, RAWLib.LibRaw_FBDD_noise_reduction.FULL_FBDD);
            RAWLib.libraw_set_gamma(ptrImage, 0, 1.0f);
            RAWLib.libraw_set_highlight(ptrImage, RAWLib.LibRaw_highlight_mode.CLIP);
            RAWLib.libraw_set_no_auto_bright(ptrImage, 0);
            // Asks for 8 bits per sample, which the 24-bit bitmap built later relies on.
            RAWLib.libraw_set_output_bps(ptrImage, RAWLib.LibRaw_output_bps.BPS8);
            RAWLib.libraw_set_output_color(ptrImage, RAWLib.LibRaw_output_color.RAW);
            RAWLib.libraw_set_output_tif(ptrImage, RAWLib.LibRaw_output_formats.TIFF);
            RAWLib.libraw_set_user_mul(ptrImage, 0, 1.5f);

            // Progress callback that prints a stage name only on iteration 0 of each stage;
            // returning 0 lets processing continue.
            RAWLib.libraw_set_progress_handler(ptrImage, (unused_data, state, iter, expected) =>
            {
                if (iter == 0)
                {
                    string lol = Marshal.PtrToStringAnsi(RAWLib.libraw_strprogress(state));
                    Console.WriteLine("libraw_set_progress_handler -> {0} (expected {1})", lol, expected);
                }
                return 0;
            }, IntPtr.Zero);

            RAWLib.LibRaw_errors ret = RAWLib.libraw_open_file(ptrImage, args[0]);
            if (ret != 0)
            {
                Console.WriteLine("ERROR! :" + Marshal.PtrToStringAnsi(RAWLib.libraw_strerror(ret)));
                RAWLib.libraw_close(ptrImage);
                return;
            }

            Console.WriteLine("libraw_get_raw_width: " + RAWLib.libraw_get_raw_width(ptrImage));
            Console.WriteLine("libraw_get_raw_height: " + RAWLib.libraw_get_raw_height(ptrImage));
            Console.WriteLine("libraw_get_iwidth: " + RAWLib.libraw_get_iwidth(ptrImage));
            Console.WriteLine("libraw_get_iheight: " + RAWLib.libraw_get_iheight(ptrImage));

            {
                // Decoder info is filled into unmanaged memory allocated here, copied into a
                // managed struct and then freed.
                IntPtr decoderInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf<RAWLib.libraw_decoder_info_t>());
                ret = RAWLib.libraw_get_decoder_info(ptrImage, decoderInfoPtr);
                RAWLib.libraw_decoder_info_t decoder_info = Marshal.PtrToStructure<RAWLib.libraw_decoder_info_t>(decoderInfoPtr);
                Console.WriteLine("decoder_name: " + decoder_info.decoder_name);
                Console.WriteLine("decoder_flags: " + decoder_info.decoder_flags.ToString());
                Marshal.FreeHGlobal(decoderInfoPtr);
            }


            Console.WriteLine("=== iparams ===");
            // Each getter returns a pointer into data held by the handle, and PtrToStructure
            // copies it into a managed struct for printing.
            var iparams = Marshal.PtrToStructure<RAWLib.libraw_iparams_t>(RAWLib.libraw_get_iparams(ptrImage));
            Console.WriteLine("guard: " + iparams.guard);
            Console.WriteLine("make: " + iparams.make);
            Console.WriteLine("model: " + iparams.model);
            Console.WriteLine("software: " + iparams.software);
            Console.WriteLine("normalized_make: " + iparams.normalized_make);
            Console.WriteLine("normalized_model: " + iparams.normalized_model);
            Console.WriteLine("maker_index: " + iparams.maker_index);
            Console.WriteLine("raw_count: " + iparams.raw_count);
            Console.WriteLine("dng_version: " + iparams.dng_version);
            Console.WriteLine("is_foveon: " + iparams.is_foveon);
            Console.WriteLine("colors: " + iparams.colors);
            Console.WriteLine("filters: " + iparams.filters);
            Console.WriteLine("cdesc: " + iparams.cdesc);
            Console.WriteLine("xmplen: " + iparams.xmplen);

            Console.WriteLine("=== imgother ===");
            var imgother = Marshal.PtrToStructure<RAWLib.libraw_imgother_t>(RAWLib.libraw_get_imgother(ptrImage));
            Console.WriteLine("iso_speed: " + imgother.iso_speed);
            Console.WriteLine("shutter: " + imgother.shutter);
            Console.WriteLine("aperture: " + imgother.aperture);
            Console.WriteLine("focal_len: " + imgother.focal_len);
            // The timestamp counts seconds from 1970-01-01; that DateTime has an unspecified kind,
            // so ToLocalTime treats it as UTC, e.g. 86400 becomes 1970-01-02 00:00 UTC shifted to
            // local time.
            DateTime my = new DateTime(1970, 1, 1);
            my = my.AddSeconds(imgother.timestamp);
            DateTime theDate = my.ToLocalTime();
            Console.WriteLine("timestamp: " + theDate.ToString("yyyy-MM-dd HH:mm:ss"));
            Console.WriteLine("shot_order: " + imgother.shot_order);
            Console.WriteLine("desc: " + imgother.desc);
            Console.WriteLine("artist: " + imgother.artist);
            Console.WriteLine("analogbalance: " + imgother.analogbalance[0]);

            Console.WriteLine("=== lensinfo ===");
            var lensinfo = Marshal.PtrToStructure<RAWLib.libraw_lensinfo_t>(RAWLib.libraw_get_lensinfo(ptrImage));
            Console.WriteLine("MinFocal: " + lensinfo.MinFocal);
            Console.WriteLine("MaxFocal: " + lensinfo.MaxFocal);
            Console.WriteLine("MaxAp4MinFocal: " + lensinfo.MaxAp4MinFocal);
            Console.WriteLine("MaxAp4MaxFocal: " + lensinfo.MaxAp4MaxFocal);
            Console.WriteLine("EXIF_MaxAp: " + lensinfo.EXIF_MaxAp);
            Console.WriteLine("LensMake: " + lensinfo.LensMake);
            Console.WriteLine("Lens: " + lensinfo.Lens);
            Console.WriteLine("LensSerial: " + lensinfo.LensSerial);
            Console.WriteLine("InternalLensSerial: " + lensinfo.InternalLensSerial);
            Console.WriteLine("FocalLengthIn35mmFormat: " + lensinfo.FocalLengthIn35mmFormat);
            Console.WriteLine("makernotes.Lens: " + lensinfo.makernotes.Lens);

            {
                // Unlike RawToImage, this path checks the unpack and image-creation results and
                // closes the handle before returning on failure.
                ret = RAWLib.libraw_unpack(ptrImage);
                if (ret != 0)
                {
                    Console.WriteLine("ERROR! :" + Marshal.PtrToStringAnsi(RAWLib.libraw_strerror(ret)));
                    RAWLib.libraw_close(ptrImage);
                    return;
                }

                ret = RAWLib.libraw_dcraw_process(ptrImage);

                int iErrorCode = 0;
                IntPtr image2Ptr = RAWLib.libraw_dcraw_make_mem_image(ptrImage, ref iErrorCode);
                if (iErrorCode != 0)
                {
                    Console.WriteLine("ERROR! :" + Marshal.PtrToStringAnsi(RAWLib.strerror(iErrorCode)));
                    RAWLib.libraw_close(ptrImage);
                    return;
                }

                RAWLib.libraw_processed_image_t image = Marshal.PtrToStructure<RAWLib.libraw_processed_image_t>(image2Ptr);
                Console.WriteLine("type: " + image.type.ToString());
                Console.WriteLine("height: " + image.height.ToString());
                Console.WriteLine("width: " + image.width.ToString());
                Console.WriteLine("colors: " + image.colors.ToString());
                Console.WriteLine("bits: " + image.bits.ToString());
                Console.WriteLine("data_size: " + image.data_size.ToString());
                // Prints the size expected from the header for comparison with data_size, e.g.
                // 4000 * 6000 * 3 * 1 = 72000000.
                Console.WriteLine("w*h*colour*(bits/8)= " + (image.height * image.width * image.colors * (image.bits / 8)).ToString());

                Array.Resize(ref image.data, (int)image.data_size);
                Marshal.Copy(image2Ptr + (int)Marshal.OffsetOf(typeof(RAWLib.libraw_processed_image_t), "data"), image.data, 0, (int)image.data_size);

                byte[] lineEnd = new byte[image.width % 4];  //BMP images are aligned to 32 bit. Better to do this once here then for every line. Lucky us, lineend lenth is always the same.
                int cbStride = image.width * image.colors * (image.bits / 8);   // width * colors 
                byte[] scanline = new byte[cbStride];

                List<byte> bytes = new List<byte>();
                for (int i = 0; i < image.height; i++)
                {
                    Buffer.BlockCopy(image.data, cbStride * i, scanline, 0, cbStride);
                    // Swaps bytes 0 and 2 of each 3-byte pixel, because Format24bppRgb stores
                    // pixels in memory as blue, green, red, e.g. (200, 100, 50) becomes (50, 100,
                    // 200); the p + 2 test skips a partial triple at the row end.
                    for (int p = 0; p + 2 < cbStride; p += 3)
                    {
                        byte t = scanline[p];
                        scanline[p] = scanline[p + 2];
                        scanline[p + 2] = t;
                    }
                    bytes.AddRange(scanline);
                    bytes.AddRange(lineEnd);
                }

                // The native image can be freed once the row list holds its bytes, and the handle
                // keeps its processed data for the TIFF writer below.
                RAWLib.libraw_dcraw_clear_mem(image2Ptr);

                var myRawImage = new System.Drawing.Bitmap((int)image.width, (int)image.height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                System.Drawing.Imaging.BitmapData bmpData = myRawImage.LockBits(new System.Drawing.Rectangle(0, 0, myRawImage.Width, myRawImage.Height),
                                                                       System.Drawing.Imaging.ImageLockMode.ReadWrite,
                                                                       myRawImage.PixelFormat);
                // The bytes must be copied before UnlockBits, and the bitmap must be unlocked
                // before Save.
                Marshal.Copy(bytes.ToArray(), 0, bmpData.Scan0, (int)image.data_size);
                myRawImage.UnlockBits(bmpData);

                string jpg1 = args[0].Replace(System.IO.Path.GetExtension(args[0]), ".jpg");
                Console.WriteLine("\nStoring output to: " + jpg1);
                myRawImage.Save(jpg1, System.Drawing.Imaging.ImageFormat.Jpeg);

                string outputFile = args[0].Replace(System.IO.Path.GetExtension(args[0]), ".tiff");
                Console.WriteLine("\nStoring output to: " + outputFile);
                // The TIFF writer works from the handle's processed image, separately from the
                // bitmap, and a failure here is only printed.
                ret = RAWLib.libraw_dcraw_ppm_tiff_writer(ptrImage, outputFile);
                if (ret != 0)
                {
                    Console.WriteLine("ERROR! :" + Marshal.PtrToStringAnsi(RAWLib.libraw_strerror(ret)));
                }
            }

            // The handle is closed only after both outputs have been written.
            RAWLib.libraw_close(ptrImage); // Close libraw and release resources

            Console.ReadKey();
        }
    }
}
