/*
 * Describes how one kind of map feature is drawn. A style code in Flagstyle decides, through the
 * Is* predicates, whether it is a line, area, label, point of interest, polyline text, tile or
 * image placement, while the other properties carry colors, sizes, offsets, dashes, image and zoom
 * range. GetHashCode, Equals and ToString all rest on Key, so only the fields in Key decide
 * equality. DashesScaled rescales the dash pattern and DashesFloat builds on it, while
 * CheckMinMaxZoom fills in missing zoom bounds.
 */
namespace LanraVia.Cyterix
{
    using System;

    using System.Runtime.CompilerServices;

    public class SingleStyle
    {
        public enum eLabelBackground
        {
            TextOutline,
            None,
            Box,
            FilledBox
        }

        /// <summary>
        /// Flag bits of a label's or an icon's Flagstyle: DisplayName with DonotDeactivateNames is
        /// 5, the label that is drawn without the collision check (IsLabelNoRtreeCheck).
        /// </summary>
        [Flags]
        public enum Flagstyles
        {
            /// <summary>
            /// The predicates below compare Flagstyle by equality with whole codes such as 2, 5 or
            /// 30, not by testing these bits.
            /// </summary>
            DisplayName = 1,
            DonotDeactivateNames = 4,
            DonotRaiseCollisionFlag = 8
        }

        /// <summary>
        /// One instance shared by every caller: a label (Flagstyle 2) of size zero; setting a
        /// property on it changes it for all users.
        /// </summary>
        static readonly SingleStyle SS_LabelDontRender = new SingleStyle { Flagstyle = 2, Size = 0 };
        public static SingleStyle LabelDontRender => SS_LabelDontRender;

        /// <summary>
        /// The getter is internal, so outside this assembly the code can be set but only read
        /// through the Is* predicates.
        /// </summary>
        public int Flagstyle { [MethodImpl(MethodImplOptions.NoInlining)] internal get => m_flagstyle; [MethodImpl(MethodImplOptions.NoInlining)] set => m_flagstyle = value; }
        public TextAlign TextAlign { [MethodImpl(MethodImplOptions.NoInlining)] get => m_textAlign; [MethodImpl(MethodImplOptions.NoInlining)] set => m_textAlign = value; }
        public int Draworder { [MethodImpl(MethodImplOptions.NoInlining)] get => m_draworder; [MethodImpl(MethodImplOptions.NoInlining)] set => m_draworder = value; }
        public int Color { [MethodImpl(MethodImplOptions.NoInlining)] get => m_color; [MethodImpl(MethodImplOptions.NoInlining)] set => m_color = value; }
        public float Size { [MethodImpl(MethodImplOptions.NoInlining)] get => m_size; [MethodImpl(MethodImplOptions.NoInlining)] set => m_size = value; }
        public float Factor { [MethodImpl(MethodImplOptions.NoInlining)] get => m_factor; [MethodImpl(MethodImplOptions.NoInlining)] set => m_factor = value; }

        /// <summary>
        /// Key writes null as 0, so a null and a 0 second color or size give the same key.
        /// </summary>
        public int? Color2 { [MethodImpl(MethodImplOptions.NoInlining)] get => m_color2; [MethodImpl(MethodImplOptions.NoInlining)] set => m_color2 = value; }
        public float? Size2 { [MethodImpl(MethodImplOptions.NoInlining)] get => m_size2; [MethodImpl(MethodImplOptions.NoInlining)] set => m_size2 = value; }
        public eLabelBackground LabelBackground { [MethodImpl(MethodImplOptions.NoInlining)] get => m_labelBackground; [MethodImpl(MethodImplOptions.NoInlining)] set => m_labelBackground = value; }
        public bool Bold { [MethodImpl(MethodImplOptions.NoInlining)] get => m_bold; [MethodImpl(MethodImplOptions.NoInlining)] set => m_bold = value; }

        public int Dx { [MethodImpl(MethodImplOptions.NoInlining)] get => m_dx; [MethodImpl(MethodImplOptions.NoInlining)] set => m_dx = value; }
        public int Dy { [MethodImpl(MethodImplOptions.NoInlining)] get => m_dy; [MethodImpl(MethodImplOptions.NoInlining)] set => m_dy = value; }
        public string K { [MethodImpl(MethodImplOptions.NoInlining)] get => m_k; [MethodImpl(MethodImplOptions.NoInlining)] set => m_k = value; }
        public int DyIcon { [MethodImpl(MethodImplOptions.NoInlining)] get => m_dyIcon; [MethodImpl(MethodImplOptions.NoInlining)] set => m_dyIcon = value; }
        public int[] Dashes { [MethodImpl(MethodImplOptions.NoInlining)] get => m_dashes; [MethodImpl(MethodImplOptions.NoInlining)] set => m_dashes = value; }
        public int Linecap { [MethodImpl(MethodImplOptions.NoInlining)] get => m_linecap; [MethodImpl(MethodImplOptions.NoInlining)] set => m_linecap = value; }

        public object ImageData { [MethodImpl(MethodImplOptions.NoInlining)] get => m_imageData; [MethodImpl(MethodImplOptions.NoInlining)] set => m_imageData = value; }
        public byte[] Image { [MethodImpl(MethodImplOptions.NoInlining)] get => m_image; [MethodImpl(MethodImplOptions.NoInlining)] set => m_image = value; }

        public string ImageSrc { [MethodImpl(MethodImplOptions.NoInlining)] get => m_imageSrc; [MethodImpl(MethodImplOptions.NoInlining)] set => m_imageSrc = value; }

        public float MinZoom { [MethodImpl(MethodImplOptions.NoInlining)] get => m_minZoom; [MethodImpl(MethodImplOptions.NoInlining)] set => m_minZoom = value; }
        public float MaxZoom { [MethodImpl(MethodImplOptions.NoInlining)] get => m_maxZoom; [MethodImpl(MethodImplOptions.NoInlining)] set => m_maxZoom = value; }

        /// <summary>
        /// Flagstyle, Draworder, zoom range, offsets, alignment and background are left out, so
        /// styles differing only there are equal. Dashes contributes its reference hash, so two
        /// arrays with the same lengths give different keys. Example: Color 255, Size 2 and nothing
        /// else set gives "255_0_2_0_False__0_".
        /// </summary>
        public string Key
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => $"{Color}_{Color2.GetValueOrDefault()}_{Size}_{Size2.GetValueOrDefault()}_{Bold}_{ImageSrc}_{Linecap}_{(Dashes != null ? Dashes.GetHashCode().ToString() : "")}";
        }

        /// <summary>
        /// A new instance has Flagstyle 0, so it counts as a line until the code is set; codes 30,
        /// 31 and 32 count too.
        /// </summary>
        public bool IsLine { [MethodImpl(MethodImplOptions.NoInlining)] get => Flagstyle == 0 || ImageOnLineMiddle || ImageOnPoint || ImageOnPointAlwaysUp; }
        public bool IsArea { [MethodImpl(MethodImplOptions.NoInlining)] get => IsFilledArea || IsOutlinedArea; }
        public bool IsFilledArea { [MethodImpl(MethodImplOptions.NoInlining)] get => Flagstyle == 1; }
        public bool IsOutlinedArea { [MethodImpl(MethodImplOptions.NoInlining)] get => Flagstyle == 11; }
        public bool IsLabel { [MethodImpl(MethodImplOptions.NoInlining)] get => Flagstyle == 2 || Flagstyle == 5; }
        public bool IsLabelNoRtreeCheck { [MethodImpl(MethodImplOptions.NoInlining)] get => Flagstyle == 5; }
        public bool IsPoi { [MethodImpl(MethodImplOptions.NoInlining)] get => Flagstyle == 3; }
        /// <summary>
        /// On a null array the comparison is false, so null and empty both mean solid.
        /// </summary>
        public bool IsDashed { [MethodImpl(MethodImplOptions.NoInlining)] get => Dashes?.Length > 0; }
        public bool ImageOnLineMiddle { [MethodImpl(MethodImplOptions.NoInlining)] get => Flagstyle == 30; }
        public bool ImageOnPoint { [MethodImpl(MethodImplOptions.NoInlining)] get => Flagstyle == 31; }
        public bool ImageOnPointAlwaysUp { [MethodImpl(MethodImplOptions.NoInlining)] get => Flagstyle == 32; }

        public bool Cubic { [MethodImpl(MethodImplOptions.NoInlining)] get => m_cubicLine; [MethodImpl(MethodImplOptions.NoInlining)] set => m_cubicLine = value; }
        /// <summary>
        /// Usable only with an image source that is neither null nor empty, or with image bytes.
        /// </summary>
        public bool IsPoiOk { [MethodImpl(MethodImplOptions.NoInlining)] get => IsPoi && (!String.IsNullOrEmpty(ImageSrc) || Image != null); }
        public bool AllowMultipleLabelCopies { [MethodImpl(MethodImplOptions.NoInlining)] get => m_isMultiLabel; [MethodImpl(MethodImplOptions.NoInlining)] set => m_isMultiLabel = value; }

        public bool IsSurface { [MethodImpl(MethodImplOptions.NoInlining)] get => K == "surface"; }
        public bool IsPolylineText { [MethodImpl(MethodImplOptions.NoInlining)] get => Flagstyle == 4; }

        public bool IsTile { [MethodImpl(MethodImplOptions.NoInlining)] get => Flagstyle == 20; }
        public string TempLabel { [MethodImpl(MethodImplOptions.NoInlining)] get => m_templabel; [MethodImpl(MethodImplOptions.NoInlining)] set => m_templabel = value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckMinMaxZoom()
        {
            if (MinZoom == 0) { MinZoom = (float)12.0; }
            if (MaxZoom < MinZoom) { MaxZoom = (float)32.0; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int[] DashesScaled(float factor)
        {
            if (Dashes == null) return Dashes;
            float sum = 0;
            int[] scaled = new int[Dashes.Length];
            for (int i = 0; i < Dashes.Length; i++) { scaled[i] = (int)(Dashes[i] * factor); sum += scaled[i]; }
            if (sum == 0) return Dashes; // oops we would scale down too small a setting, eg 0% so return original
            return scaled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float[] DashesFloat(float factor)
        {
            int[] intz = DashesScaled(factor);
            float[] floats = new float[intz.Length];
            for (int i = 0; i < intz.Length; i++) floats[i] = intz[i];
            return floats;
        }

        // ============ implementation ==================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SingleStyle Clone() { return (SingleStyle)MemberwiseClone(); }

        /// <summary>
        /// Uses the same Key that Equals compares, so equal styles hash alike; Key is rebuilt on
        /// each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode() { return Key.GetHashCode(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            var other = obj as SingleStyle;
            return other != null && this.Key == other.Key;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() { return this.Key; }

        /// <summary>
        /// A new style scales by 1 and spans zoom 1 to 32.
        /// </summary>
        private float m_factor = 1;
        private float m_minZoom = 1;
        private float m_maxZoom = 32;
        private int m_flagstyle, m_color, m_dx, m_dy, m_draworder, m_dyIcon;
        private TextAlign m_textAlign;
        float m_size;
        int? m_color2; // optional second color
        float? m_size2; // optional second size

        eLabelBackground m_labelBackground;
        bool m_bold;

        string m_k, m_imageSrc;
        int[] m_dashes;
        int m_linecap;
        object m_imageData;
        byte[] m_image;
        bool m_cubicLine;
        bool m_isMultiLabel;

        string m_templabel;
    }
}
