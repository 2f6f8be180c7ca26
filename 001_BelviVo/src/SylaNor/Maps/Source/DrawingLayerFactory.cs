using LanraVia.Db;
using ScreenProjector = kG.IMapRenderer;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Chooses the map layer that shows a drawing in the world view.
    /// </summary>
    public static class DrawingLayerFactory
    {
        /// <summary>
        /// A drawing gets the world layer that draws its entities through vertex buffers; a mark
        /// that holds no drawing gets no layer (null).
        /// </summary>
        public static ScreenProjector Jp5(IMarkEx markEx)
        {
            if (!(markEx is DrawingEx))
                return null;
            return new DrawingLayerVbo();
        }
    }
}
