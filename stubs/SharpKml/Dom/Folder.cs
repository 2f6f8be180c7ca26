// Replacement for SharpKml: the <Folder> container.
namespace SharpKml.Dom
{
    public class Folder : Container
    {
    }
}
