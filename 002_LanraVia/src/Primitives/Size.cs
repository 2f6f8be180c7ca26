namespace LanraVia.Primitives
{
  /// <summary>
  /// Width and height in any numeric unit, e.g. a viewport in pixels.
  /// </summary>
  public struct Size<T> where T : struct
  {
    public T Width { get; set; }
    public T Height { get; set; }

    public Size(T width, T height)
    {
      Width = width;
      Height = height;
    }
  }
}
