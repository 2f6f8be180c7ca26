namespace LanraVia.Cyterix
{
    /// <summary>
    /// Ways whose tags hold Tag are joined into simplified lines, reduced to Resolution degrees,
    /// that show from MinZoomSimple until the full ways take over at MinZoomFull. Flag marks the
    /// ways of this rule while a map is compiled.
    /// </summary>
    public class SimplificationRule
    {
        public string Tag { get; set; }
        public int Flag { get; set; }
        public float Resolution { get; set; }
        public float MinZoomSimple { get; set; }
        public float MinZoomFull { get; set; }
    }
}
