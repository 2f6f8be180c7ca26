// Replacement for SharpKml: the base of <Style> and <StyleMap>, found by their id.
namespace SharpKml.Dom
{
    public abstract class StyleSelector : Element
    {
        public string Id { get; set; }
    }
}
