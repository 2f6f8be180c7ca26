namespace LanraviaSystem
{
    /// <summary>
    /// The image of a Mapsforge tile as the tile holds it; nothing reads or draws it yet.
    /// </summary>
    public class VectorImage
    {
    }
}
