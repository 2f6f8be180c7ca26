/*
 * Reads elevation samples from a tiled grid file through a memory-mapped view. Load parses the
 * header and resolution layer table (LoadHeader), derives the bounding rectangle, and builds an
 * offset and length index over all tiles (LoadTileIndex). Load must succeed before GetInfo returns
 * real values or GetElevationMeter returns anything but Error. A lookup turns lat/lon into a pixel
 * row and column and finds that pixel's tile in the current layer. The tile is decoded to floats
 * on first use (LoadTile, LoadDeltaPackedTile, ReadBitsFromBuffer) and is then served from
 * mTileCache; int.MinValue marks samples without data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LanraVia.Dems.Gmg
{
    public partial class GlobalMapperGridOverlay : IDisposable
    {
        /// <summary>
        /// One decoded tile. mData holds 2^(mTilePowerX+mTilePowerY) samples in row-major order,
        /// and mStartCol/mStartRow give the tile's first sample in the layer's pixel grid.
        /// </summary>
        private class TileCacheEntry_t
        {
            public float[] mData;
            public int mStartCol;
            public int mStartRow;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct ResLayer_t
        {
            /// <summary>
            /// Right shift applied to full-resolution row and column before the tile is located in
            /// this layer.
            /// </summary>
            public byte mShift;
            /// <summary>
            /// Global tile index of this layer's first tile, so tile indices of all layers share
            /// one numbering in mTileInfoList.
            /// </summary>
            public uint mFirstTileIdx;
            public uint mTilesPerRow;
            public uint mTilesPerCol;
            public int[][] mTileData;
        };
        private List<ResLayer_t> mResLayerList = new List<ResLayer_t>();

        private ResLayer_t mCurResLayer;
        private int mElevUnits;
        /// <summary>
        /// Source of every header, table and tile read; set to null by Dispose.
        /// </summary>
        private MemoryMappedFile_t mFile;
        private long mFileOffset;
        private int mImageHeight;
        private int mImageWidth;
        private ResLayer_t mLastDrawnResLayer;
        private float mMaxSampleValue;
        private double mMetersPerPixel;
        /// <summary>
        /// Index 0 and 1 hold the raster origin (0.5, see LoadHeader), index 3 and 4 the world X
        /// and Y of the grid's top-left corner.
        /// </summary>
        private double[] mModelTiePoints = new double[6];
        private float mMinSampleValue;
        private double[] mPixelScale = new double[2];
        /// <summary>
        /// Decoded tiles keyed by global tile index; GetElevation adds an entry the first time a
        /// tile is read.
        /// </summary>
        private Dictionary<uint, TileCacheEntry_t> mTileCache;
        private uint mTileCacheSize;
        private byte mTilePowerX;
        private byte mTilePowerY;
        private uint mTileSamples;
        /// <summary>
        /// Per global tile index: file offset of the tile's bytes and their length.
        /// </summary>
        private List<Tuple<uint, int>> mTileInfoList = new List<Tuple<uint, int>>();
        private Rectangle2D d_boundingRect = new Rectangle2D();
        private string mFilename;
        private bool mLoaded;
        private string mProjection;

        private enum TileType_t8
        {
            eTileConstant,
            eTileEmpty,
            eTile1Bit,
            eTile4Bit,
            eTile8Bit,
            eTile16Bit,
            eTile32Bit,
            eTile32BitFloat,
            eTile8BitNoDataRuns,
            eTile16BitNoDataRuns,
            eTileMinAndNoDataRuns,
            eTile8BitRLE,
            eTile16BitRLE,
            eTile32BitRLE,
            eTileDeltaPacked,
            eNumTileTypes
        };
        /// <summary>
        /// Byte-exact image of the file header (Pack = 1, no padding), read from offset 0, so field
        /// order and types must match the file.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PackedHeader_t
        {
            public int mHeaderSize;
            public uint mMagicNumber;
            public double mMinX;
            public double mMaxY;
            public double mPixelSizeX;
            public double mPixelSizeY;
            public int mImageWidth;
            public int mImageHeight;
            public byte mTilePowerX;
            public byte mTilePowerY;
            public sbyte mElevUnits;
            public int mMinZ;
            public int mMaxZ;
            public uint mProjOffset;
            public uint mProjSize;
            public uint mLayerTableOffset;
            public uint mLayerTableSize;
            public uint mLayerTableRecSize;
            public uint mTileSizeTableOffset;
            public uint mTileSizeTableRecSize;
            public uint mTileTableOffset;
        };

        /// <summary>
        /// cTor.
        /// </summary>
        /// <param name="filestream"></param>
        public GlobalMapperGridOverlay(Stream filestream)
            : base()
        {
            mElevUnits = 0;
            mImageHeight = 0;
            mImageWidth = 0;
            mMaxSampleValue = 0;
            mMetersPerPixel = 0.0;
            mMinSampleValue = 0;
            mTileCache = new Dictionary<uint, TileCacheEntry_t>();
            mTileCacheSize = 0;
            mTilePowerX = 0;
            mTilePowerY = 0;
            mTileSamples = 0;
            mFile = new MemoryMappedFile_t(filestream);
        }
        public void Dispose()
        {
            mFile?.Dispose();
            mFile = null;
        }

        /// <summary>
        /// Read general Information from GMG
        /// </summary>
        /// <returns>filled MapsInfo-object</returns>
        public MapsInfo GetInfo()
        {
            // Tile counts round up so that a partial tile at the right or bottom edge is counted;
            // e.g. width 1000 with mTilePowerX 8 (256 wide) gives (1000+255)/256 = 4 tiles.
            MapsInfo info = new MapsInfo();
            info.iWidthPixels = mImageWidth;
            info.iHeightPixels = mImageHeight;
            info.iTileWidthPixels = 1 << mTilePowerX;
            info.iTileHeightPixels = 1 << mTilePowerY;

            info.iWidthInTiles = ((info.iWidthPixels + info.iTileWidthPixels - 1) / info.iTileWidthPixels);
            info.iHeightInTiles = (info.iHeightPixels + info.iTileHeightPixels - 1) / info.iTileHeightPixels;

            info.szProjection = mProjection;

            info.fTmScaleX = mPixelScale[0];
            info.fTmScaleY = mPixelScale[1];
            // top-left
            info.afCoeff[0, 0] = mModelTiePoints[3];
            info.afCoeff[0, 1] = mModelTiePoints[4];

            info.north = d_boundingRect.top;
            info.west = d_boundingRect.left;
            info.south = d_boundingRect.bottom;
            info.east = d_boundingRect.right;
            info.iElevationUnits = mElevUnits;

            info.mMaxSampleValue = mMaxSampleValue;
            info.mMinSampleValue = mMinSampleValue;

            return info;
        }

        /// <summary>
        /// Loads the file
        /// </summary>
        /// <returns></returns>
        public bool Load()
        {
            try
            {
                PackedHeader_t hdr = new PackedHeader_t();
                // Layer 0 is read below, so a failed header must stop here; LoadHeader returns
                // true only after at least one layer was added.
                if (!LoadHeader(ref hdr))
                {
                    throw new GMException("Unable to load header information.");
                }
                CalculateBoundingRect();

                // The cache size aims at two rows of tiles, or enough tiles to fill 2 MiB of
                // floats, and at least 2. E.g. 65536 samples take 262144 bytes per tile; with 2
                // tiles per row, 4 tiles give 1 MiB, which is below 2 MiB, so the size becomes
                // 2097152/262144 = 8.
                mTileCacheSize = mResLayerList[0].mTilesPerRow * 2;
                uint tileBools = mTileSamples * sizeof(float);
                if (tileBools * mTileCacheSize < 2097152u)
                {
                    mTileCacheSize = 2097152u / tileBools;
                    mTileCacheSize = (mTileCacheSize > 2) ? mTileCacheSize : 2;
                }

                LoadTileIndex(hdr, mTileInfoList);

                if (hdr.mProjSize > 0)
                {
                    mProjection = mFile.ReadString(hdr.mProjOffset, hdr.mProjSize);
                }

                // Set only after every step succeeded; any exception leaves it false and makes
                // Load return false.
                mLoaded = true;
            }
            catch (GMException)
            {
                return false;
            }
            catch
            {
                return false;
            }
            return true;
        }

        public ElevationResult GetElevationMeter(double lat, double lon, ref float aElev)
        {
            if (!mLoaded)
                return ElevationResult.Error;
            // The point lat 0, lon 0 is answered with 0 m without reading the grid.
            if (lat == 0.0 && lon == 0.0)
            {
                aElev = 0.0f;
                return ElevationResult.Ok;
            }
            // Pixel coordinates from the top-left corner: X grows east, Y grows south. E.g. with
            // mModelTiePoints[3] 10, pixel size 0.001 and lon 10.0025, x is 2.5 and column 2 is
            // read. The cast truncates toward zero, so an x between -1 and 0 also gives column 0.
            double x = (lon - mModelTiePoints[3]) / mPixelScale[0];
            double y = (mModelTiePoints[4] - lat) / mPixelScale[1];
            int xi = (int)x;
            int yi = (int)y;

            ElevationResult res = GetElevation(yi, xi, ref aElev);
            if (res == ElevationResult.Ok)
            {
                // The stored value is scaled by the unit code: 1 means tenths, 2 means hundredths,
                // any other code means meters. E.g. 12345 with code 1 gives 1234.5.
                if (mElevUnits == 1)
                {
                    aElev /= 10.0f;
                }
                else if (mElevUnits == 2)
                {
                    aElev /= 100.0f;
                }
                // ElevUnitMeters
            }
            else
            {
                aElev = 0.0f;
            }
            return res;
        }

        /// <summary>
        /// Returns theBitCount bits starting at theBitIndex, counted from the least significant
        /// bit. E.g. 0b10110100 with index 2 and count 3 gives 0b101 = 5.
        /// </summary>
        private uint Getubits(uint theCurValue, int theBitIndex, int theBitCount)
        {
            uint uTmp = theCurValue >> theBitIndex;
            int bitmask = (1 << theBitCount) - 1;

            return (uint)(uTmp & bitmask);
        } // GetBits

        private void CalculateBoundingRect()
        {
            double originX = mModelTiePoints[0];
            double originY = mModelTiePoints[1];
            // The tie point is shifted back by half a pixel, so the box covers whole pixel areas.
            // E.g. mMinX 10, pixel size 0.01 and width 100 give west 9.995 and east 10.995.
            double ulX = mModelTiePoints[3] - originX * mPixelScale[0];
            double ulY = mModelTiePoints[4] + originY * mPixelScale[1];
            double lrX = ulX + mImageWidth * mPixelScale[0];
            double lrY = ulY - mImageHeight * mPixelScale[1];
            d_boundingRect.setPoints(ulX, lrY, lrX, ulY);
        }

        private unsafe ElevationResult GetElevation(int aRow, int aCol, ref float aElev)
        {
            // int.MinValue is the no-data marker; it is also the value left behind on OutOfBounds.
            aElev = int.MinValue;
            // Bounds are checked in full-resolution pixels, before the layer shift.
            if (aRow < 0 || aRow >= mImageHeight || aCol < 0 || aCol >= mImageWidth)
                return ElevationResult.OutOfBounds;
            aRow >>= mCurResLayer.mShift;
            aCol >>= mCurResLayer.mShift;
            // E.g. with mTilePowerX and mTilePowerY 8 and 4 tiles per row, row 300 and column 600
            // lie in tile row 1 and tile column 2, giving index 1*4+2 = 6 before the layer's first
            // index is added.
            uint tileIdx = (uint)((aRow >> mTilePowerY) * mCurResLayer.mTilesPerRow + (aCol >> mTilePowerX));
            tileIdx += mCurResLayer.mFirstTileIdx;
            TileCacheEntry_t cacheEntry = null;
            if (!mTileCache.ContainsKey(tileIdx))
            {
                cacheEntry = new TileCacheEntry_t();
                cacheEntry.mData = new float[mTileSamples];
                // LoadTile writes through a raw pointer, so the array is pinned while it fills.
                fixed (float* dataBuf = &cacheEntry.mData[0])
                {
                    LoadTile(tileIdx, dataBuf);
                }
                cacheEntry.mStartCol = (aCol >> mTilePowerX) << mTilePowerX;
                cacheEntry.mStartRow = (aRow >> mTilePowerY) << mTilePowerY;
                mTileCache.Add(tileIdx, cacheEntry);
            }
            else
            {
                cacheEntry = mTileCache[tileIdx];
            }
            int tileRow = aRow - cacheEntry.mStartRow;
            int tileCol = aCol - cacheEntry.mStartCol;
            // Row-major index inside the tile. Continuing the example, start 256/512 gives tileRow
            // 44 and tileCol 88, so the index is (44<<8)+88 = 11352.
            int tileSampleIndex = (tileRow << mTilePowerX) + tileCol;
            aElev = cacheEntry.mData[tileSampleIndex];
            if (aElev == int.MinValue)
                return ElevationResult.NoValue;
            return ElevationResult.Ok;
        }
        /// <summary>
        /// Layer record as stored in the file: 13 bytes with Pack = 1, copied into ResLayer_t by
        /// LoadHeader.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PackedLayer_t
        {
            public byte mShift;
            public uint mFirstTileIdx;
            public uint mTilesPerRow;
            public uint mTilesPerCol;
        }
        /// <summary>
        /// Decodes a tile as a chain of signed differences. The first sample is aStartVal, and each
        /// later one adds or subtracts a magnitude to the running value. Rows are walked in a
        /// serpentine: even rows left to right, odd rows right to left, so each difference is taken
        /// from a neighbouring sample.
        /// </summary>
        private unsafe void LoadDeltaPackedTile(byte* aTileData, float* aDataBuf, int aStartVal)
        {
            aDataBuf[0] = aStartVal;
            byte bitIdx = 0;
            // Every magnitude has 4 to 19 bits, taken from a 4-bit field plus 4.
            uint bitCount = ReadBitsFromBuffer(ref aTileData, ref bitIdx, 4) + 4;
            for (uint i = 0; i < (1 << mTilePowerY); i++)
            {
                for (uint j = 0; j < (1 << mTilePowerX); j++)
                {
                    if ((i != 0) || (j != 0))
                    {
                        uint sign = ReadBitsFromBuffer(ref aTileData, ref bitIdx, 1);
                        uint mask = (uint)((1 << (int)bitCount) - 1);
                        uint val = ReadBitsFromBuffer(ref aTileData, ref bitIdx, (byte)bitCount);
                        // A field that is all ones means that another field follows and is added
                        // to it. E.g. with 4 bits, mask 15 and fields 15, 15, 3, the magnitude is
                        // 33.
                        if (val == mask)
                        {
                            uint nextVal;
                            do
                            {
                                nextVal = ReadBitsFromBuffer(ref aTileData, ref bitIdx, (byte)bitCount);
                                val += nextVal;
                            } while (nextVal == mask);
                        }
                        if (sign != 0)
                        {
                            aStartVal -= (int)val;
                        }
                        else
                        {
                            aStartVal += (int)val;
                        }
                        uint loc = i << mTilePowerX;
                        // Odd rows are stored mirrored. E.g. with a tile 4 wide, row 1 and j 0
                        // land at 4+(4-0-1) = 7.
                        if ((i & 1) != 0)
                        {
                            loc += ((1u << mTilePowerX) - j - 1);
                        }
                        else
                        {
                            loc += j;
                        }
                        aDataBuf[loc] = aStartVal;
                    }
                }
            }
        }

        /// <summary>
        /// True when the header's magic number is the second of the two values accepted by
        /// LoadHeader; DemGMG.MapInfo reads it to assign module ids.
        /// </summary>
        public bool NeedActivation { get; private set; }

        private unsafe bool LoadHeader(ref PackedHeader_t aHdr)
        {
            aHdr = mFile.ReadStruct<PackedHeader_t>(0, aHdr.mHeaderSize);
            mModelTiePoints[0] = 0.5; // Raster Pixel is Area, so model origin for top-left is 0.5/0.5
            mModelTiePoints[1] = 0.5;
            mModelTiePoints[3] = aHdr.mMinX;
            mModelTiePoints[4] = aHdr.mMaxY;
            mPixelScale[0] = aHdr.mPixelSizeX;
            mPixelScale[1] = aHdr.mPixelSizeY;
            mElevUnits = aHdr.mElevUnits;
            mImageWidth = aHdr.mImageWidth;
            mImageHeight = aHdr.mImageHeight;
            mTilePowerX = aHdr.mTilePowerX;
            mTilePowerY = aHdr.mTilePowerY;
            // The limit keeps 1 << (mTilePowerX + mTilePowerY) within a positive int; e.g. 8 + 8
            // gives 65536 samples per tile.
            if (mTilePowerX + mTilePowerY > 30)
            {
                return false;
            }
            mTileSamples = (uint)(1 << (mTilePowerX + mTilePowerY));
            mMinSampleValue = aHdr.mMinZ;
            mMaxSampleValue = aHdr.mMaxZ;

            if (aHdr.mLayerTableRecSize > 0 && aHdr.mLayerTableSize > 0)
            {
                // Integer division drops a partial trailing record; e.g. size 39 with record size
                // 13 gives 3 layers at offsets +0, +13 and +26.
                uint numLayersPossible = aHdr.mLayerTableSize / aHdr.mLayerTableRecSize;
                if (numLayersPossible < 1)
                {
                    return false;
                }
                for (uint i = 0; i < numLayersPossible; i++)
                {
                    // At most the 13 bytes of PackedLayer_t are read, while records advance by the
                    // file's record size, so longer records have their extra bytes skipped.
                    uint len = (sizeof(PackedLayer_t) < aHdr.mLayerTableRecSize) ? (uint)(sizeof(PackedLayer_t)) : aHdr.mLayerTableRecSize;
                    PackedLayer_t packedLayer = mFile.ReadStruct<PackedLayer_t>(aHdr.mLayerTableOffset + i * aHdr.mLayerTableRecSize, (int)len);
                    // turn the PackedLayer structure into a ResolutionLayer structure
                    ResLayer_t layer = new ResLayer_t();
                    layer.mShift = packedLayer.mShift;
                    layer.mFirstTileIdx = packedLayer.mFirstTileIdx;
                    layer.mTilesPerCol = packedLayer.mTilesPerCol;
                    layer.mTilesPerRow = packedLayer.mTilesPerRow;
                    mResLayerList.Add(layer);
                }
                // Lookups always use the first layer; mShift and mFirstTileIdx of that layer
                // decide which tiles GetElevation reads.
                mCurResLayer = mResLayerList[0];
                mLastDrawnResLayer = mCurResLayer;
            }
            else
            {
                return false;
            }

            uint goodValue = 0x0BADBAD0;
            uint needActivationValue = 0x0BADBAD1;

            // The header is accepted only if its magic number matches one of the two constants;
            // any other value makes Load fail.
            NeedActivation = aHdr.mMagicNumber == needActivationValue;


            if (aHdr.mMagicNumber == goodValue || NeedActivation)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Byte-by-byte copies let values be read from unaligned offsets in the tile bytes; bytes
        /// are taken in the machine's native order.
        /// </summary>
        private unsafe void Memcpy(int* dst, byte* src, int count)
        {
            byte* dst8 = (byte*)dst;

            while (count-- != 0)
            {
                *dst8++ = *src++;
            }
        }
        private unsafe void Memcpy(uint* dst, byte* src, int count)
        {
            byte* dst8 = (byte*)dst;

            while (count-- != 0)
            {
                *dst8++ = *src++;
            }
        }
        private unsafe void Memcpy(float* dst, byte* src, int count)
        {
            byte* dst8 = (byte*)dst;

            while (count-- != 0)
            {
                *dst8++ = *src++;
            }
        }
        private unsafe void Memcpy(ushort* dst, byte* src, int count)
        {
            byte* dst8 = (byte*)dst;

            while (count-- != 0)
            {
                *dst8++ = *src++;
            }
        }

        /// <summary>
        /// Reads tile tileIdx into aDataBuf. A tile starts with its type byte; constant and
        /// delta-packed tiles follow it with an int value, float tiles with the raw samples. Empty
        /// tiles, and tiles of the other types, give no value (int.MinValue) for every sample.
        /// </summary>
        private unsafe void LoadTile(uint tileIdx, float* aDataBuf)
        {
            for (uint i = 0; i < mTileSamples; i++)
            {
                // Every sample starts as no data, so an index past the table or an unhandled tile
                // type yields no data for the whole tile.
                aDataBuf[i] = int.MinValue;
            }
            if (tileIdx >= mTileInfoList.Count)
            {
                return;
            }
            var tileInfo = mTileInfoList[(int)tileIdx];
            var tileBytes = new byte[tileInfo.Item2];
            mFile.ReadBytes(tileInfo.Item1, tileBytes);
            fixed (byte* tileData = &tileBytes[0])
            {
                var tileType = (TileType_t8)tileData[0];
                int value = 0;
                switch (tileType)
                {
                    case TileType_t8.eTileConstant:
                        // The constant is stored as an int right after the type byte and is
                        // converted to float for each sample.
                        Memcpy(&value, tileData + 1, sizeof(int));
                        for (uint i = 0; i < mTileSamples; i++)
                        {
                            aDataBuf[i] = value;
                        }
                        break;
                    case TileType_t8.eTileDeltaPacked:
                        Memcpy(&value, tileData + 1, sizeof(int));
                        LoadDeltaPackedTile(tileData + 1 + sizeof(int), aDataBuf, value);
                        break;
                    case TileType_t8.eTile32BitFloat:
                        // The copy runs only when the tile holds the type byte plus a full set of
                        // floats; a shorter tile stays without data.
                        if (tileBytes.Length >= 1 + mTileSamples * sizeof(float))
                        {
                            Memcpy(aDataBuf, tileData + 1, (int)mTileSamples * sizeof(float));
                        }
                        break;
                }
            }
        }

        private void LoadTileIndex(PackedHeader_t aHdr, List<Tuple<uint, int>> aTileInfoList)
        {
            // Tiles of all layers are counted, since global indices run through every layer's
            // range.
            uint numTiles = 0;
            for (int i = 0; i < mResLayerList.Count; i++)
            {
                numTiles += mResLayerList[i].mTilesPerCol * mResLayerList[i].mTilesPerRow;
            }
            uint curTileSizeOffset = aHdr.mTileSizeTableOffset;
            uint curTileOffset = aHdr.mTileTableOffset;
            for (int i = 0; i < numTiles; i++)
            {
                ushort tileSize = mFile.ReadUShort(curTileSizeOffset);
                // The size table stores length minus one, so a ushort covers 1 to 65536 bytes.
                // Tiles lie back to back, e.g. stored sizes 4 and 9 place tile 0 at T with 5 bytes
                // and tile 1 at T+5 with 10 bytes.
                aTileInfoList.Add(new Tuple<uint, int>(curTileOffset, tileSize + 1));
                curTileOffset += (uint)tileSize + 1;
                curTileSizeOffset += aHdr.mTileSizeTableRecSize;
            }
        }

        private void GetMinMaxSampleValue(ref float aMin, ref float aMax)
        {
            aMin = mMinSampleValue;
            aMax = mMaxSampleValue;
        }

        /// <summary>
        /// Reads aNumBits bits, least significant first, and can cross byte boundaries. It advances
        /// the pointer and bit index through their refs so the next call continues the stream. E.g.
        /// with a bit index of 6 and 4 bits, bits 6 and 7 of the current byte form result bits 0
        /// and 1, and bits 0 and 1 of the next byte form bits 2 and 3.
        /// </summary>
        private unsafe uint ReadBitsFromBuffer(ref byte* aInputBuf, ref byte aBitIdx, byte aNumBits)
        {
            uint toRet = 0;
            byte retBitIdx = 0;
            while (aNumBits > 0)
            {
                byte numBitsCopy = (byte)(((aNumBits < (8 - aBitIdx)) ? aNumBits : (8 - aBitIdx)));
                uint val = Getubits(*aInputBuf, aBitIdx, numBitsCopy);
                toRet |= (val << retBitIdx);
                aNumBits -= numBitsCopy;
                aBitIdx += numBitsCopy;
                retBitIdx += numBitsCopy;
                if (aBitIdx == 8)
                {
                    aBitIdx = 0;
                    aInputBuf++;
                }
            }
            return toRet;
        }


        private void UpdateOverviewTile(PackedHeader_t aHdr, ResLayer_t aLayer, int[] aDataBuf, uint aTileRow, uint aTileCol)
        {

        }

        private IntPtr GetTileDIB(uint uTileX, uint uTileY)
        {
            return IntPtr.Zero;
        }
    }
}
