// Replacement for LibTiffNet's TiffTag (the libtiff binding that TiffMapReader calls): the tag
// numbers of the fields that it reads.
namespace LibTiffNet
{
    public enum TiffTag
    {
        IMAGEWIDTH = 256,
        IMAGELENGTH = 257,
        BITSPERSAMPLE = 258,
        SAMPLESPERPIXEL = 277,
        ROWSPERSTRIP = 278,
        TILEWIDTH = 322,
        TILELENGTH = 323
    }
}
