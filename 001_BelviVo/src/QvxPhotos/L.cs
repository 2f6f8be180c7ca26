// Numbered resources of the photo dialogs: the resource table is not in the sources, so each
// member answers its own name ("blk0"). Nothing is looked up or decoded.
namespace QvxPhotos
{
    public static class L
    {
        public static string blk0 => nameof(blk0);
        public static string blk1 => nameof(blk1);
        public static string blk2 => nameof(blk2);
        public static string blk3 => nameof(blk3);
        public static string blk4 => nameof(blk4);
        public static string blk5 => nameof(blk5);
        public static string blk6 => nameof(blk6);
        public static string blk7 => nameof(blk7);
        public static string blk8 => nameof(blk8);
        public static string blk9 => nameof(blk9);
        public static string blk10 => nameof(blk10);
        public static string blk11 => nameof(blk11);
        public static string blk12 => nameof(blk12);
        public static string blk13 => nameof(blk13);
        public static string blk14 => nameof(blk14);
        public static string blk15 => nameof(blk15);
        public static string blk16 => nameof(blk16);
        public static string blk17 => nameof(blk17);
    }
}
